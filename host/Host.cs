// The host: what Unity does around the game's scripts. It builds the scene's and prefabs' objects in
// code, runs the frames, feeds input from a command script, prints the log and the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives EngineHost one fixed frame at a time from text commands. Input commands end with a single
/// frame step, and the wired table stands in for callbacks the inspector would hold.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds per frame passed to every EngineHost.Step call. At 0.02, one second of wait is 50
    /// frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>Inspector callbacks by object name, given the object that was clicked or set.</summary>
    public readonly Dictionary<string, Action<GameObject>> wired = new Dictionary<string, Action<GameObject>>();
    /// <summary>
    /// Receives the show output and every line starting with "?" that reports an unknown command or
    /// a missing object.
    /// </summary>
    public TextWriter output = Console.Out;

    /// <summary>
    /// One hover rectangle. inside records the result of the last test, so enter and exit fire only
    /// when that result changes.
    /// </summary>
    class HoverTarget
    {
        public float x, y, w, h;
        public System.Action enter, exit;
        public bool inside;
    }

    /// <summary>
    /// Hover targets in the order they were added. Nothing ever removes one.
    /// </summary>
    readonly List<HoverTarget> m_hover = new List<HoverTarget>();

    /// <summary>
    /// run and wait check this before each read or step, so they stop once the game has asked to
    /// quit.
    /// </summary>
    public bool quit { get { return EngineHost.quitRequested; } }

    /// <summary>
    /// A fresh engine with the game's prefabs and the MainGame scene, or the editor scene.
    /// </summary>
    public Host(bool editor)
    {
        // Order matters: reset, locate the assets, register prefabs before either scene is built
        // (EditorScene.part loads parts by their registered paths), close the scene, then step one
        // frame before any command runs.
        EngineHost.Reset();
        EngineHost.dataPath = findAssets();
        Prefabs.register(this);
        EngineHost.BeginScene();
        if (editor)
            EditorScene.build(this);
        else
            MainScene.build(this);
        EngineHost.EndScene();
        EngineHost.Step(FrameTime);
    }

    public static string findAssets()
    {
        // Searches upward from the working directory first, then from the program's base
        // directory, and returns the first Assets folder that contains StreamingAssets.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets")))
                    return Path.Combine(d.FullName, "Assets");
            }
        }
        // If neither search finds one, falls back to Assets under the working directory without
        // checking that it exists.
        return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
    }

    public void run(TextReader input)
    {
        string line;
        // Stops at end of input, or when quit is true before the next read.
        while (!quit && (line = input.ReadLine()) != null)
            execute(line);
    }

    public void execute(string line)
    {
        // A command is the first word, and the trimmed rest is its argument. Blank lines and lines
        // starting with # are skipped.
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
        // wait, show, quit and unknown commands return without stepping. Every other command,
        // including one that fails to find its object, is followed by one frame.
        switch (cmd)
        {
            case "wait":
                // float.Parse throws on a missing or malformed argument, and nothing here catches
                // it.
                wait(float.Parse(arg, CultureInfo.InvariantCulture));
                return;
            case "show":
                show();
                return;
            case "quit":
                Application.Quit();
                return;
            case "click":
                click(arg, true, true);
                break;
            case "down":
                click(arg, true, false);
                break;
            case "up":
                click(arg, false, true);
                break;
            case "type":
                type(arg);
                break;
            case "key":
                EngineHost.KeyDown(arg);
                break;
            case "keyup":
                EngineHost.KeyUp(arg);
                break;
            case "cancel":
                EngineHost.PressButton("Cancel");
                break;
            // tap moves the pointer (which can fire hover enter or exit) and then presses. release
            // moves and then lifts. drag only moves.
            case "tap":
                mouse(arg);
                EngineHost.MouseDown();
                break;
            case "drag":
                mouse(arg);
                break;
            case "release":
                mouse(arg);
                EngineHost.MouseUp();
                break;
            case "set":
                set(arg);
                break;
            default:
                output.WriteLine("? " + line);
                return;
        }
        EngineHost.Step(FrameTime);
    }

    public void wait(float seconds)
    {
        // Seconds are rounded to a whole number of frames, so 1 second is 50 steps. Zero or a
        // negative time steps nothing, and the loop stops early if the game quits.
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !quit; --i)
            EngineHost.Step(FrameTime);
    }

    /// <summary>
    /// The active object of that name, else the active clickable object whose label shows it.
    /// </summary>
    public GameObject find(string name)
    {
        // An exact name match returns at once. Otherwise the first label match in sceneObjects
        // order is kept. Labels are checked only on Selectable or EventTrigger objects, using the
        // first Text that GetComponentInChildren returns.
        GameObject byText = null;
        foreach (GameObject go in EngineHost.sceneObjects)
        {
            if (!EngineHost.IsActiveInHierarchy(go))
                continue;
            if (go.name == name)
                return go;
            if (byText == null && (go.GetComponent<Selectable>() != null || go.GetComponent<UnityEngine.EventSystems.EventTrigger>() != null))
            {
                Text t = go.transform.GetComponentInChildren<Text>();
                if (t != null && t.text == name)
                    byText = go;
            }
        }
        return byText;
    }

    void click(string name, bool down, bool up)
    {
        // Objects are looked up through find, so a button can be named either by its object name
        // or by its label.
        GameObject go = find(name);
        if (go == null)
        {
            output.WriteLine("? no active object " + name);
            return;
        }
        // As in Unity, the mouse's left button goes down over the UI, and a click is seen a frame
        // after its press.
        EngineHost.pointerOverUI = true;
        // A full click (down and up together) presses, steps one frame, then releases and sends
        // the click. down alone or up alone sends only its half and no click event.
        if (down)
        {
            EngineHost.MouseDown();
            EngineHost.PointerDown(go);
            if (up)
                EngineHost.Step(FrameTime);
        }
        if (up)
        {
            EngineHost.MouseUp();
            EngineHost.PointerUp(go);
            if (down)
                EngineHost.PointerClick(go);
        }
        // The wired callback runs only for a full click, after the pointer events. It is keyed by
        // the found object's real name, so a label match still reaches the right callback.
        Action<GameObject> cb;
        if (down && up && wired.TryGetValue(go.name, out cb))
            invoke(cb, go);
    }

    void type(string text)
    {
        // Only the first active InputField in sceneObjects order is filled, and onEndEdit is then
        // raised with its new text.
        foreach (GameObject go in EngineHost.sceneObjects)
        {
            InputField field = go.GetComponent<InputField>();
            if (field != null && EngineHost.IsActiveInHierarchy(go))
            {
                field.text = text;
                EngineHost.Invoke(field.onEndEdit, field.text);
                return;
            }
        }
        output.WriteLine("? no active input field");
    }

    void set(string arg)
    {
        // The value is everything after the last space, so object names may contain spaces: "set
        // uiSliderBgm 5" finds uiSliderBgm and uses "5". An argument with no space finds nothing.
        int sp = arg.LastIndexOf(' ');
        GameObject go = sp < 0 ? null : find(arg.Substring(0, sp));
        if (go == null)
        {
            output.WriteLine("? no active object " + arg);
            return;
        }
        string value = arg.Substring(sp + 1);
        // A slider or toggle raises the onValueChanged the inspector wired.
        invoke(o =>
        {
            // Checks run slider, toggle, dropdown, then input field, and the first match wins. An
            // object with none of these is left unchanged. A toggle is on for any value except
            // "0".
            if (o.GetComponent<Slider>() != null)
                o.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (o.GetComponent<Toggle>() != null)
                o.GetComponent<Toggle>().isOn = value != "0";
            else if (o.GetComponent<Dropdown>() != null)
                EngineHost.SetDropdownValue(o.GetComponent<Dropdown>(), int.Parse(value));
            else if (o.GetComponent<InputField>() != null)
                o.GetComponent<InputField>().text = value;
        }, go);
    }

    void invoke(Action<GameObject> cb, GameObject go)
    {
        // Exceptions from a callback go to Debug.LogException instead of ending the command
        // script.
        try
        {
            cb(go);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// A screen rectangle whose pointer enter and exit the inspector wired (the event system's
    /// hover, for the pointer of tap, drag and release).
    /// </summary>
    public void hover(float x, float y, float w, float h, System.Action enter, System.Action exit)
    {
        m_hover.Add(new HoverTarget { x = x, y = y, w = w, h = h, enter = enter, exit = exit });
    }

    void mouse(string arg)
    {
        // Expects at least two numbers separated by spaces; fewer throw an exception.
        // pointerOverUI is cleared here, while click sets it.
        string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float px = float.Parse(xy[0], CultureInfo.InvariantCulture);
        float py = float.Parse(xy[1], CultureInfo.InvariantCulture);
        EngineHost.pointerOverUI = false;
        EngineHost.SetMouse(new Vector3(px, py, 0));
        foreach (HoverTarget h in m_hover)
        {
            // Edges count as inside. For the recycle bin at (1760, 40, 120, 120), the point 1880
            // 160 is inside and 1881 160 is not.
            bool inside = px >= h.x && px <= h.x + h.w && py >= h.y && py <= h.y + h.h;
            if (inside != h.inside)
                (inside ? h.enter : h.exit)();
            h.inside = inside;
        }
    }

    /// <summary>
    /// Every active Text, then every active part in the camera's view with its screen pixel.
    /// </summary>
    public void show()
    {
        // The first pass prints, for each active object in sceneObjects order, its non-empty text
        // with newlines shown as " / ", its slider value/max, its sprite name, each dropdown
        // option with * on the selected one, and one star per Image under a grid whose name ends
        // in Star.
        foreach (GameObject go in EngineHost.sceneObjects)
        {
            if (!EngineHost.IsActiveInHierarchy(go))
                continue;
            Text t = go.GetComponent<Text>();
            if (t != null && t.text.Length > 0)
                output.WriteLine("[" + go.name + "] " + t.text.Replace("\n", " / "));
            Slider s = go.GetComponent<Slider>();
            if (s != null)
                output.WriteLine("[" + go.name + "] " + f(s.value) + "/" + f(s.maxValue));
            Image img = go.GetComponent<Image>();
            if (img != null && img.sprite != null)
                output.WriteLine("[" + go.name + "] " + img.sprite.name);
            Dropdown d = go.GetComponent<Dropdown>();
            for (int i = 0; d != null && i < d.options.Count; i++)
                output.WriteLine("[" + go.name + "] " + i + (i == d.value ? " * " : " ") + d.options[i].text);
            if (go.GetComponent<GridLayoutGroup>() != null && go.name.EndsWith("Star"))
                output.WriteLine("[" + go.name + "] " + new string('★', go.GetComponentsInChildren<Image>().Length));
        }
        // Any strings EngineHost has collected in guiDraws are printed after the UI objects.
        foreach (string draw in EngineHost.guiDraws)
            output.WriteLine("[GUI] " + draw);
        Camera cam = Camera.main;
        if (cam == null)
            return;
        Vector3 c = cam.transform.position;
        GameWorldManager world = GameWorldManager.instance;
        // The world light, background music index and volume are printed only when a
        // GameWorldManager instance exists.
        output.WriteLine("camera (" + f(c.x) + ", " + f(c.y) + ")" + (world == null ? string.Empty :
            " world light " + f(world.worldLightValue) + " bgm " + MainGame.instance.audioPlayer.playingIndex + " volume " + f(MainGame.instance.audioPlayer.GetComponent<AudioSource>().volume)));
        foreach (GameObject go in EngineHost.sceneObjects)
        {
            Part part = go.GetComponent<Part>();
            if (part == null || !EngineHost.IsActiveInHierarchy(go))
                continue;
            // Viewport coordinates run from 0 to 1 across the camera's view, so parts outside it
            // are skipped. The pixel is the viewport value times the camera's pixel size,
            // truncated to an integer.
            Vector3 v = cam.WorldToViewportPoint(go.transform.position);
            if (v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1)
                continue;
            Vector3 p = go.transform.position;
            Light light = go.transform.GetComponentInChildren<Light>();
            // The light note reflects only the first Light found among the part's children.
            output.WriteLine("<" + go.name + "> (" + f(p.x) + ", " + f(p.y) + ") at pixel " + (int)(v.x * cam.pixelWidth) + " " + (int)(v.y * cam.pixelHeight)
                + (light == null ? string.Empty : light.enabled ? " light on" : " light off"));
        }
    }

    static string f(float v)
    {
        // Up to two decimals, in invariant culture: 1.234 prints as 1.23 and 3 prints as 3.
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    public static int Main(string[] args)
    {
        // "--editor" anywhere among the arguments selects the editor scene. The first other
        // argument is the script path; with none, commands are read from standard input.
        bool editor = Array.IndexOf(args, "--editor") >= 0;
        string script = Array.Find(args, a => a != "--editor");
        // Engine log lines go to the console, not to output.
        EngineHost.onLog += Console.WriteLine;
        Host host = new Host(editor);
        if (script != null)
        {
            using (StreamReader r = new StreamReader(script))
                host.run(r);
        }
        else
        {
            host.run(Console.In);
        }
        // Application.Quit is called at the end unless the game already asked to quit.
        if (!host.quit)
            Application.Quit();
        return 0;
    }
}
