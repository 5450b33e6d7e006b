// Stand-in for the ad network: banners and interstitials report their impression, a rewarded video plays to its end.
using System;
using UnityEngine;

public static class AdNetwork
{
    public static void ShowBanner(Action onImpression)
    {
        Host.Record("AdNetwork", "banner impression");
        if (onImpression != null)
        {
            onImpression();
        }
    }

    public static void ShowInterstitial(Action onImpression)
    {
        Host.Record("AdNetwork", "interstitial impression");
        if (onImpression != null)
        {
            onImpression();
        }
    }

    public static void ShowRewardedVideo(Action onImpression, Action onCompleted)
    {
        Host.Record("AdNetwork", "rewarded video impression");
        if (onImpression != null)
        {
            onImpression();
        }
        Host.Record("AdNetwork", "rewarded video completed");
        if (onCompleted != null)
        {
            onCompleted();
        }
    }
}
