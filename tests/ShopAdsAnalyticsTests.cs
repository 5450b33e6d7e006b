/*
 * Checks the shop, ads and analytics reporting, with Recorded searching the lines that the store,
 * ad and analytics layers log. Purchases are declined unless
 * UnityPurchasing.ApproveNextPurchaseForTest was called just before the click. The tests cover
 * crediting only paid packs, and the no-ads pack stopping banners and interstitials on later
 * launches. They also cover impression events, an event held until Firebase is ready, and a
 * session's duration reported at the next start.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopAdsAnalyticsTests : GameTest
{
    [Fact]
    public void ShopPurchasesAreCreditedOnlyWhenPaidAndNoAdsStopsBannersAndInterstitials()
    {
        LaunchHome();
        Assert.NotNull(Host.Find("Canvas/Home/Songs/Banner"));
        Click("Canvas/Top/Shop");
        Host.Frame();
        Assert.True(Recorded("iap_impression"));

        Click("Canvas/Shop(Clone)/Pack1");
        Assert.True(Recorded("iap_click item_id=SmallDiamondPack item_name=SmallDiamondPack"));
        // Without approval the purchase is declined and the balance stays at the 15 starting gems.
        Assert.True(Recorded("purchase SmallDiamondPack: declined"));
        Assert.Equal("15", Text("Canvas/Top/Gems"));

        UnityPurchasing.ApproveNextPurchaseForTest();
        Click("Canvas/Shop(Clone)/Pack1");
        // The approved first pack adds 500, which gives 515.
        Assert.Equal("515", Text("Canvas/Top/Gems"));
        Assert.Equal(515, CoreData.instance.GetDiamonds());
        Assert.True(Recorded("currency_income item_source=PURCHASE item_value=500"));

        // After the no-ads pack, a later launch shows no banner, and the interstitial a game over asks for does not show.
        UnityPurchasing.ApproveNextPurchaseForTest();
        Click("Canvas/Shop(Clone)/Pack4");
        Host.Quit();
        Launch();
        Assert.Equal("Home", Host.ActiveScene);
        Assert.Null(Host.Find("Canvas/Home/Songs/Banner"));
        // With no-ads bought, asking for an interstitial must log nothing from the ad network.
        Host.Run(() => AdsManager.instance.RequestInterstitialVideo());
        Assert.False(Recorded("[AdNetwork]"));

        Click("Canvas/Top/Shop");
        UnityPurchasing.ApproveNextPurchaseForTest();
        Click("Canvas/Shop(Clone)/Pack5");
        Assert.Equal(1, PlayerPrefs.GetInt("vip", 0));
        // Pack5 sets the vip pref and leaves the gem balance at 515.
        Assert.Equal("515", Text("Canvas/Top/Gems"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InterstitialAndBannerReportTheirImpressions()
    {
        Launch();
        Assert.True(Recorded("[Analytics] bad_impression location=LOADING_GAME"));
        Assert.False(Recorded("[AppsFlyer] banner_ad_click"));

        Tap();
        Die(11);
        // Cancelling the continue opens the result, where the interstitial impression is logged
        // and counted.
        Click("Canvas/Continue/Cancel");
        Assert.True(UIController.ui.gameover.activeSelf);
        Assert.True(Recorded("[Firebase Analytics] fad_impression location=RESULT_GAME"));
        Assert.True(Recorded("[AppsFlyer] interstitial_ads_1"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EventsReachBothAnalyticsScreensAreReportedAndSessionsAreClosedAtTheNextStart()
    {
        // An event logged before Firebase is ready waits for it.
        CoreUser.firebaseStatus = CoreUser.FirebaseStatus.INIT;
        AnalyticHelper.FireString("early");
        Assert.False(Recorded("[Firebase Analytics] early"));

        Launch();
        Assert.True(Recorded("[Firebase Analytics] early"));
        Assert.True(Recorded("[Firebase Analytics] screen item_name=LOADING_GAME"));
        // The session event carries the device country reported by SuperpoweredSDK.
        string country = "country=" + SuperpoweredSDK.instance.GetDeviceCountry();
        Assert.True(Recorded("[Analytics] session " + country + " start_time="));
        // A first session has no earlier one to close, so no duration is logged yet.
        Assert.False(Recorded("duration="));
        Host.Quit();

        Launch();
        Assert.True(Recorded("[Analytics] screen item_name=HOME"));
        // The second launch reports the previous session's duration and counts as session 2.
        Assert.True(Recorded("[Firebase Analytics] session " + country + " duration="));
        Assert.True(Recorded("[AppsFlyer] session_2"));
        Assert.Empty(Host.Errors);
    }
}
