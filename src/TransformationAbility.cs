/*
 * Sits on a character's form object. When enabled, it pushes this form's animator, blast pivot,
 * multipliers, cost and name into the parent's CharacterActions and tints the auras. Each frame,
 * it switches the normal, power-up and power-dash aura emissions from the parent's flags, and
 * fades the normal aura's alpha with the energy level. The remaining methods are animation-event
 * targets that forward to CharacterActions, Gfx or Sfx.
 */
using UnityEngine;

public class TransformationAbility : MonoBehaviour {

    public string transformationName;
    public CharacterActions action;
	public Transform blastPivot;
	/// <summary>
	/// Taken from the normal aura in InitSkin. It stays at its default if that aura is missing, and
	/// the power-up and dash auras still receive it.
	/// </summary>
	Color32 auraColor;
	public ParticleSystem auraNormal;
	public ParticleSystem auraPowerUp;
	public ParticleSystem auraPowerDash;
    public GameObject transformationEffect;

    public float formSpeedMultiplier;
	public float formPowerLevelMultiplier;
	public float formCost;
	public bool keepFullPowerLevel;
    public bool retainEnergy;

    /// <summary>
    /// OnEnable overwrites this assignment, because InitSkin reads the component from the parent.
    /// </summary>
    public void InitCharacterActions(CharacterActions component){
        action = component;
    }

    void OnEnable () {
        InitSkin();
	}

	void Update () {
		PowerAuraLogic();
	}

	void InitSkin () {
        //set inputs to transformation
        
        if(formPowerLevelMultiplier < 1){
            // Multipliers below 1 are raised to 1, so 0.5 or an unset 0 both become 1.
            formPowerLevelMultiplier = 1;
        }
        if(formSpeedMultiplier < 1){
            formSpeedMultiplier = 1;
        }

        // The object must be a child of an object that has CharacterActions.
        action = transform.parent.GetComponent<CharacterActions>();
		action.animController = GetComponent<Animator>();
        action.blastPivot = blastPivot;
        action.formMultiplier = formPowerLevelMultiplier;
		action.formCost = formCost;
        action.formSpeedMultiplier = formSpeedMultiplier;
        action.transformationName = transformationName;

        //set aura
        if(auraNormal != null){
            // Alpha 125 of 255, as the Color32 byte.
            byte _alpha = 125;
			// Keeps the normal aura's RGB. The float alpha of about 0.49 converts back to the byte
			// 125 when stored in the Color32 field.
			auraColor = new Color(auraNormal.startColor.r, auraNormal.startColor.g, auraNormal.startColor.b, _alpha / 255f);
			auraNormal.startColor = auraColor;
		}else{
			Debug.Log("Normal Aura Not Set On Skin Controller");
		}
		
		if(auraPowerUp != null){
			auraPowerUp.startColor = auraColor;
		}else{
			Debug.Log("Power Up Aura Not Set On Skin Controller");
		}

		if(auraPowerDash != null){
			auraPowerDash.startColor = auraColor;
            if(auraPowerDash.transform.childCount > 0){
                // Only the dash aura's first child gets the tint.
                ParticleSystem _childParticle = auraPowerDash.transform.GetChild(0).GetComponent<ParticleSystem>();
                _childParticle.startColor = auraColor;
            }
		}else{
			Debug.Log("Power Dash Aura Not Set On Skin Controller");
		}

	}

	void PowerAuraLogic () {
		//deactivating the normal aura while power up or power dash are active
		//fading out the alpha while dead
		//setting the particle colors according to the power level when level is changed
		if(auraNormal != null){
			bool _normalAura = true;

			// The normal aura is switched off while power dashing, powering up or dead.
			if(action.powerDashing || action.poweringUp || action.dead) _normalAura = false;

			// Alpha is 100 times the energy level, cast to a byte. An energy level of 0.5 gives
			// 50, and 1 gives 100.
			auraNormal.startColor = new Color32(auraColor.r, auraColor.g, auraColor.b, (byte)(100 * action.characterStats.energyLevel));

			//also for child particles
            if(auraNormal.transform.childCount > 0){
                foreach(Transform _child in auraNormal.transform){
                    ParticleSystem _childParticle = _child.GetComponent<ParticleSystem>();
                    _childParticle.startColor = new Color32(auraColor.r, auraColor.g, auraColor.b, (byte)(100 * action.characterStats.energyLevel));
                }
            }

			//enable and disable the normal aura when it needs to be turned on or off
			ParentParticleEmissionTrigger(auraNormal, _normalAura);
			// The child trigger toggles every particle system under the aura, including the aura
			// itself.
			ChildParticleEmissionTrigger(auraNormal, 0, _normalAura);
		}

		if(auraPowerUp != null){
			ParentParticleEmissionTrigger(auraPowerUp, action.poweringUp);
			ChildParticleEmissionTrigger(auraPowerUp, 0, action.poweringUp);
		}

		if(auraPowerDash != null){
			ParentParticleEmissionTrigger(auraPowerDash, action.powerDashing);
			ChildParticleEmissionTrigger(auraPowerDash, 0, action.powerDashing);
		}
	}

