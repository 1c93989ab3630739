using Paroxe.PdfRenderer;
using SFB;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a fixed list of plan layers. It wires each layer's UI controls, imports PDF, raster or
/// CAD files onto a layer's plane, tracks the active layer, and can reload the base layer when its
/// file changes on disk.
/// </summary>
public class LayerManager : MonoBehaviour {

    public List<LayerData> layers; // Drag and drop the LayerData objects here in the inspector
    public Camera projectionCamera;
    public Texture t_emptyLayer;
    private ColorPalette LORRINEXColors;
    public GameObject PdfPageUI;
    public Text pdfPageCountUI;
    public InputField pdfPageInput;
    private PDFDocument activePdfDoc;
    private PDFRenderer activePdfRenderer;
    [HideInInspector]
    public int iActiveLayer = 0;
    public GameObject fileWatcherIcon;
    public bool enableFileWatcher = false;

    bool watchFileChanged = false;
    FileSystemWatcher watcher;

    void Start() {
        LORRINEXColors = GetComponent<ColorPalette>();
        for (int i = 0; i < layers.Count; ++i) {
            int index = i; // Create a local variable to capture the value of 'i' for each iteration

            // Assign the ControlButton method to the button's onClick event
            layers[i].controlButton.onClick.AddListener(() => ControlButton(index));
            // Content "dependent" on the controlButton
            layers[i].controlButtonExtra_bg.onClick.AddListener(() => ControlButton(index));
            layers[i].importButton.onClick.AddListener(() => ImportPlan(index));
            // Assign the SetOpacity method to the slider's onValueChanged event
            layers[i].opacitySlider.onValueChanged.AddListener((value) => SetOpacity(index, value));
            layers[i].visibilityButton.onClick.AddListener(() => ToggleVisibility(index));

            layers[i].colorInvert.onClick.AddListener(() => FxColorInvert(index));
            layers[i].colorGreen.onClick.AddListener(() => FxColorGreen(index));
            layers[i].colorBlue.onClick.AddListener(() => FxColorBlue(index));
            layers[i].colorRed.onClick.AddListener(() => FxColorRed(index));
            layers[i].colorPink.onClick.AddListener(() => FxColorPink(index));
            layers[i].colorWhite.onClick.AddListener(() => FxColorWhite(index));
        }
    }

    // Call this method from the file browser button to import a plan.
    public void ImportPlan(int index) {
        var extensions = new[] {
            new ExtensionFilter("Drawings", "pdf", "png", "jpeg", "jpg", "bmp", "dxf")
        };
        var path = StandaloneFileBrowser.OpenFilePanel("Import File", "", extensions, false);
        // The panel returns an empty array when cancelled, so nothing is imported or selected
        // then.
        if (path.Length == 0) return;

        // A user import always starts at the first page and refits the plane to the camera.
        ImportPlan(index, path[0], 0, false);
        // Selecting the layer after import refreshes the scale field and the PDF page UI for the
        // new file.
        ControlButton(index);

        // File Watcher -> Only on index == 0 (base layer).
        if (enableFileWatcher && index == 0) {
            // This replaces any earlier watcher, so only the last file imported onto layer 0 is
            // watched.
            InitFileWatcher(path[0]);
        }
    }

