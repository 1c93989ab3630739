// The host's scenes: each builds in code the objects that the editor's scene file would hold, wired as the inspector would.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Valve.VR;

public static class Scenes
{
    /// <summary>
    /// Default parent for every Ui call made without one. Common and BuildLicenseGenerator set it,
    /// so they must run before any such call, and each build replaces it.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// LicenseGenerator returns before the licence step, so it never gets a LicenseManager.
    /// Media_scene gets the media objects and any other name gets the main ones, both on top of
    /// Common.
    /// </summary>
    public static void Build(string name, bool withLicence)
    {
        if (name == "LicenseGenerator") { BuildLicenseGenerator(); return; }
        GameObject manager = Common(name);
        if (name == "Media_scene") BuildMedia(manager);
        else BuildMain(manager);
        // The LicenseManager is added only after every other component on the manager is wired.
        if (withLicence) manager.AddComponent<LicenseManager>();
    }

    static T Ui<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // False keeps the new object's local position, rotation and scale instead of adjusting
        // them to keep its world placement.
        go.transform.SetParent(parent ?? canvas, false);
        return go.AddComponent<T>();
    }
    static GameObject Panel(string name, bool active = true, Transform parent = null)
    {
        var go = Ui<Image>(name, parent).gameObject;
        go.SetActive(active);
        return go;
    }
    static Text Label(string name, string text = "", Transform parent = null)
    {
        var label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }
    static Button Btn(string name, UnityAction onClick, Transform parent = null)
    {
        var button = Ui<Button>(name, parent);
        // The Image is added after the Button; with a null onClick the button gets no listener
        // here.
        button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }
    static InputField Field(string name, UnityAction<string> onEndEdit = null, Transform parent = null)
    {
        var field = Ui<InputField>(name, parent);
        // Every field gets a child named Text, so in Program.Find a bare "Text" means the first
        // such child and later ones need "Text#2" and so on.
        field.textComponent = Label("Text", "", field.transform);
        if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
        return field;
    }
    static Slider Slide(string name, UnityAction<float> onChange, float value, float max = 1)
    {
        var slider = Ui<Slider>(name);
        // The maximum is set before the value, so a start value above 1 is not cut down to the
        // slider's default maximum. The listener comes last, so setting the start value does not
        // call it.
        slider.maxValue = max;
        slider.value = value;
        if (onChange != null) slider.onValueChanged.AddListener(onChange);
        return slider;
    }
    static Dropdown Drop(string name, params string[] options)
    {
        var dropdown = Ui<Dropdown>(name);
        // Options are appended in order, so an option's index is what the dropdown's value
        // selects; value stays 0, the first option, unless set.
        foreach (var option in options) dropdown.options.Add(new Dropdown.OptionData(option));
        return dropdown;
    }
    static Camera Cam(string name, Vector3 position, Vector3 euler, bool orthographic, string tag = "Untagged")
    {
        // The tag is set in the initializer, before the camera is added; of the cameras built here
        // only the main one is tagged MainCamera.
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        go.transform.eulerAngles = euler;
        var cam = go.AddComponent<Camera>();
        cam.orthographic = orthographic;
        return cam;
    }
    static Texture2D Blank(int width, int height)
    {
        var texture = new Texture2D(width, height);
        // The pixel array is all zeros, which is transparent black.
        texture.SetPixels32(new Color32[width * height]);
        return texture;
    }

    // The cameras, the canvas, the room configuration and the scene choice that both main scenes hold.
    static GameObject Common(string sceneName)
    {
        // Tagged MainCamera so Camera.main in BuildMain returns it. Both cameras are orthographic
        // and turned 90 degrees about x to look straight down, with the UI camera one unit higher.
        var mainCam = Cam("Main Camera", new Vector3(0, 10, 0), new Vector3(90, 0, 0), true, "MainCamera");
        var uiCam = Cam("UI Camera", new Vector3(0, 11, 0), new Vector3(90, 0, 0), true);
        // The canvas is sized to the screen, and every Ui call without a parent hangs below it, so
        // it must exist before the first such call.
        canvas = new GameObject("Canvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        // Centring it at half the screen width and height puts its lower-left corner at the
        // origin, e.g. (960, 540, 0) on a 1920 by 1080 screen.
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var manager = new GameObject("Manager");
        var monitor = manager.AddComponent<SystemMonitor>();
        // SystemMonitor holds these in its instance fields; its Start copies them to its static
        // fields.
        monitor.consoleLogText = Label("ConsoleLog");
        monitor.loadingBoxObject = Panel("LoadingBox", false);
        var room = manager.AddComponent<RoomConfiguration>();
        room.projectionCamera = mainCam;
        room.uiCamera = uiCam;
        room.viosoCanvas = Ui<Canvas>("VIOSOCanvas");
        // The RawImage is created under the VIOSO canvas before that canvas is switched off, so it
        // starts hidden along with it.
        Ui<RawImage>("VIOSOImage", room.viosoCanvas.transform);
        room.viosoCanvas.gameObject.SetActive(false);
        room.renderTextureUI = Panel("RenderTextureUI");
        var mode = manager.AddComponent<ModeSelection>();
        mode.modeDropdown = Drop("ModeDropdown", "LORRINEX", "Media");
        // Option 1 is Media, so the dropdown shows the scene being built; every other scene name
        // leaves it on LORRINEX.
        if (sceneName == "Media_scene") mode.modeDropdown.value = 1;
        return manager;
    }

    static void BuildMain(GameObject manager)
    {
        // The camera tagged MainCamera in Common; every component below that takes a projection or
        // target camera gets this one.
        var mainCam = Camera.main;
        // A second, perspective camera behind and above the origin, tilted 20 degrees down, with a
        // CameraController.
        var cam3D = Cam("3D Camera", new Vector3(0, 5, -10), new Vector3(20, 0, 0), false);
        cam3D.gameObject.AddComponent<CameraController>();
        // One 8 by 8 blank texture serves as LayerManager's empty layer and as the start texture
        // of every layer plane.
        var emptyLayer = Blank(8, 8);

        var palette = manager.AddComponent<ColorPalette>();
        palette.LayerPassive = new Color32(48, 48, 48, 255);
        palette.LayerActive = new Color32(90, 90, 90, 255);
        palette.ButtonPassive = new Color32(120, 120, 120, 255);
        palette.ButtonActive = new Color32(0, 176, 255, 255);
        palette.VGreen = new Color32(0, 200, 120, 255);
        palette.VBlue = new Color32(0, 120, 255, 255);

        var layerManager = manager.AddComponent<LayerManager>();
        layerManager.projectionCamera = mainCam;
        layerManager.t_emptyLayer = emptyLayer;
        layerManager.fileWatcherIcon = Panel("FileWatcherIcon", false);
        layerManager.PdfPageUI = Panel("PdfPageUI", false);
        layerManager.pdfPageCountUI = Label("PdfPageCount", "", layerManager.PdfPageUI.transform);
        layerManager.pdfPageInput = Field("PdfPageInput", _ => layerManager.RenderNewPdfPage(), layerManager.PdfPageUI.transform);
        Btn("PdfNext", () => layerManager.PdfNextPage(layerManager.pdfPageInput), layerManager.PdfPageUI.transform);
        Btn("PdfPrev", () => layerManager.PdfPrevPage(layerManager.pdfPageInput), layerManager.PdfPageUI.transform);
        layerManager.layers = new List<LayerData>();
        // Four layers, Layer0 to Layer3, each an Image object on the canvas with its controls as
        // children named after it, e.g. Layer2Opacity, and a world plane of its own.
        for (int i = 0; i < 4; i++)
        {
            var layer = Ui<LayerData>("Layer" + i);
            layer.gameObject.AddComponent<Image>();
            Transform t = layer.transform;
            layer.LayerIndex = i;
            layer.filePath = "";
            layer.importButton = Btn("Layer" + i + "Import", null, t);
            layer.fileName = Label("Layer" + i + "FileName", "", t);
            // Slide takes no parent, so the slider is made on the canvas and moved under its layer
            // on the next line.
            layer.opacitySlider = Slide("Layer" + i + "Opacity", null, 1);
            layer.opacitySlider.transform.SetParent(t, false);
            layer.colorInvert = Btn("Layer" + i + "Invert", null, t);
            layer.colorGreen = Btn("Layer" + i + "Green", null, t);
            layer.colorBlue = Btn("Layer" + i + "Blue", null, t);
            layer.colorRed = Btn("Layer" + i + "Red", null, t);
            layer.colorPink = Btn("Layer" + i + "Pink", null, t);
            layer.colorWhite = Btn("Layer" + i + "White", null, t);
            layer.visibilityButton = Btn("Layer" + i + "Eye", null, t);
            layer.controlButton = Btn("Layer" + i + "Select", null, t);
            layer.controlButtonExtra_bg = Btn("Layer" + i + "SelectBg", null, t);
            var plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
            plane.name = "LayerPlane" + i;
            // Planes stack 0.01 apart, at 0.01, 0.02, 0.03 and 0.04, so a higher index lies above
            // a lower one and all lie above the floor at -0.05.
            plane.transform.position = new Vector3(0, 0.01f * (i + 1), 0);
            var material = plane.GetComponent<Renderer>().material;
            material.mainTexture = emptyLayer;
            // The material starts fully opaque, not inverted, not colorized and white, and the
            // plane itself starts inactive.
            material.SetFloat("_Opacity", 1);
            material.SetFloat("_InvertOn", 0);
            material.SetFloat("_ColorizeOn", 0);
            material.SetColor("_Color", Color.white);
            plane.SetActive(false);
            layer.layerPlane = plane;
            layerManager.layers.Add(layer);
        }

        var plan = manager.AddComponent<PlanControl>();
        // PlanControl and ImportPicture both act on layer 0's plane.
        plan.planeDXF = layerManager.layers[0].layerPlane;
        plan.backgroundButtonText = Label("BackgroundButtonText");
        plan.upButton = Btn("Up", null);
        plan.downButton = Btn("Down", null);
        plan.leftButton = Btn("Left", null);
        plan.rightButton = Btn("Right", null);
        plan.increaseScaleButton = Btn("ScaleUp", null);
        plan.decreaseScaleButton = Btn("ScaleDown", null);
        plan.toggleStepButton = Btn("ToggleStep", null);
        Label("ToggleStepText", "10%", plan.toggleStepButton.transform);
        plan.scaleInput = Field("ScaleInput");
        plan.currentLayer = Label("CurrentLayer", "[0]");
        plan.loadedFilePath = Label("LoadedFilePath");
        Btn("ResetPosition", plan.ResetBckgPositionButton);
        Btn("Flip", plan.FlipBackground);
        Btn("RotateX", () => plan.RotateModel("x"));
        Btn("RotateY", () => plan.RotateModel("y"));
        Btn("RotateZ", () => plan.RotateModel("z"));
        Btn("KeyboardControl", plan.ToggleKeyboardConrtol);
        Btn("MouseControl", plan.ToggleMouseControl);

        var project = manager.AddComponent<ProjectManager>();
        project.projectTitle = Label("ProjectTitle");
        Btn("SavePreset", project.SaveProject);
        Btn("LoadPreset", project.LoadProject);

        var auto = manager.AddComponent<AutoScaler>();
        auto.autoScalerUI = Panel("AutoScalerUI", false);
        auto.blackoutPanel = Panel("BlackoutPanel", false);
        var container = Panel("AutoScalerContainer", true, auto.autoScalerUI.transform);
        auto.previewImage = Ui<Image>("AutoScalerPreview", container.transform);
        // The preview is 600 by 600 and starts hidden; the point markers, line and distance label
        // below are its children.
        auto.previewImage.rectTransform.sizeDelta = new Vector2(600, 600);
        auto.previewImage.gameObject.SetActive(false);
        for (int i = 1; i < 3; i++)
        {
            // Fills slots 1 and 2 of pointMarkers with red, hidden panels named AutoScalerPoint1
            // and AutoScalerPoint2.
            auto.pointMarkers[i] = Panel("AutoScalerPoint" + i, false, auto.previewImage.transform);
            auto.pointMarkers[i].GetComponent<Image>().color = Color.red;
        }
        auto.lineObject = Panel("AutoScalerLine", false, auto.previewImage.transform);
        auto.lineDistance = Label("AutoScalerDistance", "", auto.previewImage.transform);
        auto.lineDistance.gameObject.SetActive(false);
        auto.showLineDistance = true;
        auto.measurement = Field("AutoScalerMeasurement", null, auto.autoScalerUI.transform);
        Btn("AutoScale", auto.ActivateAutoScaler);
        Btn("ApplyAutoScale", auto.ApplyAutoScaler, auto.autoScalerUI.transform);
        Btn("CancelAutoScale", auto.CancelAutoScaler, auto.autoScalerUI.transform);

        var picture = manager.AddComponent<ImportPicture>();
        picture.autoScalerUI = Panel("ScalingView", false);
        picture.imageContainer = (RectTransform)Panel("ScalingContainer", true, picture.autoScalerUI.transform).transform;
        picture.displayImage = Ui<Image>("ScalingImage", picture.imageContainer);
        picture.displayImage.rectTransform.sizeDelta = new Vector2(600, 600);
        picture.displayImage.gameObject.SetActive(false);
        picture.originMarker = Panel("ScalingOrigin", false, picture.displayImage.transform);
        picture.originText = Label("ScalingOriginText", "", picture.displayImage.transform);
        picture.measurement = Field("ScalingMeasurement", null, picture.autoScalerUI.transform);
        picture.calculateScaleButton = Btn("CalculateScale", null, picture.autoScalerUI.transform);
        picture.planeDXF = layerManager.layers[0].layerPlane;
        picture.projectionCamera = mainCam;
        picture.PdfPageUI = Panel("PicturePdfPageUI", false);
        picture.pdfPageCountUI = Label("PicturePdfPageCount", "", picture.PdfPageUI.transform);
        // No field of ImportPicture holds this page field, so the listener and both page buttons
        // capture the local; it starts at "0".
        var picturePage = Field("PicturePdfPage", null, picture.PdfPageUI.transform);
        picturePage.text = "0";
        // Unlike LayerManager's page field, this one hands ImportPicture its text component when
        // editing ends.
        picturePage.onEndEdit.AddListener(_ => picture.RenderNewPdfPage(picturePage.textComponent));
        Btn("PicturePdfNext", () => picture.PdfNextPage(picturePage), picture.PdfPageUI.transform);
        Btn("PicturePdfPrev", () => picture.PdfPrevPage(picturePage), picture.PdfPageUI.transform);
        Btn("LoadImage", picture.LoadImage);
        Btn("SkipScale", picture.SkipAutoScaler, picture.autoScalerUI.transform);
        Btn("LoadPDF", () => picture.LoadPDF(""));
        Btn("UnloadPicture", picture.UnloadButton);

        var model = manager.AddComponent<ImportModel>();
        model.targetCamera = mainCam;
        // The same loading box object goes to SystemMonitor, ImportModel and InterfaceSettings. It
        // is read from the SystemMonitor instance field because the static copy is set only in
        // Start.
        model.loadingBox = manager.GetComponent<SystemMonitor>().loadingBoxObject;
        Btn("ImportCAD", model.ImportButton);
        Btn("ScaleToScreen", model.ScaleToScreenButton);
        Btn("ScaleFt", model.ScaleToFt);
        Btn("ScaleInch", model.ScaleToInch);
        Btn("ScaleMm", model.ScaleToMm);
        Btn("ScaleM", model.ScaleToM);
        Btn("UnloadModel", model.UnloadModelButton);

        // The floor lies 0.05 below the origin, under all layer planes, with a 64 by 64 blank
        // texture; it carries ObjectSelect but is tagged DoNotSelect.
        var floor = GameObject.CreatePrimitive(PrimitiveType.Plane);
        floor.name = "Floor";
        floor.tag = "DoNotSelect";
        floor.transform.position = new Vector3(0, -0.05f, 0);
        // A primitive plane is 10 by 10 units, so this floor is 20 by 20.
        floor.transform.localScale = new Vector3(2, 1, 2);
        floor.GetComponent<Renderer>().material.mainTexture = Blank(64, 64);
        floor.AddComponent<ObjectSelect>();
        var settings = manager.AddComponent<InterfaceSettings>();
        settings.planeRenderer = floor.GetComponent<Renderer>();
        settings.CameraObj = mainCam.gameObject;
        settings.markerDefaultPosition = new Vector3(0, 0, -4);
        settings.loadingBox = model.loadingBox;
        settings.statusText = Label("TrackingStatus");
        // Only the Text component is disabled; its object stays active, beside the active status
        // image.
        settings.statusText.enabled = false;
        settings.statusImage = Panel("TrackingStatusImage");
        Btn("ShowGrid", settings.ShowGrid);
        Btn("ShowWhite", settings.ShowWhite);
        Btn("ShowBlack", settings.ShowBlack);
        Btn("ShowWelcome", settings.ShowWelcome);
        Btn("Recenter", settings.RecenterCamera);
        Btn("CamPanZoom", settings.ToggleCamPanZoom);
        Btn("RefreshTracking", settings.RefreshTrackingButton);

        var cameraSwitch = manager.AddComponent<CameraSwitch>();
        Btn("CameraToggle", cameraSwitch.CameraToggle);

        manager.AddComponent<RuntimeExporterMono>();
        var export = manager.AddComponent<Export>();
        export.dataPathInput = Field("DataPath", _ => export.DataPathChanged());
        export.projectNameInput = Field("ProjectName");
        export.WarningBox = Panel("WarningBox", false);
        Btn("ConfirmOverwrite", export.SaveData, export.WarningBox.transform);
        Btn("Save", export.SaveButton);

        var fileList = manager.AddComponent<DataFileList>();
        fileList.listContent = Panel("DataFileContent").transform;
        // The row template is a dark Image with a LoadFileName label, which DataFileList looks up
        // by that name in each copy, and three buttons bound to this template's own row methods.
        var row = Ui<DataFileControl>("DataFileRow");
        row.gameObject.AddComponent<Image>().color = new Color32(48, 48, 48, 255);
        Label("LoadFileName", "", row.transform);
        row.ShowButton = Btn("Show", row.showData, row.transform);
        row.DeleteButton = Btn("Delete", row.deleteData, row.transform);
        row.ColorButton = Btn("Color", row.colorChange, row.transform);
        // Delete and Color start non-interactable, while Show is usable from the start.
        row.DeleteButton.interactable = row.ColorButton.interactable = false;
        // Handed to Host.MakePrefab only after it is fully built; DataFileList instantiates copies
        // of it.
        Host.MakePrefab(row.gameObject);
        fileList.rowPrefab = row.gameObject;

        var compare = manager.AddComponent<Compare>();
        compare.logText_Obj = Label("CompareObjects");
        compare.logText_File = Label("CompareFiles");
        compare.logText_xyr = Label("ComparePositions");
        compare.logText_dist = Label("CompareDistances");
        Btn("Compare", compare.CompareButton);

        // An edit panel whose Name, Width, Length and Height fields, DeleteObj button and m/in
        // dropdown are held by no component's field here.
        var edit = Panel("ObjEdit");
        edit.AddComponent<CanvasGroup>();
        foreach (var field in new[] { "Name", "Width", "Length", "Height" }) Field(field, null, edit.transform);
        Btn("DeleteObj", null, edit.transform);
        // Drop takes no parent, so the dropdown is moved under the panel afterwards.
        Drop("UnitDropdown", "m", "in").transform.SetParent(edit.transform, false);

        for (int i = 1; i <= 4; i++)
        {
            var marker = GameObject.CreatePrimitive(PrimitiveType.Cube);
            marker.name = "Marker" + i;
            marker.tag = "Marker";
            // x = i * 1.5 - 3.75 spaces the four markers 1.5 apart around 0, at -2.25, -0.75, 0.75
            // and 2.25; each sits at y 0.5 and z 1 as a cube scaled to half a unit.
            marker.transform.position = new Vector3(i * 1.5f - 3.75f, 0.5f, 1);
            marker.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            marker.AddComponent<SteamVR_TrackedObject>();
            marker.AddComponent<ObjectSelect>();
        }
        // Marker1 was just created, so GameObject.Find gives that cube, which is the only marker
        // given the QRcode with its image and debug label.
        var qr = GameObject.Find("Marker1").AddComponent<QRcode>();
        qr.QR = Ui<RawImage>("QRImage");
        qr.DebugText = Label("QRDebugText");
    }

    static void BuildMedia(GameObject manager)
    {
        var plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        plane.name = "MediaPlane";
        // The media plane is registered with the RoomConfiguration that Common added to the same
        // manager.
        manager.GetComponent<RoomConfiguration>().mediaScenePlane = plane;

        var player = manager.AddComponent<MediaPlayer>();
        player.floorRenderer = plane.GetComponent<Renderer>();
        player.videoPlayer = new GameObject("VideoPlayer").AddComponent<VideoPlayer>();
        player.playlistContent = Panel("PlaylistContent");
        // The playlist item template has a FileName label and Play, Stop and Delete buttons
        // without listeners, and becomes MediaPlayer's item prefab.
        var item = Ui<MediaItemUI>("MediaItem");
        item.fileNameText = Label("FileName", "", item.transform);
        item.playButton = Btn("Play", null, item.transform);
        item.stopButton = Btn("Stop", null, item.transform);
        item.deleteButton = Btn("Delete", null, item.transform);
        Host.MakePrefab(item.gameObject);
        player.mediaItemPrefab = item.gameObject;
        Btn("Browse", player.browseMedia);

        var text = manager.AddComponent<MediaText>();
        text.mediaPlane = plane;
        text.floorText = new GameObject("FloorText").AddComponent<TextMeshPro>();
        text.floorText.transform.position = new Vector3(0, 0.01f, 0);
        text.colorlabelSquare = Label("ColorLabel");
        text.inputField = Field("FloorTextInput", _ => text.UpdateFloorText());
        // TextSize runs up to 10 and the colour sliders up to 1, all starting at 1; their
        // listeners are not called at build time.
        Slide("TextSize", text.UpdateTextSize, 1, 10);
        Slide("ColorR", text.UpdateColorR, 1);
        Slide("ColorG", text.UpdateColorG, 1);
        Slide("ColorB", text.UpdateColorB, 1);
    }

    static void BuildLicenseGenerator()
    {
        // This scene has no cameras, manager or Common step. The canvas is a bare object with no
        // Canvas component, set only so that Ui has a parent.
        canvas = new GameObject("Canvas").transform;
        var generator = new GameObject("LicenseGenerator").AddComponent<LicenseGenerator>();
        generator.hardwareIDfield = Field("HardwareID");
        generator.encryptKeyfield = Field("EncryptKey");
        generator.log = Label("Log");
        Btn("GenerateHWID", generator.GenerateHWID);
        Btn("GenerateLicense", generator.GenerateLicene);
    }
}
