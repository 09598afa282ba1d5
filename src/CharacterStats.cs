/*
 * Holds a character's power level and the figures derived from it, and mirrors them into an
 * on-screen stats hub. Start builds the base stats once, from DataManager for the player or from
 * inspector values for enemies. Each Update then recomputes the current power level from the
 * energy fill and derives attack, energy power and resistance from it, and LateUpdate copies the
 * results into the hub. AddExp can level up several times, saving progress to DataManager and
 * rebuilding stats without resetting health.
 */
using UnityEngine;

public class CharacterStats : MonoBehaviour
{
	private string characterName;

	[HideInInspector]
	public float energy = 100f;
	[HideInInspector]
	private float baseSpeed = 10f;

	[Header ("For Enemy AI only")]
	public int expValue;

	public int level = 0;
	[HideInInspector]
	public float currentExp = 0f;
	[HideInInspector]
	public float expToLevelUp = 0f;
	[HideInInspector]
	public float powerPoints = 0f;
	public long basePowerLevel;
	public long fullPowerLevel;
	[HideInInspector]
	public long currentPowerLevel;
	public long health;
	public long curHealth;
	public float curEnergy;
	[HideInInspector]
	public float energyLevel;
	[HideInInspector]
	public long attackPower;
	[HideInInspector]
	public float energyPower;
	[HideInInspector]
	public float damageResist;
	public float speed;
	public float powerUp;
	public float powerDash;
	public float luck;
	public float criticalChance;
	public float ppDropChance;
	public GameObject UI_StatsHub;
	private UICharacterHub hub;
	private CharacterActions characterActions;
	/// <summary>
	/// Unscaled power levels. UpdateBaseStats multiplies these by the form multiplier, so they must
	/// hold the values from before any form scaling.
	/// </summary>
	private long playerBasePowerLevel, playerFullPowerLevel, enemyBasePowerLevel, enemyFullPowerLevel;

	/// <summary>
	/// Counts down only on frames where a new highscore is set. The popup shows after two seconds'
	/// worth of such frames, and then the count restarts.
	/// </summary>
	private float updateHighscoreTimer = 2f;
	private bool Over9000 = false;

	void Start ()
	{
		characterActions = GetComponent<CharacterActions> ();
		InitCharacterStats (false);
		InitCharacterUIHub ();
	}

	void Update ()
	{
		CalculateCharacterStats ();
	}

	void LateUpdate ()
	{
		UpdateCharacterHub ();
	}

	/// <summary>
	/// With islevelUp true, health, current health and energy are not reset. UpdateHealth then
	/// rescales health to the new power levels while keeping the same fraction filled.
	/// </summary>
	void InitCharacterStats (bool islevelUp)
	{
		if (gameObject.tag == "Player")
		{
			playerBasePowerLevel = (long)DataManager.StatCalculate (DataManager.basePowerLevel, DataManager.basePowerLevelUpgrade, DataManager.basePowerLevelUpgradeMultiplier);
			playerFullPowerLevel = (long)DataManager.StatCalculate (DataManager.fullPowerLevel, DataManager.fullPowerLevelUpgrade, DataManager.fullPowerLevelUpgradeMultiplier);
			UpdateBaseStats ();
			if (!islevelUp)
			{
				// Health is the mean of the base and full power levels times healthMultiplier,
				// floored at minimumAlowedHealth. For example, base 1000 and full 3000 give 2000 ×
				// healthMultiplier.
				health = (long)(((float)basePowerLevel + fullPowerLevel) / 2f * DataManager.healthMultiplier);
				if (health < DataManager.minimumAlowedHealth)
					health = DataManager.minimumAlowedHealth;
			}
			speed = (int)DataManager.GetStat (DataManager.speedUpgrade);
			luck = (int)DataManager.GetStat (DataManager.luckUpgrade);

			criticalChance = luck * DataManager.luckCriticalChanceMultiplier;
			ppDropChance = luck * DataManager.luckPowerPointDropChanceMultiplier + DataManager.basePowerPointDropChance;
			if (DataManager.IsItemUnlocked (DataManager.rewardPowerPointDropBonus))
			{
				ppDropChance *= DataManager.rewardPowerPointDropBonusValue;
			}
			level = (int)DataManager.GetStat (DataManager.level);
			currentExp = (long)DataManager.GetStat (DataManager.currentExp);
			expToLevelUp = (long)DataManager.GetStat (DataManager.expToLevelUp);
			powerPoints = (int)DataManager.GetStat (DataManager.powerPoints);
			if (!islevelUp)
			{
				curHealth = health;
				curEnergy = 25f;
			}
			// Scales the default power-up speed by base/full. Base 500 and full 2000 give a
			// quarter of defaultPowerUpSpeed, truncated to a whole number.
			powerUp = (int)(DataManager.defaultPowerUpSpeed * ((float)basePowerLevel / fullPowerLevel));
			UpdateHealth ();
			BasePowerLevelHandler ();
		}
		else
		{ //Enemy
			// The inspector values are kept here before UpdateBaseStats overwrites basePowerLevel
			// and fullPowerLevel with form-scaled ones.
			enemyBasePowerLevel = basePowerLevel;
			enemyFullPowerLevel = fullPowerLevel;
			UpdateBaseStats ();
			health = (long)(((float)basePowerLevel + fullPowerLevel) / 2f * DataManager.healthMultiplier);
			if (health < DataManager.minimumAlowedHealth)
				health = DataManager.minimumAlowedHealth;
			curHealth = health;
			powerUp = (int)(DataManager.defaultPowerUpSpeed * ((float)basePowerLevel / fullPowerLevel));
			BasePowerLevelHandler ();
		}
	}

