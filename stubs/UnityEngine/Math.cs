// Stand-in for the Unity engine (UnityEngine): Vector3, Quaternion, Color and the Transform hierarchy.
#pragma warning disable CS0660, CS0661
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// Implements vectors, quaternions, colours and a parent-child transform tree with Unity's rotation
/// order of Z, then X, then Y. World position, rotation and scale are computed each time by walking
/// up the parents rather than being cached. Reparenting fires activation callbacks through the
/// engine loop.
/// </summary>
public enum Space { World = 0, Self = 1 }

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) : this(x, y, 0) { }

    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 back => new(0, 0, -1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 left => new(-1, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqr < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    internal float sqr => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqr);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    internal static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }

    public static bool operator ==(Quaternion a, Quaternion b) => MathF.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

    public static Quaternion Inverse(Quaternion q)
    {
        float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        return n == 0 ? q : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    internal Quaternion Normalized()
    {
        float n = MathF.Sqrt(x * x + y * y + z * z + w * w);
        return n == 0 ? identity : new Quaternion(x / n, y / n, z / n, w / n);
    }

    static Quaternion Axis(float deg, float ax, float ay, float az)
    {
        float h = deg * MathF.PI / 360, s = MathF.Sin(h);
        return new(ax * s, ay * s, az * s, MathF.Cos(h));
    }

    // Rotation about Z first, then X, then Y.
    public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    public Vector3 eulerAngles
    {
        get
        {
            // Rows of the rotation matrix M = Ry * Rx * Rz.
            float m02 = 2 * (x * z + w * y), m12 = 2 * (y * z - w * x), m22 = 1 - 2 * (x * x + y * y);
            float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
            float m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
            float sx = Math.Clamp(-m12, -1f, 1f), ex, ey, ez;
            ex = MathF.Asin(sx);
            if (MathF.Abs(sx) < 0.99999f) { ey = MathF.Atan2(m02, m22); ez = MathF.Atan2(m10, m11); }
            else { ey = MathF.Atan2(-m20, m00); ez = 0; }
            return new(Deg(ex), Deg(ey), Deg(ez));
        }
        set => this = Euler(value);
    }

    static float Deg(float r)
    {
        float d = r * 180 / MathF.PI % 360;
        if (d < 0) d += 360;
        return d >= 359.9999f ? 0 : d;
    }

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        var f = forward.normalized;
        if (f.sqr == 0) return identity;
        var r = Vector3.Cross(up, f);
        if (r.sqr < 1e-10f) { var a = MathF.Abs(f.x) < 0.9f ? Vector3.right : Vector3.up; r = a - f * Vector3.Dot(a, f); }
        r = r.normalized;
        var u = Vector3.Cross(f, r);
        // Matrix with columns r, u, f.
        float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
        float tr = m00 + m11 + m22, s;
        if (tr > 0) { s = MathF.Sqrt(tr + 1) * 2; return new((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4); }
        if (m00 > m11 && m00 > m22) { s = MathF.Sqrt(1 + m00 - m11 - m22) * 2; return new(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
        if (m11 > m22) { s = MathF.Sqrt(1 + m11 - m00 - m22) * 2; return new((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s); }
        s = MathF.Sqrt(1 + m22 - m00 - m11) * 2;
        return new((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
    }

}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color grey => new(0.5f, 0.5f, 0.5f);
    public static Color gray => grey;
    public static bool operator ==(Color x, Color y) => MathF.Abs(x.r - y.r) + MathF.Abs(x.g - y.g) + MathF.Abs(x.b - y.b) + MathF.Abs(x.a - y.a) < 1e-5f;
    public static bool operator !=(Color x, Color y) => !(x == y);
}

public class Transform : Component
{
    Vector3 lp, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;
    Transform par;
    internal List<Transform> kids = new();

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
    public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
    public Quaternion rotation
    {
        get => par == null ? lr : par.rotation * lr;
        set => lr = (par == null ? value : Quaternion.Inverse(par.rotation) * value).Normalized();
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
    public Vector3 forward => rotation * Vector3.forward;

    public Transform parent { get => par; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        for (var a = p; a != null; a = a.par) if (a == this) return;
        Vector3 pos = position, sc = lossyScale;
        Quaternion rot = rotation;
        Attach(p);
        if (worldPositionStays)
        {
            position = pos; rotation = rot;
            var ps = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
        }
        if (go != null) Engine.Refresh(go);
    }

    // Moves this transform to the end of p's children (or to the root) without any callbacks.
    internal void Attach(Transform p)
    {
        par?.kids.Remove(this);
        par = p;
        p?.kids.Add(this);
    }

    public Transform GetChild(int index) => kids[index];
    public int childCount => kids.Count;
    /// <summary>
    /// A root transform always reports 0 here, whereas Unity gives its index among the scene's root
    /// objects.
    /// </summary>
    public int GetSiblingIndex() => par == null ? 0 : par.kids.IndexOf(this);

    public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
    {
        var q = Quaternion.Euler(xAngle, yAngle, zAngle);
        if (relativeTo == Space.Self) lr = (lr * q).Normalized();
        else rotation = q * rotation;
    }

    public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
        position += relativeTo == Space.Self ? rotation * translation : translation;
    public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

    public Vector3 TransformPoint(Vector3 p)
    {
        var q = lp + lr * Vector3.Scale(ls, p);
        return par == null ? q : par.TransformPoint(q);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        var q = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp);
        return new(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
    }

    static float Div(float a, float b) => b == 0 ? 0 : a / b;
}
