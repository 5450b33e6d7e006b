using System;
using System.Collections;
using System.Text;
using UnityEngine;

public static class Util
{
    public const float MUSIC_LOAD_TIMEOUT = 5f;

    /// <summary>
    /// Opens the prefab Resources/Popups/name on the scene's Canvas.
    /// </summary>
    public static GameObject ShowPopUp(string name)
    {
        GameObject prefab = Resources.Load("Popups/" + name) as GameObject;
        GameObject go = UnityEngine.Object.Instantiate(prefab, GameObject.Find("Canvas").transform);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// func is handed to MessagePopup: 1 goes home on close, 2 shows the game over screen.
    /// </summary>
    public static void ShowMessage(string text, int func = 0)
    {
        ShowPopUp("MessagePopup");
        // MessagePopup keeps its first instance, so the text goes to that one.
        MessagePopup.instance.Set(text, func);
    }

    public static void ShowNeedMore(int amount)
    {
        GameObject go = ShowPopUp("Shop");
        go.GetComponent<Shop>().SetNeedMore(amount);
    }

    /// <summary>
    /// Runs on SceneFader, which is kept across scenes, so it outlives the scene that asked.
    /// </summary>
    public static void GoToGamePlay(string songId)
    {
        SceneFader.instance.StartCoroutine(GoToGamePlay_IE(songId));
    }

    static IEnumerator GoToGamePlay_IE(string songId)
    {
        SceneFader.instance.ShowOverlay();

        string path;
        if (RemoteFilesData.instance.IsLocalSong(songId))
        {
            // The player's own file is played where it lies.
            path = RemoteFilesData.instance.localSongList[songId].path;
        }
        else
        {
            // A song in the package is copied, others are downloaded; either way the status turns
            // READY once the file is saved.
            bool downloading = RemoteFilesData.instance.IsNewData(songId);
            if (downloading)
            {
                RemoteFilesData.instance.PrepareRemoteData(songId);
            }

            while (RemoteFilesData.instance.currentFileStatus != FILE_DATA_STATUS.READY)
            {
                if (RemoteFilesData.instance.currentFileStatus == FILE_DATA_STATUS.ERROR)
                {
                    yield break;
                }
                if (downloading)
                {
                    string error = RemoteFilesData.instance.GetError();
                    if (error != null)
                    {
                        SceneFader.instance.SetError(error);
                        yield break;
                    }
                    SceneFader.instance.SetProgress(RemoteFilesData.instance.GetProgress());
                }
                yield return null;
            }
            path = RemoteFilesData.LocalPath(songId);
        }

        // The song becomes the current one only once its file is there to play.
        CoreData.SetCurrentSong(songId);
        SuperpoweredSDK.instance.LoadMusic(path);
        // A file the player cannot read goes on to the game after a while, which then shows
        // CANT_LOAD_SONG.
        float waitUntil = Time.time + MUSIC_LOAD_TIMEOUT;
        while (!SuperpoweredSDK.instance.IsReady() && Time.time < waitUntil)
        {
            yield return null;
        }
        SuperpoweredSDK.instance.UpdateMusicLength();

        SceneFader.instance.FadeTo("Game");
    }

    /// <summary>
    /// Firebase keys may not hold . # $ [ ] or /, e.g. "My.Song.mp3" becomes "My_Song".
    /// </summary>
    public static string SongToBoardId(string path)
    {
        string id = path.Replace(".mp3", string.Empty);
        foreach (char c in ".#$[]/")
        {
            id = id.Replace(c, '_');
        }
        return id;
    }

    public static string Base64Encode(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string Base64Decode(string data)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(data));
    }

    public static string GetAppUrl()
    {
        return "https://play.google.com/store/apps/details?id=" + Application.identifier;
    }

    /// <summary>
    /// A "Banner" child is the space kept free at the bottom of a list while the banner ad shows.
    /// </summary>
    public static void UpdateBannerContent(Transform content)
    {
        Transform banner = content.Find("Banner");
        if (banner != null)
        {
            banner.gameObject.SetActive(AdsManager.instance.bannerShown);
        }
    }

    /// <summary>
    /// The selected ball's skin, Resources/Balls/id; null for a ball without one.
    /// </summary>
    public static GameObject GetBallHexagon()
    {
        return Resources.Load("Balls/" + CoreData.GetSelectedBall()) as GameObject;
    }

    public static Vector3 SetPositionXY(Vector3 pos, float x, float y)
    {
        pos.x = x;
        pos.y = y;
        return pos;
    }

    public static Vector3 SetPositionX(this Vector3 pos, float x)
    {
        pos.x = x;
        return pos;
    }

    public static Vector3 SetPositionY(this Vector3 pos, float y)
    {
        pos.y = y;
        return pos;
    }

    /// <summary>
    /// Used on scales: x and z are set, y is kept.
    /// </summary>
    public static Vector3 SetPositionXZ_Ratio(Vector3 pos, float x, float z)
    {
        pos.x = x;
        pos.z = z;
        return pos;
    }

    /// <summary>
    /// Pooled effects are kept in the scene; recycling one just hides it until it is used again.
    /// </summary>
    public static void Recycle(this Component component)
    {
        component.gameObject.SetActive(false);
    }
}
