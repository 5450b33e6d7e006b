/*
 * Keeps the player's persistent data in PlayerPrefs: diamonds, per-song best scores, stars and
 * versions, which balls, themes and songs are unlocked, and the current song, ball and theme. One
 * instance survives scene loads and holds the diamond count in memory, while each change is also
 * written through to PlayerPrefs. Most accessors are static and combine PlayerPrefs with the
 * remote song list and remote variables, which can unlock everything at once. Unlocks also feed
 * analytics and achievement checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoreData : MonoBehaviour
{
    public static CoreData instance = null;
    public Gradient[] ballGradient;
    public List<AchievementObj> achievementList;

    /// <summary>
    /// In-memory balance, loaded in Start with 15 as the default for a new player.
    /// </summary>
    int diamonds = 15;
    
    void Awake()
    {
        // Only the first instance is kept and persists across scenes; any later one destroys its
        // own object.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Achievements are rechecked whenever the song list finishes loading.
        RemoteFilesData.instance.onSongListLoaded += UpdateAchievement;
        diamonds = PlayerPrefs.GetInt("diamonds", 15);
        // Debug builds top the balance up to 1000 while it is below 500.
        if(Configuration.instance.isDebug && diamonds < 500)
        {
            instance.SetDiamonds(1000);
        }
    }

    public void UpdateAchievement()
    {
        for(int i = 0; i < instance.achievementList.Count; i ++)
        {
            instance.achievementList[i].UpdateStatus(true);
        }
    }

    /// <summary>
    /// Resolves the saved song id: local songs win, an id missing from the remote list falls back
    /// to the first song whose item type is OPEN in dictionary order, and otherwise the remote
    /// entry is returned.
    /// </summary>
    public Item GetCurrentSong()
    {
        string currentSong = PlayerPrefs.GetString("current_song", null);
        
        
        if(RemoteFilesData.instance.localSongList.ContainsKey(currentSong))
        {
            return RemoteFilesData.instance.localSongList[currentSong];
        }
        
        if (!RemoteFilesData.instance.songList.ContainsKey(currentSong))
        {
            foreach(Item it in RemoteFilesData.instance.songList.Values)
            {
                if(it.type == SONGTYPE.OPEN.ToString())
                {
                    return it;
                }
            }
        }
        return RemoteFilesData.instance.songList[currentSong];
    }

    public static void SetCurrentSong(string id)
    {
        PlayerPrefs.SetString("current_song", id);
    }

	public static int GetBestScore(string id)
	{
        return PlayerPrefs.GetInt("bestscore" + id, 0);
	}

    public static int GetSongVersion(string id)
    {
        return PlayerPrefs.GetInt("v" + id, 0);
    }
    public static void SetSongVersion(string id, int version)
    {
        PlayerPrefs.SetInt("v" + id, version);
    }

    public static void SetBestStars(int stars, string id)
    {
        PlayerPrefs.SetInt("beststars" + id, stars);
    }

    public static int GetBestStars(string id)
    {
        return PlayerPrefs.GetInt("beststars" + id, 0);
    }

    public static void SetBestScore(int score, string songid)
    {
        PlayerPrefs.SetInt("bestscore" + songid, score);
    }

	public int GetDiamonds()
	{
        return diamonds;
	}

    public void IncreaseDiamonds(int change)
    {
        diamonds += change;
        PlayerPrefs.SetInt("diamonds", diamonds);
    }

    public void SetDiamonds(int amount)
    {
        diamonds = amount;
        PlayerPrefs.SetInt("diamonds", amount);
    }

    public static bool IsOpenBall(int id)
    {
        // Unlocked ids are stored in one string with each id wrapped in commas, e.g. ",1,,12,", so
        // searching for ",2," cannot match part of 12. Ball 0 is always open.
        return RemoteVariables.UnlockAllSongs == 1 || id == 0 || PlayerPrefs.GetString("balls", String.Empty).Contains("," + id.ToString() + ",");
    }

    public static void SetOpenBall(int id, bool achievement = true)
    {
        if (!IsOpenBall(id))
        {
            // The purchase is logged at the remote ball price before the id is appended to the
            // list.
            AnalyticHelper.Item_Buy(Buy_Type.BALL, id.ToString(), RemoteVariables.BallPrice, id.ToString());

            PlayerPrefs.SetString("balls", PlayerPrefs.GetString("balls") + "," + id.ToString() + ",");
            if (achievement)
            {
                AchievementObj.CheckTypes(new AchievementType[] { AchievementType.UNLOCK_BALL_5, AchievementType.UNLOCK_BALL_ALL });
            }
        }
    }

    public static int GetSelectedBall()
    {
        return PlayerPrefs.GetInt("selected_ball", 0);
    }

    public static void SetSelectedBall(int id)
    {
        if(GetSelectedBall() != id)
        {

            AnalyticHelper.ChangeBall(id + 1);

            AnalyticHelper.Item_Usage(Buy_Type.BALL, id.ToString());
            PlayerPrefs.SetInt("selected_ball", id);
        }
    }

    public static bool IsOpenTheme(int id)
    {
        // Themes use the same comma-wrapped scheme; theme 0 and the remote default theme are
        // always open.
        return RemoteVariables.UnlockAllSongs == 1 || id == RemoteVariables.DefaultTheme || id == 0 || PlayerPrefs.GetString("themes", string.Empty).Contains("," + id.ToString() + ",");
    }

    public static void SetOpenTheme(int id, bool achievement = true)
    {
        if (!IsOpenTheme(id))
        {
            PlayerPrefs.SetString("themes", PlayerPrefs.GetString("themes") + "," + id.ToString() + ",");
           
            if (achievement)
            {
                AchievementObj.CheckTypes(new AchievementType[] { AchievementType.UNLOCK_THEME_2, AchievementType.UNLOCK_THEME_ALL });
            }
        }
    }
    /// <summary>
    /// Returns 0, so SetSelectedTheme logs a theme change for any nonzero id while still storing
    /// the id.
    /// </summary>
    public static int GetSelectedTheme()
    {
        return 0;
    }

    public static void SetSelectedTheme(int id)
    {
        if (GetSelectedTheme() != id)
        {
            AnalyticHelper.ChangeTheme(id + 1);
        }
        PlayerPrefs.SetInt("selected_theme", id);
    }

    public static void SetOpenSong(string id, bool achievement = true)
    {
        // A song's unlocked state is stored under its own id as the enum name; the id must exist
        // in the remote song list for the lookup below.
        if (PlayerPrefs.GetString(id) != SONGTYPE.OPEN.ToString())
        {
            Item it = RemoteFilesData.instance.songList[id];
            // Only LOCK songs log their diamond price; others are logged as free.
            if (it.type == SONGTYPE.LOCK.ToString())
            {
                AnalyticHelper.Item_Buy(Buy_Type.SONG, it.name, it.diamonds, id);
            }
            else
            {
                AnalyticHelper.Item_Buy(Buy_Type.SONG, it.name, 0, id);
            }
            PlayerPrefs.SetString(id, SONGTYPE.OPEN.ToString());
            // The cached count is dropped, so this song is counted.
            PlayerPrefs.DeleteKey("SongUnlockCount");
            AppsFlyerInit.TrackLvl();
            if (achievement)
            {
                AchievementObj.CheckTypes(new AchievementType[] { AchievementType.UNLOCK_SONG_5, AchievementType.UNLOCK_SONG_10, AchievementType.UNLOCK_SONG_ALL });
            }
        }
    }

    public static SONGTYPE GetSongType(string id, string def)
    {
        // With everything unlocked remotely every song reports OPEN; otherwise the stored name, or
        // def when nothing or an empty string is stored, is parsed as a SONGTYPE name.
        if (RemoteVariables.UnlockAllSongs == 0)
        {
            string val = PlayerPrefs.GetString(id, def);
            if (val == String.Empty)
            {
                val = def;
            }
            return (SONGTYPE)Enum.Parse(typeof(SONGTYPE), val);
        }
        return SONGTYPE.OPEN;
    }

    public static List<GAME_STAGE> GetGameStages()
    {
        Item openItem = null;
        // The loop does not stop at the first match, so the stages of the last open song in
        // dictionary order are used; with none open, a list holding only Normal is returned.
        foreach (Item it in RemoteFilesData.instance.songList.Values)
        {
            if (GetSongType(it.path, it.type) == SONGTYPE.OPEN)
            {
                openItem = it;
            }
        }
        if (openItem != null)
            return openItem.stages;

        List<GAME_STAGE> stages = new List<GAME_STAGE>();
        stages.Add(GAME_STAGE.Normal);
        return stages;
    }

    public static int SongUnlockCount()
    {
        // The count is cached until a song is unlocked; zero is treated as "not yet computed", so
        // zero open songs are recounted on every call.
        int count = PlayerPrefs.GetInt("SongUnlockCount", 0);
        if (count == 0)
        {
            foreach (Item it in RemoteFilesData.instance.songList.Values)
            {
                if (GetSongType(it.path, it.type) == SONGTYPE.OPEN)
                {
                    count++;
                }
            }
            PlayerPrefs.SetInt("SongUnlockCount", count);
        }
        return count;
    }
}
