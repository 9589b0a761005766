// Stand-in for the ad SDK's script Example: no ads are shown. A load succeeds at once, and a shown
// ad closes on the next frame and runs GameControl's close callback. Compiled with the game.
using System.Collections;
using UnityEngine;

public class Example : MonoBehaviour
{
    public void LoadRewardAd_coin()
    {
        GameControl.instance.vaCached = true;
    }

    public void ShowRewardAd_coin()
    {
        StartCoroutine(Close(true));
    }

    public void LoadInterAd()
    {
        GameControl.instance.iaLoaded = true;
    }

    public void ShowInterAd()
    {
        StartCoroutine(Close(false));
    }

    public void DisposeReward()
    {
    }

    public void DisposeInter()
    {
    }

    IEnumerator Close(bool reward)
    {
        yield return null;
        GameControl.AdCallBack cb = reward ? GameControl.instance.OnVaClose : GameControl.instance.OnIaDismiss;
        if (cb != null)
            cb();
    }
}
