/*
 * Drives a reusable sprite particle through two states. StartParticle shows the renderer and
 * restarts particleAnimation. While animating, UpdateState spins and moves the particle on each
 * update until the sprite animation ends or FinishParticle is called. The switch to Disactivated
 * then hides the particle and restores its scale. Initialize has to run first because most methods
 * use the sprite and the captured scale and rotation, and Reset puts transform, motion and audio
 * back so the same object can be started again.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_LogicParticle : VD_Logic 
{
	/// <summary>
	/// Set by FinishParticle and cleared only by Reset. After FinishParticle, a later StartParticle
	/// is undone on the next update unless Reset has run in between.
	/// </summary>
	protected bool finishParticle = false;
	/// <summary>
	/// Forced back to true on every deactivation, so a facing chosen before the particle hid does
	/// not carry over to its next start.
	/// </summary>
	protected bool isLookingRight = false;
	
	public string particleAnimation;
	/// <summary>
	/// Captured in Initialize and restored both by Reset and on each deactivation.
	/// </summary>
	public Vector3 initScale;
	public float maxScale;
	public float minScale;
	
	
	protected VD_GraphicsSprite sprite;
	
	protected bool startParticle = false;
	
	
	//needed for when making a difference with the pursuance of each particle
	public Quaternion initRot;
	
	protected float rotationSpeed;
	protected AudioSource audioPlayedWhenCreated = null;

	//moving
	protected Vector3 movingDirection;
	protected float movingSpeed;
	
	
	public override void Initialize()
	{
		initScale = transform.localScale;
		audioPlayedWhenCreated = GetComponent<AudioSource>();
		sprite = GetComponent<VD_GraphicsSprite>();
		
		base.Initialize();
		 
		initRot = transform.localRotation;
		SetMoving(Vector3.zero, 0.0f);
		
	}
	
	public void SetMoving(Vector3 direction, float speed)
	{
		movingDirection = direction;
		movingSpeed = speed;
	}
	
	protected override LogicState UpdateState()
	{
		// Spins about the z axis in every state, Disactivated included, by rotationSpeed times the
		// frame time, so the value set by AutoRotate acts as degrees per second.
		transform.RotateAround(new Vector3(0,0,1),Time.deltaTime * rotationSpeed);
		
		switch(currentState)
		{
		case LogicState.PerformingAnimation:
			
			// Straight-line motion, only while animating. With speed 100, direction (1,0,0) and a
			// 0.02 s frame, the particle moves 2 units along x.
			transform.position = transform.position + Time.deltaTime * movingSpeed*movingDirection;
			
			// The particle ends by itself when the sprite animation finishes, or on the next
			// update after FinishParticle.
			if(sprite.IsAnimationDone() || finishParticle == true)
			{
				return LogicState.Disactivated;
			}
		break;
		case LogicState.Disactivated:
		
			// ChangeState(Disactivated) clears startParticle, so a particle that has just finished
			// does not restart from here unless a new start is requested.
			if(startParticle == true)
			{
				return LogicState.PerformingAnimation;
			}
		break;
		}
		
		return currentState;
	}
	
	public void SetLookingRight(bool lookingRight)
	{
		// Plays the current animation again with the new facing, but only when a non-empty
		// animation name is already set.
		isLookingRight = lookingRight;
		
		//Note: The particle that have been assigned isLookingRight have to call to ChangeAnimacion after this method to update the animation.
		if(sprite.GetCurrentAnimation().CompareTo(string.Empty) != 0)
		{
			sprite.SetAnimation(sprite.GetCurrentAnimation(), isLookingRight);
		}
	}
	
	public void SetAnimation(string particleAnimation)
	{
		sprite.SetAnimation(particleAnimation, isLookingRight);
	}
	
	public void SetRandomFrame()
	{
		sprite.SetRandomFrame();
	}
	
	public bool IsActive()
	{
		// Counts as active as soon as a start is requested, even before the state has left
		// Disactivated.
		return startParticle || currentState != LogicState.Disactivated;
	}
	
	public virtual void StartParticle()
	{
		startParticle = true;
		ChangeState(LogicState.PerformingAnimation);
	}
	
	public void FinishParticle()
	{
		finishParticle = true;
		ChangeState(LogicState.Disactivated);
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
	
	/// <summary>
	/// Restores the sprite dimensions and the saved scale and rotation, zeroes spin and motion,
	/// stops the creation sound and clears finishParticle, so the particle can be started again.
	/// </summary>
	public override void Reset()
	{
		sprite.ResetToDefaultDimensions();
		transform.localScale = initScale;
		finishParticle = false;
		
	    transform.localRotation = initRot;
		
		rotationSpeed = 0.0f;
		
		SetMoving(Vector3.zero,0.0f);
		
		if(audioPlayedWhenCreated != null)
		{
			gameWorldManager.StopFx(audioPlayedWhenCreated.clip.name,  GetFxGameObject());
		}
		
		base.Reset();
	}
	
	protected void PlayAudioWhenCreated()
	{
		if(audioPlayedWhenCreated != null)
		{
			// Stopping the clip on this fx object before playing it makes each activation start
			// the creation sound again from its beginning.
			gameWorldManager.StopFx(audioPlayedWhenCreated.clip.name,GetFxGameObject());
			gameWorldManager.PlayFx(audioPlayedWhenCreated.clip.name, GetFxGameObject());
		}
	}
	
	public void StopAudio()
	{
		if(audioPlayedWhenCreated != null)
		{
			gameWorldManager.StopFx(audioPlayedWhenCreated.clip.name,GetFxGameObject());
		}
	}
	
	protected void StopAudioIfLoop()
	{
		// Only looping clips are cut when the particle hides; one-shot clips are left to finish.
		if(audioPlayedWhenCreated != null && audioPlayedWhenCreated.loop)
		{
			gameWorldManager.StopFx(audioPlayedWhenCreated.clip.name, GetFxGameObject());
		}
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.PerformingAnimation:
			PlayAudioWhenCreated();
			renderer.enabled = true;

			// The running animation is stopped before particleAnimation is set again, so a restart
			// does not carry on from the previous run.
			sprite.StopAnimation();
			sprite.SetAnimation(particleAnimation, isLookingRight);
		break;
		case LogicState.Disactivated:
			StopAudioIfLoop();
			
			// Clearing the start flag here stops UpdateState from sending the particle straight
			// back to PerformingAnimation.
			startParticle = false;
			isLookingRight = true;
			
			renderer.enabled = false;
			transform.localScale = initScale;
		break;
		}

		base.ChangeState(newState);
	}
	
	/// <summary>
	/// UpdateState reads this as degrees per second, and Reset sets it back to zero.
	/// </summary>
	public void AutoRotate(float rotateSpeed)
	{
		rotationSpeed = rotateSpeed;
	}
}
