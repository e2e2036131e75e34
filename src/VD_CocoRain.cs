/*
 * Launches coconuts on a timer while its energy receiver is connected, and pauses while
 * disconnected. UpdateState moves Idle to Spawn when the countdown ends, Spawn back to Idle when
 * the shoot animation ends, and into or out of Disconnected as the connection changes. A fire
 * color checker sets the burning flag. Burning shortens the interval, swaps animations and is
 * passed to each coconut. Launched coconuts stay in a list, and disactivated ones are reset and
 * reused before a new one is created.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(VD_GraphicsSprite))]
[RequireComponent(typeof(VD_Physics))]
public class VD_CocoRain : VD_Logic
{
	public VD_Physics physics;
	
	public float timeBetweenCocos = 1f;
	public float timeBetweenCocosOnFire = 0.33f;
	
	public float cocosLaunchPower = 100f;
	/// <summary>
	/// Countdown to the next shot. It is set on entering Idle or Disconnected and decremented only
	/// in Idle.
	/// </summary>
	private float timeBetweenCocosNow;
    private Vector3 cocosLaunchVelocity;
		
	private bool isBurning;
	public float zPosition = -7.1f;
	
	/// <summary>
	/// The interval becomes base + base * perc * Random.value. For example, 1 + 1 * 0.1 * [0,1]
	/// gives 1 to 1.1 seconds.
	/// </summary>
	public float timeRandomizerPerc = 0.1f;
	
	public Vector2 coconutStartDisplacement = Vector2.zero;
	
	/// <summary>
	/// Pool of coconuts created by this launcher, kept across Reset for reuse.
	/// </summary>
	public List<VD_Coconut> launchedCocos;
	
	private VD_GraphicsSprite sprite;
	
	private VD_ColorChecker fireChecker;
	
	private VD_EnergyReciever energyReciever;
	public VD_EnergyReciever energyRecieverOverride;

	public override void Initialize()
	{
		physics = this.GetComponent(typeof(VD_Physics)) as VD_Physics;
		
		sprite = this.GetComponent(typeof(VD_GraphicsSprite)) as VD_GraphicsSprite;
        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		
		if(energyRecieverOverride == null)
		{
			energyReciever = this.GetComponentInChildren<VD_EnergyReciever>();
		}
		else
		{
			energyReciever = energyRecieverOverride;
		}
		
		// Requires a child named "FireChecker" that carries a VD_ColorChecker.
		fireChecker = (this.transform.FindChild("FireChecker").GetComponent(typeof(VD_ColorChecker)) as VD_ColorChecker);
		

		// The launch velocity is computed once from the rotation at this point; later rotation
		// changes do not affect it.
		CalculateCocosLaunchVelocity();
		
		launchedCocos = new List<VD_Coconut>();
		
		base.Initialize();
	}
	
	void CalculateCocosLaunchVelocity()
	{
		Vector3 axis;
		float angle;
		transform.rotation.ToAngleAxis( out angle, out axis );
		// The signed Z angle maps to a direction via (sin, -cos): 0° gives (0, -1, 0), so with
		// power 100 the velocity is (0, -100, 0). At 90° it is (100, 0, 0).
		angle *= axis.z;
		
		Vector3 equivalentVector = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), -Mathf.Cos(angle * Mathf.Deg2Rad), 0f);
		
		cocosLaunchVelocity = equivalentVector*cocosLaunchPower;		
	}
	
	public bool CheckConnected()
	{
		// A launcher with no receiver counts as always connected.
		if(energyReciever != null)
		{		
			return energyReciever.IsConnected();
		}
		
		return true;
	}
	
	public void CheckBurning()
	{
		bool oldBurning = isBurning;
		
		fireChecker.StartChecking();
		isBurning = fireChecker.IsPaintedOfRightColor();
		
		// During Spawn only the flag changes, so the shoot animation keeps playing. Entering Idle
		// then picks the matching idle animation.
		if(currentState != LogicState.Spawn)
		{
			if(isBurning && !oldBurning)
			{
				sprite.SetAnimation("IdleFire");
				
				// Catching fire only ever shortens the countdown that is running.
				if(timeBetweenCocosNow > timeBetweenCocosOnFire)
				{
					timeBetweenCocosNow = timeBetweenCocosOnFire;
				}
			}
			else if(!isBurning && oldBurning)
			{
				sprite.SetAnimation("Idle");
			}
		}
	}
	
	public override void Reset ()
	{
		isBurning = false;
		
		// Coconuts are disabled but kept in the list, so FindEmptyCoconutSlot can reuse them.
		for(int i=0; i<launchedCocos.Count; i++)
		{
			launchedCocos[i].Disable();
		}
		
		base.Reset ();
	}
	
	public override void Pause ()
	{
		sprite.Pause();
		base.Pause ();
	}
	
	public override void Unpause ()
	{
		sprite.Unpause();
		base.Unpause ();
	}
	
	protected override LogicState UpdateState ()
	{
		switch(currentState)
		{
			case LogicState.Idle:
			
				CheckConnected();
				// The countdown keeps running even on the frame that switches to Disconnected.
				// Entering Disconnected then sets it to a fixed interval.
				timeBetweenCocosNow -= Time.deltaTime;
				
				if(!CheckConnected())
				{					
					return LogicState.Disconnected;
				}
			
				CheckBurning();
				
				if(timeBetweenCocosNow <= 0)
				{
					return LogicState.Spawn;
				}
				break;
					
			case LogicState.Spawn:
				
					if(sprite.IsAnimationDone())
					{
						return LogicState.Idle;
					}
			
				break;
					
			case LogicState.Disconnected:
				
				// While disconnected and awake, burning is still tracked and the sprite is held
				// paused. Reconnecting unpauses it and returns to Idle.
				if(!physics.IsSleeping())
				{
					CheckBurning();
					sprite.Pause();					
				}
				if(CheckConnected())
				{
					sprite.Unpause();
					return LogicState.Idle;
				}
			
				break;
			
		}
		
		return currentState;
	}
	
	GameObject FindEmptyCoconutSlot()
	{
		for(int i=0; i<launchedCocos.Count; i++)
		{
			// Returns the first coconut whose state is Disactivated, or null when every coconut is
			// in flight.
			if(launchedCocos[i].GetCurrentState()==LogicState.Disactivated)
			{
				return launchedCocos[i].gameObject;
			}
		}
		
		return null;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
			case LogicState.Idle:
		
				if(!isBurning)
				{
					timeBetweenCocosNow = timeBetweenCocos+timeBetweenCocos*timeRandomizerPerc*Random.value;
					sprite.SetAnimation("Idle");
				}
				else
				{
					timeBetweenCocosNow = timeBetweenCocosOnFire+timeBetweenCocosOnFire*timeRandomizerPerc*Random.value;
					sprite.SetAnimation("IdleFire");
				}
				
				break;
				
			case LogicState.Spawn:
				
				// A coconut is fired only when the launcher is awake and not on unread terrain.
				// The shoot animation below plays either way.
				if(!physics.IsSleeping() && !physics.IsOnNotReadedTerrain())
				{
					GameObject newCoco = FindEmptyCoconutSlot();
					
					if(newCoco == null)
					{
						newCoco = gameWorldManager.CreateGameObject(Resources.Load("Coconut"),transform.position,Quaternion.Euler(new Vector3(0,180,0)));
						launchedCocos.Add(newCoco.GetComponent<VD_Coconut>());
					}
					else
					{
						// Same reset order as a fresh object: PreReset, Reset, then LateReset.
						newCoco.SendMessage("PreReset",SendMessageOptions.DontRequireReceiver);
						newCoco.SendMessage("Reset",SendMessageOptions.DontRequireReceiver);
						newCoco.SendMessage("LateReset",SendMessageOptions.DontRequireReceiver);
						
						newCoco.transform.rotation = Quaternion.Euler(new Vector3(0,180,0));
					}
					
					VD_PhysicsMovable phys = newCoco.GetComponent<VD_PhysicsMovable>();
					// Placed at the launcher plus the start offset, and 0.05 deeper on z, without
					// collision checks.
					phys.SetPositionWithoutDetectingCollisions(new Vector3(transform.position.x + coconutStartDisplacement.x,transform.position.y + coconutStartDisplacement.y,transform.position.z + 0.05f));
					
					// The coconut copies the launcher's auto-sleep setting.
					phys.disableAutoSleeping = physics.disableAutoSleeping;
					
					VD_Coconut newCocoCoco =  newCoco.GetComponent<VD_Coconut>();
					
					newCocoCoco.SetBurning(isBurning);
					newCocoCoco.ActivateCoconut();
					
					phys.SetVelocity(cocosLaunchVelocity);
					
					gameWorldManager.PlayFx("Cocorain shoot",GetFxGameObject());
				}				
				if(!isBurning)
					sprite.SetAnimation("Shoot");
				else
					sprite.SetAnimation("ShootFire");
				
				break;
				
			case LogicState.Disconnected:
				if(!isBurning)
				{
					// The interval has no random part here, unlike in Idle.
					timeBetweenCocosNow = timeBetweenCocos;
					sprite.SetAnimation("Idle");
				}
				else
				{
					timeBetweenCocosNow = timeBetweenCocosOnFire;
					sprite.SetAnimation("IdleFire");
				}
				
				sprite.Pause();
				
				break;

			
			default:
				
				break;
			
		}
		
		base.ChangeState (newState);
	}
}
