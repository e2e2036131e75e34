/*
 * An enemy that eats whatever enters its trigger. Its state machine goes from Idle to Attack while
 * anything overlaps it, and back to Idle once the Eat animation ends. When it is killed, it goes
 * from Die to Disactivated. Initialize caches the sprite, the trigger and the scene's
 * VD_MinigameVaccumoreLogic, then Reset re-enables them and restores the penalty value.
 * UpdateState picks the next state each tick, and ChangeState applies the animation, sound and
 * physics change for each transition.
 */
using UnityEngine;

[RequireComponent(typeof (VD_PhysicsTrigger))]
[RequireComponent(typeof (VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicFilliorVaccumore : VD_Logic
{
	// Physics
	private VD_PhysicsTrigger physicsComponent;
	
	// Graphics
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
    private VD_MinigameVaccumoreLogic mVaccumoreLogic;

    public float zPosition = -5.9f;
    private bool isDead;
    private int mPenalizacion;

    public override void Initialize()
	{
		sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		// Keeps the current x and y and only replaces z with zPosition.
		sprite.gameObject.transform.position = new Vector3(sprite.gameObject.transform.position.x,sprite.gameObject.transform.position.y,zPosition);
		physicsComponent = GetComponent(typeof(VD_PhysicsTrigger)) as VD_PhysicsTrigger;
        // Takes the first VD_MinigameVaccumoreLogic found in the scene. CheckRoofCollision calls
        // it for every non-bonus overlap, so it must exist before anything enters the trigger.
        mVaccumoreLogic = FindObjectOfType(typeof(VD_MinigameVaccumoreLogic)) as VD_MinigameVaccumoreLogic;
		base.Initialize();
	}

    public override void Reset()
	{
		sprite.Enable();
		physicsComponent.Enable();
		isDead = false;
        // Each Reset restores the penalty to 500, so a value passed to SetPenalizacion lasts only
        // until the next Reset.
        mPenalizacion = 500;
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

	public void ActivateDieState()
	{
		isDead = true;
	}	

	public override void KillIt(Dying wayToDie)
	{
		base.KillIt(wayToDie);
		
		// A Dying.Box kill still runs the base logic but leaves isDead false, so the state machine
		// never enters Die for that way of dying.
		if(wayToDie != Dying.Box)
		{
			ActivateDieState();
		}
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
			case LogicState.Idle:
				if(isDead)
				{
					return LogicState.Die;
				}
				// The check has side effects: every overlapping object is reported and messaged on
				// each Idle tick that calls it.
				if(CheckRoofCollision())
				{
					return LogicState.Attack;
				}
				else
				{
					return currentState;
				}
				
			case LogicState.Die:
				if(sprite.IsAnimationDone())
				{
					return LogicState.Disactivated;
				}
				break;
				
			case LogicState.Disactivated:
				break;

			case LogicState.Attack:
				if(isDead)
				{
					return LogicState.Die;
				}

				// Attack lasts exactly as long as the Eat animation. Death is checked first, so it
				// interrupts the animation.
				if(sprite.IsAnimationDone())
				{
					return LogicState.Idle;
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
			case LogicState.Idle:
				sprite.SetAnimation("Idle");
				break;
				
			case LogicState.Die:
				// The trigger is turned off at the start of Die, so nothing more is eaten while
				// the death animation plays.
				physicsComponent.Disable();
				sprite.SetAnimation("Die");
				gameWorldManager.PlayFx("Fillior_dies", GetFxGameObject());
				break;

			case LogicState.Disactivated:
				sprite.Disable();
				physicsComponent.Disable();
				break;

			case LogicState.Attack:
				gameWorldManager.PlayFx("Fillior_eats", GetFxGameObject());
				sprite.SetAnimation("Eat");
				break;
				
			default:
				break;
		}
		
		base.ChangeState(newState);
	}

    public void SetPenalizacion(int aPenalizacion)
    {
        mPenalizacion = aPenalizacion;
    }

    public bool CheckRoofCollision()
    {
        // Returns true when at least one object is inside, bonus or not. Only objects without a
        // VD_LogicBonusVaccumore send the penalty, but every object gets the "ComerAlimento"
        // message.
        bool colision = false;
        for (int i = 0; i < physicsComponent.insideTriggerObjects.Count; i++)
        {
            VD_LogicBonusVaccumore bonusLogic = physicsComponent.insideTriggerObjects[i].GetComponent<VD_LogicBonusVaccumore>();
            if (!bonusLogic)
            {
                mVaccumoreLogic.SetPenalization(mPenalizacion);
                physicsComponent.insideTriggerObjects[i].SendMessageUpwards("ComerAlimento", SendMessageOptions.DontRequireReceiver);
            }
            
            colision = true;
        }
        
        return colision;
    }
}
