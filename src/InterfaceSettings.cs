/*
 * Controls the display plane's look and an orthographic camera, and resets tracked markers. Start
 * records the plane's first texture and the camera's starting position and size, which ShowGrid
 * and RecenterCamera restore. Update applies scroll zoom and right-drag panning only while
 * ToggleCamPanZoom has switched them on. ShowWelcome loads a picture once through a file picker
 * and then reuses it. RefreshTrackingButton runs a coroutine that parks each tagged marker with
 * tracking off, then counts connected generic trackers and shows the count.
 */
using SFB;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

public class InterfaceSettings : MonoBehaviour
{
    public Renderer planeRenderer;
    /// <summary>
    /// Captured in Start, before any Show method replaces the texture.
    /// </summary>
    private Texture originalTexture;

    private Texture2D welcomeTexture;
    private bool bWelcomeImgLoaded = false;

    public GameObject CameraObj;
    private Camera orthoCam;
    private Vector3 initialPosition;
    private float initialZoom;
    private bool bCamPanZoom = false;
    public float zoomSpeed = 1f;
    public float panSpeed = 0.5f;
    public float minZoom = 2f;
    public float maxZoom = 10f;
    private Vector3 dragOrigin;

    private bool panXAxis = true;
    private bool panYAxis = true;

    public Vector3 markerDefaultPosition;

    public GameObject loadingBox;
    public Text statusText;

    public GameObject statusImage;

    void Start()
    {
        originalTexture = planeRenderer.material.mainTexture;
        orthoCam = CameraObj.GetComponent<Camera>();
        initialPosition = CameraObj.transform.position;
        initialZoom = orthoCam.orthographicSize;
    }
    void Update()
    {
        if(bCamPanZoom)
        {
            // Zoom with mouse scroll
            float scrollInput = Input.GetAxis("Mouse ScrollWheel");
            if (scrollInput != 0f)
            {
                // Scrolling up shrinks the orthographic size, which zooms in; the size is then
                // clamped to minZoom..maxZoom.
                orthoCam.orthographicSize -= scrollInput * zoomSpeed;
                orthoCam.orthographicSize = Mathf.Clamp(orthoCam.orthographicSize, minZoom, maxZoom);
            }

            // Pan camera with right mouse button
            if (Input.GetMouseButtonDown(1))
            {
                // Store the initial drag point
                dragOrigin = orthoCam.ScreenToWorldPoint(Input.mousePosition);
            }

            if (Input.GetMouseButton(1))
            {
                // Calculate the difference in world space
                Vector3 difference = dragOrigin - orthoCam.ScreenToWorldPoint(Input.mousePosition);

                // Apply movement only along enabled axes
                float adjustedX = panXAxis ? difference.x : 0;
                // The Y-axis flag drives world Z, since the camera pans across the XZ plane.
                float adjustedZ = panYAxis ? difference.z : 0;

                // Move the camera along the X or Z axis based on user input
                CameraObj.transform.position += new Vector3(adjustedX, 0, adjustedZ);
            }
        }
    }

    public void ShowGrid()
    {
        planeRenderer.material.color = Color.white;
        planeRenderer.material.mainTexture = originalTexture;
    }

    public void ShowWhite()
    {
        // With no texture, the material colour alone fills the plane.
        planeRenderer.material.mainTexture = null;
        planeRenderer.material.color = Color.white;
    }

    public void ShowBlack()
    {
        planeRenderer.material.mainTexture = null;
        planeRenderer.material.color = Color.black;
    }

    public void ShowWelcome()
    {
        // Resetting to white keeps the texture from being tinted after ShowBlack.
        planeRenderer.material.color = Color.white;
        // After the first successful load the cached texture is reused, with no dialog.
        if(bWelcomeImgLoaded && welcomeTexture!= null)
        {
            planeRenderer.material.mainTexture = welcomeTexture;
            return;
        }

        var extensions = new[] { new ExtensionFilter("Image", "PNG", "JPG", "JPEG", "BMP") };
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
        if (paths.Length > 0)
        {
            byte[] imageData = File.ReadAllBytes(paths[0]);
            welcomeTexture = new Texture2D(2, 2);
            welcomeTexture.LoadImage(imageData);
            planeRenderer.material.mainTexture = welcomeTexture;
            bWelcomeImgLoaded = true;
        }
    }

    public void RecenterCamera()
    {
            CameraObj.transform.position = initialPosition;
            orthoCam.orthographicSize = initialZoom;
    }

    public void ToggleCamPanZoom()
    {
        bCamPanZoom = !bCamPanZoom;
    }

    public void RefreshTrackingButton()
    {
        StartCoroutine(RefreshTrackingCoroutine());
    }

    private IEnumerator RefreshTrackingCoroutine()
    {
        loadingBox.SetActive(true);
        GameObject[] trackers = GameObject.FindGameObjectsWithTag("Marker");
        foreach (GameObject tracker in trackers)
        {
            SteamVR_TrackedObject trackingScript = tracker.GetComponent<SteamVR_TrackedObject>();
            if (trackingScript != null)
            {
                // Disable the tracking component
                trackingScript.enabled = false;

                // Move the object
                tracker.transform.position = markerDefaultPosition;

                // Wait 1 seconds
                yield return new WaitForSeconds(1f);

                // Re-enable the tracking component
                trackingScript.enabled = true;
            }
        }
        int activeTrackers = 0;
        // The loop index is the OpenVR device index; only connected devices of class
        // GenericTracker are counted.
        for (uint i = 0; i < SteamVR.connected.Length; i++)
        {
            if (SteamVR.connected[i] &&
                SteamVR.instance.hmd.GetTrackedDeviceClass(i) == ETrackedDeviceClass.GenericTracker)
            {
                activeTrackers++;
            }
        }
        statusText.enabled = true;
        statusText.text = "- Status: " + activeTrackers + " active tracker(s).";
        loadingBox.SetActive(false);
    }

    /// <summary>
    /// Logs the serial and model number of each device slot, skipping slots where both are empty.
    /// One StringBuilder is reused for both queries, and each result is read into a string right
    /// after its call.
    /// </summary>
    private void ListTrackerSerials()
    {
        Debug.Log(OpenVR.System.GetTrackedDeviceClass(0));
        for (int i = 0; i < SteamVR.connected.Length; i++)
        {
            ETrackedPropertyError error = new ETrackedPropertyError();

            StringBuilder managedString = new StringBuilder();

            OpenVR.System.GetStringTrackedDeviceProperty((uint)i, ETrackedDeviceProperty.Prop_SerialNumber_String, managedString, 32768U, ref error);
            string serialNumber = managedString.ToString();

            OpenVR.System.GetStringTrackedDeviceProperty((uint)i, ETrackedDeviceProperty.Prop_ModelNumber_String, managedString, 32768U, ref error);
            string modelNumber = managedString.ToString();

            if (serialNumber.Length > 0 || modelNumber.Length > 0)
            {
                Debug.Log("Device " + i + " = " + serialNumber + " | " + modelNumber);
            }
        }
    }

}
