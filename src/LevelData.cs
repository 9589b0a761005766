using System;
using UnityEngine;

/// <summary>
/// Serializable level record: lvData holds the level's cell values.
/// </summary>
[Serializable]
public class LevelData {
    public int ID;
    public int lenth;
    public int[] lvData;
}
