/*
 * Drives one fighter each frame from input values written by other code (inputX, inputY) and a set
 * of public state flags, turning them into movement, facing, animator parameters, attacks,
 * teleports, stuns and transformations. Update picks a target, filters input through the state
 * flags, runs the combo logic and then calls the per-state handlers in a fixed order before
 * setting rotation from OrientationDirection. LateUpdate adds gravity, moves the
 * CharacterController, pins z to 0 and clamps the character to the stage borders. Characters also
 * change each other's state: AttackHit, TriggerStun, TriggerFall, SetFallSpeed and OrientTarget
 * write into the target's CharacterActions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// These attributes make Unity add the four components that Awake fetches with GetComponent, so
/// those lookups find a component.
/// </summary>
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(CharacterTargeting))]
[RequireComponent(typeof(CharacterAttacks))]
[RequireComponent(typeof(CharacterStats))]
public class CharacterActions : MonoBehaviour {

    /// <summary>
    /// inputX and inputY are only zeroed here, never set from a device. inputXY is their combined
    /// length, so (0.6, 0.8) gives 1 and (1, 1) gives about 1.414.
    /// </summary>
    public float inputX;
    public float inputY;
    public float inputXY;

    public bool curInputX;
    public bool curInputY;

    /// <summary>
    /// lastInputX keeps the last non-zero horizontal input and is the x of the facing vector. If
    /// both lastInput values were zero, LookRotation would get a zero vector, which is why Update
    /// refills a zero lastInputX from TargetDirection().x.
    /// </summary>
    public float lastInputX = 1f; //need to start at 1 as the character should be facing foward
    public float lastInputY;

    /// <summary>
    /// Awake multiplies this by the object's y scale, so a scale of 2 turns 0.75 into 1.5.
    /// </summary>
    public float positionYStabilizer = .75f; //sometimes the animation and the characterController positions dont match and the character needs to be in the right position

    public GameObject teleportGfx;

    public Animator animController;
    public CharacterController characterController;
    public CharacterStats characterStats;
    public CharacterTargeting characterTargeting;
    public CharacterAttacks attacks;

    [HideInInspector]
    public Vector3 characterPosition;
    /// <summary>
    /// moveDirection is a velocity in units per second. CharacterMovement sets it fresh each Update
    /// (input, step-in or fall), LateUpdate adds gravity, and Move scales it by deltaTime.
    /// </summary>
    [HideInInspector]
    public Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Update overwrites this from DataManager.characterGravity every frame, and DeadLogic then
    /// sets 250 while dead, so the inspector value does not last past the first frame.
    /// </summary>
    public float gravity = 30f;

    //common booleans
    public bool grounded;
    public bool moving;
    public bool powerDashing;
    public bool attacking;
    public bool blasting;
    public bool blocking;
    public bool poweringUp;
    public bool charging;
    public bool stunned;
    public bool falling;
    public bool dead;

    //targeting system
    public Transform target;
    /// <summary>
    /// facing holds the dot product computed by the last FacingTarget call; a positive value means
    /// the target lies within 90 degrees of forward.
    /// </summary>
    public float facing;
    /// <summary>
    /// OrientationDirection turns toward the target within this range plus half the z scale while
    /// blasting, and within half of it (2.5) while attacking or blocking.
    /// </summary>
    private float lookAtTargetDistance = 5f;
    /// <summary>
    /// triggerDeath makes the animator "Dead" trigger fire once; DeadLogic never clears it.
    /// </summary>
    private bool triggerDeath;

    //custom looking behavior
    public bool facedTo;
    
    //test modes
    public bool testingMode;

    //step in
    [HideInInspector]
    public float stepInTimer;
    /// <summary>
    /// stepInSpeed is the speed of the forward lunge that StepInLogic applies for stepInTimer
    /// seconds.
    /// </summary>
    [HideInInspector]
    public float stepInSpeed;
    [HideInInspector]
    public bool triggerStepIn;

    //attacking
    public PhysicalAttack currentAttack;
    public EnergyAttack currentBlast;

    /// <summary>
    /// atCombo is the combo segment whose "_end" animator state is awaited, while combo counts the
    /// attack requests. Three requests give combo 3: at "&lt;name&gt;_1_end" atCombo goes to 2, at
    /// "_2_end" to 3, and at "_3_end" 3 &gt; 3 fails and the combo is cancelled.
    /// </summary>
    private int atCombo = 1;
    public int combo;

    public Transform blastPivot;
    /// <summary>
    /// blastType is the blast instance spawned by InitBlastType. It stays referenced until
    /// ReleaseBlast, and StunLogic kills it while it is held.
    /// </summary>
    private EnergyAttack blastType;

    //stun
    [HideInInspector]
    public float stunState;
    [HideInInspector]
    public bool hit;
    /// <summary>
    /// While hit is set, StunLogic counts this down and clears hit at zero. Teleport sets it to 0,
    /// so the next hit after a teleport lasts only one frame before the timer goes back to 0.1.
    /// </summary>
    private float hitTimer = .1f;

    //falling logic
    public float fallTimer;
    public float fallSpeed;
    [HideInInspector]
    public Vector3 fallMove;

    //power dash
    private bool triggerPowerDashSfx;

    //teleport
    public bool teleportTriggered;
    /// <summary>
    /// teleportTimer is the window length in seconds. After TriggerTeleport an incoming hit causes
    /// a teleport within this time.
    /// </summary>
    private float teleportTimer = 5f;
    private float teleportTimeSlot;
    /// <summary>
    /// This counts up to avoidAttack.cooldown in TeleportLogic and is reset to 0 after a
    /// counter-teleport attack; triggerTeleportAttack is true only once it has reached the
    /// cooldown.
    /// </summary>
    public float teleportAttackCooldown;
    private bool triggerTeleportAttack;

    //transformation
    public bool transformed;
    public float formSpeedMultiplier;
    public float formMultiplier;
    public float formCost;
    public bool reverted;

    /// <summary>
    /// The local position, scale and rotation of baseForm are copied onto every player form
    /// instantiated in InitTransformations.
    /// </summary>
    public TransformationAbility baseForm;
    /// <summary>
    /// forms is indexed by transformationLevel. The Animator on forms[0] becomes animController in
    /// Awake.
    /// </summary>
    public List<TransformationAbility> forms;
    public int transformationLevel;
    /// <summary>
    /// A level rises only while it is below hasTransformationLevel - 1 and below forms.Count - 1,
    /// so with 4 the highest level is 3.
    /// </summary>
    public int hasTransformationLevel = 4;
    /// <summary>
    /// timeToTransform is the seconds of powering up at full energy needed for each level step.
    /// PowerUpLogic resets it to _defaultTimeToTransform whenever powering up stops.
    /// </summary>
    private float timeToTransform = 1f;
    private float _defaultTimeToTransform = 1f;
    /// <summary>
    /// This latch makes the revert to level 0 on empty energy run once. TransformationLogic clears
    /// it on every frame spent above level 0.
    /// </summary>
    private bool transformationRevert = true;
    /// <summary>
    /// After each transformation, formCost drain waits this many seconds (reset to 3).
    /// </summary>
    private float timeToStartTransformationDrain = 3f;
    public float tronsformationTimer;
    public string transformationName;

	/// <summary>
	/// InitTransformations must run before forms[0] is read, because for the player it appends the
	/// instantiated forms to the list.
	/// </summary>
	void Awake () {

        //padding value for charcter AI controllers
        positionYStabilizer *= transform.localScale.y;

        InitTransformations();

        characterController = GetComponent<CharacterController>();
        animController = forms[0].GetComponent<Animator>();
        characterStats = GetComponent<CharacterStats>();
        characterTargeting = GetComponent<CharacterTargeting>();
        attacks = GetComponent<CharacterAttacks>();
    }
	
	//active trackers
	void Update () {

        // Targeting runs first so that every later step this frame sees the current target.
        Targeting();
       
        grounded = characterController.isGrounded;

        gravity = DataManager.characterGravity;

        // Downward input is dropped while grounded, so the character cannot press into the floor
        // and the animator never gets a negative moveVertical there.
        if (grounded && inputY < 0f) {
            inputY = 0f;
        }

        // The Vector2 values convert implicitly to Vector3, so this is just the length of the
        // input pair.
        inputXY = Vector3.Distance(Vector2.zero, new Vector2(inputX, inputY));

        #region character movement
        // Input updates facing and the combo logic runs only when the character is alive, not
        // stunned or falling, not powering up and not blocking; each blocked branch cancels the
        // combo instead.
        if (!dead) {
            if (!stunned && !falling) {
                if (!poweringUp) {
                    if (!blocking) {
                        if (inputX != 0f) {
                            lastInputX = inputX;
                            curInputX = true;
                        } else {
                            curInputX = false;
                        }
                        if (inputY != 0f) {
                            lastInputY = inputY;
                            curInputY = true;
                        }
                        else {
                            curInputY = false;
                        }


                        if (curInputX || curInputY) {
                            moving = true;
                        } else {
                            moving = false;
                        }

                        // When no horizontal facing is left, the x of the target direction takes
                        // its place, so the rotation vector does not collapse to zero.
                        if (lastInputX == 0f) {
                            lastInputX = TargetDirection().x;
                        }

                        // Vertical tilt survives only in two cases: blasting without dashing, or
                        // dashing in the air. Otherwise the facing stays level.
                        if ((!powerDashing && !blasting) || (powerDashing && grounded)) 
                            lastInputY = 0f;

                        AttackingLogic();
                    } else {
                        ComboCancel(); //block
                    }
                } else {
                    ComboCancel(); //powering up
                }

            } else {
                // Stun or fall also stops a pending step-in, so the lunge cannot resume after
                // recovery.
                ComboCancel();
                triggerStepIn = false;
            }
        } else {
            
            // While dead, every input and action flag is cleared each frame. This keeps the
            // handlers below from moving or attacking.
            inputX = 0f;
            inputY = 0f;
            curInputX = false;
            curInputY = false;
            attacking = false;
            blasting = false;
            powerDashing = false;
            poweringUp = false;
            triggerStepIn = false;
            falling = false;
            stunned = false;
            hit = false;
            moving = false;

            ComboCancel();
        }


        // The order of these calls matters. CharacterMovement uses this frame's moving flag, and
        // the later handlers clear flags and inputs that only take effect on the next frame's
        // movement.
        CharacterMovement();
        AnimationControllerUpdate();
        TeleportLogic();
        TransformationLogic();
        BlockLogic();
        PowerDashLogic();
        PowerUpLogic();
        StunLogic();
        FallLogicListner();
        DeadLogic();

        #endregion

        // OrientationDirection builds its vector before it changes lastInputX, lastInputY or
        // facedTo, so any turn it decides shows up in the next frame's rotation.
        transform.rotation = Quaternion.LookRotation(OrientationDirection());

    }

    /// <summary>
    /// LateUpdate runs after every Update, so another character's writes this frame (hit, stunned,
    /// falling) already count in the gravity check.
    /// </summary>
    void LateUpdate() {

        CharacterAttackingAltitudeHandler();


        // CharacterMovement resets moveDirection each Update, so gravity adds a fixed downward
        // speed per frame and does not build up. With gravity 30 and a 0.02 fixed step that is 0.6
        // in the air and 1.2 when grounded.
        if (!attacking && !blasting && !stunned && !hit && !falling) {
            if (grounded) {
                moveDirection.y -= gravity * 2f * Time.fixedDeltaTime;
            } else {
                moveDirection.y -= gravity * Time.fixedDeltaTime;
            }
        }

        characterController.Move(moveDirection * Time.deltaTime);
        // Pinning z to 0 keeps the fight on a single plane after the move.
        transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
        CharacterPositionHander();


    }

    /// <summary>
    /// Walking speed is DataManager.baseSpeed times inputXY along the input direction: base speed 5
    /// and input (0.6, 0.8) give (3, 4). A dash ignores how far the stick is pushed and uses the
    /// powerDash stat times the current form's speed multiplier.
    /// </summary>
    private void CharacterMovement() {

        characterPosition = transform.position;

        if (moving) {
            poweringUp = false;
            moveDirection = new Vector3(inputX, inputY, 0f).normalized;

            if (!attacking && !blasting) {
                if (!powerDashing) {
                    moveDirection *= DataManager.baseSpeed * inputXY;
                } else {
                    moveDirection *= DataManager.baseSpeed * characterStats.powerDash * forms[transformationLevel].formSpeedMultiplier;
                }

            } else {
                moveDirection *= 0f;
            }

        } else {

            moveDirection = Vector3.zero.normalized;
            // Step-in and knockback apply only without input, and FallLogic runs after
            // StepInLogic, so a fall overrides the lunge.
            if (falling || triggerStepIn) {
                StepInLogic();
                FallLogic();
            }

            // Releasing all input ends a power dash.
            powerDashing = false;

        }
    }

    private void AnimationControllerUpdate() {

        #region animation system update
        // These parameter names must exist in the Animator controller on forms[0].
        animController.SetBool("Grounded", grounded);
        animController.SetBool("Moving", moving);

        animController.SetFloat("moveSpeed", inputXY);
        animController.SetFloat("moveHorizontal", inputX);
        animController.SetFloat("moveVertical", inputY);

        animController.SetBool("Blocking", blocking);
        animController.SetBool("PoweringUp", poweringUp);

        animController.SetBool("PowerDash", powerDashing);
        animController.SetBool("Hit", hit);
        animController.SetBool("Stun", stunned);
        animController.SetFloat("StunState", stunState);
        #endregion

    }

    public void Targeting() {

        #region targeting system

        // The first entry of characterTargeting.targets is the target. An enemy hides its UI hub
        // when its target is aiming at someone else, which needs a CharacterActions on the target.
        if (characterTargeting.targets.Count > 0) {
            target = characterTargeting.targets[0];

           if (gameObject.tag == "Enemy") {
                if (target != null && target.GetComponent<CharacterActions>().target != this.transform) {
                    characterStats.TriggerUIHub(false);
                }
            } 
        } else {
            target = null;
        }

        #endregion
    }

    #region target system

    /// <summary>
    /// With no target, this returns a point 1000 units above the origin.
    /// </summary>
    public Vector3 TargetPosition() {
        var position = new Vector3();

        if (target != null) {
            position = target.position;
        } else {
            position = new Vector3(0f, 1000f, 0f);
        }

        return position;
    }

    /// <summary>
    /// The result is the distance between centres minus half the sum of both z scales: centres 3
    /// apart with z scales 1 and 1 give 2. With no target it is 100, beyond every range used here.
    /// </summary>
    public float TargetDistance() {
        float distance = 100f;
        if (target != null) {
            distance = Vector3.Distance(transform.position, target.transform.position) - ((transform.localScale.z + target.transform.localScale.z)) * .5f;
        }
        return distance;
    }
    /// <summary>
    /// With no target, the result is the normalized world point ten units ahead of the character,
    /// not an offset from the character.
    /// </summary>
    public Vector3 TargetDirection() {
        var direction = new Vector3();

        if (target != null) {
            direction = target.position - transform.position;
        } else {
            direction = transform.position + (transform.forward * 10f);
        }

        return direction.normalized;
    }

    public bool FacingTarget() {
        facing = Vector3.Dot(TargetDirection(), transform.forward);
        if (facing > 0f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The target must be within currentAttack.attackRange, in front, and the character's y must
    /// lie strictly inside the target's vertical half-height. For a target at y 2 with y scale 2,
    /// that means y between 1 and 3. currentAttack must be set whenever a target exists.
    /// </summary>
    public bool IsTargetInRange() {

        bool targetInRange = false;

        if (target != null) {

            if (TargetDistance() <= currentAttack.attackRange && FacingTarget()) {
                if (transform.position.y < TargetPosition().y + target.localScale.y * .5f) {
                    if (transform.position.y > TargetPosition().y - target.localScale.y * .5f) {
                        targetInRange = true;
                    }
                }
            } else {
                targetInRange = false;
            }
        }
        return targetInRange;
    }
    #endregion

    #region death

    public void DeadLogic() {

        // Health is clamped at 0. An enemy with a transformation event is only marked dead once
        // its stages are used up; until then TriggerTransformation refills its health.
        if (characterStats.curHealth <= 0) {
            characterStats.curHealth = 0; 
            if (gameObject.tag == "Player") {
                dead = true;
            } else if (gameObject.tag == "Enemy") {
                var enemy = GetComponent<EnemyAI>();
                if (enemy.transformationEvent) {
                    if (enemy.numberOfTransformationStages <= 0) {
                        dead = true;
                    }

                } else {
                    dead = true;
                }
            }
        } else {
            dead = false;
        }

        if (dead) {

            // After the single "Dead" trigger, the vertical facing is set to 1 in the air and 0 on
            // the ground. gravity 250 (5 per frame with a 0.02 step) brings the body down quickly.
            if (!triggerDeath) {
                animController.SetTrigger("Dead");
                triggerDeath = true;
            } else {
                if (!characterController.isGrounded) {
                    lastInputY = 1;
                } else {
                    lastInputY = 0;
                }
            }
            gravity = 250f;
        }
    }

    /// <summary>
    /// Once either side of the contact is dead, Physics.IgnoreCollision stops these two colliders
    /// from colliding until it is called again with false. Any collider tagged Enemy or Player must
    /// carry CharacterActions.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit) {

        if (hit.collider.tag == "Enemy" || hit.collider.tag == "Player") {

            
            if (hit.collider.GetComponent<CharacterActions>().dead || dead) {
                Physics.IgnoreCollision(characterController, hit.collider, true);
            }
        }
    }
    #endregion
    #region orientation system

    /// <summary>
    /// Clearing the target's facedTo lets its OrientationDirection turn it toward the character
    /// again on its next frame.
    /// </summary>
    public void OrientTarget() {

        if (target != null && FacingTarget()) {

            target.GetComponent<CharacterActions>().facedTo = false;
        }
    }


    public Vector3 OrientationDirection() {
        Vector3 direction = new Vector3(lastInputX, lastInputY, 0f);

        // Within range, a blast turns fully toward the target once. Beyond range only the vertical
        // tilt is dropped.
        if (blasting) {
            if (TargetDistance() <= lookAtTargetDistance + transform.localScale.z / 2) {
                if (!facedTo) {
                    lastInputX = TargetDirection().x;
                    lastInputY = TargetDirection().y;
                    facedTo = true;
                }

            } else {
                lastInputY = 0f;
            }
        }

        // Attacks and blocks turn only horizontally, and only within 2.5 units. The latch is set
        // even when out of range, so stepping into range later does not turn the character.
        if (attacking || blocking) {
            if (TargetDistance() <= lookAtTargetDistance/2 && !facedTo) {
                lastInputX = TargetDirection().x;
            }
            facedTo = true;
        }

        if (stunned && !facedTo) {
            lastInputX = TargetDirection().x;
            facedTo = true;
        }

        if (!attacking && !blasting && !stunned && !blocking) {
            facedTo = false;
        }

        return direction.normalized;
    }
    #endregion

    /// <summary>
    /// While attacking within 4 units, this moves the character's height toward the target's at 2.5
    /// units per second until their bands overlap. Each band is ±0.1 of the object's own y scale
    /// around its position.
    /// </summary>
    private void CharacterAttackingAltitudeHandler() {
        //try to prevent enemy targed from other characters to be obstructed by other objects

        if (attacking && target != null) {

            var yPosition = 0f;
            var currentPosition = transform.position.y + yPosition;
            bool isOverlapping;
            var posDiffDistance = 0.1f; 
            var targetDiffDistance = 0.1f;
            var speed = 2.5f;
            var minDistance = 4f;
            var targetActions = target.GetComponent<CharacterActions>();

            if (targetActions.grounded){
                yPosition = transform.localScale.y * -0.75f;
            }

            if (TargetDistance() < minDistance) {
                if (targetActions.grounded){
                    yPosition = -0.5f;
                }

                // Example: the character at y 3 and the target at y 2, both with scale 1, give
                // bands [2.9, 3.1] and [1.9, 2.1]. Both edges of the first lie above 2.1, so there
                // is no overlap and the character sinks.
                if ( (currentPosition + transform.localScale.y*posDiffDistance > target.position.y + target.localScale.y*targetDiffDistance && currentPosition - transform.localScale.y*posDiffDistance > target.position.y + target.localScale.y*targetDiffDistance) || 
                    (currentPosition - transform.localScale.y*posDiffDistance < target.position.y - target.localScale.y*targetDiffDistance && currentPosition + transform.localScale.y*posDiffDistance < target.position.y - target.localScale.y*targetDiffDistance)) {
                    isOverlapping = false;
                } else { 
                    isOverlapping = true;
                }

                if (!isOverlapping) {
                    if (currentPosition > target.position.y) {
                        currentPosition -= speed * Time.deltaTime;
                    } 

                    if (currentPosition < target.position.y) {
                        currentPosition += speed * Time.deltaTime;
                    }
                }
                // This is written on every frame in range, even when nothing moved, and it also
                // forces z to 0.
                transform.position = new Vector3(transform.position.x, currentPosition, 0f);
                Debug.Log("OVERLAPPING: "+isOverlapping);
            }
        }
    }

    /// <summary>
    /// The character is kept inside the StageController borders, using half its height for the sky
    /// and floor. With y scale 2 and floor 0, y stays at 1 or above. The clamp is skipped in
    /// testingMode or when dead.
    /// </summary>
    public void CharacterPositionHander() {
        if (!testingMode && !dead) {

            float characterMin = transform.localScale.y * .5f;

            if (transform.position.x < StageController.borderLeft ) {
                transform.position = new Vector3(StageController.borderLeft, transform.position.y, 0);
            }

            if (transform.position.x > StageController.borderRight ) {
                transform.position = new Vector3(StageController.borderRight, transform.position.y, 0);
            }

            if (transform.position.y + characterMin > StageController.borderSky) {
                transform.position = new Vector3(transform.position.x, StageController.borderSky - characterMin, 0);
            }

            if (transform.position.y - characterMin < StageController.borderFloor) {
                transform.position = new Vector3(transform.position.x, StageController.borderFloor + characterMin, 0.0f);
            }

        }
    }

    /// <summary>
    /// Requests made while stunned or falling are ignored. StepInLogic runs only when there is no
    /// movement input.
    /// </summary>
    public void TriggerStepIn(float stepInTimerValue) {

        if (!stunned && !falling) {
            stepInTimer = stepInTimerValue;
            triggerStepIn = true;
        }
    }

    public void SetStepInSpeed(float stepInSpeedValue) {

        if (!stunned && !falling) {

            stepInSpeed = stepInSpeedValue;
        }
    }

    public void StepInLogic() {

        if (triggerStepIn) {
            // The timer counts down only inside StepInLogic, so it pauses on frames when the
            // character has movement input.
            stepInTimer -= Time.deltaTime;

            if (stepInTimer > 0f) {

                moveDirection = Vector3.forward;
                // TransformDirection turns local forward into world space, so the lunge follows
                // the current rotation.
                moveDirection = transform.TransformDirection(moveDirection);
                moveDirection *= stepInSpeed;
                moving = false;
            } else {
                triggerStepIn = false;
            }

        }
    }

    /// <summary>
    /// Resets both combo counters and clears the animator bool of each attack that is set on
    /// CharacterAttacks. Physical attacks use the object's name as the parameter and blasts use
    /// blastAnimation. With no animator only an error is logged.
    /// </summary>
    public void ComboCancel() {

        combo = 0;
        atCombo = 1;
        attacking = false;
        blasting = false;
        
        if (animController != null) {

            if (attacks.combo != null) {
                animController.SetBool(attacks.combo.name, false);
            }

            if (attacks.rushAttack != null) {
                animController.SetBool(attacks.rushAttack.name, false);
            }

            if (attacks.avoidAttack != null) {
                animController.SetBool(attacks.avoidAttack.name, false);
            }

            if (attacks.smallBlast != null) {
                animController.SetBool(attacks.smallBlast.blastAnimation, false);
            }

            if (attacks.bigBlast != null) {
                animController.SetBool(attacks.bigBlast.blastAnimation, false);
            }
        } else {
            Debug.LogError("Animator does not match!");
        }
    }


    #region attack behaviours

	/// <summary>
	/// An attack starts only when no attack, blast or fall is active, and ComboCancel first sets
	/// combo to 0 so the increment makes it 1. Every other non-null call also increments combo,
	/// including calls made while a blast is running, which queues one more segment.
	/// </summary>
	public void TriggerAttack(PhysicalAttack attack) {
		if (attack != null) {
			if (!attacking && !blasting && !falling) {

				ComboCancel();

				currentAttack = attack;
				attacking = true;
				blasting = false;

                //fix blast state bool
                if (currentBlast != null) {
                    animController.SetBool(currentBlast.blastAnimation, blasting);
                }
			}

			combo++;
		
		} 
	}

	/// <summary>
	/// This only checks the blast cost against current energy. InitBlastType deducts it later. When
	/// energy is short, floating text shows and nothing starts.
	/// </summary>
	public void TriggerBlast(EnergyAttack blast) {

		if (blast != null) {
			if (blast.blastCost <= characterStats.curEnergy) {

				if (!blasting && !attacking && !falling) {

					ComboCancel();

					currentBlast = blast;
					blasting = true;
					attacking = false;

	                //fix attacking state bool
	                if (currentAttack != null){
	                    animController.SetBool(currentAttack.name, attacking);
	                }
	
				}

				combo++;
			} else {
	            BattleText.TriggerFloatText("Not enough energy", transform.position);
	        }
		}
	}

	/// <summary>
	/// A combo moves forward through animator states named "&lt;name&gt;_&lt;atCombo&gt;_end" and
	/// ends at "&lt;name&gt;_final". The check runs every frame, but after atCombo rises it looks
	/// for the next "_end" name, so one end state advances it once.
	/// </summary>
	private void PhysicalAttack (PhysicalAttack current) {

		if (attacking) {
			inputX = 0f;
			inputY = 0f;
            lastInputY = 0f;
 
			if (animController.GetCurrentAnimatorStateInfo(0).IsName(current.name +"_"+atCombo+"_end")) {
				if (combo > atCombo) {
					atCombo++;
				} else {
					ComboCancel();
				}
			}
				
			if ((animController.GetCurrentAnimatorStateInfo(0).IsName(current.name + "_final"))) {
				ComboCancel();
			}

			moving = false;
			blasting = false;
            poweringUp = false;
	
		} else {

			ComboCancel();
		}

        // The attack's animator bool follows the attacking flag each frame, which plays or stops
        // the animation.
        if (currentAttack != null){
		    animController.SetBool(currentAttack.name, attacking);
        }
	}

	/// <summary>
	/// The parameter hides the field of the same name, and AttackingLogic passes the field. The
	/// combo handling mirrors PhysicalAttack, using blastAnimation names.
	/// </summary>
	private void EnergyAttack (EnergyAttack currentBlast) {

		if (blasting) {

			if (animController.GetCurrentAnimatorStateInfo(0).IsName(currentBlast.blastAnimation + "_" + atCombo + "_end")) {
				if (combo > atCombo) {
					atCombo++;
				} else {
					ComboCancel();
				}
			}
				
			if ((animController.GetCurrentAnimatorStateInfo(0).IsName(currentBlast.blastAnimation + "_final"))) {
				ComboCancel();
			}

			moving = false;
			attacking = false;
            poweringUp = false;

		} else {
			ComboCancel();
		}

        if (currentBlast != null) {
		    animController.SetBool(currentBlast.blastAnimation, blasting);
        }
	}

    /// <summary>
    /// Spawns a copy of currentBlast at blastPivot, aimed by OrientationDirection (which can change
    /// facing as a side effect). The last targetTag written is Enemy for the player and Player for
    /// anything else. Energy is spent here unless the current form retains energy.
    /// </summary>
    public void InitBlastType() {
        blastType = Instantiate<EnergyAttack>(currentBlast);
        blastType.blastPivot = blastPivot;
        blastType.direction = OrientationDirection();
        blastType.transform.position = blastPivot.transform.position;
        blastType.detached = false;
        blastType.targetTag = gameObject.tag;

        blastType.critChance = characterStats.CriticalDamageTrigger();

        blastType.power = characterStats.energyPower;

        blastType.target = target;

        if (gameObject.tag == "Player") {
            blastType.targetTag = "Enemy";
        } else {
            blastType.targetTag = "Player";
        }

        //if energy is not retain substract energy
        if (!forms[transformationLevel].retainEnergy) {
            characterStats.curEnergy -= blastType.blastCost;
        }

    }

    /// <summary>
    /// Detaching the blast and dropping the reference means a later stun no longer sets its
    /// dieTimer.
    /// </summary>
    public void ReleaseBlast () {
        if (blastType != null) {
            blastType.detached = true;
            blastType = null;
        }
    }

    /// <summary>
    /// At most one of these branches takes the attack path. When neither flag is set, both calls
    /// end in ComboCancel.
    /// </summary>
    public void AttackingLogic() {

		if (!blasting) {
			PhysicalAttack (currentAttack);
		} else {
            poweringUp = false;
            powerDashing = false;
            moving = false;
            blocking = false;
        }
			
		if (!attacking) {
			EnergyAttack (currentBlast);
		} else {
            poweringUp = false;
            powerDashing = false;
            moving = false;
            blocking = false;
        }
	}

    public void AttackHit(float attackHitDamageMultiplier) {

        if (dead) {
            return;
        }

        if (target != null) {

            var targetActions = target.GetComponent<CharacterActions>();
            var targetStats = target.GetComponent<CharacterStats>();

            var powerLevelRatio = (float)characterStats.currentPowerLevel / targetStats.currentPowerLevel;

            if (powerLevelRatio > 1) {
                powerLevelRatio = 1;
            } else if (powerLevelRatio < 0.5f) {
                powerLevelRatio = 0.5f;
            }

            // hit is set on a blocking or teleport-ready target before the teleport check, so the
            // target's TeleportLogic can dodge. A block costs no health and gives the target 2.5
            // energy.
            if (targetActions.blocking) {
                if (!targetActions.dead) {
                    if (IsTargetInRange() && !falling && !stunned) {
                        target.GetComponent<CharacterActions>().hit = true;



                        if (!targetActions.teleportTriggered) {
                            if (targetStats.curEnergy < targetStats.energy) {
                                targetStats.curEnergy += 2.5f;
                            } else {
                                targetStats.curEnergy = targetStats.energy;
                            }
                            Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-punchBlock") as GameObject);

                            Gfx.TriggerGfx(Resources.Load("Effects/Particle-Block") as GameObject, transform.position + transform.forward * transform.localScale.z/1.5f  + Vector3.up * Random.Range(-.5f, .5f), transform.rotation);
                        }
                    }
                }
            } else if (!targetActions.dead) {
                if (IsTargetInRange() && !falling && !stunned) {

                    target.GetComponent<CharacterActions>().hit = true;

                    if (!targetActions.teleportTriggered) {

                        // Damage is (attackPower - damageResist) times a random factor times the
                        // multiplier, at least 1. With 50, 10 and multiplier 1, a normal hit does
                        // 20–40 and a crit 40–50, and the cast to long drops the fraction.
                        float damage;
                        bool crit = characterStats.CriticalDamageTrigger();
                        if (crit){
                            damage = (characterStats.attackPower - targetStats.damageResist) * Random.Range (1f, 1.25f) * attackHitDamageMultiplier;
                            
                            if (damage <= 1) {  damage = 1; }

                            BattleText.TriggerDamageText(DataManager.ParseLongInteger((long)damage), TargetPosition() - Vector3.forward, true);
                        } else {
                            damage = (characterStats.attackPower - targetStats.damageResist) * Random.Range (0.5f, 1f) * attackHitDamageMultiplier;
                            
                            if (damage <= 1) {  damage = 1; }

                            BattleText.TriggerDamageText(DataManager.ParseLongInteger((long)damage), TargetPosition() - Vector3.forward, false);
                        }
                        
                        // A clean hit gives the target 5 energy, turns it toward the attacker, and
                        // cancels its combo.
                        targetStats.curHealth -= (long)damage;
                        if (targetStats.curEnergy < targetStats.energy) {
                            targetStats.curEnergy += 5f;
                        } else {
                            targetStats.curEnergy = targetStats.energy;
                        }
                        Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-punchHit") as GameObject);

                        Gfx.TriggerGfx(Resources.Load("Effects/Particle-Hit") as GameObject, transform.position + transform.forward * transform.localScale.z/1.5f + Vector3.up * Random.Range(-.5f, .5f), transform.rotation);

                        OrientTarget();
                        targetActions.ComboCancel();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Blocking cancels the combo every frame and drops input, so it holds the character still.
    /// </summary>
    public void BlockLogic() {
        if (blocking) {
            inputX = 0f;
            inputY = 0f;
            lastInputY = 0f;
            moving = false;
            poweringUp = false;
            ComboCancel();
        }
    }

    #endregion

    #region character power states
    /// <summary>
    /// Energy charges at powerUp per second on the ground and 75% of that in the air. At full
    /// energy the frames count toward TriggerTransformation. This handler also needs an AudioSource
    /// on the object, which plays while powering up or dashing.
    /// </summary>
    public void PowerUpLogic() {
        if (poweringUp) {
            if (characterStats.curEnergy < characterStats.energy) {
                if (characterController.isGrounded) {
                    characterStats.curEnergy += characterStats.powerUp * Time.deltaTime;
                } else {
                    characterStats.curEnergy += (characterStats.powerUp * 0.75f) * Time.deltaTime;
                }
            } else {
                    TriggerTransformation();
            }
               
            blocking = false;
            attacking = false;
            blasting = false;
            moving = false;
            lastInputY = 0f;
        } else {
            timeToTransform = _defaultTimeToTransform;
        }

        GetComponent<AudioSource>().enabled = (poweringUp || powerDashing)? true : false;
    }

    /// <summary>
    /// Acts on the target. A target in its teleport window is unaffected, and a blocking target
    /// gets stunState without being stunned.
    /// </summary>
    public void TriggerStun(float stunState) {

        if (target != null && !stunned && !falling && IsTargetInRange()) {

            if (TargetDistance() <= currentAttack.attackRange && FacingTarget()) {
                if (!target.GetComponent<CharacterActions>().teleportTriggered) {
                    if (!target.GetComponent<CharacterActions>().blocking) {
                        target.GetComponent<CharacterActions>().stunned = true;
                    }
                    target.GetComponent<CharacterActions>().stunState = stunState;
                }
            }

        } else {
            return;
        }
    }

    /// <summary>
    /// While stunned, all action flags are cleared. An attached blast gets dieTimer 0, and hit
    /// holds for the 0.1 s in hitTimer.
    /// </summary>
    public void StunLogic() {

        if (stunned) {

            moving = false;
            attacking = false;
            poweringUp = false;
            blasting = false;
            charging = false;
            blocking = false;

            if (blastType != null) {
                blastType.dieTimer = 0f;
            }

            ComboCancel();
        } 

        if (hit) {
            ComboCancel();
            hitTimer -= Time.deltaTime;

            if (hitTimer <= 0f) {
                hitTimer = .1f;
                hit = false;
            }

            triggerStepIn = false;
        }
    }

    #region falling logic
    /// <summary>
    /// The fall is applied to the target with its own timer, and the target's FallLogic then pushes
    /// it.
    /// </summary>
    public void TriggerFall(float fallTimer) {

        if (target != null && !stunned && !falling && IsTargetInRange()) {

            if (TargetDistance() <= currentAttack.attackRange && FacingTarget()) {

                target.GetComponent<CharacterActions>().falling = true;
                target.GetComponent<CharacterActions>().fallTimer = fallTimer;
            }

        } else {
            return;
        }
    }

    /// <summary>
    /// Sets the target's knockback speed unless the target is in its teleport window.
    /// </summary>
    public void SetFallSpeed(float fallSpeed) {

        if (target != null && !falling) {
            if (TargetDistance() <= currentAttack.attackRange && FacingTarget()) {
                if (!target.GetComponent<CharacterActions>().teleportTriggered) {
                    target.GetComponent<CharacterActions>().fallSpeed = fallSpeed;
                }
            }
        }
    }

    public void FallLogicListner() {
        fallTimer -= Time.deltaTime;

        if (fallTimer <= 0f) {
            stunned = false;
            falling = false;
        }
    }

    /// <summary>
    /// The push runs against local forward, so the character slides backward from where it faces at
    /// fallSpeed per second.
    /// </summary>
    public void FallLogic() {

        if (falling) {
            ComboCancel();
            moveDirection = Vector3.forward;
            moveDirection = transform.TransformDirection(moveDirection);
            moveDirection *= -fallSpeed;
            moving = false;
            attacking = false;
            blasting = false;
        } 
    }

    #endregion

    #region power dash

    public void TriggerPowerDash() {
        // The dash sound plays once per dash. The flag resets once the dash ends, or when a dash
        // is attempted with no energy left.
        if (characterStats.curEnergy > 0f) {

            powerDashing = true;

            if (!triggerPowerDashSfx) {
                Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-powerDash") as GameObject);
                triggerPowerDashSfx = true;
            }
            
        } else {

            powerDashing = false;
            triggerPowerDashSfx = false;
            Debug.Log("Not Enough Energy");
        }
    }

    /// <summary>
    /// A dash costs 10 energy per second unless the form retains energy, so 50 energy lasts 5
    /// seconds. It stops when energy runs out.
    /// </summary>
    public void PowerDashLogic() {
        if (powerDashing) {
            if (characterStats.curEnergy > 0f) {
                if (!forms[transformationLevel].retainEnergy) {
                    characterStats.curEnergy -= 10f * Time.deltaTime;
                }
            } else {
                powerDashing = false;
                Debug.Log("Not Enough Energy");
            }

            blocking = false;
            attacking = false;
            blasting = false;
        } else {
            triggerPowerDashSfx = false;
        }
    }

    #endregion

    #region teleport
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the window opens when there is enough energy for
    /// avoidAttack or at least 10 energy.
    /// </summary>
    public void TriggerTeleport() {
        if (attacks.avoidAttack != null && characterStats.curEnergy >= attacks.avoidAttack.energyCost || characterStats.curEnergy >= 10f) {
            teleportTriggered = true;
            teleportTimeSlot = teleportTimer;
        }
    }
        
    /// <summary>
    /// The spawn point works out to target position - target forward * (distance + half target x
    /// scale) + up * half the difference of the two y scales. With distance 0.5, x scale 1 and
    /// equal heights, that is 1 unit behind the target. If any collider lies within 0.1 of it, the
    /// point is raised by distance plus the target's z scale.
    /// </summary>
    public void Teleport (float distance, float energyCost) {

        if (target != null) {
            Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-teleport") as GameObject);
            Gfx.TriggerGfx(teleportGfx, transform.position, transform.rotation);

            Vector3 teleportSpawn = target.transform.position - (Vector3.up * (transform.localScale.y * -.5f))- (target.transform.forward * (distance + (target.localScale.x * .5f)) - (Vector3.up * (target.localScale.y * -.5f)));
            teleportSpawn.z = 0f;

            Collider[] hitColliders = Physics.OverlapSphere(teleportSpawn, 0.1f);

            if (hitColliders.Length > 0) {
                teleportSpawn += target.transform.up * (distance + target.localScale.z);
            } 

            transform.position = teleportSpawn;

            if (!forms[transformationLevel].retainEnergy) {
                characterStats.curEnergy -= energyCost;
            }

            Gfx.TriggerGfx(teleportGfx, transform.position, transform.rotation);


            // Taking the facing from TargetDirection turns the character toward the target after
            // it arrives.
            if (TargetDirection().x != 0f) {
                inputX = TargetDirection().x;
                lastInputX = TargetDirection().x;
            }

            // A completed teleport closes the window and clears stun, fall and hit, so the dodge
            // also ends the hit reaction.
            teleportTriggered = false;
            powerDashing = false;
            poweringUp = false;
            hitTimer = 0;
            stunned = false;
            fallTimer = 0f;
            falling = false;
            hit = false;

            Debug.Log("teleport energy cost "+energyCost);
        }
    }

    public void TeleportLogic () {

        if (teleportTriggered) {

            // A hit during the window triggers a dodge. With avoidAttack off cooldown and no
            // block, the character teleports by its distance and starts that attack. Otherwise it
            // falls back to distance 0.5 at a cost of 10.
            if (hit) {
                if (!blocking && attacks.avoidAttack != null && triggerTeleportAttack) {
                    Teleport(attacks.avoidAttack.attackTeleportDistance, attacks.avoidAttack.energyCost);

                    TriggerAttack(attacks.avoidAttack);
                    teleportAttackCooldown = 0;
                    animController.SetTrigger("Teleport Attack Trigger");
                } else {
                    Teleport(.5f, 10);
                    ComboCancel();
                }
            }


            teleportTimeSlot -= Time.deltaTime;

            // The window closes after teleportTimer seconds, or when energy is below both
            // avoidAttack's cost and 10.
            if (teleportTimeSlot <= 0f || (attacks.avoidAttack != null && characterStats.curEnergy < attacks.avoidAttack.energyCost && characterStats.curEnergy < 10f)) {
                teleportTimeSlot = 0f;
                teleportTriggered = false;
            }
        } else {
            teleportTimeSlot = teleportTimer;
        }

        if (attacks.avoidAttack != null) {
            if (teleportAttackCooldown < attacks.avoidAttack.cooldown) {
                triggerTeleportAttack = false;
                teleportAttackCooldown += Time.deltaTime;
            } else {
                triggerTeleportAttack = true;
            }
        }
    }
    #endregion
    #endregion

    #region transformation

    /// <summary>
    /// Called each frame at full power-up energy. After timeToTransform seconds it steps up one
    /// level if the caps allow, sends "Transform" to every form's animator, activates the new form,
    /// refreshes stats and restarts the 3 s drain delay. The timer resets even when no level is
    /// left.
    /// </summary>
    public void TriggerTransformation() {
        timeToTransform -= Time.deltaTime;
        if (timeToTransform <= 0) {
            if (transformationLevel < hasTransformationLevel - 1) {
                if (transformationLevel < forms.Count-1) {
                    foreach (TransformationAbility form in forms) {
                        form.GetComponent<Animator>().SetTrigger("Transform");
                    }

                    transformationLevel++;
                    TransformToLevel(transformationLevel);
                    forms[transformationLevel].TriggerTransformationEffect();

                    characterStats.UpdateBaseStats();
                    characterStats.UpdateHealth();
                    characterStats.BasePowerLevelHandler();

                    timeToStartTransformationDrain = 3f;

                    // For an enemy with a transformation event, each stage uses one count, refills
                    // health, sets energy to 75 and stops the power-up.
                    if (gameObject.tag == "Enemy") {
                        var enemy = GetComponent<EnemyAI>();
                        if (enemy.transformationEvent) {
                            enemy.numberOfTransformationStages--;
                            characterStats.curHealth = characterStats.health;
                            characterStats.curEnergy = 75;
                            poweringUp = false;
                            enemy.transformationState = false;
                            StageController.triggerEventDisable = true;
                        }
                    }
                }
                
            }
            timeToTransform = _defaultTimeToTransform;
        }
    }

    /// <summary>
    /// Above level 0, formCost drains per second after the grace delay. Under 100 energy it pauses
    /// only while blasting; at 100 or more it also pauses while powering up, so charging at full
    /// energy does not drain.
    /// </summary>
    public void TransformationLogic () {

        if (transformationLevel > 0 && !dead) {

            transformed = true;

            timeToStartTransformationDrain -= Time.deltaTime;

            if (timeToStartTransformationDrain <= 0f) {
                if (characterStats.curEnergy < 100f) {
                    if (!blasting)
                        characterStats.curEnergy -= forms[transformationLevel].formCost * Time.deltaTime;
                } else {
                    if (!poweringUp && !blasting) {
                            characterStats.curEnergy -= forms[transformationLevel].formCost * Time.deltaTime ;
                    }
                        
                }
            }

            transformationRevert = false;

		} else {
            transformed = false;
        }

        if (!attacking || !blasting) {
		    // At zero energy, the player and any enemy without a transformation event drop to
		    // level 0 once per empty spell, with stats refreshed and a sound played.
		    if (characterStats.curEnergy <= 0f) {

                if (gameObject.tag == "Player") {
				    if (!transformationRevert) {
					    transformationLevel = 0;
					    TransformToLevel(transformationLevel);

					    characterStats.UpdateBaseStats();
					    characterStats.UpdateHealth();
					    characterStats.BasePowerLevelHandler();

					    ComboCancel();

					    Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-revertTransformation") as GameObject);
					    transformationRevert = true;
                    }

                } else {
                      
                    var enemy = GetComponent<EnemyAI>();

                    if (!transformationRevert && !enemy.transformationEvent) {
					    transformationLevel = 0;
					    TransformToLevel(transformationLevel);

					    characterStats.UpdateBaseStats();
					    characterStats.UpdateHealth();
					    characterStats.BasePowerLevelHandler();

					    ComboCancel();

					    Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-revertTransformation") as GameObject);
					    transformationRevert = true;

                    }
                }
            }
        }

        // The "Transform" bool is cleared while the Transform state plays.
        if (animController.GetCurrentAnimatorStateInfo(0).IsName("Transform")) {
            animController.SetBool("Transform", false);
        }
    }


    /// <summary>
    /// Only the form at setLevel stays active, and setLevel must be a valid index into forms.
    /// </summary>
    private void TransformToLevel (int setLevel) {
        foreach (TransformationAbility form in forms) {
            form.gameObject.SetActive(false);
        }
        forms[setLevel].gameObject.SetActive(true);
    }

    public void InitTransformations () {

        characterController = GetComponent<CharacterController>();

        if (gameObject.tag == "Player") {

			// Each equipped form loads from a Resources path built from the character and the
			// equip name. Forms are appended in order, so an empty slot moves later forms down one
			// index.
			if (DataManager.GetEquip(DataManager.transformationLevel1) != string.Empty) {

                GameObject trans1 = Instantiate(Resources.Load("Characters/Player Characters/Transformations-"+DataManager.GetCharacter()+"/" + DataManager.GetEquip(DataManager.transformationLevel1))) as GameObject;
                trans1.SetActive(false);
                trans1.transform.parent = this.gameObject.transform;
                trans1.transform.localPosition = baseForm.transform.localPosition;
                trans1.transform.localScale = baseForm.transform.localScale;
                trans1.transform.localRotation = baseForm.transform.localRotation;
			
                forms.Add(trans1.GetComponent<TransformationAbility>());
            }
            if (DataManager.GetEquip(DataManager.transformationLevel2) != string.Empty) {
                GameObject trans2 = Instantiate(Resources.Load("Characters/Player Characters/Transformations-"+DataManager.GetCharacter()+"/" + DataManager.GetEquip(DataManager.transformationLevel2))) as GameObject;
                trans2.SetActive(false);
                trans2.transform.parent = this.gameObject.transform;
                trans2.transform.localPosition = baseForm.transform.localPosition;
                trans2.transform.localScale = baseForm.transform.localScale;
                trans2.transform.localRotation = baseForm.transform.localRotation;


                forms.Add(trans2.GetComponent<TransformationAbility>());
            }

            if (DataManager.GetEquip(DataManager.transformationLevel3) != string.Empty) {
                GameObject trans3 = Instantiate(Resources.Load("Characters/Player Characters/Transformations-"+DataManager.GetCharacter()+"/" + DataManager.GetEquip(DataManager.transformationLevel3))) as GameObject;
                trans3.SetActive(false);
                trans3.transform.parent = this.gameObject.transform;
                trans3.transform.localPosition = baseForm.transform.localPosition;
                trans3.transform.localScale = baseForm.transform.localScale;
                trans3.transform.localRotation = baseForm.transform.localRotation;


                forms.Add(trans3.GetComponent<TransformationAbility>());
            }

        } else {
            // For an enemy, the number of stages is every form beyond the base one.
            var enemy = GetComponent<EnemyAI>();
            if (enemy.transformationEvent) {
                enemy.numberOfTransformationStages = forms.Count - 1;
            }
        }

        // Each form, base included, receives this component through InitCharacterActions.
        foreach (TransformationAbility form in forms) {
            form.InitCharacterActions(GetComponent<CharacterActions>());
        }
    }

    #endregion
}
