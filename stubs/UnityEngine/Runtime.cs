// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
// The engine's inner loop: object registry, message dispatch, deferred destroy, Instantiate, assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine;

internal static class Runtime
{
    internal static readonly List<GameObject> s_objects = new List<GameObject>();        // creation order, assets included
    internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>(); // creation order
    internal static readonly List<(string path, Object asset)> s_assets = new List<(string, Object)>();
    static readonly List<Object> s_toDestroy = new List<Object>();
    static bool s_dirty;
    internal static bool s_building, s_quit;
    internal static GameObject s_pendingGo;
    internal static Type s_pendingType;
    static readonly Assembly s_self = typeof(Runtime).Assembly;

    // ---- components and the hierarchy ----

    internal static Component CreateComponent(GameObject go, Type type)
    {
        if (go is null || go.m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject.");
        Component c;
        s_pendingGo = go;
        s_pendingType = type;
        try { c = (Component)Activator.CreateInstance(type, true); }
        catch (TargetInvocationException e) when (e.InnerException is not null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        finally { s_pendingGo = null; s_pendingType = null; }
        c.m_go = go;
        go.m_components.Add(c);
        if (c is MonoBehaviour mb) s_behaviours.Add(mb);
        return c;
    }

    internal static List<T> InChildren<T>(GameObject go, bool firstOnly)
    {
        var found = new List<T>();
        if (go is not null && go.activeInHierarchy) Walk(go, found, firstOnly);
        return found;
    }

    static bool Walk<T>(GameObject go, List<T> found, bool firstOnly)
    {
        foreach (Component c in go.m_components)
            if (!c.m_destroyed && c is T t) { found.Add(t); if (firstOnly) return true; }
        foreach (Transform child in go.m_transform.m_children)
            if (child.m_go.m_active && Walk(child.m_go, found, firstOnly)) return true;
        return false;
    }

    // ---- messages ----

    static readonly Dictionary<(Type, string), (MethodInfo method, int args)> s_messages = new();

    // The most-derived declaration of a message method, private ones included.
    static (MethodInfo method, int args) FindMessage(Type type, string name)
    {
        if (s_messages.TryGetValue((type, name), out var found)) return found;
        found = (null, 0);
        for (Type t = type; t is not null && found.method is null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                int n = m.GetParameters().Length;
                if (n <= 1) { found = (m, n); break; }
            }
        s_messages[(type, name)] = found;
        return found;
    }

    internal static void Send(MonoBehaviour b, string name, object arg = null)
    {
        var (m, n) = FindMessage(b.GetType(), name);
        if (m is null) return;
        try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, n == 0 ? null : new[] { arg }, null); }
        catch (Exception e) { Debug.LogException(e); }
    }

    internal static void TryAwake(Component c)
    {
        if (s_building || c is not MonoBehaviour b || b.m_awoken || b.m_destroyed) return;
        if (b.m_go is null || !b.m_go.activeInHierarchy || b.m_go.isAsset) return;
        b.m_awoken = true;
        Send(b, "Awake");
    }

    // After an object became (perhaps) active in the hierarchy: the pending Awakes of everything now active under it.
    internal static void Activated(GameObject go)
    {
        if (s_building || go is null || !go.activeInHierarchy || go.isAsset) return;
        AwakeTree(go);
    }

    static void AwakeTree(GameObject go)
    {
        if (!go.m_active || go.m_destroyed) return;
        foreach (Component c in go.m_components.ToArray()) TryAwake(c);
        foreach (Transform child in go.m_transform.m_children.ToArray())
            if (child.m_go.activeInHierarchy) AwakeTree(child.m_go);
    }

    static bool Runnable(MonoBehaviour b)
        => !b.m_destroyed && b.m_enabled && b.m_go is not null && b.m_go.activeInHierarchy && !b.m_go.isAsset;

    internal static MonoBehaviour[] Behaviours()
    {
        Compact();
        return s_behaviours.ToArray();
    }

