// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Application
{
    internal static string s_dataPath;

    public static string dataPath => s_dataPath ?? Directory.GetCurrentDirectory() + "/Assets";

    /// <summary>
    /// Here this is the working directory. Unity gives a per-platform user data folder instead.
    /// </summary>
    public static string persistentDataPath => Directory.GetCurrentDirectory();

    public static string streamingAssetsPath => dataPath + "/StreamingAssets";

    // Sends OnApplicationQuit to the active objects, then raises EngineHost.quitRequested; the host ends the process.
    public static void Quit() => Runtime.Quit();
}

public static class Screen
{
    internal static int s_width = 1920, s_height = 1080;

    public static Resolution currentResolution => new Resolution(s_width, s_height);

    public static int height => s_height;

    public static int width => s_width;
}

public static class Input
{
    internal static readonly HashSet<string> s_held = new HashSet<string>();
    internal static readonly HashSet<string> s_down = new HashSet<string>();
    internal static readonly HashSet<string> s_up = new HashSet<string>();
    internal static readonly HashSet<string> s_buttonsDown = new HashSet<string>();
    internal static bool s_mouseHeld, s_mouseDown, s_mouseUp, s_anyDown;
    internal static Vector3 s_mouse;

    public static Vector3 mousePosition => s_mouse;

    public static bool GetButtonDown(string buttonName) => s_buttonsDown.Contains(buttonName);

    public static bool GetKeyDown(KeyCode key) => s_down.Contains(key.ToString());

    public static bool GetKeyUp(KeyCode key) => s_up.Contains(key.ToString());

    public static bool GetMouseButtonDown(int button) => button == 0 && s_mouseDown;

    /// <summary>
    /// Only button 0 is tracked here, so buttons 1 and 2 always read false, unlike Unity, which
    /// reports the right and middle buttons.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && s_mouseHeld;

    public static bool GetMouseButtonUp(int button) => button == 0 && s_mouseUp;

    public static bool anyKeyDown => s_anyDown;

    internal static void EndFrame()
    {
        s_down.Clear(); s_up.Clear(); s_buttonsDown.Clear();
        s_mouseDown = s_mouseUp = s_anyDown = false;
    }

    internal static void Reset()
    {
        EndFrame();
        s_held.Clear();
        s_mouseHeld = false;
        s_mouse = Vector3.zero;
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public static class Random
{
    internal static System.Random s_rng = new System.Random();

    public static float Range(float minInclusive, float maxInclusive)
    {
        float t = s_rng.Next(0, 0x1000001) / (float)0x1000000; // [0, 1], both ends reachable
        return minInclusive + (maxInclusive - minInclusive) * t;
    }

    public static int Range(int minInclusive, int maxExclusive)
        => maxExclusive <= minInclusive ? minInclusive : s_rng.Next(minInclusive, maxExclusive);
}

public static class Debug
{
    static string Text(object message) => message is null ? "Null" : message.ToString();

    public static void Log(object message) => EngineHost.Emit(Text(message));

    public static void LogError(object message) => EngineHost.Emit("Error: " + Text(message));

    public static void LogException(Exception exception)
        => EngineHost.Emit("Exception: " + exception);

    public static void LogFormat(string format, params object[] args) => EngineHost.Emit(string.Format(format, args));

    public static void LogWarning(object message) => EngineHost.Emit("Warning: " + Text(message));
}

public static class Resources
{
    /// <summary>
    /// This does nothing and returns void. Unity's version unloads unreferenced assets and returns
    /// an AsyncOperation.
    /// </summary>
    public static void UnloadUnusedAssets() { }

    public static Object Load(string path) => Runtime.FindAsset(path);

    public static T Load<T>(string path) where T : Object => Runtime.Pick<T>(Runtime.FindAsset(path));

    public static T[] LoadAll<T>(string path) where T : Object
    {
        string folder = path.Replace('\\', '/').Trim('/');
        var found = new List<T>();
        foreach (var (p, asset) in Runtime.s_assets)
        {
            int slash = p.LastIndexOf('/');
            if ((slash < 0 ? "" : p.Substring(0, slash)) != folder) continue;
            T t = Runtime.Pick<T>(asset);
            if (t is not null) found.Add(t);
        }
        return found.ToArray();
    }
}

public static class GUI
{
    public static Color color { get; set; } = Color.white;

    // What was drawn in the last frame, for the host's screen ("MovieTexture alpha 0.50").
    internal static readonly System.Collections.Generic.List<string> s_draws = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Nothing is drawn here: only the texture's type name and the current alpha go into s_draws.
    /// scaleMode and position are ignored.
    /// </summary>
    public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        => s_draws.Add(image.GetType().Name + " alpha " + color.a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
}

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class AddComponentMenu : Attribute
{
    public AddComponentMenu(string menuName) { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute
{
}
