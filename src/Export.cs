/*
 * Saves a project as three outputs: a screenshot, a 3D export through RuntimeExporterMono, and a
 * JSON file with one line per Marker-tagged object. Each line holds the object's name, world
 * position, world Euler rotation and local scale, the same format DataFileControl reads back line
 * by line. SaveButton picks the project name and shows a warning box instead of saving when that
 * JSON file already exists. dataPath is static, so DataFileControl reads the same folder this
 * input field sets.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Valve.VR;

public class Export : MonoBehaviour
{
    public static string dataPath = "D:\\tmp\\";
    string projectName = "DefaultAirspace";
    public struct objData
    {
        public string name;
        public float posx, posy, posz;
        public float rotx, roty, rotz;
        public float scx, scy, scz;
    }
    /// <summary>
    /// Room for 16 markers; SaveData makes room for more when more are tagged Marker.
    /// </summary>
    public objData[] markerObj = new objData[16];

    public InputField dataPathInput, projectNameInput;
    public GameObject WarningBox;

    private void Start()
    {
        dataPathInput.text = dataPath;
    }

    public void SaveButton()
    {
        // Reset on every press, so an empty name field saves under the default name without the
        // overwrite check.
        projectName = "DefaultAirspace";
        if(projectNameInput.text == "")
        {
            SaveData();
            return;
        }
        projectName = projectNameInput.text;
        if (!File.Exists(dataPath + projectNameInput.text + ".json"))
        {
            SaveData();
            return;
        }
        // projectName is already set here, so a later call to SaveData writes under this name.
        WarningBox.SetActive(true);
    }
    
    public void SaveData()
    {
        // The factor 2 captures at twice the screen resolution; Unity writes the image at the end
        // of the frame.
        ScreenCapture.CaptureScreenshot(dataPath + projectName + ".png", 2);
        Debug.Log("Screenshot saved: " + dataPath + projectName+ ".png");

        gameObject.GetComponent<RuntimeExporterMono>().Export3D(projectName);

        int cnt = 0;
        GameObject[] markers = GameObject.FindGameObjectsWithTag("Marker");
        string[] jsonStr = new string[markers.Length];
        // The array only grows; unused entries past the marker count are never written, because
        // jsonStr is sized to the markers.
        if (markerObj.Length < markers.Length) System.Array.Resize(ref markerObj, markers.Length);
        foreach (GameObject marker in markers)
        {
            markerObj[cnt].name = marker.name;
            markerObj[cnt].posx = marker.transform.position.x;
            markerObj[cnt].posy = marker.transform.position.y;
            markerObj[cnt].posz = marker.transform.position.z;
            markerObj[cnt].rotx = marker.transform.rotation.eulerAngles.x;
            markerObj[cnt].roty = marker.transform.rotation.eulerAngles.y;
            markerObj[cnt].rotz = marker.transform.rotation.eulerAngles.z;
            markerObj[cnt].scx = marker.transform.localScale.x;
            markerObj[cnt].scy = marker.transform.localScale.y;
            markerObj[cnt].scz = marker.transform.localScale.z;

            jsonStr[cnt] = JsonUtility.ToJson(markerObj[cnt]); 
            cnt++;
        }

        // Truncating first and then appending leaves the file holding exactly this save's lines,
        // one record per line.
        File.WriteAllText(dataPath + projectName + ".json", string.Empty);
        File.AppendAllLines((dataPath + projectName + ".json"), jsonStr);
    }
    public void DataPathChanged()
    {
        dataPath = dataPathInput.text;
    }
}
