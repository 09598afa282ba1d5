/*
 * Moves a blast projectile. While not detached it follows blastPivot with its collider off, and
 * once detached it flies forward at speed with its collider on. Start scales power, enables child
 * particle emission, aims along direction and registers with an enemy target's incomingProjectiles
 * so that enemy may block. A trigger hit on a living targetTag character knocks it back, grants
 * energy and, unless it is blocking or teleporting, stuns and damages it. Hitting a blast or an
 * untagged collider, or dieTimer running out, explodes the projectile; Explode unregisters it,
 * spawns effects and destroys it.
 */
using UnityEngine;

public class EnergyAttack : MonoBehaviour
{
    public string blastName;
    public string blastAnimation;

    public Transform blastPivot;

    /// <summary>
    /// Start multiplies power by powerMultiplier, so power must hold its base value before Start
    /// runs.
    /// </summary>
    [HideInInspector]public string targetTag;
    [HideInInspector]public bool detached;
    public float dieTimer;

    /// <summary>
    /// Below 4, it is re-rolled on each hit to 1, 2 or 3 (the int Random.Range excludes its
    /// maximum); 4 or more is passed on as 4.
    /// </summary>
    public int stunState = 1;
    [HideInInspector]public float power;
    [HideInInspector]public bool critChance;
    public float powerMultiplier;
    /// <summary>
    /// Granted in full on an unblocked hit and halved and truncated on a block; 15 gives 7.
    /// </summary>
    public float targetEnergyReturn;
    public float blastCost;
    public float speed;
    public float fallSpeed = 1;
    public float fallTimer;
    public Vector3 direction;
    public ParticleSystem.EmissionModule trailEmission;
    public Transform target;

    public ParticleSystem[] childParticles;
    public GameObject explosion;
    public GameObject explosionSfx;
    private bool exploded;

    void Start()
    {
        power *= powerMultiplier;

        foreach (ParticleSystem particles in childParticles) {
            ParticleSystem.EmissionModule emissionModule = particles.emission;
            emissionModule.enabled = true;
        }

        transform.rotation = Quaternion.LookRotation(direction);

        // Registering with a targeted enemy lets that enemy's AI react by blocking; Explode, or
        // losing the pivot while charging, unregisters it.
        if(target != null && target.tag == "Enemy")
        {
            EnemyAI targetEnemy = target.GetComponent<EnemyAI>();
            targetEnemy.incomingProjectiles.Add(transform);
        }
    }

    void LateUpdate()
    {
        if(!detached)
        {
            if(blastPivot != null)
            {
                transform.position = blastPivot.transform.position;
                // The collider stays off while the blast is attached, so it can't hit anything
                // before release.
                GetComponent<Collider>().enabled = false;
            }
            else
            {
                // Losing the pivot unregisters the blast and destroys it without an explosion.
                ClearEnemyProjectileList();
                Destroy(gameObject);
            }
        }
        else
        {
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
            GetComponent<Collider>().enabled = true;
        }

        // The timer runs in both phases, including while attached.
        dieTimer -= Time.deltaTime;
        
        if(dieTimer <= 0)
        {
            Explode(transform.position);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log(other.tag);
        if(other.tag == targetTag)
        {
            CharacterActions otherCharacter = other.GetComponent<CharacterActions>();
            if(!otherCharacter.dead)
            {
                //trigger hit on target
                otherCharacter.hit = true;
                otherCharacter.facedTo = false;
                otherCharacter.fallSpeed = fallSpeed;
                otherCharacter.falling = true;
                otherCharacter.fallTimer = fallTimer;
                
                CharacterStats otherCharacterStats = other.GetComponent<CharacterStats>();

                if(!otherCharacter.blocking)
                {
                    if(!otherCharacter.teleportTriggered)
                    {
                        otherCharacter.stunned = true;

                        if(stunState < 4)
                        {
                            stunState = Random.Range(1, 4);
                        }
                        else
                        {
                            stunState = 4;
                        }

                        otherCharacter.stunState = stunState;

                        float damage;
                        if(critChance)
                        {
                            // Example: power 100, a crit roll of 1.1 and damageResist 30 give 80
                            // damage; any result of 2 or less becomes 2.
                            damage = power * Random.Range(1.0f, 1.25f) - otherCharacterStats.damageResist;
                            if(damage <= 2) damage = 2;
                            BattleText.TriggerDamageText(DataManager.ParseLongInteger((long)damage), other.transform.position, true);
                        }
                        else
                        {
                            damage = power * Random.Range(0.7f, 1.0f) - otherCharacterStats.damageResist;
                            if(damage <= 2) damage = 2;
                            BattleText.TriggerDamageText(DataManager.ParseLongInteger((long)damage), other.transform.position, false);
                        }

                        otherCharacterStats.curHealth -= (long) damage;

                        // At or above the maximum, energy is set back to energy; below it,
                        // targetEnergyReturn is added in full.
                        if(otherCharacterStats.curEnergy < otherCharacterStats.energy)
                        {
                            otherCharacterStats.curEnergy += targetEnergyReturn;
                        }
                        else
                        {
                            otherCharacterStats.curEnergy = otherCharacterStats.energy;
                        }
                        
                    }
                }
                else
                {
                    if(otherCharacterStats.curEnergy < otherCharacterStats.energy)
                    {
                        otherCharacterStats.curEnergy += (int) (targetEnergyReturn * 0.5f);
                    }
                    else
                    {
                        otherCharacterStats.curEnergy = otherCharacterStats.energy;
                    }

                }

                // Turns the victim toward its target and explodes at the victim's position.
                otherCharacter.OrientTarget();
                Explode(other.transform.position);
            }
            
            Debug.Log(other.tag);
        }
        else if(other.tag == "Blast" || other.tag == "Untagged")
        {
            // Other blasts and untagged colliders stop it at its own position; any other tag lets
            // it pass through.
            Explode(transform.position);
            Debug.Log(other.tag);
        }

    }

    private void Explode(Vector3 position)
    {
        // Destroy waits for the frame's end, so a second hit or the timer in the same frame
        // finds the blast already exploded.
        if(exploded) return;
        exploded = true;
        ClearEnemyProjectileList();
        Sfx.PlaySoundEffect(explosionSfx);

        GameObject exploder = Instantiate(explosion);
        exploder.transform.position = position;
        Destroy(exploder, exploder.GetComponent<ParticleSystem>().duration);

        Destroy(gameObject);
    }

    /// <summary>
    /// Removes the blast from an enemy target's incomingProjectiles, so that enemy stops blocking
    /// once no projectiles remain.
    /// </summary>
    private void ClearEnemyProjectileList()
    {
        if(target != null)
        {
            if(target.tag == "Enemy")
            {
                if(target.GetComponent<EnemyAI>() != null)
                {
                    EnemyAI targetEnemy = target.GetComponent<EnemyAI>();
                    if(targetEnemy.incomingProjectiles.Contains(transform))
                    {
                        targetEnemy.incomingProjectiles.Remove(transform);
                    }
                }
            }
        }
    }
}