    /// <summary>
    /// The file panel and the watcher both call this. pdfPageIndex is zero-based. bKeepLayerScale
    /// keeps the plane's current localScale so a reload does not undo the user's scaling.
    /// </summary>
    public void ImportPlan(int iLayer, string path, int pdfPageIndex, bool bKeepLayerScale) {
        if (string.IsNullOrEmpty(path)) return;

        // The extension is compared in lower case, so ".PDF" and ".pdf" take the same branch.
        string fileExtension = Path.GetExtension(path).ToLowerInvariant();
        // ###########################################################################
        if (fileExtension == ".pdf") {
            /*      PDF FILE IMPORT     */
            PDFDocument _pdfDocument = new PDFDocument(path);
            // An invalid PDF returns before any layer field is touched, so the previous content
            // stays.
            if (!_pdfDocument.IsValid) return;


            // Init PDFRenderer
            PDFRenderer _pdfRenderer = new PDFRenderer();
            int width = _pdfDocument.GetPageWidth(pdfPageIndex);
            int height = _pdfDocument.GetPageHeight(pdfPageIndex);
            // The ratio is computed in float because integer division would truncate 595/842 to 0.
            // An A4 portrait page of 595x842 gives about 0.7067, so the render is 8000 x 11321.
            float currentAspectRatio = (float)width / height;

            // Calculate the new height based on the desired width and the original aspect ratio
            Texture2D pageImage = _pdfRenderer.RenderPageToTexture(_pdfDocument.GetPage(pdfPageIndex), 8000, Mathf.RoundToInt(8000 / currentAspectRatio));





            // Layer Settings
            layers[iLayer].layerType = LayerType.PDF;
            layers[iLayer].pdfPageIndex = pdfPageIndex;
            layers[iLayer].filePath = path;
            // The old texture is released before assigning, because afterwards the material no
            // longer refers to it.
            ReleaseLayerTexture(iLayer);
            layers[iLayer].layerPlane.GetComponent<Renderer>().material.mainTexture = pageImage;
            // The plane depth is a fifth of orthographicSize and the width follows the texture
            // aspect. With orthographicSize 50 and an 8000x11321 page, the scale is (7.07, 1, 10).
            float oSize = projectionCamera.orthographicSize * 0.2f;
            if (bKeepLayerScale == false)
                layers[iLayer].layerPlane.transform.localScale = new Vector3(oSize * pageImage.width / pageImage.height, 1, oSize);

            // A layer hidden by the eye button or by zero opacity is shown again on import.
            layers[iLayer].layerPlane.SetActive(true);
            layers[iLayer].fileName.text = Path.GetFileName(path);

            // This becomes the document for page navigation until a layer is selected, which opens
            // a fresh one.
            activePdfDoc = _pdfDocument;
            activePdfRenderer = _pdfRenderer;
        }
        // ###########################################################################
        else if (fileExtension == ".png" || fileExtension == ".jpg" || fileExtension == ".jpeg" || fileExtension == ".bmp") {
            /*      IMAGE FILE IMPORT     */
            byte[] imageData = File.ReadAllBytes(path);
            // The 2x2 size is only initial; LoadImage resizes the texture to the decoded image.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(imageData);

            // Layer Settings
            layers[iLayer].layerType = LayerType.Image;
            // pdfPageIndex is left untouched for images; the page UI only appears for PDF layers.
            layers[iLayer].filePath = path;
            ReleaseLayerTexture(iLayer);
            layers[iLayer].layerPlane.GetComponent<Renderer>().material.mainTexture = texture;
            float oSize = projectionCamera.orthographicSize * 0.2f;
            if (bKeepLayerScale == false)
                layers[iLayer].layerPlane.transform.localScale = new Vector3(oSize * texture.width / texture.height, 1, oSize);
            layers[iLayer].layerPlane.SetActive(true);
            layers[iLayer].fileName.text = Path.GetFileName(path);
        }
        // ###########################################################################
        else if (fileExtension == ".dxf" || fileExtension == ".dwg") {
            /*       CAD FILE IMPORT CONVERT AS PDF AND LOAD PDF        */
            if (layers[iLayer].layerPlane.name == "CAD") {
                // This only runs when this layer's plane carries the name "CAD", as
                // ImportCoroutine_CAD names it.
                Destroy(GameObject.Find("CAD"));
            }
            /*            
             * Convert dxf to pdf, save in temporary cache path
             * and import again as pdf. Using pdf rendering.
             */
            SystemMonitor.loadingBox.SetActive(true);
            // The spinner is shown here and hidden by the coroutine, so the layer changes after
            // this method returns.
            StartCoroutine(ImportCoroutine_CADasPDF(path, iLayer, bKeepLayerScale));

        }
        // ###########################################################################
        else {
            Debug.LogWarning("Unsupported file type: " + fileExtension);
        }
        // ###########################################################################
    }

