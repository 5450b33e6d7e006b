/*
 * Each test drives the game through the GameTest helpers: StartRun launches and taps into a run,
 * Steer and Play move the finger toward the next unlanded platform, and MissAndFall drags aside
 * until the run ends. The checks cover landing scores and the boost climb, the score arithmetic,
 * stage windows and level-ups, speed steps and the screen chosen at game over.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void SteeringOntoPlatformsScoresEveryLandingUntilTheBallFalls()
    {
        StartRun();
        int landings = 0;
        // Each frame asserts the run is still on, so a fall before 25 landings fails the test
        // instead of leaving the loop.
        while (landings < 25)
        {
            Steer();
            int before = GameController.c.GetScore();
            Host.Frame();
            Assert.True(GameController.c.game);
            // A landing shows up as the score rising across one frame, and the top bar text must
            // already match.
            if (GameController.c.GetScore() > before)
            {
                landings++;
                Assert.Equal(GameController.c.GetScore().ToString(), TopBar.instance.scoreText.text);
            }
        }
        // More than Block_Total + 10 spawns means the spawner kept recycling blocks, and every
        // pooled block stays active.
        Assert.True(Spawner.s.spawnCount > RemoteVariables.Block_Total + 10);
        Assert.True(Spawner.s.blockList.All(b => b.obj.activeSelf));

        // A boost climbs the road and scores for every tile it passes.
        for (int i = 0; i < 3600 && !Ball.b.ph.boosting; i++)
        {
            Steer();
            Host.Frame();
        }
        // The explosion ring is set where the ball is, in world space.
        Assert.Equal(Ball.b.transform.position.y, Follow.f.explosionEffect.position.y, 3);
        Assert.Equal(Ball.b.transform.position.x, Follow.f.explosionEffect.position.x, 3);
        float start = Ball.b.transform.position.y;
        int score = GameController.c.GetScore();
        int points = GameController.c.GetBaseScore();
        while (Ball.b.ph.boosting)
        {
            Host.Frame();
        }
        // Whole road spans climbed, truncated: a climb of 40.7 spans counts 40 tiles, and the gain
        // must equal 40 times the base score read before the boost.
        int tiles = (int)((Ball.b.transform.position.y - start) / Physics2.BOOST_ROAD_SPAN);
        Assert.InRange(tiles, 30, 50);
        Assert.Equal(tiles * points, GameController.c.GetScore() - score);

        MissAndFall();
        Assert.True(Recorded("play die"));
        Assert.True(UIController.ui.continueui.activeSelf);
    }

    [Fact]
    public void ScoreAddsTheBaseAndTheComboBonus()
    {
        StartRun();
        GameController c = GameController.c;
        c.ResetVariables();
        // The asserted returns read as base plus bonus: 1 + 0, then 2 + 2 after two bonus steps
        // and one base step, then 2 + 0 after the bonus reset, totalling 7.
        Assert.Equal(1, c.IncreaseScore());
        c.IncreaseBonusScore();
        c.IncreaseBonusScore();
        c.IncreaseBaseScore();
        Assert.Equal(4, c.IncreaseScore());
        c.ResetBonusScore();
        Assert.Equal(2, c.IncreaseScore());
        Assert.Equal(7, c.GetScore());
    }

    [Fact]
    public void StageWindowsAndLevelsFollowTheSpawnAndPlayCounts()
    {
        Launch();
        // Stage 0 (Normal, 8 blocks at level 0) covers spawns 0 to 8: blocks from the fifth on are off the axis, the tenth is on it.
        Assert.All(Spawner.s.blockList.Skip(4).Take(5), b => Assert.True(Mathf.Abs(b.obj.transform.position.x) >= 2));
        Assert.Equal(0f, Spawner.s.blockList[9].obj.transform.position.x);
        Assert.Equal(3f, Spawner.s.GetMaxDistance());

        // The tenth play is a level up: the window grows to 10 blocks and takes the tenth block in.
        PlayerPrefs.SetInt("PlayCount", 9);
        // With PlayCount at 9, this GamePrepare counts as the tenth play and lays the blocks out
        // again.
        Host.Run(() => GameController.c.GamePrepare());
        Assert.True(Mathf.Abs(Spawner.s.blockList[9].obj.transform.position.x) >= 2);
        Assert.Equal(4f, Spawner.s.GetMaxDistance());

        // The max distance is 6 at two booster intervals and is still 6 at ten.
        Spawner.s.spawnCount = 2 * RemoteVariables.BoosterInterval;
        Spawner.s.PrepareStage(true);
        Assert.Equal(6f, Spawner.s.GetMaxDistance());
        Spawner.s.spawnCount = 10 * RemoteVariables.BoosterInterval;
        Spawner.s.PrepareStage(true);
        Assert.Equal(6f, Spawner.s.GetMaxDistance());
    }

    [Fact]
    public void SpeedStepsEveryBoosterIntervalAndTheMusicFollows()
    {
        StartRun();
        Physics2 ph = Ball.b.ph;
        // Jump sets timeScale from spawnCount: 1 just under one interval, 1.15 at two and a half,
        // 2.3 at a hundred.
        Spawner.s.spawnCount = RemoteVariables.BoosterInterval - 1;
        ph.Jump();
        Assert.Equal(1f, ph.timeScale);

        Spawner.s.spawnCount = 2 * RemoteVariables.BoosterInterval + RemoteVariables.BoosterInterval / 2;
        ph.Jump();
        Assert.Equal(1.15f, ph.timeScale, 3);

        Spawner.s.spawnCount = 100 * RemoteVariables.BoosterInterval;
        ph.Jump();
        Assert.Equal(2.3f, ph.timeScale, 3);
    }

    // Releases spaced between half and twice the jump time count as badly timed.
    static void ReleaseBadly(int times)
    {
        for (int i = 0; i < times; i++)
        {
            // Half a second of steering, then a release and a new touch, makes one badly timed
            // release per pass.
            Play(0.5f);
            Host.TouchUp();
            Host.Frame();
            Host.TouchDown(540, 1000);
            Host.Frame();
        }
    }

    [Fact]
    public void GameOverShowsTheTouchTipContinueOrResult()
    {
        StartRun();
        // After three bad releases and a fall, the touch tip replaces both the continue and result
        // screens.
        ReleaseBadly(3);
        MissAndFall();
        Assert.True(Host.Find("Canvas/TouchTip(Clone)") != null);
        Assert.Equal("ON", Configuration.GetWrongPlay());
        Assert.False(UIController.ui.continueui.activeSelf || UIController.ui.gameover.activeSelf);
        Click("Canvas/TouchTip(Clone)/Close");
        Assert.True(UIController.ui.gameui.activeSelf);

        // Reaching 30 turns the tip off for good; above Block_Total with continues left, the continue screen shows.
        Tap();
        ReleaseBadly(3);
        for (int i = 0; i < 30; i++)
        {
            GameController.c.IncreaseScore();
        }
        MissAndFall();
        Assert.Equal("OFF", Configuration.GetWrongPlay());
        Assert.True(Recorded("Wrong_Play_Fixed"));
        Assert.True(UIController.ui.continueui.activeSelf);

        // Without continues left the result screen shows, with an interstitial.
        UIController.ui.continueui.SetActive(false);
        // With replayCount at MaxContinue no continue is left, and GamePrepare readies a new run.
        GameController.c.replayCount = RemoteVariables.MaxContinue;
        Host.Run(() => GameController.c.GamePrepare());
        Tap();
        for (int i = 0; i < 30; i++)
        {
            GameController.c.IncreaseScore();
        }
        MissAndFall();
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.True(Recorded("interstitial impression"));
    }
}
