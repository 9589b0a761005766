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
        Play.Start(dir);
        string screen = Play.Run("show");
        Assert.Contains("coinTxt: 120", screen);
        Assert.Contains("levelTxt: Level 5", screen);
        Assert.Contains("uiTitle", screen);
        Assert.DoesNotContain("uiPlay", screen);
        Assert.Contains("beginBtn: 开始", screen);
        Assert.Equal("手雷", ItemFactory.GetItem(2).shortname);
        Assert.Equal(6, Play.Gc.inventroy.slots.Count);
        Assert.Equal(25, Play.Gc.shop.slots[1].num);
        Assert.True(Play.Gc.vaCached && Play.Gc.iaLoaded);
    }
}
