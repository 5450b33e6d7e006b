/*
 * Drives the home leaderboard panel. It shows the user's profile photo and localized texts,
 * refreshes those texts on language change, and opens the LeaderBoard popup through ShowBoard. The
 * language handler is subscribed in Start and removed in OnDestroy. The instance is stored in
 * Awake for callers such as HomeManager.ShowLeaderBoard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardUI : MonoBehaviour
{
    public static LeaderBoardUI instance;
    
    public Image profileImage;
    public Text profileText;
    public Text titleText;
    public Text diamondText;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The texts are set once right away, because the handler fires only on later language
        // changes.
        if (LocalizationManager.instance != null)
        {
            Subscribe(LocalizationManager.instance);
            LanguageHasChanged();
        }

        if (CoreUser.instance.user != null)
        {
            SetProfilePhoto(CoreUser.instance.user.photoUrl);
            if (CoreUser.instance.loadedFriend)
            {
                FriendLoadedTrigger();
            }
        }
    }

    public void FacebookLogin_Click()
    {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }
  
    public void SetProfilePhoto(string url)
    {
        // With no photo URL the default image is shown and the sibling "EventEgg" is placed 80
        // units below it.
        if (url == null)
        {
            profileImage.transform.gameObject.SetActive(true);
            profileImage.transform.parent.Find("EventEgg").localPosition = profileImage.transform.localPosition + Vector3.down*80;
        }
        else
        {
            StartCoroutine(UpdateProfilePhoto(url));
        }
    }

    public void FriendLoadedTrigger()
    {
    }

    /// <summary>
    /// Downloads the photo and builds a sprite covering the whole texture with its pivot at the
    /// bottom-left. On an error the image is left unchanged.
    /// </summary>
    private IEnumerator UpdateProfilePhoto(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (www.error == null)
            {
                profileImage.transform.gameObject.SetActive(true);
                profileImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.0f, 0.0f));
                www.Dispose();
            }
        }
    }

    #region Leaderboard Search
    /// <summary>
    /// Opens the popup only when no BoardManager exists yet.
    /// </summary>
    public void ShowBoard(string boardID, int yourScore)
    {
        if (BoardManager.instance == null)
        {
            GameObject go1 = Util.ShowPopUp("LeaderBoard");
            if (go1 != null)
            {
                go1.GetComponent<BoardManager>().SetupBoard(boardID, yourScore);
            }
        }
    }
    #endregion

    void LanguageHasChanged()
    {
        if (CoreUser.instance.user != null)
        {
            titleText.text = LocalizationManager.instance.GetLocalizedValue("SHARE_YOUR_FRIENDS");
        }
        else
        {
            titleText.text = LocalizationManager.instance.GetLocalizedValue("LOGIN_DESC");
        }
        // The localized diamond text has its "10" replaced with "20" before display.
        diamondText.text = LocalizationManager.instance.GetLocalizedValue("GET_FREE_X_DIAMONDS").Replace("10", "20");
    }

    /// <summary>
    /// Stored so that OnDestroy removes the same delegate that Subscribe added.
    /// </summary>
    LocalizationManager.LanguageChangeHandler handler;
    public void Subscribe(LocalizationManager localizationManager)
    {
        handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
        localizationManager.OnLanguageChange += handler;
    }

    void OnDestroy()
    {
        if (LocalizationManager.instance != null)
        {
            LocalizationManager.instance.OnLanguageChange -= handler;
        }
    }
}
