using UnityEngine;

/// <summary>
/// Set carousel of the skin screen: bannerNum holds the set shown on choosingBan's five places,
/// index 2 in the centre.
/// </summary>
public class BannerScript : MonoBehaviour
{
    public int[] bannerNum = { 3, 4, 0, 1, 2 };
    public Sprite[] bannerTexes = new Sprite[5];
    public int deltaIndex;

    public void SetSlotsByDeltaIndex()
    {
        for (int i = 0; i < bannerNum.Length; i++)
        {
            bannerNum[i] = (bannerNum[i] + deltaIndex % 5 + 5) % 5;
        }
        deltaIndex = 0;
        SetSlotsLocalizing();
    }

    /// <summary>
    /// Shows each place's set picture in the current language.
    /// </summary>
    public void SetSlotsLocalizing()
    {
        for (int i = 0; i < bannerNum.Length; i++)
        {
            GameControl.instance.choosingBan.GetChild(i).GetComponent<SpriteRenderer>().sprite = bannerTexes[bannerNum[i]];
        }
    }

    public void OnScroll(int delta)
    {
        deltaIndex = delta;
        SetSlotsByDeltaIndex();
        GameControl.instance.cs.AddMdByNum();
    }

    /// <summary>
    /// The set in use picks the theme, and with it the music of a run.
    /// </summary>
    public void SetCustoms(int set)
    {
        GameControl.instance.curTheme = set;
    }
}
