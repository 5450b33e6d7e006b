/*
 * Plays runs through to the continue screen and the result screen, using StartRun, Die, Tap, Steer
 * and MissAndFall from the base class. Setting replayCount to RemoteVariables.MaxContinue skips
 * the continue offer, so a death goes straight to the result. The tests cover the countdown,
 * continuing for gems or a video, the score count-up, the best score and stars, gem doubling,
 * sharing, and the next-song suggestion. They also cover its absence when the catalogue holds one
 * song.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultTests : GameTest
{
    [Fact]
    public void ContinueCountsDownToTheResultOrPutsTheBallBackForGemsOrAVideo()
    {
        StartRun();
        CoreData.SetBestScore(50, "The_Cavalry.mp3");
        // Dying at 12 against a best of 50 shows 38 points still to go, and with only the starting
        // gems the gem option is hidden.
        Die(12);
        Assert.Equal("3", Text("Canvas/Continue/CountDown"));
        Assert.Contains(" 38 ", Text("Canvas/Continue/Text"));
        Assert.Null(Host.Find("Canvas/Continue/Gems"));
        // Once the 3 s countdown runs out, the result opens and an interstitial is shown.
        Host.Wait(3.5f);
        Assert.False(UIController.ui.continueui.activeSelf);
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.True(Recorded("interstitial impression"));

        Click("Canvas/Result/Replay");
        // With 100 gems the gem continue appears; it costs 50 and puts the ball back at the x of
        // blockList[0].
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
        Assert.True(Recorded("rad_impression location=CONTINUE_GAME reward=CONTINUE"));
        Assert.True(Recorded("[AppsFlyer] video_ads_1"));
        // replayCount reaches 2 after the gem continue and the video continue of this run.
        Assert.Equal(2, GameController.c.replayCount);
        Assert.True(UIController.ui.gameui.activeSelf && !UIController.ui.continueui.activeSelf);
    }

    [Fact]
    public void ResultCountsUpSavesTheBestWithStarsAndOffersTheNextSong()
    {
        StartRun();
        GameController.c.replayCount = RemoteVariables.MaxContinue;
        // Plays until a gem is picked up, and off the boost road.
        for (int i = 0; i < 3600 && (GameController.c.diamond == 0 || Ball.b.ph.boosting); i++)
        {
            Steer();
            Host.Frame();
        }
        int gems = GameController.c.diamond;
        Assert.InRange(gems, 1, 100);
        // Gems picked up during play are credited at once on top of the starting 15.
        Assert.Equal(15 + gems, CoreData.instance.GetDiamonds());
        GameController.c.ResetBonusScore();
        // After the bonus reset, single increments bring the score to at least 110 before the
        // fall.
        while (GameController.c.GetScore() < 110)
        {
            GameController.c.IncreaseScore();
        }
        MissAndFall();
        int score = GameController.c.GetScore();
        Assert.True(UIController.ui.gameover.activeSelf);
        Host.Frame();
        // One frame after the result opens, the shown score is still counting up; after 1.5 s it
        // matches.
        Assert.NotEqual(score.ToString(), Text("Canvas/Result/Score"));
        Host.Wait(1.5f);
        Assert.Equal(score.ToString(), Text("Canvas/Result/Score"));
        Assert.Equal(score, CoreData.GetBestScore("The_Cavalry.mp3"));
        Assert.Equal(score, CoreData.GetBestScore("Total"));
        Assert.Equal(2, CoreData.GetBestStars("The_Cavalry.mp3"));
        Assert.True(Host.Find("Canvas/AchievementPopUp(Clone)") != null);
        // The result adds no gems of its own, since they were already credited during play.
        Assert.Equal(15 + gems, CoreData.instance.GetDiamonds());
        Assert.True(Recorded("item_source=COLLECT_DIAMOND item_value=" + gems));

        // Short of 150 gems no locked song is affordable: the suggestion is the song that unlocks by video.
        Assert.Equal("Paper Comets", Text("Canvas/Result/NextSong/Name"));
        Click("Canvas/Result/NextSong/Video");
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("Paper_Comets.mp3", "LOCK_VIDEO"));
        Assert.NotNull(Host.Find("Canvas/Result/NextSong/Play"));

        Click("Canvas/Result/X2Diamond/VideoButton");
        // The X2 video adds the run's gems once more, doubling both the run's count and what the
        // balance gained.
        Assert.Equal(15 + 2 * gems, CoreData.instance.GetDiamonds());
        Assert.Equal(2 * gems, GameController.c.diamond);

        // The capture is written at the end of the frame; a second share waits for its own.
        Click("Canvas/Result/Share");
        Host.Frames(2);
        Assert.True(File.Exists(Path.Combine(dataPath, "screenshot.png")));
        Assert.True(Recorded("[NativeShare]"));
        Click("Canvas/Result/Share");
        Assert.Single(Host.Records, r => r.StartsWith("[NativeShare]"));
        Host.Frames(2);
        Assert.Equal(2, Host.Records.Count(r => r.StartsWith("[NativeShare]")));
        Click("Canvas/Result/Rank");
        Assert.NotNull(Host.Find("Canvas/LeaderBoard(Clone)"));

        Click("Canvas/Result/Home");
        Host.Wait(1);
        Assert.Equal("Home", Host.ActiveScene);
        // Leaving the first result for Home finishes the tutorial.
        Assert.True(Recorded("tutorial_finish"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithOnlyThePlayedSongInTheCatalogueNoNextSongIsOffered()
    {
        string songs = Path.Combine(dataPath, "songs.csv");
        File.WriteAllText(songs, "Path,Name,BMP,StartTime,Diamonds,Type,Normal\nThe_Cavalry.mp3,First Gallop,120,0.5,0,OPEN,1\n");
        File.WriteAllText(Path.Combine(dataPath, "remote.csv"), "Key,Value\nDataVersion,1.1.0\nConfigPath,file://" + songs + "\n");
        Environment.SetEnvironmentVariable("GAME_REMOTE_VARIABLES", Path.Combine(dataPath, "remote.csv"));
        StartRun();
        Assert.Single(RemoteFilesData.instance.songList);
        GameController.c.replayCount = RemoteVariables.MaxContinue;
        Die(3);
        Assert.True(UIController.ui.gameover.activeSelf);
        // There is no other song to suggest, so NextSong is absent while the X2 video stays on
        // offer.
        Assert.Null(Host.Find("Canvas/Result/NextSong"));
        Assert.NotNull(Host.Find("Canvas/Result/X2Diamond/VideoButton"));
        Assert.Empty(Host.Errors);
    }
}
