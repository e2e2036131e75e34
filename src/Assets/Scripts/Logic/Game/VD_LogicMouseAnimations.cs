/*
 * Plays a sprite animation named after each state as that state is entered. UpdateState returns
 * currentState for every state, so this class never starts a transition itself. Pause and Unpause
 * forward to the sprite before calling the base, and they skip the sprite when none was found.
 */
using UnityEngine;

public class VD_LogicMouseAnimations : VD_Logic {

	private VD_GraphicsSprite sprite;
	
	

	public override void Initialize()
	{
		// The sprite is looked up before the base initialization runs.
		sprite = GetComponent<VD_GraphicsSprite>();
		base.Initialize();
	}
	
	
	public override void Reset()
	{
		base.Reset();
	}
	
	public override void Pause()
	{
		if (sprite)
			sprite.Pause();
		base.Pause();
	}
	public override void Unpause()
	{
		if (sprite)
			sprite.Unpause();
		base.Unpause();
	}
	
	

	
	/// <summary>
	/// Every case is empty, so the state only changes through ChangeState called from elsewhere.
	/// </summary>
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
			case LogicState.Idle: {
			
			
			break;
			}
			case LogicState.Crash: {
			
			
			break;
			}
			case LogicState.Walk: {
			
			
			break;
			}
			case LogicState.Attack: {
			
			
			break;
			}
			case LogicState.DoTransform: {
			
			
			break;
			}
			default: break;
		}
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
			case LogicState.Idle: { 		
				sprite.SetAnimation("Idle");
				break;
			}
			case LogicState.Crash: { 		
				sprite.SetAnimation("Crash");
				break;
			}
			case LogicState.Walk: { 		
				sprite.SetAnimation("Walk");
				break;
			}
			case LogicState.Attack: { 		
				sprite.SetAnimation("Attack");
				break;
			}
			case LogicState.DoTransform: { 		
				sprite.SetAnimation("DoTransform");
				break;
			}
			// Any other state keeps the animation that is already playing.
			default: break;
		}
		base.ChangeState(newState);
	}
}
