// Stand-in for the ad mediation plug-in (Heyzap / MisavikAdsMediation). No ad network is reached:
// an ad is loaded at once when asked for and plays through when shown. A rewarded video ends
// watched unless a test sets watchRewardedVideos to false. What the game was sent is kept in `shown`.
using System.Collections.Generic;

namespace Heyzap
{
    public delegate void AdListener(string adState, string adTag);

    public static class MisavikAdsMediation
    {
        public static bool started, interstitialLoaded, rewardedVideoLoaded;
        public static bool watchRewardedVideos = true;
        public static readonly List<string> shown = new List<string>();

        public static void MisavikMediationStart() => started = true;

        public static void MisavikMediationRequestInterstitial() => interstitialLoaded = true;
        public static bool MisavikMediationIsInterstitialReady() => interstitialLoaded;
        public static void MisavikMediationShowInterstitial(AdListener listener)
        {
            if (!interstitialLoaded) return;
            interstitialLoaded = false;
            Send(listener, "show", "interstitial");
        }

        public static void MisavikMediationRequestRewardedVideo() => rewardedVideoLoaded = true;
        public static bool MisavikMediationIsRewardedVideoReady() => rewardedVideoLoaded;
        public static void MisavikMediationShowRewardedVideo(AdListener listener)
        {
            if (!rewardedVideoLoaded) return;
            rewardedVideoLoaded = false;
            Send(listener, "show", "rewarded");
            Send(listener, watchRewardedVideos ? "incentivized_result_complete" : "incentivized_result_incomplete", "rewarded");
        }

        static void Send(AdListener listener, string adState, string adTag)
        {
            shown.Add(adTag + " " + adState);
            listener(adState, adTag);
        }
    }
}
