/*
 * Reports gameplay, ad, purchase, session and tutorial events to Unity Analytics and Firebase
 * Analytics, and forwards ad and session counts to AppsFlyerInit. Most helpers build a parameter
 * dictionary, often starting from GetDefaultParam, then pass it to the private LogEvent. LogEvent
 * sends each event to Unity Analytics at once but holds the Firebase copy in the static queueData
 * until CoreUser reports Firebase as ready, then flushes the whole queue in arrival order. Some
 * older helpers call Analytics.CustomEvent directly and never reach Firebase. Event names come
 * from enum ToString calls, so renaming an enum member changes the name that is reported.
 */
using System;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Analytics;
/// <summary>
/// Each member's name is sent as the event name through ToString in ButtonClick, FireEvent and the
/// other helpers, so the spelling is the reported name.
/// </summary>
public enum FIRE_EVENT
{
    Rank_View_Song,
    Rank_View_Theme,
    Rank_View_Ball,
    Purchase_View,
    Special_View,
    Purchase_Click,
    Rate_Popup_Click,
    Radio_Play,
    Radio_Play_Song,
    Change_Ball,
    Change_Theme,
    PreviewSong,
    Play_Start,
    Play_Gameover,
    Play_Revival,
    Daily_Reward_View,
    Special_Offer_View,
    Special_Offer_Click,
    Item_Free_View,
    LocalSong_View,
    LocalSong_Select,
    LocalSong_Add,
    VIP_View,
    VIP_Click,
    Facebook_Login,
    Daily_Reward_New_View,
    Video_Reward_View,
    Video_Reward_Success,
    Free_View,
    About_View,
    Share_Click,
    Notifications_Click,
    Theme_View,
    Theme_Select,
    Tutorial_1_5_view,
    Tutorial_2_view,
    ExitButton_Click,
    Gift_Click,
    Review_Fail,

    VIDEOREWARD_LOSE_REVIVAL,
    VIDEOREWARD_LOSE_RETRY,
    VIDEOREWARD_COLLECTSONG,
    VIDEOREWARD_COLLECTPOWER,
    VIDEOREWARD_SKIN,
    VIDEOREWARD_SPECIALOFFERCARD,

    Facebook_Share,
    Wrong_Play,
    Wrong_Play_Fixed,
    Button_Settings,
    Button_Tips,
    Button_DailyReward,
    Button_Share,
    First_Open_Game,
    CONTINUE_GAME,
}

/// <summary>
/// Sent as the "Type" value of the Facebook_Login event, again through ToString.
/// </summary>
public enum LOGIN_TYPE
{
    login,logout,Existing_User,New_User
}

public class AnalyticHelper
{
    public static void ButtonClick(FIRE_EVENT type)
    {
        Analytics.CustomEvent(type.ToString());
    }

    public static void PreviewSong_Click(string songName)
    {
        Analytics.CustomEvent(FIRE_EVENT.PreviewSong.ToString(), new Dictionary<string, object>() { { "SongName", Util.SongToBoardId(songName) } });
    }

    public static void ChangeBall(int ballid)
    {
        Analytics.CustomEvent(FIRE_EVENT.Change_Ball.ToString(), new Dictionary<string, object>() { { "BallID", ballid } });
    }

    public static void ChangeTheme(int themeid)
    {
        Analytics.CustomEvent(FIRE_EVENT.Change_Theme.ToString(), new Dictionary<string, object>() { { "ThemeID", themeid } });
    }

    public static void FireString(string data)
    {
        AnalyticHelper.LogEvent(data);
    }
    /// <summary>
    /// A null dictionary selects the overload with no parameters, so FireEvent(Play_Start) reports
    /// just the bare event name.
    /// </summary>
    public static void FireEvent(FIRE_EVENT type,Dictionary<string,object> data = null)
    {
        if(data == null) Analytics.CustomEvent(type.ToString());
        else Analytics.CustomEvent(type.ToString(), data);
    }

    public static void FireNotifications(string id)
    {
        Analytics.CustomEvent(FIRE_EVENT.Notifications_Click.ToString(), new Dictionary<string, object>() { { "ID", id } });
    }

    public static void FacebookLogin(LOGIN_TYPE type)
    {
        Analytics.CustomEvent(FIRE_EVENT.Facebook_Login.ToString(), new Dictionary<string, object>() { { "Type", type.ToString() } });
    }

    public static void Rank_View(FIRE_EVENT type, string boardID)
    {
        Analytics.CustomEvent(type.ToString(), new Dictionary<string, object>() { { "SongName", Util.SongToBoardId(boardID) } });
    }

