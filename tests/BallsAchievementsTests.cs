/*
 * Drives the ball shop and the achievement list through clicks from Home, as a player would. The
 * first test checks the grid's starting locks and prices, a refused purchase, a video unlock, a
 * bought ball and the selection rules, then that a game started afterwards wears the chosen ball.
 * The second buys four balls so that five are owned, claims the achievement popup this raises, and
 * checks the list order, the progress text and that the reward is paid only once.
 */
using UnityEngine;
using Xunit;

public class BallsAchievementsTests : GameTest
{
    const string Grid = "Canvas/Balls/Grid/";
    const string List = "Canvas/Achievements/Scroll View/Content/";

    [Fact]
    public void BallShopSellsUnlocksAndSelectsBallsThatTheGameWears()
    {
        LaunchHome();
        Click("Canvas/Menu/Balls");
        // Ball0 is owned and selected from the start, ball 1 sells for 300 gems and ball 6 unlocks
        // by video only.
        Assert.NotNull(Host.Find(Grid + "Ball0/Select"));
        Assert.Equal("300", Text(Grid + "Ball1/Lock/Purchase/Text"));
        Assert.NotNull(Host.Find(Grid + "Ball6/Lock/Video"));
        Assert.Null(Host.Find(Grid + "Ball6/Lock/Purchase"));

        Click(Grid + "Ball1");
        Host.Frame();
        // The shortfall shows the home launch leaves the player 15 gems: 300 minus 285.
        Assert.Equal("You need 285 more gems", Text("Canvas/Shop(Clone)/NeedMore"));
        Assert.False(CoreData.IsOpenBall(1));

        Click(Grid + "Ball6");
        Assert.True(Recorded("reward=UNLOCKBALL"));
        Assert.NotNull(Host.Find(Grid + "Ball6/Normal"));
        Assert.Null(Host.Find(Grid + "Ball6/Lock"));
        Assert.Equal(6, CoreData.GetSelectedBall());

        Host.Run(() => CoreData.instance.SetDiamonds(300));
        Click(Grid + "Ball1");
        Assert.Equal("0", Text("Canvas/Top/Gems"));
        Assert.Equal(1, CoreData.GetSelectedBall());
        // Index 1 is recorded one-based, as BallID=2.
        Assert.True(Recorded("Change_Ball BallID=2"));
        Click(Grid + "Ball0");
        Assert.Equal(0, CoreData.GetSelectedBall());
        Assert.Null(Host.Find(Grid + "Ball1/Select"));
        // A click on the ball already selected leaves the shop for Home.
        Click(Grid + "Ball1");
        Click(Grid + "Ball1");
        Assert.Null(Host.Find("Canvas/Balls"));
        Assert.NotNull(Host.Find("Canvas/Home"));

        Click("Canvas/Home/Play");
        Host.Wait(2);
        Assert.Equal("ball_1", Host.Find("Ball/Skin(Clone)").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AchievementReachedShowsPopupAndPaysItsGemsOnce()
    {
        LaunchHome();
        Host.Run(() => CoreData.instance.SetDiamonds(1200));
        Click("Canvas/Menu/Balls");
        for (int i = 1; i <= 4; i++)
        {
            Click(Grid + "Ball" + i);
        }
        Assert.Equal("Unlock 5 balls", Text("Canvas/AchievementPopUp(Clone)/Title"));
        Click("Canvas/AchievementPopUp(Clone)/Claim");
        Assert.Equal("20", Text("Canvas/Top/Gems"));
        Host.Wait(1);
        Assert.Null(Host.Find("Canvas/AchievementPopUp(Clone)"));

        Click("Canvas/Menu/Achievements");
        // Every achievement, the received one last; the locked ones by type, with progress.
        Assert.Equal("Unlock 5 balls", Text(List + "Item(Clone)#21/Title"));
        Assert.Null(Host.Find(List + "Item(Clone)#21/Status"));
        Assert.Equal("Unlock every ball", Text(List + "Item(Clone)#12/Title"));
        Assert.Equal("<color='#FFBC00'>5</color>/10", Text(List + "Item(Clone)#12/Status/Progress"));

        // Neither the unfinished achievement nor the one already received pays: the gems stay at
        // 20.
        Click(List + "Item(Clone)#12/Claim");
        Click(List + "Item(Clone)#21/Claim");
        Assert.Equal("20", Text("Canvas/Top/Gems"));
        Assert.Equal((int)AchievementStatus.RECEIVED, PlayerPrefs.GetInt("achie_UNLOCK_BALL_5"));
        Assert.Empty(Host.Errors);
    }
}
