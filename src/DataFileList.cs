using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The saved-file list: keeps one row per saved layout (*.json) under Export.dataPath.
/// </summary>
public class DataFileList : MonoBehaviour
{
    public GameObject rowPrefab;
    public Transform listContent;

    void Update()
    {
        string[] files = Directory.Exists(Export.dataPath) ? Directory.GetFiles(Export.dataPath, "*.json") : new string[0];
        // Each row is named after its file's full path, so rows for files gone or on another path are removed.
        foreach (Transform row in listContent)
        {
            if (System.Array.IndexOf(files, row.name) < 0) Destroy(row.gameObject);
        }
        foreach (string file in files)
        {
            if (listContent.Find(file) != null) continue;
            GameObject row = Instantiate(rowPrefab, listContent);
            row.name = file;
            row.transform.Find("LoadFileName").GetComponent<Text>().text = Path.GetFileName(file);
        }
    }
}
