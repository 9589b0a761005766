// Stand-in for the Unity engine (UnityEngine): camera projection, lights, audio, renderers and assets (state only).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Camera : Behaviour
{
    public int cullingMask = -1;
    public float fieldOfView = 60;

    /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
    public static Camera main
    {
        get
        {
            foreach (var c in Engine.All<Camera>())
                if (c.enabled && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    float Focal => Screen.height / 2f / MathF.Tan(fieldOfView * MathF.PI / 360);

    // Perspective: x right, y up, origin bottom-left, z = depth along the camera's forward.
    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        float d = MathF.Abs(p.z) < 1e-6f ? 1e-6f : p.z, f = Focal;
        return new(Screen.width / 2f + p.x * f / d, Screen.height / 2f + p.y * f / d, p.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        float f = Focal;
        var p = new Vector3((position.x - Screen.width / 2f) * position.z / f, (position.y - Screen.height / 2f) * position.z / f, position.z);
        return transform.position + transform.rotation * p;
    }
}

public class Light : Behaviour
{
    public Color color = Color.white;
    public float intensity = 1;
}

public static class RenderSettings
{
    public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1;
    bool paused;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// Play marks the source as playing even with no clip, and it stays so until Pause or Stop; in
    /// Unity, isPlaying stays false without a clip and turns false by itself when a non-looping
    /// clip ends.
    /// </summary>
    public void Play() { isPlaying = true; paused = false; }
    public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
    public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
    public void Stop() { isPlaying = false; paused = false; }
}

public class Material : Object
{
    Dictionary<string, int> ints = new();
    public Material() { }
    public Material(Material source)
    {
        if (source == null) return;
        name = source.name;
        ints = new Dictionary<string, int>(source.ints);
    }
    public void SetInt(string name, int value) => ints[name] = value;
    public int GetInt(string name) => ints.TryGetValue(name, out var v) ? v : 0;
}

public class Sprite : Object { }

public class Font : Object
{
    public Font() { }
    public Font(string name) { this.name = name; }
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material material;
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
}

public class TrailRenderer : Renderer { }

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}
