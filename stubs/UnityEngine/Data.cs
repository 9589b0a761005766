// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Resources, TextAsset, JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine;

/// <summary>
/// Stores PlayerPrefs as a JSON file under a PersistentData folder, rewriting it on every set or
/// delete, and loads Resources from host-supplied objects or from text files in a Resources folder
/// beside the program. Unity instead keeps preferences in a platform store and loads resources from
/// built assets.
/// </summary>
public static class Application
{
    /// <summary>
    /// This is a folder under the working directory, not Unity's per-platform user data path.
    /// </summary>
    public static string persistentDataPath = Path.GetFullPath("PersistentData");
}

/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
/// Each value is stored as text behind a type letter (i, f, s).</summary>
public static class PlayerPrefs
{
    static Dictionary<string, string> d;
    static string from;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    static CultureInfo Inv => CultureInfo.InvariantCulture;

    static Dictionary<string, string> D
    {
        get
        {
            if (d != null && from == FilePath) return d;
            from = FilePath;
            try { d = File.Exists(from) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(from)) : null; }
            catch (Exception e) { Debug.Log("PlayerPrefs: unreadable file, starting empty: " + e.Message); d = null; }
            return d ??= new();
        }
    }

    internal static void Reload() => d = null;
    static void Set(string key, char type, string value) { D[key] = type + value; Save(); }
    static string Get(string key, char type) => D.TryGetValue(key, out var v) && v[0] == type ? v.Substring(1) : null;

    public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(Inv));
    public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", Inv));
    public static void SetString(string key, string value) => Set(key, 's', value);
    public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, Inv) : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string v ? float.Parse(v, Inv) : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
    public static bool HasKey(string key) => D.ContainsKey(key);
    public static void DeleteKey(string key) { D.Remove(key); Save(); }
    public static void DeleteAll() { D.Clear(); Save(); }

    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath + ".tmp", JsonSerializer.Serialize(D));
        File.Move(FilePath + ".tmp", FilePath, true);
    }
}

public class TextAsset : Object
{
    public string text { get; }
    public TextAsset(string text) { this.text = text; }
}

public static class Resources
{
    /// <summary>Objects the host hands in, by resource path.</summary>
    public static Dictionary<string, Object> prefabs = new();

    public static T Load<T>(string path) where T : Object
    {
        if (prefabs.TryGetValue(path, out var o) && o)
        {
            if (o is T t) return t;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent(typeof(T)) as T;
        }
        if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
        foreach (var ext in new[] { ".txt", ".json", ".bytes" })
        {
            string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) } as T;
        }
        return null;
    }
}

/// <summary>JSON of public fields; enums as numbers.</summary>
public static class JsonUtility
{
    static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions
    { IncludeFields = true, WriteIndented = pretty, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
    static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

    /// <summary>
    /// Public properties are written as well as fields, because System.Text.Json is used, whereas
    /// Unity's JsonUtility ignores properties.
    /// </summary>
    public static string ToJson(object obj, bool prettyPrint = false) =>
        obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, compact);
}