	void ParentParticleEmissionTrigger (ParticleSystem particle, bool trigger) {
		var emission = particle.emission;
		// The emission module is a struct, but setting enabled on it still applies to the particle
		// system it came from.
		emission.enabled = (trigger) ? true:false;
	}

	void ChildParticleEmissionTrigger (ParticleSystem parent, int childIndex, bool trigger) {
		if(parent.transform.childCount > 0){
			// GetComponentsInChildren also returns the parent's own ParticleSystem, so the parent
			// is toggled again here.
			var childArray = parent.transform.GetComponentsInChildren<ParticleSystem>();

			foreach(ParticleSystem child in childArray){
				var emission = child.transform.GetComponent<ParticleSystem>().emission;
				emission.enabled = (trigger) ? true:false;
			}
		}
	}

    public void TriggerTransformationEffect () {
        GameObject _transformationEffect = Instantiate(transformationEffect);
        // Spawns 0.75 units along the form's local up axis.
        _transformationEffect.transform.position = transform.position + transform.up * 0.75f;
        // The effect is destroyed after one cycle of its particle duration.
        Destroy(_transformationEffect, _transformationEffect.GetComponent<ParticleSystem>().duration);
        Sfx.PlaySoundEffect(Resources.Load("Audio/Sfx-transformation") as GameObject);
    }

    public void TriggerGfxEffect (GameObject gfx) {
        Gfx.TriggerGfx(gfx, transform.position, transform.rotation);
    }

    public void TeleportEvent (float distance ) {
        // Forwards the distance with a second argument of 0.
        action.Teleport(distance, 0f);
    }

    /////////////////////////////////
    //Animation events functions
    /////////////////////////////////
    void SetStepInSpeed(float stepInSpeedValue){
        action.SetStepInSpeed(stepInSpeedValue);
    }
    void TriggerStepIn(float stepInTimerValue){
        action.TriggerStepIn(stepInTimerValue);
    }
    void SetFallSpeed(float fallSpeed){
        action.SetFallSpeed(fallSpeed);
    }
    void TriggerFall(float fallTimer){
        action.TriggerFall(fallTimer);
    }
    void AttackHit(float attackHitDamageMultiplier){
        action.AttackHit(attackHitDamageMultiplier);
    }
    void TriggerStun(int stunState){
        // A stun state of 4 passes through unchanged. Any other value picks 1, 2 or 3, because
        // Random.Range with ints excludes its upper bound.
        if(stunState == 4){
            action.TriggerStun(4);
        }else{
            //randomize
            int _diceRoll = Random.Range(1, 4);
            action.TriggerStun(_diceRoll);
        }
    }
    void InitBlastType(){
        action.InitBlastType();
    }
    public void ReleaseBlast(){
        action.ReleaseBlast();
    }
    public void OrientTarget(){
        action.OrientTarget();
    }
    public void TriggerSfx(GameObject sfx){
        Sfx.PlaySoundEffect(sfx);
    }
	public void BlastGfx (GameObject gfx) {
		// Blast effects spawn at the blast pivot, unlike TriggerGfxEffect, which uses the form's
		// own transform.
		Gfx.TriggerGfx(gfx, blastPivot.position, blastPivot.rotation);
	}	
    public void ResetTransformationEvent(){
        // Only an Enemy-tagged parent clears triggerEvent. While that flag is set, PlayerControls
        // ignores input.
        if(transform.parent.tag == "Enemy" && StageController.triggerEvent){
			StageController.triggerEvent = false;
		}
    }
}
