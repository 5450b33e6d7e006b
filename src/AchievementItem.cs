/*
 * Fills one achievement row from an AchievementObj and lets the player claim its diamond reward.
 * SetValues copies the title, reward and icon into the UI, and shows a progress ring only for LOCK
 * or UNLOCK entries with a positive goal. Claim pays out, and marks the entry RECEIVED, only when
 * it is UNLOCK.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
	public Text titleText;
	public Text diamondText;
	public Text subText;

	public Image icon;
	public GameObject statusIcon;
	public Image progressIcon;
	public Text progressText;

    public AchievementObj obj;

	public void SetValues(AchievementObj obj)
	{
		this.obj = obj;

		titleText.text = LocalizationManager.instance.GetLocalizedValue(obj.type.ToString());
        diamondText.text = obj.diamonds.ToString();

        subText.gameObject.SetActive(false); 
		diamondText.transform.parent.gameObject.SetActive(true);

        icon.sprite = obj.icon;

		// The value > 0 test keeps the fill ratio from dividing by zero. For example, current 3
		// and value 10 give fillAmount 0.3 and the text 3/10, with the 3 in amber.
		if ((obj.status == AchievementStatus.LOCK || obj.status == AchievementStatus.UNLOCK) && obj.value > 0)
		{
			progressText.text = "<color='#FFBC00'>" + obj.current + "</color>/" + obj.value;
			progressIcon.fillAmount = (float)obj.current / (float)obj.value;
			statusIcon.SetActive(true);
		}
		else
		{
			statusIcon.SetActive(false);
		}
	}

	public void Claim()
	{
		if (obj.status == AchievementStatus.UNLOCK)
		{
			SoundManager.instance.PlayCoins();
			TopBar.instance.UpdateDiamond(obj.diamonds, Income_Type.ACHIEVEMENT);
			// SetStatus also saves RECEIVED to PlayerPrefs, so a second Claim on this row does
			// nothing.
			obj.SetStatus(AchievementStatus.RECEIVED);
			statusIcon.SetActive(false);
		}
	}
}
