/*
 * Checks that loaded and saved data reach the scene: a level's built rows against JsonWorker's
 * tracks, the inventory slots across a restart, and the language switch for texts, pictures and
 * item and model names. Code turns one lane of a built row back into the track format's number.
 * Slots reduces a show printout to the slot lines that carry a picture or a count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Gives 0 for an empty lane, 2 when the lane's first child is a wall, and 1 for anything else.
    /// </summary>
    static int Code(Transform lane) => lane.childCount == 0 ? 0 : lane.GetChild(0).GetComponent<WallScript>() != null ? 2 : 1;

    /// <summary>
    /// Trims lines before matching, so indentation does not matter; the matches are joined with
    /// spaces in printed order.
    /// </summary>
    static string Slots(string s) => string.Join(" ", s.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("slot") && (l.Contains("img [") || l.Contains("num:"))));

    [Fact]
    public void LevelOneIsBuiltFromTheTracksOfItsDifficulties()
    {
        Play.Start();
        Play.Run("GameControl OnBeginClick");
        Transform bases = Play.Gc.raceTrack.GetChild(0);
        int[] lv = JsonWorker.GetLevelByID(1).LvData;
        // Level one's first two segments give 20 rows each.
        Assert.Equal(40, bases.childCount);
        // Each segment must equal some track of its difficulty: cell k is row k/4 and lane k%4,
        // and track index k/4*5 + k%4 skips each row's fifth number, so k = 6 is row 1, lane 2,
        // index 7.
        for (int s = 0; s < 2; s++)
            Assert.Contains(JsonWorker.GetTracks(lv[s]), t => Enumerable.Range(0, 80).All(k => Code(bases.GetChild(s * 20 + k / 4).GetChild(k % 4)) == t.Tracks[k / 4 * 5 + k % 4]));
    }

    [Fact]
    public void InventorySurvivesARestart()
    {
        string dir = Play.Start();
        string open = "GameControl OnMenuInventroyClick invimg\n";
        // The cheat fills six slots with 50 each; dropping slot 0 onto slot 3 swaps their items,
        // and closing the inventory saves it.
        string s = Slots(Play.Run("GameControl OnCheatClick\n" + open + "slot0 OnPick\nslot3 OnDrop\nshow\ninventroy OnBackClick"));
        Assert.Equal("slot0img [itemimgs4] slot0num: 50 slot1img [itemimgs2] slot1num: 50 slot2img [itemimgs3] slot2num: 50 slot3img [itemimgs1] slot3num: 50 slot4img [itemimgs5] slot4num: 50 slot5img [itemimgs6] slot5num: 50", s);
        Play.Start(dir);
        // A restart on that folder must print the same slots.
        Assert.Equal(s, Slots(Play.Run(open + "show")));
    }

    [Fact]
    public void LanguageButtonsSwitchTextsAndPictures()
    {
        Play.Start();
        // After switching to English, a trip to the choose screen and back reprints the title in
        // English.
        string s = Play.Run("GameControl OnMenuSettingClick settimg\nGameControl OnSettLanClick settlan\nGameControl OnSettLanEnglishClick\nshow\nGameControl OnTouchBlank\nGameControl OnChooseClick cho\nGameControl OnBackClickSimple\nshow");
        Assert.Contains("settlan: English", s);
        Assert.Contains("titleimg [titlesp1]\n    beginBtn: Start", s);
        Assert.Equal("Grenade", ItemFactory.GetItem(2).name);
        Assert.Equal(new[] { "Cubey Default skin", "Red 200 coins to unlock", "Blue Reach level 3", "Green Watch 1 videos to unlock", "Goldie Sign in 1 days to unlock" },
            Enumerable.Range(0, 5).Select(i => JsonWorker.GetModelBySetId(0, i)).Select(m => m.Name + " " + m.Description));
        // Switching back to Chinese restores the first title picture and the Chinese names.
        s = Play.Run("GameControl OnMenuSettingClick settimg\nGameControl OnSettLanChineseClick\nshow");
        Assert.Contains("settlan: 中文", s);
        Assert.Contains("titleimg [titlesp0]", s);
        Assert.Equal("手雷", ItemFactory.GetItem(2).name);
        Assert.Equal("小红 200 金币解锁", JsonWorker.GetModelBySetId(0, 1).Name + " " + JsonWorker.GetModelBySetId(0, 1).Description);
    }
}
