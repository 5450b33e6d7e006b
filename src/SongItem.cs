/*
 * A single song row in the song list that shows the song's name, best score, stars, price and
 * friend rank, and acts on taps according to its SONGTYPE. SetSong fills the row, then runs
 * FriendLoaded and OnEnable so rank, score and disk state match the new data. Rows with a rank
 * panel subscribe to CoreUser's friend-loaded event in Awake and unsubscribe in OnDestroy. The
 * static diskAnimPlaying and loadingImg are shared by every row, so starting a preview in one row
 * stops and resets the row that was playing before.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour
{
    public string songID = string.Empty;
    public Text nameText;
    public Text bestScoreText;
    public Text priceText;
    /// <summary>
    /// Chooses the branch taken in ItemClick; every type other than VIDEO and OPEN falls to the
    /// diamond purchase path.
    /// </summary>
    public SONGTYPE type = SONGTYPE.LOCK;
    public GameObject rankPanel;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    /// <summary>
    /// Set only for LOCK and LOCK_VIDEO in SetSong; for any other type it stays 0.
    /// </summary>
    private int price;

    public Animation diskAnim;
    /// <summary>
    /// Shared by all rows and possibly owned by another row; OnEnable replays it and ItemPlaySong
    /// stops it before replacing it.
    /// </summary>
    public static Animation diskAnimPlaying;
    /// <summary>
    /// Loading image of the row whose preview started last; the next ItemPlaySong hides it first.
    /// </summary>
    public static GameObject loadingImg;
    CoreUser.FriendLoadedHandler handler;
    void Awake()
    {
        // OnDestroy checks the same condition, so the handler it removes was created here by
        // Subscribe.
        if (rankPanel != null && CoreUser.instance != null) {
            Subscribe (CoreUser.instance);
            FriendLoaded ();
        }
    }

    void FriendLoaded()
    {
        if (type == SONGTYPE.OPEN) {
            long myRank = 0;
            // A rank is looked up only once friends are loaded and the player has a positive best
            // score; otherwise the panel shows "--".
            if (CoreUser.instance.loadedFriend && CoreData.GetBestScore (songID) > 0) {
                myRank = CoreUser.instance.user.GetMyRank (Util.SongToBoardId (songID));
            }
            rankPanel.transform.Find ("Text").GetComponent<Text> ().text = myRank > 0 ? myRank.ToString () : "--";
        }
    }

    void OnDestroy()
    {
        if (rankPanel != null && CoreUser.instance != null) {
            CoreUser.instance.onFriendLoaded -= handler;
        }
    }

    public void Subscribe (CoreUser coreUser)
    {
        handler = new CoreUser.FriendLoadedHandler (FriendLoaded);
        coreUser.onFriendLoaded += handler;
    }

    public void OnEnable()
    {
        // If any row's disk is already playing, that disk is replayed instead of this one; this
        // row's disk starts only when it is the current song.
        if (diskAnimPlaying != null) {
            diskAnimPlaying.Play ();
        } else if (songID == CoreData.instance.GetCurrentSong ().path && diskAnim != null) {
            diskAnim.Play ();
            diskAnimPlaying = diskAnim;
            if (diskAnim != null && diskAnim.transform.parent.Find ("Pause") != null) {
                diskAnim.transform.parent.Find ("Pause").gameObject.SetActive (true);
                diskAnim.transform.parent.Find ("Play").gameObject.SetActive (false);
            }
        }
        if (type == SONGTYPE.OPEN)
        {
            int bestScore = CoreData.GetBestScore (songID);
            // The localized template has "{0}" replaced, e.g. a best score of 1200 gives its
            // value, while 0 gives "--".
            bestScoreText.text = LocalizationManager.instance.GetLocalizedValue ("BEST_X").Replace ("{0}", bestScore > 0 ? bestScore.ToString () : "--");
        }
    }

    public void ItemClick()
    {
        switch (type)
        {
            case SONGTYPE.VIDEO:
                SoundManager.instance.PlayGameButton ();
                AdsManager.instance.ShowRewardAds (VIDEOREWARD.UNLOCKSONG, transform, true);
                break;
            case SONGTYPE.OPEN:
                // A local song whose file no longer exists at its stored path shows that path in
                // the message instead of starting gameplay.
                if (RemoteFilesData.instance.IsLocalSong (songID) && !System.IO.File.Exists (RemoteFilesData.instance.localSongList[songID].path))
                {
                    Util.ShowMessage (LocalizationManager.instance.GetLocalizedValue ("MISSING_SONG_FILE") + "\n<color='#FFBC00'>" + RemoteFilesData.instance.localSongList[songID].path + "</color>");
                }
                else
                {
                    Util.GoToGamePlay (songID);
                    HomeManager.instance.groundMusic.StopMusic ();
                }
                break;
            default:
                // If enough money:
                if (CoreData.instance.GetDiamonds () >= price) {
                    TopBar.instance.UpdateDiamond (-price);
                    SongList.instance.OpenSong (transform);
                } else {
                    Util.ShowNeedMore (price - CoreData.instance.GetDiamonds ());
                }
                break;
        }
    }

    public void ItemPlaySong()
    {
        if (loadingImg != null) {
            loadingImg.SetActive(false);
        }

        // An active Play button means this row is not previewing, so the tap starts playback;
        // otherwise it stops it.
        if (diskAnim.transform.parent.Find("Play").gameObject.activeSelf)
        {
            loadingImg = diskAnim.transform.parent.Find ("Disk/Loading").gameObject;

            HomeManager.instance.groundMusic.PlayMusicOnline(songID);
            diskAnim.Play();
            diskAnim.transform.parent.Find("Pause").gameObject.SetActive(true);
            diskAnim.transform.parent.Find("Play").gameObject.SetActive(false);
            // Stops the previous row's disk and restores its Play button before this row becomes
            // the shared playing disk.
            if (diskAnimPlaying != null) {
                diskAnimPlaying.Stop ();
                if (diskAnimPlaying.transform.parent.Find ("Pause") != null) {
                    diskAnimPlaying.transform.parent.Find ("Pause").gameObject.SetActive (false);
                    diskAnimPlaying.transform.parent.Find ("Play").gameObject.SetActive (true);
                }
            }
            diskAnimPlaying = diskAnim;
        }
        else
        {
            HomeManager.instance.groundMusic.StopMusic();
            diskAnim.Stop ();
            diskAnimPlaying = null;
            diskAnim.transform.parent.Find("Pause").gameObject.SetActive(false);
            diskAnim.transform.parent.Find("Play").gameObject.SetActive(true);
        }
    }

    public void SetSong(SONGTYPE songType, Item item)
    {
        type = songType;
        songID = item.path;
        nameText.text = item.name;
        if (songType == SONGTYPE.LOCK || songType == SONGTYPE.LOCK_VIDEO)
        {
            price = item.diamonds;
            priceText.text = price.ToString ();
        }
        else if (songType == SONGTYPE.OPEN)
        {
            // The best star count switches stars on cumulatively, e.g. 2 stars turns on star1 and
            // star2 and leaves star3 off.
            int star = CoreData.GetBestStars (songID);
            star1.SetActive (false);
            star2.SetActive (false);
            star3.SetActive (false);
            if (star >= 1) {
                star1.SetActive (true);
            }
            if (star >= 2) {
                star2.SetActive (true);
            }
            if (star >= 3) {
                star3.SetActive (true);
            }
        }

        // SetSong can run after Awake, so rank and score are refreshed here for the new song.
        if (rankPanel != null && CoreUser.instance != null) {
            FriendLoaded ();
        }
        OnEnable ();
    }

    public void ShowBoard()
    {
        SoundManager.instance.PlayGameButton ();
        LeaderBoardUI.instance.ShowBoard (Util.SongToBoardId (songID), CoreData.GetBestScore(songID));
    }

    public void ShowDetails_Click()
    {
        SoundManager.instance.PlayGameButton ();
        GameObject popup = Util.ShowPopUp ("SongDetails");
        // Reads localSongList directly, so songID must be a key there.
        popup.GetComponent<SongDetails> ().SetSong (RemoteFilesData.instance.localSongList[songID]);
    }
}
