/*
 * Data holder with no behaviour of its own, linking one layer's source file, type and PDF page
 * choice to its opacity, colour, visibility and control buttons and the plane it draws on;
 * pdfPageIndex starts at 0, the first page.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class LayerData : MonoBehaviour
{
    public int LayerIndex;
    public Button importButton;
    public Text fileName;
    public string filePath;
    public LayerType layerType;
    public int pdfPageIndex = 0;
    public Slider opacitySlider;
    public Button colorInvert;
    public Button colorGreen;
    public Button colorBlue;
    public Button colorRed;
    public Button colorPink;
    public Button colorWhite;
    public Button visibilityButton;
    public Button controlButton;
    public Button controlButtonExtra_bg;
    public GameObject layerPlane;




}
