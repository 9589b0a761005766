/*
 * Hides its object one second after each activation, restarting the timer whenever it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FingerScr : MonoBehaviour
{

    private void OnEnable()
    {
        StartCoroutine(Disappear());
    }

    IEnumerator Disappear()
    {
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }
}
