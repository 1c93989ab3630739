/*
 * Holds shared UI colours set in the inspector; only the eye-button pair has defaults in code, a
 * darker grey for off and a lighter one for on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ColorPalette : MonoBehaviour
{
    public Color EyeButtonOff = new Color32(70,70,70,255);
    public Color EyeButtonOn = new Color32(164,164,164,255);
    public Color LayerPassive;
    public Color LayerActive;
    public Color ButtonPassive; 
    public Color ButtonActive;
    public Color VGreen;
    public Color VBlue;
}
