using UnityEngine;

/// <summary>
/// A power point dropped by a beaten enemy. Touching it gives the player power points, stopping at
/// the power point cap as a level up does.
/// </summary>
public class RewardDrop : MonoBehaviour
{
    public int powerPointValue = 1;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            int pool = (int)DataManager.GetStat(DataManager.powerPointsPool);
            int pointGain = powerPointValue;
            if (pool + pointGain > DataManager.powerPointsCap)
            {
                pointGain = DataManager.powerPointsCap - pool;
            }

            // The player's own count is raised too, or its next level up would write back the old one.
            CharacterStats playerStats = other.GetComponent<CharacterStats>();
            playerStats.powerPoints += pointGain;
            DataManager.SetStat(DataManager.powerPoints, playerStats.powerPoints);
            DataManager.SetStat(DataManager.powerPointsPool, pool + pointGain);

            BattleText.TriggerFloatText("+" + pointGain + " PP", transform.position);
            Destroy(gameObject);
        }
    }
}
