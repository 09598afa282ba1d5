/*
 * Drives one node in a tree of transformation upgrades, where a node is enabled only while its
 * parent node is equipped. Start links each listed child back to this node. Each LateUpdate
 * recomputes enabled, unlocked and equipped from DataManager, totals this node's cost plus its
 * equipped children's pools into poolValue, stores it under a per-slot key and sets panels and
 * buttons. Equip first refunds and resets every equipped sibling under the same hierarchy parent,
 * then equips this node, charges its cost and rewrites the pool keys.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class TransformationUpgrade : MonoBehaviour {
    
    UICharacterCustomization characterCustomization;

    // Transformation ID
    public string transformationSlotID;
    /// <summary>
    /// This field and the next are refreshed each Update from DataManager and are not read
    /// elsewhere in this class.
    /// </summary>
    public string currentlyEquipedTransformation;
    public string currentTransformationPPPoolValue;
    public TransformationAbility transformation;
    public string transformationName;
    public int transformationLevel;
    public int transformationCost;
    /// <summary>
    /// PP held by this node: while equipped, its own cost plus the pools of its equipped children;
    /// 0 after Unequip or ResetEquip.
    /// </summary>
    public int poolValue;

    public int requiredLevelToUnlock;
    public bool unlocked;
    public Color32 _lockedColor;
    public bool equiped;

    public Text textTransformationName;
    public Text textTransformationCost;
    public GameObject panelUpgrade;
    public GameObject panelLocked;
    public GameObject panelUnlocked;

    public GameObject buttonEquip;
    public GameObject buttonUnequip;
    public GameObject buttonEquiped;
    public GameObject buttonNotEnoughPP;


    /// <summary>
    /// Assigned by the parent's Start; null marks a root node, which LateUpdate always treats as
    /// enabled.
    /// </summary>
    public TransformationUpgrade parent;
    public List<TransformationUpgrade> children;

    public bool isEnabled = true;
    public bool resetEquip = true;

    /// <summary>
    /// Makes Unequip and ResetEquip act once per equipped state; LateUpdate clears it every frame
    /// while this node is equipped.
    /// </summary>
    private bool triggerUnequip = true;

    void Awake() {
        transformationName = transformation.name;

        panelLocked.GetComponent<Image>().color = _lockedColor;
    }


    // Use this for initialization
    void Start() {
        characterCustomization = GameObject.Find("CustomizationController").GetComponent<UICharacterCustomization>();

        // Slot key shared by every node with the same transformationLevel; the equip entry and the
        // pool stat hang off it.
        transformationSlotID = "Transformation Level " + transformationLevel;

        // transformation.name must contain '-', see GetTransformationName.
        textTransformationName.text = GetTransformationName(transformationName);
        textTransformationCost.text = transformationCost + " PP";

        // Find all child components and set the parent
        if (children.Count > 0) {
            foreach (TransformationUpgrade child in children) {
                // Gives each child a parent so the child's LateUpdate can follow this node's equip
                // state.
                child.parent = GetComponent<TransformationUpgrade>();
            }
        }

    }

    void Update() {
        currentlyEquipedTransformation = DataManager.GetEquip(transformationSlotID);
        currentTransformationPPPoolValue = string.Empty + GetTransformationPowerPointPoolValue();
    }

    void LateUpdate() {
        // Check if parent is equiped. If so set enabled to true
        if (parent != null) {
            if (parent.equiped) {
                isEnabled = true;
            } else {
                isEnabled = false;
                // Losing the parent's equip clears this node's slot and pool without refunding PP.
                ResetEquip();
            }
        } else {
            isEnabled = true;
        }

        // Unlock the ability if the player level is equal to or higher then requirement
        if (DataManager.GetStat(DataManager.level) >= requiredLevelToUnlock || DataManager.IsItemUnlocked(transformationName)) {
            unlocked = true;
        }
        else {
            unlocked = false;
        }

        // Sets the equiped bool to true or false
        if (DataManager.GetEquip(transformationSlotID) != transformationName) {
            equiped = false;

        } else {
            equiped = true;

            // If there are any children of this transformation, check if any are equiped
            //      if they are equiped, add their values to this PP pool

            // Reset Boolean value
            triggerUnequip = false;
            // Example: cost 3 with two equipped children holding 2 and 4 gives a pool of 9,
            // written under the slot's "Branch Pool" key.
            poolValue = transformationCost;

            // If equiped, check children
            if (children.Count > 0) {
                foreach (TransformationUpgrade child in children) {
                    if (child.equiped) {
                        poolValue += child.poolValue;
                    }
                }
            }
            AdjustTransformationPowerPointPool(poolValue);
        }

        panelUpgrade.SetActive(isEnabled);
        panelUnlocked.SetActive(unlocked);

        if (unlocked) {
            panelLocked.SetActive(false);
        }
        else {
            panelLocked.SetActive(true);
        }

        // If not equiped...
        if (!equiped) {

            // If not enough PPs, set active buttons to PPs
            if ((characterCustomization.powerPoints + GetTransformationPowerPointPoolValue()) < transformationCost) {
                buttonEquip.SetActive(false);
                buttonUnequip.SetActive(false);
                buttonEquiped.SetActive(false);
                buttonNotEnoughPP.SetActive(true);
            }
            else {
                // Shown when free points plus this slot's stored pool reach transformationCost,
                // e.g. 2 free + 3 pooled against a cost of 4.
                buttonEquip.SetActive(true);
                buttonUnequip.SetActive(false);
                buttonEquiped.SetActive(false);
                buttonNotEnoughPP.SetActive(false);
            }

        }
        // If equiped...
        else {
            buttonEquip.SetActive(false);
            buttonUnequip.SetActive(true);
            buttonEquiped.SetActive(true);
            buttonNotEnoughPP.SetActive(false);
        }

    }


    ///////////////////EQUIP/UNEQUIP FUNCTIONS//////////////////////
    public void Equip() {
        // Unequip any currently equiped transformations in the tree
        foreach (Transform t in transform.parent) {
            // Walks every sibling under the same hierarchy parent, this object included; each
            // sibling object is expected to carry a TransformationUpgrade.
            TransformationUpgrade t_upgrade = t.GetComponent<TransformationUpgrade>();

            if (t_upgrade.equiped) {
                // Refunds the sibling's whole pool before zeroing it, since ResetEquip on its own
                // returns no PP.
                t_upgrade.characterCustomization.ReturnPowerPoints(t_upgrade.poolValue);
                t_upgrade.poolValue = 0;
                t_upgrade.ResetEquip();
            }
        }

        // Equip current selection
        DataManager.Equip(transformationSlotID, transformationName);
        // The stored pool is set to the bare cost here; the next LateUpdate adds equipped children
        // back once this node reads as equipped.
        characterCustomization.RemovePowerPoints(transformationCost);

        // Adjusts this poolValue
        AdjustTransformationPowerPointPool(transformationCost);

        // Adjusts the parent poolValue by calling parents method
        if (parent != null) {
            // Rewrites the parent's stored pool from its current poolValue; the parent's next
            // LateUpdate adds this node's pool into it.
            parent.AdjustTransformationPowerPointPool(parent.poolValue);
        }
        
    }

    public void Unequip() {
        if (!triggerUnequip) {
            DataManager.Equip(transformationSlotID, string.Empty);
            // Refunds the whole pool, including the equipped children's share counted in
            // LateUpdate, then zeroes it.
            characterCustomization.ReturnPowerPoints(poolValue);
            poolValue = 0;
            AdjustTransformationPowerPointPool(poolValue);
            triggerUnequip = true;
        }
    }

    public void ResetEquip() {
        if (!triggerUnequip) {
            // Same steps as Unequip except that no PP is returned.
            DataManager.Equip(transformationSlotID, string.Empty);
            poolValue = 0;
            AdjustTransformationPowerPointPool(poolValue);
            triggerUnequip = true;
        }
    }

    ///////////////MODIFY PP VALUE BASED ON SELECTION/////////////
    void SetCurrentlyEquipedTransformationValue(string slotID, int value) {
        // Key is the slot ID followed by "Current Value".
        DataManager.SetStat(slotID + "Current Value", value);
    }

    int GetCurrentlyEquipedTransformationValue(string transformationSlot) {
        return (int)DataManager.GetStat(transformationSlot + "Current Value");
    }

    public void AdjustTransformationPowerPointPool(int value) {
        // Key is the slot ID followed by "Branch Pool", e.g. "Transformation Level 2Branch Pool".
        DataManager.SetStat(transformationSlotID + "Branch Pool", value);
        Debug.Log(transformationSlotID + " Pool: " + GetTransformationPowerPointPoolValue());
    }

    public int GetTransformationPowerPointPoolValue() {
        return (int)DataManager.GetStat(transformationSlotID + "Branch Pool");
    }

    public void UpenHint(GameObject window) {
        // The window prefab must carry UIPopUpWindow; the hint only states the level requirement.
        GameObject currentWindow = Instantiate(window);
        UIPopUpWindow hintWindow = currentWindow.GetComponent<UIPopUpWindow>();

        hintWindow.title = "How to unlock";

        hintWindow.requiredLevelToUnlock = true;
        hintWindow.requiredLevel = requiredLevelToUnlock;
    }

    private string GetTransformationName(string tName) {
        char splitter = '-';
        // Takes the text after the first '-' and drops its first character, e.g. "Form - Blaze"
        // gives "Blaze"; a name without '-' makes splitString[1] throw.
        string[] splitString = tName.Split(splitter);
        tName = splitString[1].Substring(1);
        return tName;
    }
}
