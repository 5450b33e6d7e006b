/*
 * Runs the continue prompt. OnEnable offers the diamond button only when the player has 50 or more
 * diamonds. It also restarts a 3-second countdown and shows how many points remain to the song's
 * best score. The video button requests a reward ad, and the diamond button continues at once for
 * 50 diamonds. Cancel, or the countdown reaching 0, switches to the game-over screen. ie holds the
 * running countdown so that every exit path can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContinueUI : MonoBehaviour
{
	public Button continueButton;
	public Button continueButtonDiamond;
	public Button cancelButton;
	public Text countDownText;
	public IEnumerator ie;
	public Text continueText;
	public GameObject[] countDownParts;
	void Start()
	{
		if (cancelButton != null) // 特別分出來 之後系統可能有變
		{
			cancelButton.onClick.AddListener(() => { Cancel(); });
		}

		continueButton.onClick.AddListener(() =>
		{
			AdsManager.instance.ShowRewardAds(VIDEOREWARD.CONTINUE, null, true);

            AnalyticHelper.FireEvent(FIRE_EVENT.CONTINUE_GAME, new Dictionary<string, object>()
            {
                { "Type","Video"},
            });

            if (ie != null) StopCoroutine(ie);
			
		});

		continueButtonDiamond.onClick.AddListener(() =>
		{
			GameController.c.GameContinue(SONG_PLAY_COST.Diamonds);
			// The cost of 50 matches the threshold that OnEnable checks.
			TopBar.instance.UpdateDiamond(-50, Income_Type.NONE);
			UIController.ui.continueui.SetActive(false);
			if (ie != null) StopCoroutine(ie);
		});
	}

	private void OnEnable()
	{
		if (CoreData.instance.GetDiamonds() >= 50)
		{
			continueButtonDiamond.gameObject.SetActive(true);
		}
		else
		{
			continueButtonDiamond.gameObject.SetActive(false);
		}

		// 戰報analytics 用
		Configuration.instance.SetCurrentLocation(LOCATION_NAME.CONTINUE_GAME, false);

		if (ie != null) StopCoroutine(ie);
		// A new enumerator is created each time, because a coroutine enumerator that has finished
		// cannot be run again.
		ie = CountDown(3);
		StartCoroutine(ie);

		// 距離極限分數的UI顯示
		int destinationScore = CoreData.GetBestScore(CoreData.instance.GetCurrentSong().path);
		int score = GameController.c.GetScore();
		// For example, a best of 1200 and a score of 950 put 250 in the message. At or above the
		// best, the plain continue text is shown instead.
		int needScore = destinationScore - score;		
		if (needScore > 0)
		{
			continueText.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_SCORE")
				.Replace("{0}", "<size=42><color='#FFBC00'> " + needScore + " </color></size>");
		}
		else
		{
			continueText.text = LocalizationManager.instance.GetLocalizedValue("CONTINUE_TEXT");
		}
	}

	/// <summary>
	/// Shows 3, 2 and 1 one second apart, then shows 0 and calls Cancel, which stops this
	/// coroutine.
	/// </summary>
	IEnumerator CountDown(float time)
	{
		float total = time;
		do
		{
			float percent = 1.0f - time / total;
			countDownText.text = time + "";
			time--;
			yield return new WaitForSeconds(1);

			if (time == 0)
			{
				countDownText.text = "0";
				yield return null;
				Cancel();
			}
		} while (time >= 0);
	}

	public void Cancel()
	{
		if (ie != null) StopCoroutine(ie);
		UIController.ui.gameover.SetActive(true);
		gameObject.SetActive(false);
		AdsManager.instance.RequestInterstitialVideo();
	}
}
