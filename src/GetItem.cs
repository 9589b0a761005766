/*
 * Plays a pickup effect. Once the object is enabled, it waits `wait` seconds, then eases toward
 * `dest` while shrinking, runs the stored callback, and deactivates itself. Init has to set the
 * sprite, target and callback before that delay ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetItem : MonoBehaviour
{
    public float wait;
    public Image img;
    public Vector3 dest;

    public delegate void OnEffectCallback();

    OnEffectCallback effcb;

    private void OnEnable()
    {
        StartCoroutine(StartEffect());
    }

    public void Init(Sprite sp, Transform tr, OnEffectCallback callback) 
    {
        img.sprite = sp;
        dest = tr.position;
        effcb = callback;

        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }


    IEnumerator StartEffect()
    {
        yield return new WaitForSeconds(wait);
        while ((transform.position - dest).magnitude > 1)
        {
            // Lerping by deltaTime*5 covers a share of the remaining gap each frame, so the motion
            // slows near the target; the loop ends once it is within one unit.
            transform.position = Vector3.Lerp(transform.position, dest, Time.deltaTime * 5);
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(0.2f, 0.2f, 0.2f), Time.deltaTime * 5);
            yield return null;
        }
        effcb();
        gameObject.SetActive(false);
    }
}
