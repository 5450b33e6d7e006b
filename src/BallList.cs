/*
 * Runs the ball picker. Awake collects each child of ballContainer as a ball. OnEnable shows each
 * ball as open, selected, or locked behind a video or a diamond price. Click either selects an
 * open ball or starts unlocking a locked one. selectedid holds the ball clicked last, and
 * UnlockBall always acts on that ball.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallList : MonoBehaviour
{
	public GameObject[] balls;
	public GameObject ballContainer;
	public Text priceText;
	public static BallList instance;

	int selectedid;

	public static List<int> videoItems = new List<int> { 6, 7 }; // id 6, 7 是需要影片解鎖的道具

    void Awake()
	{
		instance = this;
		// A ball's index is its child order under ballContainer. CoreData uses this same index for
		// open and selected balls.
		balls = new GameObject[ballContainer.transform.childCount];
		for (int i = 0; i < ballContainer.transform.childCount; i++)
		{
			balls[i] = ballContainer.transform.GetChild(i).gameObject;
		}
	}

	void OnEnable()
	{
		selectedid = CoreData.GetSelectedBall();

		for (int i = 0; i < balls.Length; i++)
		{
			if (CoreData.IsOpenBall(i))
			{
				balls[i].transform.Find("Normal").gameObject.SetActive(true);
				balls[i].transform.Find("Lock").gameObject.SetActive(false);
				if (selectedid == i)
				{
                    balls[i].transform.Find("Select").gameObject.SetActive(true);
				}
			}
			else
			{
				balls[i].transform.Find("Lock").gameObject.SetActive(true);
				balls[i].transform.Find("Normal").gameObject.SetActive(false);


				// 是否是需要影片才能解鎖的道具.
				if (videoItems.Contains(i))
				{
					balls[i].transform.Find("Lock/Video").gameObject.SetActive(true);
					balls[i].transform.Find("Lock/Purchase").gameObject.SetActive(false);
				}
				else
				{
					balls[i].transform.Find("Lock/Purchase").gameObject.SetActive(true);
					balls[i].transform.Find("Lock/Video").gameObject.SetActive(false);

					// Every ball bought with diamonds shows the same remote price.
					balls[i].transform.Find("Lock/Purchase/Text").GetComponent<Text>().text = RemoteVariables.BallPrice.ToString();
				}
			}
		}
	}

	public void Close()
	{
		SoundManager.instance.PlayGameButton();
		gameObject.SetActive(false);
		HomeManager.instance.ShowHome();
	}

	public void Click(int id)
	{
		SoundManager.instance.PlaySelect();

		// The old highlight is cleared first, even when a locked ball is clicked, so no ball shows
		// as selected until UnlockBall or another click sets one.
		balls[selectedid].transform.Find("Select").gameObject.SetActive(false);
		if (!CoreData.IsOpenBall(id))
		{
			// The clicked ball is stored before paying or watching, so UnlockBall knows which ball
			// to open.
			selectedid = id;

			// 是否為可用影片解鎖的球
			if (balls[id].transform.Find("Lock/Video").gameObject.activeSelf)
			{
				PlayVideo();
			}
			else
			{
				PayDiamonds();
			}
		}
		else
		{
			// Clicking the ball that is already selected closes the picker. Clicking a different
			// open ball makes it the saved selection.
			if (selectedid != id)
			{
				balls[id].transform.Find("Select").gameObject.SetActive(true);
				CoreData.SetSelectedBall(id);
			}
			else { Close(); }
			selectedid = id;
		}
	}

	public void UnlockBall()
	{
		balls[selectedid].transform.Find("Lock").gameObject.SetActive(false);
		balls[selectedid].transform.Find("Select").gameObject.SetActive(true);
		balls[selectedid].transform.Find("Normal").gameObject.SetActive(true);
		CoreData.SetOpenBall(selectedid, true);
		CoreData.SetSelectedBall(selectedid);
	}
	
	public void PayDiamonds()
	{
		// With 30 diamonds and a price of 100, nothing is spent and ShowNeedMore receives 70.
		if (CoreData.instance.GetDiamonds() >= RemoteVariables.BallPrice)
		{
			TopBar.instance.UpdateDiamond(-RemoteVariables.BallPrice, Income_Type.NONE);
			UnlockBall();
		}
		else
		{
			Util.ShowNeedMore(RemoteVariables.BallPrice - CoreData.instance.GetDiamonds());
		}
	}

	public void PlayVideo()
	{
		SoundManager.instance.PlayGameButton();
		AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL, null, true);
    }
}
