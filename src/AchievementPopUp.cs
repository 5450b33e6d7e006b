using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when an achievement turns UNLOCK; its reward can be claimed right here.
/// </summary>
public class AchievementPopUp : PopupUI
{
    public Text titleText;
    public Text diamondText;
    public Image icon;

    AchievementObj obj;

    public void SetObj(AchievementObj obj)
    {
        this.obj = obj;
        titleText.text = LocalizationManager.instance.GetLocalizedValue(obj.type.ToString());
        diamondText.text = obj.diamonds.ToString();
        icon.sprite = obj.icon;
    }

    public void Claim()
    {
        // Same rule as AchievementItem.Claim: only UNLOCK pays, and RECEIVED is final.
        if (obj.status == AchievementStatus.UNLOCK)
        {
            SoundManager.instance.PlayCoins();
            TopBar.instance.UpdateDiamond(obj.diamonds, Income_Type.ACHIEVEMENT);
            obj.SetStatus(AchievementStatus.RECEIVED);
        }
        StartCoroutine(HidePopup());
    }
}
