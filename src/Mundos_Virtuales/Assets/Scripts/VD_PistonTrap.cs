/*
 * Drives a piston that, once its triggers open it, moves down (or left when horizontal). It stops
 * when the terrain colour probed under its physics body is no longer White, and then plays its
 * impact sound. The states run Disactivated, then Activated while open, then PushDown for one
 * update, and finally Idle, which has no exit of its own here. Reset moves the piston back to the
 * position captured in Initialize. Collisions passed to ApplyObjectEffect kill the other object
 * every time for a killing piston. Otherwise they kill only when the object is pinned in the push
 * direction.
 */
using UnityEngine;

/// <summary>
/// .Upper/Downer Trap
/// </summary>
public class VD_PistonTrap : VD_LogicActivableByTriggers {
	/// <summary>
	/// When true, every collision passed to ApplyObjectEffect kills the other object, whatever its
	/// direction.
	/// </summary>
	public bool killingPiston;
    /// <summary>
    /// The phys.
    /// </summary>
    private VD_Physics phys;
	/// <summary>
	/// The time push.
	/// </summary>
	public float TimePush = 1.0f;
	/// <summary>
	/// The time returning.
	/// </summary>
	public float TimeReturning = 3.0f;
	/// <summary>
	/// The z position.
	/// </summary>
	public float zPosition = -4.9f;
	/// <summary>
	/// If set to <c>true</c> piston is returning.
	/// </summary>
	private bool returning = false;
	/// <summary>
	/// The init position.
	/// </summary>
	private Vector3 InitPos;
	/// <summary>
	/// If set to <c>true</c> horizontal piston.
	/// </summary>
	public bool horizontal = false;
	public float distance = 1280.0f;

	public override void Initialize ()
	{
		// The z value is forced before InitPos is captured, so Reset returns the piston to that
		// forced depth.
		this.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,this.zPosition);
		this.InitPos = this.transform.position;
        this.phys = (VD_Physics)this.GetComponent(typeof(VD_Physics));
		base.Initialize ();
	}

    protected override LogicState UpdateState()
    {
            switch (this.currentState)
            {
                case LogicState.PushDown:

					if (!this.horizontal)
					{
						// Vertical pistons move down 20 units per second; the horizontal branch
						// below moves 1 unit per second toward negative x.
						this.transform.position = new Vector3(this.transform.position.x,this.transform.position.y - (Time.deltaTime*20.0f),this.transform.position.z);

						// Any colour other than White at the probed pixel counts as reaching the
						// target.
						TerrainColor terrainColor = this.HasArrivedToLimit(this.phys.GetCurrentTerrainPixel(), this.phys.GetHeight());
						if (terrainColor != TerrainColor.White)
						{                       // llege al objetivo
						    this.gameWorldManager.PlayFx("FxPiston", GetFxGameObject());
						    return LogicState.Idle;
						}
						
					}
					else
					{
						this.transform.position = new Vector3(this.transform.position.x - (Time.deltaTime),this.transform.position.y ,this.transform.position.z);
						
						TerrainColor terrainColor = this.HasArrivedToLimit(this.phys.GetCurrentTerrainPixel(), this.phys.GetHeight());
						if (terrainColor != TerrainColor.White)
						{                       // llege al objetivo
							this.gameWorldManager.PlayFx("FxPiston", GetFxGameObject());
						    return LogicState.Idle;
						}
					}
					break;
                case LogicState.Idle:
                     
                    break;
                // Activated lasts one update. If the triggers have closed it returns Disactivated;
                // otherwise it runs the update hook, checks the openers and moves on to PushDown.
                case LogicState.Activated:
                    if (!open)
                        return LogicState.Disactivated;
                    else
                        this.OnUpdateActivated();
                    this.CheckOpeners();
                    return LogicState.PushDown;
            case LogicState.Disactivated:
				    if (open)
				    {
				        return LogicState.Activated;
				    }
				    this.CheckOpeners();
				    break;
				}
			return currentState;
	}

    /// <summary>
    /// Both state fields are set directly, without calling base.ChangeState. Only Activated and
    /// Disactivated run hooks, and unlisted states only produce a log line.
    /// </summary>
    protected override void ChangeState(LogicState newState)
    {

        switch (newState)
        {
            case LogicState.Activated:
                this.OnActivated();
                break;
            case LogicState.Disactivated:
                this.OnDisactivated();
                break;
			case LogicState.PushDown:
				break;
			case LogicState.Idle:
				break;
            default:
				Debug.Log("ERROR " + this.name + " State " + newState + "not recognized!");
                break;
        }
        this.newState = newState;
        this.currentState = newState;
    }

    public override void Pause()
    {
        base.Pause();
    }

    public override void Unpause()
    {
        base.Unpause();
    }

