/*
 * Backs one entry in a list of saved data files. showData reads the file named by the LoadFileName
 * child from Export.dataPath, parses each line as one JSON objData record, and builds a group
 * object named after the file, holding one cube per record. deleteData destroys that group and its
 * material. The buttons switch so that Show works only while the data is hidden, and Delete and
 * Color only while it is shown.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DataFileControl : MonoBehaviour
{
    
    string jsonString;
    string filename;
    /// <summary>
    /// Sized by showData to the file's lines.
    /// </summary>
    Export.objData[] jsonData = new Export.objData[16];
    public Button ShowButton, DeleteButton, ColorButton;
    Material objMat;
    
    public void showData()
    {
        filename = transform.Find("LoadFileName").GetComponent<Text>().text;
        int cnt = 0;
        string[] lines = File.ReadAllLines(Export.dataPath + filename);
        // Resized to the line count, so jsonData holds exactly one record per line.
        jsonData = new Export.objData[lines.Length];
        foreach (string line in lines)
        {
            jsonData[cnt] = JsonUtility.FromJson<Export.objData>(line);
            cnt++;
        }

        GameObject objGroup = new GameObject(filename);
        // The tag lets Compare find this group among the shown data sets.
        objGroup.tag = "ShownData";
        // One material shared by every cube, so colorChange recolours the whole set at once.
        objMat = new Material(Shader.Find("Standard"));

        // One cube per line of the file.
        foreach (Export.objData data in jsonData)
        {
            GameObject IdObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            IdObject.transform.parent = objGroup.transform;
            IdObject.name = data.name;
            IdObject.transform.position = new Vector3(data.posx, data.posy, data.posz);
            IdObject.transform.localRotation = Quaternion.Euler(data.rotx, data.roty, data.rotz);
            IdObject.transform.localScale = new Vector3(data.scx, data.scy, data.scz);
            IdObject.GetComponent<Renderer>().material = objMat;

            // Each cube gets an ObjectSelect component.
            IdObject.AddComponent<ObjectSelect>();
        }

        GetComponent<Image>().color = new Color32(70, 70, 70, 255);
        DeleteButton.interactable = true;
        ColorButton.interactable = true;
        ShowButton.interactable = false;
    }

    public void deleteData()
    {
        // The group is found by the file name it was given in showData, so showData must have run
        // first.
        Destroy(GameObject.Find(filename));
        Destroy(objMat);

        GetComponent<Image>().color = new Color32(48, 48, 48, 255);
        DeleteButton.interactable = false;
        ColorButton.interactable = false;
        ShowButton.interactable = true;
    }

    public void colorChange()
    {
        objMat.color = Random.ColorHSV();
    }
}
