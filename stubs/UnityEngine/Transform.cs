// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

// A 2D affine hierarchy: local position (x,y,z), rotation about z in degrees, scale (x,y,z).
// World rotation is the sum of the local angles (scale does not enter it); world z = parent z + local z * parent scale z.
public class Transform : Component, IEnumerable
{
    internal Vector3 m_pos;
    internal float m_angle;
    internal Vector3 m_scale = new Vector3(1f, 1f, 1f);
    internal Transform m_parent;
    internal readonly List<Transform> m_children = new List<Transform>();

    internal Transform() { }

    internal struct Affine
    {
        public double a, b, c, d, tx, ty, tz, sz;
        public static Affine Identity => new Affine { a = 1, d = 1, sz = 1 };
    }

    internal Affine World()
    {
        Affine p = m_parent is null ? Affine.Identity : m_parent.World();
        double r = m_angle * Math.PI / 180.0, cs = Math.Cos(r), sn = Math.Sin(r);
        double la = cs * m_scale.x, lb = sn * m_scale.x, lc = -sn * m_scale.y, ld = cs * m_scale.y;
        return new Affine
        {
            a = p.a * la + p.c * lb, b = p.b * la + p.d * lb,
            c = p.a * lc + p.c * ld, d = p.b * lc + p.d * ld,
            tx = p.a * m_pos.x + p.c * m_pos.y + p.tx,
            ty = p.b * m_pos.x + p.d * m_pos.y + p.ty,
            tz = p.tz + p.sz * m_pos.z,
            sz = p.sz * m_scale.z,
        };
    }

    internal double WorldAngle()
    {
        double a = 0;
        for (Transform t = this; t is not null; t = t.m_parent) a += t.m_angle;
        return a;
    }

    public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

    public Quaternion rotation
    {
        get
        {
            double half = WorldAngle() * Math.PI / 360.0;
            return new Quaternion { z = (float)Math.Sin(half), w = (float)Math.Cos(half) };
        }
        set
        {
            // The all-zero quaternion (new Quaternion()) means no rotation.
            double a = value.z == 0f && value.w == 0f ? 0.0 : 2.0 * Math.Atan2(value.z, value.w) * 180.0 / Math.PI;
            m_angle = (float)(a - (m_parent is null ? 0.0 : m_parent.WorldAngle()));
        }
    }

    public Transform FindChild(string name)
    {
        Transform t = this;
        foreach (string part in name.Split('/'))
        {
            if (part.Length == 0) continue;
            Transform next = null;
            foreach (Transform c in t.m_children)
                if (c.m_go.m_name == part) { next = c; break; }
            if (next is null) return null;
            t = next;
        }
        return t;
    }

    /// <summary>
    /// An index out of range throws the List's ArgumentOutOfRangeException here. Unity throws its
    /// own out-of-bounds exception instead.
    /// </summary>
    public Transform GetChild(int index) => m_children[index];

    public Transform parent => m_parent;

    /// <summary>
    /// There is only a getter here, and x and y are always 0. Unity's eulerAngles can also be set
    /// and carries all three axes.
    /// </summary>
    public Vector3 eulerAngles
    {
        get
        {
            float a = (float)(WorldAngle() % 360.0);
            if (a < 0f) a += 360f;
            if (a >= 360f) a -= 360f;
            return new Vector3(0f, 0f, a);
        }
    }

    /// <summary>
    /// Set-only here: x and y are dropped and only z becomes the local angle. Unity keeps all three
    /// axes and offers a getter.
    /// </summary>
    public Vector3 localEulerAngles { set => m_angle = value.z; }

    public Vector3 localPosition { get => m_pos; set => m_pos = value; }

    public Vector3 localScale { get => m_scale; set => m_scale = value; }

    public Vector3 lossyScale
    {
        get
        {
            float x = 1f, y = 1f, z = 1f;
            for (Transform t = this; t is not null; t = t.m_parent) { x *= t.m_scale.x; y *= t.m_scale.y; z *= t.m_scale.z; }
            return new Vector3(x, y, z);
        }
    }

    public Vector3 position
    {
        get { Affine w = World(); return new Vector3((float)w.tx, (float)w.ty, (float)w.tz); }
        set
        {
            Affine p = m_parent is null ? Affine.Identity : m_parent.World();
            double dx = value.x - p.tx, dy = value.y - p.ty, det = p.a * p.d - p.c * p.b;
            if (det != 0)
            {
                m_pos.x = (float)((p.d * dx - p.c * dy) / det);
                m_pos.y = (float)((-p.b * dx + p.a * dy) / det);
            }
            if (p.sz != 0) m_pos.z = (float)((value.z - p.tz) / p.sz);
        }
    }

    public int childCount => m_children.Count;

    /// <summary>
    /// Only eulers.z is added to the angle. Unity rotates about all three axes.
    /// </summary>
    public void Rotate(Vector3 eulers) { m_angle += eulers.z; }

    public void SetAsFirstSibling()
    {
        if (m_parent is null) return;
        m_parent.m_children.Remove(this);
        m_parent.m_children.Insert(0, this);
    }

    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        for (Transform t = parent; t is not null; t = t.m_parent)
            if (ReferenceEquals(t, this)) return; // cannot parent under itself or a descendant
        Vector3 wp = position, ls = lossyScale;
        double wa = WorldAngle();
        m_parent?.m_children.Remove(this);
        m_parent = parent;
        parent?.m_children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            m_angle = (float)(wa - (parent is null ? 0.0 : parent.WorldAngle()));
            Vector3 ps = parent is null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
            m_scale = new Vector3(ps.x != 0f ? ls.x / ps.x : m_scale.x, ps.y != 0f ? ls.y / ps.y : m_scale.y, ps.z != 0f ? ls.z / ps.z : m_scale.z);
        }
        Runtime.Activated(m_go);
    }

    public void SetSiblingIndex(int index)
    {
        if (m_parent is null) return;
        List<Transform> list = m_parent.m_children;
        list.Remove(this);
        if (index < 0 || index >= list.Count) list.Add(this); else list.Insert(index, this);
    }

    internal override void CopyFrom(Component src)
    {
        var t = (Transform)src;
        m_pos = t.m_pos;
        m_angle = t.m_angle;
        m_scale = t.m_scale;
    }
}

public sealed class RectTransform : Transform
{
    internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

    internal RectTransform() { }

    public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

    internal override void CopyFrom(Component src)
    {
        base.CopyFrom(src);
        if (src is RectTransform r) m_sizeDelta = r.m_sizeDelta;
    }
}
