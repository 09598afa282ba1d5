/*
 * Turns touch and keyboard input into state on the attached CharacterActions and keeps the
 * on-screen control icons in step. Each LateUpdate, unless the game is over or an event is
 * running, it writes the movement axes, handles attack, blast, block/teleport, power-up and power
 * dash, then refreshes the button icons and cooldown fills. During game over or an event, it
 * clears the action flags instead. The rush attack replaces the combo only inside a distance band
 * with vertical overlap, and only once its cooldown timer has filled. That timer advances only in
 * the icon update. A dead character hides the hub and sets the shared gameOver flag.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent (typeof(CharacterActions))]

public class PlayerControls : MonoBehaviour {

    CharacterActions characterActions;
    StageController stageController;
    /// <summary>
    /// Counts Block presses that fall inside the current tap window. Two or more presses trigger a
    /// teleport.
    /// </summary>
    public int teleportTapTrigger;
    /// <summary>
    /// Seconds left in the double-tap window. Each Block press resets it to 0.5.
    /// </summary>
    public float tapTimer;
    /// <summary>
    /// Time since the last rush attack. It grows only in UpdatePlayerInputButtonsIcons, and stops
    /// growing once it reaches the rush cooldown.
    /// </summary>
    public float rushAttackCooldownTimer;
	/// <summary>
	/// Set only by the icon update, so without a stage controller or UI instance it stays at its
	/// current value.
	/// </summary>
	public bool isRushAttackReady;

    void Start () {
        characterActions = GetComponent<CharacterActions>();
        // In testing mode, stageController stays null, so the icon update and the rush cooldown
        // both do nothing.
        if(!characterActions.testingMode){
            stageController = GameObject.FindWithTag("GameController").GetComponent<StageController>();
        }
    }

    void LateUpdate () {

        // Both flags are static and shared across the scene.
        if(!StageController.gameOver && !StageController.triggerEvent){
            ControlInputs();
            ActionInputs();
            UpdatePlayerInputButtonsIcons();
        }else{
            // Clearing every flag stops movement and drops held states such as block or power-up
            // while input is ignored.
            characterActions.hit = false;
            characterActions.teleportTriggered = false;
            characterActions.powerDashing = false;
            characterActions.poweringUp = false;
            characterActions.attacking = false;
            characterActions.blasting = false;
            characterActions.moving = false;
            characterActions.blocking = false;
            characterActions.inputX = 0;
            characterActions.inputY = 0;
        }

        // The death check runs every frame, even while input is blocked.
        if(characterActions.dead){
			characterActions.characterStats.TriggerUIHub(false);
            StageController.gameOver = true;
        }
    }

	void ControlInputs () {
        
		// Movement is frozen while the character attacks, blasts or blocks.
		if (characterActions.attacking || characterActions.blasting || characterActions.blocking) {
			characterActions.inputX = 0;
			characterActions.inputY = 0;
		} else {
			// The two sources are added and not clamped here, so a full stick (1) plus a held key
			// (1) gives 2.
			characterActions.inputX = CrossPlatformInputManager.GetAxis ("Horizontal") + Input.GetAxisRaw ("Horizontal");
			characterActions.inputY = CrossPlatformInputManager.GetAxis ("Vertical") + Input.GetAxisRaw ("Vertical");
		}
	}

	void ActionInputs () {
		//Attack Button
		if (CrossPlatformInputManager.GetButtonDown ("Attack") || Input.GetButtonDown ("Attack")) {
			
			// rushAttack is checked for null first because IsRushAttack reads its fields.
			if(characterActions.attacks.rushAttack != null){
				if (IsRushAttack ()) {
					characterActions.TriggerAttack (characterActions.attacks.rushAttack);
					// Resetting the timer restarts the cooldown. isRushAttackReady only turns
					// false at the next icon update.
					rushAttackCooldownTimer = 0f;
				} else {
					characterActions.TriggerAttack (characterActions.attacks.combo);
				}
			}else{
				characterActions.TriggerAttack (characterActions.attacks.combo);
			}

			Debug.Log(characterActions.currentAttack);
		}

		//Blast Button (while moving releases a big blast)
		if (characterActions.moving == false) {
			// The same Blast press fires the small blast when standing and the big blast when
			// moving.
			if (CrossPlatformInputManager.GetButtonDown ("Blast") || Input.GetButtonDown ("Blast")) {
				characterActions.TriggerBlast (characterActions.attacks.smallBlast);
				Debug.Log(characterActions.currentBlast);
			}
		} else {
			if (CrossPlatformInputManager.GetButtonDown ("Blast") || Input.GetButtonDown ("Blast")) {
				characterActions.TriggerBlast (characterActions.attacks.bigBlast);
                Debug.Log(characterActions.currentBlast);
            }
		}

        //Tap block twice for teleport as well
        tapTimer -= Time.deltaTime;

        // Once the window runs out, the tap count starts over.
        if(tapTimer <=0){
            teleportTapTrigger = 0;
        }

		//Block Button
		if (CrossPlatformInputManager.GetButtonDown ("Block") || Input.GetButtonDown ("Block")) {
            // A press at 0s gives count 1. A second press at 0.3s gives count 2 and teleports. A
            // second press after 0.5s instead finds the count reset, so it counts as 1.
            teleportTapTrigger++;
            tapTimer = 0.5f;

            if(teleportTapTrigger >= 2){
                characterActions.TriggerTeleport();
            }

            // A teleport fires even mid-attack, but blocking starts only when the character is not
            // attacking or blasting.
            if(!characterActions.attacking && !characterActions.blasting){
                characterActions.blocking = true;
            }
		}
		if (CrossPlatformInputManager.GetButtonUp ("Block") || Input.GetButtonUp ("Block")) {
			characterActions.blocking = false;

            // This repeats the expiry check on release, so a release after the window closes also
            // clears the count.
            if(tapTimer <=0){
                teleportTapTrigger = 0;
            }
		}

		//Power-up Button
        //Ignore while attacking or blasting
		if (CrossPlatformInputManager.GetButtonDown ("Energy") || Input.GetButtonDown ("Energy")) {
			// One Energy press feeds two handlers. Here, standing powers up and moving clears
			// power-up. The handler below starts the dash when moving.
			if (!characterActions.attacking && !characterActions.blasting) {
				if (characterActions.moving == false) {
                    characterActions.poweringUp = true;
				} else {
					characterActions.poweringUp = false;
				}
			}
		}
		if (CrossPlatformInputManager.GetButtonUp ("Energy") || Input.GetButtonUp ("Energy")) {
            characterActions.poweringUp = false;
		}

        //Power Dash button
       if (CrossPlatformInputManager.GetButtonDown ("Energy") || Input.GetButtonDown ("Energy")) {
            //only start a power dash if the character is currently moving
            if(characterActions.moving){
                // The dash starts only while moving, so standing presses only power up.
                characterActions.TriggerPowerDash();
            }
		}
		if (CrossPlatformInputManager.GetButtonUp ("Energy") || Input.GetButtonUp ("Energy")) {
            // Releasing Energy ends the dash. The release handler above also ends power-up.
            characterActions.powerDashing = false;
		}
	}

    void UpdatePlayerInputButtonsIcons(){
        // The icon update needs both the stage controller and its player-input UI instance. It is
        // skipped if either is missing.
        if(stageController != null){
            if(stageController.UI_PlayerInputInstance != null){
                UIPlayerControls ui_PlayerInput = stageController.UI_PlayerInputInstance.GetComponent<UIPlayerControls>();

                //Teleport button
                if(characterActions.teleportTriggered){
                    // The Block button is tinted with the alternate color while a teleport is
                    // triggered.
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonBlock, ui_PlayerInput.alternateColor);
                }else{
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonBlock, ui_PlayerInput.defaultColor);
                }

                if(characterActions.attacks.avoidAttack != null){
                    // The fill is teleportAttackCooldown divided by the avoid attack's cooldown.
                    // For example, 1.5 of 3 gives 0.5.
                    ui_PlayerInput.teleportCooldownIcon.fillAmount = characterActions.teleportAttackCooldown / characterActions.attacks.avoidAttack.cooldown;
                }else{
                    ui_PlayerInput.teleportCooldownIcon.fillAmount = 0f;
                }
                //Attack button
                if(characterActions.attacks.rushAttack != null){
                    if(IsRushAttack()){
                        ui_PlayerInput.iconAttack.sprite = ui_PlayerInput.rushAttackIcon;
                        ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonAttack, ui_PlayerInput.alternateColor);
                    }else{
                        ui_PlayerInput.iconAttack.sprite = ui_PlayerInput.comboAttackIcon;
                        ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonAttack, ui_PlayerInput.defaultColor);
                    }
                    
                    //cooldown
                    if(rushAttackCooldownTimer < characterActions.attacks.rushAttack.cooldown){
                        // The timer climbs by deltaTime each frame until it reaches the cooldown.
                        // With a cooldown of 2, the rush becomes ready after about 2 seconds of
                        // frames.
                        isRushAttackReady = false;
                        rushAttackCooldownTimer += Time.deltaTime;
                    }else{
                        isRushAttackReady = true;
                    }
                    //icon cooldown fill amount
                    ui_PlayerInput.rushCooldownIcon.fillAmount = rushAttackCooldownTimer / characterActions.attacks.rushAttack.cooldown;
                }else{
                    ui_PlayerInput.iconAttack.sprite = ui_PlayerInput.comboAttackIcon;
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonAttack, ui_PlayerInput.defaultColor);
                    ui_PlayerInput.rushCooldownIcon.fillAmount = 0f;
                }

                //Blast and energy ability button
                if(!characterActions.moving){
                    if(characterActions.attacks.smallBlast != null){
                        ui_PlayerInput.iconBlast.sprite = ui_PlayerInput.smallBlastIcon;
                    }else{
                        ui_PlayerInput.iconBlast.sprite = ui_PlayerInput.lockedAbilityIcon;
                    }
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonBlast, ui_PlayerInput.defaultColor);

                    ui_PlayerInput.iconEnergy.sprite = ui_PlayerInput.powerUpIcon;
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonEnergy, ui_PlayerInput.defaultColor);
                }else{
                    if(characterActions.attacks.bigBlast != null){
                        ui_PlayerInput.iconBlast.sprite = ui_PlayerInput.bigBlastIcon;
                    }else{
                        ui_PlayerInput.iconBlast.sprite = ui_PlayerInput.lockedAbilityIcon;
                    }
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonBlast, ui_PlayerInput.alternateColor);

                    ui_PlayerInput.iconEnergy.sprite = ui_PlayerInput.powerDashIcon;
                    ui_PlayerInput.UpdateButtonNormalColor(ui_PlayerInput.buttonEnergy, ui_PlayerInput.alternateColor);
                }
            }
        }
    }

    bool IsRushAttack(){
        // The target must be between rushDistanceReq and rushDistanceReq + 4 away. With a
        // requirement of 6, distances from 6 to 10 qualify.
        if(characterActions.TargetDistance() >= characterActions.attacks.rushAttack.rushDistanceReq &&
            characterActions.TargetDistance() <= characterActions.attacks.rushAttack.rushDistanceReq + 4f){
                // The player's y must fall strictly within half the target's y scale of the
                // target. For a target at y 0 with scale 2, that means between -1 and 1.
                if(transform.position.y < characterActions.TargetPosition().y + (characterActions.target.localScale.y * 0.5f)){
                    if(transform.position.y > characterActions.TargetPosition().y - (characterActions.target.localScale.y * 0.5f)){
                        // Even when the target fits the band, the rush is used only once the
                        // cooldown has marked it ready.
                        if(isRushAttackReady){
                            return true;
                        }
                    }
                }
            }

        return false;
        
    }
}
