// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
namespace UnityEngine;

#pragma warning disable CS0660, CS0661 // == compares identity plus "destroyed means null"; Equals stays reference equality
public class Object
{
    internal string m_name = "";
    internal bool m_destroyed;

    internal Object() { }

    public string name
    {
        get { return this is Component c && c.m_go is not null ? c.m_go.m_name : m_name; }
        set { if (this is Component c && c.m_go is not null) c.m_go.m_name = value; else m_name = value; }
    }

    internal static bool IsNull(Object o) => o is null || o.m_destroyed;

    public static bool operator ==(Object x, Object y)
    {
        bool xn = IsNull(x), yn = IsNull(y);
        if (xn || yn) return xn && yn;
        return ReferenceEquals(x, y);
    }

    public static bool operator !=(Object x, Object y) => !(x == y);

    public static implicit operator bool(Object exists) => !IsNull(exists);

    public static T Instantiate<T>(T original) where T : Object => (T)Runtime.Instantiate(original);

    public static void Destroy(Object obj) => Runtime.Destroy(obj);

    // Components of type T on scene objects active in the hierarchy.
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        // Only components are collected, so FindObjectsOfType<GameObject>() gives an empty array
        // in this stub, whereas Unity returns the active GameObjects.
        var list = new System.Collections.Generic.List<T>();
        foreach (GameObject go in Runtime.s_objects.ToArray())
            if (!go.m_destroyed && !go.isAsset && go.activeInHierarchy)
                foreach (Component c in go.m_components)
                    if (c is T t && !c.m_destroyed) list.Add(t);
        return list.ToArray();
    }

    public static void DestroyImmediate(Object obj) => Runtime.DestroyNow(obj);

    public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

    internal Object ShallowCopy() => (Object)MemberwiseClone();
}
