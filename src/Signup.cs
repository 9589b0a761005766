using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Seven-day sign-in. Day n's toggle is on once it is claimed; rewardId 0 means coins.
/// </summary>
public class Signup : MonoBehaviour
{
    public Toggle[] toggles;
    public Button getBtn;
    int[] rewardId = { 0, 2, 0, 3, 0, 4, 1 };
    int[] rewardNum = { 100, 3, 200, 1, 300, 1, 1 };

    public void InitToggles(int num)
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].isOn = i < num;
        }
    }

    /// <summary>
    /// Offers the next day's reward.
    /// </summary>
    public void SignNew()
    {
        getBtn.interactable = true;
    }

    public void OnGetClick()
    {
        GameControl gc = GameControl.instance;
        int day = gc.signNum;
        if (rewardId[day] == 0)
            gc.GetCoins(rewardNum[day]);
        else
            gc.inventroy.AddItem(rewardId[day], rewardNum[day]);
        gc.signNum++;
        PlayerPrefs.SetInt("signNum", gc.signNum);
        InitToggles(gc.signNum);
        getBtn.interactable = false;
    }

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