    /// <summary>
    /// Codes 2 and 3 map to "Video" and "Diamond"; every other value, including 1, 0 or negatives,
    /// is reported as "Free".
    /// </summary>
    public static void LocalSongAdd(int type)
    {
        string stype = "Free";
        if (type == 2)
        {
            stype = "Video";
        }
        else if (type == 3)
        {
            stype = "Diamond";
        }
        Analytics.CustomEvent(FIRE_EVENT.LocalSong_Add.ToString(), new Dictionary<string, object>() { { "Type", stype} });
    }

    /// <summary>
    /// The event name joins the enum text, giving "rad_impression" or "rad_click". AppsFlyer gets
    /// video_ads for impressions and video_ads_click for any other value.
    /// </summary>
    public static void Rad(Click_Impression ci, VIDEOREWARD type)
    {
        var temp = GetDefaultParam();
        temp.Add("reward", type.ToString());
        AnalyticHelper.LogEvent("rad_" + ci.ToString(), temp);
        AppsFlyerInit.TrackAd(ci == Click_Impression.impression ? AppsFlyerInit.KEY.video_ads : AppsFlyerInit.KEY.video_ads_click);
    }

    public static void Fad(Click_Impression ci)
    {
        AnalyticHelper.LogEvent("fad_"+ ci.ToString(),GetDefaultParam());
        AppsFlyerInit.TrackAd(ci == Click_Impression.impression ? AppsFlyerInit.KEY.interstitial_ads : AppsFlyerInit.KEY.interstitial_ads_click);
    }

    /// <summary>
    /// Every banner event goes to the analytics services, but only clicks are forwarded to
    /// AppsFlyer.
    /// </summary>
    public static void Bad(Click_Impression ci)
    {
        AnalyticHelper.LogEvent("bad_" + ci.ToString(), GetDefaultParam());
        if(ci == Click_Impression.click)
            AppsFlyerInit.TrackAdBanner(AppsFlyerInit.KEY.banner_ad_click);
    }


    public static void IAP_Impression()
    {
        AnalyticHelper.LogEvent("iap_" + Click_Impression.impression.ToString(), GetDefaultParam(false));
    }


    /// <summary>
    /// Price is passed through as the caller's string, with no parsing or currency handling.
    /// </summary>
    public static void IAP_Click(string pack_id,string pack_name,string price)
    {
        var temp = GetDefaultParam(false);
        temp.Add("item_id", pack_id);
        temp.Add("item_name", pack_name);
        temp.Add("item_price", price);
        AnalyticHelper.LogEvent("iap_" + Click_Impression.click.ToString(),temp);
    }

    /// <summary>
    /// Local songs report only the id "local_song", so their path, name and unlock type are never
    /// sent.
    /// </summary>
    public static void Song(SONG_STATUS st,Item song,float song_time = 0,int count = 0,SONG_PLAY_COST cost = SONG_PLAY_COST.None)
    {
        var temp = GetDefaultParam(false);
        if (!RemoteFilesData.instance.IsLocalSong(song.path))
        {
            temp.Add("song_id", song.path);
            temp.Add("item_name", song.name);
            temp.Add("song_unlock", song.type);

        }
        else
        {
            temp.Add("song_id", "local_song");
        }
        // A song_time of zero or less, the default, leaves the key out entirely.
        if (song_time > 0)
            temp.Add("song_time", song_time);

        // Retry and revival fields are mutually exclusive because each is tied to its own status;
        // the count and cost are sent as strings.
        if(st == SONG_STATUS.song_retry)
        {
            temp.Add("retry_times", count.ToString());
            temp.Add("retry_cost", cost.ToString());
        }


        if (st == SONG_STATUS.song_revival)
        {
            temp.Add("revival_times", count.ToString());
            temp.Add("revival_cost", cost.ToString());
        }
        AnalyticHelper.LogEvent(st.ToString(),temp);
    }

    
    public static void Currency_Income(Income_Type income_type,float income_value)
    {
        var temp = GetDefaultParam(false);
        temp.Add("item_source", income_type.ToString());
        temp.Add("item_value", income_value.ToString());
        AnalyticHelper.LogEvent("currency_income",temp);
    }

    public static void Item_Buy(Buy_Type item_type, string item_name,float item_value,string item_id = null)
    {
        var temp = GetDefaultParam(false);
        temp.Add("item_type", item_type.ToString());
        temp.Add("item_name", item_name);
        // The value is negated to record spending as an outflow, so a purchase worth 50 is logged
        // as "-50".
        temp.Add("item_value", (-item_value).ToString());
        if(!string.IsNullOrEmpty(item_id))
            temp.Add("item_id", item_id);
        AnalyticHelper.LogEvent("item_buy", temp);
    }

