/*
 * Runs a pushable, breakable box. After its spawn animation it sits in Idle, where each update it
 * crushes objects it lands on, plays slide and crash sounds and checks for reasons to break. It
 * breaks when squeezed between walls while pushed for pushedCrashTime, when out of terrain too
 * long, when killed by anything but Dying.Box, or when sleeping off terrain. Entering Crash plays
 * the crash animation, disables physics and toggles the linked texts. When that animation ends,
 * CrashBox sends PreReset, Reset and LateReset to the box, its physics and its sprite.
 */
using System;
using UnityEngine;

public class VD_LogicBox : VD_LogicWithGraphicsDisplacementController
{
	private VD_PhysicsMovable physics;
	private VD_GraphicsSprite sprite;
	
	public VD_TextDisplay textToDisactivateWhenBroken;
	public VD_TextDisplay textToActivateWhenBroken;
	public float pushedCrashTime = 2f;
	
	protected float elapsedCrashTime = 0.0f;
	
	private bool isDead = false;

	public float minVelocityToKill = 400.0f;
	public float minVelocityYToPlaySound = -50.0f;
	public float zPosition = -6.7f;

	private VD_AudioManager audioManager;
    
	public override void Initialize()
	{
	    audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
        physics = transform.GetComponentInChildren<VD_PhysicsMovable>();
		sprite = transform.GetComponentInChildren<VD_GraphicsSprite>();

        // Only the sprite's depth is forced to zPosition; its x and y stay where they were.
        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		
		base.Initialize();
	}

	public void Burning(float perc)
	{
        sprite.SetColor(gameWorldManager.GetBurningColor(perc));
	}
	
	public override void Reset()
	{
		elapsedCrashTime = 0.0f;
		physics.Enable();
		isDead = false;
		physics.affectedByGravity = true;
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

    private void PlaySounds()
    {
        // The slide sound plays only while grounded with horizontal movement in the last step;
        // otherwise it is stopped.
        if (!physics.IsOnAir() && physics.GetLastMovement().x != 0 )
                audioManager.PlayFx("Box_slide", GetFxGameObject());
        else
                audioManager.StopFx("Box_slide", GetFxGameObject());
    }
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Spawn:
			// Once the spawn animation finishes the box goes Idle; until then the sounds are
			// refreshed each frame.
			if(sprite.IsAnimationDone())
				return LogicState.Idle;
                PlaySounds();    
			break;
		case LogicState.Idle:
			CheckCollisions();
			// CheckCrashByPush is evaluated first, so the push timer and the AboutToCrash
			// animation advance every Idle update even when another cause would also crash the
			// box.
			if(CheckCrashByPush() || physics.IsOverOutOfTerrainElapsedTime() || isDead || (physics.IsSleeping() && physics.IsNotOnTerrain()))
				{
                    audioManager.StopFx("Box_slide", GetFxGameObject());
					return LogicState.Crash;
				}
				PlaySounds();
			break;
		case LogicState.Crash:
			
			if(sprite.IsAnimationDone())
			{
				CrashBox();
			}
			break;
		default:

			break;
		}

		return currentState;
	}

	public override void KillIt(Dying wayToDie)
	{
		// Being landed on by another box (Dying.Box) does not break this box; base.KillIt still
		// runs for every way to die.
		if(wayToDie != Dying.Box)
		{
			isDead = true;
		}
		
		base.KillIt(wayToDie);
	}

	public void CheckCollisions()
	{
			
		// The fall is judged from the velocity two frames back; any downward value sends KillIt
		// with Dying.Box to everything on the floor contact, which other boxes ignore as a break
		// cause.
		Vector2 previousSpeed = physics.GetVelocityTwoFramesAgo();
		if(previousSpeed.y < 0){
			foreach(VD_Collision c in physics.collisionInfo.Floor.collisionsWithObjects){
                c.otherObject.SendMessageUpwards("KillIt", Dying.Box);
			}
		}

        // The landing sound needs a floor hit that is not green floor and a fall faster than
        // minVelocityYToPlaySound; with -50, a speed of -80 plays it and -30 does not.
        if (physics.collisionInfo.Floor.HasCollided() && !physics.HasCollidedWithGreenFloor())
        {   
			if(previousSpeed.y < minVelocityYToPlaySound){
				audioManager.PlayFx("Box_crash", this.GetFxGameObject());
			}
		}
        
    }

    protected override void ChangeState(LogicState newState)
    {
        switch(newState)
        {
		case LogicState.Spawn:
			sprite.SetAnimation("Crash", true, true);
			physics.affectedByGravity = false;
			break;
		case LogicState.Idle:
			physics.affectedByGravity = true;
			sprite.SetAnimation("Idle");
			break;
		case LogicState.Crash:		
			audioManager.PlayFx("Box_crash", this.GetFxGameObject());
			sprite.SetAnimation("Crash");
			physics.Disable();
			if(textToDisactivateWhenBroken != null) textToDisactivateWhenBroken.DisactivateTextEnabler();
			if(textToActivateWhenBroken != null) textToActivateWhenBroken.ActivateTextEnabler();
			break;
		
		default:
			
			break;
        }

        base.ChangeState(newState);
    }

	private bool OneIsPushing()
	{
		return (physics.IsBeingPushedLeft() || physics.IsBeingPushedRight());
	}
	
	private bool CheckCrashByPush()
	{
		// The squeeze needs walls on both sides plus a push. With pushedCrashTime 2, AboutToCrash
		// starts after 0.5 s and the box crashes at 2 s. Any update without the squeeze zeroes the
		// timer and sets the Idle animation.
		if(physics.collisionInfo.Left.HasCollided() && physics.collisionInfo.Right.HasCollided() && OneIsPushing())
		{
			elapsedCrashTime += Time.deltaTime;

			if(elapsedCrashTime >= pushedCrashTime)
			{
				return true;
			}
			
			if(elapsedCrashTime >= pushedCrashTime*0.25f && sprite.GetCurrentAnimation().CompareTo("AboutToCrash") != 0)
			{
				sprite.SetAnimation("AboutToCrash");
			} 
		}
		else
		{
			elapsedCrashTime = 0;
			sprite.SetAnimation("Idle");
		}
		return false;
	}
	
	public void CrashBox()
	{

		// Three passes over the box, physics and sprite: every PreReset is sent before any Reset,
		// and every Reset before any LateReset, so each stage runs after all three parts have
		// finished the one before.
		SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
		physics.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
		sprite.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
		
		SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		physics.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		sprite.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		
		SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
		physics.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
		sprite.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
	}
}