    /// <summary>
    /// Loads the drawing as scene geometry instead of a texture, and makes the loaded object the
    /// layer's plane.
    /// </summary>
    public IEnumerator ImportCoroutine_CAD(string path, int iLayer) {
        yield return null; // Wait for one frame, so the loadingBox appears.

        // The imported plan will have the name "CAD"
        CADImporter2D.CADImporter2DLoad.LoadFile(path);

        SystemMonitor.loadingBox.SetActive(false);//End loading spinner

        // The lookup is by name, so the importer must have named its object "CAD".
        GameObject cadObject = GameObject.Find("CAD");
        if (cadObject != null) {
            // Properly scale the CAD object to fit the orthographic camera view
            cadObject.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            cadObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
            cadObject.transform.position = new Vector3(0, 0, 0);
        }

        // Layer Settings
        layers[iLayer].layerType = LayerType.CAD;
        layers[iLayer].filePath = path;
        layers[iLayer].layerPlane = cadObject;
        layers[iLayer].layerPlane.SetActive(true);
        layers[iLayer].fileName.text = Path.GetFileName(path);
    }

    /// <summary>
    /// Converts the drawing to a PDF in the temp cache and renders its first page onto the existing
    /// plane.
    /// </summary>
    public IEnumerator ImportCoroutine_CADasPDF(string path, int iLayer, bool bKeepLayerScale) {
        yield return null;

        /*      SAVE TEMPORARY PDF FILE AND IMPORT AS UI              */
        string file = Path.Combine(Application.temporaryCachePath, "tmp.pdf");
        CADImporter2D.CADImporter2DLoad.SaveToPdf(path, file);
        // The spinner closes before validation, so it also closes when the conversion yields an
        // invalid PDF.
        SystemMonitor.loadingBox.SetActive(false);//End loading spinner



        PDFDocument _pdfDocument = new PDFDocument(file);
        // Ending here leaves the layer as it was.
        if (!_pdfDocument.IsValid) yield break;


        // Init PDFRenderer
        PDFRenderer _pdfRenderer = new PDFRenderer();
        int width = _pdfDocument.GetPageWidth(0);
        int height = _pdfDocument.GetPageHeight(0);
        float currentAspectRatio = (float)width / height;

        // Calculate the new height based on the desired width and the original aspect ratio
        Texture2D pageImage = _pdfRenderer.RenderPageToTexture(_pdfDocument.GetPage(0), 8000, Mathf.RoundToInt(8000 / currentAspectRatio));





        // Layer Settings
        layers[iLayer].layerType = LayerType.CAD;
        layers[iLayer].pdfPageIndex = 0;
        layers[iLayer].filePath = path;
        ReleaseLayerTexture(iLayer);
        layers[iLayer].layerPlane.GetComponent<Renderer>().material.mainTexture = pageImage;
        float oSize = projectionCamera.orthographicSize * 0.2f;
        if (bKeepLayerScale == false)
            layers[iLayer].layerPlane.transform.localScale = new Vector3(oSize * pageImage.width / pageImage.height, 1, oSize);
        layers[iLayer].layerPlane.SetActive(true);
        layers[iLayer].fileName.text = Path.GetFileName(path);
    }

