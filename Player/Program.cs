// The host's start: builds the scene that is asked for, runs frames and takes one command a line from standard input.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        // Host keeps a builder that makes any named scene the way the first one is made below,
        // with the licence component added.
        Host.SceneBuilder = name => Scenes.Build(name, true);
        // With no argument the main scene is built; Scenes.Build makes the main scene for every
        // name except LicenseGenerator and Media_scene.
        Scenes.Build(args.Length > 0 ? args[0] : "LORRINEX_scene", true);
        Host.RunFrame();
        string line;
        // Reading stops at end of input or once a quit is requested, and each command is followed
        // by exactly one frame.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Run(line);
            Host.RunFrame();
        }
        // Application.Quit is called only when input ran out, not after a quit that was already
        // requested.
        if (!Host.QuitRequested) Application.Quit();
        return 0;
    }

    // click NAME, type NAME TEXT, show NAME: what a person does with the scene's objects.
    public static void Run(string line)
    {
        // Device commands are tried first. A malformed one, e.g. "press 3", returns false and
        // falls through here, where it is read as a verb and an object name and usually ends in "?
        // ".
        if (Device(line.Trim().Split(' '))) return;
        // Only type keeps a third part, so its text may hold spaces. For other verbs everything
        // after the first space is the name, so "click Save Button" looks up "Save Button".
        string[] words = line.Trim().Split(new[] { ' ' }, line.Trim().StartsWith("type ") ? 3 : 2);
        GameObject target = words.Length > 1 ? Find(words[1]) : null;
        if (target == null) { Console.WriteLine("? " + line); return; }
        string text = words.Length > 2 ? words[2] : "";
        try
        {
            switch (words[0])
            {
                case "click":
                    target.GetComponent<Button>().OnPointerClick(null);
                    break;
                case "type":
                    // An InputField is preferred, then a Slider, then a Dropdown. A text that does
                    // not parse, or an object with none of them, throws and is reported below.
                    if (target.GetComponent<InputField>() is InputField field) { field.text = text; field.onEndEdit.Invoke(text); }
                    else if (target.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(text);
                    else target.GetComponent<Dropdown>().value = int.Parse(text);
                    break;
                case "show":
                    Console.WriteLine(Show(target));
                    break;
                default:
                    Console.WriteLine("? " + line);
                    break;
            }
        }
        catch (Exception e) { Host.Report(e); }
    }

    // mouse X Y, press [B], release [B], key NAME down|up, axis NAME VALUE, frames N: what the mouse, the keys and time give.
    static bool Device(string[] w)
    {
        float x, y;
        int n = 0;
        switch (w[0])
        {
            case "mouse":
                if (w.Length != 3 || !float.TryParse(w[1], out x) || !float.TryParse(w[2], out y)) return false;
                Input.mousePosition = new Vector3(x, y, 0);
                return true;
            case "press":
            case "release":
                // The button number is optional and defaults to 0, from n's start value; only 0 to
                // 2 are accepted.
                if (w.Length > 2 || w.Length == 2 && !int.TryParse(w[1], out n) || n < 0 || n > 2) return false;
                Input.SetMouseButton(n, w[0] == "press");
                return true;
            case "key":
                // KeyCode names must match exactly, as Enum.IsDefined compares names
                // case-sensitively.
                if (w.Length != 3 || !Enum.IsDefined(typeof(KeyCode), w[1]) || w[2] != "down" && w[2] != "up") return false;
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), w[2] == "down");
                return true;
            case "axis":
                if (w.Length < 3 || !float.TryParse(w[w.Length - 1], out x)) return false;
                // The axis name is every word between the first and the last, so "axis Mouse X
                // 0.5" sets "Mouse X" to 0.5.
                Input.SetAxis(string.Join(" ", w, 1, w.Length - 2), x);
                return true;
            case "frames":
                if (w.Length != 2 || !int.TryParse(w[1], out n) || n < 1) return false;
                // Runs n - 1 frames because Main runs one more after every command: "frames 3"
                // gives 2 here plus 1 there.
                for (int i = 1; i < n; i++) Host.RunFrame();
                return true;
            default:
                return false;
        }
    }

    // NAME is the first object of that name in scene order, NAME#N the Nth; hidden objects count, prefabs don't.
    static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#'), n;
        // "Door#2" gives name Door and n = 2. A suffix that is not a number keeps the whole name
        // with n = 1, and n of 0 or less skips nothing, so the first match is returned.
        if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out n)) n = 1;
        else name = name.Substring(0, hash);
        return UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).Where(g => g.name == name).Skip(n - 1).FirstOrDefault();
    }

    static string Show(GameObject go)
    {
        Transform t = go.transform;
        string s = go.name + (go.activeInHierarchy ? " active" : " inactive") + " position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale;
        // The first text found wins: InputField, then Text, then TMP_Text; the texture below is
        // chosen the same way.
        string text = go.GetComponent<InputField>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text;
        if (text != null) s += " text \"" + text + "\"";
        Texture texture = go.GetComponent<Renderer>()?.material?.mainTexture ?? go.GetComponent<RawImage>()?.texture ?? go.GetComponent<Image>()?.sprite?.texture;
        if (texture != null) s += " texture " + texture.width + "x" + texture.height;
        return s;
    }
}
