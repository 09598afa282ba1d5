/*
 * Drives three reward-video buttons (energy, exp bonus, drop bonus) from the AdsController found
 * by tag. Every LateUpdate repaints them. When no rewarded video is loaded, all three show as
 * unavailable with a connection hint. Otherwise each one shows as available or as already active,
 * depending on the energy level or on whether its bonus is unlocked. The button handlers repeat
 * the same checks, store the reward type on AdsController and only then start the video, so the
 * reward granted on completion matches the button pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardVideoController : MonoBehaviour
{
    public Color32 available;
    public Color32 active;
    public Color32 unavailable;

    public Image buttonRewardEnergy;
    public Text textRewardEnergy;

    public Image buttonRewardExp;
    public Text textRewardExp;

    public Image buttonRewardDrop;
    public Text textRewardDrop;

    public Text noInternetConnection;

    AdsController adsController;

    void OnEnable()
    {
        // The lookup runs only while the field is empty, so later enables reuse the cached
        // component. The scene must hold an object tagged "AdsController" that carries that
        // component.
        if (adsController == null)
        {
            adsController = GameObject.FindWithTag("AdsController").GetComponent<AdsController>();
        }
    }

    void LateUpdate()
    {
        // Polled every frame, so the buttons follow changes in video availability without any
        // callback.
        if (adsController.IsRewardVideoReady())
        {
            // If energy is not max
            if (DataManager.GetGameEnergy() < DataManager.maxGameEnergy)
            {
                buttonRewardEnergy.color = available;
                textRewardEnergy.text = "Watch";
            }
            else
            {
                buttonRewardEnergy.color = active;
                textRewardEnergy.text = "Energy Full";
            }

            if (!DataManager.IsItemUnlocked(DataManager.rewardExpBonus))
            {
                buttonRewardExp.color = available;
                textRewardExp.text = "Watch";
            }
            else
            {
                buttonRewardExp.color = active;
                textRewardExp.text = "Activated";
            }

            if (!DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
            {
                buttonRewardDrop.color = available;
                textRewardDrop.text = "Watch";
            }
            else
            {
                buttonRewardDrop.color = active;
                textRewardDrop.text = "Activated";
            }

            noInternetConnection.text = string.Empty;
        }
        else
        {
            // Energy 
            buttonRewardEnergy.color = unavailable;
            textRewardEnergy.text = "Video Unavailable";

            // Exp
            buttonRewardExp.color = unavailable;
            textRewardExp.text = "Video Unavailable";

            // Drop
            buttonRewardDrop.color = unavailable;
            textRewardDrop.text = "Video Unavailable";

            noInternetConnection.text = "Connect to internet and restart the game!";
        }
    }

    public void EnergyRewardVideo()
    {
        // At max energy a press does nothing, which matches the "Energy Full" label.
        if (DataManager.GetGameEnergy() < DataManager.maxGameEnergy)
        {
            // The type must be set before the video starts, because the completion callback reads
            // it.
            adsController.SetRewardType(DataManager.rewardEnergy);

            adsController.ShowRewardVideo();
        }
    }

    public void ExpBonusRewardVideo()
    {
        // Once the bonus is unlocked, the press is ignored, which matches the "Activated" label.
        if (!DataManager.IsItemUnlocked(DataManager.rewardExpBonus))
        {
            adsController.SetRewardType(DataManager.rewardExpBonus);

            adsController.ShowRewardVideo();
        }
    }

    public void DropBonusRewardVideo()
    {
        if (!DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
        {
            adsController.SetRewardType(DataManager.rewardPowerPointDropBonus);

            adsController.ShowRewardVideo();
        }
    }
}
