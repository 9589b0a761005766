/*
 * Checks the running game frame by frame: forward motion with rows built and dropped, tunnel
 * turns, coins, trick walls, doors, traps, treasure, equipped items and tutorial pauses. Lv starts
 * a fresh game with random seed 2 and intro 9, which is past the tutorial pages these tests show,
 * with the given level and rows in every difficulty; EndTests reuses it and Z. Each test drives
 * GameControl with text commands and waits, then checks positions, states and printed texts.
 */
using UnityEngine;
using Xunit;
using static PlayerScript.PlayerState;

public class PlayTests
{
    /// <summary>
    /// Start takes a new save folder, so the intro pref set here is the only one the run sees.
    /// </summary>
    internal static void Lv(int lv, params string[] rows) { Play.Start(null, 2); PlayerPrefs.SetInt("intro", 9); Play.Gc.curLv = lv; Play.Track(rows); }
    internal static float Z => Play.Player.transform.position.z;
    /// <summary>
    /// Child 0 of raceTrack holds the built rows, and child i is the i-th row still standing.
    /// </summary>
    static Transform Row(int i) => Play.Gc.raceTrack.GetChild(0).GetChild(i);

    [Fact]
    public void BeginRunsForwardBuildsAndDropsRows()
    {
        Lv(3);
        string s = Play.Run("GameControl OnBeginClick\nwait 150\nshow");
        // After 150 waits the player is at z 12.5 and the camera at 12.58.
        Assert.Equal(12.5, Z, 2);
        Assert.Equal(12.58, Camera.main.transform.position.z, 2);
        Assert.Contains("clock_new: 12", s);
        Assert.Contains("progress [ 0.21]", s);
        // Row 0 now sits at z 8 and row 51 at z 59, one unit per row, so the eight rows behind
        // were dropped and rows up to 59 were built.
        Assert.Equal(8, Row(0).position.z);
        Assert.Equal(59, Row(51).position.z);
    }

    [Fact]
    public void TapTurnsTheTunnelAndFlipsEveryTwentyUnits()
    {
        Lv(3, "0000.0", "0000.0", "0000.0", "2000.0");
        // One tap turns the tunnel to a z angle of 90 before the lane-0 wall of row 3.
        string s = Play.Run("GameControl OnBeginClick\nGameControl OnGamingTouch\nwait 12\nshow");
        Assert.Equal(90, Play.Gc.raceTrack.localEulerAngles.z, 2);
        Assert.Contains("rotTxt: 1", s);
        // After 228 more waits and a second tap the angle reads 0 again, turn 2 is counted, and a
        // Turn_CW piece stands at z 20.
        s = Play.Run("wait 228\nGameControl OnGamingTouch\nwait 12\nshow");
        Assert.Equal(_Normal, Play.Player.state);
        Assert.Equal(0, Play.Gc.raceTrack.localEulerAngles.z, 2);
        Assert.Contains("rotTxt: 2", s);
        Assert.Equal(20, GameObject.Find("Turn_CW(Clone)").transform.position.z);
    }

    [Fact]
    public void SegmentsBuiltAfterATurnLineUpWithTheTurnedTunnel()
    {
        Lv(3, "0000.0", "0000.0", "0000.0", "2000.0");
        // Reaching _Wining after 800 waits means no wall in a later segment was hit after the
        // turn.
        Play.Run("GameControl OnBeginClick\nGameControl OnGamingTouch\nwait 800");
        Assert.Equal(GameControl.GameState._Wining, Play.Gc.state);
    }

    [Fact]
    public void CoinFliesToTheCounterAndIsSaved()
    {
        // At level index 3, code 1 in row 1, lane 0 builds a coin.
        Lv(3, "0000.0", "1000.0");
        Play.Run("GameControl OnBeginClick");
        CoinScr coin = Row(1).GetChild(0).GetChild(0).GetComponent<CoinScr>();
        Play.Run("wait 8");
        // After 8 waits the coin flies under testbin; 12 more waits, and it is destroyed, counted
        // and saved.
        Assert.True(coin.bFly && coin.transform.parent == Play.Gc.testbin.transform);
        Assert.Contains("coinTxt: 1", Play.Run("wait 12\nshow"));
        Assert.False(coin);
        Assert.Equal(1, PlayerPrefs.GetInt("coin"));
    }

