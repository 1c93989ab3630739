using System.Drawing;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene as the host builds it, without the licence check, and acts on it as a person would.
static class Play
{
    public static string Dir => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalmelia-tests")).FullName;

    public static void Start(string scene = "LORRINEX_scene")
    {
        Host.Reset();
        Host.SceneBuilder = name => Scenes.Build(name, false);
        Scenes.Build(scene, false);
        Host.RunFrame();
    }

    // Runs a host command, answering the file chooser with `answer` when one is given, then one frame.
    public static void Do(string command, string answer = null)
    {
        System.Console.SetIn(new StringReader(answer == null ? "" : answer + "\n"));
        Program.Run(command);
        Host.RunFrame();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.RunFrame();
    }

    // Presses and releases the left button with the mouse over a world point, as seen from the main camera.
    public static void ClickAt(Vector3 world)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        Input.SetMouseButton(0, true);
        Host.RunFrame();
        Input.SetMouseButton(0, false);
        Host.RunFrame();
    }

    // Puts a room configuration of the test's own in place of the shipped one while `body` runs.
    public static void WithConfig(string json, System.Action body)
    {
        string path = Path.Combine(Application.streamingAssetsPath, "Zalmelia_config.json");
        string shipped = File.ReadAllText(path);
        File.WriteAllText(path, json);
        try { body(); }
        finally { File.WriteAllText(path, shipped); }
    }

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Png(string name, int width, int height)
    {
        string path = Path.Combine(Dir, name);
        using (var bitmap = new Bitmap(width, height)) bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        return path;
    }

    // Writes `text`, or when it is null a PDF with the given page sizes.
    public static string Write(string name, string text, params (double w, double h)[] pages)
    {
        string path = Path.Combine(Dir, name);
        var pdf = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
        foreach (var p in pages) pdf.AddPage(p.w, p.h);
        if (text == null) File.WriteAllBytes(path, pdf.Build()); else File.WriteAllText(path, text);
        return path;
    }
}
