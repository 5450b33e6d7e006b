using UnityEngine;

/// <summary>
/// Asks for a rating once the player has played enough; "Later" asks again after more plays.
/// </summary>
public class RateUs : PopupUI
{
    public static int playsBeforeRate = 5;
    public static int playsBeforeAskAgain = 10;

    public static void CheckAndOpenRate()
    {
        int playCount = PlayerPrefs.GetInt("PlayCount", 0);
        if (PlayerPrefs.GetInt("rated", 0) == 0 && playCount >= playsBeforeRate && playCount >= PlayerPrefs.GetInt("rate_later", 0))
        {
            Util.ShowPopUp("RateUs");
        }
    }

    public void Rate()
    {
        SoundManager.instance.PlayGameButton();
        PlayerPrefs.SetInt("rated", 1);
        Application.OpenURL(Util.GetAppUrl());
        StartCoroutine(HidePopup());
    }

    public void Later()
    {
        PlayerPrefs.SetInt("rate_later", PlayerPrefs.GetInt("PlayCount", 0) + playsBeforeAskAgain);
        Close();
    }
}
