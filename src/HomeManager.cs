/*
 * Runs the home scene. Start shows the home tab, starts the background music and the beat-synced
 * disk animation, and may open the daily gift and rate prompts. The Show methods switch between
 * content tabs through ChangeContentTo. Index 0 is home, 1 is shared by the ball and theme lists,
 * 2 is achievements and 3 is settings. Every Show method except ShowTips returns early while
 * onTransition is set. HomeManager.instance is assigned in Awake so popups such as MessagePopup
 * can call ShowHome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeManager : MonoBehaviour
{
    public static HomeManager instance = null;
    public GameObject homeContainer;
    public BallList ballList;
    public ThemeList themeList;
    public Text songName;
    public GroundMusic groundMusic;

    public GameObject[] bottomButtons, contentTabs;
    /// <summary>
    /// Index into contentTabs of the tab currently shown; it starts at 0, matching the home tab.
    /// </summary>
    int activeId = 0;
    bool onTransition = false;
    public UnityEngine.Animation[] diskAnim;
    Coroutine diskCoroutine;

    public static bool isShowEster = false;
    
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        ShowHome();
        groundMusic.PlayMusic();

        // The daily gift opens on its own only when the intro is off and DailyGift reports an
        // active day (0 or more).
        if (!Configuration.IntroIsOn() && DailyGift.GetActiveDay() >= 0)
        {
            Util.ShowPopUp("DailyGift");
        }

        RateUs.CheckAndOpenRate();
        
        // Any earlier disk coroutine is stopped first so only one beat loop runs at a time.
        if(diskCoroutine != null)
        {
            StopCoroutine(diskCoroutine);
        }
        diskCoroutine = StartCoroutine(DiskPlay());
    }

    IEnumerator DiskPlay()
    {
        Item currentSong = CoreData.instance.GetCurrentSong();
        // Waits until the music is playing or its position has reached the song's start time.
        while (!SuperpoweredSDK.instance.IsPlaying() && SuperpoweredSDK.instance.GetPosition() < currentSong.startTime)
        {
            yield return null;
        }
        // beatTime is seconds per beat: a bmp of 120 gives 0.5 s.
        float beatTime = 60f / currentSong.bmp;
        // The first wait is the elapsed time modulo one beat: position 10.2 with start 10 and 0.5
        // s beats waits 0.2 s. The second wait is one beat less the latency fix and 0.25 s. After
        // that, every disk animation is played once per beat, for as long as the coroutine runs.
        yield return new WaitForSeconds((SuperpoweredSDK.instance.GetPosition() - currentSong.startTime) % beatTime);
        yield return new WaitForSeconds(beatTime - RemoteVariables.FixLatency - 0.25f);
        while (true)
        {
            for (int a = 0; a < diskAnim.Length; a++)
            {
                diskAnim[a].Play();
            }
            yield return new WaitForSeconds(beatTime);
        }
    }

    public void ShowHome_Click()
    {
        if (onTransition)
        {
            return;
        }
        SoundManager.instance.PlayGameButton();

        ShowHome();
    }

    public void ShowHome()
    {
        if (onTransition)
        {
            return;
        }
        TopBar.instance.ToggleDiamond(true);
        Item currentSong = CoreData.instance.GetCurrentSong();
        songName.text = currentSong.name;
        
        // An open Tips popup is destroyed when returning home.
        if (Tips.instance != null)
        {
            Destroy(Tips.instance.gameObject);
        }

        ChangeContentTo(0);
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.HOME);
    }

    public void ShowBallList()
    {
        if (onTransition)
        {
            return;
        }
        SoundManager.instance.PlayGameButton();
        TopBar.instance.ToggleDiamond(true);
        ChangeContentTo(1);
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.BALL_LIST);
    }

    public void ShowThemeList()
    {
        if (onTransition)
        {
            return;
        }
        SoundManager.instance.PlayGameButton();
        TopBar.instance.ToggleDiamond(true);
        ChangeContentTo(1);
    }

    public void ShowAchievement()
    {

        if (onTransition)
        {
            return;
        }
        SoundManager.instance.PlayGameButton();
        TopBar.instance.ToggleDiamond(true);
        ChangeContentTo(2);
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.ACHIEVEMENT);
    }

    public void ShowSettings()
    {
        if (onTransition)
        {
            return;
        }
        SoundManager.instance.PlayGameButton();
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Settings);
        ChangeContentTo(3);
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.SETTINGS);
    }

    public void ShowTips(int style)
    {
        SoundManager.instance.PlayGameButton();
        // A Tips popup is created only when none exists, and the home content is hidden behind it.
        // The location is set to TIPS either way.
        if (Tips.instance == null)
        {
            GameObject go1 = Util.ShowPopUp("Tips");
            homeContainer.SetActive(false);
            go1.GetComponent<Tips>().SetStyle(style);

            if(style == 1)
            {
                AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Tips);
            }
        }
        Configuration.instance.SetCurrentLocation(LOCATION_NAME.TIPS);
    }

    public void ShowDailyGift()
    {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("DailyGift");
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_DailyReward);
    }

    public void ShowLeaderBoard()
    {
        SoundManager.instance.PlayGameButton();

        // show total board
        int scoreYour = 0;
        if(scoreYour == 0)
        {// init total
            foreach (string path in RemoteFilesData.instance.songList.Keys)
            {
                scoreYour += CoreData.GetBestScore(path);
            }
            CoreData.SetBestScore(scoreYour, "Total");
        }        
        LeaderBoardUI.instance.ShowBoard("Total", scoreYour);
    }

    public void Play()
    {
        Util.GoToGamePlay(CoreData.instance.GetCurrentSong().path);
        groundMusic.StopMusic(false);
    }

    /// <summary>
    /// Deactivates the old tab before activating the new one; with the same index it just makes
    /// sure that tab is active.
    /// </summary>
    void ChangeContentTo(int index)
    {
        if (index != activeId)
        {
            onTransition = true;
            contentTabs[activeId].SetActive(false);
            activeId = index;
            onTransition = false;
            contentTabs[activeId].SetActive(true);
        }
        else
        {
            contentTabs[activeId].SetActive(true);
        }
    }


    public void Event_Click()
    {
        SoundManager.instance.PlayGameButton();
        ShowEvent();
    }

    public void ShowEvent()
    {
        Util.ShowPopUp("EasterEvent");
    }

}
