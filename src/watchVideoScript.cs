using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The revive button: runs the revive GameControl hands it. While shown it counts down five
/// seconds, then offers the skip button.
/// </summary>
public class watchVideoScript : MonoBehaviour
{
    public GameControl.AdCallBack OnClickReju;

    void OnEnable()
    {
        StartCoroutine(Countdown());
    }

    public void OnClick()
    {
        OnClickReju();
    }

    IEnumerator Countdown()
    {
        for (int i = 5; i > 0; i--)
        {
            GameControl.instance.dieCountdown.GetComponent<Text>().text = i.ToString();
            yield return new WaitForSeconds(1);
        }
        GameControl.instance.dieCountdown.SetActive(false);
        GameControl.instance.dieSkip.SetActive(true);
    }
}
