/*
 * Drives the head in the Custodiss minigame. Attack raises a request, and UpdateState acts on it
 * from Alert once the eye is back at center. The head then plays AttackStart and AttackEnd and
 * returns to Alert. ChangeState sets the eye, arms, animation and trigger for each state. During
 * AttackStart the sprite frame times two effects: frame 5 asks the game logic for its ground hit,
 * and frames 4 to 6 smash grounded objects inside the trigger.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicCustodissHeadCustodiss : VD_Logic
{
	/// <summary>
	/// Frame of the AttackStart animation on which the game logic's ground-hit effect is requested.
	/// </summary>
	private const int killObjectFrame = 5;
	/// <summary>
	/// Inclusive AttackStart frame window, here frames 4, 5 and 6, in which grounded objects in the
	/// trigger are killed.
	/// </summary>
	private const int killVariationFrameMin = 4;
	private const int killVariationFrameMax = 6;
	private VD_MiniGameCustodissLogic mGameLogic;
	private VD_LogicCustodissArmCustodiss custodiesArm1;
	private VD_LogicCustodissArmCustodiss custodiesArm2;
	private VD_LogicCustodissEyeCustodiss custodiesEye;
	private VD_PhysicsTrigger attackTrigger;
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	private bool isAttacking;
	
	/// <summary>
	/// Z coordinate the sprite's transform is moved to in Initialize, keeping its current x and y.
	/// </summary>
	public float zPosition = -4.55f;
	
	public override void Initialize()
	{
		// The child paths must exist under this object. Otherwise FindChild yields null and the
		// chained call throws.
		custodiesArm1 = transform.FindChild("Arm Left").transform.FindChild("Arm Left Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		custodiesArm2 = transform.FindChild("Arm Right").transform.FindChild("Arm Right Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		custodiesEye = transform.FindChild("Eye").GetComponent<VD_LogicCustodissEyeCustodiss>();
		
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		
		attackTrigger = GetComponent<VD_PhysicsTrigger>();
		
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
		base.Initialize();
	}
	
	public override void Pause()
	{
		sprite.Pause();
		base.Pause();
	}
	
	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause();
	}
	
	public override void Reset()
	{
		isAttacking = false;
		base.Reset();
	}
	
	/// <summary>
	/// The request is only consumed in the Alert case of UpdateState. Entering Alert clears it, so
	/// presses made during an attack are dropped.
	/// </summary>
	public void Attack()
	{
		if(currentState != LogicState.AttackStart ||
			currentState != LogicState.AttackEnd)
		{
			isAttacking = true;
		}
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Alert:
			if(isAttacking)
			{
				custodiesEye.ReturnToCenter();
				
				if(custodiesEye.IsAtCenter())
				{
					return LogicState.AttackStart;
				}
			}
			
			break;
		case LogicState.AttackStart:
			// This check runs on every update whose frame is 5, so the call can repeat. The game
			// logic debounces the object jump but shakes the camera on every call.
			if(sprite.GetCurrentFrame() == killObjectFrame)
			{
				mGameLogic.SetPicarEnSuelo();
			}
			if(sprite.IsAnimationDone())
			{
				return LogicState.AttackEnd;
			}
			break;
		case LogicState.AttackEnd:
			if(sprite.IsAnimationDone())
			{
				return LogicState.Alert;
			}
			break;
		default:
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Alert:
			custodiesEye.Show();
			custodiesEye.SetFree();
			isAttacking = false;
			sprite.SetAnimation("Alert");
			attackTrigger.Enable();
			custodiesArm1.SetAlert(true);
			custodiesArm2.SetAlert(true);
			break;
		case LogicState.AttackStart:
			custodiesEye.Hide();
			sprite.SetAnimation("AttackStart");
			gameWorldManager.PlayFx("Piston", GetFxGameObject());
			attackTrigger.Enable();
			break;
		case LogicState.AttackEnd:
			custodiesEye.Hide();
			sprite.SetAnimation("AttackEnd");
			// With the trigger disabled for AttackEnd, PhysicsTriggerStay cannot smash anything
			// for the rest of the attack.
			attackTrigger.Disable();
			break;
		default:
			break;
		}
		base.ChangeState(newState);
	}

	protected void PhysicsTriggerEnter(VD_Physics col)
	{
	}
	
	protected void PhysicsTriggerStay(VD_Physics col)
	{
		// All three must hold: the object is not in the air, the head is in AttackStart, and the
		// frame is 4 to 6. An object airborne during the window survives.
		if(!col.IsOnAir() && currentState == LogicState.AttackStart &&
			sprite.GetCurrentFrame() >= killVariationFrameMin &&
			sprite.GetCurrentFrame() <= killVariationFrameMax)
		{
			col.SendMessageUpwards("KillIt", Dying.Smashed);
		}
	}
}
