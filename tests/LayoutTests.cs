/*
 * Exercises the main scene's marker tools: saving a layout writes a JSON file with one object per
 * line for each marker, plus a PNG and an OBJ, into the data path folder. The other tests check
 * the file list rows, the cube groups shown for a layout, comparison between two shown layouts,
 * editing through the ObjEdit panel, the tracking refresh and the QR code texture. Each test works
 * in its own folder, which Fresh empties first, so files from other tests or runs never reach the
 * list. Helpers re-read objects by name after each command.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Valve.VR;
using Xunit;
using ZXing;

// Markers and layouts in the main scene: save, list, show, compare, select and edit, tracking, QR.
public class LayoutTests
{
    /// <summary>
    /// Returns the path with a trailing separator, so callers append file names directly.
    /// </summary>
    static string Fresh(string folder)
    {
        string dir = Path.Combine(Play.Dir, folder) + Path.DirectorySeparatorChar;
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Starts the main scene and points the data path field at an empty folder of the test's own.
    static string StartIn(string folder)
    {
        string dir = Fresh(folder);
        Play.Start();
        Play.Do("type DataPath " + dir);
        return dir;
    }

    /// <summary>
    /// The name is typed before the Save click, so the save uses it.
    /// </summary>
    static void Save(string name) { Play.Do("type ProjectName " + name); Play.Do("click Save"); }

    /// <summary>
    /// Each line of a layout file parses on its own as one marker record.
    /// </summary>
    static Export.objData[] Lines(string path) => File.ReadAllLines(path).Select(JsonUtility.FromJson<Export.objData>).ToArray();
    static Transform Marker(int i) => GameObject.Find("Marker" + i).transform;
    static string Text(string name) => Play.Get<Text>(name).text;
    /// <summary>
    /// Sorting the names makes the check independent of row creation order.
    /// </summary>
    static string[] Rows() => GameObject.Find("DataFileContent").GetComponentsInChildren<DataFileControl>().Select(r => r.transform.Find("LoadFileName").GetComponent<Text>().text).OrderBy(n => n).ToArray();
    /// <summary>
    /// Joins the four compare fields with "|". With nothing to compare, all four are empty and the
    /// result is "|||".
    /// </summary>
    static string Compared() => string.Join("|", new[] { "CompareObjects", "CompareFiles", "ComparePositions", "CompareDistances" }.Select(Text));
    /// <summary>
    /// Reads whether the row's Show, Delete and Color buttons can be clicked, in that order.
    /// </summary>
    static bool[] Enabled(GameObject row) => new[] { "Show", "Delete", "Color" }.Select(b => row.transform.Find(b).GetComponent<Button>().interactable).ToArray();

    [Fact]
    public void SaveWritesImageModelAndMarkerLinesAndAsksBeforeOverwriting()
    {
        string dir = StartIn("save");
        // Typing the data path sets Export.dataPath directly.
        Assert.Equal(dir, Export.dataPath);
        Marker(1).position = new Vector3(1, 0.5f, 2);
        Marker(1).eulerAngles = new Vector3(0, 90, 0);
        Save("Room");
        var lines = Lines(dir + "Room.json");
        Assert.Equal("Marker1 Marker2 Marker3 Marker4", string.Join(" ", lines.Select(l => l.name)));
        var m = lines[0];
        // Values are rounded to 3 decimals to absorb float error from the rotation round trip. The
        // 0.5 values are the markers' scale.
        Assert.Equal("1 0.5 2 0 90 0 0.5 0.5 0.5", string.Join(" ", new[] { m.posx, m.posy, m.posz, m.rotx, m.roty, m.rotz, m.scx, m.scy, m.scz }.Select(v => System.Math.Round(v, 3))));
        Assert.False(GameObject.Find("WarningBox"));

        Marker(1).position = new Vector3(3, 0.5f, 2);
        // Saving again under an existing name shows a warning and leaves the file untouched until
        // ConfirmOverwrite.
        Play.Do("click Save");
        Assert.True(GameObject.Find("WarningBox"));
        Assert.Equal(1f, Lines(dir + "Room.json")[0].posx);
        Play.Do("click ConfirmOverwrite");
        Assert.Equal(3f, Lines(dir + "Room.json")[0].posx);

        // An empty name falls back to the default name, even after a named save.
        Save("");
        // The PNG is twice the screen width, and the OBJ holds an object line for each marker.
        using (var png = new System.Drawing.Bitmap(dir + "DefaultAirspace.png")) Assert.Equal(Screen.width * 2, png.Width);
        Assert.Contains("o Marker4", File.ReadAllText(dir + "DefaultAirspace.obj"));
        Assert.Equal(4, File.ReadAllLines(dir + "DefaultAirspace.json").Length);
    }

    [Fact]
    public void FileListKeepsARowPerLayoutOnTheDataPath()
    {
        string dir = Fresh("list");
        // Only .json files get a row, so notes.txt is left out.
        File.WriteAllText(dir + "Old.json", "");
        File.WriteAllText(dir + "notes.txt", "");
        Export.dataPath = dir;
        Play.Start();
        Assert.Equal(new[] { "Old.json" }, Rows());
        Save("New");
        Assert.Equal(new[] { "New.json", "Old.json" }, Rows());
        // A folder that does not exist lists no rows.
        Play.Do("type DataPath " + Path.Combine(Play.Dir, "nowhere") + Path.DirectorySeparatorChar);
        Assert.Empty(Rows());
    }

    [Fact]
    public void ShowRecolourAndDeleteALayout()
    {
        string dir = StartIn("show");
        // Thirteen extra tagged markers bring the total to 17, each of which becomes a child of
        // the shown group.
        for (int i = 5; i <= 17; i++) new GameObject("Marker" + i).tag = "Marker";
        Save("A");
        Play.Do("click Show");
        GameObject group = GameObject.Find("A.json");
        Assert.Equal(17, group.transform.Cast<Transform>().Count());
        Assert.Equal("ShownData", group.tag);
        var cubes = Enumerable.Range(1, 4).Select(i => group.transform.Find("Marker" + i)).ToArray();
        // Shown cubes take the saved position and scale. Their material is shared, so one colour
        // change reaches them all.
        Assert.True(cubes[1].position == Marker(2).position && cubes[1].localScale == Marker(2).localScale);
        Material shared = cubes[0].GetComponent<Renderer>().sharedMaterial;
        Assert.All(cubes, c => Assert.True(c.GetComponent<ObjectSelect>() && c.GetComponent<Renderer>().sharedMaterial == shared));
        // Rows are named by their full file path.
        var row = GameObject.Find(dir + "A.json");
        Assert.Equal(new Color32(70, 70, 70, 255), (Color32)row.GetComponent<Image>().color);
        // While a layout is shown, its row is lighter grey and only Delete and Color can be used.
        // Deleting it reverses both.
        Assert.Equal(new[] { false, true, true }, Enabled(row));

        Play.Do("click Color");
        Assert.True(shared.color != Color.white);
        Play.Do("click Delete");
        Assert.False(GameObject.Find("A.json"));
        Assert.Equal(new Color32(48, 48, 48, 255), (Color32)row.GetComponent<Image>().color);
        Assert.Equal(new[] { true, false, false }, Enabled(row));
    }

    [Fact]
    public void CompareListsMarkersThatMoved()
    {
        StartIn("compare");
        Save("A");
        // The two layouts differ only in Marker2, moved 1 along x.
        Marker(2).position += new Vector3(1, 0, 0);
        Save("B");
        Play.Do("click Show");
        Play.Do("click Compare");
        // With one layout shown, Compare finds nothing and fills all four fields empty.
        Assert.Equal("|||", Compared());

        Play.Do("click Show#2");
        Play.Do("click Compare");
        // Only the moved marker is listed, with both files, each file's pose, and the distance
        // 1.000 between them.
        Assert.Equal("Marker2\n|A.json\nB.json\n|(1.000 , -0.750 ; 0.000°) \n(1.000 , 0.250 ; 0.000°)\n|1.000\n", Compared());
    }

    [Fact]
    public void ClickSelectsAndEditsAMarkerOrShownCube()
    {
        StartIn("select");
        Save("A");
        // Marker2 is moved after saving, so the shown cube and the live marker no longer overlap.
        Marker(2).position += new Vector3(0, 0, -2);
        Play.Do("click Show");
        var cube = GameObject.Find("A.json").transform.Find("Marker2");
        var panel = Play.Get<CanvasGroup>("ObjEdit");
        Assert.Equal(0, panel.alpha);
        Play.ClickAt(Marker(1).position);
        Assert.Equal(1, panel.alpha);
        Assert.Equal(new[] { "Marker1", "0.5", "0.5", "0.5" }, new[] { "Name", "Width", "Length", "Height" }.Select(n => Play.Get<InputField>(n).text));

        Play.ClickAt(cube.position);
        // Selecting the cube returns Marker1 to white and highlights the cube instead.
        Assert.True(Marker(1).GetComponent<Renderer>().material.color == Color.white && cube.GetComponent<Renderer>().material.color != Color.white);
        Play.Do("type Name Door");
        Play.Do("type Width 2");
        // Edits go to the cube only, and the live Marker2 keeps the default scale.
        Assert.True(cube.name == "Door" && cube.localScale == new Vector3(2, 0.5f, 0.5f) && Marker(2).localScale == Marker(1).localScale);
        Play.Do("type UnitDropdown 1");
        // Unit 1 shows sizes in inches, 39.37 per metre. Typing 39.37 for Height sets z to 1, and
        // for Width sets x to 1.
        Assert.Equal((2 * 39.37f).ToString(), Play.Get<InputField>("Width").text);
        Play.Do("type Height 39.37");
        Assert.Equal(1f, cube.localScale.z, 4);
        Play.ClickAt(Marker(3).position);
        Play.Do("type Width 39.37");
        Assert.Equal(1f, Marker(3).localScale.x, 4);

        Play.ClickAt(Marker(1).position);
        Play.Do("click DeleteObj");
        // DeleteObj parks the marker at local (7, -2, 8), stops its tracking and closes the panel.
        Assert.True(Marker(1).localPosition == new Vector3(7, -2, 8));
        Assert.False(Marker(1).GetComponent<SteamVR_TrackedObject>().enabled);
        Assert.Equal(0, panel.alpha);

        // The floor (here near the shown group's origin) hides the panel, unless the pointer is over the UI.
        Play.ClickAt(Marker(3).position);
        EventSystem.pointerOverUI = true;
        Play.ClickAt(new Vector3(0.2f, 0, 0.2f));
        Assert.Equal(1, panel.alpha);
        EventSystem.pointerOverUI = false;
        Play.ClickAt(new Vector3(0.2f, 0, 0.2f));
        Assert.Equal(0, panel.alpha);
    }

    [Fact]
    public void RefreshTrackingParksMarkersAndCountsTrackers()
    {
        Play.Start();
        // Devices 3 and 12 are trackers and 4 is a controller. The finally block resets these
        // static arrays so later tests start without devices.
        SteamVR.connected[3] = SteamVR.connected[4] = SteamVR.connected[12] = true;
        OpenVR.System.deviceClass[3] = OpenVR.System.deviceClass[12] = ETrackedDeviceClass.GenericTracker;
        OpenVR.System.deviceClass[4] = ETrackedDeviceClass.Controller;
        try
        {
            var tracked = Enumerable.Range(1, 4).Select(i => Marker(i).GetComponent<SteamVR_TrackedObject>()).ToArray();
            Play.Do("click RefreshTracking");
            Assert.True(GameObject.Find("LoadingBox"));
            Assert.False(tracked[0].enabled);
            // The refresh first parks every marker at (0, 0, -4) with tracking off.
            Assert.True(Marker(1).position == new Vector3(0, 0, -4));
            Play.Frames(70);
            // After 70 frames only the first marker is tracking again, so markers are re-enabled
            // one after another.
            Assert.True(tracked[0].enabled && !tracked[1].enabled);
            Play.Frames(200);
            Assert.All(tracked, t => Assert.True(t.enabled && t.transform.position == new Vector3(0, 0, -4)));
            Assert.False(GameObject.Find("LoadingBox"));
            Assert.True(Play.Get<Text>("TrackingStatus").enabled);
            // The controller is not counted, so only the 2 trackers appear in the status.
            Assert.Equal("- Status: 2 active tracker(s).", Text("TrackingStatus"));
        }
        finally
        {
            SteamVR.connected[3] = SteamVR.connected[4] = SteamVR.connected[12] = false;
            OpenVR.System.deviceClass[3] = OpenVR.System.deviceClass[4] = OpenVR.System.deviceClass[12] = ETrackedDeviceClass.Invalid;
        }
    }

    // Reads the QR code back from QRImage's texture, top row first.
    static string Decode()
    {
        var t = (Texture2D)Play.Get<RawImage>("QRImage").texture;
        Color32[] px = t.GetPixels32();
        // Unity stores texture rows bottom first. For output index k the source row is height - 1
        // - k / width, so k = 0 reads the top row's first pixel.
        var bytes = Enumerable.Range(0, px.Length).Select(k => px[(t.height - 1 - k / t.width) * t.width + k % t.width])
            .SelectMany(c => new[] { c.r, c.g, c.b, c.a }).ToArray();
        // Returns null when no code is found in the image.
        return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(bytes, t.width, t.height, RGBLuminanceSource.BitmapFormat.RGBA32))?.Text;
    }

    [Fact]
    public void QrCodeFollowsTheMarker()
    {
        Play.Start();
        // The code starts out encoding the origin.
        Assert.Equal("0.00, 0.00, 0.00", Decode());
        Marker(1).position = new Vector3(1.25f, 0.5f, -2);
        Play.Frames(1);
        Assert.Equal("position (x,y,z) = (1.25, 0.50, -2.00)", Text("QRDebugText"));
        // The debug text updates on the next frame, but the QR texture still shows the old value.
        Assert.Equal("0.00, 0.00, 0.00", Decode());
        Texture first = Play.Get<RawImage>("QRImage").texture;
        Play.Frames(99);
        // Within 100 frames a new texture encodes the marker's position, now in brackets, and the
        // old texture has been destroyed.
        Assert.Equal("(1.25, 0.50, -2.00)", Decode());
        Assert.True(first == null);
    }
}
