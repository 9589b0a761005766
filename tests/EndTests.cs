/*
 * Checks how a run ends: death at a wall with its revive choices, revives, the result screen and
 * its double pay, winning and the next level, and the ways back to the menu. Lv from PlayTests
 * starts level index lv with fixed rows, where Wall puts a wall in lane 0 and No leaves a row
 * empty. Z is the player's depth.
 */
using UnityEngine;
using Xunit;
using static GameControl.GameState;
using static PlayTests;

public class EndTests
{
    const string Wall = "2000.0", No = "0000.0";

    [Fact]
    public void HittingAWallShowsTheItemOrVideoRevive()
    {
        // With a wall in row 3, the player dies at z 2.42 within 30 waits, and a free revive is
        // offered with a 5 countdown.
        Lv(3, No, No, No, Wall);
        string s = Play.Run("GameControl OnBeginClick\nwait 30\nshow");
        Assert.Equal(_DyingPre, Play.Gc.state);
        Assert.Equal(2.42, Play.Player.diePosZ, 2);
        Assert.Contains("rejuBtnTxt: 免费复活", s);
        Assert.Contains("dieCountdown: 5", s);
        Assert.DoesNotContain("dieSkip", s);
        // After 300 waits the countdown is replaced by the skip button, and the camera has reached
        // cameraDiePos.
        s = Play.Run("wait 300\nshow");
        Assert.Contains("dieSkip", s);
        Assert.DoesNotContain("dieCountdown", s);
        Assert.Equal(Play.Gc.cameraDiePos, Camera.main.transform.position);
        // On a rerun with item 1 owned, the revive uses the item and the video choice is gone.
        Lv(3, No, No, No, Wall);
        Play.Gc.inventroy.AddItem(1);
        s = Play.Run("GameControl OnBeginClick\nwait 30\nshow");
        Assert.Contains("rejuBtnTxt: 道具复活", s);
        Assert.Contains("dieReju", s);
        Assert.DoesNotContain("dieWatch", s);
    }

    [Fact]
    public void RevivesRebuildTheSameTrackClearedNearTheDeathPoint()
    {
        // Walls stand in rows 3, 5 and 15.
        Lv(3, No, No, No, Wall, No, Wall, No, No, No, No, No, No, No, No, No, Wall);
        // The retry revives the player at z 2, and the run goes on.
        Play.Run("GameControl OnBeginClick\nwait 30\nGameControl OnRetryClick");
        Assert.Equal(_Playing, Play.Gc.state);
        Assert.Equal(2, Z);
        Play.Gc.inventroy.AddItem(1);
        // The next death comes at z 14.42 at the row-15 wall, so the row-5 wall ahead of the first
        // revive was cleared; the state is still dying after this retry click.
        Play.Run("wait 150\nGameControl OnRetryClick");
        Assert.Equal(14.42, Play.Player.diePosZ, 2);
        Assert.Equal(_DyingPre, Play.Gc.state);
        // The item revive resumes the run past z 18 within 60 waits and uses up item 1.
        Play.Run("GameControl OnItemRejuClick\nwait 60");
        Assert.Equal(_Playing, Play.Gc.state);
        Assert.True(Z > 18);
        Assert.Null(Play.Gc.inventroy.FindFirstItem(1));
    }

    [Fact]
    public void SkipShowsTheResultAndDoublePaysAgain()
    {
        // Row 12 is walled in all four lanes, and one tap makes one turn before the death.
        Lv(3, No, No, No, No, No, No, No, No, No, No, No, No, "2222.0");
        // The result shows distance 11, one turn and a score of 6, and the 6 coins are already
        // saved.
        string s = Play.Run("GameControl OnBeginClick\nGameControl OnGamingTouch\nwait 150\nGameControl OnDieSkipClick\nshow");
        Assert.Contains("dieLost", s);
        Assert.Contains("distTxt: 11", s);
        Assert.Contains("rotatTxt: 1", s);
        Assert.Contains("score_new: 6", s);
        Assert.Equal(6, PlayerPrefs.GetInt("coin"));
        // Double pays the 6 again for 12 and switches itself off.
        s = Play.Run("GameControl OnDoubleClick\nshow");
        Assert.Contains("coinTxt: 12", s);
        Assert.Contains("sumDouble (off)", s);
        Assert.Equal(12, PlayerPrefs.GetInt("coin"));
        // The double button is back on the next run's result.
        s = Play.Run("GameControl OnBackClick\nGameControl OnBeginClick\nGameControl OnGamingTouch\nwait 150\nGameControl OnDieSkipClick\nshow");
        Assert.Contains("sumDouble\n", s);
    }

