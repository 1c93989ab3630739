/*
 * Drives the program end to end from xunit tests: one test runs Main and reads the licence box it
 * raises, while the others build a scene through Play, feed it host command lines and check scene
 * objects or captured console output. StartAndAnswerBox and Output each redirect process-wide
 * console streams around a single call, and Play's assembly setting that turns off parallel tests
 * keeps these redirections from overlapping.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Forms = System.Windows.Forms;

public class StartTests
{
    // Starts the program as its Main does and answers the licence box, returning the box's text.
    static string StartAndAnswerBox()
    {
        string shown = null;
        // A Windows Forms timer ticks only on a running message loop, so it can fire while the box
        // is still showing; each tick closes every open form and keeps the text of the last one
        // read.
        var timer = new Forms.Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
            foreach (var form in Forms.Application.OpenForms.Cast<Forms.Form>().ToList())
            {
                // Takes the private msgbox_text field when the form's type has one, and otherwise
                // falls back to the window title.
                shown = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(form) as string ?? form.Text;
                form.Close();
            }
        };
        timer.Start();
        Host.Reset();
        // Empty input lets any console read inside Main meet end of input instead of waiting.
        System.Console.SetIn(new StringReader(""));
        Program.Main(new string[0]);
        timer.Stop();
        return shown;
    }

    [Fact]
    public void StartRefusesWithoutAValidLicence()
    {
        string key = Path.Combine(Application.streamingAssetsPath, "license.key");
        // The missing file covers the not-found message, and the garbage file written next covers
        // failed verification; both must still ask the host to quit.
        File.Delete(key);
        Assert.Contains("License file not found!", StartAndAnswerBox());
        Assert.True(Host.QuitRequested);

        File.WriteAllText(key, "not a licence");
        try
        {
            Assert.Contains("License verification failed!", StartAndAnswerBox());
            Assert.True(Host.QuitRequested);
        }
        finally { File.Delete(key); }
    }

    [Fact]
    public void ImportedPngLandsOnLayerZero()
    {
        Play.Start();
        string png = Play.Png("plan.png", 400, 200);
        Play.Do("click Layer0Import", png);
        var plane = GameObject.Find("LayerPlane0");
        var texture = plane.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(new[] { 400, 200 }, new[] { texture.width, texture.height });
        // A 400 by 200 image gives an x to z scale ratio of 2, checked to three decimals.
        Assert.Equal(2f, plane.transform.localScale.x / plane.transform.localScale.z, 3);
        Assert.Equal("plan.png", Play.Get<UnityEngine.UI.Text>("Layer0FileName").text);
    }

    [Fact]
    public void ShowTakesNamesWithSpacesAndHiddenObjectsAndPdfPagesStartAtZero()
    {
        Play.Start();
        string pdf = Play.Write("pages.pdf", null, (200, 100), (200, 100), (200, 100));
        string shown = Output(() =>
        {
            // After CameraToggle the main camera is expected inactive, so show must still find it
            // and read names containing spaces.
            foreach (string line in new[] { "click CameraToggle", "show Main Camera", "show 3D Camera", "show LayerPlane0" }) Play.Do(line);
            Play.Do("click LoadPDF", pdf);
            // One step forward from the first page shows "1", so the first page is numbered 0.
            Play.Do("click PicturePdfNext");
            Play.Do("show PicturePdfPage");
        });
        Assert.Contains("Main Camera inactive", shown);
        Assert.Contains("3D Camera active", shown);
        Assert.Contains("LayerPlane0 inactive", shown);
        Assert.Matches("PicturePdfPage active .* text \"1\"", shown);
    }

    [Fact]
    public void MouseKeysAxesAndFramesComeFromTheHostsLines()
    {
        Play.Start();
        string shown = Output(() =>
        {
            foreach (string line in new[] { "mouse 870 660", "press", "frames 2", "release", "show Name", "click CameraToggle", "show 3D Camera",
                "axis Vertical x", "frames 60", "show 3D Camera", "axis Vertical 1", "frames 60", "show 3D Camera" }) Play.Do(line);
        });
        Assert.Matches("Name active .* text \"Marker2\"", shown);
        // The bad axis value is echoed behind "? ", and the second camera position shows it moved
        // nothing.
        Assert.Contains("? axis Vertical x", shown);
        // Keeps only the text between " position " and " rotation " on each 3D Camera line.
        var positions = shown.Split('\n').Where(l => l.StartsWith("3D Camera")).Select(l => l.Split(new[] { " position ", " rotation " }, 3, System.StringSplitOptions.None)[1]);
        Assert.Equal(new[] { "(0.00, 5.00, -10.00)", "(0.00, 5.00, -10.00)", "(0.00, 5.00, -6.95)" }, positions); // 3 m/s for the axis line's frame and sixty more
    }

    static string Output(System.Action body)
    {
        var output = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        try { body(); }
        finally { System.Console.SetOut(console); }
        return output.ToString();
    }
}
