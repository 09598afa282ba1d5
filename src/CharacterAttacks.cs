/*
 * Fills the attack slots of the player object at start. For each slot it takes the equipped name
 * from DataManager, loads the matching prefab from Resources and takes its attack component.
 * Objects with other tags keep whatever attacks were assigned in the inspector. Any object whose
 * combo slot ends up empty logs an error.
 */
using UnityEngine;

public class CharacterAttacks : MonoBehaviour
{
	public PhysicalAttack combo;
	public PhysicalAttack rushAttack;
	public PhysicalAttack avoidAttack;
	public EnergyAttack smallBlast;
	public EnergyAttack bigBlast;

	void Start ()
	{
		if (gameObject.tag == "Player")
		{
			combo = GetPhysicalAttack (DataManager.GetEquip (DataManager.comboAttack));
			rushAttack = GetPhysicalAttack (DataManager.GetEquip (DataManager.rushAttack));
			avoidAttack = GetPhysicalAttack (DataManager.GetEquip (DataManager.teleportAttack));
			smallBlast = GetEnergyAttack (DataManager.GetEquip (DataManager.smallBlast));
			bigBlast = GetEnergyAttack (DataManager.GetEquip (DataManager.bigBlast));

			Debug.Log (DataManager.GetEquip (DataManager.comboAttack));
			Debug.Log (DataManager.GetEquip (DataManager.rushAttack));
			Debug.Log (DataManager.GetEquip (DataManager.teleportAttack));
			Debug.Log (DataManager.GetEquip (DataManager.smallBlast));
			Debug.Log (DataManager.GetEquip (DataManager.bigBlast));
		}

		if (combo == null)
			Debug.LogError ("Combo attack is required");
	}

	/// <summary>
	/// Looks up a prefab under the Resources folder PhysicalAttacks/Player by name and returns its
	/// PhysicalAttack component. A missing resource or a non-GameObject asset gives null, which
	/// leaves the slot empty.
	/// </summary>
	PhysicalAttack GetPhysicalAttack (string physicalAttackName)
	{
		GameObject physicalAttack = Resources.Load ("PhysicalAttacks/Player/" + physicalAttackName) as GameObject;
		if (physicalAttack != null)
			return physicalAttack.GetComponent<PhysicalAttack> ();
		return null;
	}

	EnergyAttack GetEnergyAttack (string energyAttackName)
	{
		GameObject energyAttack = Resources.Load ("EnergyAttacks/Player/" + energyAttackName) as GameObject;
		if (energyAttack != null)
			return energyAttack.GetComponent<EnergyAttack> ();
		return null;
	}
}
