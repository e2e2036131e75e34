/*
 * Drives a falling coconut hazard through three states: Attack while it falls under physics, Crash
 * while its impact animation plays, and Disactivated while it is hidden and waiting to be dropped
 * again. UpdateState reads the VD_PhysicsMovable collision data on each update to pick the next
 * state. ChangeState applies each state's effects on the physics body, sprite and renderer.
 * ActivateCoconut and KillIt only set flags that a later UpdateState consumes, and a burning
 * coconut passes a fire death to whatever it hits.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(VD_PhysicsMovable))]
public class VD_Coconut : VD_Logic
{
	//pcs
	private VD_PhysicsMovable physicsComponent;
	private VD_GraphicsSprite sprite;

	//state
    private bool destroyCoconut = false;
	private bool isBurning = false;
    private bool activateCoconut = false;

    //const
    public float zPosition = -7.05f;

	public override void Initialize()
	{
		physicsComponent = GetComponent(typeof(VD_PhysicsMovable)) as VD_PhysicsMovable;
		sprite = GetComponent(typeof(VD_GraphicsSprite)) as VD_GraphicsSprite;

        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);

        base.Initialize();
	}

	public void SetBurning(bool burning)
	{
		// The tint changes only when the flag flips, so repeated calls with the same value leave
		// the colour alone. Starting to burn tints the sprite orange (1, 0.5, 0), and stopping
		// restores white.
		if(burning && !isBurning)
		{
			sprite.SetColor(new Color(1.0f,0.5f,0.0f,1.0f));
		}
		else if(!burning && isBurning)
		{
			sprite.SetColor(Color.white);
		}
		isBurning = burning;
	}

	public override void Reset()
	{
        base.Reset();
        SetBurning(false);
        activateCoconut = false;
	}

	public int GetNumBounces()
	{
		return physicsComponent.GetNumBounces();
	}

	private void SetOrientation()
	{
        // Aims the sprite's down axis against the last movement, so its top leads. A coconut
        // moving straight down gives dir = (0, 1, 0).
        Vector3 dir = -physicsComponent.GetLastMovement();
        dir.z = 0.0f;
        dir.Normalize();
        // Straight-down motion makes dir exactly opposite to Vector3.down, and two opposite
        // vectors leave the turning axis open. The flip is therefore written as 180 degrees about
        // z, which keeps it in the 2D plane.
        if (dir == Vector3.up)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
        }
        else
        {
            transform.rotation = Quaternion.FromToRotation(Vector3.down, dir);
        }
	}

	protected override LogicState UpdateState()
	{
        switch (currentState)
		{
            case LogicState.Attack:
			{
				SetOrientation();
                // KillIt sets destroyCoconut, so a killed coconut crashes on its next update. A
                // coconut that has come to rest while touching something also crashes here.
                if (destroyCoconut || ((physicsComponent.GetVelocity() == Vector3.zero) && physicsComponent.collisionInfo.HasAnyCollision()))
                {
                    MakeCrash();
                    return LogicState.Crash;
                }
                else if (physicsComponent.IsOverOutOfTerrainElapsedTime() || physicsComponent.IsSleeping())
                {
                    return LogicState.Disactivated;
                }
                else if (physicsComponent.collisionInfo.HasAnyCollision() || (physicsComponent.GetVelocity() == Vector3.zero))
                {
                    if (physicsComponent.collisionInfo.HasCollisionsWithObjects())
                    {
                        MakeCrash();
                        return LogicState.Crash;
                    }
                    else if(physicsComponent.collisionInfo.Floor.collisionWithTerrain.hasCollided)
                    {
                        if (physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Green && physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.None)
                        {
                            MakeCrash();
                            return LogicState.Crash;
                        }
                    }
                    else if (physicsComponent.collisionInfo.Roof.collisionWithTerrain.hasCollided)
                    {
                        if (physicsComponent.collisionInfo.Roof.collisionWithTerrain.collisionColor != TerrainColor.Green && physicsComponent.collisionInfo.Roof.collisionWithTerrain.collisionColor != TerrainColor.None)
                        {
                            MakeCrash();
                            return LogicState.Crash;
                        }
                    }
                    else if (physicsComponent.collisionInfo.Left.collisionWithTerrain.hasCollided)
                    {
                        if (physicsComponent.collisionInfo.Left.collisionWithTerrain.collisionColor != TerrainColor.Green && physicsComponent.collisionInfo.Left.collisionWithTerrain.collisionColor != TerrainColor.None)
                        {
                            MakeCrash();
                            return LogicState.Crash;
                        }
                    }
                    else if(physicsComponent.collisionInfo.Right.collisionWithTerrain.hasCollided)
                    {
                        if (physicsComponent.collisionInfo.Right.collisionWithTerrain.collisionColor != TerrainColor.Green && physicsComponent.collisionInfo.Right.collisionWithTerrain.collisionColor != TerrainColor.None)
                        {
                            MakeCrash();
                            return LogicState.Crash;
                        }
                    }
                }
				break;
			}
            case LogicState.Crash:
            {
                if (sprite.IsAnimationDone())
                {
                    return LogicState.Disactivated;
                }
                break;
            }
            case LogicState.Disactivated:
            {
                // The request from ActivateCoconut is cleared as it is used, so one call drops the
                // coconut once.
                if (activateCoconut)
                {
                    activateCoconut = false;
                    return LogicState.Attack;
                }
                break;
            }
		}
		return currentState;
	}

    public void ActivateCoconut()
    {
        activateCoconut = true;
    }

	private void MakeCrash()
	{
        // Stops the body where it is. Crash and Disactivated both use this, and UpdateState also
        // calls it before returning Crash.
        physicsComponent.affectedByGravity = false;
        physicsComponent.SetVelocity(Vector3.zero);
        physicsComponent.Disable();
	}

    public void Disable()
    {
        ChangeState(LogicState.Disactivated);
    }

	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
            case LogicState.Attack:
			{
				sprite.SetAnimation("Attack");
                // Clears a kill left over from the previous drop, so a relaunched coconut does not
                // crash on its first update.
                destroyCoconut = false;
				physicsComponent.Enable();
				physicsComponent.affectedByGravity = true;
                renderer.enabled = true;
				break;
			}
            case LogicState.Crash:
			{
                gameWorldManager.PlayFx("Cocorain impact", GetFxGameObject());
				sprite.SetAnimation("Crash");
				MakeCrash();
				break;
			}
            case LogicState.Disactivated:
            {
                renderer.enabled = false;
                MakeCrash();
                break;
            }
		}
		base.ChangeState(newState);
	}

    public void ApplyObjectEffect(VD_Collision o)
    {
        Dying dire;
        if (isBurning)
            dire = Dying.FireCocorain;
        else
            dire = Dying.Normal;

        // DontRequireReceiver lets the message pass quietly when nothing on or above the hit
        // object handles KillIt.
        o.otherObject.SendMessageUpwards("KillIt", dire, SendMessageOptions.DontRequireReceiver);
    }

	public override void KillIt(Dying wayToDie)
	{
        base.KillIt(wayToDie);
		// Only flags the crash; the Attack branch of UpdateState acts on the flag.
		destroyCoconut = true;
	}
}
