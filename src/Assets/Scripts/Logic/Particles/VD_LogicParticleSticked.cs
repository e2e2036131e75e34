/*
 * A particle that stays in PerformingAnimation, showing particleAnimation without moving, until
 * FinishParticle is called. The end of the sprite animation does not hide it. Its ChangeState sets
 * the state fields directly, so the base class's animation restart and scale reset are skipped.
 */
using UnityEngine;


public class VD_LogicParticleSticked : VD_LogicParticle 
{
	
	public string walkAnimation = "Walk";
	 
	public override void Reset ()
	{
		base.Reset();
	} 
	
	public void SetStickedDirection(Direction direction)
	{
	}
	
	protected override LogicState UpdateState()
	{
		transform.RotateAround(new Vector3(0,0,1),Time.deltaTime * rotationSpeed);
		
		switch(currentState)
		{
		case LogicState.PerformingAnimation:
			
			if(finishParticle == true)
			{
				return LogicState.Disactivated;
			}
		break;
		case LogicState.Disactivated:
		
			if(startParticle == true)
			{
				return LogicState.PerformingAnimation;
			}
		break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.PerformingAnimation:
			
			PlayAudioWhenCreated();
			renderer.enabled = true;
			
			
			sprite.SetAnimation(particleAnimation, isLookingRight);
			// The start flag is consumed on entry so the check in Disactivated does not fire
			// again.
			startParticle = false;
		break;
		case LogicState.Disactivated:
			StopAudioIfLoop();
			isLookingRight = true;
			renderer.enabled = false;
		break;
		}
		
		this.newState = newState;
		this.currentState = newState;
	}
}
