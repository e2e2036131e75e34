/*
 * Runs the arm as a state machine fed by two flags: SetAlert and Attack only record requests,
 * UpdateState picks the next state from them and from the end of the current sprite animation, and
 * ChangeState plays the matching animation (passing isRightArm) and switches the attack trigger.
 * While the trigger reports a body, PhysicsTriggerStay smashes it late in AttackStart. A strike
 * goes AttackStart, then AttackEnd, then back to Alert.
 */
using UnityEngine;

// An arm of the minigame's Custodiss: it strikes only when the player asks it (Attack), and smashes what stands under it
[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicCustodissArmCustodiss : VD_Logic
{
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	private VD_PhysicsTrigger attackTrigger;
	private bool isAlert = false;
	/// <summary>
	/// Cleared on entering Idle or Alert and by Reset, so an Attack call made during AttackStart or
	/// AttackEnd is dropped when the strike returns to Alert.
	/// </summary>
	private bool isAttacking = false;
	public bool isRightArm;
	
	private float zPosition = -4.6f;
	public int killObjectFrame = 8;
	
	public override void Initialize()
	{
		sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		
		attackTrigger = GetComponent<VD_PhysicsTrigger>();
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
	
	public void SetAlert(bool alert)
	{
		isAlert = alert;
	}
	
	public void Attack()
	{
		isAttacking = true;
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Idle:
			// The attack test comes first in each waiting state, so an attack wins over alerting.
			if(isAttacking) { return LogicState.AttackStart; }
			if(isAlert) { return LogicState.IdleToAlert; }
			break;
		case LogicState.IdleToAlert:
			if(isAttacking) { return LogicState.AttackStart; }
			if(sprite.IsAnimationDone()) { return LogicState.Alert; }
			break;
		case LogicState.Alert:
			if(isAttacking) { return LogicState.AttackStart; }
			break;
		case LogicState.AttackStart:
			if(sprite.IsAnimationDone())
			{
				gameWorldManager.PlayFx("Piston", GetFxGameObject());
				return LogicState.AttackEnd;
			}
			break;
		case LogicState.AttackEnd:
			// Goes back to Alert even if isAlert is false.
			if(sprite.IsAnimationDone()) { return LogicState.Alert; }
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
		case LogicState.Idle:
			isAttacking = false;
			sprite.SetAnimation("Idle", isRightArm);
			attackTrigger.Enable();
			break;
		case LogicState.IdleToAlert:
			sprite.SetAnimation("IdleToAlert", isRightArm);
			attackTrigger.Disable();
			break;
		case LogicState.Alert:
			isAttacking = false;
			sprite.SetAnimation("Alert", isRightArm);
			attackTrigger.Enable();
			break;
		case LogicState.AttackStart:
			sprite.SetAnimation("AttackStart", isRightArm);
			attackTrigger.Enable();
			break;
		case LogicState.AttackEnd:
			sprite.SetAnimation("AttackEnd", isRightArm);
			attackTrigger.Disable();
			break;
		default:
			break;
		}
		base.ChangeState(newState);
	}
	
	protected void PhysicsTriggerStay(VD_Physics col)
	{
		// Only grounded bodies are smashed, and only after killObjectFrame: with the default 8,
		// that is frames 9 onward of AttackStart.
		if(!col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() > killObjectFrame)
		{
			col.SendMessageUpwards("KillIt", Dying.Smashed);
		}
	}
}
