using System;
using UnityEngine;

/// <summary>
/// Serializable record for an unlockable model; conCtrl is the amount tested by its unlock
/// condition.
/// </summary>
[Serializable]
public class ModelData
{
    public enum ModState
    {
        _Locked,
        _Unlocked
    }
    public enum UlCondition
    {
        _Coin,
        _Level,
        _Video,
        _Sign
    }

    public int sets;
    public int id;
    public string name;
    public ModState state;
    public UlCondition condition;
    public int conCtrl;
}
