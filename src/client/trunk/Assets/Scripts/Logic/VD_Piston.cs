/*
 * Moves a piston between InitPos, its top or right end, and InitPos minus distance, pausing at
 * each end. UpdateState runs the cycle: PushDown and PushUp move it, and Idle waits on timers or,
 * when isManaged, on Pulse. Idle then uses the returning flag to choose the next move. Vertical
 * pistons kill anything in the child kill trigger, and ApplyObjectEffect kills objects the piston
 * collides with. When nodeStop is set, it defines the travel distance and where the dust sprites
 * sit.
 */
using UnityEngine;

public class VD_Piston : VD_Logic {
	
	public  float TimestopTop = 0;
	private float timestopTotTop = 0;
	private float timestopTotBottom = 0;
	
	public bool killingPiston = false;
	
	private VD_Physics phys;
	private bool stoppedBot = false;
	/// <summary>
	/// True while parked at InitPos; Pulse only registers then.
	/// </summary>
	[System.NonSerialized]
	public bool stoppedTop = true;
	
	/// <summary>
	/// Picks the next move from Idle and toggles on each: false leads to PushUp, true to PushDown.
	/// It stays false through PushDown and the wait at the bottom, when ApplyObjectEffect can
	/// crush.
	/// </summary>
	private bool returning = false;
	
	private Vector3 InitPos;
	
	public bool horizontal = false;
	
	/// <summary>
	/// Speed multiplier used only for vertical PushDown.
	/// </summary>
	public float spd = 2f;
	
	private bool firstFrame = true;
	/// <summary>
	/// Travel length in world units; replaced from nodeStop when one is set.
	/// </summary>
	public float distance = 1280;
	
	public float TimestopBottom = .5f;
	
	public bool pistonSynchro = false;
	/// <summary>
	/// Minimum time between departures from the top in unmanaged mode; currPistonTime counts it
	/// down in PushUp, PushDown and Idle.
	/// </summary>
	public float  pistonTime = 5f;
	private float currPistonTime = 0f;
	
	/// <summary>
	/// When true the top pause ends on Pulse instead of on timers.
	/// </summary>
	public bool isManaged = false;
	private bool timeToMove = false;
	
	public VD_Node nodeStop;
	
	private VD_GraphicsSprite dust1;
	private VD_GraphicsSprite dust2;
	private Vector3 d1;
	private Vector3 d2;
	
	public float zPosition = -4.9f;
	
	private VD_LogicTrigger killTrigger;
	private VD_PhysicsTrigger killTriggerPhysics;
	
	public override void Initialize()
	{
		killTrigger = GetComponentInChildren<VD_LogicTrigger>();
		killTriggerPhysics = GetComponentInChildren<VD_PhysicsTrigger>();
		
		// Dust sprites are moved 18 units past nodeStop, on y for vertical pistons and on x for
		// horizontal ones.
		if(transform.parent.FindChild("Dust1") != null)
		{
		dust1 = transform.parent.FindChild("Dust1").GetComponent<VD_GraphicsSprite>();
		d1 = transform.parent.FindChild("Dust1").transform.position;
		
		if(!horizontal)
		{
		if(nodeStop != null) d1 = new Vector3(d1.x,nodeStop.transform.position.y + 18,d1.z);
		transform.parent.FindChild("Dust1").transform.position = d1;	
		}
		else
		{
		if(nodeStop != null) d1 = new Vector3(nodeStop.transform.position.x + 18f,d1.y ,d1.z);
		transform.parent.FindChild("Dust1").transform.position = d1;
		}
		}
		
		if(transform.parent.FindChild("Dust2") != null)
		{
		dust2 = transform.parent.FindChild("Dust2").GetComponent<VD_GraphicsSprite>();
		d2 = transform.parent.FindChild("Dust2").transform.position;
		if(!horizontal)
		{
		if(nodeStop != null) d2 = new Vector3(d2.x,nodeStop.transform.position.y + 18,d2.z);
		transform.parent.FindChild("Dust2").transform.position = d2;	
		}
		else
		{
		if(nodeStop != null) d2 = new Vector3(nodeStop.transform.position.x + 18f,d2.y,d2.z);
		transform.parent.FindChild("Dust2").transform.position = d2;
		}
		}
		
		// Horizontal pistons place the dust but never play it, since both references are dropped
		// here.
		if(horizontal)
		{
		dust1 = null;
		dust2 = null;
		}
		
		// InitPos is taken after z is forced to zPosition, so Reset restores that depth too.
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
		InitPos = transform.position;
		phys = GetComponent(typeof(VD_Physics)) as VD_Physics;
		timestopTotBottom = TimestopBottom;
		timestopTotTop = TimestopTop;
		currPistonTime = pistonTime;
		base.Initialize();
		// distance is measured from nodeStop to the piston; UpdateState replaces this value on its
		// first frame.
		if(nodeStop != null)
		{
			if(horizontal)
				distance = Mathf.Abs(transform.position.x - nodeStop.transform.position.x - phys.GetWidth()*0.5f);
			else
				distance = Mathf.Abs(nodeStop.transform.position.y - transform.position.y - phys.GetHeight());
		}
		
	}
	
