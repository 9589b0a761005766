/*
 * Checks startup and shutdown. StartTests writes PlayerPrefs, reloads through Play.Start, and
 * reads the menu text and the loaded tables. LeaveTests runs the program as its own dotnet process
 * and feeds input lines on stdin. HoleImageTests checks the stencil settings HoleImage puts on a
 * material.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensTheMenuWithSavedCoinsAndLevel()
    {
        string dir = Play.Start();
        PlayerPrefs.SetInt("coin", 120);
        PlayerPrefs.SetInt("level", 4);
        PlayerPrefs.SetInt("signNum", 3);
        // With the sign date removed and signNum at 3, the menu shows day3 checked and day4
        // unchecked.
        PlayerPrefs.DeleteKey("signData");
        PlayerPrefs.SetInt("mdset", 1);
        PlayerPrefs.SetInt("mdid", 2);
        Play.Start(dir);
        string screen = Play.Run("show");
        Assert.Contains("coinTxt: 120", screen);
        // A saved level of 4 displays as Level 5.
        Assert.Contains("levelTxt: Level 5", screen);
        Assert.Contains("uiTitle", screen);
        Assert.DoesNotContain("uiPlay", screen);
        Assert.Contains("beginBtn: 开始", screen);
        Assert.Equal("手雷", ItemFactory.GetItem(2).shortname);
        Assert.Equal(6, Play.Gc.inventroy.slots.Count);
        Assert.Equal(25, Play.Gc.shop.slots[1].num);
        Assert.Contains("day3 [x]", screen);
        Assert.Contains("day4 [ ]", screen);
        Assert.Equal("md12(Clone)", Play.Gc.player.GetChild(0).GetChild(0).name);
        Assert.Equal(1, Play.Gc.curTheme);
        Assert.True(Play.Gc.vaCached && Play.Gc.iaLoaded);
        // The table as a text file often is: blank lines between entries and a closing newline.
        Resources.prefabs["Localization"] = new TextAsset(Resources.Load<TextAsset>("Localization").text.Replace("\n", "\n\n") + "\n");
        // A new LocalizationManager reads the reformatted table, so this lookup shows that blank
        // lines and the closing newline are tolerated.
        new GameObject("table").AddComponent<LocalizationManager>();
        Assert.Equal("开始", LocalizationManager.GetInstance.GetValue("begin"));
    }
}

public class LeaveTests
{
    /// <summary>
    /// The host as its own process, fed the lines; true when it ended on them before stdin closed.
    /// </summary>
    static bool EndsOn(string lines)
    {
        // Starts the assembly that holds Scene under dotnet, with a new temporary directory as its
        // argument; all three streams are redirected.
        ProcessStartInfo info = new ProcessStartInfo("dotnet", typeof(Scene).Assembly.Location + " " + System.IO.Directory.CreateTempSubdirectory().FullName) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        using Process p = Process.Start(info);
        p.StandardInput.WriteLine(lines);
        p.StandardInput.Flush();
        // Waits up to 20 seconds; a process still running is killed and counts as not ended.
        bool ended = p.WaitForExit(20000);
        if (!ended)
            p.Kill();
        return ended;
    }

    [Fact]
    public void EscapeAndTheExitButtonEndTheProgram()
    {
        Assert.True(EndsOn("key Escape"));
        Assert.True(EndsOn("GameControl OnExitClick"));
    }
}

public class HoleImageTests
{
    [Fact]
    public void ImageUnderMasksDrawsOnlyOutsideThem()
    {
        Play.Start();
        // Activates the intro so the shade object under it can be found.
        Play.Gc.uiIntro.SetActive(true);
        HoleImage shade = GameObject.Find("shade").GetComponent<HoleImage>();
        Material plain = new Material();
        Material m = shade.GetModifiedMaterial(plain);
        // The shade draws only where the stencil value, read through mask bit 1, is not 1, which
        // means outside the masked areas.
        Assert.Equal((int)CompareFunction.NotEqual, m.GetInt("_StencilComp"));
        Assert.Equal(1, m.GetInt("_Stencil"));
        Assert.Equal(1, m.GetInt("_StencilReadMask"));

        // A HoleImage on a fresh object outside the intro hands back the input material itself.
        HoleImage free = new GameObject("free").AddComponent<HoleImage>();
        Assert.Same(plain, free.GetModifiedMaterial(plain));
    }
}
