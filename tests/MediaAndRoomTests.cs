/*
 * Covers the media scene's playlist and floor text, the dropdown that swaps between the main scene
 * and the media scene, and the effect of the room configuration on cameras, displays, the
 * warp-blend output and the plane. It also covers the licence tool, which writes the machine id to
 * license.key. Playlist checks read each row's FileName label.
 */
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MediaAndRoomTests
{
    static Transform[] Rows() => GameObject.Find("PlaylistContent").transform.Cast<Transform>().ToArray();
    static string[] Names() => Rows().Select(r => r.Find("FileName").GetComponent<Text>().text).ToArray();

    [Fact]
    public void PlaylistPlaysImagesAndVideosAndIsKeptOverQuit()
    {
        // The playlist survives quitting, so PlayerPrefs are cleared first to keep rows from other
        // runs out.
        PlayerPrefs.DeleteAll();
        Play.Start("Media_scene");
        string png = Play.Png("floor.png", 64, 32), mp4 = Path.Combine(Play.Dir, "clip.MP4");
        File.WriteAllBytes(mp4, new byte[16]);
        Play.Do("click Browse", png);
        // The upper-case .MP4 is still taken as a video. The empty path that follows adds no row.
        Play.Do("click Browse", mp4);
        Play.Do("click Browse", "");
        Assert.Equal(new[] { "floor.png", "clip.MP4" }, Names());

        // Play on the image row puts the picture on MediaPlane at its 64x32 size.
        Play.Do("click Play");
        var texture = GameObject.Find("MediaPlane").GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(new[] { 64, 32 }, new[] { texture.width, texture.height });

        var video = Play.Get<VideoPlayer>("VideoPlayer");
        // The video row sets the player's url to the file path and starts it.
        Play.Do("click Play#2");
        Assert.Equal(mp4, video.url);
        Assert.True(video.isPlaying);
        Play.Do("click Stop#2");
        Assert.False(video.isPlaying);

        Play.Do("click Delete");
        Assert.Equal(new[] { "clip.MP4" }, Names());
        // After quitting and starting the scene again, only the row left after Delete comes back.
        Application.Quit();

        Play.Start("Media_scene");
        Assert.Equal(new[] { "clip.MP4" }, Names());
        Play.Do("click Play");
        Assert.Equal(mp4, Play.Get<VideoPlayer>("VideoPlayer").url);
    }

    [Fact]
    public void FloorTextFollowsFieldAndSliders()
    {
        Play.Start("Media_scene");
        Play.Do("type FloorTextInput Welcome to the room");
        // A text size of 3 gives a font size of 30.
        Play.Do("type TextSize 3");
        Play.Do("type ColorR 0.2");
        Play.Do("type ColorG 0.4");
        Play.Do("type ColorB 0.6");
        var floor = Play.Get<TextMeshPro>("FloorText");
        Assert.Equal("Welcome to the room", floor.text);
        Assert.Equal(30f, floor.fontSize, 3);
        // The RGB sliders colour both the floor text and its label.
        foreach (var c in new[] { floor.color, Play.Get<Text>("ColorLabel").color })
            Assert.Equal(new[] { 0.2f, 0.4f, 0.6f }, new[] { c.r, c.g, c.b });
    }

    [Fact]
    public void DropdownSwitchesBetweenTheScenes()
    {
        Play.Start();
        // Value 1 loads the media scene and 0 loads the main scene. Each check that the other
        // scene's objects are gone.
        Play.Do("type ModeDropdown 1");
        Assert.NotNull(Play.Get<MediaPlayer>("Manager"));
        Assert.Null(GameObject.Find("Layer0"));
        Play.Do("type ModeDropdown 0");
        Assert.NotNull(Play.Get<LayerManager>("Manager"));
        Assert.Null(GameObject.Find("MediaPlane"));
    }

    /// <summary>
    /// A room of 8 by 4 metres and 800 by 400 pixels, on a 640 by 360 display, plus the extra
    /// fields in more.
    /// </summary>
    static string Room(int display, int orientation, string more) => "{\"projectionDisplay\": " + display + ", \"projectionOrientation\": " + orientation +
        ", \"roomWidthMeters\": 8, \"roomHeightMeters\": 4, \"roomWidthPixels\": 800, \"roomHeightPixels\": 400, " +
        "\"displayWidthPixels\": 640, \"displayHeightPixels\": 360, " + more + "}";

    [Fact]
    public void RoomConfigurationSetsUpCamerasAndWatcher()
    {
        Play.WithConfig(Room(3, 90, "\"enableFileWatcher\": true"), () =>
        {
            Play.Start();
            var cam = Play.Get<Camera>("Main Camera");
            // The orthographic size is half the 4 m room height. Display 3 is both targeted and
            // activated.
            Assert.Equal(2f, cam.orthographicSize, 4);
            Assert.Equal(3, cam.targetDisplay);
            Assert.True(Display.displays[3].active);
            // Orientation 90 turns the main camera to Euler(90, 90, 90). With 0 it is Euler(90, 0,
            // 0).
            Assert.True(Quaternion.Euler(90, 90, 90) == cam.transform.rotation);
            var ui = Play.Get<Camera>("UI Camera");
            Assert.Equal(2.7f, ui.orthographicSize, 4);
            Assert.Equal(0.0647f * 2.7f + 0.053f, ui.transform.position.x, 4);

            // With the watcher enabled, an import shows the watcher icon.
            Play.Do("click Layer0Import", Play.Png("watched.png", 40, 20));
            Assert.True(GameObject.Find("FileWatcherIcon").activeSelf);
        });
    }

    [Fact]
    public void RoomConfigurationWarpBlendAndMissingFile()
    {
        Play.WithConfig(Room(2, 0, "\"viosoWarpBlend\": true"), () =>
        {
            Play.Start("Media_scene");
            // Warp blend renders the main camera into an 800x400 texture. The same texture is
            // shown by the VIOSO image on a canvas on display 2, in a panel sized to the display's
            // 640 by 360 pixels.
            var rt = Play.Get<Camera>("Main Camera").targetTexture;
            Assert.Equal(new[] { 800, 400 }, new[] { rt.width, rt.height });
            Assert.Same(rt, Play.Get<RawImage>("VIOSOImage").texture);
            Assert.Equal(2, Play.Get<Canvas>("VIOSOCanvas").targetDisplay);
            Assert.True(Display.displays[2].active);
            Assert.True(new Vector2(640, 360) == Play.Get<RectTransform>("RenderTextureUI").sizeDelta);
            var vioso = Play.Get<VIOSOCamera>("Main Camera");
            Assert.Equal(Path.Combine(Application.streamingAssetsPath, "VIOSOWarpBlend.ini"), vioso.customIniPath);
            // The plane is scaled to room metres over 10: 0.8 by 0.4.
            Assert.True(new Vector3(0.8f, 1, 0.4f) == GameObject.Find("MediaPlane").transform.localScale);
            Assert.True(Quaternion.Euler(90, 0, 0) == Play.Get<Transform>("Main Camera").rotation);

            // Without the configuration file the scene falls back to an orthographic size of 5,
            // display 0, no render texture, a unit plane and no VIOSOCamera.
            File.Delete(Path.Combine(Application.streamingAssetsPath, "Zalmelia_config.json"));
            Play.Start("Media_scene");
            var cam = Play.Get<Camera>("Main Camera");
            Assert.Equal(new object[] { 5f, 0, null, 0f }, new object[] { cam.orthographicSize, cam.targetDisplay, cam.targetTexture, Play.Get<Transform>("UI Camera").position.x });
            Assert.True(Vector3.one == GameObject.Find("MediaPlane").transform.localScale);
            Assert.Null(Play.Get<VIOSOCamera>("Main Camera"));
        });
    }

    [Fact]
    public void LicenceToolWritesTheIdXoredWithTheKey()
    {
        const string key = "generator-test-key";
        string file = Path.Combine(Application.dataPath, "license.key");
        try
        {
            Play.Start("LicenseGenerator");
            Play.Do("click GenerateHWID");
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, Play.Get<InputField>("HardwareID").text);
            Play.Do("type EncryptKey " + key);
            Play.Do("click GenerateLicense");
            Assert.Equal("Saved: " + Application.dataPath + "/license.key", Play.Get<Text>("Log").text);
            var back = new StringBuilder();
            string written = File.ReadAllText(file);
            // XOR with the same key undoes itself, so the key is reapplied, cycling from its
            // start, to read the id back.
            for (int i = 0; i < written.Length; i++) back.Append((char)(written[i] ^ key[i % key.Length]));
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, back.ToString());
        }
        finally { File.Delete(file); }
    }
}
