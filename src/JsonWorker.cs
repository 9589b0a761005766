using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Game data as JSON: levels, tracks and default models come from Resources; models and the
/// inventory are saved under Application.persistentDataPath and read back from there.
/// </summary>
public static class JsonWorker
{
    /// <summary>
    /// Serializable level record: LvData holds the level's cell values, the difficulty of each
    /// 20-row segment; Lenth is their count.
    /// </summary>
    [Serializable]
    public class LevelData
    {
        public int ID;
        public int Lenth;
        public int[] LvData;
    }

    /// <summary>
    /// One 20-row segment: per row four lane codes, then a trick count.
    /// </summary>
    [Serializable]
    public class TrackData
    {
        public int Difficulty;
        public int[] Tracks;
    }

    /// <summary>
    /// _ToUnlock waits for its unlock condition.
    /// </summary>
    public enum ModState
    {
        _Locked,
        _ToUnlock,
        _Unlocked
    }
    public enum UlCondition
    {
        _Coin,
        _Level,
        _Video,
        _Sign
    }

    /// <summary>
    /// Serializable record for an unlockable model; ConCtrl is the amount tested by its unlock
    /// condition.
    /// </summary>
    [Serializable]
    public class ModelData
    {
        public int Sets;
        public int Id;
        public string Name;
        public string Description;
        public ModState State;
        public UlCondition Condition;
        public int ConCtrl;
    }

    /// <summary>
    /// One inventory slot; itemID 0 is empty.
    /// </summary>
    [Serializable]
    public class InvData
    {
        public int itemID;
        public int num;
    }

    /// <summary>
    /// JsonUtility cannot read a top-level array, so each file holds {"Items":[...]}.
    /// </summary>
    [Serializable]
    public class Wrapper<T>
    {
        public List<T> Items;
    }

    public static List<LevelData> levels;
    public static List<TrackData> tracks;
    public static List<ModelData> models;
    public static List<InvData> invData;

    static JsonWorker()
    {
        levels = LoadResource<LevelData>("Levels");
        tracks = LoadResource<TrackData>("Tracks");
        models = File.Exists(SavePath("Models")) ? Read<ModelData>(File.ReadAllText(SavePath("Models"))) : LoadResource<ModelData>("Models");
        if (File.Exists(SavePath("Inventroy")))
        {
            invData = Read<InvData>(File.ReadAllText(SavePath("Inventroy")));
        }
        else
        {
            invData = new List<InvData>();
            for (int i = 0; i < 6; i++)
            {
                invData.Add(new InvData());
            }
        }
    }

    private static string SavePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".json");
    }

    private static List<T> Read<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>(json).Items;
    }

    private static List<T> LoadResource<T>(string path)
    {
        return Read<T>(Resources.Load<TextAsset>(path).text);
    }

    private static void Save<T>(string name, List<T> list)
    {
        File.WriteAllText(SavePath(name), JsonUtility.ToJson(new Wrapper<T> { Items = list }, true));
    }

    /// <summary>
    /// IDs are 1-based; null when absent.
    /// </summary>
    public static LevelData GetLevelByID(int id)
    {
        return levels.Find(l => l.ID == id);
    }

    public static List<TrackData> GetTracks(int difficulty)
    {
        return tracks.FindAll(t => t.Difficulty == difficulty);
    }

    public static List<ModelData> GetModelsUnlocked()
    {
        return models.FindAll(m => m.State == ModState._Unlocked);
    }

    public static ModelData GetModelBySetId(int sets, int id)
    {
        return models.Find(m => m.Sets == sets && m.Id == id);
    }

    public static void SaveInventroy()
    {
        Save("Inventroy", invData);
    }

    /// <summary>
    /// Saves the models with their states; run after an unlock.
    /// </summary>
    public static void SaveModels()
    {
        Save("Models", models);
    }
}
