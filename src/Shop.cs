/*
 * Buy reports the tapped pack to analytics, then passes its number to InAppPurchaser. The
 * purchaser calls back CompletedPurchase, which grants gems or sets a stored flag. The last Shop
 * to wake is held in instance. The need-more hint stays hidden until SetNeedMore fills it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Gem packs 1-3, no ads (4) and VIP (5), bought through InAppPurchaser.
/// </summary>
public class Shop : PopupUI
{
    public static Shop instance;
    /// <summary>
    /// Indexed by pack number, so slot 0 keeps packs 1-3 aligned; pack 2 gives 1500.
    /// </summary>
    public static int[] packDiamonds = { 0, 500, 1500, 5000 };
    public Text needMoreText;

    void Awake()
    {
        instance = this;
        needMoreText.gameObject.SetActive(false);
    }

    void Start()
    {
        AnalyticHelper.IAP_Impression();
    }

    public void SetNeedMore(int amount)
    {
        // The {0} placeholder becomes the missing amount, e.g. 200.
        needMoreText.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_DIAMONDS").Replace("{0}", amount.ToString());
        needMoreText.gameObject.SetActive(true);
    }

    public void Buy(int pack)
    {
        SoundManager.instance.PlayGameButton();
        Product product = InAppPurchaser.instance.GetProduct(pack);
        if (product != null)
        {
            // With no product only the analytics call is skipped; the purchase is still attempted.
            AnalyticHelper.IAP_Click(product.definition.id, product.metadata.localizedTitle, product.metadata.localizedPriceString);
        }
        InAppPurchaser.instance.BuyProduct(pack);
    }

    /// <summary>
    /// Called by InAppPurchaser once the store has taken the payment.
    /// </summary>
    public void CompletedPurchase(int pack)
    {
        // Pack 0 takes this branch and adds 0 gems.
        if (pack <= 3)
        {
            SoundManager.instance.PlayCoins();
            // PURCHASE makes TopBar add the gems to CoreData and report them as income.
            TopBar.instance.UpdateDiamond(packDiamonds[pack], Income_Type.PURCHASE);
        }
        else if (pack == 4)
        {
            PlayerPrefs.SetInt("noads", 1);
        }
        else
        {
            PlayerPrefs.SetInt("vip", 1);
        }
        // Writes the preferences to disk at once, so a granted flag survives the app closing.
        PlayerPrefs.Save();
    }
}
