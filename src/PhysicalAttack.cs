/*
 * Holds Inspector-set data for one physical attack; EnemyAI reads the distance fields to choose
 * attacks and uses attackTeleportDistance and energyCost for the teleport attack.
 */
using UnityEngine;

public class PhysicalAttack : MonoBehaviour
{
    public string attackName;

    [Header("Distance when the attack starts to hit")]
    public float attackRange;
    [Header("How far from the target the AI starts to attack")]
    public float startAttackDistance;
    [Header("Required distance to trigger a rush attack")]
    public float rushDistanceReq;
    [Header("Distance how far behind the enemy this attack will teleport the character")]
    public float attackTeleportDistance;

    public float energyCost;
    public float cooldown;
}