/// <summary>
/// Determines whether this instance has arrived to limit the specified oldTerrainPixel deltaHeight.
/// </summary>
/// <returns>
/// The arrived to limit.
/// </returns>
/// <param name='oldTerrainPixel'>
/// Old terrain pixel.
/// </param>
/// <param name='deltaHeight'>
/// Delta height.
/// </param>
    TerrainColor HasArrivedToLimit(Vector2 oldTerrainPixel, float deltaHeight)
    {

        // A vertical piston probes its own current terrain pixel. A horizontal piston shifts the
        // probe by half its width in minus x and half its height in plus y, in pixels. Example:
        // width 64, height 32 and factor 0.5 give 16 pixels in x and 8 in y.
        Vector2 currentTerrainPixel = this.phys.GetCurrentTerrainPixel();
        VD_Terrain terrain = this.phys.GetCurrentTerrain();
        TerrainColor color= TerrainColor.White;
		int x;
		int y;
        // With no terrain, or one that is not read yet, the colour stays White, so the piston
        // keeps moving.
        if (terrain != null && terrain.IsReaded())
        {
			if (!this.horizontal)
			{
				color = terrain.terrainReader.GetTerrainColor((int)currentTerrainPixel.x, (int)currentTerrainPixel.y);
			}
			else
			{
				x = ((int)currentTerrainPixel.x) - ((int)(this.phys.GetWidth()*0.5f*terrain.worldToTerrainPixelFactor.x));
				y = ((int)currentTerrainPixel.y) + ((int)(this.phys.GetHeight()*0.5f*terrain.worldToTerrainPixelFactor.y));
				color = terrain.terrainReader.GetTerrainColor(terrain.terrainReader.CorrectX(x),terrain.terrainReader.CorrectX(y));
			}

        }

       return color;
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        // base.Reset runs first, then the position goes back to the one captured in Initialize.
        this.transform.position = this.InitPos;
    }
    /// <summary>
    /// Function that is called whenever a object has collision against this object
    /// </summary>
    /// <param name='o'>
    /// O.
    /// </param>
    public void ApplyObjectEffect(VD_Collision o)
    {
		if (killingPiston)
		{
			VD_Logic objLogic = ((VD_Logic)o.otherObject.GetComponent(typeof(VD_Logic)));
			objLogic.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
		}
		// A non-killing piston kills only while it is not returning, and only when the object is
		// trapped against something.
		if(!killingPiston && !returning)
		{
	        if (!this.horizontal)
	        {
				// A vertical piston kills an object hit from above that already touches the floor
				// or is stuck to another surface.
				if (o.direction == Direction.Down)
				{
					if((o.otherObject.collisionInfo.Floor.HasCollided())||o.otherObject.IsStickedNotFloor())
					{
					    VD_Logic objLogic = ((VD_Logic)o.otherObject.GetComponent(typeof(VD_Logic)));
						objLogic.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
					}
				}
	        }
	        else
	        {                                                                   
	            // A horizontal piston kills an object hit on one side that already touches
	            // something on that same side, or is stuck.
	            if((o.direction == Direction.Left && (o.otherObject.collisionInfo.Left.HasCollided()||o.otherObject.IsStickedNotFloor()))||
					(o.direction == Direction.Right && (o.otherObject.collisionInfo.Right.HasCollided()||o.otherObject.IsStickedNotFloor())))
				{
				    VD_Logic objLogic = ((VD_Logic)o.otherObject.GetComponent(typeof(VD_Logic)));
					objLogic.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
				
				}
		    }
		}
    }
	
}
