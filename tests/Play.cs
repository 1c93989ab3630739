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

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Png(string name, int width, int height)
    {
        string path = Path.Combine(Dir, name);
        using (var bitmap = new Bitmap(width, height)) bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        return path;
    }
}
