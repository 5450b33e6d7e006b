/*
 * Drives the Home scene end to end: seeded prefs and best scores, the daily gift, menu tabs, the
 * song list's buy, video and import rows, previews, scrolling, and starting songs that are copied
 * from the bundle or fetched over HTTP. Serve starts a local server. It also points
 * GAME_REMOTE_VARIABLES at a remote.csv whose DataPath is that server's /songs/ folder, so it has
 * to run before LaunchHome. Disposing the server through using ends its serving thread. Each test
 * ends by checking that Host logged no errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// Path prefix for rows in the Home song list; tests append a row name, sometimes with a #n
    /// index, and then a child path.
    /// </summary>
    const string Rows = "Canvas/Home/Songs/Scroll View/Content/";

    // The songs server at DataPath: each song is the bundled mp3 cut to 30 s; Velvet_Engine.mp3 is missing.
    HttpListener Serve(string variables = "")
    {
        int port = FreePort();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The truncated bytes are read once, before the thread starts, and every successful
        // request is answered with this same array.
        byte[] song = File.ReadAllBytes(Application.streamingAssetsPath + "/The_Cavalry.mp3").Take(30000).ToArray();
        new Thread(() =>
        {
            // Next returns null once GetContext throws, which happens after disposal stops the
            // listener, and that ends the loop; the for's iterator closes each response after its
            // body is written.
            for (HttpListenerContext c; (c = Next(server)) != null; c.Response.Close())
            {
                // Only a path ending in Velvet_Engine.mp3 gets 404 with an empty body; every other
                // path, inside /songs/ or not, gets the clip.
                c.Response.StatusCode = c.Request.Url.AbsolutePath.EndsWith("Velvet_Engine.mp3") ? 404 : 200;
                if (c.Response.StatusCode == 200) c.Response.OutputStream.Write(song, 0, song.Length);
            }
        }) { IsBackground = true }.Start();
        string file = Path.Combine(dataPath, "remote.csv");
        // variables is appended verbatim after the DataPath row, so callers pass whole Key,Value
        // lines that end in a newline, such as UnlockAllSongs,1.
        File.WriteAllText(file, "Key,Value\nDataPath,http://127.0.0.1:" + port + "/songs/\n" + variables);
        // The game reads its remote variables from this path, so the launch that should see this
        // server must come after Serve.
        Environment.SetEnvironmentVariable("GAME_REMOTE_VARIABLES", file);
        return server;
    }

    static HttpListenerContext Next(HttpListener server)
    {
        // Any exception, including the one from a stopped listener, counts as the end of requests.
        try { return server.GetContext(); } catch (Exception) { return null; }
    }

    [Fact]
    public void HomeShowsSongTabsMusicBoardAndGifts()
    {
        // The callback seeds prefs before the scene loads: five earlier plays, an hourly gift last
        // taken an hour ago, and two best scores.
        LaunchHome(() =>
        {
            PlayerPrefs.SetInt("PlayCount", 5);
            PlayerPrefs.SetString("hourly_gift_time", DateTime.Now.AddHours(-1).ToString("o"));
            CoreData.SetBestScore(120, "The_Cavalry.mp3");
            CoreData.SetBestScore(80, "Neon_Harbour.mp3");
        });
        Host.Wait(1);
        Assert.Equal("First Gallop", Text("Canvas/Home/Song"));
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        Assert.True(HomeManager.instance.diskAnim[0].isPlaying);
        Assert.NotNull(Host.Find("Canvas/RateUs(Clone)"));
        // The hour since the last hourly gift has passed, so the gift button reads FREE.
        Assert.Equal("FREE", Text("Canvas/Home/Gift/Text"));
        Assert.NotEqual(-450f, Host.Find("Canvas/Home/Gift").transform.localPosition.x);

        Assert.NotNull(Host.Find("Canvas/DailyGift(Clone)/Day1/Today"));
        Click("Canvas/DailyGift(Clone)/Claim");
        Host.Wait(1);
        Click("Canvas/Home/DailyGift");
        Host.Frame();
        // Reopening the gift popup on the same day must leave Claim unclickable, so Host.Click
        // reports false.
        Assert.False(Host.Click("Canvas/DailyGift(Clone)/Claim"));
        // 25 is the 15 gems a fresh save shows (see StartTests) plus what the day-one claim adds.
        Assert.Equal("25", Text("Canvas/Top/Gems"));

        // Each pair is a menu button and the panel it must open. Themes opens the Balls panel, and
        // the Home panel exists only while Home is the chosen tab.
        foreach (var (button, tab) in new[] { ("Balls", "Balls"), ("Themes", "Balls"), ("Achievements", "Achievements"), ("Settings", "Settings"), ("Home", "Home") })
        {
            Click("Canvas/Menu/" + button);
            Assert.NotNull(Host.Find("Canvas/" + tab));
            Assert.Equal(tab == "Home", Host.Find("Canvas/Home") != null);
        }

        Click("Canvas/Home/LeaderBoard");
        Host.Frame();
        // The expected 200 equals the seeded best scores 120 and 80 added together.
        Assert.Equal("200", Text("Canvas/LeaderBoard(Clone)/YourScore"));

        Click("Canvas/Home/HowTo");
        Assert.Equal("How to play", Text("Canvas/Tips(Clone)/Page2"));
        Click("Canvas/Tips(Clone)/Close");
        Assert.NotNull(Host.Find("Canvas/Home"));
        Click("Canvas/Home/HowTo");
        // Switching tab while the tips popup is open still takes effect, so Home is gone once the
        // popup closes.
        Click("Canvas/Menu/Achievements");
        Click("Canvas/Tips(Clone)/Close");
        Assert.Null(Host.Find("Canvas/Home"));
        Click("Canvas/Menu/Home");
        Click("Canvas/Home/Event");
        Assert.NotNull(Host.Find("Canvas/EasterEvent(Clone)"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SongListSellsUnlocksImportsPreviewsAndScrolls()
    {
        using (Serve())
        {
            LaunchHome();
            // The locked song costs 150, and with the 15 starting gems the shop asks for 135 more.
            Assert.Equal("150", Text(Rows + "Locked(Clone)/Price"));

            Click(Rows + "Locked(Clone)");
            Host.Frame();
            Assert.Equal("You need 135 more gems", Text("Canvas/Shop(Clone)/NeedMore"));
            // 200 gems minus the 150 price leaves the 50 checked below, and the bought song
            // becomes the second opened row.
            Host.Run(() => CoreData.instance.SetDiamonds(200));
            Click(Rows + "Locked(Clone)");
            Host.Frame();
            Assert.Equal("50", Text("Canvas/Top/Gems"));
            Assert.Equal("Neon Harbour", Text(Rows + "Opened(Clone)#1/Name"));
            Assert.True(Recorded("item_buy item_type=SONG item_name=Neon Harbour item_value=-150"));
            Assert.True(Recorded("[AppsFlyer] lvup_2"));

            // The Video row unlocks its song through a rewarded ad, and that song lands as the
            // third opened row.
            Click(Rows + "Video(Clone)");
            Assert.True(Recorded("reward=UNLOCKSONG"));
            Assert.Equal("Morning Tide", Text(Rows + "Opened(Clone)#2/Name"));

            // While the preview loads, only its own row shows Loading and the first row keeps
            // Play; after a second the clip is playing.
            Click(Rows + "Opened(Clone)#2/Music/Play");
            Assert.NotNull(Host.Find(Rows + "Opened(Clone)#2/Music/Disk/Loading"));
            Assert.NotNull(Host.Find(Rows + "Opened(Clone)/Music/Play"));
            Host.Wait(1);
            Assert.Null(Host.Find(Rows + "Opened(Clone)#2/Music/Disk/Loading"));
            Assert.True(Recorded("load Morning_Tide.mp3") && SuperpoweredSDK.instance.IsPlaying());
            Click(Rows + "Opened(Clone)#2/Music/Pause");
            Host.Wait(1);
            Assert.False(SuperpoweredSDK.instance.IsPlaying());

            Directory.CreateDirectory(dataPath + "/Music");
            // A file in the data folder's Music folder is what the file selector lists as its row.
            File.Copy(Application.streamingAssetsPath + "/The_Cavalry.mp3", dataPath + "/Music/My Tune.mp3");
            Click(Rows + "Button1");
            Host.Frame();
            Click("Canvas/FileSelector(Clone)/Scroll View/Content/Row(Clone)");
            // A greater local y is higher on screen, so the imported Local row must sit above the
            // opened songs.
            Assert.True(Host.Find(Rows + "Local(Clone)").transform.localPosition.y > Host.Find(Rows + "Opened(Clone)").transform.localPosition.y);

            // The Up button shows only once the list is scrolled well down.
            Host.Scroll("Canvas/Home/Songs/Scroll View", 200);
            Assert.Null(Host.Find("Canvas/Home/Songs/Up"));
            // Scrolls add up: 200 is not enough for Up to appear, a further 400 is, and its click
            // brings the list back to the top within half a second.
            Host.Scroll("Canvas/Home/Songs/Scroll View", 400);
            Click("Canvas/Home/Songs/Up");
            Host.Wait(0.5f);
            Assert.Equal(0f, SongList.instance.container.anchoredPosition.y);
            Assert.Null(Host.Find("Canvas/Home/Songs/Up"));
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void StartingASongCopiesOrDownloadsItThenOpensTheGame()
    {
        // UnlockAllSongs,1 opens every row, so the downloaded and missing songs can be started
        // without buying them.
        using (Serve("UnlockAllSongs,1\n"))
        {
            LaunchHome();
            // Deleting the data copy forces the Play button to obtain the tutorial song again.
            File.Delete(dataPath + "/The_Cavalry.mp3");
            Click("Canvas/Home/Play");
            Host.Wait(2);
            Assert.Equal("Game", Host.ActiveScene);
            Assert.True(File.Exists(dataPath + "/The_Cavalry.mp3"));
            // 90 s is the full bundled length rather than the server's cut clip, so the song was
            // restored by copying.
            Assert.Equal(90f, SuperpoweredSDK.instance.musicLength);

            Host.Quit();
            Launch();
            // The server answers 404 for this row's file, so the fader message starts with the
            // status, the game stays on Home and the current song is unchanged.
            Click(Rows + "Opened(Clone)#4");
            Host.Wait(1);
            Assert.StartsWith("404", Text("SceneFader/Message"));
            Assert.Equal("Home", Host.ActiveScene);
            Assert.Equal("The_Cavalry.mp3", CoreData.instance.GetCurrentSong().path);

            // A preview that cannot be had puts its row back to Play.
            Click(Rows + "Opened(Clone)#4/Music/Play");
            Host.Wait(1);
            Assert.NotNull(Host.Find(Rows + "Opened(Clone)#4/Music/Play"));
            Assert.Null(Host.Find(Rows + "Opened(Clone)#4/Music/Disk/Loading"));

            // This row's song comes from the server: its length is that of the cut clip and the
            // file is saved to the data folder.
            Click(Rows + "Opened(Clone)#2");
            Host.Wait(2);
            Assert.Equal("Game", Host.ActiveScene);
            Assert.Equal("Neon Harbour", CoreData.instance.GetCurrentSong().name);
            Assert.Equal(30.024f, SuperpoweredSDK.instance.musicLength);
            Assert.True(File.Exists(dataPath + "/Neon_Harbour.mp3"));
            Assert.Empty(Host.Errors);
        }
    }
}