	protected override LogicState UpdateState()
	{
		if(!horizontal)
		{
			// Anything inside the kill trigger is smashed on each update, whatever the state, and
			// the trigger then follows the piston.
			if(killTrigger.IsActivated())
			{
				for(int i = 0; i < killTrigger.GetObjectsInsideTrigger().Count; i++)
				{
					killTrigger.GetObjectsInsideTrigger()[i].SendMessageUpwards("KillIt", Dying.Smashed, SendMessageOptions.DontRequireReceiver);
				}
			}
			killTriggerPhysics.MoveToPosition(transform.position);
		}
		
		// The first-frame distance uses half the size, e.g. nodeStop y 100, piston y 400 and
		// height 60 give |100 - 370| = 270.
		if(firstFrame)
		{
			firstFrame = false;
			if(nodeStop != null)
			{
				if(horizontal)
					distance = Mathf.Abs(nodeStop.transform.position.x - (transform.position.x - phys.GetWidth()*0.5f));
				else
					distance = Mathf.Abs(nodeStop.transform.position.y - (transform.position.y - phys.GetHeight()*0.5f));
			}
		}
		
		switch (currentState)
		{
			case LogicState.PushUp:
			{
				// Moves distance per second, so a full stroke takes about one second whatever its
				// length; it clamps and stops once past InitPos.
				currPistonTime -= Time.deltaTime;
				if(horizontal)
				{
					transform.position = new Vector3(transform.position.x + distance*Time.deltaTime, transform.position.y, transform.position.z);
					if(transform.position.x > InitPos.x)
					{
						transform.position = new Vector3(InitPos.x , transform.position.y, transform.position.z);
						stoppedTop = true;
						stoppedBot = false;
						return LogicState.Idle;
					}
				}
				else
				{
					transform.position = new Vector3(transform.position.x, transform.position.y + distance*Time.deltaTime, transform.position.z);
					if(transform.position.y > InitPos.y)
					{
						transform.position = new Vector3(transform.position.x, InitPos.y, transform.position.z);
						stoppedTop = true;
						stoppedBot = false;
						return LogicState.Idle;
					}
				}
				
				break;
			}
			case LogicState.PushDown:
			{
				currPistonTime -= Time.deltaTime;
				if(horizontal)
				{
					transform.position = new Vector3(transform.position.x - distance*Time.deltaTime, transform.position.y, transform.position.z);					
					if(transform.position.x < InitPos.x - distance)
					{
						transform.position = new Vector3(InitPos.x - distance , transform.position.y, transform.position.z);
						stoppedTop = false;
						stoppedBot = true;
						if(dust1 != null && dust2 != null)
						{
						dust1.renderer.enabled = true;
						dust2.renderer.enabled = true;
						dust1.SetAnimation("smoke");
						dust2.SetAnimation("smoke",false);
						}
						gameWorldManager.PlayFx("Piston",GetFxGameObject());
						return LogicState.Idle;
					}
				}
				else
				{
					// Vertical descent is spd times faster, e.g. spd 2 halves the stroke to about
					// 0.5 s.
					transform.position = new Vector3(transform.position.x, transform.position.y - distance*Time.deltaTime*spd, transform.position.z);
					
					// Past the bottom it clamps, plays the dust if both sprites exist plus the
					// Piston effect, then waits in Idle.
					if(transform.position.y < InitPos.y - distance)
					{
						transform.position = new Vector3(transform.position.x, InitPos.y-distance, transform.position.z);
						stoppedTop = false;
						stoppedBot = true;
						if(dust1 != null && dust2 != null)
						{
						dust1.renderer.enabled = true;
						dust2.renderer.enabled = true;
						dust1.SetAnimation("smoke");
						dust2.SetAnimation("smoke",false);
						}
						gameWorldManager.PlayFx("Piston",GetFxGameObject());
						return LogicState.Idle;
					}
				}
				
				break;
			}
			case LogicState.Idle:
			{
				currPistonTime -= Time.deltaTime;
				if(!isManaged)
				{
					// At the bottom it waits TimestopBottom seconds before moving.
					if(stoppedBot)
					{
						timestopTotBottom -= Time.deltaTime;
						if(timestopTotBottom <= 0)
						{
							timestopTotBottom = TimestopBottom;
							if(!returning) 
							{
								returning = true;
								return LogicState.PushUp;
							}
							else
							{
								returning = false;
								return LogicState.PushDown;
							}
						}
					}
					if(stoppedTop)
					{
						timestopTotTop -= Time.deltaTime;

						// At the top both TimestopTop and pistonTime must have run out; both
						// restart when it leaves.
						if(timestopTotTop <= 0 && currPistonTime <= 0)
						{
							currPistonTime = pistonTime;
							timestopTotTop = TimestopTop;
							// Starting at the top with returning false, the first expiry picks
							// PushUp, which clamps back to InitPos on its first frame; the next
							// expiry sends it down.
							if(!returning) 
							{
								returning = true;
								return LogicState.PushUp;
							}
							else
							{
								returning = false;
								return LogicState.PushDown;
							}
						}
					}
				}
				else
				{
					if(stoppedBot)
					{
						timestopTotBottom -= Time.deltaTime;
						if(timestopTotBottom <= 0)
						{
							timestopTotBottom = TimestopBottom;
							if(!returning) 
							{
								returning = true;
								return LogicState.PushUp;
							}
							else
							{
								returning = false;
								return LogicState.PushDown;
							}
						}
					}
					// Managed pistons leave the top only on a Pulse received since the last Idle
					// update.
					if(stoppedTop)
					{
						if(timeToMove)
						{
							timeToMove = false;
							if(!returning) 
							{
								returning = true;
								return LogicState.PushUp;
							}
							else
							{
								returning = false;
								return LogicState.PushDown;
							}
						}
					}
				}
				// A pulse that did not start a move is dropped here.
				timeToMove = false;
				
				break;
			}
			case LogicState.StickedLoop:
			{
				// While stuck, brown or white terrain keeps it in this state, and any other color
				// sends it to Idle as stopped at the bottom.
				TerrainColor tc = HasArrivedToLimit(phys.GetCurrentTerrainPixel(), phys.GetHeight());
				if(tc == TerrainColor.Brown)
				{
				}
				else if(tc != TerrainColor.White)
				{
					//Back!
					stoppedTop = false;
					stoppedBot = true;
					return LogicState.Idle;
				}
				break;
			}
			default:
			{
				break;
			}
		}
		
		return currentState;
	}
	
