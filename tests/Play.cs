using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host as a new process would, and plays commands on it.
/// </summary>
public static unsafe class Play
{
    /// <summary>
    /// A fresh start: the save folder (a new one unless given), the game's statics back to their
    /// first values and the host's scene built and started.
    /// </summary>
    public static string Start(string dir = null, int seed = 1)
    {
        Application.persistentDataPath = dir ?? Directory.CreateTempSubdirectory().FullName;
        foreach (Type t in typeof(GameControl).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                f.SetValue(null, null);
            // Reflection runs a type initializer only once, so it is called through its pointer.
            if (t.TypeInitializer != null)
                ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }
        UnityEngine.Random.InitState(seed);
        Scene.Build();
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Runs the host's commands, one a line, and returns what they printed.
    /// </summary>
    public static string Run(string lines)
    {
        return string.Concat(lines.Split('\n').Select(Scene.Run));
    }

    /// <summary>
    /// Makes every track of every difficulty the given one: rows of four lane codes and a trick
    /// count, "2000.0" for a wall in lane 0; missing rows are empty.
    /// </summary>
    public static void Track(params string[] rows)
    {
        int[] t = new int[100];
        for (int i = 0; i < rows.Length; i++)
            for (int j = 0; j < 5; j++)
                t[i * 5 + j] = rows[i][j < 4 ? j : 5] - '0';
        JsonWorker.tracks = Enumerable.Range(1, 5).Select(d => new JsonWorker.TrackData { Difficulty = d, Tracks = t }).ToList();
    }

    public static GameControl Gc => GameControl.instance;
    public static PlayerScript Player => GameControl.instance.player.GetComponent<PlayerScript>();
}
