// Stand-in for the Unity engine (UnityEngine): the frame loop that the host drives, and time/input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Runs a fixed 1/60 s frame that the host drives. Each frame does physics, then Start for newly
/// enabled scripts, then Update, then coroutines, then animations, then any due destroys. Messages
/// are found by reflection on game types only. Time, key input, screen size, layer names and
/// logging are fixed or host-fed values rather than what Unity reads from the device and project.
/// </summary>
public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<Coroutine> coroutines = new();
    internal static List<(Object obj, double due)> destroys = new();
    internal static HashSet<(Collider, Collider)> touching = new();
    internal static double time, unscaledTime;
    static HashSet<KeyCode> pressed = new();

    /// <summary>Forgets the whole scene and starts again at time 0.</summary>
    public static void Reset()
    {
        foreach (var g in objects) { g.dead = true; foreach (var c in g.comps) c.dead = true; }
        objects.Clear(); coroutines.Clear(); destroys.Clear(); touching.Clear();
        time = unscaledTime = 0;
        Time.frameCount = 0; Time.timeScale = 1; Time.deltaTime = 1f / 60;
        pressed.Clear(); Input.down.Clear();
        Resources.prefabs.Clear();
        PlayerPrefs.Reload();
    }

    /// <summary>The key counts as pressed during the next Frame only.</summary>
    public static void PressKey(KeyCode k) => pressed.Add(k);

    /// <summary>One frame of 1/60 s.</summary>
    public static void Frame()
    {
        Time.frameCount++;
        double dt = Time.timeScale / 60.0;
        Time.deltaTime = (float)dt;
        Input.down.Clear(); Input.down.UnionWith(pressed); pressed.Clear();

        Physics.Step((float)dt);

        var bs = All<MonoBehaviour>().ToArray();
        foreach (var b in bs) if (!b.dead && b.on && !b.started) { b.started = true; Send(b, "Start"); }
        foreach (var b in bs) if (!b.dead && b.on && b.started) Send(b, "Update");

        foreach (var c in coroutines.ToArray())
        {
            if (c.done) continue;
            if (c.owner.dead || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
            if (c.Ready()) c.Step();
        }
        coroutines.RemoveAll(c => c.done);

        foreach (var a in All<Animation>().ToArray()) if (!a.dead && a.enabled && a.gameObject.activeInHierarchy) a.Tick((float)dt);

        var due = destroys.FindAll(d => time >= d.due - 1e-6);
        destroys.RemoveAll(d => time >= d.due - 1e-6);
        foreach (var d in due) Kill(d.obj);
        objects.RemoveAll(o => o.dead);

        time += dt; unscaledTime += 1.0 / 60;
        Input.down.Clear();
    }

    internal static void Kill(Object o)
    {
        if (ReferenceEquals(o, null) || o.dead) return;
        if (o is GameObject g)
        {
            var all = new List<GameObject>();
            Collect(g.transform, all);
            foreach (var x in all) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour m && m.on) { m.on = false; Send(m, "OnDisable"); }
            g.transform.Attach(null);
            foreach (var x in all) { x.dead = true; foreach (var c in x.comps) c.dead = true; }
        }
        else if (o is Component c)
        {
            if (c is Transform) return;
            if (c is MonoBehaviour m && m.on) { m.on = false; Send(m, "OnDisable"); }
            c.dead = true; c.gameObject?.comps.Remove(c);
        }
        else o.dead = true;
    }

    // Live components of live objects, in creation order.
    internal static IEnumerable<T> All<T>()
    {
        foreach (var g in objects) if (!g.dead) foreach (var c in g.comps) if (!c.dead && c is T t) yield return t;
    }

    static void Collect(Transform t, List<GameObject> list)
    {
        list.Add(t.gameObject);
        foreach (var k in t.kids) Collect(k, list);
    }

    // After activation flags changed: Awake/OnEnable/OnDisable for the subtree, depth first.
    internal static void Refresh(GameObject root)
    {
        var list = new List<GameObject>();
        Collect(root.transform, list);
        foreach (var g in list)
            if (!g.dead) foreach (var c in g.comps.ToArray()) (c as MonoBehaviour)?.Sync();
    }

    static Dictionary<(Type, string), MethodInfo> cache = new();

    // A method declared by a game script (public or private, walking base types).
    internal static MethodInfo Method(Type type, string name, Type[] sig)
    {
        const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
        {
            if (sig != null) { var m = t.GetMethod(name, f, null, sig, null); if (m != null) return m; }
            else foreach (var m in t.GetMethods(f)) if (m.Name == name) return m;
        }
        return null;
    }

    // Sends a message (no argument, or the Collider for OnTriggerEnter); exceptions are logged.
    internal static void Send(MonoBehaviour b, string msg, object arg = null)
    {
        var key = (b.GetType(), msg);
        if (!cache.TryGetValue(key, out var m))
            cache[key] = m = Method(b.GetType(), msg, arg == null ? Type.EmptyTypes : new[] { typeof(Collider) });
        if (m == null) return;
        try { m.Invoke(b, arg == null ? null : new[] { arg }); }
        catch (TargetInvocationException e) { LogException(e.InnerException); }
    }

    internal static void LogException(Exception e) => Console.Error.WriteLine(e);
}

public static class Time
{
    public static float deltaTime { get; internal set; } = 1f / 60;
    public static float timeScale { get; set; } = 1;
    public static float time => (float)Engine.time;
    public static float unscaledTime => (float)Engine.unscaledTime;
    public static float unscaledDeltaTime => 1f / 60;
    public static int frameCount { get; internal set; }
}

public enum KeyCode { None = 0, Escape = 27 }

public static class Input
{
    internal static HashSet<KeyCode> down = new();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

public static class Screen
{
    /// <summary>
    /// The size is always 1920 by 1080 in this stub, whatever the display.
    /// </summary>
    public static int width => 1920;
    public static int height => 1080;
}

public static class Debug
{
    /// <summary>
    /// This writes to standard error rather than to the Unity console.
    /// </summary>
    public static void Log(object message) => Console.Error.WriteLine(message);
}

public static class Random
{
    static System.Random rng = new System.Random();
    public static void InitState(int seed) => rng = new System.Random(seed);
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}

public static class LayerMask
{
    /// <summary>
    /// Only these names map to layers here, while Unity reads them from the project's layer
    /// settings.
    /// </summary>
    public static int NameToLayer(string name) => name switch { "Default" => 0, "UI" => 5, "game" => 9, "door" => 10, "turn" => 11, _ => -1 };
}