	/// <summary>
	/// No state needs setup here; every case only passes through to the base class.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.PushUp:
			{
				break;
			}
			case LogicState.PushDown:
			{
				break;
			}
			case LogicState.Idle:
			{
				break;
			}
			case LogicState.StickedLoop:
			{
				break;
			}
			default:
			{
				break;
			}
		}
		base.ChangeState(newState);
	}
	
	public override void Pause ()
	{
		base.Pause();
	}
	
	public override void Unpause ()
	{
		base.Unpause();
	}
	
	/// <summary>
	/// Samples the terrain color at the piston's terrain pixel, or for horizontal pistons at its
	/// left edge half a height up; returns White when no terrain is loaded or read.
	/// </summary>
	private TerrainColor HasArrivedToLimit(Vector2 oldTerrainPixel, float deltaHeight)
	{
		Vector2 terrainPixelAux = phys.GetCurrentTerrainPixel();
		VD_Terrain terrainAux = phys.GetCurrentTerrain();
		TerrainColor color = TerrainColor.White;
		if(terrainAux != null && terrainAux.IsReaded())
		{
			//Wall sensors movement
			if(horizontal)
			{
				int xToCheck = (int)terrainPixelAux.x - (int)(phys.GetWidth()*0.5f*terrainAux.worldToTerrainPixelFactor.x);
				int yToCheck = (int)terrainPixelAux.y + (int)(phys.GetHeight()*0.5f*terrainAux.worldToTerrainPixelFactor.y);
				color = terrainAux.terrainReader.GetTerrainColor( terrainAux.terrainReader.CorrectX(xToCheck), terrainAux.terrainReader.CorrectX(yToCheck) );
			}
			//Floor sensors movement
			else
			{
				color = terrainAux.terrainReader.GetTerrainColor((int) terrainPixelAux.x, (int) terrainPixelAux.y);
			}		
		}
		
		return color;
	}
	
	/// <summary>
	/// Only the position is restored; stoppedTop, stoppedBot, returning and the timers keep their
	/// values.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		transform.position = InitPos;
	}
	
	public void ApplyObjectEffect(VD_Collision o)
	{
		// A killing piston kills anything it touches: smashed when vertical, normal death when
		// horizontal.
		if(killingPiston)
		{
			VD_Logic logic = (VD_Logic) o.otherObject.GetComponent(typeof(VD_Logic));
			if(!horizontal)
				logic.SendMessageUpwards("KillIt", Dying.Smashed, SendMessageOptions.DontRequireReceiver);
			else 
				logic.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
		}
		
		// Otherwise an object dies only when pinned: hit from above while on the floor or stuck,
		// or from a side while already touching that side.
		if(!killingPiston && !returning)
		{
			if(!horizontal)
			{
				if(o.direction == Direction.Up)
				{
					if(o.otherObject.collisionInfo.Floor.HasCollided() || o.otherObject.IsStickedNotFloor())
					{
						VD_Logic logic = (VD_Logic) o.otherObject.GetComponent(typeof(VD_Logic));
						logic.SendMessageUpwards("KillIt", Dying.Smashed, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			else
			{
				if(o.direction == Direction.Left)
				{
					if(o.otherObject.collisionInfo.Left.HasCollided() || o.otherObject.IsStickedNotFloor())
					{
						VD_Logic logic = (VD_Logic) o.otherObject.GetComponent(typeof(VD_Logic));
						logic.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if(o.direction == Direction.Right)
				{
					if(o.otherObject.collisionInfo.Right.HasCollided() || o.otherObject.IsStickedNotFloor())
					{
						VD_Logic logic = (VD_Logic) o.otherObject.GetComponent(typeof(VD_Logic));
						logic.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored unless the piston is parked at the top.
	/// </summary>
	public void Pulse()
	{
		if(stoppedTop)
		{
			timeToMove = true;
		}
	}
}
