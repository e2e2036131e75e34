/*
 * Steps the sprite to its next animation once per SetNextAnimation request. The request moves the
 * state from Idle to Activated, entering Activated advances the sprite and clears the request, and
 * the next update returns to Idle. Several calls made before the next update collapse into a
 * single step.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_LogicSpriteTesting : VD_Logic 
{
	VD_GraphicsSprite sprite;
	
	bool setNextAnimation = false;
	
	public override void Initialize()
	{
		sprite = GetComponent<VD_GraphicsSprite>();
		base.Initialize();
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
			case LogicState.Activated:
				return LogicState.Idle;
			case LogicState.Idle:
				if(setNextAnimation == true){
					return LogicState.Activated;
				}
				break;
		}
		
		return currentState;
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
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.Activated:
				sprite.SetNextAnimation();
				setNextAnimation = false;
				break;
			case LogicState.Idle:
				break;
		}
		
		base.ChangeState(newState);
	}
	
	public void SetNextAnimation()
	{
		setNextAnimation = true;
	}
}
