using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hands the scene's console log and loading box to the scripts that report through them.
/// </summary>
public class SystemMonitor : MonoBehaviour
{
    public Text consoleLogText;
    public GameObject loadingBoxObject;
    public static Text consoleLog;
    public static GameObject loadingBox;

    void Start()
    {
        consoleLog = consoleLogText;
        loadingBox = loadingBoxObject;
    }
}
