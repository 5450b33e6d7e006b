/*
 * Tests importing mp3 files from the data folder's Music folder into the Home song list.
 * LaunchHomeWithSongs puts two copies of the bundled song, named Alpha and Beta, in place before
 * launch. Import clicks an import button, waits, picks a file selector row and waits again. The
 * tests check how each import is paid for, where Local rows sit, removal through the details
 * popup, the saved songlocal.csv, and what a row whose file was deleted does.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ImportTests : GameTest
{
    const string List = "Canvas/Home/Songs/Scroll View/Content/";

    string Song(string name)
    {
        return Path.Combine(dataPath, "Music", name + ".mp3");
    }

    // Two mp3 files on the card, then a later launch, which opens Home.
    void LaunchHomeWithSongs()
    {
        Directory.CreateDirectory(Path.Combine(dataPath, "Music"));
        File.Copy(Path.Combine(Application.streamingAssetsPath, "The_Cavalry.mp3"), Song("Alpha"));
        File.Copy(Path.Combine(Application.streamingAssetsPath, "The_Cavalry.mp3"), Song("Beta"));
        // Both files must exist before launch so the file selector can later list them as
        // Row(Clone) and Row(Clone)#1.
        LaunchHome();
    }

    void Import(string button, string row)
    {
        Click(List + button);
        Host.Wait(1);
        Click("Canvas/FileSelector(Clone)/Scroll View/Content/" + row);
        Host.Wait(1);
    }

    [Fact]
    public void ImportsArePaidAsChosenListedFirstRemovedAndReadBack()
    {
        LaunchHomeWithSongs();
        Click(List + "Video(Clone)");
        Import("Button1", "Row(Clone)");
        Assert.True(Recorded("LocalSong_Add Type=Free"));
        // The song unlocked before the import keeps a single row.
        Assert.Single(Host.Find(List.TrimEnd('/')).transform.Cast<Transform>(), row => row.gameObject.activeSelf && row.Find("Name") != null && row.Find("Name").GetComponent<Text>().text == "Morning Tide");
        // Still the starting 15 gems, because the import through Button1 was free.
        Assert.Equal(15, CoreData.instance.GetDiamonds());
        // The saved list stores each imported file's path Base64-encoded.
        Assert.Contains(Util.Base64Encode(Song("Alpha")), File.ReadAllText(Path.Combine(dataPath, "songlocal.csv")));

        // Past the videos' allowance and with gems enough, the next one costs gems.
        RemoteVariables.Video_LocalSong = 0;
        // BuidListNew rebuilds the rows so the import buttons follow the new allowance and
        // balance; going from 60 to 10 gems shows this import cost 50.
        Host.Run(() => { CoreData.instance.SetDiamonds(60); SongList.instance.BuidListNew(); });
        Import("Button3", "Row(Clone)#1");
        Assert.True(Recorded("LocalSong_Add Type=Diamond"));
        Assert.Equal(10, CoreData.instance.GetDiamonds());
        Assert.Equal("Beta", Text(List + "Local(Clone)/Name"));
        // The newest import, Beta, takes the first Local row, above the opened songs.
        Assert.True(Host.Find(List + "Local(Clone)").transform.localPosition.y > Host.Find(List + "Opened(Clone)").transform.localPosition.y);

        Click(List + "Local(Clone)/Details");
        Assert.Equal(Song("Beta"), Text("Canvas/SongDetails(Clone)/Path"));
        Click("Canvas/SongDetails(Clone)/Remove");
        Host.Quit();
        // After Beta is removed, a relaunch reads back only Alpha's row.
        Launch();
        Assert.Equal("Alpha", Text(List + "Local(Clone)/Name"));
        Assert.Null(Host.Find(List + "Local(Clone)#1"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ARowWhoseFileIsGoneShowsItsPathAndAPresentOnePlays()
    {
        LaunchHomeWithSongs();
        Import("Button1", "Row(Clone)");
        Import("Button2", "Row(Clone)#1");
        Assert.True(Recorded("LocalSong_Add Type=Video"));
        // Alpha was imported first, so after Beta's import it is the second Local row, the one
        // clicked next.
        File.Delete(Song("Alpha"));

        Click(List + "Local(Clone)#1");
        Host.Wait(1);
        Assert.Equal("Home", Host.ActiveScene);
        Assert.Contains(Song("Alpha"), Text("Canvas/MessagePopup(Clone)/Message"));
        Assert.StartsWith(LocalizationManager.instance.GetLocalizedValue("MISSING_SONG_FILE"), Text("Canvas/MessagePopup(Clone)/Message"));

        Click(List + "Local(Clone)");
        // Beta's file is still on disk, so its row loads the song and opens the game.
        Host.Wait(3);
        Assert.Equal("Game", Host.ActiveScene);
        Assert.True(Recorded("load Beta.mp3"));
        Assert.Empty(Host.Errors);
    }
}
