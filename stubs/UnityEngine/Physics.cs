// Stand-in for the Unity engine (UnityEngine): rigidbodies, box colliders and trigger contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Moves non-kinematic rigidbodies by velocity and gravity each frame. It sends OnTriggerEnter when
/// the world bounds of two colliders, at least one with a rigidbody, begin to overlap. There is no
/// collision response. isTrigger is never read, so solid colliders get trigger messages too, unlike
/// Unity.
/// </summary>
[Flags]
public enum RigidbodyConstraints
{
    None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
    FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
    FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool useGravity = true;
    public bool isKinematic;
    public RigidbodyConstraints constraints;
}

public class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;
    internal virtual (Vector3 min, Vector3 max) Bounds() { var p = transform.position; return (p, p); }
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    // Axis-aligned bounds of the box's 8 corners in world space.
    internal override (Vector3 min, Vector3 max) Bounds()
    {
        var t = transform;
        var o = t.TransformPoint(Vector3.zero);
        Vector3 ax = t.TransformPoint(Vector3.right) - o, ay = t.TransformPoint(Vector3.up) - o, az = t.TransformPoint(Vector3.forward) - o;
        var c = t.TransformPoint(center);
        var h = size * 0.5f;
        var e = new Vector3(
            MathF.Abs(ax.x * h.x) + MathF.Abs(ay.x * h.y) + MathF.Abs(az.x * h.z),
            MathF.Abs(ax.y * h.x) + MathF.Abs(ay.y * h.y) + MathF.Abs(az.y * h.z),
            MathF.Abs(ax.z * h.x) + MathF.Abs(ay.z * h.y) + MathF.Abs(az.z * h.z));
        return (c - e, c + e);
    }
}

internal static class Physics
{
    internal static void Step(float dt)
    {
        foreach (var rb in Engine.All<Rigidbody>().ToArray())
        {
            if (rb.dead || rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
            var v = rb.velocity;
            if (rb.useGravity) v.y -= 9.81f * dt;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            rb.velocity = v;
            rb.transform.position += v * dt;
        }

        var live = Engine.All<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
        var box = live.ConvertAll(c => c.Bounds());
        var hasBody = live.ConvertAll(c => c.GetComponent<Rigidbody>() != null);
        var now = new HashSet<(Collider, Collider)>();
        var enter = new List<(Collider, Collider)>();
        for (int i = 0; i < live.Count; i++)
        {
            if (!hasBody[i]) continue;
            for (int j = 0; j < live.Count; j++)
            {
                if (j == i || (hasBody[j] && j < i) || live[i].gameObject == live[j].gameObject) continue;
                var (a, b) = (box[i], box[j]);
                if (a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z)
                {
                    var pair = (live[i], live[j]);
                    now.Add(pair);
                    if (!Engine.touching.Contains(pair)) enter.Add(pair);
                }
            }
        }
        Engine.touching = now;
        foreach (var (a, b) in enter)
        {
            if (a.dead || b.dead) continue;
            Tell(a.gameObject, b);
            if (!b.dead) Tell(b.gameObject, a);
        }
    }

    static void Tell(GameObject g, Collider other)
    {
        foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && !m.dead) Engine.Send(m, "OnTriggerEnter", other);
    }
}
