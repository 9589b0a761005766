/*
 * Drives the skin screen through Play, which starts the game on a save directory and runs scripted
 * lines of handler calls; each "show" line adds the screen text that the tests search. Every test
 * calls Play.Start first. Passing the returned directory back to Play.Start reloads the same save,
 * which is how the tests check that unlocks and skin choices persist. Carousel positions are
 * checked through the bannerNum and modNum index arrays and the names of the clones placed in each
 * bar.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkinTests
{
    static ChooseScript Cs => Play.Gc.cs;
    /// <summary>
    /// Joins each model's State as an integer digit in list order, so five models in state 2
    /// followed by one in state 1 read "222221".
    /// </summary>
    static string States() => string.Concat(JsonWorker.models.Select(m => (int)m.State));

    [Fact]
    public void ChooseScreenScrollsToANewSkinAndBothCarouselsWrap()
    {
        Play.Start();
        // Unlocks every set-0 model before the screen opens; with curLv at 5, the screen then
        // opens on a skin that still shows lockImg.
        JsonWorker.models.FindAll(m => m.Sets == 0).ForEach(m => m.State = JsonWorker.ModState._Unlocked);
        Play.Gc.curLv = 5;
        string s = Play.Run("GameControl OnBackClickSimple\nGameControl OnChooseClick cho\nshow");
        Assert.Contains("mdName: 小狗\n    lockImg\n", s);
        // Both rings wrap: the banner ring starts at 4 and the model ring at 5, then each counts
        // up from 0.
        Assert.Equal(new[] { 4, 0, 1, 2, 3 }, Play.Gc.bs.bannerNum);
        Assert.Equal(new[] { 5, 0, 1, 2, 3 }, Cs.modNum);
        Assert.Equal("md11(Clone)", Play.Gc.choosingBar.GetChild(2).GetChild(0).name);
        Assert.Equal("theme1sp0", Play.Gc.choosingBan.GetChild(2).GetComponent<SpriteRenderer>().sprite.name);
        // Each scroll shifts its ring one step: banner +1 turns 4,0,1,2,3 into 0,1,2,3,4, and
        // models -1 turn 5,0,1,2,3 into 4,5,0,1,2.
        s = Play.Run("uiChoosing OnScroll -1\nchoosingBan OnScroll 1\nshow");
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Play.Gc.bs.bannerNum);
        Assert.Equal(new[] { 4, 5, 0, 1, 2 }, Cs.modNum);
        Assert.Contains("mdName: 寿司", s);
        Assert.Equal("md25(Clone)", Play.Gc.choosingBar.GetChild(1).GetChild(0).name);
    }

    [Fact]
    public void InfoShowsAndHidesTheUnlockCondition()
    {
        Play.Start();
        Assert.Contains("infoPanel\n      infoTxt: 200 金币解锁", Play.Run("GameControl OnChooseClick cho\nuiChoosing OnScroll 1\nuiChoosing OnInfoClick ulc\nshow"));
        // A second info click toggles the panel away.
        Assert.DoesNotContain("infoPanel", Play.Run("uiChoosing OnInfoClick ulc\nshow"));
    }

    [Fact]
    public void UnlockNeedsItsConditionAndIsSaved()
    {
        string dir = Play.Start();
        // Sets coins, level, total watches and sign count so the five unlock attempts below can
        // succeed; the 200 coins end up fully spent.
        Play.Gc.GetCoins(200);
        Play.Gc.curLv = 3;
        Play.Gc.watchCountTotal = 1;
        Play.Gc.signNum = 1;
        string s = Play.Run("GameControl OnChooseClick cho\n" + string.Concat(Enumerable.Repeat("uiChoosing OnScroll 1\nuiChoosing OnUnlockClick\n", 5)) + "show");
        Assert.Contains("mdName: 小黑\n    lockImg\n", s);
        Assert.Equal(0, Play.Gc.coinNum);
        // Reloading from the same directory shows the unlocks were saved.
        Play.Start(dir);
        Assert.StartsWith("222221", States());
    }

    [Fact]
    public void UsedSkinGoesOnThePlayerSetsTheThemeAndSurvivesARestart()
    {
        string dir = Play.Start();
        // Unlocks set 3, id 2 directly, so it can be used without meeting its condition.
        Cs.UnlockModelSimple(JsonWorker.GetModelBySetId(3, 2));
        string s = Play.Run("GameControl OnChooseClick cho\nchoosingBan OnScroll 3\nuiChoosing OnScroll 2\nuiChoosing OnUseClick\nshow\nuiChoosing OnScroll 1\nuiChoosing OnUseClick");
        Assert.Contains("mdName: 外星人\n    usingImg\n", s);
        Assert.Equal(3, Play.Gc.curTheme);
        Play.Start(dir);
        Play.Run("GameControl OnBeginClick");
        Assert.Equal("md32(Clone)", Play.Gc.player.GetChild(0).GetChild(0).name);
        Assert.Equal("themeBgms3", Play.Gc.bgmSource.clip.name);
    }

    [Fact]
    public void CheatGivesItemsLevel50AndEverySkin()
    {
        string dir = Play.Start();
        string s = Play.Run("GameControl OnCheatClick\nGameControl OnMenuInventroyClick invimg\nshow\ninventroy OnBackClick\nGameControl OnBeginClick\nshow");
        for (int i = 0; i < 6; i++)
            Assert.Contains($"slot{i}img [itemimgs{i + 1}]\n          slot{i}num: 50\n", s);
        Assert.Contains("levelTxt: Level 50", s);
        Play.Start(dir);
        // After the cheat, all 30 models are saved in state 2.
        Assert.Equal(new string('2', 30), States());
    }
}
