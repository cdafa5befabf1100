// Small builders for the host's scene and prefab objects.
using UnityEngine;
using UnityEngine.UI;

public static class Make
{
    public static GameObject obj(string name, Transform parent = null, bool ui = false)
    {
        // Every builder here goes through EngineHost.CreateObject or CreateAsset. The ui flag
        // selects a UI object.
        return EngineHost.CreateObject(name, parent, ui);
    }

    public static GameObject ui(string name, Transform parent)
    {
        return EngineHost.CreateObject(name, parent, true);
    }

    public static GameObject asset(string name, bool ui = false)
    {
        // Creates an asset, which has no parent transform. Prefabs registers assets like this by
        // path.
        return EngineHost.CreateAsset(name, ui);
    }

    public static Text text(string name, Transform parent, string value = "")
    {
        // Text defaults to black. An empty value is not printed by Host.show.
        Text t = ui(name, parent).AddComponent<Text>();
        t.text = value;
        t.color = Color.black;
        return t;
    }

    public static Image image(string name, Transform parent)
    {
        Image img = ui(name, parent).AddComponent<Image>();
        img.color = Color.white;
        return img;
    }

    public static Button button(string name, Transform parent, string label)
    {
        // A button is an Image, a Button, and a child Text named "Text" holding the label, which
        // Host.find can match.
        GameObject go = ui(name, parent);
        go.AddComponent<Image>().color = Color.white;
        Button b = go.AddComponent<Button>();
        text("Text", go.transform, label);
        return b;
    }

    public static Slider slider(string name, Transform parent, float min, float max, bool whole, float value)
    {
        GameObject go = ui(name, parent);
        Slider s = go.AddComponent<Slider>();
        EngineHost.SetSliderRange(s, min, max, whole);
        s.value = value;
        return s;
    }

    public static Toggle toggle(string name, Transform parent, bool on)
    {
        Toggle t = ui(name, parent).AddComponent<Toggle>();
        t.isOn = on;
        return t;
    }

    public static GridLayoutGroup grid(string name, Transform parent)
    {
        return ui(name, parent).AddComponent<GridLayoutGroup>();
    }

    public static RectTransform panel(string name, Transform parent, bool active = true)
    {
        // With active set to false, the panel and everything under it are skipped by Host.find and
        // Host.show.
        GameObject go = ui(name, parent);
        go.SetActive(active);
        return go.transform as RectTransform;
    }

    public static SpriteRenderer sprite(string name, Transform parent)
    {
        SpriteRenderer r = obj(name, parent).AddComponent<SpriteRenderer>();
        r.sprite = new Sprite();
        return r;
    }

    public static void size(Component c, float w, float h)
    {
        (c.transform as RectTransform).sizeDelta = new Vector2(w, h);
    }

    /// <summary>
    /// The nearest component of the type on the object or its ancestors.
    /// </summary>
    public static T up<T>(GameObject go) where T : Component
    {
        // The search starts at the object itself and returns null once it passes the root.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null)
                return c;
        }
        return null;
    }
}
