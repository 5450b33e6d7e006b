/*
 * Shows the result screen after a song ends. Each time the panel is enabled, OnEnable scores the
 * run into 0–3 stars, stores a new best score, sends analytics and achievement checks, and picks a
 * next song to suggest. Update then counts the score and diamond labels up to their final values.
 * The button handlers cover doubling diamonds through a reward ad, unlocking or playing the
 * suggested song, replaying, going home and sharing a screenshot. All of these share the nextSong,
 * score, retry and effect fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCompletedUI : MonoBehaviour
{
    public Button menuButton;
    public Text scoreText;
    public Text bestScoreText;
    public Text diamondText, rankText;
    public Text songName;
    public Button replayButton, shareButton;
    public GameObject x2Diamond, unlockSong, unlockSongPlay, unlockVideo, unlockPurchase;
    public Text unlockSongName, unlockSongAuthor, unlockSongPrice, unlockSongDesc;
    /// <summary>
    /// Song offered in the unlock panel, chosen in OnEnable and used by UnlockNextSong,
    /// UnlockedVideo and PlayNextSong.
    /// </summary>
    private Item nextSong;
    private int score, highestScore;
    /// <summary>
    /// Displayed values that Update moves toward score and GameController.c.diamond; OnEnable
    /// resets both to 0 so every showing counts up from zero.
    /// </summary>
    private float scoreUpdate, diamondUpdate;
    /// <summary>
    /// retry counts Replay presses on this panel instance and is never reset, so it keeps growing
    /// over all replays while the panel exists.
    /// </summary>
    private int retry, stars, oldStars;

    /// <summary>
    /// While false, OnEnable does nothing; Share clears it and delayedShare sets it again once the
    /// screenshot file exists.
    /// </summary>
    private bool effect = true;

    void OnEnable()
    {
        if (effect)
        {
            Configuration.instance.SetCurrentLocation(LOCATION_NAME.RESULT_GAME);
            TopBar.instance.ToggleScore(false);
            SoundManager.instance.PlayGameCompleted();
            Item item = CoreData.instance.GetCurrentSong();
            score = GameController.c.GetScore();
            oldStars = CoreData.GetBestStars(item.path);

            if (GameController.c.diamond > 0)
            {
                TopBar.instance.UpdateDiamond(GameController.c.diamond, Income_Type.COLLECT_DIAMOND);
            }

            stars = 0;

            //Update Highest Score first
            highestScore = CoreData.GetBestScore(item.path);
            scoreUpdate = 0;
            diamondUpdate = 0;
            // Stars compare the score against the number of jumps the song holds: with fullTime 60
            // and jumpTime 0.5 that is 120 jumps, so a score of 80 gives k ≈ 0.67 and 2 stars.
            float startJumpCount = Spawner.s.fullTime / Spawner.s.jumpTime;
            float k = (score / startJumpCount);

            // The checks build on each other, so the highest threshold reached sets the stars: 0.3
            // for 1, 0.6 for 2, 1.0 for 3; below 0.3 the stars stay 0.
            if (k >= 0.3f)
            {
                stars = 1;
            }

            if (k >= 0.6f)
            {
                stars = 2;
            }

            if (k >= 1f)
            {
                stars = 3;                
            }

            // Stars are saved only with a new best score, so a later run with a lower score never
            // changes the stored stars.
            if (highestScore < score)
            {
                CoreUser.instance.ReportScore(score, item.path);
                CoreData.SetBestStars(stars, item.path);
                highestScore = score;

                // check achievement
                AchievementObj.CheckTypes(new AchievementType[] { 
                AchievementType.SCORE_100, 
                AchievementType.SCORE_250, 
                AchievementType.SCORE_500,
                AchievementType.SCORE_1000
            });
            }

            AnalyticHelper.Song(SONG_STATUS.song_result, item);
            // A positive endlessMode value is logged as a finished song; otherwise the run counts
            // as failed at the saved music time.
            if (GameController.c.b.ph.endlessMode > 0)
            {
                AnalyticHelper.Song(SONG_STATUS.song_end, item);
            }
            else
            {
                AnalyticHelper.Song(SONG_STATUS.song_fail, item, Spawner.s.savedMusicTime);
            }

            songName.text = item.name;
            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("NEW_SONG_CAN_UNLOCK");

            // nextSong keeps its value from an earlier showing unless this loop finds a match. The
            // loop takes the first song in dictionary order that is locked but affordable with the
            // current diamonds, or that unlocks by video.
            int diamondCount = CoreData.instance.GetDiamonds();
            foreach (Item i in RemoteFilesData.instance.songList.Values)
            {
                SONGTYPE type = CoreData.GetSongType(i.path, i.type);

                if ((type == SONGTYPE.LOCK && i.diamonds <= diamondCount) || type == SONGTYPE.LOCK_VIDEO)
                {
                    nextSong = i;
                    break;
                }
            }

            // Fallback picks the other song with the fewest best stars; starting at 4 means any
            // song with at most 3 stars qualifies. If no other song exists, nothing is suggested.
            if (nextSong == null)
            {                             
                string levelPath = null;
                int lowestStar = 4;
                foreach (string path in RemoteFilesData.instance.songList.Keys)
                {
                    if (path != item.path && CoreData.GetBestStars(path) < lowestStar)
                    {
                        lowestStar = CoreData.GetBestStars(path);
                        levelPath = path;
                    }
                }
                if (levelPath != null)
                {
                    nextSong = RemoteFilesData.instance.songList[levelPath];
                }
            }

            if (nextSong != null)
            {
                unlockSong.SetActive(true);
                unlockSongName.text = nextSong.name;
                SONGTYPE nextSongType = CoreData.GetSongType(nextSong.path, nextSong.type);
                // Video-locked songs show only the video button; diamond-locked songs show the
                // price; a song that is already open shows Play and a prompt to improve on it.
                if (nextSongType == SONGTYPE.LOCK_VIDEO)
                {
                    unlockSongPlay.SetActive(false);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockVideo.SetActive(true);
                    unlockPurchase.SetActive(false);
                }
                else if (nextSongType == SONGTYPE.LOCK)
                {
                    unlockSongPrice.text = nextSong.diamonds.ToString();
                    unlockSongPlay.SetActive(false);
                    unlockSongPrice.transform.parent.gameObject.SetActive(true);
                    unlockVideo.SetActive(false);
                }
                else
                {
                    unlockSongPlay.SetActive(true);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockVideo.SetActive(false);
                    unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_NEED_IMPROVE");
                }
            }
            else
            {
                unlockSong.SetActive(false);
            }

            x2Diamond.SetActive(true);
            x2Diamond.transform.Find("VideoButton").gameObject.SetActive(true);

            // With height/width at or below 1.5 (a 2048×1536 portrait screen gives 1.33), the
            // description is hidden; taller screens such as 1920×1080 portrait (1.78) keep it.
            if (((float)Screen.height / (float)Screen.width) <= 1.5F)
            {
                unlockSongDesc.gameObject.SetActive(false);
            }

            long userRank = 0;

            // The rank is read only when a user exists and friends are loaded; otherwise it stays
            // 0 and shows as "--".
            if (CoreUser.instance.user != null && CoreUser.instance.loadedFriend)
            {
                userRank = CoreUser.instance.user.GetMyRank(Util.SongToBoardId(item.path));
            }

            rankText.text = userRank > 0L ? userRank.ToString() : "--";

            // A run that used revives adds its revive count to the stored total. Otherwise the run
            // counts as a retry only if Replay was pressed earlier, and adds one to the stored
            // retry total.
            if (GameController.c.replayCount > 0)
            {
                PlayerPrefs.SetInt("revive", PlayerPrefs.GetInt("revive", 0) + GameController.c.replayCount);

                AchievementObj.CheckTypes(new AchievementType[] {AchievementType.REVIVE_20, AchievementType.REVIVE_50});
            }
            else if (retry > 0)
            {
                PlayerPrefs.SetInt("retry", PlayerPrefs.GetInt("retry", 0) + 1);

                AchievementObj.CheckTypes(new AchievementType[] {AchievementType.RETRY_50, AchievementType.RETRY_100});
            }
            // Cleared here so the next run's revives are counted from zero.
            GameController.c.replayCount = 0;
            bestScoreText.text = highestScore.ToString();                 
        }
    }

    public void X2Diamond_Click()
    {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.X2DIAMOND);
    }

    /// <summary>
    /// TopBar gets the pre-doubling amount, which equals the bonus: 15 diamonds earned adds 15
    /// more. Doubling the field afterwards makes Update's counter climb on to 30.
    /// </summary>
    public void X2DiamondFinish()
    {
        x2Diamond.transform.Find("VideoButton").gameObject.SetActive(false);
        TopBar.instance.UpdateDiamond(GameController.c.diamond, Income_Type.VIDEO_X2);
        GameController.c.diamond *= 2;
    }

    public void Rank_Click()
    {
        string songPath = CoreData.instance.GetCurrentSong().path;
        // Local songs open no leaderboard; the popup is created only when no BoardManager already
        // exists, so repeated taps don't stack boards.
        if (!RemoteFilesData.instance.IsLocalSong(songPath))
        {
            SoundManager.instance.PlayGameButton();
            if (BoardManager.instance == null)
            {
                GameObject popup = Util.ShowPopUp("LeaderBoard");
                if (popup != null)
                {
                    popup.GetComponent<BoardManager>().SetupBoard(Util.SongToBoardId(songPath), CoreData.GetBestScore(songPath));
                }
            }
        }
    }

    /// <summary>
    /// Each counter grows by its target times deltaTime, so it reaches its target in about one
    /// second whatever the size. A score of 300 at 60 fps rises by 5 a frame. A target of 0 goes
    /// straight to the final text.
    /// </summary>
    void Update()
    {
        if (scoreUpdate < score)
        {
            scoreUpdate += Time.deltaTime * score;
            scoreText.text = Mathf.Round(scoreUpdate).ToString();
        }
        else
        {
            scoreText.text = score.ToString();
        }

        if (diamondUpdate < GameController.c.diamond)
        {
            diamondUpdate += Time.deltaTime * GameController.c.diamond;
            diamondText.text = "+" + Mathf.Round(diamondUpdate);
        }
        else
        {
            diamondText.text = "+" + GameController.c.diamond.ToString();
        }
        
    }

    public void UnlockNextSong()
    {
        if (nextSong != null)
        {
            SONGTYPE type = CoreData.GetSongType(nextSong.path, nextSong.type);
            if (type == SONGTYPE.LOCK_VIDEO)
            {
                SoundManager.instance.PlayGameButton();
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG);
            }
            else if (CoreData.instance.GetDiamonds() >= nextSong.diamonds)
            {
                // The price goes to TopBar as a negative amount before the song is marked open.
                TopBar.instance.UpdateDiamond(-nextSong.diamonds, Income_Type.NONE);
                CoreData.SetOpenSong(nextSong.path);
                unlockSongPlay.SetActive(true);
                unlockSongPrice.transform.parent.gameObject.SetActive(false);
                unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
            }
            else
            {
                Util.ShowNeedMore(nextSong.diamonds - CoreData.instance.GetDiamonds());
            }
        }

    }

    /// <summary>
    /// Marks the suggested song open without checking its type again.
    /// </summary>
    public void UnlockedVideo()
    {
        if (nextSong != null)
        {
            string songPath = nextSong.path;
            CoreData.SetOpenSong(songPath);
            unlockVideo.SetActive(false);
            unlockSongPlay.SetActive(true);
            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
        }
    }

    /// <summary>
    /// Needs nextSong to be set; the unlock panel holding this button is shown only when it is.
    /// </summary>
    public void PlayNextSong()
    {
        SoundManager.instance.PlayGameButton();
        Util.GoToGamePlay(nextSong.path);
    }
   
    public void Replay()
    {
        // Incremented before the start event so that event carries the new retry count. Disabling
        // the panel means the next run's result runs OnEnable again and sees retry > 0.
        retry++;
        SoundManager.instance.PlayGameButton();

        GameController.c.GamePrepare();
        AnalyticHelper.Song(SONG_STATUS.song_start, Spawner.s.song, 0, retry, SONG_PLAY_COST.Free);        
        gameObject.SetActive(false);
    }
    
    public void Back()
    {        
        // The tutorial finish event is sent once: the flag is cleared right after.
        if (Configuration.instance.isTutorial)
        {
            string path = CoreData.instance.GetCurrentSong().path;
            AnalyticHelper.Tutorial("tutorial_finish", Configuration.instance.playDuration, CoreData.GetBestScore(path), CoreData.GetBestStars(path), PlayerPrefs.GetInt("revive", 0), retry);
            Configuration.instance.isTutorial = false;
        }
        
        SoundManager.instance.PlayGameButton();
        SceneFader.instance.FadeTo("Home");
    }

    public void Share()
    {
        // Sharing is allowed only after the score counter has finished.
        if (scoreUpdate >= score)
        {
            effect = false;
            
            SoundManager.instance.PlayGameButton();

            string screenShotFileName = "screenshot.png";
            string screenShotPath = Application.persistentDataPath + "/" + screenShotFileName;         
            // The relative name is saved under persistentDataPath on mobile, matching the path
            // polled below; capture happens at the end of the frame, hence the wait. The file of
            // an earlier share is removed first, so the wait is for this one.
            System.IO.File.Delete(screenShotPath);
            ScreenCapture.CaptureScreenshot(screenShotFileName);

            StartCoroutine(delayedShare(screenShotPath, string.Empty));
        }
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Share);
    }

    /// <summary>
    /// The share goes out with empty text and only the screenshot path.
    /// </summary>
    IEnumerator delayedShare(string screenShotPath, string text)
    {
        // Polls each frame until the capture is written.
        while (!System.IO.File.Exists(screenShotPath))
        {
            yield return null;
        }
        effect = true;
        NativeShare.Share(text, screenShotPath);

        AnalyticHelper.Share(CoreData.instance.GetCurrentSong());
    }
}