	public void UpdateBaseStats ()
	{
		// Objects tagged neither Player nor Enemy keep their power levels unchanged. For example,
		// a player base of 1000 in a form with multiplier 2 becomes 2000.
		TransformationAbility transformation = characterActions.forms [GetComponent<CharacterActions> ().transformationLevel];
		if (gameObject.tag == "Player")
		{
			basePowerLevel = (long)(playerBasePowerLevel * transformation.formPowerLevelMultiplier);
			fullPowerLevel = (long)(playerFullPowerLevel * transformation.formPowerLevelMultiplier);
		}
		else if (gameObject.tag == "Enemy")
		{
			basePowerLevel = (long)(enemyBasePowerLevel * transformation.formPowerLevelMultiplier);
			fullPowerLevel = (long)(enemyFullPowerLevel * transformation.formPowerLevelMultiplier);
		}
	}

	void CalculateCharacterStats ()
	{
		if (curHealth <= 0)
			curHealth = 0;

		if (curEnergy <= 0)
			curEnergy = 0;
		else if (curEnergy >= energy)
			curEnergy = energy;
		// The current power level slides linearly from base to full with the energy fill: base
		// 1000, full 3000 and curEnergy 50 of 100 give 2000. Forms flagged keepFullPowerLevel skip
		// this and stay at full.
		energyLevel = curEnergy / energy;
		if (characterActions.forms [GetComponent<CharacterActions> ().transformationLevel].keepFullPowerLevel)
			currentPowerLevel = fullPowerLevel;
		else
			currentPowerLevel = (long)(basePowerLevel + (fullPowerLevel - basePowerLevel) * energyLevel);

		if (currentPowerLevel > DataManager.GetHighscore () && gameObject.tag == "Player")
		{
			DataManager.SetHighscore (currentPowerLevel);
			GooglePlayServicesController.PostScore (currentPowerLevel);

			updateHighscoreTimer -= Time.deltaTime;
			if (updateHighscoreTimer <= 0f)
			{
				BattleText.TriggerBonusPopUp ("New Highscore!");
				updateHighscoreTimer = 2f;
			}
		}

		attackPower = (long)(currentPowerLevel * DataManager.attackPowerMultiplier);
		energyPower = (long)(currentPowerLevel * DataManager.energyPowerMultiplier);
		damageResist = (long)(currentPowerLevel * DataManager.defenseMultiplier);
		powerDash = DataManager.speed + (speed * DataManager.speedPowerDashUpgradeMultiplier);

		// At the level cap, experience is pinned to the threshold so the hub shows a full bar and
		// 100%.
		if (DataManager.GetStat (DataManager.level) == DataManager.levelCap)
			currentExp = expToLevelUp;

		ItsOver9000 ();
	}

	void ItsOver9000 ()
	{
		if (currentPowerLevel > 9000 && !Over9000 && gameObject.tag == "Player")
		{
			GooglePlayServicesController.UnlockAchievement ("ACHIEVEMENT_ID_OVER_9000");
			Over9000 = true;
		}
	}

	public bool CriticalDamageTrigger ()
	{
		// A range of 0 to 100 makes criticalChance a percentage. A value of 5 succeeds for about
		// 5% of rolls, and 100 or more always succeeds.
		float random = Random.Range (0f, 100f);
		Debug.Log ("Crit Odds: " + random);
		if (random <= criticalChance)
			return true;
		return false;
	}

	public bool PowerPointDropTrigger ()
	{
		float random = Random.Range (0f, 100f);
		Debug.Log ("Drop odds: " + random);
		if (random <= ppDropChance)
			return true;
		return false;
	}

