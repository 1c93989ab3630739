/*
 * Tests the plan tools on PlanControl's planeDXF object: button and keyboard moves and scaling,
 * mouse drags, rotation, two-point picture scaling, PDF pages, CAD import, floor backdrops, camera
 * pan and zoom, and the free-fly camera. Input is faked through Input and advanced one frame at a
 * time with Host.RunFrame. Mouse sets both buttons on every call, so Drag and the pans are plain
 * sequences of frames.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PlanToolTests
{
    static GameObject Plan => Play.Get<PlanControl>("Manager").planeDXF;
    static Texture PlanTexture => Plan.GetComponent<Renderer>().material.mainTexture;
    /// <summary>
    /// Vectors count as equal within 0.001, and the message shows both values.
    /// </summary>
    static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 1e-3f, want + " != " + got);
    static void Near(float want, float got) => Assert.Equal(want, got, 3);
    static bool Shown(string name) => GameObject.Find(name) != null;
    static string TextOf(string name) => Play.Get<Text>(name).text;
    static void Clicks(params string[] names) { foreach (var name in names) Play.Do("click " + name); }

    /// <summary>
    /// Both buttons are set on every call, so a button not named is released in that frame.
    /// </summary>
    static void Mouse(float x, float y, bool left = false, bool right = false)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.SetMouseButton(0, left); Input.SetMouseButton(1, right);
        Host.RunFrame();
    }
    /// <summary>
    /// Three frames: press at the start, move with the button held, release at the end. World
    /// points become screen points through the main camera.
    /// </summary>
    static void Drag(Vector3 from, Vector3 to)
    {
        Vector3 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
        Mouse(a.x, a.y, true); Mouse(b.x, b.y, true); Mouse(b.x, b.y);
    }
    /// <summary>
    /// The wheel value is cleared after one frame, so later frames do not keep scrolling.
    /// </summary>
    static void Scroll(float amount) { Input.SetAxis("Mouse ScrollWheel", amount); Host.RunFrame(); Input.SetAxis("Mouse ScrollWheel", 0); }

    [Fact]
    public void PlanMovesScalesAndTurns()
    {
        Play.Start();
        Play.Do("click Layer0Import", Play.Png("plan.png", 400, 200));
        Transform plan = Plan.transform;
        Vector3 p = plan.position, s = plan.localScale;
        // Each click moves 0.1. One Up, one Left, two Downs and two Rights net (0.1, 0, 0.1).
        Clicks("Up", "Left", "Down", "Down", "Right", "Right");
        Near(p + new Vector3(0.1f, 0, 0.1f), plan.position);
        Clicks("ScaleUp");
        Near(s * 1.1f, plan.localScale);
        Assert.Equal((s.x * 1.1f).ToString("F4"), Play.Get<InputField>("ScaleInput").text);
        Clicks("ToggleStep"); Assert.Equal("1%", TextOf("ToggleStepText"));
        Clicks("ScaleDown", "ToggleStep", "ScaleDown");
        // ToggleStep switches the step to 1% and back. The result is 1.1 * 0.99 * 0.9 of the
        // start.
        Near(s * 1.1f * 0.99f * 0.9f, plan.localScale);
        // Typing a scale sets x to 0.5 and scales y and z by the same factor.
        Play.Do("type ScaleInput 0.5"); Near(s * (0.5f / s.x), plan.localScale);
        Clicks("KeyboardControl");
        Input.SetKey(KeyCode.UpArrow, true); Input.SetKey(KeyCode.KeypadPlus, true);
        Host.RunFrame();
        Input.SetKey(KeyCode.UpArrow, false); Input.SetKey(KeyCode.KeypadPlus, false);
        // In one frame the up arrow moves +0.1 on z, and keypad plus adds 10%: 0.5 becomes 0.55.
        Near(p + new Vector3(0, 0, 0.1f), plan.position); Near(0.55f, plan.localScale.x);
        Clicks("ResetPosition"); Near(new Vector3(0, p.y, 0), plan.position);
        // Only a drag that starts on the plan, not over the UI, moves it.
        Vector3 to = plan.position + new Vector3(1, 0, -0.5f);
        Clicks("MouseControl");
        Drag(plan.position, to);
        // A drag that starts away from the plan does not move it, and neither does one started
        // over the UI.
        Drag(to + new Vector3(4, 0, 3), p);
        EventSystem.pointerOverUI = true;
        Drag(to, p);
        Near(to, plan.position);
        Clicks("Flip", "RotateX", "RotateY", "RotateZ");
        Near(new Vector3(0, 270, 180), plan.eulerAngles); // Y 180°, then its own X, Y and Z 90° each
    }

    [Fact]
    public void PictureIsScaledByTwoPointsOrSkipped()
    {
        Play.Start();
        Play.Do("click LoadImage", Play.Png("pic.png", 400, 200));
        Vector3 s = Plan.transform.localScale;
        Clicks("CalculateScale");
        Assert.True(Shown("ScalingView") && Plan.transform.localScale == s);
        // The 400x200 picture shows 1200x600, centred at screen (960, 540).
        Mouse(760, 540, true); Mouse(760, 540); Mouse(1160, 540, true); Mouse(1160, 540);
        Assert.Equal("(133, 100) (267, 100)", TextOf("PointText1") + " " + TextOf("PointText2"));
        // The press lands near point 1 and drags it to 860, which is 500 / 3 = 166.7, shown as
        // 167.
        Mouse(770, 545, true); Mouse(860, 540, true); Mouse(860, 540);
        Assert.Equal("(167, 100)", TextOf("PointText1"));
        // "5 m" is not accepted as a number, so the view stays open and the scale is unchanged.
        Play.Do("type ScalingMeasurement 5 m");
        Clicks("CalculateScale");
        Assert.True(Shown("ScalingView") && Plan.transform.localScale == s);
        Play.Do("type ScalingMeasurement 5");
        Clicks("CalculateScale");
        // The points lie 100 picture pixels apart, which is 5 m. The 400-pixel picture is then 20
        // m wide, scale 20 / 10 = 2, and z is 1 from the 2:1 aspect.
        Near(new Vector3(2, 1, 1), Plan.transform.localScale);
        Assert.True(PlanTexture.width == 400 && Plan.activeSelf && !Shown("ScalingView"));
        Play.Do("click LoadImage", Play.Png("pic2.png", 300, 200));
        Transform container = GameObject.Find("ScalingContainer").transform;
        // Wheel 2 zooms the scaling view to 1.2. A right drag of (50, 20) pans it by the same.
        Scroll(2); Near(new Vector3(1.2f, 1.2f, 1), container.localScale);
        Mouse(100, 100); Mouse(100, 100, right: true); Mouse(150, 120, right: true); Mouse(150, 120);
        Near(new Vector3(50, 20, 0), container.localPosition);
        Clicks("SkipScale");
        float depth = Camera.main.orthographicSize * 0.2f;
        // Skipping uses the camera depth for z, and x = depth * 1.5 from the 300x200 aspect.
        Near(new Vector3(depth * 1.5f, 1, depth), Plan.transform.localScale);
        Assert.True(PlanTexture.width == 300 && !Shown("ScalingView"));
    }

    [Fact]
    public void PdfPagesGoOnThePlaneOrTheScalingView()
    {
        Play.Start();
        string pdf = Play.Write("plan.pdf", null, (200, 100), (200, 100), (200, 100));
        Play.Get<ImportPicture>("Manager").LoadPDF(pdf);
        Host.RunFrame();
        // The first page is rendered onto the plane straight away: 100 units high at 40 pixels per
        // unit gives 4000.
        Assert.True(Plan.activeSelf && PlanTexture.height == 4000);
        Assert.Equal("/ 3", TextOf("PicturePdfPageCount"));
        var page = Play.Get<InputField>("PicturePdfPage");
        Play.Do("type PicturePdfPage 1");
        Texture before = PlanTexture, first = before;
        // In this field the pages go from 0 to 2. A click that leaves the page unchanged renders
        // nothing. The comparison checks the old texture against the new one and stores the new
        // one for the next step.
        foreach (var (button, shows, renders) in new[] { ("Next", "2", true), ("Next", "2", false), ("Prev", "1", true), ("Prev", "0", true), ("Prev", "0", false) })
        {
            Clicks("PicturePdf" + button);
            Assert.Equal(shows, page.text);
            Assert.Equal(renders, before != (before = PlanTexture));
        }
        Assert.True(first == null);
        Play.Do("click LoadPDF", pdf);
        var image = Play.Get<Image>("ScalingImage");
        Texture shown = image.sprite.texture;
        // Loading through the button sends the page to the scaling view instead of the plane.
        Assert.True(Shown("ScalingView") && shown.width == 8000);
        Clicks("PicturePdfNext", "UnloadPicture");
        // Unloading destroys the page texture that was shown. The image keeps a sprite whose
        // texture is still valid.
        Assert.True(shown == null && image.sprite.texture);
        Assert.False(Plan.activeSelf || Shown("ScalingView") || Shown("ScalingImage") || Shown("PicturePdfPageUI"));
    }

    [Fact]
    public void CadDrawingIsImportedScaledAndUnloaded()
    {
        Play.Start();
        // An empty path, and then an unreadable .dwg, leave no CAD object and no loading box.
        Play.Do("click ImportCAD", "");
        string dwg = Path.Combine(Play.Dir, "plan.dwg");
        File.WriteAllBytes(dwg, new byte[] { 0, 1, 2 });
        Play.Do("click ImportCAD", dwg);
        Host.RunFrame();
        Assert.False(Shown("CAD") || Shown("LoadingBox"));
        string dxf = Path.Combine(Play.Dir, "plan.dxf");
        // A LINE from (0, 0) to (4000, 2000), and a TEXT "Room" at (1000, 500) with height 100.
        File.WriteAllText(dxf, string.Join("\n", "0 SECTION 2 ENTITIES 0 LINE 10 0 20 0 11 4000 21 2000 0 TEXT 10 1000 20 500 40 100 1 Room 0 ENDSEC 0 EOF".Split(' ')));
        Play.Do("click ImportCAD", dxf);
        Host.RunFrame();
        Transform t = GameObject.Find("CAD").transform;
        Assert.True(!Shown("LoadingBox") && t.gameObject == Plan && TextOf("LoadedFilePath") == dxf);
        Near(Vector3.one * 0.001f, t.localScale);
        // The drawing lies flat: its forward axis points straight up or down.
        Near(1, Mathf.Abs((t.rotation * Vector3.forward).y));
        Near(new Vector3(240, 100, 0), t.Find("TEXT").GetComponent<BoxCollider>().size);
        // A ray cast down at the line's midpoint hits the LINE object.
        var down = new Ray(t.TransformPoint(new Vector3(2000, 1000, 0)) + Vector3.up, Vector3.down);
        Assert.True(Physics.Raycast(down, out var hit) && hit.transform.name == "LINE");
        Clicks("ScaleToScreen");
        Bounds box = t.Find("LINE").GetComponent<Renderer>().bounds;
        float view = 2 * Camera.main.orthographicSize;
        // Scaling to the screen makes the line fill 90% of the view along whichever axis is
        // tighter.
        Near(0.9f, Mathf.Max(box.size.x / (view * Camera.main.aspect), box.size.z / view));
        // ScaleFt sets the scale to 0.3048, one foot in metres.
        Clicks("ScaleFt"); Near(Vector3.one * 0.3048f, t.localScale);
        Clicks("UnloadModel"); Assert.False(Shown("CAD"));
    }

    [Fact]
    public void BackdropsSetTheFloor()
    {
        Play.Start();
        Material floor = GameObject.Find("Floor").GetComponent<Renderer>().material;
        Texture grid = floor.mainTexture;
        void Shows(string button, Texture texture, Color color) { Clicks(button); Assert.True(floor.mainTexture == texture && floor.color == color, button); }
        Shows("ShowWhite", null, Color.white);
        Shows("ShowBlack", null, Color.black);
        // White and black clear the texture. Grid brings back the texture the floor started with.
        Shows("ShowGrid", grid, Color.white);
        Play.Do("click ShowWelcome", Play.Png("welcome.png", 40, 30));
        Texture welcome = floor.mainTexture;
        Play.Do("click ShowWelcome", Play.Png("other.png", 20, 10));
        // A second welcome image does not replace the first.
        Assert.Same(welcome, floor.mainTexture);
    }

    [Fact]
    public void CameraPansAndZoomsOnlyWhenToggledOn()
    {
        Play.Start();
        Camera cam = Camera.main;
        Vector3 start = cam.transform.position;
        float size = cam.orthographicSize;
        void Pan() { Mouse(960, 540, right: true); Mouse(1152, 640, right: true); Mouse(1152, 640); }
        // Pan and zoom are off at start, so they are switched on first.
        Clicks("CamPanZoom");
        Scroll(1); Near(size - 1, cam.orthographicSize);
        // Each wheel step takes 1 off the orthographic size, and the size stops at 2.
        Scroll(20); Near(2, cam.orthographicSize);
        Vector3 grabbed = cam.ScreenToWorldPoint(new Vector3(960, 540, 0));
        Pan();
        // A right-button pan keeps the grabbed world point under the cursor.
        Near(grabbed, cam.ScreenToWorldPoint(new Vector3(1152, 640, 0)));
        Clicks("Recenter");
        Near(start, cam.transform.position); Near(size, cam.orthographicSize);
        Clicks("CamPanZoom");
        // Switched off again, scrolling and panning leave the camera unchanged.
        Scroll(1); Pan();
        Near(start, cam.transform.position); Near(size, cam.orthographicSize);
    }

    [Fact]
    public void CameraToggleShowsTheFreeFlyCamera()
    {
        Play.Start();
        Clicks("CameraToggle");
        Assert.True(!Shown("Main Camera") && Shown("3D Camera"));
        Transform cam = GameObject.Find("3D Camera").transform;
        Input.SetAxis("Mouse X", 90); Input.SetAxis("Mouse Y", -30);
        Host.RunFrame();
        Input.SetAxis("Mouse X", 0); Input.SetAxis("Mouse Y", 0);
        // Mouse X turns the yaw by 90, and Mouse Y of -30 pitches the camera by +30.
        Near(new Vector3(30, 90, 0), cam.eulerAngles);
        Vector3 p = cam.position;
        Input.SetAxis("Vertical", 1); Input.SetAxis("Horizontal", 1);
        Host.RunFrame();
        // Full Vertical and Horizontal input moves 3 units per second along the camera's forward
        // and right axes.
        Near(p + cam.rotation * new Vector3(3, 0, 3) * Time.deltaTime, cam.position);
        Clicks("CameraToggle");
        Assert.True(Shown("Main Camera") && !Shown("3D Camera"));
    }
}
