// Stand-in for the Unity engine (headless), written from the game's callers; not Unity's code.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 up => new Vector2(0f, 1f);
    public static Vector2 zero => new Vector2(0f, 0f);

    public float magnitude => (float)Math.Sqrt(x * x + y * y);

    internal Vector2 normalized
    {
        get { float m = magnitude; return m > 1E-05f ? new Vector2(x / m, y / m) : zero; }
    }

    public void Set(float newX, float newY) { x = newX; y = newY; }

    public static float Dot(Vector2 lhs, Vector2 rhs) => lhs.x * rhs.x + lhs.y * rhs.y;

    // Unity 5's float formula: a zero vector gives 90 degrees.
    public static float Angle(Vector2 from, Vector2 to)
    {
        float dot = Dot(from.normalized, to.normalized);
        if (dot < -1f) dot = -1f; else if (dot > 1f) dot = 1f;
        return (float)Math.Acos(dot) * 57.29578f;
    }

    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

    public override string ToString() => $"({x:F1}, {y:F1})";
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

// Only rotations about z are modelled; x and y stay 0.
public struct Quaternion
{
    public float z;
    internal float w;
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color black => new Color(0f, 0f, 0f, 1f);
    public static Color blue => new Color(0f, 0f, 1f, 1f);
    public static Color cyan => new Color(0f, 1f, 1f, 1f);
    public static Color green => new Color(0f, 1f, 0f, 1f);
    public static Color magenta => new Color(1f, 0f, 1f, 1f);
    public static Color red => new Color(1f, 0f, 0f, 1f);
    public static Color white => new Color(1f, 1f, 1f, 1f);
    public static Color yellow => new Color(1f, 0.9215686f, 0.01568628f, 1f);

    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public struct Rect
{
    internal float m_x, m_y, m_width, m_height;

    public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }

    public Vector2 size => new Vector2(m_width, m_height);
}

public struct Resolution
{
    internal Resolution(int width, int height) { this.width = width; this.height = height; }

    /// <summary>
    /// Read-only in this stub, whereas Unity's Resolution lets width and height be set.
    /// </summary>
    public int width { get; }
    public int height { get; }
}

public class RectOffset
{
    internal int m_left;

    internal RectOffset() { }

    /// <summary>
    /// Read-only here, and the constructor is not public, whereas Unity's RectOffset has a public
    /// constructor and a settable left.
    /// </summary>
    public int left => m_left;
}

public struct Mathf
{
    public const float PI = 3.14159274f;

    public static float Abs(float f) => Math.Abs(f);
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Sin(float f) => (float)Math.Sin(f);
}

public enum KeyCode { F1 = 282, F2 = 283 }

public enum ScaleMode { StretchToFill = 0 }

public enum TextAlignment { Center = 1 }
