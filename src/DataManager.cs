/*
 * Stores game state through static helpers over CryptoPlayerPrefs, with the chosen character in
 * plain PlayerPrefs. The static fields are storage keys and tuning constants. Numeric stats are
 * always saved as floats through SetStat and cast back to int or long when read. Unlock flags are
 * the strings "True" or "False" under the item name plus "Unlocked". The init methods use such a
 * flag so their body runs once. Reward deactivation reads an in-memory flag and reports through
 * BattleText.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    #region Stat List
    /// <summary>
    /// String fields here are storage keys passed to the get and set helpers, so renaming one makes
    /// values saved under the old key unreachable.
    /// </summary>
    public static string stageID = "Stage ID";

    public static string level = "Level";
    public static string powerPoints = "Power Points";
    public static string powerPointsPool = "Power Point Pool";
    public static string currentExp = "Current Exp";
    public static string expToLevelUp = "Exp To Level Up";

    /// <summary>
    /// Each base value is paired with an upgrade key and a multiplier for StatCalculate, for
    /// example StatCalculate(basePowerLevel, basePowerLevelUpgrade,
    /// basePowerLevelUpgradeMultiplier).
    /// </summary>
    public static int basePowerLevel = 10;
    public static string basePowerLevelUpgrade = "Min Power Level Upgrade";
    public static float basePowerLevelUpgradeMultiplier = 0.3f;
    public static int fullPowerLevel = 30;
    public static string fullPowerLevelUpgrade = "Max Power Level Upgrade";
    public static float fullPowerLevelUpgradeMultiplier = 0.15f;
    public static float luck = 1;
    public static string luckUpgrade = "Luck Upgrade";
    public static float luckCriticalChanceMultiplier = 0.125f;
    public static float luckPowerPointDropChanceMultiplier = 0.175f;
    public static float basePowerPointDropChance = 5f;

    public static float baseSpeed = 5;
    public static float speed = 1.25f;
    public static string speedUpgrade = "Speed Upgrade";
    public static float speedPowerDashUpgradeMultiplier = 0.015f;

    public static string comboAttack = "Combo Attack";
    public static string rushAttack = "Rush Attack";
    public static string canTeleport = "Can Teleport";
    public static string teleportAttack = "Teleport Attack";
    public static string smallBlast = "Small Blast";
    public static string bigBlast = "Big Blast";
    public static string transformationLevel1 = "Transformation Level 1";
    public static string transformationLevel2 = "Transformation Level 2";
    public static string transformationLevel3 = "Transformation Level 3";

    public static float expToLevelUpMultiplier = 1.25f;
    public static int powerPointLevelUpGain = 2;
    public static float healthMultiplier = 0.115f;
    public static long minimumAlowedHealth = 5;
    public static float attackPowerMultiplier = 0.015f;
    public static float energyPowerMultiplier = 0.0175f;
    public static float defenseMultiplier = 0.006f;

    public static float defaultExpToLevelUp = 25f;
    public static float defaultPowerUpSpeed = 50f;
    public static int levelCap = 50;
    public static int powerPointsCap = 458;
    public static int challengeMaxNumber = 50;

    public static float characterGravity = 25;

    #endregion

    #region Stacking Stats
    public static int maxGameEnergy = 7;
    #endregion

    #region Battle Rewards
    public static string rewardEnergy = "Energy Bonus";
    public static string rewardExpBonus = "Exp Bonus";
    public static float rewardExpBonusValue = 2f;
    public static string rewardPowerPointDropBonus = "Power Point Drop Bonus";
    public static float rewardPowerPointDropBonusValue = 1.5f;

    public static string rewardRetry = "Reward Retry";
    public static string rewardNextChallenge = "Reward Next Challenge";

    /// <summary>
    /// Only in memory and never written to prefs; DeactivateRewardsLogic acts only while it is true
    /// and then clears it.
    /// </summary>
    public static bool rewardDeactivate = false;
    #endregion


    #region Player Character Stats
    public static void SetCharacter(string characterName)
    {
        // Uses plain PlayerPrefs, unlike the stats, which go through CryptoPlayerPrefs.
        PlayerPrefs.SetString("Character", characterName);
    }
    public static string GetCharacter()
    {
        return PlayerPrefs.GetString("Character");
    }
    public static void SetStat(string stat, float value)
    {
        // Every numeric stat, including int counters and the long highscore, passes through here
        // as a float.
        CryptoPlayerPrefs.SetFloat(stat, value);
    }
    public static float GetStat(string stat)
    {
        return CryptoPlayerPrefs.GetFloat(stat);
    }
    public static void ResetStats()
    {
        // Level and experience are read before the deletes below and written back after them.
        int _level = (int)GetStat(DataManager.level);
        int _experience = (int)GetStat(DataManager.currentExp);
        int _expRequired = (int)GetStat(DataManager.expToLevelUp);

        // canTeleport is not among the deleted keys, so this method leaves it as it is.
        CryptoPlayerPrefs.DeleteKey(DataManager.level);
        CryptoPlayerPrefs.DeleteKey(DataManager.currentExp);
        CryptoPlayerPrefs.DeleteKey(DataManager.expToLevelUp);
        CryptoPlayerPrefs.DeleteKey(DataManager.powerPoints);
        CryptoPlayerPrefs.DeleteKey(DataManager.basePowerLevelUpgrade);
        CryptoPlayerPrefs.DeleteKey(DataManager.fullPowerLevelUpgrade);
        CryptoPlayerPrefs.DeleteKey(DataManager.speedUpgrade);
        CryptoPlayerPrefs.DeleteKey(DataManager.luckUpgrade);
        CryptoPlayerPrefs.DeleteKey(DataManager.comboAttack);
        CryptoPlayerPrefs.DeleteKey(DataManager.rushAttack);
        CryptoPlayerPrefs.DeleteKey(DataManager.teleportAttack);
        CryptoPlayerPrefs.DeleteKey(DataManager.smallBlast);
        CryptoPlayerPrefs.DeleteKey(DataManager.bigBlast);
        CryptoPlayerPrefs.DeleteKey(DataManager.transformationLevel1);
        CryptoPlayerPrefs.DeleteKey(DataManager.transformationLevel2);
        CryptoPlayerPrefs.DeleteKey(DataManager.transformationLevel3);

        // Power points are refilled from the pool, so points spent on upgrades return to the
        // player.
        DataManager.SetStat(DataManager.powerPoints, DataManager.GetStat(DataManager.powerPointsPool));
        DataManager.SetStat(DataManager.level, _level);
        DataManager.SetStat(DataManager.currentExp, _experience);
        DataManager.SetStat(DataManager.expToLevelUp, _expRequired);


        // Player Init
        DataManager.Equip(DataManager.comboAttack, "Combo - Double Strike");
        DataManager.SetStat("Current Equiped" + DataManager.comboAttack + "Ability Value", 0f);
    }
    public static void UnlockAll()
    {
        DataManager.SetChallengeProgress(DataManager.challengeMaxNumber);
        DataManager.SetGameEnergy(DataManager.maxGameEnergy);
        DataManager.SetCharacter("Rice");
        // Level 55 is set directly, without any check against levelCap (50).
        DataManager.SetStat(level, 55f);
        DataManager.SetStat(currentExp, 0f);
        DataManager.SetStat(expToLevelUp, DataManager.defaultExpToLevelUp);
        // Both the spendable points and the pool are set to powerPointsCap (458).
        DataManager.SetStat(powerPoints, DataManager.powerPointsCap);
        DataManager.SetStat(powerPointsPool, DataManager.powerPointsCap);
        // Player Init
        DataManager.Equip(DataManager.comboAttack, "Combo - Double Strike");
        DataManager.SetStat("Current Equiped" + DataManager.comboAttack + "Ability Value", 0f);
    }
    public static void InitPlayerCharacterStats()
    {
        string prefName = "Player Init";

        // The "Player Init" flag is written only after all defaults are stored, so an interrupted
        // first run repeats the whole block on the next call.
        if (!DataManager.IsItemUnlocked(prefName))
        {
            DataManager.SetChallengeProgress(1);
            DataManager.SetCharacter("Rice");
            DataManager.SetStat(level, 1);
            DataManager.SetStat(currentExp, 0f);
            DataManager.SetStat(expToLevelUp, DataManager.defaultExpToLevelUp);
            DataManager.SetStat(powerPoints, 0);

            DataManager.Equip(DataManager.comboAttack, "Combo - Double Strike");
            DataManager.SetStat("Current Equiped" + DataManager.comboAttack + "Ability Value", 0f);

            DataManager.UnlockItem(prefName);
        }
    }
    public static void InitMovesList()
    {
        string prefName = "Init Moves List";

        if (!DataManager.IsItemUnlocked(prefName))
        {
            // Needs an object tagged GameController that carries a StageController in the current
            // scene.
            StageController stageController = GameObject.FindWithTag("GameController").GetComponent<StageController>();
            UIController uiController = new UIController();
            GameObject movesList = Resources.Load("UI/UI-MovesList") as GameObject;
            
            // The game is paused before the moves list canvas opens.
            stageController.PauseGame();
            uiController.OpenCanvas(movesList);

            DataManager.UnlockItem(prefName);
        }
    }
    #endregion

    #region Calculations
    /// <summary>
    /// Character StatCalculation returns the amount of the currently inputed stat.
    /// </summary>
    public static float StatCalculate(float baseStat, string upgrade, float multiplier)
    {
        // Multiplies level, base stat and the upgrade bonus: at level 4 with base 10, 2 upgrades
        // and multiplier 0.3, 4 * 10 * (1 + 0.6) = 64. Level 0 always yields 0.
        return DataManager.GetStat(DataManager.level) * baseStat * (1 + DataManager.GetStat(upgrade) * multiplier);
    }
    public static string ParseLongInteger(long value)
    {
        // The "n0" format adds the culture's group separators, and commas then become dots, so
        // under a comma-grouping culture 1234567 becomes "1.234.567".
        return string.Format("{0:n0}", value).Replace(",", ".");
    }
    public static string ParseToDecimal(float value)
    {
        // Formats the float with the current culture, then dots become commas, so under a
        // dot-decimal culture 2.5 becomes "2,5".
        return string.Format("{0}", value).Replace(".", ",");
    }
    /// <summary>
    /// The second argument is a scale factor: (2.567, 100) truncates to 2.56, while (2.567, 2)
    /// gives 2.5. Truncates toward zero rather than rounding.
    /// </summary>
    public static float RoundToDecimal(float value, int scale)
    {
        value *= scale;
        value = ((int)value);
        value /= scale;
        return value;
    }
    /// <summary>
    /// Random.Range(0,100) yields 0..99, so chance N succeeds N in 100 and chance 0 never.
    /// </summary>
    public static bool BoolChance(int chance)
    {
        // Any chance of 100 or more always succeeds, and any negative chance never does.
        int number = UnityEngine.Random.Range(0, 100);

        if (number < chance)
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    #endregion

    #region Challenge stuff
    public static void SetSaga(string sagaName)
    {
        // The saga name is stored as a string setting under "Saga Name".
        DataManager.Equip("Saga Name", sagaName);
    }
    public static string GetSaga()
    {
        return DataManager.GetEquip("Saga Name");
    }
    public static void SetChallengeType(bool isMainChallenge)
    {
        if (isMainChallenge)
        {
            DataManager.Equip("Challenge Type", "Main");
        }
        else
        {
            DataManager.Equip("Challenge Type", "Side");
        }
    }
    public static bool IsMainChallenge()
    {
        // Only the exact stored string "Main" counts, so "Side" or any other stored value reads as
        // a side challenge.
        if (DataManager.GetEquip("Challenge Type") == "Main")
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public static void SetChallengeIndex(int value)
    {
        DataManager.SetStat("Challenge Level", value);
    }
    public static int GetChallengeIndex()
    {
        // The float is cast to int, which drops any fraction.
        return (int)DataManager.GetStat("Challenge Level");
    }

    public static void SetSideChallengeIndex(int value)
    {
        DataManager.SetStat("Challenge Side", value);
    }
    public static int GetSideChallengeIndex()
    {
        return (int)DataManager.GetStat("Challenge Side");
    }

    public static void SetCurrentChallengeLevel(string currentLevel)
    {
        DataManager.Equip("Current Level", currentLevel);
    }
    public static string GetCurrentChallengeLevel()
    {
        return DataManager.GetEquip("Current Level");
    }
    public static void SetCurrentChallengeScene(string sceneName)
    {
        DataManager.Equip("Current Scene Name", sceneName);
    }
    public static string GetCurrentChallengeScene()
    {
        return DataManager.GetEquip("Current Scene Name");
    }

    public static void TriggerLevelComplete(string levelName)
    {
        // Completion reuses the unlock flag keyed by the level name, so a level and an unlock item
        // with the same name share one flag.
        DataManager.UnlockItem(levelName);
    }
    public static bool IsChallengeComplete(string levelName)
    {
        return DataManager.IsItemUnlocked(levelName);
    }
    public static void SetChallengeProgress(int value)
    {
        DataManager.SetStat("Challenge progress", value);
    }
    public static int GetChallengeProgress()
    {
        return (int) DataManager.GetStat("Challenge progress");
    }
    #endregion

    #region PlayerPrefs called by other classes
    // UnlockItem
    ////////////////////////////////
    public static bool IsItemUnlocked(string itemName)
    {
        // Ordinal comparison with "True". The key is the name with "Unlocked" added and no
        // separator, for example "Exp BonusUnlocked".
        if (CryptoPlayerPrefs.GetString(itemName + "Unlocked") == "True")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static void UnlockItem(string itemName)
    {
        CryptoPlayerPrefs.SetString(itemName + "Unlocked", "True");
    }
    public static void LockItem(string itemName)
    {
        // Locking writes "False" rather than deleting the key.
        CryptoPlayerPrefs.SetString(itemName + "Unlocked", "False");
    }
    // Equip Stats
    ////////////////////////////////
    public static void Equip(string key, string value)
    {
        CryptoPlayerPrefs.SetString(key, value);
    }
    public static string GetEquip(string key)
    {
        return CryptoPlayerPrefs.GetString(key);
    }
    // Game Energy 
    /////////////////////////
    public static int GetGameEnergy()
    {
        return (int) DataManager.GetStat("Game Energy");
    }
    public static void SetGameEnergy(int value)
    {
        DataManager.SetStat("Game Energy", value);
    }
    public static void AddEnergy(int value)
    {
        // No upper bound is applied here, so energy can exceed maxGameEnergy.
        DataManager.SetGameEnergy(DataManager.GetGameEnergy() + value);
    }
    public static void ConsumeGameEnergy()
    {
        // At zero the call does nothing, so stored energy never goes negative through this method.
        if(DataManager.GetGameEnergy() > 0)
        {
            DataManager.SetGameEnergy(DataManager.GetGameEnergy() - 1);
        }     
    }
    // Highscore 
    /////////////////////////
    public static void SetHighscore(long value)
    {
        DataManager.SetStat("Highscore", value);
    }
    public static long GetHighscore()
    {
        return (long) DataManager.GetStat("Highscore");
    }
    #endregion

    #region Reward System
    public static void DeactivateRewardsLogic()
    {
        if (rewardDeactivate)
        {
            // When neither bonus is unlocked, no popup is shown, but the flag is still cleared
            // below.
            if (DataManager.IsItemUnlocked(DataManager.rewardExpBonus) || DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
            {
                string itemDeactivated = string.Empty;
                // The message names what was active: only the exp bonus gives "Exp Bonus
                // Deactivated", and both give "All Bonuses Deactivated".
                if (DataManager.IsItemUnlocked(DataManager.rewardExpBonus) && !DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
                {
                    itemDeactivated = "Exp Bonus ";
                }
                else if (!DataManager.IsItemUnlocked(DataManager.rewardExpBonus) && DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
                {
                    itemDeactivated = "Power Point Drop Bonus ";
                }
                else if(DataManager.IsItemUnlocked(DataManager.rewardExpBonus) && DataManager.IsItemUnlocked(DataManager.rewardPowerPointDropBonus))
                {
                    itemDeactivated = "All Bonuses ";
                }

                BattleText.TriggerBonusPopUp(itemDeactivated + "Deactivated");

                // Both bonuses are locked whichever one was active.
                DataManager.LockItem(DataManager.rewardExpBonus);
                DataManager.LockItem(DataManager.rewardPowerPointDropBonus);

            }

            rewardDeactivate = false;
        }
    }
    #endregion
}
