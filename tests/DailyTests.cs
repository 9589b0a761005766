/*
 * Checks the menu's daily features (sign-in, prize wheel, timed presents, paid videos, settings
 * and the new-day reset) by driving the game with Play's text commands and reading the printed
 * scene tree or the saved prefs. Day seeds a save folder with a last sign-in date and daily
 * counters, then restarts on that same folder so the game starts up with them. Have reads how much
 * the player owns, with coins for id 0. Wheel cuts the wheel's part out of a show printout so that
 * two openings can be compared.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyTests
{
    /// <summary>
    /// Sums every slot holding the item, since one item can spread over several slots.
    /// </summary>
    static int Have(int id) => id == 0 ? Play.Gc.coinNum : Play.Gc.inventroy.FindItemSlots(id).Sum(s => s.num);

    /// <summary>
    /// Keeps the text from "wheel" up to the next line indented to "but", so only the wheel's
    /// sectors are compared; if either marker is missing, the slice throws.
    /// </summary>
    static string Wheel(string s) => s[s.IndexOf("wheel")..s.IndexOf("      but")];

    static string Day(int daysAgo, params (string key, int v)[] prefs)
    {
        // The first start only supplies a new save folder; the prefs set after it take effect in
        // the second start on that folder.
        string dir = Play.Start();
        // signData holds the last sign-in day as DateTime text: daysAgo 0 keeps it today, and 1
        // makes this start a new day.
        PlayerPrefs.SetString("signData", DateTime.Today.AddDays(-daysAgo).ToString());
        foreach (var p in prefs)
            PlayerPrefs.SetInt(p.key, p.v);
        Play.Start(dir);
        return dir;
    }

    [Fact]
    public void SignInOpensOnANewDayAndAfterTheLastTutorial()
    {
        // Last sign-in was yesterday after two signed days, so the claim ticks day 3, and the coin
        // counter then reads 200.
        string dir = Day(1, ("level", 3), ("signNum", 2));
        string s = Play.Run("getBtn OnGetClick\nshow");
        Assert.Contains("getBtn (off)\n    day1 [x]\n    day2 [x]\n    day3 [x]\n    day4 [ ]", s);
        Assert.Contains("coinTxt: 200", s);
        // Level index 2 with intro 8 is the setup where the tutorial test shows page 8; this
        // same-day restart must not open the panel at once.
        PlayerPrefs.SetInt("level", 2);
        PlayerPrefs.SetInt("intro", 8);
        Play.Start(dir);
        // Every difficulty gets empty tracks, so the run to the tutorial page meets nothing.
        Play.Track();
        Assert.DoesNotContain("signmodule", Play.Run("show"));
        string menu = "GameControl OnPauseClick pauseimg\nGameControl OnBackClickSimple\nshow";
        // wait 90 passes the point where page 8 showed after 56 waits in the tutorial test; the
        // tap then goes past it, and pausing and going back to the menu must bring the sign-in
        // panel up.
        s = Play.Run("GameControl OnBeginClick\nwait 90\nuiIntro OnClickAnywhere\n" + menu);
        Assert.Contains("signmodule\n    getBtn\n", s);
        // Once the panel is closed, it stays away on the next trip to the menu.
        s = Play.Run("signmodule OnCloseClick\nGameControl OnBeginClick\n" + menu);
        Assert.DoesNotContain("signmodule", s);
    }

    [Fact]
    public void WheelDrawsAPrizeWithCountdownUpToFiveADay()
    {
        // Three draws are already used today, leaving two of the five.
        Day(0, ("dttoday", 3));
        string open = "GameControl OnMenuDrawClick menuDrawImg\nshow";
        string wheel = Wheel(Play.Run(open));
        // Closing and reopening without a draw must print the same wheel.
        Assert.Equal(wheel, Wheel(Play.Run("drawModule OnCloseClick\n" + open)));
        string s = Play.Run("but OnDrawClick\nshow");
        // Sectors are 45 degrees apart, so the final z angle picks the child: 135 rounds to 3, and
        // 350 rounds to 8, which wraps to child 0.
        Transform sector = Play.Gc.drawModule.wheel.GetChild((int)Math.Round(Play.Gc.drawModule.wheel.localEulerAngles.z / 45) % 8);
        string sp = sector.GetComponent<Image>().sprite.name;
        // Sprite names are "itemimgs" plus a digit, so character 8 is the item id; id 0 is counted
        // as coins by Have.
        int id = sp[8] - '0', had = Have(id);
        Assert.Contains("getItem [" + sp + "]", s);
        Assert.Contains("but (off)\n        butlabel: Draw\n        drawCountdownTxt_draw: 5:00", s);
        Assert.Contains("but takes no clicks", Play.Run("but OnDrawClick"));
        // After 120 waits the prize popup is gone and the prize is in hand.
        Assert.DoesNotContain("getItem", Play.Run("wait 120\nshow"));
        Assert.True(Have(id) > had);
        // A draw reshuffles the wheel, unlike the plain reopening above.
        Assert.NotEqual(wheel, Wheel(Play.Run("drawModule OnCloseClick\n" + open)));
        // wait 18000 runs out the 5:00 countdown at 60 waits a second, the same rate as wait
        // k*3600 for k:00 in the presents test; the button comes back, and the menu icon is not
        // grey with one draw left.
        s = Play.Run("wait 18000\nshow");
        Assert.Contains("but\n", s);
        Assert.Contains("menuDrawImg []\n", s);
        // The fifth draw of the day greys the menu icon, and opening the wheel then shows no
        // panel.
        s = Play.Run("but OnDrawClick\ndrawModule OnCloseClick\n" + open);
        Assert.Contains("menuDrawImg [] grey", s);
        Assert.DoesNotContain("panel", s);
    }

    [Fact]
    public void PresentsGrantSingleOrDoubleWithGrowingCooldownFiveADay()
    {
        Play.Start();
        // With seed 1 the gifts are fixed: by the Equal below, only the fifth is item 1 or a count
        // of 2 or 200.
        for (int k = 1; k <= 5; k++)
        {
            string s = Play.Run("GameControl OnPresClick presBtn\nshow");
            int id = Play.Gc.presid, n = Play.Gc.presnum, had = Have(id);
            Assert.Equal(k == 5, id == 1 || n == 2 || n == 200);
            // Each claim starts a cooldown of k minutes, printed as k:00.
            Assert.Contains($"presCountdownTxt_menu: {k}:00", s);
            Assert.Contains($"uiPresent\n    presItem [itemimgs{id}]\n    presNum: X{n}\n    doubleBtn\n  ", s);
            // The skip button shows on the gift popup only after 300 waits.
            Assert.Contains("skipBtn", Play.Run("wait 300\nshow"));
            // Odd rounds skip and get n; even rounds double and get 2n, so had + n * (2 - k % 2)
            // with k = 2 and n = 3 gives had + 6.
            Play.Run(k % 2 == 1 ? "GameControl OnPresSkip" : "GameControl OnDoubleRewardClick\nwait 1");
            Assert.Equal(had + n * (2 - k % 2), Have(id));
            Assert.DoesNotContain("uiPresent", Play.Run("show"));
            // Waits out the k-minute cooldown before the next round.
            Play.Run("wait " + k * 3600);
        }
        Assert.Contains("presBtn (off)", Play.Run("show"));
    }

    [Fact]
    public void MenuVideoPaysFiftyFiveTimesADay()
    {
        Play.Start();
        // Five videos pay 50 each for 250; the sixth pays nothing and greys the icon.
        for (int i = 0; i < 6; i++)
            Play.Run("GameControl OnMenuVideoClick menuVideoImg\nwait 1");
        string s = Play.Run("show");
        Assert.Contains("coinTxt: 250", s);
        Assert.Contains("menuVideoImg [] grey", s);
    }

    [Fact]
    public void SettingsMuteAndKeepVolumesForTheNextStart()
    {
        string dir = Play.Start();
        // Muting both sets both sliders to 0.00 and labels them Off.
        string s = Play.Run("GameControl OnMenuSettingClick settimg\nGameControl OnMusicMute settmusic\nGameControl OnEffectMute settsound\nshow");
        Assert.Contains("uiSetting\n    music = 0.00\n    effects = 0.00\n    settmusic: Off\n    settsound: Off", s);
        // Unmuting music brings it to 0.50, not 0.00; the slider changes that follow are then
        // closed with a blank touch.
        s = Play.Run("GameControl OnMusicMute settmusic\nshow\nmusic value 0.3\neffects value 0.7\nGameControl OnTouchBlank\nshow");
        Assert.Contains("music = 0.50\n    effects = 0.00\n    settmusic: On", s);
        // Only the printout from the last Canvas on, the second show, is checked for the closed
        // panel.
        Assert.DoesNotContain("uiSetting", s.Substring(s.LastIndexOf("Canvas")));
        // A restart on the same folder reads back the 0.30 and 0.70 set by the sliders.
        Play.Start(dir);
        Assert.Contains("music = 0.30\n    effects = 0.70", Play.Run("GameControl OnMenuSettingClick settimg\nshow"));
    }

    [Fact]
    public void ANewDayResetsTheDailyCounts()
    {
        // With every daily count at five on the same day, both icons are grey and the present
        // button is off.
        string dir = Day(0, ("wctoday", 5), ("dttoday", 5), ("prtoday", 5));
        string s = Play.Run("show");
        Assert.Contains("menuVideoImg [] grey\n    menuDrawImg [] grey", s);
        Assert.Contains("presBtn (off)", s);
        // Moving the last sign-in back one day and restarting counts as a new day, which zeroes
        // all three counters.
        PlayerPrefs.SetString("signData", DateTime.Today.AddDays(-1).ToString());
        Play.Start(dir);
        s = Play.Run("show");
        Assert.Contains("menuVideoImg []\n    menuDrawImg []\n", s);
        Assert.Contains("presBtn\n", s);
        Assert.Equal(0, Play.Gc.watchCountToday + Play.Gc.drawModule.drawTimesToday + Play.Gc.presCountToday);
    }
}
