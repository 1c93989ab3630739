/*
 * Lets the user mark two points on a preview of the active layer's texture, type the real distance
 * between them, and rescales that layer's plane to match. ActivateAutoScaler sizes the preview to
 * the texture's aspect ratio and opens the panel. While the panel is open, Update places up to two
 * points, drags placed ones (Shift snaps to an axis), zooms and pans the preview, and draws a line
 * between the two markers. ApplyAutoScaler turns the stored 0..1 point coordinates into texture
 * pixels, derives metres per pixel, scales the plane and resets the points. Each point is kept
 * twice: as its marker's anchored position in preview-local units, and as a normalized coordinate
 * in points.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Valve.VR;

public class AutoScaler : MonoBehaviour
{
    public GameObject autoScalerUI;
    public GameObject blackoutPanel;
    public Image previewImage;
    public InputField measurement;
    private LayerManager layerManager;
    private Texture2D activeTexture;
    private float measurementMeters;
    /// <summary>
    /// Index 0 is a fixed centre entry paired with the origin marker; user points live only at
    /// indices 1 and 2.
    /// </summary>
    private Vector2[] points = new Vector2[3];
    public GameObject[] pointMarkers = new GameObject[3];
    /// <summary>
    /// Next free user slot: 1 before any point, 3 once both points exist.
    /// </summary>
    private int pointIndex = 1;
    /// <summary>
    /// Marker being dragged, or -1 when none is.
    /// </summary>
    private int selectedPointIndex = -1;
    private GameObject originMarker;
    private float zoomSpeed = 0.3f;
    private float minZoom = 0.5f;
    private float maxZoom = 4f;
    public GameObject lineObject;
    public Text lineDistance;
    public bool showLineDistance;
    public bool snapToAxis;
    private float scroll;
    private RectTransform imageContainer;
    private Vector2 lastMousePosition;

    void Start()
    {
        layerManager = GetComponent<LayerManager>();
        imageContainer = previewImage.transform.parent as RectTransform;
        originMarker = new GameObject("OriginMarker");
        originMarker.transform.SetParent(imageContainer);
        originMarker.SetActive(false);
        pointMarkers[0] = originMarker;
        points[0] = new Vector2(0.5f, 0.5f);
    }

    void Update()
    {
        if (autoScalerUI.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 localCursor;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    previewImage.rectTransform,
                    Input.mousePosition, null,
                    out localCursor
                );
                // A press within reach of a placed marker starts a drag on it; otherwise a new
                // point is added, but only while a slot is free and the press falls on the image.
                selectedPointIndex = GetSelectedPointIndex(localCursor);
                if (selectedPointIndex != -1)
                {
                    StartDraggingPoint(localCursor);
                }
                else if (pointIndex < 3 && IsWithinImageBounds(localCursor, previewImage.rectTransform))
                {
                    // Treats the pivot as the rect's centre: adding half the size and dividing
                    // maps the local cursor to 0..1, e.g. x = -100 in a 400-wide rect gives (-100
                    // + 200) / 400 = 0.25.
                    float x = (localCursor.x + previewImage.rectTransform.rect.width * 0.5f) / previewImage.rectTransform.rect.width;
                    float y = (localCursor.y + previewImage.rectTransform.rect.height * 0.5f) / previewImage.rectTransform.rect.height;
                    points[pointIndex] = new Vector2(x, y);
                    pointMarkers[pointIndex].GetComponent<RectTransform>().anchoredPosition = localCursor;
                    pointMarkers[pointIndex].SetActive(true);
                    pointIndex++;
                }
            }
            if (Input.GetMouseButton(0) && selectedPointIndex != -1)
            {
                Vector2 localCursor;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    previewImage.rectTransform,
                    Input.mousePosition, null,
                    out localCursor
                );
                DragPoint(selectedPointIndex, localCursor);
            }
            // Releasing the button restores the marker's idle red and ends the drag.
            if (Input.GetMouseButtonUp(0) && selectedPointIndex != -1)
            {
                pointMarkers[selectedPointIndex].GetComponent<Image>().color = Color.red;
                selectedPointIndex = -1;
            }

            scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                // Zoom is additive on the current scale and clamped to 0.5..4, e.g. scale 1 with a
                // scroll of 0.1 becomes 1 + 0.1 * 0.3 = 1.03.
                float zoom = Mathf.Clamp(imageContainer.localScale.x + scroll * zoomSpeed, minZoom, maxZoom);
                imageContainer.localScale = new Vector3(zoom, zoom, 1f);
            }

            if (Input.GetMouseButton(1))
            {
                // Panning uses the mouse position stored at the end of the previous frame, so the
                // container moves by exactly the cursor's movement since then.
                Vector2 mouseDelta = (Vector2)Input.mousePosition - lastMousePosition;
                imageContainer.anchoredPosition += mouseDelta;
            }
            // Stored every frame, not only while panning, so a new right-drag starts from a fresh
            // position instead of jumping.
            lastMousePosition = Input.mousePosition;
            // The line is placed at the first marker, stretched to the markers' distance and
            // rotated toward the second: for diff (30, 40) it is 50 units long at about 53.13
            // degrees.
            if (pointMarkers[1].activeSelf && pointMarkers[2].activeSelf)
            {
                Vector2 pos1 = pointMarkers[1].GetComponent<RectTransform>().anchoredPosition;
                Vector2 pos2 = pointMarkers[2].GetComponent<RectTransform>().anchoredPosition;
                Vector2 diff = pos2 - pos1;

                RectTransform lineRect = lineObject.GetComponent<RectTransform>();
                lineRect.gameObject.SetActive(true);

                // The label's text and position are updated either way; this flag only decides
                // whether it is switched on.
                if(showLineDistance) lineDistance.gameObject.SetActive(true);

                lineRect.anchoredPosition = pos1;
                lineRect.sizeDelta = new Vector2(diff.magnitude, 2);

                float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                lineRect.localRotation = Quaternion.Euler(0, 0, angle);

                // This figure is in preview-local units, not texture pixels, so it changes with
                // the preview's size.
                lineDistance.text = $"{(int)diff.magnitude} px";
                lineDistance.rectTransform.anchoredPosition = pos1 + diff * 0.5f;
            }
            else
            {
                lineObject.SetActive(false);
                lineDistance.text = "";
            }
        }
    }
    private int GetSelectedPointIndex(Vector2 localCursor)
    {
        // Only placed points (1 up to pointIndex - 1) can be picked, and the lowest index within
        // 15 local units wins when markers overlap.
        for (int i = 1; i < pointIndex; i++)
        {
            if (Vector2.Distance(localCursor, pointMarkers[i].GetComponent<RectTransform>().anchoredPosition) < 15f)
            {
                return i;
            }
        }
        return -1;
    }

    private void StartDraggingPoint(Vector2 localCursor)
    {
        pointMarkers[selectedPointIndex].GetComponent<Image>().color = Color.blue;
    }
    private void DragPoint(int index, Vector2 localCursor)
    {
        // A cursor outside the image is ignored, so the point stays at its last in-bounds
        // position.
        if (!IsWithinImageBounds(localCursor, previewImage.rectTransform))
            return;

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // With Shift held, the point snaps to the other point's row or column, whichever is
            // closer: other at (0, 0) and cursor at (50, 10) gives |50| > |10|, so y becomes 0 and
            // the line is horizontal.
            int otherIndex = index == 1 ? 2 : 1;
            if (pointMarkers[otherIndex].activeSelf)
            {
                Vector2 otherPos = pointMarkers[otherIndex].GetComponent<RectTransform>().anchoredPosition;
                Vector2 delta = localCursor - otherPos;

                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    localCursor.y = otherPos.y; // Snap to x-axis
                }
                else
                {
                    localCursor.x = otherPos.x; // Snap to y-axis
                }
            }
        }
        pointMarkers[index].GetComponent<RectTransform>().anchoredPosition = localCursor;

        // Same normalization as placing a point, so points stays in step with the marker.
        float x = (localCursor.x + previewImage.rectTransform.rect.width * 0.5f) / previewImage.rectTransform.rect.width;
        float y = (localCursor.y + previewImage.rectTransform.rect.height * 0.5f) / previewImage.rectTransform.rect.height;
        points[index] = new Vector2(x, y);
    }
    private bool IsWithinImageBounds(Vector2 localCursor, RectTransform imageRect)
    {
        return localCursor.x >= imageRect.rect.xMin && localCursor.x <= imageRect.rect.xMax &&
               localCursor.y >= imageRect.rect.yMin && localCursor.y <= imageRect.rect.yMax;
    }

    public void ActivateAutoScaler()
    {
        // A layer with an empty file path opens nothing.
        if (layerManager.layers[layerManager.iActiveLayer].filePath == "") return;

        activeTexture = layerManager.layers[layerManager.iActiveLayer].layerPlane.GetComponent<Renderer>().material.mainTexture as Texture2D;
        RectTransform previewImageRect = previewImage.GetComponent<RectTransform>();
        float ratio = (float)activeTexture.width / activeTexture.height;

        // Keeps the preview at the texture's aspect ratio. The current shorter side becomes the
        // height of wide images and the width of tall ones, and the other side grows.
        float side = Mathf.Min(previewImageRect.sizeDelta.x, previewImageRect.sizeDelta.y);
        // Example: a 300×200 preview gives side 200; a 1920×1080 texture (ratio about 1.78) makes
        // it about 356×200.
        if (ratio >= 1)
        {
            previewImageRect.sizeDelta = new Vector2(side * ratio, side);
        }
        else
        {
            previewImageRect.sizeDelta = new Vector2(side, side / ratio );
        }
        previewImage.sprite = Sprite.Create(activeTexture, new Rect(0, 0, activeTexture.width, activeTexture.height), new Vector2(0.5f, 0.5f));
        blackoutPanel.SetActive(true);
        previewImage.gameObject.SetActive(true);
        autoScalerUI.SetActive(true);
    }
    public void ApplyAutoScaler()
    {
        // Both points must be placed and not equal, or pixelDistance would be zero.
        if (pointIndex < 3 || points[1] == points[2])
        {
            SystemMonitor.consoleLog.text = "(!) Add 2 points first to calculate scale";
            return;
        }
        else if (measurement.text == ""){
            SystemMonitor.consoleLog.text = "(!) No input measurement. Type the distance first";
            return;
        }

        // Normalized differences times the texture's size give the distance in texture pixels,
        // e.g. points at x 0.25 and 0.75 on a 1000-pixel-wide texture are 500 pixels apart.
        float pixelWidth = Mathf.Abs((points[2].x - points[1].x) * activeTexture.width);
        float pixelHeight = Mathf.Abs((points[2].y - points[1].y) * activeTexture.height);
        float pixelDistance = Mathf.Sqrt(pixelWidth * pixelWidth + pixelHeight * pixelHeight);
        // Text that does not parse leaves the layer's scale as it was.
        if (!float.TryParse(measurement.text, out measurementMeters))
        {
            SystemMonitor.consoleLog.text = "(!) The measurement is not a number. Type the distance in metres";
            return;
        }
        // Example: 5 metres over 500 pixels gives 0.01 metres per pixel.
        float metersPerPixel = measurementMeters / pixelDistance;

        // The texture's full width and height in metres, divided by 10, become the plane's local X
        // and Z scale, e.g. 1000 px * 0.01 / 10 = 1; Y stays 1.
        layerManager.layers[layerManager.iActiveLayer].layerPlane.transform.localScale = new Vector3(activeTexture.width * metersPerPixel / 10, 1, activeTexture.height * metersPerPixel / 10);

        // Resetting the slot counter lets the next session overwrite points 1 and 2; every marker,
        // including the origin marker, is hidden.
        pointIndex = 1;
        foreach (GameObject pointMarker in pointMarkers)
        {
            pointMarker.SetActive(false);
        }
        previewImage.gameObject.SetActive(false);
        autoScalerUI.SetActive(false);
        blackoutPanel.SetActive(false);
    }
    /// <summary>
    /// Closes the panel without changing scale; placed points and pointIndex are kept for the next
    /// opening.
    /// </summary>
    public void CancelAutoScaler()
    {
        previewImage.gameObject.SetActive(false);
        autoScalerUI.SetActive(false);
        blackoutPanel.SetActive(false);
    }
}
