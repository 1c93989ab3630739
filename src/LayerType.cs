/// <summary>
/// What a layer holds, as saved in presets.
/// </summary>
public enum LayerType
{
    PDF,
    Image,
    CAD
}
