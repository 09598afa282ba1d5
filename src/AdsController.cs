/*
 * Wraps the ad-mediation calls for interstitial and rewarded video ads, and keeps this object
 * alive across scene loads. Interstitials are gated by a counter saved in PlayerPrefs under
 * "AdTurn". GetAds requests an interstitial if none is loaded and raises the counter. ShowAds
 * displays one only once the counter reaches showInterstitialAdTurn, and the show callback sets it
 * back to zero. Rewarded videos are requested at startup and again from Update while none is
 * ready. Callers must set the reward type before ShowRewardVideo, because the completion callback
 * grants whatever type is stored at that moment.
 */
using UnityEngine;
using Heyzap;

public class AdsController : MonoBehaviour
{
    /// <summary>
    /// Matched against DataManager reward constants in TriggerReward. It is not cleared after a
    /// reward, so it keeps its value until the next SetRewardType call.
    /// </summary>
    string rewardType; // Energy, Exp, Drop

    /// <summary>
    /// Number of GetAds calls needed before ShowAds may display an interstitial. With 3, the third
    /// GetAds brings AdTurn from 2 to 3, and the next ShowAds then shows an ad if one is loaded.
    /// </summary>
    int showInterstitialAdTurn = 3;

    /// <summary>
    /// Seconds left before Update retries a rewarded-video request. It is reloaded from
    /// requestTimer after each retry.
    /// </summary>
    float updateAdRequestTimer = 3;
    float requestTimer = 3;

    void Start()
    {
        DontDestroyOnLoad(this);

        // Mediation is started before the first rewarded and interstitial requests are sent.
        MisavikAdsMediation.MisavikMediationStart();
        RequestRewardVideo();
        RequestInterstitialAd();
    }

    void Update()
    {
        // The countdown only runs while no video is ready. When a video becomes ready the timer is
        // not reset, so it resumes from where it stopped.
        if (!IsRewardVideoReady())
        {
            updateAdRequestTimer -= Time.deltaTime;

            if (updateAdRequestTimer <= 0)
            {
                RequestRewardVideo();
                updateAdRequestTimer = requestTimer;
            }
        }
    }

    public void GetAds()
    {
        if (!IsInterstitialAdReady())
        {
            RequestInterstitialAd();
        }

        // The counter rises on every call, whether or not an interstitial was already loaded.
        SetAdTurn(AdTurn() + 1);
    }

    public void ShowAds()
    {
        // Nothing here resets the counter. If no interstitial is ready, AdTurn stays at or above
        // the threshold, so the next ShowAds tries again.
        if (AdTurn() >= showInterstitialAdTurn)
        {
            if (IsInterstitialAdReady())
            {
                ShowInterstitialAd();
            }
        }
    }

    bool IsInterstitialAdReady()
    {
        return MisavikAdsMediation.MisavikMediationIsInterstitialReady();
    }

    void RequestInterstitialAd()
    {
        MisavikAdsMediation.MisavikMediationRequestInterstitial();
    }

    void ShowInterstitialAd()
    {
        MisavikAdsMediation.MisavikMediationShowInterstitial(InterstitialListner);
    }

    void InterstitialListner(string adState, string adTag)
    {
        // Only the "show" state resets the counter, so an interstitial that fails to appear does
        // not restart the count.
        if (adState.Equals("show"))
        {
            ResetAdTurn();
        }
    }

    public void RequestRewardVideo()
    {
        MisavikAdsMediation.MisavikMediationRequestRewardedVideo();
    }

    public bool IsRewardVideoReady()
    {
        return MisavikAdsMediation.MisavikMediationIsRewardedVideoReady();
    }

    public void ShowRewardVideo()
    {
        MisavikAdsMediation.MisavikMediationShowRewardedVideo(RewardVideoListner);
    }

    void RewardVideoListner(string adState, string adTag)
    {
        // Both completed and incomplete results request a fresh video when none is loaded. Only a
        // completed one grants the reward, and any other state is ignored.
        if (adState.Equals("incentivized_result_complete"))
        {
            if (!IsRewardVideoReady())
            {
                RequestRewardVideo();
            }

            Debug.Log("HEYZAP REWARD WATCHED!");

            TriggerReward();
        }
        if (adState.Equals("incentivized_result_incomplete"))
        {
            if (!IsRewardVideoReady())
            {
                RequestRewardVideo();
            }

            Debug.Log("HEYZAP REWARD NOT WATCHED!");
        }
    }

    public void SetRewardType(string type)
    {
        rewardType = type;
    }

    void TriggerReward()
    {
        // A type that matches none of these branches grants nothing.
        if (rewardType == DataManager.rewardEnergy)
        {
            DataManager.AddEnergy(1);

            BattleText.TriggerBonusPopUp("+1 Energy");
        }

        else if (rewardType == DataManager.rewardExpBonus)
        {
            // This branch has no unlocked check, unlike the drop bonus below, so watching again
            // calls UnlockItem again with the same key.
            DataManager.UnlockItem(DataManager.rewardExpBonus);

            BattleText.TriggerBonusPopUp("x" + DataManager.rewardExpBonusValue + " Exp Bonus Activated");
        }

        else if (rewardType == DataManager.rewardPowerPointDropBonus)
        {
            if (!DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
            {
                DataManager.UnlockItem(DataManager.rewardPowerPointDropBonus);

                BattleText.TriggerBonusPopUp("x" + DataManager.rewardPowerPointDropBonusValue + " Power Point Drop Bonus Activated");
            }
        }

        else if (rewardType == DataManager.rewardNextChallenge)
        {
            // The next-challenge and retry rewards both add 2 energy, move the game on through
            // UIController and set rewardDeactivate.
            DataManager.AddEnergy(2);
            
            UIController uiController = new UIController();
            uiController.NextChallenge();

            BattleText.TriggerBonusPopUp("+2 Energy Ad Reward");

            DataManager.rewardDeactivate = true;
        }
            
        else if (rewardType == DataManager.rewardRetry)
        {
            DataManager.AddEnergy(2);
            
            UIController uiController = new UIController();
            uiController.Restart();

            BattleText.TriggerBonusPopUp("+2 Energy Ad Reward");

            DataManager.rewardDeactivate = true;
        }
    }

    // AdTurn Settings
    public int AdTurn(){
        // GetInt returns 0 when the key is missing, so a first run starts at zero. The stored
        // count carries over between sessions.
        return PlayerPrefs.GetInt("AdTurn");
    }

    public static void ResetAdTurn(){
        PlayerPrefs.SetInt("AdTurn", 0);
    }

    public static void SetAdTurn(int value){
        PlayerPrefs.SetInt("AdTurn", value);
    }
}
