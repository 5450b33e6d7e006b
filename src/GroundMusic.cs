using System.Collections;
using UnityEngine;

/// <summary>
/// Music of the Home scene: the current song, or a song previewed from the list. A catalogue song
/// missing on the device is copied or downloaded first.
/// </summary>
public class GroundMusic : MonoBehaviour
{
    public float fadeTime = 0.5f;
    Coroutine musicCoroutine;

    public void PlayMusic()
    {
        Play(CoreData.instance.GetCurrentSong(), null);
    }

    public void PlayMusicOnline(string songId)
    {
        AnalyticHelper.PreviewSong_Click(songId);
        Item item;
        if (RemoteFilesData.instance.IsLocalSong(songId))
        {
            item = RemoteFilesData.instance.localSongList[songId];
        }
        else
        {
            item = RemoteFilesData.instance.songList[songId];
        }
        // The row that asked for the preview has just set its spinner as loadingImg.
        Play(item, SongItem.loadingImg);
    }

    public void StopMusic(bool smooth = true)
    {
        if (musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
        }
        if (SongItem.loadingImg != null)
        {
            SongItem.loadingImg.SetActive(false);
        }

        if (smooth)
        {
            SuperpoweredSDK.instance.SmoothStop(fadeTime);
        }
        else
        {
            SuperpoweredSDK.instance.PauseMusic();
        }
    }

    void Play(Item item, GameObject loading)
    {
        if (musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
        }
        musicCoroutine = StartCoroutine(LoadAndPlay(item, loading));
    }

    IEnumerator LoadAndPlay(Item item, GameObject loading)
    {
        if (loading != null)
        {
            loading.SetActive(true);
        }
        // The row that asked turns to Pause after this call, before a failure can turn it back.
        yield return null;

        string path = item.path;
        // Imported songs play from the player's own file; catalogue songs from the data folder.
        if (!RemoteFilesData.instance.IsLocalSong(item.path))
        {
            bool download = RemoteFilesData.instance.IsNewData(item.path);
            if (download)
            {
                RemoteFilesData.instance.PrepareRemoteData(item.path);
            }

            while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY)
            {
                if (RemoteFilesData.instance.currentFileStatus == FILE_DATA_STATUS.ERROR || (download && RemoteFilesData.instance.GetError() != null))
                {
                    LoadFailed(loading);
                    yield break;
                }
                yield return null;
            }
            path = RemoteFilesData.LocalPath(item.path);
        }

        SuperpoweredSDK.instance.LoadMusic(path);
        float waitUntil = Time.time + Util.MUSIC_LOAD_TIMEOUT;
        while (!SuperpoweredSDK.instance.IsReady())
        {
            if (Time.time >= waitUntil)
            {
                LoadFailed(loading);
                yield break;
            }
            yield return null;
        }

        if (loading != null)
        {
            loading.SetActive(false);
        }

        if (!Configuration.instance.MusicIsOn())
        {
            SuperpoweredSDK.instance.SetVolume(0);
        }
        else
        {
            SuperpoweredSDK.instance.SetVolume(1);
        }
        SuperpoweredSDK.instance.SetPosition(item.startTime, false);
        SuperpoweredSDK.instance.SmoothPlay(fadeTime);
    }

    // Hides the spinner and puts the playing row back to Play.
    void LoadFailed(GameObject loading)
    {
        if (loading != null)
        {
            loading.SetActive(false);
        }
        Animation disk = SongItem.diskAnimPlaying;
        if (disk != null)
        {
            disk.Stop();
            SongItem.diskAnimPlaying = null;
            if (disk.transform.parent.Find("Pause") != null)
            {
                disk.transform.parent.Find("Pause").gameObject.SetActive(false);
                disk.transform.parent.Find("Play").gameObject.SetActive(true);
            }
        }
    }
}
