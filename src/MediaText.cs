/*
 * Mirrors UI input onto a TextMeshPro text on the floor. The input field sets its text, one slider
 * sets its size, and three sliders set its color channels, with a label tinted to match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MediaText : MonoBehaviour {
    public InputField inputField;
    public TextMeshPro floorText;
    public GameObject mediaPlane;
    public Text colorlabelSquare; // UI label that shows the current text color

    void Start() {
        colorlabelSquare.color = floorText.color;

        // Adjust the RectTransform size of TMP
        RectTransform rectTransform = floorText.GetComponent<RectTransform>();
        if (rectTransform != null) {
            // Sizes the text area from the plane's scale; for example, scale (2, 1, 3) gives a 20
            // by 30 rect.
            rectTransform.sizeDelta = new Vector2(10f * mediaPlane.transform.localScale.x, 10f * mediaPlane.transform.localScale.z);
        }
    }

    public void UpdateFloorText() {
        floorText.text = inputField.text;
    }

    public void UpdateTextSize(float value) {
        // A slider value of 0.5 gives font size 5.
        floorText.fontSize = value * 10;
    }

    public void UpdateColorR(float value) {
        // Each channel setter keeps the other two channels, and the three-argument Color sets
        // alpha to 1, so any other alpha is reset.
        floorText.color = new Color(value, floorText.color.g, floorText.color.b);
        colorlabelSquare.color = floorText.color;
    }
    public void UpdateColorG(float value) {
        floorText.color = new Color(floorText.color.r, value, floorText.color.b);
        colorlabelSquare.color = floorText.color;
    }
    public void UpdateColorB(float value) {
        floorText.color = new Color(floorText.color.r, floorText.color.g, value);
        colorlabelSquare.color = floorText.color;
    }
}