	void InitCharacterUIHub ()
	{
		// The prefab reference is replaced by its clone, so TriggerUIHub and DestroyUIHub act on
		// the instance in the scene.
		UI_StatsHub = Instantiate (UI_StatsHub);
		UI_StatsHub.SetActive (true);
		hub = UI_StatsHub.GetComponent<UICharacterHub> ();
	}

	void UpdateCharacterHub ()
	{
		characterName = GetComponent<CharacterActions> ().transformationName;

		// Name
		if (hub.NAME_Text != null)
			hub.NAME_Text.text = characterName;
		
		if (UI_StatsHub != null)
		{
			// HP 
			hub.HP_ProgressBar.fillAmount = curHealth / (float)health;
			hub.HP_Text.text = DataManager.ParseLongInteger (curHealth);

			// Energy
			hub.EN_ProgressBar.fillAmount = curEnergy / energy;

			// Power Level
			if (hub.PLV_Text != null)
				hub.PLV_Text.text = DataManager.ParseLongInteger (currentPowerLevel) + " PL";

			// Experience
			if (hub.EXP_ProgressBar != null)
				hub.EXP_ProgressBar.fillAmount = currentExp / expToLevelUp;
			if (hub.EXP_Text != null)
				hub.EXP_Text.text = (int)(100 * (currentExp / expToLevelUp)) + "%";

			// Level
			if (hub.LEVEL_Text != null)
				hub.LEVEL_Text.text = "" + level;
		}
	}

	public void TriggerUIHub (bool enable)
	{
		if (UI_StatsHub != null)
			UI_StatsHub.SetActive (enable);
	}

	public void DestroyUIHub ()
	{
		if (UI_StatsHub != null)
			Destroy (UI_StatsHub);
	}

	public void AddExp (float value)
	{
		// Truncates the gain to a whole number before adding it, so 12.8 becomes 12.
		value = (long)value;
		currentExp += value;
		BattleText.TriggerExpText ("+" + DataManager.ParseLongInteger ((long)value) + " exp", transform.position + (Vector3.up / 2f));
		DataManager.SetStat (DataManager.currentExp, currentExp);

		// Loops so that one large gain can cross several levels. For example, 250 exp against a
		// threshold of 100 with multiplier 1.5 levels up twice, leaving 0 of 225.
		while (DataManager.GetStat (DataManager.level) < DataManager.levelCap && currentExp >= expToLevelUp)
			LevelUp ();
	}

	/// <summary>
	/// Each stat is saved before InitCharacterStats(true) runs, because that call reloads level,
	/// experience and threshold from DataManager.
	/// </summary>
	void LevelUp ()
	{
		level++;
		DataManager.SetStat (DataManager.level, level);

		currentExp -= expToLevelUp;
		DataManager.SetStat (DataManager.currentExp, currentExp);
		expToLevelUp *= DataManager.expToLevelUpMultiplier;
		DataManager.SetStat (DataManager.expToLevelUp, (long)expToLevelUp);

		Debug.Log (DataManager.GetStat (DataManager.powerPointsPool));
		// Power points come from a pool capped at powerPointsCap. With pool 95, gain 10 and cap
		// 100, the else branch grants only 5 and fills the pool to the cap.
		if (DataManager.GetStat (DataManager.powerPointsPool) + DataManager.powerPointLevelUpGain < DataManager.powerPointsCap)
		{
			powerPoints += DataManager.powerPointLevelUpGain;
			DataManager.SetStat (DataManager.powerPoints, powerPoints);
			DataManager.SetStat (DataManager.powerPointsPool, DataManager.GetStat (DataManager.powerPointsPool) + DataManager.powerPointLevelUpGain);
		}
		else
		{
			int pointGain = DataManager.powerPointsCap - (int)DataManager.GetStat (DataManager.powerPointsPool);
			powerPoints += pointGain;
			DataManager.SetStat (DataManager.powerPoints, powerPoints);
			DataManager.SetStat (DataManager.powerPointsPool, DataManager.powerPointsCap);
		}

		InitCharacterStats (true);

		DataManager.AddEnergy (1);
		BattleText.TriggerLevelUpScreenText ("LEVEL " + level);
	}

	public void UpdateHealth ()
	{
		// Keeps the same filled fraction across a health change, so 50 of 100 becomes 100 of 200.
		float healthRatio = curHealth / (float)health;
		health = (long)(((float)basePowerLevel + fullPowerLevel) / 2f * DataManager.healthMultiplier);
		if (health < DataManager.minimumAlowedHealth)
			health = DataManager.minimumAlowedHealth;
		curHealth = (long)(health * healthRatio);
	}

	public void BasePowerLevelHandler ()
	{
		// Keeps base no higher than full, so the energy interpolation never lowers the power level
		// as energy rises.
		if (basePowerLevel > fullPowerLevel)
			basePowerLevel = fullPowerLevel;
	}
}
