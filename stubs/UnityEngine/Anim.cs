// Stand-in for the Unity engine (UnityEngine): legacy Animation playing clips with events and curves.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

public class AnimationEvent
{
    public float time;
    public string functionName;
}

public class AnimationCurve
{
    float t0, v0, t1, v1;
    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
    internal float End => t1;
    public float Evaluate(float time) => time >= t1 ? v1 : time <= t0 ? v0 : v0 + (v1 - v0) * (time - t0) / (t1 - t0);
}

public class AnimationClip : Object
{
    public bool legacy;
    internal List<AnimationEvent> events = new();
    internal List<(string prop, AnimationCurve curve)> curves = new();

    public float length
    {
        get
        {
            float l = 0;
            foreach (var c in curves) l = Math.Max(l, c.curve.End);
            foreach (var e in events) l = Math.Max(l, e.time);
            return l;
        }
    }

    public void AddEvent(AnimationEvent evt) => events.Add(evt);

    /// <summary>Only relativePath "" with Transform "localEulerAngles.x/.y/.z" is animated.</summary>
    public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
    {
        if (relativePath == "" && type == typeof(Transform) && propertyName.StartsWith("localEulerAngles.")) curves.Add((propertyName, curve));
    }

    internal void Apply(Transform t, float time)
    {
        foreach (var (prop, curve) in curves)
        {
            Vector3 e = t.localEulerAngles;
            float v = curve.Evaluate(time);
            if (prop.EndsWith("x")) e.x = v; else if (prop.EndsWith("y")) e.y = v; else e.z = v;
            t.localEulerAngles = e;
        }
    }
}

public class Animation : Behaviour
{
    public WrapMode wrapMode;
    public AnimationClip clip;
    List<(string name, AnimationClip clip)> clips = new();
    AnimationClip cur;
    double t;
    bool playing, first;
    int playId;

    public bool isPlaying => playing;
    internal override void Remap(Dictionary<Object, Object> map) { base.Remap(map); clips = new List<(string, AnimationClip)>(clips); }

    public void AddClip(AnimationClip clip, string newName)
    {
        clips.RemoveAll(c => c.name == newName);
        clips.Add((newName, clip));
    }

    public bool Play() => Begin(clip ?? (clips.Count > 0 ? clips[0].clip : null));
    public bool Play(string animation) => Begin(clips.Find(c => c.name == animation).clip);
    public void Stop() => playing = false;

    bool Begin(AnimationClip c)
    {
        if (c == null) return false;
        cur = c; t = 0; first = true; playing = true; playId++;
        return true;
    }

    // Advances by dt: curves applied, events in (previous, new] sent, ends unless looping.
    internal void Tick(float dt)
    {
        if (!playing || cur == null) return;
        int id = playId;
        var c = cur;
        float len = c.length;
        // WrapMode.ClampForever counts as not looping here, so play ends at the clip's length and
        // isPlaying turns false; in Unity, ClampForever keeps playing the last frame and never
        // stops.
        bool loop = (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong) && len > 0;
        double from = t, to = t + dt;
        bool incl = first, end = !loop && to >= len;
        if (end) to = len;
        t = to; first = false;
        double local = to;
        if (loop) { local = to % len; if (wrapMode == WrapMode.PingPong && (int)(to / len) % 2 == 1) local = len - local; }
        c.Apply(transform, (float)local);

        var due = new List<(double at, AnimationEvent e)>();
        int k0 = loop ? (int)(from / len) : 0, k1 = loop ? (int)(to / len) : 0;
        foreach (var e in c.events)
            for (int k = k0; k <= k1; k++)
            {
                double at = e.time + (double)k * len;
                if ((at > from && at <= to) || (incl && at == 0)) due.Add((at, e));
            }
        due.Sort((a, b) => a.at.CompareTo(b.at));
        foreach (var (_, e) in due)
        {
            if (id != playId || dead) return;
            foreach (var comp in gameObject.comps.ToArray())
                if (comp is MonoBehaviour m && !m.dead) Engine.Send(m, e.functionName);
        }
        if (end && id == playId) playing = false;
    }
}
