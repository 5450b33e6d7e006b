using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests : GameTest
{
    static string Text(string path)
    {
        return Host.Find(path).GetComponent<Text>().text;
    }

    static void Die(int score)
    {
        for (int i = 0; i < score; i++)
        {
            GameController.c.IncreaseScore();
        }
        MissAndFall();
    }

    static void Tap()
    {
        Host.TouchDown(540, 1000);
        Host.Frame();
        Assert.True(GameController.c.game);
    }

    [Fact]
    public void ContinueCountsDownToTheResultOrPutsTheBallBackForGemsOrAVideo()
    {
        StartRun();
        CoreData.SetBestScore(50, "The_Cavalry.mp3");
        Die(12);
        Assert.Equal("3", Text("Canvas/Continue/CountDown"));
        Assert.Contains(" 38 ", Text("Canvas/Continue/Text"));
        Assert.Null(Host.Find("Canvas/Continue/Gems"));
        Host.Wait(3.5f);
        Assert.False(UIController.ui.continueui.activeSelf);
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.True(Recorded("interstitial impression"));

        Click("Canvas/Result/Replay");
        CoreData.instance.SetDiamonds(100);
        Tap();
        Die(12);
        Click("Canvas/Continue/Gems");
        Assert.Equal(50, CoreData.instance.GetDiamonds());
        Assert.False(UIController.ui.continueui.activeSelf);
        Assert.True(UIController.ui.gameui.activeSelf && Ball.b.gameObject.activeSelf);
        Assert.Equal(Spawner.s.blockList[0].obj.transform.position.x, Ball.b.transform.position.x);
        Tap();

        Die(0);
        Click("Canvas/Continue/Video");
        Assert.True(Recorded("reward=CONTINUE"));
        Assert.Equal(2, GameController.c.replayCount);
        Assert.True(UIController.ui.gameui.activeSelf && !UIController.ui.continueui.activeSelf);
    }

    [Fact]
    public void ResultCountsUpSavesTheBestWithStarsAndOffersTheNextSong()
    {
        StartRun();
        GameController.c.replayCount = RemoteVariables.MaxContinue;
        GameController.c.diamond = 3;
        Die(110);
        Assert.True(UIController.ui.gameover.activeSelf);
        Host.Frame();
        Assert.NotEqual("110", Text("Canvas/Result/Score"));
        Host.Wait(1.5f);
        Assert.Equal("110", Text("Canvas/Result/Score"));
        Assert.Equal(110, CoreData.GetBestScore("The_Cavalry.mp3"));
        Assert.Equal(110, CoreData.GetBestScore("Total"));
        Assert.Equal(2, CoreData.GetBestStars("The_Cavalry.mp3"));
        Assert.True(Host.Find("Canvas/AchievementPopUp(Clone)") != null);
        Assert.Equal(18, CoreData.instance.GetDiamonds());

        // With 18 gems no locked song is affordable: the suggestion is the song that unlocks by video.
        Assert.Equal("Paper Comets", Text("Canvas/Result/NextSong/Name"));
        Click("Canvas/Result/NextSong/Video");
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("Paper_Comets.mp3", "LOCK_VIDEO"));
        Assert.NotNull(Host.Find("Canvas/Result/NextSong/Play"));

        Click("Canvas/Result/X2Diamond/VideoButton");
        Assert.Equal(21, CoreData.instance.GetDiamonds());
        Assert.Equal(6, GameController.c.diamond);

        Click("Canvas/Result/Share");
        Host.Frame();
        Assert.True(File.Exists(Path.Combine(dataPath, "screenshot.png")));
        Assert.True(Recorded("[NativeShare]"));
        Click("Canvas/Result/Rank");
        Assert.NotNull(Host.Find("Canvas/LeaderBoard(Clone)"));

        Click("Canvas/Result/Home");
        Host.Wait(1);
        Assert.Equal("Home", Host.ActiveScene);
        Assert.True(Recorded("tutorial_finish"));
        Assert.Empty(Host.Errors);
    }
}