    internal static void Step(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        // Each frame sends only Start, Update and OnGUI. Unity's loop also sends FixedUpdate,
        // LateUpdate and other messages, which no behaviour receives in this stub.
        MonoBehaviour[] snapshot = Behaviours();
        foreach (MonoBehaviour b in snapshot)
            if (b.m_awoken && !b.m_started && Runnable(b)) { b.m_started = true; Send(b, "Start"); }
        foreach (MonoBehaviour b in snapshot)
            if (b.m_started && Runnable(b)) Send(b, "Update");
        GUI.s_draws.Clear();
        // Each behaviour's OnGUI runs once per Step here, whereas Unity calls OnGUI several times
        // a frame, once for each GUI event such as layout and repaint.
        foreach (MonoBehaviour b in snapshot)
            if (b.m_started && Runnable(b)) Send(b, "OnGUI");
        ProcessDestroys();
        Input.EndFrame();
    }

    internal static void EndScene()
    {
        s_building = false;
        foreach (MonoBehaviour b in Behaviours()) TryAwake(b);
    }

    internal static void Quit()
    {
        foreach (MonoBehaviour b in Behaviours())
            if (!b.m_destroyed && b.m_go is not null && !b.m_go.isAsset && b.m_go.activeInHierarchy) Send(b, "OnApplicationQuit");
        s_quit = true;
    }

    // ---- destroy ----

    internal static void Destroy(Object obj)
    {
        if (obj is null || obj.m_destroyed) return;
        s_toDestroy.Add(obj);
    }

    static void ProcessDestroys()
    {
        for (int i = 0; i < s_toDestroy.Count; i++) DestroyNow(s_toDestroy[i]);
        s_toDestroy.Clear();
    }

    internal static void DestroyNow(Object obj)
    {
        if (obj is null || obj.m_destroyed) return;
        // No OnDisable or OnDestroy is sent here, whether a whole object or a single component is
        // destroyed. Unity sends OnDestroy to the destroyed behaviours, and OnDisable to those
        // that were enabled and active.
        if (obj is GameObject go)
        {
            go.m_transform.m_parent?.m_children.Remove(go.m_transform);
            go.m_transform.m_parent = null;
            MarkDestroyed(go);
        }
        else if (obj is Transform) return; // a Transform goes only with its GameObject
        else if (obj is Component c)
        {
            c.m_go?.m_components.Remove(c);
            c.m_destroyed = true;
        }
        else obj.m_destroyed = true;
        s_dirty = true;
    }

    static void MarkDestroyed(GameObject go)
    {
        go.m_destroyed = true;
        foreach (Component c in go.m_components) c.m_destroyed = true;
        foreach (Transform child in go.m_transform.m_children) MarkDestroyed(child.m_go);
    }

    internal static void Compact()
    {
        if (!s_dirty) return;
        s_dirty = false;
        s_objects.RemoveAll(o => o.m_destroyed);
        s_behaviours.RemoveAll(b => b.m_destroyed);
    }

    internal static void Reset()
    {
        foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
        s_objects.Clear();
        s_behaviours.Clear();
        s_toDestroy.Clear();
        s_assets.Clear();
        s_dirty = s_building = s_quit = false;
        Time.deltaTime = 0f;
        GUI.color = Color.white;
        Input.Reset();
    }

    // ---- Instantiate ----

