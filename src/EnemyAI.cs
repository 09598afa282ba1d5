/*
 * Drives an enemy's CharacterActions each frame through a state machine of boolean flags. Update
 * picks one state in a fixed priority (transformation, reposition, blocking, retreat, then idle,
 * aware or battle by target distance) and runs its logic, then, while alive, runs the blocking and
 * transformation listeners. Each state method clears the other states' Start flags and, on first
 * entry, zeroes actionTime and calls ResetState, then acts when the shared actionTime countdown
 * reaches zero and rearms it with ResetActionTime. Decisions are rolled through
 * DataManager.BoolChance using the public chance fields, often scaled by energy level or
 * PowerLevelRatio. On death it awards experience, may spawn a PowerPoint drop, updates
 * StageController and the target's targeting, then destroys itself after removeTimer.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity adds a CharacterActions alongside this component, so the GetComponent call in Awake finds
/// one.
/// </summary>
[RequireComponent(typeof(CharacterActions))]
public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; every state method reads and writes the movement and action flags on it.
    /// </summary>
    private CharacterActions characterActions;

    /// <summary>
    /// These chance values go to DataManager.BoolChance, often scaled first: blast, dash and
    /// teleport chances by energyLevel, power-up and aware retreat chances by 1 -
    /// PowerLevelRatio().
    /// </summary>
    public int blockChance = 50;
    public int powerUpChance = 50;
    public int powerDashChance = 50;
    public int teleportChance = 50;
    public int teleportAttackChance = 50;
    public int smallBlastChance = 50;
    public int bigBlastChance = 50;

    /// <summary>
    /// Overwritten in Start from characterStats.expValue and scaled by the level ratio in
    /// EnemyDieLogic.
    /// </summary>
    public float expValue;
    /// <summary>
    /// Assigned in Start from the loaded PowerPoint prefab, so any Inspector value is replaced.
    /// </summary>
    public RewardDrop rewardDrop;

    public bool isElite;
    public bool isBoss;

    /// <summary>
    /// Together with numberOfTransformationStages &gt; 0, this lets TransformationStateListner
    /// start a transformation at low health.
    /// </summary>
    public bool transformationEvent;
    public int trasformationLevel;

    //Combat Actions
    public bool canAttack;
    /// <summary>
    /// Start clears canRushAttack when canAttack is false and canTeleportAttack when canTeleport is
    /// false, and clears either one when its PhysicalAttack slot is empty.
    /// </summary>
    public bool canBlock;
    public bool canPowerUp;
    public bool canPowerDash;
    public bool canRushAttack;
    public bool canTeleport;
    public bool canTeleportAttack;
    public bool canSmallBlast;
    public bool canBigBlast;
    
    //Incoming Projectiles
    public List<Transform> incomingProjectiles;
    
    //Action Related
    public float inputX;
    /// <summary>
    /// inputX and inputY are the wander targets that IdleStateLogic eases characterActions' input
    /// toward; AvoidObstacles flips inputX and zeroes inputY.
    /// </summary>
    public float inputY;
    /// <summary>
    /// Shared countdown for every state, decremented in Update only outside transformation; a state
    /// acts when it reaches 0 or below and then rearms it.
    /// </summary>
    public float actionTime;

    //Distances
	private float awareDistance = 5;
    /// <summary>
    /// At a target distance of 4 the enemy is aware, at 3 or less it fights, and at 5 or more it
    /// idles.
    /// </summary>
    private float battleDistance = 3;

    /// <summary>
    /// Makes the death rewards and bookkeeping run once; removeTimer then counts the 2 seconds
    /// before the object is destroyed.
    /// </summary>
    private bool triggerDeath;
    private float removeTimer = 2;

    /// <summary>
    /// Found by tag in Awake; its enemyCount goes up there and down in EnemyDieLogic.
    /// </summary>
    private GameObject stageController;

    /// <summary>
    /// The plain flag tells which state Update chose this frame; the Start flag marks that the
    /// state's one-time entry setup has run.
    /// </summary>
    public bool idleStateStart;
    public bool idleState;
    public bool awareStateStart;
    public bool awareState;
    public bool battleStateStart;
    public bool battleState;
    
    /// <summary>
    /// Set by BlockingStateListner and cleared only by ResetBlockAction.
    /// </summary>
    private bool blockingStateStart;
    private bool blockingState;
    /// <summary>
    /// Caps one blocking episode at 0.5 seconds; ResetBlockAction restores it.
    /// </summary>
    private float blockTimer = 0.5f;
    
    /// <summary>
    /// Makes the block and teleport rolls happen once per blocking episode instead of every frame.
    /// </summary>
    private bool triggerBlockAction;
    private bool triggerBlock;
    private bool triggerTeleport;

    public int numberOfTransformationStages;
    public bool transformationState;
    public bool transformationStateStart;
    
    /// <summary>
    /// Set to 3 on retreat entry and exit; AvoidObstacles zeroes it so a retreat ends on its next
    /// check.
    /// </summary>
    public float retreatTime = 3;
    /// <summary>
    /// Scaled by 1 - PowerLevelRatio() in the aware state and by a ratio capped at 1 in the battle
    /// state.
    /// </summary>
    public int chanceToRetreat = 25;
    public bool retreatStateStart;
    public bool retreatState;

    /// <summary>
    /// Set by BattleStateLogic when the enemy sits on the target's position but at a different
    /// height.
    /// </summary>
    public bool repositionState;
    public bool repositionStateStart;

    /// <summary>
    /// Set and consumed within one AvoidObstacles call, which reverses the horizontal input when it
    /// is set.
    /// </summary>
    public bool obstacle;

    void Awake()
    {
        // Needs an object tagged GameController that carries a StageController, otherwise these
        // lines throw a NullReferenceException.
        stageController = GameObject.FindWithTag("GameController");
        stageController.GetComponent<StageController>().enemyCount++;
        characterActions = GetComponent<CharacterActions>();
    }

    void Start()
    {
        expValue = characterActions.characterStats.expValue;
        // Needs a prefab at Resources/Items/PowerPoint with a RewardDrop component; EnemyDieLogic
        // clones it.
        GameObject powerPoint = Resources.Load("Items/PowerPoint") as GameObject;
        rewardDrop = powerPoint.GetComponent<RewardDrop>();
        
        // Once the flags are cleared here, later code that checks canTeleportAttack can use
        // attacks.avoidAttack without its own null check.
        if(!canTeleport)
        {
            canTeleportAttack = false;
        }
        else
        {
            if(canTeleportAttack && characterActions.attacks.avoidAttack == null)
            {
                canTeleportAttack = false;
                Debug.LogError("Teleport Attack Not Assigned");
            }
        }

        if(!canAttack)
        {
            canRushAttack = false;
        }
        else
        {
            if(canRushAttack && characterActions.attacks.rushAttack == null)
            {
                canRushAttack = false;
                Debug.LogError("Rush Attack Not Assigned");
            }
        }
        
    }

    void Update()
    {
        if(!characterActions.dead)
        {
            // State logic runs while a living target exists, or while this enemy is both falling
            // and stunned; otherwise ResetState clears all action flags every frame.
            if((characterActions.target != null && !characterActions.target.GetComponent<CharacterActions>().dead)
            	|| (characterActions.falling && characterActions.stunned))
            {
                // Exactly one state method runs per frame, in this priority: transformation,
                // reposition, blocking, retreat, then the distance-based states.
                if(!transformationState)
                {
	                actionTime -= Time.deltaTime;
	                
	                if(!repositionState)
	                {
	                    if(!blockingState)
	                    {
		                    if(!retreatState)
		                    {
					            // With TargetDistance 4 the aware branch runs, with 2 the battle
					            // branch, and with 6 the idle branch.
					            if(characterActions.TargetDistance() < awareDistance)
					            {
					                if(characterActions.TargetDistance() > battleDistance)
					                {
					                    idleState = false;
					                    awareState = true;
					                    battleState = false;
					
					
					                    AwareStateLogic();
					                }
					                else
					                {
					                    idleState = false;
					                    awareState = false;
					                    battleState = true;
					
					                    BattleStateLogic();
					                }
					            }
					            else
					            {
					                idleState = true;
					                awareState = false;
					                battleState = false;
					
					                IdleStateLogic();
					            }
		                    }
		                    else
		                    {
		                    	RetreatStateLogic();
		                    }
	                    
	                    }
	                    else
	                    {
	                    	BlockingStateLogic();
	                    }
                    }
                    else
                    {
                    	RepositionStateLogic();
                    }
                }
                else
                {
                	TransformationStateLogic();
                }
            }
            else
            {
                ResetState();
            }
            
            // These run after the chosen state, so a block or transformation they detect takes
            // over on the next frame.
            BlockingStateListner();
            TransformationStateListner();
            
        }
        else
        {
            // Runs every frame once dead: rewards on the first frame, then the removal countdown.
            EnemyDieLogic();
        }
    }

    private void EnemyDieLogic()
    {
        if(!triggerDeath)
        {
            characterActions.characterStats.DestroyUIHub();
            
            //ExpGain
            if(DataManager.GetStat(DataManager.level) < DataManager.levelCap) //if level is lower than level cap give exp
            {
                // Example: expValue 100, enemy level 5 and target level 10 give 100 * 0.5 = 50
                // experience before the optional bonus multiplier.
                float expGain = expValue * ((float)characterActions.characterStats.level / characterActions.target.GetComponent<CharacterStats>().level);
                if(DataManager.IsItemUnlocked(DataManager.rewardExpBonus))
                {
                    expGain *= DataManager.rewardExpBonusValue;
                }
                Debug.Log("exp quote: "+((float)characterActions.characterStats.currentPowerLevel / characterActions.target.GetComponent<CharacterStats>().currentPowerLevel)+"\nPlayer cur plw: "+characterActions.target.GetComponent<CharacterStats>().currentPowerLevel +"\nEnemy cur plw: "+characterActions.characterStats.currentPowerLevel);
                characterActions.target.GetComponent<CharacterStats>().AddExp(expGain);
            }

            //PowerPoints Spawn
            if(DataManager.GetStat(DataManager.powerPointsPool) < DataManager.powerPointsCap)
            {
                // The target's CharacterStats rolls the drop only while the power point pool is
                // below its cap; the clone appears at this enemy's position.
                bool powerPointDrop = characterActions.target.GetComponent<CharacterStats>().PowerPointDropTrigger();
                if(powerPointDrop)
                {
                    GameObject pp = Instantiate(rewardDrop.gameObject);
                    pp.transform.position = transform.position;
                }
            }

            // Guarded by triggerDeath, so the enemy count and the target list change only once per
            // enemy.
            stageController.GetComponent<StageController>().enemyCount--;
            characterActions.target.GetComponent<CharacterTargeting>().RemoveTarget(transform);
            triggerDeath = true;
        }

        // The body stays for removeTimer (2 seconds) after death, then Destroy removes the whole
        // GameObject.
        removeTimer -= Time.deltaTime;
        if(removeTimer <= 0)
        {
            Destroy(gameObject);
        }

    }
    
    /// <summary>
    /// Unity's float Random.Range includes both ends, so ResetActionTime(3.0f, 3.0f) always yields
    /// 3.
    /// </summary>
    private void ResetActionTime(float min, float max)
    {
        actionTime = Random.Range(min, max);
    }

    //Idle
    private void IdleStateLogic()
    {
        // Clearing the other states' Start flags makes their entry setup run again the next time
        // they are chosen.
        awareStateStart = false;
        battleStateStart = false;
        retreatStateStart = false;

        // ResetState would clear falling and stunned, so entry setup waits until neither is set
        // and retries each frame.
        if (!idleStateStart && (!characterActions.falling && !characterActions.stunned))
        {
            // A zero actionTime forces a new wander decision on the same frame.
            actionTime = 0;
            ResetState();
            idleStateStart = true;
        }

        if(!obstacle)
        {
            // Lerp by 5 * deltaTime eases the input; at 60 fps each frame closes about 8% of the
            // remaining gap.
            characterActions.inputX = Mathf.Lerp(characterActions.inputX, inputX, 5 * Time.deltaTime);
            characterActions.inputY = Mathf.Lerp(characterActions.inputY, inputY, 5 * Time.deltaTime);
        }

        if(actionTime <= 0)
        {
            // A true roll picks free 2D wandering with a possible power dash, and a false roll
            // picks horizontal-only drift with a possible power-up.
            bool moveToRandomDirectionChance = DataManager.BoolChance(30);
            if(!moveToRandomDirectionChance)
            {
                inputX = Random.Range(-1.0F, 1.0F);
                inputY = 0;

                if(canPowerUp)
                {
                    // Example: powerUpChance 50 at ratio 0.5 gives 25; a target with equal or
                    // greater power gives a value of 0 or below.
                    bool powerUpChanceBool = DataManager.BoolChance((int) (powerUpChance * (1 - PowerLevelRatio())));
                    characterActions.poweringUp = powerUpChanceBool;

                    if(characterActions.poweringUp)
                    {
                        characterActions.lastInputY = 0;
                    }
                }
            }
            else
            {
                inputX = Random.Range(-1.0F, 1.0F);
                inputY = Random.Range(-1.0F, 1.0F);

                if(canPowerDash)
                {
                    // Example: powerDashChance 50 at energyLevel 0.5 gives (50 + 15) * 0.5 = 32.5,
                    // truncated to 32.
                    bool powerDashChanceBool = DataManager.BoolChance((int) ((powerDashChance + 15) * characterActions.characterStats.energyLevel));
                    if(powerDashChanceBool)
                    {
                        characterActions.TriggerPowerDash();
                    }
                }
                
                characterActions.poweringUp = false;
                characterActions.moving = true;
                
            }

            ResetActionTime(2, 4);
        }

        // Clears the vertical facing once grounded.
        if(characterActions.grounded && characterActions.lastInputY != 0)
        {
            characterActions.lastInputY = 0;
        }

        // Runs last so obstacle handling can override the inputs set above.
        AvoidObstacles();
    }
    
    //Aware
    private void AwareStateLogic()
    {
        idleStateStart = false;
        battleStateStart = false;
        retreatStateStart = false;

        if (!awareStateStart && (!characterActions.falling && !characterActions.stunned))
        {
            actionTime = 0;
            ResetState();
            awareStateStart = true;
        }

        if (actionTime <= 0)
        {
            // Each decision faces the target and stops moving before the rolls.
            characterActions.lastInputX = characterActions.TargetDirection().x;
            characterActions.inputX = 0;
            characterActions.inputY = 0;

            if(canPowerUp)
            {
                bool powerUp = false;
                // The power-up chance doubles while the target powers up, rises 1.5x when the
                // target is at least as strong, and otherwise shrinks with PowerLevelRatio; with
                // 50 that gives 100, 75 or 50 * (1 - ratio).
                if(TargetActions().poweringUp)
                {
                    powerUp = DataManager.BoolChance(powerUpChance * 2);
                }
                else
                {
                    if(TargetActions().characterStats.currentPowerLevel >= characterActions.characterStats.currentPowerLevel)
                    {
                        powerUp = DataManager.BoolChance((int) (powerUpChance * 1.5f));
                    }
                    else
                    {
                        powerUp = DataManager.BoolChance((int) (powerUpChance * (1 - PowerLevelRatio())));
                    }
                }

                if(powerUp)
                {
                    characterActions.poweringUp = true;
                }
                else
                {
                    // Example: chanceToRetreat 25 at ratio 0.4 gives 15.
                    bool retreatChance = DataManager.BoolChance((int) (chanceToRetreat * (1 - PowerLevelRatio())));
                    if(retreatChance)
                    {
                        retreatState = true;
                    }
                    else
                    {
                        bool getCloserChance = DataManager.BoolChance(30);
                        if(getCloserChance)
                        {
                            characterActions.inputX = characterActions.TargetDirection().x;
                            characterActions.inputY = characterActions.TargetDirection().y;
                        }
                        else
                        {
                            // A blast is rolled only when its slot is assigned, curEnergy covers
                            // blastCost, and the matching can flag is set.
                            bool smallBlastChanceBool = false;
                            if(characterActions.attacks.smallBlast != null)
                            {
                                if(characterActions.characterStats.curEnergy >= characterActions.attacks.smallBlast.blastCost)
                                {
                                    if(canSmallBlast)
                                    {
                                        smallBlastChanceBool = DataManager.BoolChance((int) (smallBlastChance * characterActions.characterStats.energyLevel));   
                                    }
                                    else
                                    {
                                        smallBlastChanceBool = false;
                                    }
                                }
                            }

                            bool bigBlastChanceBool = false;
                            if(characterActions.attacks.bigBlast != null)
                            {
                                if(characterActions.characterStats.curEnergy >= characterActions.attacks.bigBlast.blastCost)
                                {
                                    if(canBigBlast)
                                    {
                                        bigBlastChanceBool = DataManager.BoolChance((int) (bigBlastChance * characterActions.characterStats.energyLevel));
                                    }
                                    else
                                    {
                                        bigBlastChanceBool = false;
                                    }
                            
                                }
                            }
    
                            // The big blast wins when both rolls succeed; a small blast also sets
                            // combo to 10.
                            if(bigBlastChanceBool)
                            {
                                characterActions.TriggerBlast(characterActions.attacks.bigBlast);
                            }
                            else if(smallBlastChanceBool)
                            {
                                characterActions.TriggerBlast(characterActions.attacks.smallBlast);
                                characterActions.combo = 10;
                            }
                            else
                            {
                                retreatStateStart = DataManager.BoolChance(chanceToRetreat);
                            }
                        }
                    }
                }
            }
            
            // Aware decisions come every 1.5 to 2 seconds.
            ResetActionTime(1.5f, 2.0f);
        }
    }

    //Battle
    private void BattleStateLogic()
    {
        idleStateStart = false;
        awareStateStart = false;
        retreatStateStart = false;

        if (!battleStateStart && (!characterActions.falling && !characterActions.stunned))
        {
            actionTime = 0;
            ResetState();
            battleStateStart = true;
        }

        // The enemy chases the target while not attacking and stands still during an attack.
        if(!characterActions.attacking)
        {
	        characterActions.inputX = characterActions.TargetDirection().x;
	        characterActions.inputY = characterActions.TargetDirection().y;
	
	        // When it overlaps the target but the height gap exceeds positionYStabilizer, the next
	        // frame runs RepositionStateLogic.
	        if(characterActions.TargetDistance() <= 0.1f)
	        {
                if(transform.position.y < characterActions.TargetPosition().y - characterActions.positionYStabilizer || transform.position.y >  characterActions.TargetPosition().y + characterActions.positionYStabilizer)
		        {
		            repositionState = true;
		        }
	        }
        }
        else
        {
            characterActions.inputX = 0;
            characterActions.inputY = 0;
        }

        bool rushAttackChosen = false;
        if(characterActions.attacks.rushAttack != null)
        {
            // Example: rushDistanceReq 1.5 allows a rush from 1.5 to 3.5, and the battle state
            // only runs at distance 3 or less. The height must be within half the target's
            // localScale.y.
            if(characterActions.TargetDistance() >= characterActions.attacks.rushAttack.rushDistanceReq
                && characterActions.TargetDistance() <= characterActions.attacks.rushAttack.rushDistanceReq + 2)
            {
                if(transform.position.y < characterActions.TargetPosition().y + characterActions.target.localScale.y * 0.5f
                    && transform.position.y > characterActions.TargetPosition().y - characterActions.target.localScale.y * 0.5f
                    && canRushAttack)
                {
                    if (!characterActions.attacking)
                    {
                        characterActions.TriggerAttack(characterActions.attacks.rushAttack);
                        characterActions.combo = 10;
                    }
                    // Set even while already attacking, so the combo check below is skipped on any
                    // frame the rush conditions hold.
                    rushAttackChosen = true;
                }
            }
        }

        if (!rushAttackChosen && canAttack)
        {
            // The combo needs startAttackDistance or less and a height gap within
            // positionYStabilizer.
            if (characterActions.TargetDistance() <= characterActions.attacks.combo.startAttackDistance)
            {
                if (transform.position.y < characterActions.TargetPosition().y + characterActions.positionYStabilizer)
                {
                    if (transform.position.y > characterActions.TargetPosition().y - characterActions.positionYStabilizer)
                    {
                        if (!characterActions.attacking)
                        {
                            characterActions.TriggerAttack(characterActions.attacks.combo);
                            characterActions.combo = 10;
                        }
                    }
                }
            }
        }
        
        if(actionTime <= 0 && !characterActions.attacking)
        {
        	// Target power over own power, capped at 1. Example: 50 over 100 gives 0.5, so
        	// chanceToRetreat 25 becomes 12.
        	float multiLevelRatio = characterActions.target.GetComponent<CharacterActions>().characterStats.currentPowerLevel / characterActions.characterStats.currentPowerLevel;
        	if(multiLevelRatio >= 1) multiLevelRatio = 1;

        	// Assigned directly, so a successful roll sends Update into RetreatStateLogic on the
        	// next frame.
        	retreatState =  DataManager.BoolChance((int) (chanceToRetreat * multiLevelRatio));
            
            bool smallBlastChanceBool = false;
            if(characterActions.attacks.smallBlast != null)
            {
                if(characterActions.characterStats.curEnergy >= characterActions.attacks.smallBlast.blastCost)
                {
                    if(canSmallBlast)
                    {
                        smallBlastChanceBool = DataManager.BoolChance((int) (smallBlastChance * characterActions.characterStats.energyLevel));   
                    }
                    else
                    {
                        smallBlastChanceBool = false;
                    }
                }
            }

            bool bigBlastChanceBool = false;
            if(characterActions.attacks.bigBlast != null)
            {
                if(characterActions.characterStats.curEnergy >= characterActions.attacks.bigBlast.blastCost)
                {
                    if(canBigBlast)
                    {
                        bigBlastChanceBool = DataManager.BoolChance((int) (bigBlastChance * characterActions.characterStats.energyLevel));
                    }
                    else
                    {
                        bigBlastChanceBool = false;
                    }
                
                }
            }
            

            if(bigBlastChanceBool)
            {
                characterActions.TriggerBlast(characterActions.attacks.bigBlast);
            }
            else if(smallBlastChanceBool)
            {
                characterActions.TriggerBlast(characterActions.attacks.smallBlast);
                characterActions.combo = 10;
            }
            else
            {
                characterActions.inputX = characterActions.TargetDirection().x;
                characterActions.inputY = characterActions.TargetDirection().y;
            }            

            // Battle decisions come every 3 seconds.
            ResetActionTime(3.0f, 3.0f);
        }
        
        AvoidObstacles();
    }

    /// <summary>
    /// Starts a blocking episode when an attacking target within 3 faces this enemy, or when any
    /// projectile is registered in incomingProjectiles; blockingStateStart keeps it from restarting
    /// mid-episode.
    /// </summary>
    private void BlockingStateListner()
    {
        if((characterActions.TargetDistance() <= 3 && characterActions.target.GetComponent<CharacterActions>().attacking
        			&& characterActions.target.GetComponent<CharacterActions>().FacingTarget()) || incomingProjectiles.Count > 0)
        {
	        if(!blockingStateStart)
            {
                battleState = false;
                awareState = false;
                idleState = false;

                triggerBlockAction = false;
                blockingState = true;
                blockingStateStart = true;
            }

        }
    }

    private void BlockingStateLogic()
    {
        if(blockingState)
        {
            // Faces the target throughout the episode.
            characterActions.lastInputX = characterActions.TargetDirection().x;

            if(!triggerBlockAction)
            {
                triggerBlock = DataManager.BoolChance(blockChance);
                triggerTeleport = DataManager.BoolChance((int) (teleportChance * characterActions.characterStats.energyLevel));   
                triggerBlockAction = true;
            }


            if(canBlock)
            {
                if (triggerBlock)
                {
                    // ComboCancel runs first, and the guard goes up only when not falling,
                    // attacking or blasting.
                    if (!characterActions.falling && !characterActions.attacking && !characterActions.blasting)
                    {
                        characterActions.ComboCancel();
                        characterActions.blocking = true;
                    }
                }
            }

            if(canTeleport)
            {
                if(triggerTeleport)
                {
                    // Teleports only after being hit during the episode. It prefers the teleport
                    // attack when energy covers avoidAttack.energyCost, otherwise does a plain
                    // 0.25 teleport costing 10 when curEnergy is at least 10; either one ends the
                    // episode.
                    if(characterActions.hit)
                    {
                        if(canTeleportAttack && characterActions.characterStats.curEnergy >= characterActions.attacks.avoidAttack.energyCost)
                        {
                            characterActions.ComboCancel();
                            characterActions.blocking = false;
                            characterActions.TriggerAttack(characterActions.attacks.avoidAttack);
                            characterActions.Teleport(characterActions.attacks.avoidAttack.attackTeleportDistance, characterActions.attacks.avoidAttack.energyCost);
                            characterActions.animController.SetTrigger("Teleport Attack Trigger");

                            ResetBlockAction();
                        }
                        else if (characterActions.characterStats.curEnergy >= 10)
                        {
                            characterActions.ComboCancel();
                            characterActions.blocking = false;
                            characterActions.Teleport(0.25f, 10);
                            ResetBlockAction();
                        }
                    }
                }
            }

            // A blocking episode lasts at most blockTimer (0.5 seconds) before state
            // logic resumes.
            blockTimer -= Time.deltaTime;
            if(blockTimer <= 0)
            {
                ResetBlockAction();
            }

        }    
        else
        {
            characterActions.blocking = false;
        }
    }

    /// <summary>
    /// Ends the episode and restores the 0.5 second timer, so the next episode rolls fresh and runs
    /// its full length.
    /// </summary>
    public void ResetBlockAction()
    {
        triggerBlock = false;
        triggerTeleport = false;
        characterActions.blocking = false;
        triggerBlockAction = false;
        blockingState = false;
        blockingStateStart = false;
        blockTimer = 0.5f;
    }

    /// <summary>
    /// Runs its setup once transformationStateStart is set and the enemy is neither falling nor
    /// stunned: it raises StageController.triggerEvent, points the camera's eventTarget here,
    /// clears actions and starts powering up.
    /// </summary>
    public void TransformationStateLogic()
    {
    	if(transformationStateStart && !characterActions.falling && !characterActions.stunned)
    	{
    		transformationState = true;
    		StageController.triggerEvent = true;
    		CameraController.eventTarget = transform;
    		ResetState();
            characterActions.poweringUp = true;
            transformationStateStart = false;
    	}
    }

    /// <summary>
    /// Example: with health 300, the transformation starts once curHealth is 99 or below. For
    /// enemies without a transformation, an active stage event calls ResetState every frame.
    /// </summary>
    public void TransformationStateListner()
    {
    	if(transformationEvent && numberOfTransformationStages > 0)
    	{
    		if(characterActions.characterStats.curHealth <= characterActions.characterStats.health * 0.33f)
    		{
    			transformationStateStart = true;
    			transformationState = true;
    		}
    	}
    	else
    	{
    		if(StageController.triggerEvent)
    		{
    			ResetState();
    		}
    	}
    }

    /// <summary>
    /// Entry clears the other states, resets retreatTime to 3 and zeroes actionTime.
    /// </summary>
    private void RetreatStateLogic()
    {
    	idleStateStart = false;
    	awareStateStart = false;
    	battleStateStart = false;

    	if(!retreatStateStart)
    	{
    		actionTime = 0;
            retreatTime = 3;
            ResetState();

            idleState = false;
            awareState = false;
            battleState = false;

    		retreatStateStart = true;
    	}

        // actionTime is not rearmed inside this block, so once it reaches zero the dash roll,
        // action clearing and fleeing input repeat every frame until the retreat ends.
        if(actionTime <= 0)
        {
            bool retreatPowerUp = DataManager.BoolChance((int) ((powerDashChance + 15) * characterActions.characterStats.energyLevel));
            if(retreatPowerUp)
            {
                characterActions.TriggerPowerDash();
            }

            characterActions.poweringUp = false;

            characterActions.attacking = false;
            characterActions.blasting = false;

            // Flees by negating the direction to the target.
            characterActions.inputX = -characterActions.TargetDirection().x;
            characterActions.inputY = -characterActions.TargetDirection().y;

        }

        retreatTime -= Time.deltaTime;
        // Retreat ends after retreatTime (3 seconds from its start) or once the enemy is outside
        // awareDistance.
        if(retreatTime <= 0 || characterActions.TargetDistance() >= awareDistance)
        {
            retreatState = false;
            retreatStateStart = false;
            // After a retreat, the next decision comes in 2 to 4 seconds.
            ResetActionTime(2, 4);
            retreatTime = 3;
        }

        AvoidObstacles();
    }

    private void RepositionStateLogic()
    {
    	if(!repositionStateStart)
    	{
            // Two random components normalized into an XY unit direction.
            Vector3 newDirection = new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(-5.0f, 5.0f), 0).normalized;
            characterActions.inputX = newDirection.x;
            characterActions.inputY = newDirection.y;

            // The reposition lasts 1 to 1.5 seconds; Update's actionTime countdown ends it below.
            ResetActionTime(1, 1.5f);

            battleState = false;
            battleStateStart = false;

    		repositionStateStart = true;
    	}

        if(actionTime <= 0)
        {
        	repositionStateStart = false;
        	repositionState = false;
        }
    }

    /// <summary>
    /// Clears every action flag on characterActions, including falling, hit and stunned, and zeroes
    /// the movement input.
    /// </summary>
    private void ResetState()
    {
        characterActions.attacking = false;
        characterActions.blasting = false;
        characterActions.blocking = false;
        characterActions.poweringUp = false;
        characterActions.falling = false;
        characterActions.hit = false;
        characterActions.stunned = false;

        characterActions.inputX = 0;
        characterActions.inputY = 0;
        characterActions.moving = false;

        characterActions.curInputX = false;
        characterActions.curInputY = false;
    }

	private void AvoidObstacles()
	{
	    RaycastHit hit;
	    // The ray follows the character's forward direction bent by the current input.
	    Vector3 fwd = (transform.forward + new Vector3(characterActions.inputX, characterActions.inputY)).normalized; //direction the character is moving
	    Vector3 direction = (transform.forward * 10).normalized; //direction for avoiding obstacles

	    if (Physics.Raycast(transform.position, fwd, out hit))
	    {
	        if (hit.collider != null && hit.collider.tag != "Enemy" && hit.collider.tag != "Player")
	        {
	            direction = (new Vector3(hit.point.x, hit.point.y, 0) - transform.position).normalized; //calculate avoiding vector

	            // Subtracts a third of the width. Example: a hit 0.5 away with localScale.x 0.9
	            // gives 0.5 - 0.3 = 0.2, which is within 0.25, so moving into it flags an
	            // obstacle.
	            float dist = Vector3.Distance(transform.position, hit.point) - transform.localScale.x / 3;
	            if (characterActions.moving && dist <= 0.25f) 
	            {
	            	obstacle = true;
	            }
	        }

	        if (hit.collider != null && hit.collider.tag == "Enemy")
	        {
	            // Another enemy ahead sets inputY to +1 when it is level with or above this one,
	            // and -1 when below.
	            if (hit.collider.transform.position.y >= transform.position.y)
	            {
	                characterActions.inputY = 1.0f;
	            }
	            else
	            {
	                characterActions.inputY = -1.0f;
	            }
	        }
	    }
                
	    Debug.DrawRay(transform.position, fwd, Color.blue);

        if(obstacle)
        {
        	// Reverses the horizontal input away from the hit point and flips the wander
        	// direction. Zeroing retreatTime and actionTime ends a retreat and forces a new
        	// decision.
        	characterActions.inputX = -direction.x;
        	inputX = -inputX;
            inputY = 0;

        	obstacle = false;
            retreatTime = 0;
            actionTime = 0;
        }
	}

	//Ratio of the target's power level to this enemy's, capped at 2; above 1 the target is stronger
	private float PowerLevelRatio()
	{
		// Example: target 300 over self 100 gives 3, capped to 2, so 1 - ratio in the callers
		// ranges down to -1.
		float ratio =  TargetActions().characterStats.currentPowerLevel / characterActions.characterStats.currentPowerLevel;
		if(ratio >= 2) ratio = 2;
		return ratio;
	}

	private CharacterActions TargetActions()
	{
		// Looks up the component on every call and returns null when there is no target.
		if(characterActions.target != null)
		{
			return characterActions.target.GetComponent<CharacterActions>();
		}
		else
		{
			return null;
		}
	}
}
