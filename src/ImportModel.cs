/*
 * Lets the user pick a DXF or DWG file, loads it through CADImporter2D inside a coroutine, then
 * finds the resulting object named "CAD". It sets that object's scale, rotation and position,
 * hands it and its path to PlanControl, and adds box colliders to its parts that have mesh
 * renderers. The unit buttons set an absolute scale per drawing unit. ScaleToScreenButton
 * multiplies the current scale so the model fills 90% of the orthographic camera's view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SFB;
using TMPro;


public class ImportModel : MonoBehaviour
{
    public Camera targetCamera;  
    public GameObject loadingBox;
    private float padding = 0.9f; 
    
    public GameObject cadModel;
    private ExtensionFilter[] CADextensions = new[] 
    {
        new ExtensionFilter("CAD drawing", new string[] { "dxf", "dwg" }),
    };


    public void ImportButton()
    {
        // Only one file can be chosen and only the first path is used; a cancelled dialog returns
        // an empty array and nothing happens.
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", CADextensions, false);

        if (paths.Length > 0)
        {
            loadingBox.SetActive(true);
            StartCoroutine(ImportCoroutine(paths[0]));
        }
    }

    public IEnumerator ImportCoroutine(string path)
    {
        // Waiting one frame lets the loading box be drawn before the load runs.
        yield return null;
        CADImporter2D.CADImporter2DLoad.LoadFile(path);
        loadingBox.SetActive(false);

        cadModel = GameObject.Find("CAD");
        if (cadModel != null)
        {
            // 0.001 treats drawing units as millimetres, the same factor as ScaleToMm.
            cadModel.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            cadModel.transform.localRotation = Quaternion.Euler(-90, -90, 0);
            cadModel.transform.position = new Vector3(-5, 4.5f, 0);
            GetComponent<PlanControl>().planeDXF = cadModel;
            GetComponent<PlanControl>().loadedFilePath.text = path;

            // GetComponentsInChildren includes the root itself; only parts with a MeshRenderer and
            // no existing BoxCollider get a new one.
            foreach (Transform trans in cadModel.GetComponentsInChildren<Transform>())
            {
                if (trans.GetComponent<MeshRenderer>() != null)
                {
                    BoxCollider boxCollider = trans.GetComponent<BoxCollider>();
                    if (boxCollider == null)
                    {
                        boxCollider = trans.gameObject.AddComponent<BoxCollider>();

                        // Text parts get a flat collider matching their rect; the centre is
                        // shifted by half the size, so a 40×10 rect spans from the local origin to
                        // (40, 10).
                        if (trans.GetComponent<TextMeshPro>() != null)
                        {
                            RectTransform rectTransform = trans.GetComponent<RectTransform>();
                            boxCollider.size = new Vector3(rectTransform.rect.width, rectTransform.rect.height,0);
                            boxCollider.center = new Vector3(rectTransform.rect.width/2, rectTransform.rect.height/2,0);
                        }
                    }
                }
            }
        }
    }

    public void ScaleToScreenButton()
    {
        if (cadModel == null || targetCamera == null)
            return;

        Bounds bounds = CalculateObjectBounds(cadModel);

        // orthographicSize is half the view height, e.g. size 5 at aspect 1.6 gives a view of 10
        // by 16 units.
        float screenHeight = targetCamera.orthographicSize * 2;
        float screenWidth = screenHeight * targetCamera.aspect;

        float objectWidth = bounds.size.x;
        // The bounds' X and Z extents are compared with the view's width and height.
        float objectHeight = bounds.size.z;

        float scaleX = (screenWidth / objectWidth) * padding;
        float scaleY = (screenHeight / objectHeight) * padding;

        // The smaller factor fits both sides: bounds of 32 by 8 in that view give scaleX 16 / 32 *
        // 0.9 = 0.45 and scaleY 10 / 8 * 0.9 = 1.125, so 0.45 is used.
        float uniformScale = Mathf.Min(scaleX, scaleY);

        // Applied on top of the current scale, so it works after any unit button.
        cadModel.transform.localScale *= uniformScale;
    }

    private Bounds CalculateObjectBounds(GameObject obj)
    {
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();

        if (renderers.Length == 0)
        {
            return new Bounds(obj.transform.position, Vector3.zero);
        }

        // Starting from the first renderer's bounds keeps an empty bounds at the origin out of the
        // union.
        Bounds bounds = renderers[0].bounds;
        foreach (Renderer renderer in renderers)
        {
            bounds.Encapsulate(renderer.bounds);
        }

        return bounds;
    }

    /// <summary>
    /// The unit buttons set the metres per drawing unit outright, replacing any earlier fit: 0.3048
    /// for feet, 0.0254 for inches, 0.001 for millimetres, 1 for metres.
    /// </summary>
    public void ScaleToFt()
    {
        cadModel.transform.localScale = new Vector3(0.3048f, 0.3048f, 0.3048f);
    }
    public void ScaleToInch()
    {
        cadModel.transform.localScale = new Vector3(0.0254f, 0.0254f, 0.0254f);
    }
    public void ScaleToMm()
    {
        cadModel.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
    }
    public void ScaleToM()
    {
        cadModel.transform.localScale = new Vector3(1, 1, 1);
    }

    public void UnloadModelButton()
    {
        if(cadModel != null) Destroy(cadModel);
    }
    
}
