/*
 * Wraps the AppsFlyer SDK as a persistent singleton component that initializes the SDK in Start
 * and exposes static helpers for tracking events. Ad, banner and session helpers send a plain
 * event plus a bucketed variant whose suffix comes from GetCountNumber, a per-key counter kept in
 * PlayerPrefs. TrackLvl reports song-unlock milestones and is triggered by the firstopen event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerInit : MonoBehaviour
{
    public string iosAppId;
    public string appsFlyerKey;

    public enum KEY
    {
        lvup,
        video_ads,
        interstitial_ads,
        video_ads_click,
        interstitial_ads_click,

        banner_ad_click,
        firstopen,
        session
    }

    /// <summary>
    /// Empty and never filled here, so every tracked event carries no extra values.
    /// </summary>
    static Dictionary<string, string> param = new Dictionary<string, string>();

    public static AppsFlyerInit instance;


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != null)
        {
            Destroy(this.gameObject);
        }

    }

	void Start ()
    {
        AppsFlyer.setAppsFlyerKey(appsFlyerKey);
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.init(appsFlyerKey);
    }

    public static void TrackEvent(KEY k)
    {
        AppsFlyer.trackRichEvent(k.ToString(), param);

        if(k == KEY.firstopen)
        {
            TrackLvl();
        }
    }

    public static void TrackLvl()
    {
        var unlockCount = CoreData.SongUnlockCount();

        // Counts up to 10 report exactly, such as "lvup_7". Above that, only two milestones
        // report: with 30 songs, 28 unlocks gives "lvup_maxminus2" and 30 gives "lvup_max"; other
        // counts send nothing.
        if(unlockCount <= 10)
        {
            AppsFlyer.trackRichEvent("lvup_" + unlockCount.ToString(), param);
        }
        else if (unlockCount == RemoteFilesData.instance.songList.Count-2)
        {
            AppsFlyer.trackRichEvent("lvup_maxminus2", param);
        }
        else if (unlockCount == RemoteFilesData.instance.songList.Count)
        {
            AppsFlyer.trackRichEvent("lvup_max", param);

        }
    }

    public static void TrackAd(KEY k)
    {
        AppsFlyer.trackRichEvent(k.ToString(), param);
        AppsFlyer.trackRichEvent(k.ToString() + "_" + GetCountNumber(k.ToString(), 5,15), param);
    }

    public static void TrackAdBanner(KEY k)
    {
        AppsFlyer.trackRichEvent(k.ToString(), param);
        AppsFlyer.trackRichEvent(k.ToString() + "_" + GetCountNumber(k.ToString(), 5, 5), param);
    }

    public static void TrackSession()
    {
        AppsFlyer.trackRichEvent(KEY.session.ToString() + "_" + GetCountNumber(KEY.session.ToString(),5,15), param);
    }

    /// <summary>
    /// Increments and saves the counter on every call, then buckets it. Non-session keys round up
    /// to a multiple of N: with N=5 and max=15, call 7 gives (7+4)/5*5 = 10, calls 2-5 give "5",
    /// 11-15 give "15", and 16 onward give "N". The first call always returns "1". Session counts
    /// are reported raw up to max, then as "N". Banner uses max=5, so its calls 2-5 give "5" and
    /// later ones "N".
    /// </summary>
    public static string GetCountNumber(string k,int N = 5,int max = 15)
    {
        int value = PlayerPrefs.GetInt("COUNT_"+ k, 0);
        
        value++;
        PlayerPrefs.SetInt("COUNT_" + k, value);
        if (value > 1)
        {
            if(k == KEY.session.ToString())
            {
                if(value > max)
                {
                    return "N";
                }
            }
            else
            {
                if (value > max)
                {
                    return "N";
                }
                value = (value + N - 1) / N * N;
            }
        }

        return value.ToString();
    }
}
