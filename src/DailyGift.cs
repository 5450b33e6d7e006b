using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Seven days of gifts claimed one a day; a missed day starts the row again at the first day.
/// Each entry of days has a "Gems" text and a "Claimed" mark; the due day's "Today" mark shows.
/// </summary>
public class DailyGift : PopupUI
{
    public static int[] gifts = { 10, 20, 30, 40, 50, 60, 100 };
    public Transform[] days;
    public Button claimButton;

    const string DATE_FORMAT = "yyyy-MM-dd";

    void Start()
    {
        int activeDay = GetActiveDay();
        // With today's gift taken, the days up to the last claimed one show as claimed.
        int claimedDays = activeDay >= 0 ? activeDay : PlayerPrefs.GetInt("daily_gift_day", 0) + 1;
        for (int i = 0; i < days.Length; i++)
        {
            days[i].Find("Gems").GetComponent<Text>().text = gifts[i].ToString();
            days[i].Find("Claimed").gameObject.SetActive(i < claimedDays);
            days[i].Find("Today").gameObject.SetActive(i == activeDay);
        }
        claimButton.interactable = activeDay >= 0;
    }

    /// <summary>
    /// Index 0..6 of the gift due today, or -1 when today's gift has been claimed.
    /// </summary>
    public static int GetActiveDay()
    {
        string lastDate = PlayerPrefs.GetString("daily_gift_date", string.Empty);
        if (lastDate == DateTime.Now.ToString(DATE_FORMAT))
        {
            return -1;
        }
        if (lastDate == DateTime.Now.AddDays(-1).ToString(DATE_FORMAT))
        {
            return (PlayerPrefs.GetInt("daily_gift_day", 0) + 1) % gifts.Length;
        }
        return 0;
    }

    public void Claim()
    {
        int day = GetActiveDay();
        if (day >= 0)
        {
            SoundManager.instance.PlayCoins();
            TopBar.instance.UpdateDiamond(gifts[day], Income_Type.DAILY_GIFT);
            PlayerPrefs.SetString("daily_gift_date", DateTime.Now.ToString(DATE_FORMAT));
            PlayerPrefs.SetInt("daily_gift_day", day);
            PlayerPrefs.Save();
        }
        StartCoroutine(HidePopup());
    }
}
