/*
 * Loads the song catalogue through RemoteFilesData and checks the parsed songs and the
 * current-song choice in CoreData. The first test reads the bundled catalogue. The second writes a
 * saved one into the test's data folder and reads it under a German culture, where the decimal
 * separator is a comma.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class CatalogueTests : GameTest
{
    [Fact]
    public void BundledCatalogueGivesSongsWithTypesAndStagesAndFirstOpenSongIsCurrent()
    {
        // Both components sit on one object created before LoadConfigData, so their instances
        // exist when the catalogue is read.
        Host.Run(() => new GameObject("Data", typeof(RemoteFilesData), typeof(CoreData)));

        RemoteFilesData.instance.LoadConfigData();

        Item cavalry = RemoteFilesData.instance.songList["The_Cavalry.mp3"];
        Assert.Equal("OPEN", cavalry.type);
        Assert.Equal(120f, cavalry.bmp);
        Assert.Equal(new[] { GAME_STAGE.Normal, GAME_STAGE.Stretch, GAME_STAGE.Timing, GAME_STAGE.Aiming, GAME_STAGE.Relax }, cavalry.stages);
        Item locked = RemoteFilesData.instance.songList["Neon_Harbour.mp3"];
        Assert.Equal("LOCK", locked.type);
        Assert.Equal(150, locked.diamonds);
        Assert.Equal("VIDEO", RemoteFilesData.instance.songList["Morning_Tide.mp3"].type);
        Assert.Equal("The_Cavalry.mp3", CoreData.instance.GetCurrentSong().path);

        CoreData.SetCurrentSong("Neon_Harbour.mp3");
        Assert.Equal("Neon Harbour", CoreData.instance.GetCurrentSong().name);
        // A path missing from the catalogue falls back to the first open song.
        CoreData.SetCurrentSong("Gone.mp3");
        Assert.Equal("The_Cavalry.mp3", CoreData.instance.GetCurrentSong().path);
    }

    // A phone set to a language that writes 0,5 reads the dotted numbers as written; empty cells keep the defaults.
    [Fact]
    public void SavedCatalogueIsReadTheSameOnACommaLocaleAndEmptyCellsKeepTheDefaults()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Song A leaves BMP and Diamonds empty and gets the defaults 100 and 50; its 0.5 start
            // time must stay a half rather than becoming 5 under the comma culture.
            File.WriteAllText(Path.Combine(dataPath, "songconfig.csv"), "Path,Name,BMP,StartTime,Diamonds,Type,Normal\nA.mp3,A,,0.5,,LOCK,1\nB.mp3,B,95.5,0,0,OPEN,1\n");
            Host.Run(() => new GameObject("Data", typeof(RemoteFilesData), typeof(CoreData)));
            Configuration.SetDataVersion("1.1.0");

            RemoteFilesData.instance.LoadConfigData();

            Item a = RemoteFilesData.instance.songList["A.mp3"];
            Assert.Equal(100f, a.bmp);
            Assert.Equal(0.5f, a.startTime);
            Assert.Equal(50, a.diamonds);
            Assert.Equal(95.5f, RemoteFilesData.instance.songList["B.mp3"].bmp);
        }
        finally
        {
            // Restored in finally so a failing assert doesn't leave the comma culture to later
            // tests.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
