/*
 * Drives the layer scene through the shared Play and Host helpers: Play.Start loads the scene,
 * Play.Do runs "click Name" or "type Name value" commands, with an optional file path as a second
 * argument, and Host.RunFrame advances one frame. Every check reads live state through
 * LayerManager's layers on the "Manager" object: each layer's plane transform, material, texture
 * and type, its row buttons, and UI text fields. The tests cover import by file type, selection,
 * visibility and opacity, shader colour flags, PDF paging, the file watcher, the two-point auto
 * scaler and preset save and load.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayerTests : System.IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it after the test. Any exception the
    /// host captured while the test ran therefore fails that test, even if every assertion passed.
    /// </summary>
    public void Dispose() => Assert.Null(Host.LastException);
    /// <summary>
    /// Looks the manager up again on each call, so after a new Play.Start the layers of the fresh
    /// scene are read.
    /// </summary>
    static LayerData L(int i) => Play.Get<LayerManager>("Manager").layers[i];
    static Transform T(int i) => L(i).layerPlane.transform;
    static Material Mat(int i) => L(i).layerPlane.GetComponent<Renderer>().material;
    static (int, int) Size(int i) => (Mat(i).mainTexture.width, Mat(i).mainTexture.height);
    static string Text(string name) => Play.Get<Text>(name).text;
    static bool Shown(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Joins position, rotation and scale into one string, so a whole placement can be compared
    /// after a preset reload.
    /// </summary>
    static string Placement(int i) => $"{T(i).position} {T(i).eulerAngles} {T(i).localScale}";
    static ColorPalette Colors => Play.Get<ColorPalette>("Manager");
    static void Do(params string[] commands) { foreach (var c in commands) Play.Do(c); }
    static void Import(int i, string path = null) => Play.Do("click Layer" + i + "Import", path);

    /// <summary>
    /// A button of -1 leaves the mouse buttons as they were. The position is set before the frame
    /// runs, so scripts reading Input during that frame see it.
    /// </summary>
    static void Mouse(float x, float y, int button = -1, bool held = false)
    {
        if (button >= 0) Input.SetMouseButton(button, held);
        Input.mousePosition = new Vector3(x, y, 0);
        Host.RunFrame();
    }
    /// <summary>
    /// The press and the release each take their own frame at the same point.
    /// </summary>
    static void Click(float x, float y) { Mouse(x, y, 0, true); Mouse(x, y, 0, false); }

    [Fact]
    public void ImportFillsTheLayerByFileType()
    {
        Play.Start();
        // The 400x200 image has aspect 2, so x is twice the 0.9 depth: 0.9 * 2 = 1.8.
        Import(0, Play.Png("plan.png", 400, 200));
        Assert.Equal("(1.80, 1.00, 0.90)", T(0).localScale.ToString()); // orthographic size 4.5 * 0.2
        Assert.Equal(((400, 200), LayerType.Image, "plan.png"), (Size(0), L(0).layerType, Text("Layer0FileName")));

        // A two-page PDF. Its first page, 200x100, renders at 8000x4000, which is 40 pixels per
        // page unit.
        Import(1, Play.Write("plan.pdf", null, (200, 100), (100, 100)));
        Assert.Equal(("/ 2", (8000, 4000), LayerType.PDF), (Text("PdfPageCount"), Size(1), L(1).layerType));

        // One LINE from (0, 0) to (300, 100). While the import runs the loading box is shown, and
        // it is gone one frame later. The plane takes the 300 by 100 extents as an x to z ratio of
        // 3.
        Import(2, Play.Write("plan.dxf", "0\nSECTION\n2\nENTITIES\n0\nLINE\n10\n0\n20\n0\n11\n300\n21\n100\n0\nENDSEC\n0\nEOF\n"));
        Assert.True(Shown("LoadingBox"));
        Play.Frames(1);
        Assert.False(Shown("LoadingBox"));
        Assert.Equal(3f, T(2).localScale.x / T(2).localScale.z, 3);
        Assert.Equal((LayerType.CAD, "plan.dxf"), (L(2).layerType, Text("Layer2FileName")));

        // An unsupported .txt file, and then an import with no path, both leave layer 3 hidden
        // with an empty path and an empty name label.
        Import(3, Play.Write("plan.txt", "text"));
        Import(3);
        Assert.Equal((false, "", ""), (L(3).layerPlane.activeSelf, L(3).filePath, Text("Layer3FileName")));
    }

    [Fact]
    public void SelectMarksTheLayerAndHandsItToPlanControl()
    {
        Play.Start();
        Import(0, Play.Png("plan.png", 400, 200));
        Import(1, Play.Write("plan.pdf", null, (200, 100)));

        // Selecting the image layer hides the PDF page controls. The scale field shows the plane's
        // x scale to four decimals, 1.8000.
        Do("click Layer0Select");
        Assert.Equal((false, "[0]", "1.8000"), (Shown("PdfPageUI"), Text("CurrentLayer"), Play.Get<InputField>("ScaleInput").text));
        Assert.Equal((Colors.LayerActive, Colors.ButtonPassive), (L(0).GetComponent<Image>().color, L(1).controlButton.colors.normalColor));
        // Up moves only the selected plane, by -0.1 on x. Layer 1 stays where it was.
        Do("click Up");
        Assert.Equal((-0.1f, 0f), (T(0).position.x, T(1).position.x));

        // Clicking a row's background also selects it. A PDF layer brings the page controls back.
        Do("click Layer1SelectBg");
        Assert.Equal((true, "[1]"), (Shown("PdfPageUI"), Text("CurrentLayer")));
    }

    [Fact]
    public void EyeAndOpacityShowAndHideThePlane()
    {
        Play.Start();
        Import(0, Play.Png("plan.png", 400, 200));
        var (off, on) = (Colors.EyeButtonOff, Colors.EyeButtonOn);
        // Each row of the table is a step followed by the expected plane state, eye colour and
        // shader opacity. Eye clicks leave opacity at 1. Opacity 0 hides the plane and turns the
        // eye off, and 0.6 shows the plane again with the eye on.
        foreach (var (step, shown, eye, opacity) in new[] { ("click Layer0Eye", false, off, 1f), ("click Layer0Eye", true, on, 1f), ("type Layer0Opacity 0", false, off, 0f), ("type Layer0Opacity 0.6", true, on, 0.6f) })
        {
            Do(step);
            Assert.Equal((shown, eye, opacity), (L(0).layerPlane.activeSelf, L(0).visibilityButton.colors.normalColor, Mat(0).GetFloat("_Opacity")));
        }
    }

    [Fact]
    public void ColourButtonsSetTheShaderEffects()
    {
        Play.Start();
        // The material exists before any import. Invert toggles the flag, giving 1 on the first
        // click and 0 on the second.
        foreach (var invert in new[] { 1f, 0f }) { Do("click Layer0Invert"); Assert.Equal(invert, Mat(0).GetFloat("_InvertOn")); }
        foreach (var (button, color) in new[] { ("Green", Color.green), ("Blue", Color.cyan), ("Red", Color.red), ("Pink", Color.magenta), ("White", Color.white) })
        {
            Do("click Layer0" + button);
            // White turns colorizing off. Each other button turns it on, with Blue mapping to cyan
            // and Pink to magenta.
            Assert.Equal((button == "White" ? 0f : 1f, color), (Mat(0).GetFloat("_ColorizeOn"), Mat(0).GetColor("_Color")));
        }
    }

    [Fact]
    public void PageControlsTurnTheActivePdfLayer()
    {
        Play.Start();
        // Three pages, of 200x100, 100x100 and 100x200, loaded into layer 1.
        Import(1, Play.Write("pages.pdf", null, (200, 100), (100, 100), (100, 200)));
        var page = Play.Get<InputField>("PdfPageInput");
        Texture first = Mat(1).mainTexture;
        // Page numbers typed into the field count from 1, so page 2 sets index 1 and renders
        // 100x100 at 8000x8000.
        Do("type PdfPageInput 2");
        // Unity's overloaded == reports a destroyed object as null, so this shows the old page
        // texture was destroyed.
        Assert.True(first == null);
        Assert.Equal(((8000, 8000), 1), (Size(1), L(1).pdfPageIndex));
        // Next stops at the last page: two clicks from page 2 reach page 3, 8000x16000, and stay
        // there.
        Do("click PdfNext", "click PdfNext");
        Assert.Equal(("3", (8000, 16000)), (page.text, Size(1)));
        Do("click PdfPrev", "click PdfPrev", "click PdfPrev");
        Assert.Equal(("1", 0), (page.text, L(1).pdfPageIndex));
        // Page 4 does not exist, so the layer stays on index 0 with the first page's 8000x4000
        // texture.
        Do("type PdfPageInput 4");
        Assert.Equal((0, (8000, 4000)), (L(1).pdfPageIndex, Size(1)));
    }

    [Fact]
    public void WatcherReimportsTheBaseLayerKeepingItsScale()
    {
        // WithConfig supplies this configuration for the duration of the action. The watcher is
        // switched on only here.
        Play.WithConfig("{ \"roomHeightMeters\": 9, \"enableFileWatcher\": true }", () =>
        {
            Play.Start();
            Import(0, Play.Png("watched.png", 400, 200));
            Assert.True(Shown("FileWatcherIcon"));
            Do("type ScaleInput 2");
            Texture old = Mat(0).mainTexture;
            Play.Png("watched.png", 300, 300);
            // The file change is not seen within one frame. The loop sleeps 50 ms and runs a
            // frame, up to 100 times, until the watcher's log line appears.
            for (int i = 0; i < 100 && !Text("ConsoleLog").StartsWith("FileWatcher: New file"); i++) { System.Threading.Thread.Sleep(50); Host.RunFrame(); }
            Assert.StartsWith("FileWatcher: New file", Text("ConsoleLog"));
            // The new 300x300 image is loaded, but x and z keep the values from before the
            // reimport instead of taking the new aspect.
            Assert.Equal(((300, 300), "(2.00, 1.11, 1.00)"), (Size(0), T(0).localScale.ToString()));
            Assert.True(old == null && Play.Get<LayerManager>("Manager").t_emptyLayer);
        });
    }

    [Fact]
    public void AutoScalerFitsTheTypedDistance()
    {
        Play.Start();
        // With no layer loaded, AutoScale does not open its UI.
        Do("click AutoScale");
        Assert.False(Shown("AutoScalerUI"));
        Import(0, Play.Png("plan.png", 400, 200));
        Do("click AutoScale", "click ApplyAutoScale");
        Vector3 c = GameObject.Find("AutoScalerPreview").transform.position; // 1200 x 600 px round it, on screen
        Assert.Equal("(!) Add 2 points first to calculate scale", Text("ConsoleLog"));

        // The first click places point 1 only, so no line is drawn yet.
        Click(c.x - 300, c.y - 150);
        Assert.False(Shown("AutoScalerLine"));
        Click(c.x + 300, c.y + 150);
        // The clicks lie 600 and 300 pixels apart, which is about 670.8 in distance, shown as 670.
        Assert.Equal((true, "670 px"), (Shown("AutoScalerLine"), Text("AutoScalerDistance")));
        Do("click ApplyAutoScale");
        Assert.Equal(("(!) No input measurement. Type the distance first", "(1.80, 1.00, 0.90)"), (Text("ConsoleLog"), T(0).localScale.ToString()));
        // Cancelling hides the UI but keeps the points, so reopening shows the line again.
        Do("click CancelAutoScale");
        Assert.False(Shown("AutoScalerUI"));
        Do("click AutoScale");
        Assert.True(Shown("AutoScalerLine"));

        Mouse(c.x + 305, c.y + 145, 0, true); // drag point 2 with Shift: it snaps to point 1's row
        Input.SetKey(KeyCode.LeftShift, true);
        Mouse(c.x + 340, c.y + 20);
        Mouse(c.x + 340, c.y + 20, 0, false);
        // The local position is measured from the preview centre. x = 340 follows the pointer, and
        // y = -150 is point 1's row.
        Assert.True(new Vector2(340, -150) == (Vector2)GameObject.Find("AutoScalerPoint2").transform.localPosition);

        var container = GameObject.Find("AutoScalerContainer").transform;
        // One frame with the wheel at 1 zooms the container to 1.3. The right button is then down
        // on the frame the pointer moves from (100, 100) to (150, 120), so the container pans by
        // that (50, 20).
        Input.SetAxis("Mouse ScrollWheel", 1);
        Mouse(100, 100);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Mouse(150, 120, 1, true);
        Mouse(150, 120, 1, false);
        Assert.Equal(1.3f, container.localScale.x, 4);
        Assert.True(new Vector2(50, 20) == (Vector2)container.localPosition);

        // "8 m" is not accepted as a number, so the UI stays open and the scale is unchanged.
        Do("type AutoScalerMeasurement 8 m", "click ApplyAutoScale");
        Assert.Equal((true, "(1.80, 1.00, 0.90)"), (Shown("AutoScalerUI"), T(0).localScale.ToString()));
        Do("type AutoScalerMeasurement 8", "click ApplyAutoScale");
        Assert.False(Shown("AutoScalerUI"));
        // 640 of the preview's 1200 units apart: that share of the 10-unit plane is 8 m
        Assert.Equal(8f, 640 / 1200f * 10 * T(0).localScale.x, 3);
        // The image's 2:1 aspect survives the new scale.
        Assert.Equal(2f, T(0).localScale.x / T(0).localScale.z, 3);
    }

    [Fact]
    public void PresetSavesAndRestoresEveryLayer()
    {
        Play.Start();
        string png = Play.Png("preset.png", 400, 200), pdf = Play.Write("preset.pdf", null, (200, 100), (100, 100)), preset = Path.Combine(Play.Dir, "preset.json");
        Import(0, png);
        Import(1, pdf);
        // Layer 1 was imported last, and these commands act on it. Placement(1) records the
        // result.
        Do("type PdfPageInput 2", "type Layer1Opacity 0.5", "click Up", "click RotateY", "type ScaleInput 3");
        var was = Placement(1);
        Play.Do("click SavePreset", preset);
        var saved = JsonUtility.FromJson<ProjectManager.LayerProjectData>(File.ReadAllText(preset)).layers;
        // The title is the preset file's name without its extension. All four layer slots are
        // saved, and the page index is stored from 0.
        Assert.Equal(("preset", 4, pdf, LayerType.PDF, 1, 0.5f), (Text("ProjectTitle"), saved.Count, saved[1].filePath, saved[1].layerType, saved[1].pdfPageIndex, saved[1].opacity));

        // Changes made after saving, plus a layer 2 the preset does not contain, should all be
        // undone by loading.
        Do("click Down", "click RotateX", "type Layer1Opacity 0.8");
        Import(2, png);
        Play.Do("click LoadPreset", preset);
        Assert.Equal((false, "", "preset.pdf"), (L(2).layerPlane.activeSelf, Text("Layer2FileName"), Text("Layer1FileName")));
        Assert.Equal(was, Placement(1));
        Assert.Equal((0.5f, 0.5f, 1, true), (L(1).opacitySlider.value, Mat(1).GetFloat("_Opacity"), L(1).pdfPageIndex, L(0).layerPlane.activeSelf));

        // A file that is not JSON leaves the current layers as they were.
        Play.Do("click LoadPreset", Play.Write("bad.json", "not json"));
        Assert.Equal((true, "preset.pdf"), (L(1).layerPlane.activeSelf, Text("Layer1FileName")));
        File.Delete(png);
        // With the PNG gone, layer 0 is logged as missing and left hidden, while layer 1 still
        // loads.
        Play.Do("click LoadPreset", preset);
        Assert.Equal("(!) Missing source file in layer [0]: " + png, Text("ConsoleLog"));
        Assert.Equal((false, true), (L(0).layerPlane.activeSelf, L(1).layerPlane.activeSelf));
    }
}
