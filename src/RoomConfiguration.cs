/*
 * Reads a JSON config from StreamingAssets at start and sets up the projection camera, UI camera
 * and displays from it. With viosoWarpBlend on, the projection camera renders into a room-sized
 * RenderTexture shown on the VIOSO canvas on the projection display, and a VIOSOCamera component
 * is added. Otherwise the camera renders straight to that display. Both camera sizes come from the
 * room height.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class RoomConfiguration : MonoBehaviour
{
    // The unmodified camera that views the Game "Room" scene
    public Camera projectionCamera; 
    
    // Secondary UI camera about 40% bigger, placed in front of the wall (for slight UI margin)
    public Camera uiCamera;

    // VIOSOCanvas object which covers the whole virtual room canvas
    public Canvas viosoCanvas;

    /// <summary>
    /// Resized to the display's pixel size in warp-blend mode.
    /// </summary>
    public GameObject renderTextureUI;

    [System.Serializable]
    private class Config
    {
        /// <summary>
        /// Field names must match the JSON keys. Keys absent from the file leave 0 or false.
        /// </summary>
        public int interfaceDisplay;
        public int projectionDisplay;
        public int projectionOrientation;

        public float roomWidthMeters;
        public float roomHeightMeters;

        public bool viosoWarpBlend;

        public int roomWidthPixels;
        public int roomHeightPixels;
        public int displayWidthPixels;
        public int displayHeightPixels;

        public bool enableFileWatcher;
    }

    private string configPath;

    [Header("Media Scene Only")]
    public GameObject mediaScenePlane;

    void Start()
    {
        configPath = Path.Combine(Application.streamingAssetsPath, "Zalmelia_config.json");
        LoadConfig();
    }

    void LoadConfig()
    {
        // Without the file, the cameras and displays keep their scene settings.
        if (!File.Exists(configPath))
            return;

        string json = File.ReadAllText(configPath);
        Config config = JsonUtility.FromJson<Config> (json);

        if (config.viosoWarpBlend)
        {
            renderTextureUI.GetComponent<RectTransform>().sizeDelta = new Vector2(config.displayWidthPixels, config.displayHeightPixels);

            // The room-resolution render target, with a 24-bit depth buffer.
            RenderTexture rt = new RenderTexture(config.roomWidthPixels, config.roomHeightPixels, 24);
            
            projectionCamera.targetTexture = rt;
            Debug.Log("RT created");
            
            viosoCanvas.gameObject.SetActive(true);
            viosoCanvas.GetComponentInChildren<RawImage>().texture = rt;
            
            // also add Vioso Camera script to projectionCamera

            if(!Application.isEditor)
                Display.displays[config.projectionDisplay].Activate(); // has to be called upon initialization
            viosoCanvas.targetDisplay = config.projectionDisplay;
            // An orthographic size is half the vertical view, so the camera spans exactly the room
            // height: 3 m gives 1.5.
            projectionCamera.orthographicSize = config.roomHeightMeters*0.5f;
            projectionCamera.gameObject.AddComponent<VIOSOCamera>();
            projectionCamera.GetComponent<VIOSOCamera>().staticEyepoint = true;
            projectionCamera.GetComponent<VIOSOCamera>().customIniPath = Path.Combine(Application.streamingAssetsPath, "VIOSOWarpBlend.ini");
            Debug.Log("VIOSO Camera script added!");
        }
        else
        {
            projectionCamera.orthographicSize = config.roomHeightMeters*0.5f;

            if(!Application.isEditor)
                Display.displays[config.projectionDisplay].Activate(); // has to be called upon initialization
            projectionCamera.targetDisplay = config.projectionDisplay;
        }

        if (config.projectionOrientation != 0)
        {
            // A nonzero orientation replaces the camera's rotation with Euler(90, orientation,
            // 90). Zero keeps the scene rotation.
            projectionCamera.transform.rotation = Quaternion.Euler(90, config.projectionOrientation, 90);
        }

        // Widens the UI view by 35%: a 3 m room gives 1.5 × 1.35 = 2.025.
        uiCamera.orthographicSize = config.roomHeightMeters * 0.5f * 1.35f;
                
        // The shift grows with the view size: 0.0647 × 2.025 + 0.053 ≈ 0.184. It is added to the
        // current x, so each run moves the camera again.
        float uiCameraXOffset = 0.0647f * uiCamera.orthographicSize + 0.053f;
        Vector3 uiCameraNewPosition = uiCamera.transform.position;
        uiCameraNewPosition.x += uiCameraXOffset;
        uiCamera.transform.position = uiCameraNewPosition;
        
        // only for Media scene (in Game scene we don't have this element)
        if(mediaScenePlane)
            mediaScenePlane.transform.localScale = new Vector3(0.1f*config.roomWidthMeters, 1.0f, 0.1f*config.roomHeightMeters);
        
        // This can only turn LayerManager's file watcher on, never off, and expects LayerManager
        // on this GameObject.
        if(config.enableFileWatcher)
        {
            GetComponent<LayerManager>().enableFileWatcher = true;
        }
    }
}
