// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> m_components = new List<Component>();
    internal readonly Transform m_transform;
    internal bool m_active = true;
    internal bool m_assetRoot;

    internal GameObject(string name, bool ui)
    {
        m_name = name ?? "";
        m_transform = ui ? new RectTransform() : new Transform();
        m_transform.m_go = this;
        m_components.Add(m_transform);
        Runtime.s_objects.Add(this);
    }

    public GameObject(string name) : this(name, false) { }

    public GameObject gameObject => this;

    public Transform transform => m_transform;

    public bool activeSelf => m_active;

    internal bool activeInHierarchy
    {
        get
        {
            if (m_destroyed) return false;
            for (Transform t = m_transform; t is not null; t = t.m_parent)
                if (!t.m_go.m_active) return false;
            return true;
        }
    }

    // An asset (prefab) is anything whose root was made by EngineHost.CreateAsset.
    internal bool isAsset
    {
        get
        {
            Transform t = m_transform;
            while (t.m_parent is not null) t = t.m_parent;
            return t.m_go.m_assetRoot;
        }
    }

    public void SetActive(bool value)
    {
        if (m_active == value) return;
        m_active = value;
        // Activation here runs only the pending Awakes. Unity also sends OnEnable to behaviours
        // that become active and OnDisable to those that stop, and this stub never sends either.
        if (value) Runtime.Activated(this);
    }

    public T AddComponent<T>() where T : Component
    {
        Component c = Runtime.CreateComponent(this, typeof(T));
        Runtime.TryAwake(c);
        return (T)c;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in m_components)
            if (!c.m_destroyed && c is T t) return t;
        return default;
    }

    public T[] GetComponentsInChildren<T>() => Runtime.InChildren<T>(this, false).ToArray();
}
