using UnityEngine;
using Xunit;

public class CatalogueTests : GameTest
{
    [Fact]
    public void BundledCatalogueGivesSongsWithTypesAndStagesAndFirstOpenSongIsCurrent()
    {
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
        CoreData.SetCurrentSong("Gone.mp3");
        Assert.Equal("The_Cavalry.mp3", CoreData.instance.GetCurrentSong().path);
    }
}
