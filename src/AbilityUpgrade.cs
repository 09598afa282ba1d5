/*
 * Drives one ability card in the character customization screen. Each frame Update reads the
 * player level, the unlock list and the equip slot from DataManager into unlocked and equiped.
 * LateUpdate then shows the locked or unlocked panel and picks which of the four buttons is
 * visible. Equip and Unequip are button handlers that write the equip slot, move power points
 * through the shared UICharacterCustomization, and record the equipped ability's cost under a
 * per-abilityType stat key so the next swap can refund it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityUpgrade : MonoBehaviour {

    UICharacterCustomization customizationController;

    /// <summary>
    /// Equip slot key passed to DataManager; cards with the same value share one slot and one
    /// recorded cost.
    /// </summary>
    public string abilityType = "Combo Attack";

    public Color _lockedColor;

    public bool isEnergyAttack;
    public Text textAbilityName;
    public GameObject ability;
    /// <summary>
    /// Set from the ability object's name in Start and used as the key into the unlock list.
    /// </summary>
    string abilityID;

    public int abilityCost = 1;
    public Text textAbilityCost;

    public bool unlocked;
    public int requiredLevelToUnlock;
    public bool equiped;

    public bool hintLevel;
    public bool hintChallenge;
    public string challenge;
    public bool hintBoss;
    public string bossName;
    public GameObject[] buttons; // 0 equip, 1 equiped, 2 unequip, 3 PP
    public GameObject[] panels; // 0 locked 1 unlocked

    // Use this for initialization
    void Start() {
        customizationController = GameObject.Find("CustomizationController").GetComponent<UICharacterCustomization>();
        abilityID = ability.name;

        if (isEnergyAttack == true) {
            // The ability object must carry EnergyAttack when isEnergyAttack is set and
            // PhysicalAttack otherwise, or GetComponent returns null here.
            textAbilityName.text = ability.GetComponent<EnergyAttack>().blastName;
        } else {
            textAbilityName.text = ability.GetComponent<PhysicalAttack>().attackName;
        }

        textAbilityCost.text = abilityCost + " PP";

        panels[0].GetComponent<Image>().color = _lockedColor;
    }

    void Update() {
        // Unlock the ability if the player level is equal to or higher then requirement
        if (DataManager.GetStat(DataManager.level) >= requiredLevelToUnlock || DataManager.IsItemUnlocked(abilityID)) {
            unlocked = true;
        }
        else {
            unlocked = false;
        }

        // Sets the equiped bool to true or false
        if (DataManager.GetEquip(abilityType) != ability.name) {
            equiped = false;
        }
        else {
            equiped = true;
        }

    }

    void LateUpdate() {
        // Enable or disable Locked and Unlocked panels
        if (!unlocked) {
            panels[0].SetActive(true);
            panels[1].SetActive(false);
        }
        else {
            panels[0].SetActive(false);
            panels[1].SetActive(true);
            // If not equiped...
            if (!equiped) {

                // If not enough PPs, set active buttons to PPs
                if ((customizationController.powerPoints + CurrentlyEquipedAbilityvalue()) < abilityCost) {
                    buttons[0].SetActive(false);
                    buttons[1].SetActive(false);
                    buttons[2].SetActive(false);
                    buttons[3].SetActive(true);
                }
                else {
                    // Reached when free points plus the slot's refundable recorded cost cover
                    // abilityCost, e.g. 1 free + 2 recorded = 3 against a cost of 3.
                    buttons[0].SetActive(true);
                    buttons[1].SetActive(false);
                    buttons[2].SetActive(false);
                    buttons[3].SetActive(false);
                }

            }
            // If equiped...
            else {
                buttons[0].SetActive(false);
                buttons[1].SetActive(true);
                buttons[2].SetActive(true);
                buttons[3].SetActive(false);
            }
        }

        // Runs after the branches above, so for the combo attack slot the unequip button stays
        // hidden even while equipped.
        if (abilityType == DataManager.comboAttack) {
            buttons[2].SetActive(false);
        }

    }

    public void Equip() {
        // Order matters: refund the slot's recorded cost, point the slot at this ability, record
        // this cost, then charge it; e.g. recorded 2, cost 3 and 1 free point give 3 and then 0
        // points.
        customizationController.ReturnPowerPoints(CurrentlyEquipedAbilityvalue());
        DataManager.Equip(abilityType, ability.name);
        SetCurrentAbilityValue(abilityCost);
        customizationController.RemovePowerPoints(abilityCost);
        Debug.Log(abilityType + " " + (int)DataManager.GetStat("Current Equiped" + abilityType + "Ability Value"));
    }

    public void Unequip() {
        // Refunds this card's abilityCost and sets the recorded cost to 0, so a later Equip in
        // this slot refunds nothing.
        DataManager.Equip(abilityType, string.Empty);
        customizationController.ReturnPowerPoints(abilityCost);
        SetCurrentAbilityValue(0);
        Debug.Log(abilityType + " " + (int)DataManager.GetStat("Current Equiped" + abilityType + "Ability Value"));
    }

    void SetCurrentAbilityValue(int value) {
        // The key embeds the slot name, e.g. "Combo Attack" gives "Current EquipedCombo
        // AttackAbility Value".
        DataManager.SetStat("Current Equiped" + abilityType + "Ability Value", value);
    }

    int CurrentlyEquipedAbilityvalue() {
        return (int)DataManager.GetStat("Current Equiped" + abilityType + "Ability Value");
    }

    public void UpenHint(GameObject window) {
        // The window prefab must carry UIPopUpWindow; the hint only states the level requirement.
        GameObject currentWindow = Instantiate(window);
        UIPopUpWindow hintWindow = currentWindow.GetComponent<UIPopUpWindow>();

        hintWindow.title = "How to unlock";

        hintWindow.requiredLevelToUnlock = true;
        hintWindow.requiredLevel = requiredLevelToUnlock;
    }

}
