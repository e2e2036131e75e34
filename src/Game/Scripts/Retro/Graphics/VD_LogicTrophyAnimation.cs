/*
 * A flash overlay that its owner updates through UpdateOutside; VD_MiniGameController does this
 * every frame. Flash sets a flag, and Idle then moves to Walk, which shows the renderer and plays
 * "Flash". When the animation ends it returns to Idle and hides again. CancelFlash hides it at
 * once and forces Idle.
 */
using UnityEngine;

public class VD_LogicTrophyAnimation : VD_Logic
{
	#region Standard Attributes
	
	protected VD_GraphicsSprite			sprite;
	
	bool								mFlash;
	
	#endregion
	
	#region Initialization Methods
	
	public override void Initialize()
	{
		sprite = GetComponent<VD_GraphicsSprite>();
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		sprite.Enable();
		
		base.Reset();
	}
	
	#endregion

	#region Standard Methods
	
	/// <summary>
	/// Overridden with empty bodies, so pausing does not reach the base logic.
	/// </summary>
	public override void Pause()
	{
	}

	public override void Unpause()
	{
	}
	
	public bool GetAnimationDone()
	{
		return sprite.IsAnimationDone();
	}
	
	public void Flash()
	{
		mFlash = true;
	}
	
	public void CancelFlash()
	{
		renderer.enabled = false;
		ChangeState(LogicState.Idle);
	}
	
	public void UpdateOutside()
	{
		// Runs one logic step on demand, so the caller decides when the flash advances.
		UpdateLogic();
	}
	#endregion
	
	#region Update Methods

	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
		case LogicState.Idle:
			if (mFlash)
			{
				return LogicState.Walk;
			}
			break;
		case LogicState.Walk:
			if (sprite.IsAnimationDone())
			{
				// Clearing the flag stops the flash from restarting straight away after it returns
				// to Idle.
				mFlash = false;
				return LogicState.Idle;
			}
			break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Idle:
			renderer.enabled = false;
			mFlash = false;
			break;
		case LogicState.Walk:
			renderer.enabled = true;
			mFlash = false;
			sprite.SetAnimation("Flash", true);
			break;
		}
		
		base.ChangeState(newState);
	}
	
	#endregion
}