    [Fact]
    public void TrickWallsCountDownThenShrink()
    {
        // Row 3 is walled across with trick count 2: the player stops with 2 shown, each tap
        // lowers it, and at 0 the wall goes and the run moves on.
        Lv(3, "0000.0", "0000.0", "0000.0", "2222.2");
        Play.Run("GameControl OnBeginClick\nwait 30");
        WallScript w = Play.Player.trickNumWalls[3];
        Assert.Equal(_Stop, Play.Player.state);
        Assert.True(w.showTrickNum.activeSelf);
        Assert.Equal("numberSp2", w.showTrickNum.GetComponent<SpriteRenderer>().sprite.name);
        Play.Run("GameControl OnGamingTouch\nwait 12");
        Assert.Equal("numberSp1", w.showTrickNum.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(_Stop, Play.Player.state);
        Play.Run("GameControl OnGamingTouch\nwait 24");
        Assert.False(w);
        Assert.True(Z > 3);
    }

    [Fact]
    public void StandingAtATrickRowFallsWhenItsFloorDrops()
    {
        // Row 6 has trick count 3 and no walls, and row 9 is walled across; a tap after 180 waits
        // leaves the player dying at z 5.42.
        Lv(3, "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.3", "0000.0", "0000.0", "2222.0");
        Play.Run("GameControl OnBeginClick\nwait 180\nGameControl OnGamingTouch");
        Assert.Equal(GameControl.GameState._DyingPre, Play.Gc.state);
        Assert.Equal(5.42, Play.Player.diePosZ, 2);
        // After the retry the player runs normally past z 13 within 120 waits.
        Play.Run("GameControl OnRetryClick\nwait 120");
        Assert.Equal(_Normal, Play.Player.state);
        Assert.True(Z > 13);
    }

    [Fact]
    public void DoorTurnsTheCameraClearsRowsAndPausesForTheTransition()
    {
        // A door stands in lane 0 of row 8 and a wall in row 10.
        Lv(3, "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "3000.0", "0000.0", "2000.0");
        Play.Run("GameControl OnBeginClick\nwait 90");
        Assert.Equal(_Trans, Play.Player.state);
        // 48 waits after the door, time is frozen, the play UI is hidden, the camera has turned to
        // curCR, and row 0 is at z 7.
        string s = Play.Run("wait 48\nshow");
        Assert.Equal(0, Time.timeScale);
        Assert.DoesNotContain("uiPlay", s);
        Assert.NotEqual(0, Play.Gc.curCRindex);
        Assert.Equal(Play.Gc.curCR, Camera.main.transform.rotation);
        Assert.Equal(7, Row(0).position.z);
        // The UI returns after 60 waits, and time runs again after 60 more, with the player past
        // the wall's row.
        Assert.Contains("uiPlay", Play.Run("wait 60\nshow"));
        Play.Run("wait 60");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Z > 11);
        Assert.Equal(_Normal, Play.Player.state);
    }

    [Fact]
    public void EachTrapKindActsAndItsBuffBlocksTaps()
    {
        for (int k = 0; k < 6; k++)
        {
            Lv(2, "0000.0", "0000.0", "0000.0", "4000.0");
            JsonWorker.tracks[1].Tracks = new int[100]; // level index 2's second segment stays empty
            Play.Run("GameControl OnBeginClick");
            // The trap's type is set after the rows are built, on row 3's lane-0 child.
            Row(3).GetChild(0).GetChild(0).GetComponent<TrapScript>().type = (TrapScript.TrapType)k;
            Play.Run("wait 30\nGameControl OnGamingTouch\nwait 30");
            // forward +3, backward -3 off the floor and falls, dead stops, freeze and mist run on,
            // speed runs at 10
            float[] z = { 8.08f, -0.67f, 2.33f, 5.08f, 5.08f, 7.83f };
            Assert.Equal(z[k], Z, 2);
            // Only mist (k 4) lets the tap count and moves mist_left in to 0; every other type
            // leaves the tap uncounted.
            Assert.Equal(k == 4 ? 1 : 0, Play.Gc.rotCount);
            Assert.Equal(k == 4 ? 0 : -450, Play.Gc.mist_left.localPosition.x);
            Assert.Equal(k == 1 || k == 2 ? GameControl.GameState._DyingPre : GameControl.GameState._Playing, Play.Gc.state);
            // 230 waits later the tap counts once more, except after backward and dead traps,
            // which left the player dying; the mist is back at -450.
            Play.Run("wait 230\nGameControl OnGamingTouch");
            Assert.Equal(k == 1 || k == 2 ? 0 : k == 4 ? 2 : 1, Play.Gc.rotCount);
            Assert.Equal(-450, Play.Gc.mist_left.localPosition.x);
        }
        // a backward trap on rows still standing acts once: the player runs over it and goes on
        Lv(2, "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "0000.0", "4000.0");
        Play.Run("GameControl OnBeginClick");
        Row(15).GetChild(0).GetChild(0).GetComponent<TrapScript>().type = TrapScript.TrapType._Backward;
        Play.Run("wait 240");
        Assert.Equal(17, Z, 1);
        Assert.Equal(GameControl.GameState._Playing, Play.Gc.state);
    }

    [Fact]
    public void TreasureGivesItsReward()
    {
        Play.Start();
        PlayerPrefs.SetInt("intro", 9);
        // Without Lv, curLv keeps its start value, and row 1's code 1 builds a Tresure instead of
        // the coin seen at level index 3.
        Play.Track("0000.0", "1000.0");
        Play.Run("GameControl OnBeginClick");
        Tresure t = Row(1).GetChild(0).GetChild(0).GetComponent<Tresure>();
        // Six waits take the treasure, which gives one item 4.
        Play.Run("wait 6");
        Assert.False(t);
        Assert.Equal(1, Play.Gc.inventroy.FindFirstItem(4).num);
    }

    [Fact]
    public void EquippedItemsClearWallsDrawCoinsOrProtect()
    {
        // grenade: passes the top lane's wall and dies at the second bottom one; excavator: at the
        // next segment's first; magnet: at the first, with the top lane's coin at once; pan: still
        // running after 6 s; ghost: dies after 5 s
        float[] zAt = { 9.42f, 26.42f, 6.42f, 30.08f, 26.42f };
        // zAt[id - 2] is where the run with item id stands after 360 waits.
        for (int id = 2; id < 7; id++)
        {
            // Row 2 has a coin in lane 2, row 4 a wall in lane 2, and rows 7 and 10 a wall in lane
            // 0.
            Lv(3, "0000.0", "0000.0", "0010.0", "0000.0", "0020.0", "0000.0", "0000.0", "2000.0", "0000.0", "0000.0", "2000.0");
            Play.Gc.inventroy.AddItem(id, 2);
            PlayerPrefs.SetInt("eqpitem", id);
            // Two of the item are owned and one is used at once, so itemNum prints 1.
            Assert.Contains("itemNum: 1", Play.Run("GameControl OnBeginClick\nplayer OnItemClick\nshow"));
            Play.Run("wait 60");
            // Only the magnet, id 4, has taken the coin within 60 waits.
            Assert.Equal(id == 4 ? 1 : 0, Play.Gc.coinNum);
            Play.Run("wait 300");
            Assert.Equal(zAt[id - 2], Z, 2);
        }
    }

    [Fact]
    public void TutorialPagesPauseTheFirstLevelsUntilATap()
    {
        // Page 0 at level 0 and page 8 at level 2 show after 56 waits; page 1 at level 1 shows
        // after 236.
        foreach ((int lv, int page, int frames) in new[] { (0, 0, 56), (1, 1, 236), (2, 8, 56) })
        {
            Lv(lv);
            PlayerPrefs.SetInt("intro", page);
            string s = Play.Run($"GameControl OnBeginClick\nwait {frames}\nshow");
            float z = Z;
            Assert.Contains("  page" + page, s);
            Assert.Contains("shade [] NotEqual", s);
            // Time scale 0 must hold the player still through 30 more waits.
            Assert.Equal(0, Time.timeScale);
            Play.Run("wait 30");
            Assert.Equal(z, Z);
            // The tap resumes time, saves the next page number, and the run moves more than 2
            // units in 30 waits.
            Play.Run("uiIntro OnClickAnywhere\nwait 30");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(page + 1, PlayerPrefs.GetInt("intro"));
            Assert.True(Z > z + 2);
        }
    }
}
