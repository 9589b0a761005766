using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Model carousel of the skin screen. modNum holds the model IDs on choosingBar's five places,
/// index 2 in the centre; the set is BannerScript's centre.
/// </summary>
public class ChooseScript : MonoBehaviour
{
    public int mdUsing_id;
    public int mdUsing_set;
    public int deltaIndex;
    public int[] modNum = { 4, 5, 0, 1, 2 };
    public GameObject[] playerModels = new GameObject[6];
    public Text mdName;
    public GameObject lockImg;
    public GameObject usingImg;
    public GameObject infoPanel;
    public Text infoTxt;

    void OnEnable()
    {
        AddMdByNum();
    }

    /// <summary>
    /// Moves the carousel by deltaIndex, wrapping over the six models of a set.
    /// </summary>
    public void SetSlotsByDeltaIndex()
    {
        for (int i = 0; i < modNum.Length; i++)
        {
            modNum[i] = (modNum[i] + deltaIndex % 6 + 6) % 6;
        }
        deltaIndex = 0;
    }

    /// <summary>
    /// Loads the centre set's models, puts them on the five places and shows the centre model.
    /// </summary>
    public void AddMdByNum()
    {
        int set = GameControl.instance.bs.bannerNum[2];
        for (int i = 0; i < playerModels.Length; i++)
        {
            playerModels[i] = Resources.Load<GameObject>("md" + set + i);
        }
        Transform bar = GameControl.instance.choosingBar;
        for (int i = 0; i < modNum.Length; i++)
        {
            if (bar.GetChild(i).childCount > 0)
                DestroyImmediate(bar.GetChild(i).GetChild(0).gameObject);
            Instantiate(playerModels[modNum[i]], bar.GetChild(i));
        }
        JsonWorker.ModelData md = JsonWorker.GetModelBySetId(set, modNum[2]);
        mdName.text = md.Name;
        infoTxt.text = md.Description;
        lockImg.SetActive(md.State != JsonWorker.ModState._Unlocked);
        usingImg.SetActive(set == mdUsing_set && modNum[2] == mdUsing_id);
    }

    public void OnScroll(int delta)
    {
        deltaIndex = delta;
        SetSlotsByDeltaIndex();
        AddMdByNum();
    }

    public void UnlockModelSimple(JsonWorker.ModelData md)
    {
        md.State = JsonWorker.ModState._Unlocked;
        JsonWorker.SaveModels();
    }

    /// <summary>
    /// Unlocks the centre model when its condition holds; a coin condition spends the coins.
    /// </summary>
    public void OnUnlockClick()
    {
        GameControl gc = GameControl.instance;
        JsonWorker.ModelData md = JsonWorker.GetModelBySetId(gc.bs.bannerNum[2], modNum[2]);
        if (md.State == JsonWorker.ModState._Unlocked)
            return;
        bool ok = false;
        switch (md.Condition)
        {
            case JsonWorker.UlCondition._Coin:
                ok = gc.coinNum >= md.ConCtrl;
                if (ok)
                    gc.GetCoins(-md.ConCtrl);
                break;
            case JsonWorker.UlCondition._Level:
                ok = gc.curLv >= md.ConCtrl;
                break;
            case JsonWorker.UlCondition._Video:
                ok = gc.watchCountTotal >= md.ConCtrl;
                break;
            case JsonWorker.UlCondition._Sign:
                ok = gc.signNum >= md.ConCtrl;
                break;
        }
        if (ok)
            UnlockModelSimple(md);
        AddMdByNum();
    }

    /// <summary>
    /// Puts the unlocked centre model on the player and applies its set; both are saved.
    /// </summary>
    public void OnUseClick()
    {
        GameControl gc = GameControl.instance;
        int set = gc.bs.bannerNum[2];
        if (JsonWorker.GetModelBySetId(set, modNum[2]).State != JsonWorker.ModState._Unlocked)
            return;
        mdUsing_set = set;
        mdUsing_id = modNum[2];
        PlayerPrefs.SetInt("mdset", mdUsing_set);
        PlayerPrefs.SetInt("mdid", mdUsing_id);
        DestroyImmediate(gc.player.GetChild(0).GetChild(0).gameObject);
        Instantiate(playerModels[mdUsing_id], gc.player.GetChild(0));
        gc.bs.SetCustoms(set);
        AddMdByNum();
    }

    /// <summary>
    /// Shows or hides the centre model's unlock condition.
    /// </summary>
    public void OnInfoClick(Transform btn)
    {
        GameControl.instance.StartCoroutine(GameControl.instance.ButtonEffect(btn));
        infoPanel.SetActive(!infoPanel.activeSelf);
    }
}
