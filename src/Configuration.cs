using System;
using UnityEngine;

/// <summary>
/// Persistent singleton with the run's flags and the settings kept in PlayerPrefs. It starts the
/// remote variables load and reports the sessions.
/// </summary>
public class Configuration : MonoBehaviour
{
    public static Configuration instance = null;

    public bool isTutorial = false;
    public bool isDebug = false;
    public bool showFacebookLogin = true;
    public bool gameloaded = false;
    public float playDuration = 0;

    public bool activeABTest = false;
    public string abTestName = string.Empty;

    LOCATION_NAME currentLocation = LOCATION_NAME.LOADING_GAME;
    DateTime sessionStart;

    void Awake()
    {
        // First instance wins and survives scene loads, like CoreData.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            StartCoroutine(RemoteVariables.Load());
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        if (instance != this)
        {
            return;
        }
        sessionStart = DateTime.Now;
        // The last session's numbers were stored when the app paused or quit.
        AnalyticHelper.End_Session();
        AnalyticHelper.Start_Session();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveSession();
            PlayerPrefs.Save();
        }
    }

    void OnApplicationQuit()
    {
        SaveSession();
    }

    void SaveSession()
    {
        PlayerPrefs.SetFloat("Session_Duration", (float)(DateTime.Now - sessionStart).TotalSeconds);
        PlayerPrefs.SetFloat("Session_Play", playDuration);
    }

    public bool MusicIsOn()
    {
        return PlayerPrefs.GetInt("music_on", 1) == 1;
    }

    public bool SoundIsOn()
    {
        return PlayerPrefs.GetInt("sound_on", 1) == 1;
    }

    public void SetCurrentLocation(LOCATION_NAME name, bool fire = true)
    {
        currentLocation = name;
        if (fire)
        {
            AnalyticHelper.Screen(name);
        }
    }

    public LOCATION_NAME GetCurrentLocation()
    {
        return currentLocation;
    }

    /// <summary>
    /// "" until the touch tip is first shown, then "ON", and "OFF" once the player has learnt it.
    /// </summary>
    public static string GetWrongPlay()
    {
        return PlayerPrefs.GetString("wrong_play", string.Empty);
    }

    public static void SetWrongPlay(string value)
    {
        PlayerPrefs.SetString("wrong_play", value);
    }

    public static string GetDataVersion()
    {
        return PlayerPrefs.GetString("data_version", RemoteVariables.DefaultDataVersion);
    }

    public static void SetDataVersion(string version)
    {
        PlayerPrefs.SetString("data_version", version);
    }

    public static string GetLanguageVersion()
    {
        return PlayerPrefs.GetString("language_version", RemoteVariables.DefaultLanguageVersion);
    }

    public static void SetLanguageVersion(string version)
    {
        PlayerPrefs.SetString("language_version", version);
    }

    public static bool IntroIsOn()
    {
        return PlayerPrefs.GetInt("intro", 1) == 1;
    }

    public static void SetIntroOff()
    {
        PlayerPrefs.SetInt("intro", 0);
    }

    public static bool FreeAddSongIsOn()
    {
        return PlayerPrefs.GetInt("free_add_song", 1) == 1;
    }

    /// <summary>
    /// The A/B group is drawn once and kept, so a player stays in the same group.
    /// </summary>
    public static bool IsABTestNew()
    {
        if (!PlayerPrefs.HasKey("ab_test_new"))
        {
            PlayerPrefs.SetInt("ab_test_new", UnityEngine.Random.Range(0, 2));
        }
        return PlayerPrefs.GetInt("ab_test_new", 0) == 1;
    }

    /// <summary>
    /// The first call stores the current time, so the first hourly gift comes 30 minutes later.
    /// </summary>
    public static string GetHourlyGiftTime()
    {
        if (!PlayerPrefs.HasKey("hourly_gift_time"))
        {
            PlayerPrefs.SetString("hourly_gift_time", DateTime.Now.ToString("o"));
        }
        return PlayerPrefs.GetString("hourly_gift_time", string.Empty);
    }
}