    internal static Object Instantiate(Object original)
    {
        if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject root = original as GameObject ?? (original as Component)?.m_go;
        if (root is null)
        {
            // A MemberwiseClone, so arrays, lists and class-typed fields stay shared with the
            // original, whereas Unity's Instantiate gives the copy its own serialized data.
            Object copy = original.ShallowCopy();
            copy.m_name = original.m_name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(GameObject src, GameObject dst)>();
        GameObject clone = CloneTree(root, null, map, pairs);
        clone.m_name = root.m_name + "(Clone)";
        s_cloneMap = map;
        foreach (var (src, dst) in pairs)
            for (int i = 1; i < src.m_components.Count; i++)
            {
                Component from = src.m_components[i];
                if (!map.TryGetValue(from, out Object to)) continue;
                ((Component)to).CopyFrom(from);
                CopyFields(from, to, from.GetType(), map, 0);
            }
        s_cloneMap = null;
        foreach (var (_, dst) in pairs)
            foreach (Component c in dst.m_components.ToArray()) TryAwake(c);
        return map[original];
    }

    static Dictionary<Object, Object> s_cloneMap;

    // A listener copied into a clone: one aimed at an object of the original, or a closure holding
    // such objects, is aimed at the clone's counterparts.
    internal static Delegate RemapTarget(Delegate d)
    {
        object target = d.Target;
        if (s_cloneMap is null || target is null) return d;
        if (target is Object o)
            return s_cloneMap.TryGetValue(o, out Object mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
        object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.GetValue(target) is Object fo && s_cloneMap.TryGetValue(fo, out Object fm)) f.SetValue(copy, fm);
        return Delegate.CreateDelegate(d.GetType(), copy, d.Method);
    }

    static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
    {
        var dst = new GameObject(src.m_name, src.m_transform is RectTransform) { m_active = src.m_active };
        pairs.Add((src, dst));
        map[src] = dst;
        map[src.m_transform] = dst.m_transform;
        dst.m_transform.CopyFrom(src.m_transform);
        if (parent is not null)
        {
            dst.m_transform.m_parent = parent.m_transform;
            parent.m_transform.m_children.Add(dst.m_transform);
        }
        for (int i = 1; i < src.m_components.Count; i++)
        {
            Component c = src.m_components[i];
            if (!c.m_destroyed) map[c] = CreateComponent(dst, c.GetType());
        }
        foreach (Transform child in src.m_transform.m_children)
            if (!child.m_go.m_destroyed) CloneTree(child.m_go, dst, map, pairs);
        return dst;
    }

    // Unity's serialization rules: public, non-static, non-readonly, not [NonSerialized], of a serializable type.
    static readonly Dictionary<Type, FieldInfo[]> s_fields = new();

    static FieldInfo[] SerializedFields(Type t)
    {
        if (s_fields.TryGetValue(t, out FieldInfo[] fields)) return fields;
        var list = new List<FieldInfo>();
        // Only public fields are considered, so a private field marked [SerializeField] is not
        // carried into a clone here, though Unity copies it.
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType)) list.Add(f);
        return s_fields[t] = list.ToArray();
    }

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    static bool IsSerializable(Type t)
    {
        if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
        if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
        return IsElement(t);
    }

    static bool IsElement(Type t)
    {
        if (t.IsArray || IsList(t) || t.IsPointer) return false;
        if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
        if (t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Rect)) return true;
        if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.Assembly == s_self) return false;
        if (t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
        return t.IsDefined(typeof(SerializableAttribute), false);
    }

    static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
    {
        for (Type t = type; t is not null && t != typeof(object) && t != typeof(ValueType) && t.Assembly != s_self; t = t.BaseType)
            foreach (FieldInfo f in SerializedFields(t))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
    }

    static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
    {
        if (t == typeof(string)) return v ?? "";
        if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == s_self)) return v;
        if (typeof(Object).IsAssignableFrom(t))
            return v is Object o && map.TryGetValue(o, out Object mapped) ? mapped : v;
        if (t.IsArray)
        {
            Type e = t.GetElementType();
            var from = (Array)v;
            Array arr = Array.CreateInstance(e, from?.Length ?? 0);
            for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(from.GetValue(i), e, map, depth), i);
            return arr;
        }
        if (IsList(t))
        {
            Type e = t.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(t);
            if (v is IList from) foreach (object x in from) list.Add(CopyValue(x, e, map, depth));
            return list;
        }
        // a [Serializable] class or struct; like Unity, a null class comes out as a fresh instance (7 levels at most)
        if (depth >= 7) return t.IsValueType ? Activator.CreateInstance(t) : null;
        object copy = New(t);
        CopyFields(v ?? copy, copy, t, map, depth + 1);
        return copy;
    }

    static object New(Type t)
    {
        if (t.IsValueType) return Activator.CreateInstance(t);
        if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is not null)
            return Activator.CreateInstance(t, true);
        return RuntimeHelpers.GetUninitializedObject(t);
    }

    // ---- assets ----

    static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

    internal static void RegisterAsset(string path, Object asset)
    {
        path = Normalize(path);
        int i = s_assets.FindIndex(a => a.path == path);
        if (i >= 0) s_assets[i] = (path, asset); else s_assets.Add((path, asset));
    }

    internal static Object FindAsset(string path)
    {
        path = Normalize(path);
        foreach (var (p, asset) in s_assets)
            if (p == path) return Object.IsNull(asset) ? null : asset;
        return null;
    }

    // The asset as T: itself, its GameObject, or the T component on the prefab's root.
    internal static T Pick<T>(Object asset) where T : Object
    {
        if (Object.IsNull(asset)) return null;
        if (asset is T t) return t;
        GameObject go = asset as GameObject ?? (asset as Component)?.m_go;
        if (go is null) return null;
        if (typeof(T) == typeof(GameObject)) return go as T;
        return go.GetComponent<T>();
    }
}
