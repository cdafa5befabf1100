// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_go;

    internal Component()
    {
        // Runtime.CreateComponent announces the GameObject, so it is already set while the game's constructor runs.
        if (Runtime.s_pendingGo is not null && Runtime.s_pendingType == GetType())
        {
            m_go = Runtime.s_pendingGo;
            Runtime.s_pendingGo = null;
        }
    }

    public GameObject gameObject => m_go;

    public Transform transform => m_go?.m_transform;

    public T GetComponent<T>() => m_go is null ? default : m_go.GetComponent<T>();

    public T GetComponentInChildren<T>()
    {
        var found = Runtime.InChildren<T>(m_go, true);
        return found.Count > 0 ? found[0] : default;
    }

    public T[] GetComponentsInChildren<T>() => Runtime.InChildren<T>(m_go, false).ToArray();

    // Carries the built-in state of a component into its clone (Instantiate); each built-in type adds its own.
    internal virtual void CopyFrom(Component src) { }
}

public class Behaviour : Component
{
    internal bool m_enabled = true;

    internal Behaviour() { }

    public bool enabled { get => m_enabled; set => m_enabled = value; }

    public bool isActiveAndEnabled => m_enabled && m_go is not null && m_go.activeInHierarchy;

    internal override void CopyFrom(Component src) { base.CopyFrom(src); m_enabled = ((Behaviour)src).m_enabled; }
}

public class MonoBehaviour : Behaviour
{
    internal bool m_awoken, m_started;
}

public sealed class Camera : Behaviour
{
    internal float m_orthographicSize = 5f;

    internal Camera() { }

    /// <summary>
    /// This returns the first active, enabled camera found, without checking any tag, unlike Unity,
    /// which returns the first enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main
    {
        get
        {
            foreach (GameObject go in Runtime.s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.isAsset) continue;
                foreach (Component c in go.m_components)
                    if (c is Camera cam && !cam.m_destroyed && cam.m_enabled) return cam;
            }
            return null;
        }
    }

    public float orthographicSize { get => m_orthographicSize; set => m_orthographicSize = value; }

    /// <summary>
    /// The size is always the full screen here, unlike Unity, where the camera's viewport rect sets
    /// its pixel size.
    /// </summary>
    public int pixelWidth => Screen.width;

    public int pixelHeight => Screen.height;

    public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);

    /// <summary>
    /// This treats every camera as orthographic and unrotated, unlike Unity, which also handles
    /// perspective cameras and rotation.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        Vector3 p = transform.position;
        float w = pixelWidth, h = pixelHeight, aspect = w / h;
        return new Vector3(p.x + (position.x / w * 2f - 1f) * m_orthographicSize * aspect,
                           p.y + (position.y / h * 2f - 1f) * m_orthographicSize,
                           p.z + position.z);
    }

    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        Vector3 p = transform.position;
        float aspect = (float)pixelWidth / pixelHeight;
        return new Vector3(((position.x - p.x) / (m_orthographicSize * aspect) + 1f) / 2f,
                           ((position.y - p.y) / m_orthographicSize + 1f) / 2f,
                           position.z - p.z);
    }

    internal override void CopyFrom(Component src) { base.CopyFrom(src); m_orthographicSize = ((Camera)src).m_orthographicSize; }
}

public sealed class Light : Behaviour
{
    internal float m_intensity = 1f;

    internal Light() { }

    public float intensity { get => m_intensity; set => m_intensity = value; }

    internal override void CopyFrom(Component src) { base.CopyFrom(src); m_intensity = ((Light)src).m_intensity; }
}

public sealed class AudioSource : Behaviour
{
    internal float m_volume = 1f;
    internal bool m_playing = true; // as if "Play On Awake"; nothing is heard headless

    internal AudioSource() { }

    public float volume { get => m_volume; set => m_volume = value; }

    public void Stop() { m_playing = false; }

    internal override void CopyFrom(Component src)
    {
        base.CopyFrom(src);
        var a = (AudioSource)src;
        m_volume = a.m_volume;
        m_playing = a.m_playing;
    }
}

public sealed class Canvas : Behaviour
{
    internal Canvas() { }
}

public class Collider2D : Behaviour
{
    protected Collider2D() { }
}

public sealed class BoxCollider2D : Collider2D
{
    internal Vector2 m_size = new Vector2(1f, 1f);

    internal BoxCollider2D() { }

    /// <summary>
    /// This is read-only in this stub, while Unity's BoxCollider2D.size can also be set.
    /// </summary>
    public Vector2 size => m_size;

    internal override void CopyFrom(Component src) { base.CopyFrom(src); m_size = ((BoxCollider2D)src).m_size; }
}

public sealed class SpriteRenderer : Component
{
    internal Sprite m_sprite;

    internal SpriteRenderer() { }

    public Sprite sprite { get => m_sprite; set => m_sprite = value; }

    internal override void CopyFrom(Component src) { base.CopyFrom(src); m_sprite = ((SpriteRenderer)src).m_sprite; }
}

public sealed class Sprite : Object
{
    public Sprite() { }
}

public class Texture : Object
{
    public Texture() { }
}

public sealed class MovieTexture : Texture
{
    internal bool m_playing;

    public MovieTexture() { }

    public bool isPlaying => m_playing;

    public void Play() { m_playing = true; }

    public void Stop() { m_playing = false; }
}
