/*
 * Runs the custodies head, which drives the whole boss: its eye, its two arms and its three area
 * triggers. UpdateState reads the triggers and animation completion to move between the sleep
 * cycle, Wake, Idle, Alert, the attack sequence and Stunt. ChangeState sets the head's own
 * animation, effects and attack trigger, and forwards alert, stunt and sleep flags to both arms.
 * Most transitions out of Alert and into sleep first ask the eye to recenter, then wait for
 * IsAtCenter. A sleeping head also starts in SleepInhale and dozes off again in Idle after
 * fallAsleepTime with nobody in the sleep trigger.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicCustodiesHead : VD_Logic {

	private VD_LogicCustodiesArm custodiesArm1;
	private VD_LogicCustodiesArm custodiesArm2;
	private VD_LogicCustodiesEye custodiesEye;
	
	private VD_LogicTrigger alertTrigger;
	private VD_LogicTrigger awakeTrigger;
	private VD_LogicTrigger sleepTrigger;
	
	private VD_PhysicsTrigger attackTrigger;
	
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	
	// Time that we want to spend Stunted. Changed by the editor
	public float stuntTime = 2f;
	/// <summary>
	/// Reset to zero on entering Stunt and counted up each Stunt update.
	/// </summary>
	private float currentStuntTime;
	
	//Fall asleep time after someone entered the bed, changed by the editor
	public float fallAsleepTime = 5f;
	//use this boolean if the custodies will sleep or not
	public bool isSleepingCustodies = false;
	//current time that the custodies is waiting from the time he was not on alert
	private float currentFallAsleepTime;

	//if attacking the toursists
    private bool isAttacking;
	public float timeBetweenInhale = 1.2f;
	public float timeBetweenExhale = 1.5f;
	/// <summary>
	/// One timer shared by both sleep states and reset on every entry to either. Each breath waits
	/// for its animation and for its own minimum time.
	/// </summary>
	private float currentTimeBetweenInhaleAndExhale;
	
	private VD_GameCamera gameCamera;
	private VD_ScreenManager screenManager;
	
	public float zPosition = -4.55f;

	public override void Initialize() {
		
		// The children must be named exactly this. Transform lookup returns null for a missing
		// child, so the chained calls would throw.
		custodiesArm1 = base.transform.FindChild("Arm Left").transform.FindChild("Arm Left Top").GetComponent<VD_LogicCustodiesArm>();
		custodiesArm2 = base.transform.FindChild("Arm Right").transform.FindChild("Arm Right Top").GetComponent<VD_LogicCustodiesArm>();
		
		custodiesEye = base.transform.FindChild("Eye").GetComponent<VD_LogicCustodiesEye>();
		
		
		alertTrigger = base.transform.FindChild("AlertTrigger").GetComponent<VD_LogicTrigger>();
		
		awakeTrigger = base.transform.FindChild("AwakeTrigger").GetComponent<VD_LogicTrigger>();
		
		sleepTrigger = base.transform.FindChild("SleepTrigger").GetComponent<VD_LogicTrigger>();

		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);

		attackTrigger = GetComponent<VD_PhysicsTrigger>();

		// Set before base.Initialize so the head begins in the sleep cycle instead of the default
		// initial state.
		if (isSleepingCustodies) {
			initialState = LogicState.SleepInhale;	
		}

		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;


		base.Initialize();
	}


	/// <summary>
	/// Same screen test as the arms: attacks count only while the head's trigger lies on the Born's
	/// current screen, or in CameraVoid mode.
	/// </summary>
	protected bool BornInsideScreen() {
		return gameCamera.GetCameraMode() == CameraMode.CameraVoid ||
				screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(),true).quad.IsPointInsideQuad(attackTrigger.transform.position);
	}


	public override void Pause() {
		sprite.Pause();
		base.Pause();
	}

	public override void Unpause() {
		sprite.Unpause();
		base.Unpause();
	}

	public override void Reset() {
		isAttacking = false;
		currentFallAsleepTime = 0f;


		base.Reset();

		// Stopped after base.Reset, so a stunt loop left over from before the reset goes silent.
		gameWorldManager.StopFx("Custodiss_stunt",GetFxGameObject());

	}

	/// <summary>
	/// Called every Stunt update. It starts the effect only if it is not already playing, so the
	/// sound repeats without stacking until Alert or Reset stops it.
	/// </summary>
	private void PlayStuntSound()
	{
		if (!gameWorldManager.IsFxPlaying("Custodiss_stunt", GetFxGameObject())) { gameWorldManager.PlayFx("Custodiss_stunt", GetFxGameObject()); }
	}
	
	protected override LogicState UpdateState() {
		
		switch (currentState) {
			

			case LogicState.SleepInhale: 
				currentTimeBetweenInhaleAndExhale += Time.deltaTime;
				//alwaysback to custody if activating the awake trigger
				if (awakeTrigger.IsActivated()) { return LogicState.Wake; }
				// For example, with a 0.8 s inhale animation, exhale begins at 1.2 s. With a 2 s
				// animation, it begins at 2 s.
				if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenInhale) { return LogicState.SleepExhale; }
				break;
				
			case LogicState.SleepExhale:
				currentTimeBetweenInhaleAndExhale += Time.deltaTime;
				//always back to custodie if activating the awake trigger.
				if (awakeTrigger.IsActivated()) { return LogicState.Wake; }
				if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenExhale) { return LogicState.SleepInhale; }
				break;
				
			case LogicState.Alert:
				// The eye is sent home first, and Idle follows only once it reports Center.
				// Returning to Idle is skipped while the Born is in the Die state.
				if (!alertTrigger.IsActivated() && gameWorldManager.GetBorn().GetCurrentState() != LogicState.Die) {
					custodiesEye.ReturnToCenter();
					if (custodiesEye.IsAtCenter()) { return LogicState.Idle; }
            	}
				// Attacks from Alert also wait for the eye to recenter. From Idle and Wake they
				// start at once.
				if (isAttacking) { 
					custodiesEye.ReturnToCenter();
					if (custodiesEye.IsAtCenter())
						return LogicState.AttackStart; 
				}
				break;
			
			case LogicState.Idle:
				if (isAttacking) {return LogicState.AttackStart;}
				if (isSleepingCustodies && !sleepTrigger.IsActivated()){ 
					//when the custodie is sleeping, if he cannot detect any player, fall asleep after the
					//time indicated in the public var (fallAsleepTime)
					currentFallAsleepTime += Time.deltaTime;
					// The timer keeps counting past fallAsleepTime while the eye travels home. The
					// Alert check below can still win in the meantime.
					if (currentFallAsleepTime >= fallAsleepTime) {
						custodiesEye.ReturnToCenter();
						if (custodiesEye.IsAtCenter()){ return LogicState.SleepInhale; }
					}
				//reset the fallingAsleepTime if player detected
				} else if (isSleepingCustodies && sleepTrigger.IsActivated()) { currentFallAsleepTime = 0f;}
				//In both fall asleep and always awake case, alert the custodies if player detected
				if (alertTrigger.IsActivated()) { return LogicState.Alert; }
				break;
				
			case LogicState.Wake:
				if(isAttacking){return LogicState.AttackStart;}
				if(sprite.IsAnimationDone()) { return LogicState.Alert; }
			break;
				
			// Unlike the arms, the head has no recuperation pause: it goes straight from its
			// strike to AttackEnd and Stunt.
			case LogicState.AttackStart:
				if (sprite.IsAnimationDone()) { return LogicState.AttackEnd; }
				break;
				
			case LogicState.AttackEnd:
				if (sprite.IsAnimationDone()) { return LogicState.Stunt; }
				break;
				
			case LogicState.Stunt:
				PlayStuntSound();
				currentStuntTime += Time.deltaTime;
				// With stuntTime 2, the head recovers into Alert after about 2 seconds, and that
				// entry clears the arms' stunt.
				if (currentStuntTime >= stuntTime) { return LogicState.Alert; }
				break;
				
			default:
				Debug.Log("ERROR "+gameObject.name+" State not recognized! "+currentState);
				break;
		}
		
		return currentState;
	}


	protected override void ChangeState(LogicState newState) {
		switch (newState) {


			case LogicState.SleepInhale:
			currentTimeBetweenInhaleAndExhale = 0f;
			currentFallAsleepTime = 0f;
			custodiesEye.Hide();
					sprite.SetAnimation("SleepInhale");
			gameWorldManager.PlayFx("Custodiss_inhale",GetFxGameObject());
				attackTrigger.Disable();
				// The arms copy the breathing phase: inhale here, exhale in the next case.
				custodiesArm1.SetSleep(true, true);
				custodiesArm2.SetSleep(true, true);
				break;
				
			case LogicState.SleepExhale:
			currentTimeBetweenInhaleAndExhale = 0f;
			custodiesEye.Hide();
					sprite.SetAnimation("SleepExhale");
			gameWorldManager.PlayFx("Custodiss_exhale",GetFxGameObject());
				attackTrigger.Disable();
				custodiesArm1.SetSleep(true, false);
				custodiesArm2.SetSleep(true, false);
				break;
				
			case LogicState.Idle:
				isAttacking = false;
				custodiesEye.Hide();
				sprite.SetAnimation("Idle");
				
				attackTrigger.Enable();
				
				custodiesArm1.SetAlert(false);
				custodiesArm2.SetAlert(false);
				break;
				
			case LogicState.Alert:
				gameWorldManager.StopFx("Custodiss_stunt",GetFxGameObject());
				custodiesEye.Show();
				// SetFree lets the eye follow the Born again after any earlier recentering.
				custodiesEye.SetFree();
				isAttacking = false;
				sprite.SetAnimation("Alert");
				
				attackTrigger.Enable();
				
				// Both arms are set to alert and released from stunt in one step, so they leave
				// Stunt for Alert together.
				custodiesArm1.SetAlert(true);
				custodiesArm2.SetAlert(true);

				custodiesArm1.SetStunt(false);
				custodiesArm2.SetStunt(false);
				break;
				
			case LogicState.Wake:
					custodiesEye.Hide();
				isAttacking = false;
				sprite.SetAnimation("Wake");
			
			attackTrigger.Enable();
			
			//all the sleeps are false
			custodiesArm1.SetSleep(false,true);
			custodiesArm2.SetSleep(false,true);
			break;
				
			case LogicState.AttackStart:
				custodiesEye.Hide();
				sprite.SetAnimation("AttackStart");
				gameWorldManager.PlayFx("Piston",GetFxGameObject());

				attackTrigger.Enable();
				break;
				
			case LogicState.AttackEnd:
				custodiesEye.Hide();
				sprite.SetAnimation("AttackEnd");
				attackTrigger.Disable();
				break;
				
			case LogicState.Stunt:
				// The attack trigger is left as is. Stunt is only reached from AttackEnd, which
				// already disabled it.
				isAttacking = false;
				custodiesEye.Hide();
				sprite.SetAnimation("Stunt");
				currentStuntTime = 0f;

				custodiesArm1.SetStunt(true);
				custodiesArm2.SetStunt(true);
				break;
				
			default:
				break;
		}
		
		base.ChangeState(newState);
	}


	protected void PhysicsTriggerEnter(VD_Physics col) {
		if (BornInsideScreen())
		{ isAttacking = true; }
	}

	
	/// <summary>
	/// Any contact during AttackStart kills with Smashed, with no frame window and no airborne
	/// check, unlike the arms.
	/// </summary>
	protected void PhysicsTriggerStay(VD_Physics col) {
		if (BornInsideScreen())
		{ 
			isAttacking = true;
			if (currentState == LogicState.AttackStart) {col.SendMessageUpwards("KillIt", Dying.Smashed); }
		}
	}
	
}
