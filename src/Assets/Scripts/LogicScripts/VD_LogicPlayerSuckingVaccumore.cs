/*
 * A wind trigger that sits on a child of the player. While sucking is active, every object staying
 * inside is pulled toward the wind's y, has its gravity suspended and has its velocity set to
 * velocityModifier. The owning player sets the velocity, the sizes and the active flag. The three
 * PhysicsTrigger methods react to objects entering, staying in and leaving the trigger. Turning
 * sucking off applies the velocity one last time and restores gravity for objects still inside.
 */
using UnityEngine;

[RequireComponent(typeof (VD_PhysicsTrigger))]
public class VD_LogicPlayerSuckingVaccumore : VD_Logic
{
	private float maxDistance;
	private bool isSuckingActive;
	private Vector3 velocityModifier;
	
	public float windTilingFactor = 175f;
	
	private VD_PhysicsTrigger physicsTrigger;

	public override void Initialize()
	{
		base.Initialize();
		physicsTrigger = GetComponent<VD_PhysicsTrigger>();
	}
	
	public void SetWindDimensions(Direction suckingDirection, float margin)
	{
		float uvScale = 0f;
		
		switch(suckingDirection)
		{
			case Direction.Floor:
				uvScale = physicsTrigger.GetHeight();
				// Floor and Roof scale x by the trigger width times 1.65 and y by the height plus
				// margin. Left and Right use the swapped pair, matching the dimensions the player
				// swaps when rotating.
				this.transform.localScale = new Vector3(physicsTrigger.GetWidth() * 1.65f, physicsTrigger.GetHeight() + margin, 1f);
				break;
			case Direction.Roof:
				uvScale = physicsTrigger.GetHeight();
				this.transform.localScale = new Vector3(physicsTrigger.GetWidth() * 1.65f, physicsTrigger.GetHeight() + margin, 1f);
				break;
			case Direction.Left:
				uvScale = physicsTrigger.GetWidth();
				this.transform.localScale = new Vector3(physicsTrigger.GetHeight() * 1.65f, physicsTrigger.GetWidth() + margin, 1f);
				break;
			case Direction.Right:
				uvScale = physicsTrigger.GetWidth();
				this.transform.localScale = new Vector3(physicsTrigger.GetHeight() * 1.65f, physicsTrigger.GetWidth() + margin, 1f);
				break;
			default:
				break;
		}
		
		// The texture repeats along V once per windTilingFactor units of length. For example, a
		// height of 350 with the default 175 gives a V scale of 2.
		renderer.material.SetTextureScale("_MainTex", new Vector2(1f, uvScale / windTilingFactor));
	}
	
	public void SetDisableGravityInside(bool disabled)
	{
	}

	protected void PhysicsTriggerExit(VD_Physics col)
	{		
		if(IsSuckingActive())
		{
			col.SetGravityTemporarilyDisactivated(false);
		}
	}

	protected void PhysicsTriggerStay(VD_Physics col)
	{
		if(IsSuckingActive())
		{
			Vector3 oldPos = col.transform.position;
			
			// Pull to the center of the wind.
			if(oldPos.y != this.transform.position.y)
			{
				if(oldPos.y < this.transform.position.y)
				{
					// Moves 200 units per second toward the wind's y and clamps so it never
					// overshoots. At deltaTime 0.02 that is 4 units per tick.
					oldPos.y += 200f * Time.deltaTime;
					if(oldPos.y >= this.transform.position.y)
					{
						oldPos.y = this.transform.position.y;
					}
				}
				else
				{
					oldPos.y -= 200f * Time.deltaTime;
					if(oldPos.y <= this.transform.position.y)
					{
						oldPos.y = this.transform.position.y;
					}
				}
				
				col.transform.position = oldPos;
			}
			
			col.SetGravityTemporarilyDisactivated(true);
			
			// Sets the velocity for every object inside the trigger, not only col, so it is
			// applied again for each overlapping object that stays.
			for(int i = 0; i < physicsTrigger.insideTriggerObjects.Count; i++)
			{
				physicsTrigger.insideTriggerObjects[i].SetVelocity(velocityModifier);
			}
		}
	}
	
	protected void PhysicsTriggerEnter(VD_Physics col)
	{
		if(IsSuckingActive())
		{
			col.SetGravityTemporarilyDisactivated(true);
		}
	}	
	
	public void SetSuckingActive(bool active)
	{
		// In order to automatically reset velocities
		if(isSuckingActive == true && active == false)
		{
			for(int i = 0; i < physicsTrigger.insideTriggerObjects.Count; i++)
			{
				physicsTrigger.insideTriggerObjects[i].SetVelocity(velocityModifier);
				physicsTrigger.insideTriggerObjects[i].SetGravityTemporarilyDisactivated(false);
			}
		}
		
		isSuckingActive = active;
	}
	
	public bool IsSuckingActive()
	{
		return isSuckingActive;
	}

	public void SetVelocityModifier(Vector3 v)
	{
		velocityModifier = v;
	}
}
