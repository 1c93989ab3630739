/*
 * Loads a raster image or a PDF page, shows it in a UI image where the user places two points, and
 * turns a typed real-world distance between them into the scale of a textured plane. LoadImage, or
 * LoadPDF's file-picker path, fills loadedImage, resizes displayImage to the picture's aspect
 * ratio and sets bImageLoaded, which gates all mouse handling in Update. Clicks then add, select
 * and drag markers whose normalized positions go into points. CalculateScale or SkipAutoScaler
 * then scales planeDXF, textures it, hides the picking UI, resets pointIndex and clears
 * bImageLoaded.
 */
using Paroxe.PdfRenderer;
using SFB;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ImportPicture : MonoBehaviour
{
    public Image displayImage; 
    public GameObject autoScalerUI;
    public InputField measurement;
    public Button calculateScaleButton; 

    private Texture2D loadedImage;
    private float measurementMeters;
    /// <summary>
    /// Gates every input branch in Update; set by LoadImage and LoadPDF's picker path, cleared by
    /// CalculateScale, SkipAutoScaler and UnloadButton.
    /// </summary>
    private bool bImageLoaded = false;

    public GameObject originMarker; 
    public Text originText;
    public GameObject planeDXF;

    /// <summary>
    /// Slot 0 is the origin, fixed at the image centre in Start; slots 1 and 2 hold user points
    /// normalized to 0..1 across the display rect, where 0 is the left or bottom edge and 1 the
    /// right or top.
    /// </summary>
    private Vector2[] points = new Vector2[3];
    private GameObject[] pointMarkers = new GameObject[3];
    private Text[] pointTexts = new Text[3];
    /// <summary>
    /// Next slot to fill; it starts at 1 because slot 0 is the origin. It reaches 3 once both
    /// points are placed, which CalculateScale requires, and GetSelectedPointIndex only searches
    /// slots below it.
    /// </summary>
    private int pointIndex = 1;
    private int selectedPointIndex = -1; // Index of the point currently being dragged

    public Camera projectionCamera; // used to overcome scaling issues with skipAutoscale

    PDFDocument pdfDocument;
    PDFRenderer pdfRenderer;
    int pdfPageCount = 0;
    /// <summary>
    /// Width over height of the page last measured; render height is derived from it for a fixed
    /// 8000-pixel width.
    /// </summary>
    float pdfRatio;

    public GameObject PdfPageUI;
    public Text pdfPageCountUI;

    private Vector2 originPoint;

    private float zoomSpeed = 0.1f; // Speed of zooming
    private float minZoom = 0.5f;  // Minimum zoom level
    private float maxZoom = 2.0f;  // Maximum zoom level

    public RectTransform imageContainer; // The container holding the image

    /// <summary>
    /// Refreshed every frame in Update, even when not panning, so the first right-drag frame moves
    /// only by that frame's delta rather than a stale jump.
    /// </summary>
    private Vector2 lastMousePosition;   // To track panning movement

    private float scroll;
    void Start()
    {
        // establish origin marker at 0.5, 0.5
        pointMarkers[0] = originMarker;
        pointTexts[0] = originText;
        points[0] = new Vector2(0.5f, 0.5f);

        //declare and handle marker object prefabs on new points
        for (int i = 1; i < pointMarkers.Length; i++)
        {
            // Markers and labels are parented to displayImage, so their anchoredPosition shares
            // the local space that ScreenPointToLocalPointInRectangle returns in Update. They stay
            // hidden until a point is placed.
            pointMarkers[i] = new GameObject("PointMarker" + i);
            Image markerImage = pointMarkers[i].AddComponent<Image>();
            markerImage.color = Color.red;
            markerImage.GetComponent<RectTransform>().sizeDelta = new Vector2(10, 10);
            pointMarkers[i].transform.SetParent(displayImage.transform, false);
            pointMarkers[i].SetActive(false);

            GameObject textObj = new GameObject("PointText" + i);
            pointTexts[i] = textObj.AddComponent<Text>();
            pointTexts[i].font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            pointTexts[i].fontSize = 14;
            pointTexts[i].color = Color.red;
            pointTexts[i].transform.SetParent(displayImage.transform, false);
            pointTexts[i].gameObject.SetActive(false);
        }

        // The button is the only route to CalculateScale; it does nothing useful until two points
        // exist.
        calculateScaleButton.onClick.AddListener(CalculateScale);
    }

    public void LoadImage()
    {
        var extensions = new[] { new ExtensionFilter("Image", "PNG", "JPG", "JPEG", "BMP") };
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
        // A cancelled dialog returns no paths and leaves all state unchanged.
        if (paths.Length > 0)
        {
            byte[] imageData = File.ReadAllBytes(paths[0]);
            // The 2x2 size is only a placeholder; Texture2D.LoadImage resizes the texture to the
            // file's dimensions.
            loadedImage = new Texture2D(2, 2);
            loadedImage.LoadImage(imageData);
            RectTransform rect = displayImage.GetComponent<RectTransform>();
            float aspectRatio = (float)loadedImage.width / loadedImage.height;
            // The rect's shorter side becomes the height for landscape images and the width for
            // portrait ones, stretching the other side, e.g. a 200x200 rect with a 2:1 image becomes
            // 400x200.
            float side = Mathf.Min(rect.sizeDelta.x, rect.sizeDelta.y);
            if (aspectRatio >= 1)
            {
                rect.sizeDelta = new Vector2(side * aspectRatio, side);
            }
            else 
            {
                rect.sizeDelta = new Vector2(side, side / aspectRatio);
            }
            // The sprite covers the whole texture with a centred pivot, matching the centre-based
            // normalization used for clicks.
            displayImage.sprite = Sprite.Create(loadedImage, new Rect(0, 0, loadedImage.width, loadedImage.height), new Vector2(0.5f, 0.5f));
            displayImage.gameObject.SetActive(true);
            autoScalerUI.SetActive(true);
            bImageLoaded = true;
            // Shows the chosen path in PlanControl's loadedFilePath text.
            GetComponent<PlanControl>().loadedFilePath.text = paths[0];
        }
    }

    void Update()
    {
        // perform no operations until image loaded is true
        if (bImageLoaded)
        {
            // click behaviour
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 localCursor;
                // A null camera is what this call expects for a Screen Space Overlay canvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(displayImage.rectTransform, Input.mousePosition, null, out localCursor);



                // Check if the user clicked on an existing point
                selectedPointIndex = GetSelectedPointIndex(localCursor);
                // Hit-testing placed markers comes first, so a click near an existing point drags
                // it instead of adding a new one.
                if (selectedPointIndex != -1)
                {
                    // Start dragging the selected point
                    StartDraggingPoint(localCursor);
                }
                else if (pointIndex < 3 && IsWithinImageBounds(localCursor, displayImage.rectTransform))
                {
                    // Add a new point if within bounds
                    float normalizedX = (localCursor.x + displayImage.rectTransform.rect.width * 0.5f) / displayImage.rectTransform.rect.width;
                    float normalizedY = (localCursor.y + displayImage.rectTransform.rect.height * 0.5f) / displayImage.rectTransform.rect.height;

                    // Pixel coordinates only feed the label; for example, 0.25 on a
                    // 2000-pixel-wide image shows as 500.
                    Vector2 imageCoords = new Vector2(normalizedX * loadedImage.width, normalizedY * loadedImage.height);

                    points[pointIndex] = new Vector2(normalizedX, normalizedY);
                    pointMarkers[pointIndex].GetComponent<RectTransform>().anchoredPosition = localCursor;
                    pointMarkers[pointIndex].SetActive(true);

                    pointTexts[pointIndex].text = $"({Mathf.RoundToInt(imageCoords.x)}, {Mathf.RoundToInt(imageCoords.y)})";
                    pointTexts[pointIndex].rectTransform.anchoredPosition = localCursor + new Vector2(15, 0); // Offset text
                    pointTexts[pointIndex].gameObject.SetActive(true);

                    // After the second point this becomes 3, and later clicks can only select
                    // existing points.
                    pointIndex++;
                }
            }

            // dragging code for overriding the position of the marker points
            if (Input.GetMouseButton(0) && selectedPointIndex != -1)
            {
                Vector2 localCursor;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(displayImage.rectTransform, Input.mousePosition, null, out localCursor);
                DragPoint(selectedPointIndex, localCursor);
            }

            // conclude marker dragging
            if (Input.GetMouseButtonUp(0) && selectedPointIndex != -1)
            {
                // Stop dragging the point
                pointMarkers[selectedPointIndex].GetComponent<Image>().color = Color.red; // Reset point color
                selectedPointIndex = -1;
            }

            // Zoom on scroll
            scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                // Adjust the scale of the container
                float newScale = Mathf.Clamp(imageContainer.localScale.x + scroll * zoomSpeed, minZoom, maxZoom);
                imageContainer.localScale = new Vector3(newScale, newScale, 1);
            }

            // Pan with right mouse button
            if (Input.GetMouseButton(1)) // Right mouse button
            {
                Vector2 mouseDelta = (Vector2)Input.mousePosition - lastMousePosition;
                // The raw screen-pixel delta is added to the container's position, so panning
                // follows the mouse one-to-one.
                imageContainer.anchoredPosition += mouseDelta;
            }
            lastMousePosition = Input.mousePosition;
        }
    }

    // find the first placed point within the sensitivity radius of the click, if any
    int GetSelectedPointIndex(Vector2 localCursor)
    {
        // Starting at 1 keeps the origin marker fixed, and stopping below pointIndex skips hidden
        // markers that have not been placed. The first marker within 15 local units wins.
        for (int i = 1; i < pointIndex; i++)
        {
            if (Vector2.Distance(localCursor, pointMarkers[i].GetComponent<RectTransform>().anchoredPosition) < 15f) // Sensitivity radius
            {
                return i;
            }
        }
        return -1; // No point selected
    }

    /// <summary>
    /// Only tints the marker blue; the mouse-up branch in Update turns it red again.
    /// </summary>
    void StartDraggingPoint(Vector2 localCursor)
    {
        pointMarkers[selectedPointIndex].GetComponent<Image>().color = Color.blue;
    }

    /// <summary>
    /// A cursor outside the image leaves the marker and its stored point where they were for that
    /// frame. Otherwise the marker, normalized point and pixel label are all updated together.
    /// </summary>
    void DragPoint(int index, Vector2 localCursor)
    {
        if (IsWithinImageBounds(localCursor, displayImage.rectTransform))
        {
            pointMarkers[index].GetComponent<RectTransform>().anchoredPosition = localCursor;

            float normalizedX = (localCursor.x + displayImage.rectTransform.rect.width * 0.5f) / displayImage.rectTransform.rect.width;
            float normalizedY = (localCursor.y + displayImage.rectTransform.rect.height * 0.5f) / displayImage.rectTransform.rect.height;
            points[index] = new Vector2(normalizedX, normalizedY);

            Vector2 imageCoords = new Vector2(normalizedX * loadedImage.width, normalizedY * loadedImage.height);
            pointTexts[index].text = $"({Mathf.RoundToInt(imageCoords.x)}, {Mathf.RoundToInt(imageCoords.y)})";
            pointTexts[index].rectTransform.anchoredPosition = localCursor + new Vector2(15, 10);
        }
    }

    /// <summary>
    /// Edges are inclusive; the rect and the cursor are both in displayImage's local space.
    /// </summary>
    bool IsWithinImageBounds(Vector2 localCursor, RectTransform imageRect)
    {
        return localCursor.x >= imageRect.rect.xMin && localCursor.x <= imageRect.rect.xMax &&
               localCursor.y >= imageRect.rect.yMin && localCursor.y <= imageRect.rect.yMax;
    }



    void CalculateScale()
    {
        // Identical points would give a zero distance, and dividing by it below would make
        // metersPerPixel infinite, so both points must exist and differ.
        if (pointIndex < 3 || points[1] == points[2])
        {
            Debug.Log("add two points for measurements first to calculate autoscale ");
            return;
        }

        //calculate distance in world space with scale of X
        var xDist = Mathf.Abs(points[2].x-points[1].x) * loadedImage.width; //difference in normalized coordinates times pixel width
        var yDist =Mathf.Abs(points[2].y-points[1].y) * loadedImage.height;
        float distance = Mathf.Sqrt(xDist*xDist + yDist*yDist);

        // convert measured distance to meters and calc out final scale X
        if (!float.TryParse(measurement.text, out measurementMeters))
        {
            Debug.Log("type the measured distance as a number to calculate autoscale ");
            return;
        }
        // For example, 5 m over 500 px gives 0.01, and a 2000 px wide image then spans 20 m.
        float metersPerPixel = measurementMeters / distance;

        // For example, 0.01 metres per pixel across a 2000-pixel width gives 20 m, and 20 / 10 = a
        // scale of 2.
        Vector3 scale = new Vector3(
        ((loadedImage.width * metersPerPixel)/10), //plane mesh spans 10 units
        1,
        ((loadedImage.height * metersPerPixel)/10));

        planeDXF.transform.localScale = scale;
        planeDXF.GetComponent<Renderer>().material.mainTexture = loadedImage;

        //reset values post op
        pointIndex =1;
        foreach (var marker in pointMarkers) { marker.SetActive(false); }
        foreach (var text in pointTexts) { text.gameObject.SetActive(false); }
        displayImage.gameObject.SetActive(false);
        autoScalerUI.SetActive(false);
        planeDXF.SetActive(true);

        // Passes the configured plane to PlanControl.
        GetComponent<PlanControl>().planeDXF = planeDXF;

        // Stops Update's input handling until another image is loaded.
        bImageLoaded = false;
    }

    public void SkipAutoScaler()
    {
        planeDXF.GetComponent<Renderer>().material.mainTexture = loadedImage;
        // The size comes from the camera rather than a measurement: orthographic size 5 gives a
        // depth scale of 1, and a 2000x1000 image then gets a width scale of 2.
        float zAxisDim = projectionCamera.orthographicSize * 0.2f; //arbitrary scale relation from the fixed camera scale

        Vector3 scale = new Vector3(
        zAxisDim * loadedImage.width / loadedImage.height,
        1,
        zAxisDim);
        planeDXF.transform.localScale = scale;

        //reset values post op
        pointIndex = 1;
        foreach (var marker in pointMarkers) { marker.SetActive(false); }
        foreach (var text in pointTexts) { text.gameObject.SetActive(false); }
        displayImage.gameObject.SetActive(false);
        autoScalerUI.SetActive(false);
        planeDXF.SetActive(true);

        GetComponent<PlanControl>().planeDXF = planeDXF;
        bImageLoaded = false;
    }

    //Loading PDF documents
    public void LoadPDF(string inputPath)
    {
        if (inputPath != null && inputPath != "")
        {
            pdfDocument = new PDFDocument(inputPath);
            if (pdfDocument.IsValid)
            {
                pdfPageCount = pdfDocument.GetPageCount();
                PdfPageUI.SetActive(true);
                pdfPageCountUI.text = "/ " + pdfPageCount.ToString();

                //to create render object to display
                pdfRenderer = new PDFRenderer();
                // The aspect ratio is taken from page 0 here; RenderNewPdfPage takes each later
                // page's own.
                int originalWidth = pdfDocument.GetPageWidth(0);
                int originalHeight = pdfDocument.GetPageHeight(0);
                pdfRatio = (float)originalWidth/originalHeight;
                // The width is fixed at 8000 pixels and the height follows the page ratio; for
                // example, a 600x800 page gives 0.75 and a height of round(10666.7) = 10667.
                Texture2D pdfLayer = pdfRenderer.RenderPageToTexture(pdfDocument.GetPage(0),width: 8000, height: Mathf.RoundToInt(8000f/pdfRatio));
                planeDXF.GetComponent<Renderer>().material.mainTexture = pdfLayer;
                planeDXF.SetActive(true);
                GetComponent<PlanControl>().loadedFilePath.text = inputPath;
                return;
            }
        }


        var extensions = new[] { new ExtensionFilter("PDF", "pdf") };
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
        if (paths.Length > 0)
        {
            pdfDocument = new PDFDocument(paths[0]);
            if (pdfDocument.IsValid)
            {
                pdfPageCount = pdfDocument.GetPageCount();
                PdfPageUI.SetActive(true);
                pdfPageCountUI.text = "/ " + pdfPageCount.ToString();

                //to create render object to display
                pdfRenderer = new PDFRenderer();
                int originalWidth = pdfDocument.GetPageWidth(0);
                int originalHeight = pdfDocument.GetPageHeight(0);
                pdfRatio = (float)originalWidth/originalHeight;
                loadedImage = pdfRenderer.RenderPageToTexture(pdfDocument.GetPage(0),width: 8000, height: Mathf.RoundToInt(8000f/pdfRatio));
                // Bilinear filtering and anisotropic level 8 govern how this large texture is
                // sampled when drawn much smaller.
                loadedImage.filterMode = FilterMode.Bilinear; 
                loadedImage.anisoLevel = 8; 

                // Uses the same aspect-fitting rule as LoadImage.
                RectTransform rect = displayImage.GetComponent<RectTransform>();
                float aspectRatio = (float)loadedImage.width / loadedImage.height;
                float side = Mathf.Min(rect.sizeDelta.x, rect.sizeDelta.y);

                if (aspectRatio >= 1)
                {
                    rect.sizeDelta = new Vector2(side * aspectRatio, side);
                }
                else
                {
                    rect.sizeDelta = new Vector2(side, side / aspectRatio);
                }
                displayImage.sprite = Sprite.Create(loadedImage, new Rect(0, 0, loadedImage.width, loadedImage.height), new Vector2(0.5f, 0.5f));
                displayImage.gameObject.SetActive(true);
                autoScalerUI.SetActive(true);
                bImageLoaded = true;
                GetComponent<PlanControl>().loadedFilePath.text = paths[0];
                return;

            }
        }
    }
    /// <summary>
    /// Text that fails to parse leaves newPageIndex at 0, so it shows the first page; an
    /// out-of-range index returns without changes.
    /// </summary>
    public void RenderNewPdfPage(Text pageIndex) // to create render object to display
    {
        if (pdfDocument.IsValid)
        {
            int newPageIndex;
            int.TryParse(pageIndex.text, out newPageIndex);
            if (newPageIndex < 0 || newPageIndex >= pdfPageCount) return;
            pdfRatio = (float)pdfDocument.GetPageWidth(newPageIndex) / pdfDocument.GetPageHeight(newPageIndex);

            // While the autoscaler UI is open, the page goes into loadedImage and the picking
            // sprite; otherwise it replaces the plane's texture. Each branch destroys the texture
            // it replaces first, so the old 8000-pixel render is freed.
            if (autoScalerUI.activeSelf)
            {
                Destroy(loadedImage);
                loadedImage = pdfRenderer.RenderPageToTexture(pdfDocument.GetPage(newPageIndex), width: 8000, height: Mathf.RoundToInt(8000f / pdfRatio));
                displayImage.sprite = Sprite.Create(loadedImage, new Rect(0, 0, loadedImage.width, loadedImage.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                Destroy(planeDXF.GetComponent<Renderer>().material.mainTexture);
                planeDXF.GetComponent<Renderer>().material.mainTexture = pdfRenderer.RenderPageToTexture(pdfDocument.GetPage(newPageIndex), width: 8000, height: Mathf.RoundToInt(8000f / pdfRatio));
            }
        }
    }
    /// <summary>
    /// Setting text alone does not raise onEndEdit, so it is invoked by hand to run the field's
    /// end-edit listeners. Incrementing stops at the last page, pdfPageCount - 1.
    /// </summary>
    public void PdfNextPage(InputField pdfPageInput)
    {
        if (pdfPageInput == null) { return; }
        int pdfPage;
        if(int.TryParse(pdfPageInput.text, out pdfPage))
        {
            if(pdfPage < pdfPageCount - 1)
            {
                pdfPageInput.text = (pdfPage +1).ToString();
                pdfPageInput.onEndEdit.Invoke(pdfPageInput.text);
            }
        }
    }
    /// <summary>
    /// Mirrors PdfNextPage, stopping at page 0.
    /// </summary>
    public void PdfPrevPage(InputField pdfPageInput)
    {
        if (pdfPageInput == null) { return; }
        int pdfPage;
        if (int.TryParse(pdfPageInput.text, out pdfPage))
        {
            if (pdfPage > 0)
            {
                pdfPageInput.text = (pdfPage - 1).ToString();
                pdfPageInput.onEndEdit.Invoke(pdfPageInput.text);
            }
        }
    }

    /// <summary>
    /// Hides the plane, picture, autoscaler and PDF page controls, and clears bImageLoaded so
    /// Update ignores input.
    /// </summary>
    public void UnloadButton()
    {
        bImageLoaded = false;
        planeDXF.SetActive(false);
        displayImage.gameObject.SetActive(false);
        autoScalerUI.SetActive(false);
        PdfPageUI.SetActive(false);
    }
}
