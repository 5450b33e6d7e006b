/*
 * Exercises the Facebook login, the player's record in a local database file and the friend
 * leaderboards. Each test writes firebase.json into the data folder, sets the friends and launches
 * to Home with a local best on The_Cavalry. Login is triggered by clicking the profile button once
 * GAME_FACEBOOK_USER names the user as id:name. Record reads the player's entry back from that
 * file, and Board reads the rows of the leaderboard popup.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FacebookTests : GameTest
{
    const string Login = "Canvas/Home/Profile/Facebook";
    const string Row = "Canvas/Home/Songs/Scroll View/Content/Opened(Clone)/";

    // A later launch, which opens Home, with the player's best on the first song and the database given.
    void LaunchHomeWithDatabase(int best, string database)
    {
        // Written before the launch so the game finds the database when it starts; friends are
        // id:name pairs.
        File.WriteAllText(Path.Combine(dataPath, "firebase.json"), database);
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_FRIENDS", "200:Bob,300:Cy,400:Dee");
        LaunchHome(() => CoreData.SetBestScore(best, "The_Cavalry.mp3"));
    }

    void LogIn()
    {
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", "100:Ann");
        Click(Login);
        Host.Wait(1);
        // A second is allowed for the login before the fader overlay must be off again.
        Assert.False(SceneFader.instance.overlay.activeSelf);
    }

    JsonNode Record()
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(dataPath, "firebase.json")))["Users"]["uid100"];
    }

    [Fact]
    public void ANewPlayerIsRecordedFromTheLocalBestsAndPaidForLoginAndOneShare()
    {
        LaunchHomeWithDatabase(40, "{}");
        // With no user set, the click logs nobody in and leaves no overlay behind.
        Click(Login);
        Assert.False(SceneFader.instance.overlay.activeSelf);
        Assert.Null(CoreUser.instance.user);

        LogIn();
        Assert.True(Recorded("Type=New_User"));
        Assert.Equal(40, (int)Record()["scores"]["The_Cavalry"]);
        Assert.Equal(40, (int)Record()["scores"]["Total"]);
        Assert.NotNull(Record()["createdDate"]);
        Assert.Equal("65", Text("Canvas/Top/Gems"));

        // Once logged in, the same button shares; two shares add 20 gems in all (65 to 85), so
        // only one is paid.
        Click(Login);
        Click(Login);
        Assert.Equal(2, Host.Records.Count(r => r.Contains("[Facebook] share")));
        Assert.Equal(85, CoreData.instance.GetDiamonds());
        // Pausing saves the game data into the record as a JSON string.
        Host.Pause(true);
        Assert.Contains("\"diamonds\":85", (string)Record()["gameData"]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnExistingRecordReplacesTheLocalProgress()
    {
        LaunchHomeWithDatabase(0, "{\"Users\":{\"uid100\":{\"fbId\":\"100\",\"scores\":{\"The_Cavalry\":70,\"Total\":70},"
            + "\"gameData\":\"{\\\"diamonds\\\":400,\\\"perfect_count\\\":9}\"}},\"Links\":{\"100\":\"uid100\"}}");
        LogIn();
        Assert.True(Recorded("Type=Existing_User"));
        Assert.Equal("400", Text("Canvas/Top/Gems"));
        Assert.Equal(9, PlayerPrefs.GetInt("perfect_count"));
        Assert.Equal(70, CoreData.GetBestScore("The_Cavalry.mp3"));
        Assert.Contains("70", Text(Row + "Best"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AFirstLoadOfTheRecordThatFailsIsTriedAgainAtTheNextLaunch()
    {
        // An unreadable database makes the first load fail: no user and a message popup.
        LaunchHomeWithDatabase(0, "{");
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", "100:Ann");
        Click(Login);
        Host.Wait(1);
        Assert.Null(CoreUser.instance.user);
        Assert.NotNull(Host.Find("Canvas/MessagePopup(Clone)"));
        Host.Quit();

        File.WriteAllText(Path.Combine(dataPath, "firebase.json"), "{\"Users\":{\"uid100\":{\"fbId\":\"100\",\"gameData\":\"{\\\"diamonds\\\":400}\"}}}");
        // The next launch retries the load by itself, with no click, and takes the record from the
        // repaired file.
        Launch();
        Assert.True(Recorded("Type=Existing_User"));
        Assert.Equal("400", Text("Canvas/Top/Gems"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BoardsListThePlayerAndFriendsByScoreWithRanks()
    {
        // Uid900 is not among the friends and Dee has no record, so the boards hold only Ann, Bob
        // and Cy.
        LaunchHomeWithDatabase(50, "{\"Users\":{"
            + "\"uid200\":{\"name\":\"Bob\",\"scores\":{\"The_Cavalry\":30,\"Total\":200}},"
            + "\"uid300\":{\"name\":\"Cy\",\"scores\":{\"The_Cavalry\":80,\"Total\":120}},"
            + "\"uid900\":{\"name\":\"Stranger\",\"scores\":{\"The_Cavalry\":99,\"Total\":99}}},"
            + "\"Links\":{\"200\":\"uid200\",\"300\":\"uid300\",\"900\":\"uid900\"}}");
        LogIn();
        // The song board ranks by The_Cavalry: Cy 80, Ann 50, Bob 30, which puts the player
        // second.
        Assert.Equal("2", Text(Row + "Rank/Text"));

        Click(Row + "Rank");
        Assert.Equal(new[] { "1 Cy 80", "2 Ann 50", "3 Bob 30" }, Board());
        Click("Canvas/LeaderBoard(Clone)/Close");
        Host.Wait(1);
        Host.Run(() => CoreUser.instance.ReportScore(90, "The_Cavalry.mp3"));
        Assert.Equal(90, (int)Record()["scores"]["The_Cavalry"]);
        Click("Canvas/Home/LeaderBoard");
        // The Home board ranks by Total, where Ann's now follows the new best of 90.
        Assert.Equal(new[] { "1 Bob 200", "2 Cy 120", "3 Ann 90" }, Board());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ALoginIsKeptAtTheNextLaunchWhichReportsANewBestWithoutLoggingInAgain()
    {
        LaunchHomeWithDatabase(10, "{}");
        LogIn();
        Assert.Equal(10, (int)Record()["scores"]["The_Cavalry"]);
        Host.Quit();

        Launch();
        // The saved login is restored at launch; with no friends in the database the player ranks
        // first.
        Assert.Equal("1", Text(Row + "Rank/Text"));
        Click("Canvas/Home/Play");
        Host.Wait(2);
        Tap();
        GameController.c.replayCount = RemoteVariables.MaxContinue;
        Die(40);
        Host.Wait(1);
        Assert.Equal(GameController.c.GetScore(), (int)Record()["scores"]["The_Cavalry"]);
        Assert.False(Recorded("[Facebook] login"));

        // Another user on the same device starts logged out.
        Host.Quit();
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", "200:Bob");
        Launch();
        Assert.Null(CoreUser.instance.user);
        Assert.Empty(Host.Errors);
    }

    static string[] Board()
    {
        // Only active rows count, so rows hidden in the popup are left out; each row gives its
        // Rank, Name and Score texts joined by spaces.
        return Host.Find("Canvas/LeaderBoard(Clone)/Rows").transform.Cast<Transform>().Where(r => r.gameObject.activeSelf)
            .Select(r => string.Join(" ", new[] { "Rank", "Name", "Score" }.Select(n => r.Find(n).GetComponent<Text>().text))).ToArray();
    }
}
