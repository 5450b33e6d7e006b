/*
 * Checks a first and a later launch. The first launch plays the tutorial song in the Game scene
 * and keeps the listed managers set, and pausing saves PlayerPrefs.json to the data folder. The
 * next launch opens Home with the tutorial off and the starting 15 gems.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstLaunchPlaysTheTutorialSongAndALaterLaunchOpensHome()
    {
        Launch();
        Assert.Equal("Game", Host.ActiveScene);
        Assert.True(Configuration.instance.isTutorial);
        Assert.Equal("The_Cavalry.mp3", Spawner.s.song.path);
        Assert.True(Recorded("First_Open_Game") && Recorded("tutorial_start"));
        Assert.True(RemoteVariables.loaded);
        Object[] kept = { CoreData.instance, CoreUser.instance, RemoteFilesData.instance, SuperpoweredSDK.instance, AppsFlyerInit.instance, InAppPurchaser.instance, Configuration.instance, LocalizationManager.instance, SoundManager.instance, AdsManager.instance, SceneFader.instance };
        // Every listed instance must be set while the game runs.
        Assert.All(kept, o => Assert.True(o != null));

        Host.Pause(true);
        Assert.True(File.Exists(Path.Combine(dataPath, "PlayerPrefs.json")));
        Host.Quit();

        Launch();
        Assert.Equal("Home", Host.ActiveScene);
        Assert.False(Configuration.instance.isTutorial);
        Assert.False(Recorded("First_Open_Game"));
        Assert.Equal("First Gallop", Text("Canvas/Home/Song"));
        Assert.Equal("15", Text("Canvas/Top/Gems"));
    }
}
