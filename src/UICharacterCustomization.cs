/*
 * Character stats screen. Every frame it reads the stored stats from DataManager, derives health,
 * power-up rate, power dash, critical chance and drop chance from them, and writes formatted
 * values into the stat texts. Upgrade levels come from StatUpgrade components found by tag in
 * Awake. CalculateStatUpgrades sums them per stat name and saves the totals to DataManager, and
 * the next frame's display reads those totals. Tab handling shows one panel and tints one button
 * at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterCustomization : MonoBehaviour
{
    [Header("Character Stats")]
    public int powerPoints;
    public int level;
    public long currentExp;
    public long expToLevelUp;
    public long basePowerLevel;
    public long fullPowerLevel;
    public long health;
    public int luck;
    public float criticalChance;
    public float rewardDropChance;
    public int powerUp;
    public float powerDash;
    public float speed;

    [Header("Display Stats")]
    public Text textLevelStatus;
    public Text textExpStatus;
    public Text textPowerPointsStatus;
    public Text textBasePowerLevelStatus;
    public Text textFullPowerLevelStatus;
    public Text textLuckStatus;
    public Text textSpeedStatus;
    public Text textCriticalChanceStatus;
    public Text textRewardDropChanceStatus;
    public Text textPowerUpStatus;
    public Text textPowerDashStatus;
    public Text textHealthStatus;

    [Header("List of All Stat Upgrades")]
    public List<StatUpgrade> statUpgrades;
    /// <summary>
    /// Totals filled by CalculateStatUpgrades and then saved as stats.
    /// </summary>
    public int basePowerLevelUpgradeValue;
    public int fullPowerLevelUpgradeValue;
    public float luckUpgradeValue;
    public float speedUpgradeValue;

    [Header("Tabbing")]
    public Color32 buttonActiveColor;
    public Color32 buttonUnactiveColor;
    public GameObject[] panels;
    public Button[] panelButtons;

    void Awake()
    {
        // Awake fills the upgrade list before Start's CalculateStatUpgrades, which needs it.
        InitStatUpgrades();

        ActivateButton(panelButtons[0]);
    }

    void Start()
    {
        CalculateStatUpgrades();

        OpenPanel(panels[0]);
    }

    void Update()
    {
        UIUpdate();
    }

    void UIUpdate()
    {
        // Calculation
        {
            // Get Stats
            {
                // Stored stats are cast to int or long, so any fraction is dropped.
                level = (int)DataManager.GetStat(DataManager.level);
                currentExp = (long)DataManager.GetStat(DataManager.currentExp);
                expToLevelUp = (long)DataManager.GetStat(DataManager.expToLevelUp);
                powerPoints = (int)DataManager.GetStat(DataManager.powerPoints);
                basePowerLevel = (long)DataManager.StatCalculate(DataManager.basePowerLevel, DataManager.basePowerLevelUpgrade, DataManager.basePowerLevelUpgradeMultiplier);
                fullPowerLevel = (long)DataManager.StatCalculate(DataManager.fullPowerLevel, DataManager.fullPowerLevelUpgrade, DataManager.fullPowerLevelUpgradeMultiplier);
                // Uses long integer division before the multiplier. For example, base 100 and full
                // 301 give 401 / 2 = 200, which is then multiplied by healthMultiplier and
                // truncated to long.
                health = (long)((basePowerLevel + fullPowerLevel) / 2 * DataManager.healthMultiplier);
                if (health < DataManager.minimumAlowedHealth) { health = DataManager.minimumAlowedHealth; }
                luck = (int)DataManager.GetStat(DataManager.luckUpgrade);
                // Speed is cast to int before it reaches the float field, so fractions are lost
                // here as well.
                speed = (int)DataManager.GetStat(DataManager.speedUpgrade);
            }

            // Calculate Some Derivatives
            {
                // The ratio uses basePowerLevel before the display step below caps it. For
                // example, if defaultPowerUpSpeed were 10, base 50 and full 200 give 10 × 0.25 =
                // 2.5, stored as 2.
                powerUp = (int)(DataManager.defaultPowerUpSpeed * ((float)basePowerLevel / fullPowerLevel));
                powerDash = DataManager.speed + (speed * DataManager.speedPowerDashUpgradeMultiplier);
                criticalChance = (luck * DataManager.luckCriticalChanceMultiplier);
                if (DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
                {
                    // With the drop bonus unlocked, the whole chance is scaled. For example, luck
                    // 10 × 0.1 + base 1 = 2, and a bonus value of 2 makes it 4.
                    rewardDropChance = (luck * DataManager.luckPowerPointDropChanceMultiplier + DataManager.basePowerPointDropChance) * DataManager.rewardPowerPointDropBonusValue;
                }
                else
                {
                    rewardDropChance = (luck * DataManager.luckPowerPointDropChanceMultiplier + DataManager.basePowerPointDropChance);
                }
            }
        }

        // Stats Update
        {
            // Level
            textLevelStatus.text = string.Empty + (int)DataManager.GetStat(DataManager.level);
            
            // Exp
            textExpStatus.text = string.Empty + DataManager.ParseLongInteger(currentExp) + " / " + DataManager.ParseLongInteger(expToLevelUp);

            // Power Points
            textPowerPointsStatus.text = string.Empty + powerPoints + "/" + DataManager.GetStat(DataManager.powerPointsPool);

            // Base Power Level
            if (basePowerLevel > fullPowerLevel)
            {
                // The cap affects only the displayed value. The stored stat stays as it is and is
                // read again next frame, while the red colour marks that base exceeds full.
                basePowerLevel = fullPowerLevel;
                textBasePowerLevelStatus.color = Color.red;
            }
            else
            {
                textBasePowerLevelStatus.color = Color.white;
            }
            textBasePowerLevelStatus.text = string.Empty + DataManager.ParseLongInteger(basePowerLevel);

            // Full Powerl Level
            textFullPowerLevelStatus.text = string.Empty + DataManager.ParseLongInteger(fullPowerLevel);

            // Health
            textHealthStatus.text = string.Empty + DataManager.ParseLongInteger(health);

            // PowerUp
            textPowerUpStatus.text = DataManager.ParseToDecimal(DataManager.RoundToDecimal(powerUp, 10)) + " en/sec";

            // Speed
            textSpeedStatus.text = string.Empty + (int)speed;

            // Power Dash
            textPowerDashStatus.text = "x" + DataManager.ParseToDecimal(DataManager.RoundToDecimal(powerDash, 100));

            // Luck
            textLuckStatus.text = string.Empty + luck;

            // Critical Chance
            textCriticalChanceStatus.text = string.Empty + DataManager.ParseToDecimal(DataManager.RoundToDecimal(criticalChance, 10)) + "%";

            // Reward Drop Chance
            if (DataManager.GetStat(DataManager.powerPointsPool) >= DataManager.powerPointsCap)
            {
                // Once the power point pool reaches its cap, this message replaces the percentage.
                textRewardDropChanceStatus.text = "You have collected all PP";
            }
            else
            {
                textRewardDropChanceStatus.text = string.Empty + DataManager.ParseToDecimal(DataManager.RoundToDecimal(rewardDropChance, 10)) + "%";
            }

            // Cap Messages
            if (DataManager.GetStat(DataManager.level) == DataManager.levelCap)
            {
                // This must come after the exp text is set above, since it overwrites that text at
                // the level cap.
                textExpStatus.text = "MAXIMUM POTENTIAL REACHED";
            }
        }
    }

    void InitStatUpgrades()
    {
        // The list is rebuilt from scratch, so repeated calls do not add duplicates.
        statUpgrades = new List<StatUpgrade>();

        // FindGameObjectsWithTag returns only active objects, hence the error below when the panel
        // is disabled.
        GameObject[] statUpgradesInstance = GameObject.FindGameObjectsWithTag("StatUpgrade");

        if (statUpgradesInstance.Length > 0)
        {
            foreach (GameObject statUpgrade in statUpgradesInstance)
            {
                statUpgrades.Add(statUpgrade.GetComponent<StatUpgrade>());
            }
        }
        else
        {
            Debug.LogError("There were no upgrades found!\nPanel-StatUpgrades may be disabled. Panel-StatUpgrades must be enabled in the scene.");
        }
    }

    public void CalculateStatUpgrades()
    {
        // Reset
        {
            // The totals are reset first, so repeated calls recompute them instead of adding to
            // the previous sums.
            basePowerLevelUpgradeValue = 0;
            fullPowerLevelUpgradeValue = 0;
            luckUpgradeValue = 0;
            speedUpgradeValue = 0;
        }

        // Calculate
        foreach (StatUpgrade statUpgrade in statUpgrades)
        {
            // Each upgrade adds statValue × statLevel. For example, value 5 at level 3 adds 15 to
            // its stat's total. Names other than the four below add nothing.
            int value = statUpgrade.statValue * statUpgrade.statLevel;

            if (statUpgrade.statName == "Base Power Level")
            {
                basePowerLevelUpgradeValue += value;
            }

            else if (statUpgrade.statName == "Full Power Level")
            {
                fullPowerLevelUpgradeValue += value;
            }

            else if (statUpgrade.statName == "Luck")
            {
                luckUpgradeValue += value;
            }

            else if (statUpgrade.statName == "Speed")
            {
                speedUpgradeValue += value;
            }
        }

        // Save
        DataManager.SetStat(DataManager.basePowerLevelUpgrade, basePowerLevelUpgradeValue);
        DataManager.SetStat(DataManager.fullPowerLevelUpgrade, fullPowerLevelUpgradeValue);
        DataManager.SetStat(DataManager.luckUpgrade, luckUpgradeValue);
        DataManager.SetStat(DataManager.speedUpgrade, speedUpgradeValue);
    }

    public void OpenPanel(GameObject panelToOpen)
    {
        // Close all panels
        foreach (GameObject panel in panels)
        {
            // Every listed panel is closed before the chosen one is opened, so only one stays
            // visible.
            panel.SetActive(false);
        }

        // Open Particular Panel
        panelToOpen.SetActive(true);
    }

    public void ActivateButton(Button thisButton)
    {
        // Set all buttons to unactivated color
        foreach (Button panelButton in panelButtons)
        {
            // ColorBlock is a struct, so the changed copy must be assigned back to the button for
            // the tint to apply.
            ColorBlock colorBlock = panelButton.colors;
            colorBlock.normalColor = buttonUnactiveColor;

            panelButton.colors = colorBlock;
            Debug.Log("Unactivated Panel: " + panelButton.name);
        }

        // Set proper button to activated color
        ColorBlock thisColorBlock = thisButton.colors;
        thisColorBlock.normalColor = buttonActiveColor;
        thisButton.colors = thisColorBlock;
    }

    public void RemovePowerPoints(int value)
    {
        // Adjusts the stored power points directly. The display picks up the change on the next
        // frame.
        DataManager.SetStat(DataManager.powerPoints, DataManager.GetStat(DataManager.powerPoints) - value);
    }

    public void ReturnPowerPoints(int value)
    {
        DataManager.SetStat(DataManager.powerPoints, DataManager.GetStat(DataManager.powerPoints) + value);
    }
}
