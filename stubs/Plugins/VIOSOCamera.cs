// Stand-in for the VIOSO warp-blend camera plug-in (projector hardware): a plain component with its two settings.
public class VIOSOCamera : UnityEngine.MonoBehaviour
{
    public bool staticEyepoint;
    public string customIniPath;
}