    [Fact]
    public void WinSavesAndPlaysTheNextLevelThenLeadsThroughTheMenuSteps()
    {
        // With no rows every track is empty, so the run reaches the win within 460 waits.
        Lv(0);
        string s = Play.Run("GameControl OnBeginClick\nGameControl OnGamingTouch\nwait 460\nshow");
        Assert.Equal(_Wining, Play.Gc.state);
        Assert.Contains("winNext", s);
        Assert.Contains("coinTxt: 21", s);
        Assert.True(Play.Gc.ps_fireworks.gameObject.activeSelf);
        // The level pref holds index 1, which the next screen prints as Level 2.
        Assert.Equal(1, PlayerPrefs.GetInt("level"));
        Assert.Contains("levelTxt: Level 2", Play.Run("GameControl OnNextLevelClick\nshow"));
        // intro 2 makes the next run stop on tutorial page 2; taps 1 to 5 show pages 3 to 7, and
        // tap 6 leads to Level 3 and saves intro 8.
        PlayerPrefs.SetInt("intro", 2);
        Assert.Contains("  page2", Play.Run("wait 460\nshow"));
        for (int i = 1; i < 6; i++)
        {
            Assert.Contains("  page" + (i + 2), Play.Run($"uiIntro OnClickChange{i}\nshow"));
        }
        Assert.Contains("levelTxt: Level 3", Play.Run("uiIntro OnClickChange6\nshow"));
        Assert.Equal(8, PlayerPrefs.GetInt("intro"));
    }

    [Fact]
    public void WinningTheLastLevelPlaysItAgain()
    {
        Lv(1);
        // With only two levels left, index 1 is the last one; winning it and pressing next keeps
        // level 1 and plays again.
        JsonWorker.levels.RemoveRange(2, JsonWorker.levels.Count - 2);
        Play.Run("GameControl OnBeginClick\nwait 460\nGameControl OnNextLevelClick");
        Assert.Equal(1, PlayerPrefs.GetInt("level"));
        Assert.Equal(_Playing, Play.Gc.state);
    }

    [Fact]
    public void BackToTheMenuFromTheResultAndThePauseMenu()
    {
        Lv(3, No, No, No, Wall);
        // Two deaths, each followed by a return to the menu: OnIaDismiss is set only after the
        // second.
        for (int i = 0; i < 2; i++)
        {
            Assert.Contains("uiTitle", Play.Run("GameControl OnBeginClick\nwait 30\nGameControl OnDieSkipClick\nGameControl OnBackClick\nshow"));
            Assert.Equal(i == 1, Play.Gc.OnIaDismiss != null);
        }
        Lv(0);
        // A win followed by back also sets it, and the game waits in _Preparing.
        Play.Run("GameControl OnBeginClick\nwait 460\nGameControl OnBackClick");
        Assert.Equal(_Preparing, Play.Gc.state);
        Assert.NotNull(Play.Gc.OnIaDismiss);
        Play.Gc.inventroy.AddItem(5);
        PlayerPrefs.SetInt("eqpitem", 5);
        // Item 5 is used and the game paused; 30 waits leave the player at z 0.08.
        string s = Play.Run("GameControl OnBeginClick\nplayer OnItemClick\nGameControl OnPauseClick pauseimg\nwait 30\nshow");
        Assert.Contains("uiSettingNew", s);
        Assert.Equal(0.08, Z, 2);
        // After continue, 12 waits move the player to z 1.17.
        Play.Run("GameControl OnContinueClick\nwait 12");
        Assert.Equal(1.17, Z, 2);
        // Going back from the pause menu ends the buff and restores time scale 1.
        s = Play.Run("GameControl OnPauseClick pauseimg\nGameControl OnBackClickSimple\nshow");
        Assert.Contains("uiTitle", s);
        Assert.Equal(PlayerScript.PlayerBuffState._None, Play.Player.buffState);
        Assert.Equal(1, Time.timeScale);
    }
}
