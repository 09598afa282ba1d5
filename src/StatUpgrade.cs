/*
 * Drives one upgradeable stat row with up to five purchasable levels. Awake loads the saved level
 * under a key built from statName and statRank and paints the level stars. OnEnable adds that key
 * to DataManager's unlock list once the player level meets the requirement. Each LateUpdate
 * repaints the row as locked or unlocked and chooses which of the add, remove and not-enough-PP
 * controls show. AddLevel and RemoveLevel spend or refund statCost through the shared
 * UICharacterCustomization and save the new level.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatUpgrade : MonoBehaviour {

    UICharacterCustomization customizationController;
    
    public GameObject locked;
    public GameObject unlocked;

    public Color32 _colorLocked;
    public Color32 _colorUnlocked;
    public string statName;
    public int statRank;
    public int statLevel;
    /// <summary>
    /// statName followed by statRank, e.g. "Speed" and 2 give "Speed2"; keys both the saved level
    /// and the unlock entry.
    /// </summary>
    string statID;
    public int statValue;
    public int statCost;
    public int requredLevelToUnlock;

    public Text textStatCost;
    public Text textRank;
    public Text textRequiredToUnlock;

    public Image icon;
    public Image[] levelIcons;

    public Color activeStar;
    public Color unactiveStar;

    public Button ButtonAdd;
    public Button ButtonRemove;
    
    public GameObject notEnoughPP;

    /// <summary>
    /// Cap for statLevel; levelIcons needs at least this many entries or UpdateIcons indexes past
    /// its end.
    /// </summary>
    int maxLevel = 5;

    void Awake() {
        customizationController = GameObject.Find("CustomizationController").GetComponent<UICharacterCustomization>();
        statID = statName + statRank;
        statLevel = (int)DataManager.GetStat(statID);
        Debug.Log("Stat Level: " + DataManager.GetStat(statID));
        UpdateIcons();

        textRank.text = string.Empty + statRank;
        textStatCost.text = statCost + " PP";
        textRequiredToUnlock.text = string.Empty + requredLevelToUnlock;
    }

    void OnEnable() {
        if (DataManager.GetStat(DataManager.level) >= requredLevelToUnlock) {
            // The unlock is written to DataManager, so it persists regardless of later level
            // checks; LateUpdate reads only the unlock list.
            DataManager.UnlockItem(statID);
        }
    }

    void LateUpdate() {
        if (DataManager.IsItemUnlocked(statID)) {
            GetComponent<Image>().color = _colorUnlocked;
            locked.SetActive(false);
            unlocked.SetActive(true);
        }
        else {
            GetComponent<Image>().color = _colorLocked;
            locked.SetActive(true);
            unlocked.SetActive(false);
        }

        UpdateButtons();
    }

    public void AddLevel() {
        // The level rises and PP is charged only when statCost is affordable; while below the cap
        // the current level is saved either way.
        if(statLevel < maxLevel) {
            if (customizationController.powerPoints >= statCost) {
                statLevel++;
                customizationController.RemovePowerPoints(statCost);
            }
            DataManager.SetStat(statID, statLevel);
        }
        UpdateIcons();
        Debug.Log("Current Stat Level: " + statLevel);
    }

    public void RemoveLevel() {
        // Floors the level at 0; each removed level refunds exactly statCost.
        if(statLevel > 0) {
            statLevel--;
            customizationController.ReturnPowerPoints(statCost);
            DataManager.SetStat(statID, statLevel);
        }
        UpdateIcons();
        Debug.Log("Current Stat Level: " + statLevel);
    }

    public void UpdateIcons() {
        for (int i = 0; i < maxLevel; i++) {
            // Colours the first statLevel stars active, e.g. level 3 lights indexes 0 to 2 and
            // dims 3 and 4.
            if (i <= statLevel - 1) {
                levelIcons[i].color = activeStar;
            }
            else {
                levelIcons[i].color = unactiveStar;
            }
        }
    }

    void UpdateButtons() {
        // Cost text and colour are reset every frame before the buttons are chosen.
        textStatCost.text = statCost + " PP";
        textStatCost.color = Color.white;

        // If no levels then only show add, or the not enough PP message
        if (statLevel <= 0) {
            // At level 0 there is nothing to remove, so the choice is only between the add button
            // and the not-enough-PP notice.
            if (customizationController.powerPoints >= statCost) {
                ButtonAdd.gameObject.SetActive(true);
                ButtonRemove.gameObject.SetActive(false);
                notEnoughPP.SetActive(false);
            } else {
                notEnoughPP.SetActive(true);
                ButtonAdd.gameObject.SetActive(false);
                ButtonRemove.gameObject.SetActive(false);
            }
        }
        // If level is max then only show remove
        else if (statLevel >= maxLevel) {
            ButtonAdd.gameObject.SetActive(false);
            ButtonRemove.gameObject.SetActive(true);
            notEnoughPP.SetActive(false);
        }
        // Otherwise show remove, and add only if there are enough PPs
        else {
            if (customizationController.powerPoints >= statCost) {
                ButtonAdd.gameObject.SetActive(true);
                ButtonRemove.gameObject.SetActive(true);
                notEnoughPP.SetActive(false);
            } else {
                notEnoughPP.SetActive(true);
                ButtonAdd.gameObject.SetActive(false);
                ButtonRemove.gameObject.SetActive(true);
            }
        }
    }
}
