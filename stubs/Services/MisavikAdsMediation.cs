// Stand-in for the ad mediation plug-in (Heyzap / MisavikAdsMediation). No ad network is reached:
// an ad is loaded at once when asked for and plays through when shown. A rewarded video ends
// watched unless a test sets watchRewardedVideos to false.
namespace Heyzap
{
    public delegate void AdListener(string adState, string adTag);

    public static class MisavikAdsMediation
    {
        public static bool started, interstitialLoaded, rewardedVideoLoaded;
        public static bool watchRewardedVideos = true;

        public static void MisavikMediationStart() => started = true;

        public static void MisavikMediationRequestInterstitial() => interstitialLoaded = true;
        public static bool MisavikMediationIsInterstitialReady() => interstitialLoaded;
        public static void MisavikMediationShowInterstitial(AdListener listener)
        {
            if (!interstitialLoaded) return;
            interstitialLoaded = false;
            listener("show", "interstitial");
        }

        public static void MisavikMediationRequestRewardedVideo() => rewardedVideoLoaded = true;
        public static bool MisavikMediationIsRewardedVideoReady() => rewardedVideoLoaded;
        public static void MisavikMediationShowRewardedVideo(AdListener listener)
        {
            if (!rewardedVideoLoaded) return;
            rewardedVideoLoaded = false;
            listener("show", "rewarded");
            listener(watchRewardedVideos ? "incentivized_result_complete" : "incentivized_result_incomplete", "rewarded");
        }
    }
}
