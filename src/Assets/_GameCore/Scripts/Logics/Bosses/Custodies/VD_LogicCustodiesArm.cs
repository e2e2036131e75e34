/*
 * Runs one arm of the custodies boss as a state machine whose inputs are flags rather than direct
 * calls. The head sets alert, stunt and sleep through SetAlert, SetStunt and SetSleep, and the
 * physics trigger callbacks set isAttacking while the Born is on the arm's screen. Each update,
 * UpdateState reads these flags and returns the next state. ChangeState then picks the animation
 * and turns the attack trigger on or off for that state. An attack runs AttackStart,
 * RecuperationFromAttack, AttackEnd and then Stunt, and it ignores the flags until it reaches
 * Stunt.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicCustodiesArm : VD_Logic {

	private VD_GraphicsSpriteWithMultipleAtlas sprite;

	private VD_PhysicsTrigger attackTrigger;

	/// <summary>
	/// These flags are only read by UpdateState, and Reset clears all of them.
	/// </summary>
	private bool isAlert = false;
	private bool isStunt = false;
	private bool isSleep = false;
	private bool isSleepInhale = false;
	private bool isAttacking = false;
	public bool isRightArm;

	/// <summary>
	/// Counts down during RecuperationFromAttack after being loaded with recuperationTime on entry.
	/// With the default of 5, the arm waits 5 seconds before AttackEnd.
	/// </summary>
	private float currentRecuperationTime;
	private float recuperationTime = 5f;

	private float zPosition = -4.6f;
	/// <summary>
	/// A grounded victim dies only on frames strictly after this one during AttackStart. With the
	/// default of 8, frame 9 kills and frame 8 does not.
	/// </summary>
	public int killObjectFrame = 8;

	/// <summary>
	/// The airborne kill window includes both ends. With the defaults, frames 5 through 14 kill and
	/// frame 15 does not.
	/// </summary>
	public int killFrameOnAirMin = 5;	
	public int killFrameOnAirMax = 14;

	private VD_GameCamera gameCamera;
	private VD_ScreenManager screenManager;

	public override void Initialize() {
		sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);

		attackTrigger = GetComponent<VD_PhysicsTrigger>();

		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;

		base.Initialize();
	}

	/// <summary>
	/// True when the camera is in CameraVoid mode, or when this arm's trigger lies inside the quad
	/// of the screen computed from the Born's position. An arm on another screen never starts an
	/// attack.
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

	/// <summary>
	/// The flags are cleared before base.Reset, so no alert, stunt, sleep or attack request carries
	/// over into the restarted state machine.
	/// </summary>
	public override void Reset() {
		SetAlert(false);
		SetStunt(false);
		// isSleepInhale is true here but has no effect, because every sleep check also requires
		// isSleep.
		SetSleep(false, true);

		isAttacking = false;
		base.Reset();
	}

	public void SetAlert(bool alert) {
		isAlert = alert;
	}
	
	public void SetStunt(bool stunt) {
		isStunt = stunt;
	}

	public void SetSleep(bool sleep, bool sleepInhale) {
		isSleep = sleep;
		isSleepInhale = sleepInhale;
	}
	
	/// <summary>
	/// The order of checks sets priority: stunt first, then sleep, then attack, then alert. For
	/// example, in Idle with both isAttacking and isStunt set, the arm goes to Stunt.
	/// </summary>
	protected override LogicState UpdateState() {
		switch (currentState) {
		
			case LogicState.Idle:
				if (isStunt) { return LogicState.Stunt; }
				if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
				if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
				if (isAttacking) { return LogicState.AttackStart; }
				if (isAlert) { return LogicState.IdleToAlert; }
				break;

			case LogicState.IdleToAlert:
				if (isStunt) { return LogicState.Stunt; }
				if (isAttacking) { return LogicState.AttackStart; }
				if (sprite.IsAnimationDone()) { return LogicState.Alert; }
				break;

			
			case LogicState.AlertToIdle:
				if (isStunt) { return LogicState.Stunt; }
				if (isAttacking) { return LogicState.AttackStart; }
				if (sprite.IsAnimationDone()) { return LogicState.Idle; }
				break;


			case LogicState.SleepInhale:
				if (isStunt) { return LogicState.Stunt; }
				if (!isSleep) { return LogicState.Wake; }
				if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
				break;
				
			case LogicState.SleepExhale:
				if (isStunt) { return LogicState.Stunt; }
				if (!isSleep) { return LogicState.Wake; }
				if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
				break;
				
			case LogicState.Alert:
				if (isStunt) { return LogicState.Stunt; }
				if (!isAlert && !isSleep) { return LogicState.AlertToIdle; }	
				if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
				if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
				if (isAttacking) { return LogicState.AttackStart; }
				break;
				
			case LogicState.Wake:
				if (isStunt) { return LogicState.Stunt; }
				if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
				if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
				if (isAttacking) { return LogicState.AttackStart; }
				if (sprite.IsAnimationDone()) { return LogicState.IdleToAlert; }
				break;

				
			case LogicState.AttackStart:
				// The Piston effect plays when the strike animation finishes, not when it starts.
				if (sprite.IsAnimationDone()) { 
					gameWorldManager.PlayFx("Piston", GetFxGameObject());
					return LogicState.RecuperationFromAttack; 
				}
				break;
				
			case LogicState.RecuperationFromAttack:
				// This is a frame-by-frame countdown. At 60 fps, 5 seconds is about 300 updates.
				currentRecuperationTime -= Time.deltaTime;
				if (currentRecuperationTime <= 0) { return LogicState.AttackEnd; }
				break;
				
			case LogicState.AttackEnd:
				if (sprite.IsAnimationDone()) { return LogicState.Stunt; }
				break;
				
			case LogicState.Stunt:
				// If AttackEnd leads here while the head has not set isStunt, the arm leaves for
				// Alert on the next update.
				if (!isStunt) { return LogicState.Alert; }
				if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
				if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
				break;
				
			default:
				break;
		}
		
		return currentState;
	}


	/// <summary>
	/// The attack trigger is enabled only in Alert, Idle, Wake and AttackStart, so contacts count
	/// only in those states. Resting states clear isAttacking, so a new attack needs a trigger
	/// callback to set it again.
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		switch (newState) {


			case LogicState.SleepInhale:
				sprite.SetAnimation("SleepInhale",isRightArm);
				attackTrigger.Disable();
				break;
				
			case LogicState.SleepExhale:
				sprite.SetAnimation("SleepExhale",isRightArm);
				attackTrigger.Disable();
				break;

			case LogicState.Alert:
				isAttacking = false;
				sprite.SetAnimation("Alert",isRightArm);
				attackTrigger.Enable();
				break;
				
			case LogicState.Idle:
				isAttacking = false;
				sprite.SetAnimation("Idle",isRightArm);
				attackTrigger.Enable();
				break;
				
			case LogicState.IdleToAlert:
				isAttacking = false;
				sprite.SetAnimation("IdleToAlert",isRightArm);
				attackTrigger.Disable();
				break;

			case LogicState.AlertToIdle:
				isAttacking = false;
				sprite.SetAnimation("AlertToIdle",isRightArm);
				attackTrigger.Disable();
				break;

			case LogicState.Wake:
				isAttacking = false;
				sprite.SetAnimation("Wake",isRightArm);
				attackTrigger.Enable();
				break;


			case LogicState.AttackStart:
				// This value is a placeholder. The real countdown is loaded when
				// RecuperationFromAttack is entered.
				currentRecuperationTime = 0f;
				sprite.SetAnimation("AttackStart",isRightArm);
				attackTrigger.Enable();
				break;
				
			case LogicState.RecuperationFromAttack:
				currentRecuperationTime = recuperationTime;
				sprite.SetAnimation("RecuperationFromAttack",isRightArm);
				attackTrigger.Disable();
				break;
				
			case LogicState.AttackEnd:
				sprite.SetAnimation("AttackEnd",isRightArm);
				attackTrigger.Disable();
				break;

			case LogicState.Stunt:
				if (!isStunt) { currentRecuperationTime = recuperationTime; }
				sprite.SetAnimation("Stunt",isRightArm);
				attackTrigger.Disable();
				isAttacking = false;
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

	
	protected void PhysicsTriggerStay(VD_Physics col) {
		if (BornInsideScreen())
		{ 
			isAttacking = true; 
			// Grounded victims die Smashed after killObjectFrame, and airborne ones die Normal
			// inside the frame window. For example, frame 10 kills grounded but frame 4 spares
			// airborne.
			if (!col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() > killObjectFrame)
			{
				col.SendMessageUpwards("KillIt", Dying.Smashed);
			}
			else if (col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() <= killFrameOnAirMax && sprite.GetCurrentFrame() >= killFrameOnAirMin)
			{
				col.SendMessageUpwards("KillIt", Dying.Normal);
			}
		}
	}
}
