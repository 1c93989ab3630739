/*
 * Saves and restores the state of LayerManager's layers as a JSON project file picked through a
 * file dialog. Saving copies each layer's source path, type, PDF page, opacity and plane transform
 * into SerializableLayer entries, in list order. Loading clears every layer, then pairs saved
 * entries with live layers by index. Each file is re-imported through LayerManager.ImportPlan
 * before the saved opacity and transform are applied. The project title shows the name of the file
 * last saved or loaded.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ProjectManager : MonoBehaviour
{
    LayerManager layerManager;
    public Text projectTitle;

    void Start()
    {
        // Requires LayerManager on the same GameObject.
        layerManager = GetComponent<LayerManager>();
    }

    public void SaveProject()
    {
        string path = SFB.StandaloneFileBrowser.SaveFilePanel("Save Preset", "", "preset", "json");
        // A cancelled dialog gives an empty path, and nothing is written.
        if (!string.IsNullOrEmpty(path))
        {
            LayerProjectData projectData = new LayerProjectData();
            foreach (var layer in layerManager.layers)
            {
                var layerData = new SerializableLayer
                {
                    LayerIndex = layer.LayerIndex,
                    filePath = layer.filePath,
                    layerType = layer.layerType,
                    pdfPageIndex = layer.pdfPageIndex,
                    opacity = layer.opacitySlider.value,
                    layerPosition = layer.layerPlane.transform.position,
                    layerRotation = layer.layerPlane.transform.eulerAngles,
                    layerScale = layer.layerPlane.transform.localScale,
                };
                projectData.layers.Add(layerData);
            }

            string json = JsonUtility.ToJson(projectData, true);
            // An existing file at the path is overwritten.
            File.WriteAllText(path, json);
            projectTitle.text = Path.GetFileNameWithoutExtension(path);
            UnityEngine.Debug.Log("Project saved to: " + path);
        }
    }


    public void LoadProject()
    {
        var path = SFB.StandaloneFileBrowser.OpenFilePanel("Load Preset", "", "json", false);
        // Multiselect is off, so only the first returned path is used.
        if (path == null || path.Length == 0 || string.IsNullOrEmpty(path[0]))
            return;

        LoadProject(path[0]);
    }


    public void LoadProject(string path)
    {
        string json = File.ReadAllText(path);
        LayerProjectData projectData = null;

        try
        {
            projectData = JsonUtility.FromJson<LayerProjectData>(json);
        }
        catch (ArgumentException e)
        {
            // Returning here, before the clearing loop, leaves the current layers untouched when
            // the JSON cannot be parsed.
            UnityEngine.Debug.Log("Failed to parse JSON: " + e.Message);
            return;
        }


        // Clear existing layers
        foreach (var layer in layerManager.layers)
        {
            // Reset layer data
            layer.filePath = "";
            layer.fileName.text = "";

            // Reset plane material
            layer.layerPlane.GetComponent<Renderer>().material.mainTexture = layerManager.t_emptyLayer;
            layer.layerPlane.SetActive(false);
            // Reset scale
            layer.layerPlane.transform.localScale = Vector3.one;
        }



        // Extra saved entries beyond the live layer count are dropped. Live layers without an
        // entry stay cleared.
        for (int i = 0; i < projectData.layers.Count && i < layerManager.layers.Count; i++)
        {
            var layerData = projectData.layers[i];
            var layer = layerManager.layers[i];

            layer.LayerIndex = layerData.LayerIndex;
            layer.filePath = layerData.filePath;
            layer.layerType = layerData.layerType;

            // An empty path leaves the layer cleared, but its index and type have already been
            // copied.
            if (layer.filePath == "")
            {
                // don't load anything
                continue;

            }
            else if (!File.Exists(layer.filePath))
            {
                // A missing source is reported in the console text and skipped, and loading goes
                // on with the next layer.
                SystemMonitor.consoleLog.text = "(!) Missing source file in layer [" + i + "]: " + layer.filePath;
                continue;
            }

            layerManager.ImportPlan(i, layer.filePath, layerData.pdfPageIndex, true);

            // These values are applied after ImportPlan, so they take precedence over any values
            // the import assigns.
            layer.opacitySlider.value = layerData.opacity;
            layer.layerPlane.transform.position = layerData.layerPosition;
            layer.layerPlane.transform.eulerAngles = layerData.layerRotation;
            layer.layerPlane.transform.localScale = layerData.layerScale;

        }
        projectTitle.text = Path.GetFileNameWithoutExtension(path);
        UnityEngine.Debug.Log("Project loaded from: " + path);
    }

    /// <summary>
    /// JsonUtility writes public fields of Serializable classes under their field names. Renaming a
    /// field makes older files load that field with its default value.
    /// </summary>
    [System.Serializable]
    public class SerializableLayer
    {
        public int LayerIndex;
        public string filePath;
        public LayerType layerType;
        public int pdfPageIndex;
        public float opacity;
        public Vector3 layerPosition;
        public Vector3 layerRotation;
        public Vector3 layerScale;
    }

    [System.Serializable]
    public class LayerProjectData
    {
        public System.Collections.Generic.List<SerializableLayer> layers = new System.Collections.Generic.List<SerializableLayer>();
    }
}
