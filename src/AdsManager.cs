using UnityEngine;

/// <summary>
/// Persistent singleton in front of the ad network: banner, interstitial and rewarded videos, and
/// the reward handed on once a video has been watched to the end.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    public bool bannerShown;

    float savedVolume;

    void Awake()
    {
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

    /// <summary>
    /// The no-ads pack (4) and the VIP pack (5) turn off banners and interstitials, not rewarded
    /// videos, which the player asks for.
    /// </summary>
    static bool IsNoAds()
    {
        return PlayerPrefs.GetInt("noads", 0) == 1 || PlayerPrefs.GetInt("vip", 0) == 1;
    }

    public void LoadBanner()
    {
        if (IsNoAds())
        {
            return;
        }
        bannerShown = true;
        AdNetwork.ShowBanner(() =>
        {
            AnalyticHelper.Bad(Click_Impression.impression);
        });
    }

    public void RequestInterstitialVideo()
    {
        if (IsNoAds())
        {
            return;
        }
        AdNetwork.ShowInterstitial(() =>
        {
            AnalyticHelper.Fad(Click_Impression.impression);
        });
    }

    /// <summary>
    /// source is the song row to open for UNLOCKSONG from the song list; without it the result
    /// screen's next song is unlocked. muteMusic silences the music under the video and brings it
    /// back when the video ends.
    /// </summary>
    public void ShowRewardAds(VIDEOREWARD type, Transform source = null, bool muteMusic = false)
    {
        if (muteMusic)
        {
            savedVolume = SuperpoweredSDK.instance.GetVolume();
            SuperpoweredSDK.instance.SetVolume(0);
        }

        AdNetwork.ShowRewardedVideo(() =>
        {
            AnalyticHelper.Rad(Click_Impression.impression, type);
        }, () =>
        {
            if (muteMusic)
            {
                SuperpoweredSDK.instance.SetVolume(savedVolume);
            }
            GiveReward(type, source);
        });
    }

    void GiveReward(VIDEOREWARD type, Transform source)
    {
        switch (type)
        {
            case VIDEOREWARD.UNLOCKBALL:
                BallList.instance.UnlockBall();
                break;
            case VIDEOREWARD.UPLOADSONG:
                SongList.instance.PrepareShowFileSelector();
                break;
            case VIDEOREWARD.UNLOCKSONG:
                if (source != null)
                {
                    SongList.instance.OpenSong(source);
                }
                else
                {
                    UIController.ui.gameover.GetComponent<GameCompletedUI>().UnlockedVideo();
                }
                break;
            case VIDEOREWARD.X2DIAMOND:
                UIController.ui.gameover.GetComponent<GameCompletedUI>().X2DiamondFinish();
                break;
            case VIDEOREWARD.CONTINUE:
                GameController.c.GameContinue(SONG_PLAY_COST.Video);
                UIController.ui.continueui.SetActive(false);
                break;
        }
    }
}