    // Method for handling when a layer is selected.
    void ControlButton(int index) {
        iActiveLayer = index;
        // Shows the index in brackets, e.g. "[2]".
        GetComponent<PlanControl>().currentLayer.text = "[" + index.ToString() + "]";
        // Update the scale input in the extra menu
        InputField layerInputUI = GetComponent<PlanControl>().scaleInput;
        Vector3 currentScale = layers[index].layerPlane.transform.localScale;
        // Four decimals, e.g. 7.0665.
        layerInputUI.text = currentScale.x.ToString("F4");

        // Every layer is repainted, so exactly one shows the active colours.
        for (int i = 0; i < layers.Count; ++i) {
            Color newColor;
            if (i == index) {
                newColor = LORRINEXColors.ButtonActive; 
                layers[i].gameObject.GetComponent<Image>().color = LORRINEXColors.LayerActive;
            }
            else {
                newColor = LORRINEXColors.ButtonPassive; 
                layers[i].gameObject.GetComponent<Image>().color = LORRINEXColors.LayerPassive;
            }
            ColorBlock colors = layers[i].controlButton.colors;
            colors.normalColor = newColor;
            layers[i].controlButton.colors = colors;
        }
        //Layer settings
        if (layers[index].layerType == LayerType.PDF) {
            // Reopens the file from disk to fill the page count and current page.
            EnablePdfPageUI(layers[index].filePath, layers[index].pdfPageIndex);
        }
        else {
            PdfPageUI.SetActive(false);
        }
        // PlanControl then acts on the selected layer's plane.
        GetComponent<PlanControl>().planeDXF = layers[index].layerPlane;
    }
    /// <summary>
    /// If the file is invalid, the page UI keeps its previous state and values.
    /// </summary>
    void EnablePdfPageUI(string pdfFile, int pdfPageIndex) {
        // Update display
        activePdfDoc = new PDFDocument(pdfFile);
        activePdfRenderer = new PDFRenderer();
        if (activePdfDoc.IsValid) {
            PdfPageUI.SetActive(true);
            pdfPageCountUI.text = "/ " + activePdfDoc.GetPageCount().ToString();
            pdfPageIndex ++; // Pagenumber starts at 1 rather than 0;
            pdfPageInput.text = pdfPageIndex.ToString();

        }
    }
    /// <summary>
    /// Renders the page from the one-based input field onto the active layer.
    /// </summary>
    public void RenderNewPdfPage() {
        if (!activePdfDoc.IsValid) return;
        // A non-numeric entry leaves 0, which the range check below rejects.
        int.TryParse(pdfPageInput.text, out int pageInputValue);
        if (pageInputValue < 1 || pageInputValue > activePdfDoc.GetPageCount()) return;

        // The layer stores the zero-based index.
        pageInputValue -= 1;
        int width = activePdfDoc.GetPageWidth(pageInputValue);
        int height = activePdfDoc.GetPageHeight(pageInputValue);
        float currentAspectRatio = (float)width / height;
        // Calculate the new height based on the desired width and the original aspect ratio
        Texture2D pageImage = activePdfRenderer.RenderPageToTexture(activePdfDoc.GetPage(pageInputValue), 8000, Mathf.RoundToInt(8000 / currentAspectRatio));
        ReleaseLayerTexture(iActiveLayer);
        layers[iActiveLayer].layerPlane.GetComponent<Renderer>().material.mainTexture = pageImage;
        layers[iActiveLayer].pdfPageIndex = pageInputValue;
    }
    // The texture that a new one replaces is destroyed, unless it is the shared empty layer's.
    void ReleaseLayerTexture(int iLayer) {
        Texture oldTexture = layers[iLayer].layerPlane.GetComponent<Renderer>().material.mainTexture;
        if (oldTexture != t_emptyLayer) Destroy(oldTexture);
    }
    public void PdfNextPage(InputField pdfPageInput) {
        if (pdfPageInput == null) return;
        // Only advances below the page count, so it stops at the last page.
        if (int.TryParse(pdfPageInput.text, out int inputValue) && inputValue < activePdfDoc.GetPageCount()) {
            pdfPageInput.text = (inputValue + 1).ToString();
            // Trigger the OnEndEdit event manually
            pdfPageInput.onEndEdit.Invoke(pdfPageInput.text);
        }
    }
    public void PdfPrevPage(InputField pdfPageInput) {
        if (pdfPageInput == null) return;
        // Stops at page 1.
        if (int.TryParse(pdfPageInput.text, out int inputValue) && inputValue > 1) {
            pdfPageInput.text = (inputValue - 1).ToString();
            // Trigger the OnEndEdit event manually
            pdfPageInput.onEndEdit.Invoke(pdfPageInput.text);
        }
    }

    // Method for toggling the visibility of a layer.
    void ToggleVisibility(int index) {
        bool isActive = layers[index].layerPlane.activeSelf;
        layers[index].layerPlane.SetActive(!isActive);

        // Update the visibility button color.
        ColorBlock colors = layers[index].visibilityButton.colors;
        // The colour shows the new state: a layer that was visible gets the off colour.
        colors.normalColor = isActive ? LORRINEXColors.EyeButtonOff : LORRINEXColors.EyeButtonOn;
        // Pressed and selected match normal, so the button shows the state right after a click.
        colors.pressedColor = colors.normalColor;
        colors.selectedColor = colors.normalColor;
        layers[index].visibilityButton.colors = colors;
    }

