using UnityEngine;

/// <summary>
/// A Born of the Custodiss minigame (or, isFriend, a friend to spare). The object manager walks its physics from side to side and makes it jump
/// when the Custodiss hits the floor; this logic animates it.
/// </summary>
public class VD_LogicBornCustodiss : VD_LogicWithGraphicsDisplacementController
{
	private VD_PhysicsCharacter physicsComponent;
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	private bool hasToJump;
	private bool isLookingRight;
	public bool isFriend;	// the friend prefab's: smashing it ends the game
	
	public override void Initialize()
	{
		physicsComponent = GetComponentInChildren<VD_PhysicsCharacter>();
		sprite = GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		hasToJump = false;
		
		base.Reset();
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
	
	// The object manager has already made its physics jump
	public void Jump()
	{
		hasToJump = true;
	}
	
	// Smashed by the Custodiss: gone from the round (the object manager shows it again), which counts it once, or ends the game if a friend
	public override void KillIt(Dying wayToDie)
	{
		base.KillIt(wayToDie);
		Renderer shown = GetComponentInChildren<Renderer>();
		if(shown.enabled)
		{
			shown.enabled = false;
			VD_MiniGameCustodissLogic game = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
			if(isFriend)
			{
				game.SetKillFriend();
			}
			else
			{
				game.SetKillTarget();
			}
		}
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
			case LogicState.Idle:
				if(hasToJump)
				{
					return LogicState.JumpRising;
				}
				if(physicsComponent.HasTriedToMove())
				{
					return LogicState.Walk;
				}
				break;
				
			case LogicState.Walk:
				if(hasToJump)
				{
					return LogicState.JumpRising;
				}
				if(physicsComponent.isLookingRight != isLookingRight)
				{
					isLookingRight = physicsComponent.isLookingRight;
					sprite.SetAnimation("Walk", isLookingRight);
				}
				break;
				
			case LogicState.JumpRising:
				if(physicsComponent.GetVelocity().y <= 0f)
				{
					return LogicState.Fall;
				}
				break;
				
			case LogicState.Fall:
				if(physicsComponent.IsGrounded())
				{
					return LogicState.Landing;
				}
				break;
				
			case LogicState.Landing:
				if(sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.Idle:
				sprite.SetAnimation("Idle", physicsComponent.isLookingRight);
				break;
				
			case LogicState.Walk:
				isLookingRight = physicsComponent.isLookingRight;
				sprite.SetAnimation("Walk", isLookingRight);
				break;
				
			case LogicState.JumpRising:
				hasToJump = false;
				sprite.SetAnimation("JumpRising", physicsComponent.isLookingRight);
				break;
				
			case LogicState.Fall:
				sprite.SetAnimation("Fall", physicsComponent.isLookingRight);
				break;
				
			case LogicState.Landing:
				sprite.SetAnimation("Land", physicsComponent.isLookingRight);
				break;
		}
		
		base.ChangeState(newState);
	}
}
