/*
 * Runs a stationary enemy that idles, can drift into a breathing sleep, and strikes when its
 * activate-kill trigger fires. killTrigger is enabled only while in Attack, and during that time
 * PhysicsTriggerStay sends KillIt to anything staying inside it. Most states call CheckBurning
 * each step, and burning both blocks falling asleep and wakes a sleeper. KillIt only raises
 * isDead, and UpdateState turns that into Die on the next step in any state that checks it.
 * ChangeState enables and disables the two triggers and sets animations for the new state, then
 * calls base.ChangeState.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_LogicSkeltogoth : VD_Logic {

    public float fallAsleepTime = 5.0f;
    public float recoverFromAttackTime = 3.0f;
    public float timeBetweenInhale = 1.2f;
    public float timeBetweenExhale = 1.5f;
    public float zPosition = -4.8f;
    private VD_GraphicsSpriteWithMultipleAtlas sprite;
    private VD_PhysicsTrigger killTrigger;
    private VD_LogicTrigger awakeTrigger;
    private VD_LogicTrigger sleepTrigger;
    private VD_LogicTrigger activateKillTrigger;
    private VD_PhysicsTrigger activateKillTriggerPhysics;
    /// <summary>
    /// Samples the colour painted on the enemy; CheckBurning uses it to decide whether it is
    /// burning.
    /// </summary>
    private VD_ColorChecker fireChecker;
    private bool isDead;
    private bool isBurning;
    public bool isSleepingSkeltogoth;
    /// <summary>
    /// Seconds spent idle while able to fall asleep; reset whenever that condition fails or Idle is
    /// entered.
    /// </summary>
    private float currentFallAsleepTime;
    /// <summary>
    /// Seconds spent in AttackEnd, zeroed when AttackEnd is entered.
    /// </summary>
    private float currentRecoverFromAttackTime;
    /// <summary>
    /// Seconds spent in the current breath state, zeroed when either breath state is entered.
    /// </summary>
    private float currentTimeBetweenInhaleAndExhale;
    /// <summary>
    /// Finished and cleared on Reset, and finished with its animation on Die, whenever it is set.
    /// </summary>
    private VD_LogicParticleFire fireParticle;
    private Vector2 fireSpriteDisplacement;

	/// <summary>
	/// Takes a fresh colour sample on each call: the right colour burns through the activate-kill
	/// trigger this frame and attaches fire, any other colour detaches it.
	/// </summary>
	public void CheckBurning() {
        fireChecker.StartChecking();
        if (fireChecker.IsPaintedOfRightColor()) {
            activateKillTriggerPhysics.ActivateBurnThisFrame();
            isBurning = true;
            activateKillTriggerPhysics.AttachFireParticle();
        } else {
            isBurning = false;
            activateKillTriggerPhysics.UnattachFireParticle(false);
        }
    }
	
	public void Burning(float perc) {
        // Tints the sprite with the world's burning colour for the given percentage.
        sprite.SetColor(gameWorldManager.GetBurningColor(perc));
    }

	public override void Initialize() {
		sprite = transform.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		// Pins the sprite's depth to zPosition (default -4.8), keeping its x and y.
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		killTrigger = GetComponent<VD_PhysicsTrigger>();
		awakeTrigger = transform.FindChild("AwakeTrigger").GetComponent<VD_LogicTrigger>();
		sleepTrigger = transform.FindChild("SleepTrigger").GetComponent<VD_LogicTrigger>();
        activateKillTrigger = transform.FindChild("ActivateKillTrigger").GetComponent<VD_LogicTrigger>();
        activateKillTriggerPhysics = activateKillTrigger.GetComponent<VD_PhysicsTrigger>();
        fireChecker = transform.FindChild("FireChecker").GetComponent<VD_ColorChecker>();
        // Sleeping variants start already breathing in, set before base.Initialize runs.
        if (isSleepingSkeltogoth) {
            initialState = LogicState.SleepInhale;
        }
		base.Initialize();
	}

	public override void Reset () {
		isDead = false;
        isBurning = false;
		sprite.Enable();
        if(fireParticle != null) {
            fireParticle.FinishParticle();
            fireParticle = null;
        }
		base.Reset();
	}

	public override void Pause () {
		sprite.Pause();
		base.Pause();
	}

	public override void Unpause () {
		sprite.Unpause();
		base.Unpause();
	}

	protected override LogicState UpdateState () {
		switch(currentState) {
		case LogicState.Idle: 
			CheckBurning();
            if (isDead) {
                return LogicState.Die;
            } else if (activateKillTrigger.IsActivated()) {
				return LogicState.Attack;
			} else if (isSleepingSkeltogoth && !sleepTrigger.IsActivated() && !isBurning) {
				currentFallAsleepTime+=Time.deltaTime;
				if (currentFallAsleepTime >= fallAsleepTime) {
					return LogicState.SleepStart;
				}
			} else {
				currentFallAsleepTime = 0;
			}
			break;
		case LogicState.SleepStart:
            CheckBurning();
            if (isDead) {
                return LogicState.Die;
            } else if (sprite.IsAnimationDone()) {
				return LogicState.SleepInhale;
			}
			break;
		case LogicState.Wake:
            CheckBurning();
            if (isDead) {
                return LogicState.Die;
            } else if (activateKillTrigger.IsActivated()) {
				return LogicState.Attack;
			} else if (sprite.IsAnimationDone()) {
				return LogicState.Idle;
			}
			break;
		case LogicState.Attack:
            CheckBurning();
            if (isDead) {
                return LogicState.Die;
            } else if (sprite.IsAnimationDone()) {
				return LogicState.AttackEnd;
			}
			break;
		case LogicState.AttackEnd:
			// No burn check or death check is made here; the enemy leaves only when the animation
			// is done, both triggers are quiet and recoverFromAttackTime has passed.
			currentRecoverFromAttackTime+=Time.deltaTime;
			
			if (sprite.IsAnimationDone() && !awakeTrigger.IsActivated() && !sleepTrigger.IsActivated() && currentRecoverFromAttackTime >= recoverFromAttackTime) {
				return LogicState.Idle;
			}
			break;
		case LogicState.SleepExhale:
            CheckBurning();
            currentTimeBetweenInhaleAndExhale+=Time.deltaTime;
            if (isDead) {
                return LogicState.Die;
            } else if (awakeTrigger.IsActivated() || isBurning) {
                return LogicState.Wake;
            } else if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenExhale) {
				return LogicState.SleepInhale;
			}
			break;
		case LogicState.SleepInhale:
            CheckBurning();
            currentTimeBetweenInhaleAndExhale+=Time.deltaTime;
            if (isDead) {
                return LogicState.Die;
            } else if (awakeTrigger.IsActivated() || isBurning) {
                return LogicState.Wake;
			} else if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenInhale) {
				return LogicState.SleepExhale;
			}
			break;
		case LogicState.Disactivated:
			break;
		case LogicState.Die:
			// Waits for the Die animation before disabling.
			if (sprite.IsAnimationDone()) {
				return LogicState.Disactivated;
			}
			break;
		default:
			break;
		}
		return currentState;
	}

	/// <summary>
	/// killTrigger is enabled only on entering Attack; the activate-kill trigger is on in Idle,
	/// Wake and Attack and off in every other state handled here.
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		switch (newState) {
		case LogicState.Disactivated:
			sprite.Disable();
			killTrigger.Disable();
            activateKillTriggerPhysics.Disable();
			break;
		case LogicState.Die:
            if (fireParticle != null) {
                fireParticle.FinishParticlePerformingAnimation();
            }
			killTrigger.Disable();
			sprite.SetAnimation("Die");
            activateKillTriggerPhysics.Disable();
            gameWorldManager.PlayFx("Vaccumore_splat", GetFxGameObject());
			break;
		case LogicState.Idle:
			killTrigger.Disable();
            // Entering Idle restarts the fall-asleep timer.
            currentFallAsleepTime = 0;
			sprite.SetAnimation("Idle");
            activateKillTriggerPhysics.Enable();
			break;
		case LogicState.SleepStart:
			killTrigger.Disable();
			sprite.SetAnimation("IdleToSleep");
            activateKillTriggerPhysics.Disable();
			break;
		case LogicState.Wake:
			killTrigger.Disable();
			sprite.SetAnimation("SleepToIdle");
            activateKillTriggerPhysics.Enable();
			break;
		case LogicState.Attack:
			killTrigger.Enable();
            gameWorldManager.PlayFx("Skeltogoth_attack", GetFxGameObject());
			sprite.SetAnimation("Attack");
            activateKillTriggerPhysics.Enable();
			break;
		case LogicState.AttackEnd:
            // Starts the recovery wait checked in UpdateState.
            currentRecoverFromAttackTime = 0;
			sprite.SetAnimation("Tentacles");
			killTrigger.Disable();
            activateKillTriggerPhysics.Disable();
			break;
		case LogicState.SleepExhale:
			currentTimeBetweenInhaleAndExhale = 0;
			gameWorldManager.PlayFx("Custodiss_exhale", GetFxGameObject());
			sprite.SetAnimation("SleepExhale");
			killTrigger.Disable();
            activateKillTriggerPhysics.Disable();
			break;
		case LogicState.SleepInhale:
			currentTimeBetweenInhaleAndExhale = 0;
			sprite.SetAnimation("SleepInhale");
			gameWorldManager.PlayFx("Custodiss_inhale", GetFxGameObject());
			killTrigger.Disable();
            activateKillTriggerPhysics.Disable();
			break;
		default:
			break;
		}
		base.ChangeState(newState);
	}
	
	/// <summary>
	/// Only sets the flag; the state change happens in UpdateState.
	/// </summary>
	public void ActivateDieState() {
		isDead = true;
	}

    public override void KillIt(Dying wayToDie) {
        // The base handling runs before the death flag is raised.
        base.KillIt(wayToDie);
        ActivateDieState();
    }
	
	protected void PhysicsTriggerStay(VD_Physics col) {
		// Passes a normal death up to whatever physics object stays inside the trigger.
		col.SendMessageUpwards("KillIt", Dying.Normal);
	}
}
