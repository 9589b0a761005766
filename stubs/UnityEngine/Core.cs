// Stand-in for the Unity engine (UnityEngine): objects, components, cloning and destroying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    string _name;
    internal bool dead;
    public virtual string name { get => _name; set => _name = value; }

    static bool Null(Object o) => ReferenceEquals(o, null) || o.dead;
    public static bool operator ==(Object a, Object b) => Null(a) || Null(b) ? Null(a) && Null(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Null(o);
    public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && dead);
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name + " (" + GetType().Name + ")";

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, position, rotation);

    public static void Destroy(Object obj, float t = 0) { if (!Null(obj)) Engine.destroys.Add((obj, Engine.time + t)); }
    public static void DestroyImmediate(Object obj) => Engine.Kill(obj);

    static T Clone<T>(T orig, Transform parent, bool posed, Vector3 pos, Quaternion rot) where T : Object
    {
        if (Null(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject src = orig as GameObject ?? (orig as Component)?.gameObject;
        if (src == null) return (T)orig.MemberwiseClone();
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var made = new List<Component>();
        GameObject root = Copy(src, map, made);
        foreach (var c in made) c.Remap(map);
        Transform t = root.transform, st = src.transform;
        if (parent != null) t.Attach(parent);
        if (posed) { t.position = pos; t.rotation = rot; }
        else if (parent == null) { t.localPosition = st.position; t.localRotation = st.rotation; }
        root.name = src.name + "(Clone)";
        Engine.Refresh(root);
        return (T)map[orig];
    }

    static GameObject Copy(GameObject s, Dictionary<Object, Object> map, List<Component> made)
    {
        var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, self = s.self };
        Transform t = g.transform, st = s.transform;
        t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
        map[s] = g; map[st] = t;
        foreach (var c in s.comps)
        {
            if (c is Transform || c.dead) continue;
            // MemberwiseClone carries over every field, private and non-serialized ones included,
            // and Remap then copies only one-dimensional arrays and List<T> fields, so any other
            // collection stays shared with the original; Unity's Instantiate copies only
            // serialized fields.
            var n = (Component)c.MemberwiseClone();
            n.Init(g); g.comps.Add(n); made.Add(n); map[c] = n;
        }
        foreach (var ch in st.kids) Copy(ch.gameObject, map, made).transform.Attach(t);
        return g;
    }

    internal static object RemapValue(object v, Dictionary<Object, Object> map)
    {
        switch (v)
        {
            case Object o: return map.TryGetValue(o, out var n) ? n : o;
            case Array a when a.Rank == 1:
                var na = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsPrimitive)
                    for (int i = 0; i < a.Length; i++) na.SetValue(RemapValue(a.GetValue(i), map), i);
                return na;
            case Array a: return a.Clone();
            case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(RemapValue(e, map));
                return nl;
        }
        return v;
    }
}

public sealed class GameObject : Object
{
    internal List<Component> comps = new();
    internal bool self = true;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform();
        transform.Init(this);
        comps.Add(transform);
        Engine.objects.Add(this);
    }

    public bool activeSelf => self;
    public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) { if (self == value) return; self = value; Engine.Refresh(this); }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform)) return transform;
        var c = (Component)Activator.CreateInstance(type, true);
        c.Init(this); comps.Add(c);
        (c as MonoBehaviour)?.Sync();
        return c;
    }
    public T GetComponent<T>() { foreach (var c in comps) if (!c.dead && c is T t) return t; return default; }
    public Component GetComponent(Type type) { foreach (var c in comps) if (!c.dead && type.IsInstanceOfType(c)) return c; return null; }
    public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (!c.dead && c is T t) l.Add(t); return l.ToArray(); }

    public static GameObject Find(string name)
    {
        // Only a whole name matches here, so a path such as "Parent/Child" finds nothing, whereas
        // Unity's GameObject.Find reads a "/" as a path through the hierarchy.
        foreach (var g in Engine.objects) if (!g.dead && g.name == name && g.activeInHierarchy) return g;
        return null;
    }
    public static GameObject FindWithTag(string tag)
    {
        // A tag that is not defined gives null in this stub, unlike Unity, which throws.
        foreach (var g in Engine.objects) if (!g.dead && g.tag == tag && g.activeInHierarchy) return g;
        return null;
    }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public override string name { get => go?.name; set { if (go != null) go.name = value; } }
    /// <summary>
    /// Any string is taken as a tag here; Unity throws when the tag is not defined in its tag list.
    /// </summary>
    public string tag { get => go?.tag; set => go.tag = value; }
    public T GetComponent<T>() => go == null ? default : go.GetComponent<T>();

    internal virtual void Init(GameObject g) { go = g; dead = false; }

    // Points fields of game scripts (own and inherited, private too) that refer into the cloned
    // hierarchy at the clone; arrays and lists are copied.
    internal virtual void Remap(Dictionary<Object, Object> map)
    {
        for (var t = GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object v = f.GetValue(this), n = v == null ? null : RemapValue(v, map);
                if (!ReferenceEquals(v, n)) f.SetValue(this, n);
            }
    }
}

public class Behaviour : Component
{
    bool _enabled = true;
    public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; (this as MonoBehaviour)?.Sync(); } }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, on, started;
    internal override void Init(GameObject g) { base.Init(g); awoken = on = started = false; }

    // Awake once when first active in hierarchy, then OnEnable/OnDisable as the state changes.
    internal void Sync()
    {
        if (dead || go == null) return;
        if (!awoken && go.activeInHierarchy) { awoken = true; Engine.Send(this, "Awake"); }
        bool want = !dead && enabled && go.activeInHierarchy;
        if (want && !on) { on = true; Engine.Send(this, "OnEnable"); }
        else if (!want && on) { on = false; Engine.Send(this, "OnDisable"); }
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (go == null || dead || !go.activeInHierarchy)
        {
            Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = this };
        c.stack.Push(routine);
        c.Step();
        if (!c.done) Engine.coroutines.Add(c);
        return c;
    }

    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        var m = Engine.Method(GetType(), methodName, null);
        if (m == null) { Debug.Log("Coroutine '" + methodName + "' couldn't be started!"); return null; }
        var ps = m.GetParameters();
        var args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++) args[i] = i == 0 && value != null ? value : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
        return StartCoroutine((IEnumerator)m.Invoke(this, args));
    }

    public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == this) c.done = true; }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal Stack<IEnumerator> stack = new();
    internal object wait;
    internal double until;
    internal int frame;
    internal bool done;

    internal bool Ready()
    {
        if (frame >= Time.frameCount) return false;
        if (wait is WaitForSeconds) return Engine.time >= until - 1e-6;
        return !(wait is Coroutine c) || c.done;
    }

    // Runs until the next yield; a yielded IEnumerator is run nested.
    internal void Step()
    {
        while (!done)
        {
            var top = stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); done = true; return; }
            if (!more) { stack.Pop(); done = stack.Count == 0; continue; }
            if (top.Current is IEnumerator ie) { stack.Push(ie); continue; }
            wait = top.Current;
            frame = Time.frameCount;
            if (wait is WaitForSeconds w) until = Engine.time + w.seconds;
            return;
        }
    }
}
