using UnityEngine;

/// <summary>
/// A trap in one lane; PlayerScript acts on its type. Each type has its own material.
/// </summary>
public class TrapScript : MonoBehaviour
{
    public enum TrapType
    {
        _Forward,
        _Backward,
        _Dead,
        _Freeze,
        _Mist,
        _Speed,
    }

    public TrapType type;
    public Material[] mats;

    public void SetMatByType()
    {
        GetComponent<Renderer>().material = mats[(int)type];
    }
}