    // Method for handling the opacity slider.
    void SetOpacity(int index, float opacity) {
        Renderer renderer = layers[index].layerPlane.GetComponent<Renderer>();
        // Materials without _Opacity are not faded, but the visibility below still follows the
        // value.
        if (renderer != null && renderer.material.HasProperty("_Opacity"))
            renderer.material.SetFloat("_Opacity", opacity);

        // Set visible to false if opacity alpha is zero, and update visibility button color.
        if (opacity == 0) {
            layers[index].layerPlane.SetActive(false);
            // Update the visibility button color.
            ColorBlock colors = layers[index].visibilityButton.colors;
            colors.normalColor = LORRINEXColors.EyeButtonOff;
            colors.pressedColor = colors.normalColor;
            colors.selectedColor = colors.normalColor;
            layers[index].visibilityButton.colors = colors;
        }

        // IF the opacity is greater than zero and the layer is not active, activate it.
        if (opacity > 0 && !layers[index].layerPlane.activeSelf) {
            layers[index].layerPlane.SetActive(true);
            // Update the visibility button color.
            ColorBlock colors = layers[index].visibilityButton.colors;
            colors.normalColor = LORRINEXColors.EyeButtonOn;
            colors.pressedColor = colors.normalColor;
            colors.selectedColor = colors.normalColor;
            layers[index].visibilityButton.colors = colors;
        }
    }
    // Methods for the color effect buttons.
    void FxColorInvert(int index) {
        Material referenceMaterial = layers[index].layerPlane.GetComponent<Renderer>().material;
        float invertStatus = referenceMaterial.GetFloat("_InvertOn");
        // Flips between 0 and 1.
        referenceMaterial.SetFloat("_InvertOn", invertStatus > 0 ? 0 : 1);
    }
    void FxColorGreen(int index) {
        Material referenceMaterial = layers[index].layerPlane.GetComponent<Renderer>().material;
        referenceMaterial.SetFloat("_ColorizeOn", 1);
        referenceMaterial.SetColor("_Color", Color.green);


    }
    void FxColorBlue(int index) {
        Material referenceMaterial = layers[index].layerPlane.GetComponent<Renderer>().material;
        referenceMaterial.SetFloat("_ColorizeOn", 1);
        referenceMaterial.SetColor("_Color", Color.cyan);
    }
    void FxColorRed(int index) {
        Material referenceMaterial = layers[index].layerPlane.GetComponent<Renderer>().material;
        referenceMaterial.SetFloat("_ColorizeOn", 1);
        referenceMaterial.SetColor("_Color", Color.red);

    }
    void FxColorPink(int index) {
        Material referenceMaterial = layers[index].layerPlane.GetComponent<Renderer>().material;
        referenceMaterial.SetFloat("_ColorizeOn", 1);
        referenceMaterial.SetColor("_Color", Color.magenta);

    }
    void FxColorWhite(int index) {
        Material referenceMaterial = layers[index].layerPlane.GetComponent<Renderer>().material;
        referenceMaterial.SetColor("_Color", Color.white);
        // White also turns colorize off, so it acts as the reset.
        referenceMaterial.SetFloat("_ColorizeOn", 0);

    }


    #region Filewatcher base layer file
    void InitFileWatcher(string filepath) {
        if (watcher != null)
            watcher.Dispose();

        watcher = new FileSystemWatcher(Path.GetDirectoryName(filepath));
        watcher.Filter = Path.GetFileName(filepath);
        // One save can raise several Changed events. They all set the same flag, so Update reloads
        // at most once per frame.
        watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size;
        // The watcher raises events on a worker thread. Only a flag is set here, and Unity calls
        // happen in Update on the main thread.
        watcher.Changed += (s, e) => { watchFileChanged = true; };
        watcher.EnableRaisingEvents = true;
        fileWatcherIcon.SetActive(true);
    }

    void Update() {
        if (watchFileChanged) {
            // Cleared after the import, so a file still locked by its writer is read again next frame.
            ImportPlan(0, Path.Combine(watcher.Path, watcher.Filter), layers[0].pdfPageIndex, true);
            watchFileChanged = false;

            SystemMonitor.consoleLog.text = "FileWatcher: New file" + System.DateTime.Now.ToString();
        }
    }

    void OnDestroy() {
        // Disposing stops events after this object is gone.
        if (watcher != null)
            watcher.Dispose();
    }



    #endregion
}