    public static void Item_Usage(Buy_Type item_type, string item_name)
    {
        var temp = GetDefaultParam();
        // The enum itself is stored, so Unity Analytics gets the object while Firebase gets its
        // ToString text in LogEvent.
        temp.Add("item_type", item_type);
        temp.Add("item_name", item_name);
        AnalyticHelper.LogEvent("item_usage", temp);
    }

    public static void Tutorial(string name,float total_time = 0,int score = 0,int stars = 0,int revival_times = 0,int retry_times = 0)
    {
        var temp = new Dictionary<string ,object>();
        // Only the finish step carries stats; any other tutorial name is logged with an empty
        // parameter set.
        if(name == "tutorial_finish")
        {
            temp.Add("total_time", total_time);
            temp.Add("score", score);
            temp.Add("stars", stars);
            temp.Add("revival_times",revival_times);
            temp.Add("retry_times", retry_times);
        }
        AnalyticHelper.LogEvent(name, temp);
    }

    public static void Screen(LOCATION_NAME name)
    {
        var temp = new Dictionary<string, object>();
        temp.Add("item_name", name);
        AnalyticHelper.LogEvent("screen", temp);
    }
    public static void Share(Item song)
    {
        var temp = GetDefaultParam();
        temp.Add("song_id", song.path);
        temp.Add("item_name", song.name);
        temp.Add("song_unlock", song.type);
        AnalyticHelper.LogEvent("share", temp);
    }

    public static void ABTest()
    {
        if(Configuration.instance.activeABTest)
        {
            // The suffix marks the variant, so a test named "x" logs "xB" when IsABTestNew is true
            // and "xA" otherwise.
            AnalyticHelper.LogEvent(Configuration.instance.abTestName + (Configuration.IsABTestNew() ? "B" : "A"));
        }
    }

    /// <summary>
    /// Logs the same "session" event name as End_Session; start_time versus end_time tells the two
    /// apart.
    /// </summary>
    public static void Start_Session()
    {
        var temp = GetDefaultParam(false);
        temp.Add("country", SuperpoweredSDK.instance.GetDeviceCountry());
        temp.Add("start_time", DateTime.Now.ToString());
        AnalyticHelper.LogEvent("session", temp);
        AppsFlyerInit.TrackSession();
    }

    public static void End_Session()
    {
        // Logging depends on the stored duration key, and deleting it makes a repeated call log
        // nothing until it is stored again. Session_Play is read but not removed.
        if (PlayerPrefs.HasKey("Session_Duration"))
        {
            float duration = PlayerPrefs.GetFloat("Session_Duration", 0);
            PlayerPrefs.DeleteKey("Session_Duration");
            float play = PlayerPrefs.GetFloat("Session_Play", 0);

            var temp = GetDefaultParam(false);
            temp.Add("country", SuperpoweredSDK.instance.GetDeviceCountry());
            temp.Add("duration", duration.ToString());
            temp.Add("play", play.ToString());
            temp.Add("end_time", DateTime.Now.ToString());
            AnalyticHelper.LogEvent("session", temp);
        }        
    }

    /// <summary>
    /// Callers add their own keys to the returned dictionary, so those keys must not be "location"
    /// when includeScreen is true, because Dictionary.Add throws on duplicates.
    /// </summary>
    public static Dictionary<string, object> GetDefaultParam(bool includeScreen = true)
    {
        var temp = new Dictionary<string, object>();

        if (includeScreen)
            temp.Add("location", Configuration.instance.GetCurrentLocation());

        return temp;
    }

    /// <summary>
    /// Holds events not yet sent to Firebase; it only grows until Firebase reaches READY.
    /// </summary>
    public static List<KeyValuePair<string, Firebase.Analytics.Parameter[]>> queueData = new List<KeyValuePair<string, Parameter[]>>();

    /// <summary>
    /// Every parameter value must be non-null, since ToString is called on each one while building
    /// the Firebase parameters.
    /// </summary>
    static void LogEvent(string name, Dictionary<string, object> param = null)
    {
        Analytics.CustomEvent(name, param);

        // A null or empty param gives a zero-length array, so the Firebase event is still queued,
        // just with no parameters.
        Parameter[] ps = new Parameter[param != null ? param.Count : 0];
        if(param != null && param.Count > 0)
        {
            int count = 0;
            foreach (var item in param)
            {
                ps[count] = new Parameter(item.Key, item.Value.ToString());
                count += 1;
            }
        }

        queueData.Add(new KeyValuePair<string, Parameter[]>(name, ps));
        // While Firebase is not ready the event just stays queued. The first call after it becomes
        // READY sends every held event in order, then clears the list.
        if (CoreUser.firebaseStatus == CoreUser.FirebaseStatus.READY)
        {
            foreach (var item in queueData)
            {
                FirebaseAnalytics.LogEvent(item.Key, item.Value);
            }
            queueData.Clear();
        }
    }
}
