using System.Collections;
using UnityEngine;

/// <summary>
/// A wall in one lane. A trick wall stops the player and shows trickNum; at zero it shrinks away.
/// </summary>
public class WallScript : MonoBehaviour
{
    public enum WallType
    {
        _Normal,
        _Trick,
    }

    public WallType type;
    public int trickNum;
    public GameObject showTrickNum;

    public void PlayShrink()
    {
        GetComponent<Collider>().enabled = false;
        StartCoroutine(Shrink());
    }

    IEnumerator Shrink()
    {
        for (int i = 0; i < 10; i++)
        {
            transform.localScale *= 0.7f;
            yield return null;
        }
        Destroy(gameObject);
    }
}
