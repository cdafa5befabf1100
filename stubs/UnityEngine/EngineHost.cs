// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
// The host's hooks: what Unity's player does around the scripts (frame loop, scene and prefabs, input, UI events).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine;

public static class EngineHost
{
    // One frame: pending Starts, Updates, OnGUIs (creation order, over a snapshot), then deferred destroys, then
    // the one-frame input flags are cleared. Behaviours created during the frame start in the next one.
    public static void Step(float deltaTime) => Runtime.Step(deltaTime);

    // While a scene is being built, Awake is deferred; EndScene runs it for every component whose object is
    // active in the hierarchy, in creation order (the others get it when they first become active).
    public static void BeginScene() { Runtime.s_building = true; }

    public static void EndScene() => Runtime.EndScene();

    // A new scene object (ui: its transform is a RectTransform), parented with SetParent(parent, false).
    // Under an asset it is part of that asset. Graphic.rectTransform is null on an object made without ui.
    public static GameObject CreateObject(string name, Transform parent = null, bool ui = false)
    {
        var go = new GameObject(name, ui);
        if (parent is not null) go.m_transform.SetParent(parent, false);
        return go;
    }

    // An asset root (a prefab): it and everything under it never receive messages; Instantiate clones it into the scene.
    public static GameObject CreateAsset(string name, bool ui = false) => new GameObject(name, ui) { m_assetRoot = true };

    // A Resources path ("Prefabs/UI/Star") -> an asset. As in Unity, the asset takes the file name as its name.
    public static void RegisterPrefab(string path, Object asset)
    {
        if (asset is null) return;
        string p = path.Replace('\\', '/').TrimEnd('/');
        asset.name = p.Substring(p.LastIndexOf('/') + 1);
        Runtime.RegisterAsset(path, asset);
    }

    // Destroys every object and forgets prefabs, input, pointerOverUI, and the quit flag
    // (dataPath, screen size, the random seed and onLog subscribers are kept).
    public static void Reset()
    {
        Runtime.Reset();
        pointerOverUI = false;
    }

    // Live scene (non-asset) objects, in creation order.
    public static IEnumerable<GameObject> sceneObjects
    {
        get
        {
            Runtime.Compact();
            var list = new List<GameObject>();
            foreach (GameObject go in Runtime.s_objects)
                if (!go.m_destroyed && !go.isAsset) list.Add(go);
            return list;
        }
    }

    public static bool IsActiveInHierarchy(GameObject go) => go is not null && go.activeInHierarchy;

    // ---- input (visible in the next Step, cleared at its end) ----

    // A key goes down (a KeyCode name such as "F1"; any name counts for anyKeyDown); it stays held until KeyUp.
    public static void KeyDown(string keyName)
    {
        Input.s_held.Add(keyName);
        Input.s_down.Add(keyName);
        Input.s_anyDown = true;
    }

    public static void KeyUp(string keyName)
    {
        Input.s_held.Remove(keyName);
        Input.s_up.Add(keyName);
    }

    // A virtual button ("Cancel") pressed for one frame; it also counts for anyKeyDown.
    public static void PressButton(string buttonName)
    {
        Input.s_buttonsDown.Add(buttonName);
        Input.s_anyDown = true;
    }

    public static void SetMouse(Vector3 pixelPos) { Input.s_mouse = new Vector3(pixelPos.x, pixelPos.y, 0f); }

    public static void MouseDown()
    {
        Input.s_mouseHeld = true;
        Input.s_mouseDown = true;
        Input.s_anyDown = true;
    }

    public static void MouseUp()
    {
        Input.s_mouseHeld = false;
        Input.s_mouseUp = true;
    }

    // What EventSystem.current.IsPointerOverGameObject() answers.
    public static bool pointerOverUI;

    // ---- UI events ----

    // OnPointerDown/Up/Click(null) on every EventTrigger of go (a snapshot) that is active and enabled, as
    // Unity's event system delivers them; an exception is logged and the others still run.
    public static void PointerDown(GameObject go) => Pointer(go, t => t.OnPointerDown(null));

    public static void PointerUp(GameObject go) => Pointer(go, t => t.OnPointerUp(null));

    public static void PointerClick(GameObject go) => Pointer(go, t => t.OnPointerClick(null));

    static void Pointer(GameObject go, Action<EventTrigger> handler)
    {
        if (Object.IsNull(go)) return;
        foreach (Component c in go.m_components.ToArray())
        {
            if (c is not EventTrigger t || t.m_destroyed || !t.isActiveAndEnabled) continue;
            try { handler(t); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // Invokes the listeners (e.g. InputField.onEndEdit with the field's text); each exception is logged.
    public static void Invoke<T>(UnityEvent<T> evt, T arg)
    {
        if (evt is null) return;
        foreach (UnityAction<T> call in evt.m_calls.ToArray())
        {
            try { call(arg); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // ---- settings and state ----

    public static string dataPath { set => Application.s_dataPath = value; }

    public static bool quitRequested => Runtime.s_quit;

    // What GUI drew in the last frame, one line a texture.
    public static IEnumerable<string> guiDraws => GUI.s_draws.ToArray();

    // Every Debug line (warnings, errors and exceptions prefixed "Warning: ", "Error: ", "Exception: ").
    public static event Action<string> onLog;

    internal static void Emit(string line) => onLog?.Invoke(line);

    public static void SeedRandom(int seed) { Random.s_rng = new System.Random(seed); }

    // The inspector values of a slider; the current value is clamped again.
    public static void SetSliderRange(Slider s, float min, float max, bool wholeNumbers)
    {
        s.m_min = min;
        s.m_max = max;
        s.m_wholeNumbers = wholeNumbers;
        s.m_value = s.Clamp(s.m_value);
    }

    public static void SetColliderSize(BoxCollider2D c, Vector2 size) { c.m_size = size; }

    // The selected index, clamped to the options, as Dropdown.value's setter does.
    public static void SetDropdownValue(Dropdown d, int index)
    {
        int max = d.m_options.Count - 1;
        d.m_value = index > max ? max : index;
        if (d.m_value < 0) d.m_value = 0;
    }
}
