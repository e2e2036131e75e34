/*
 * A base physics body for a 2D pixel world: an axis-aligned box (a VD_Quad sized from physicsWidth
 * and physicsHeight) offset from the transform. It keeps velocity history, terrain and grounding
 * state, per-direction collisions in collisionInfo, a burn counter and optional fire particles.
 * Initialize must run first, because it finds the three managers and creates collisionInfo, and
 * most other methods use them. UpdateControlVars advances the per-frame history, falling and burn
 * timers, and stepwise collider resizing. Collisions with other bodies are mirrored onto the other
 * body, and RemoveCollisionsWithThisObjectFromOtherObjects scrubs them before a teleport. The
 * empty virtual methods are hooks that subclasses fill in.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_Physics : MonoBehaviour {

    
    /// <summary>
    /// The three managers are found by FindObjectOfType in Initialize and stay null until then;
    /// Enable, Disable and the terrain, friction and burn code all dereference physicsManager.
    /// </summary>
    protected VD_PhysicsManager physicsManager;
    protected VD_ScreenManager screenManager;
    protected VD_GameWorldManager gameWorldManager;

    /// <summary>
    /// Captured by SaveNewInitialTransform; Reset moves the body back to initPos, keeping the
    /// current z.
    /// </summary>
    protected Vector3 initPos, initScale;
    protected Quaternion initRotation;

    /// <summary>
    /// Enable and Disable do their reset work only when this flag actually flips, so it must only
    /// be changed through those two methods.
    /// </summary>
    protected bool my_enabled = true;

    /// <summary>
    /// Position at the end of the previous UpdateControlVars. The GetLast* corner methods add the
    /// current quad to it, and collider resizes overwrite it so the resize shift does not count as
    /// movement.
    /// </summary>
    protected Vector3 lastPosition;

	protected bool disactivateGravityTemporarily;

    private bool canMove;

    [System.NonSerialized] public bool enabledThisFrame; // must be controlled from physics manager

    //If has to be resolved, use this values
    [System.NonSerialized] public VD_Quad quad;

    //previous movement
    [System.NonSerialized]  public bool isMoving;
    /// <summary>
    /// Computed as lastPosition minus position, so it points against the motion: moving from (0,0)
    /// to (3,0) stores (-3,0).
    /// </summary>
    protected Vector3 lastMovement;

	public bool affectedByGravity = true;
	public bool affectedByMagnets = true;
	public bool displacesOtherObjectsWhenCollision = true;

	[System.NonSerialized]  public bool hasTriedToMoveLeft, hasTriedToMoveRight;
	
	/// <summary>
	/// Sticking state; every one of these flags is cleared in Reset.
	/// </summary>
	protected bool hasToRecalculateStickPixel;
	[System.NonSerialized]  public bool isStickedToLeft, isStickedToRight,isStickedToTop,isStickedFloor;
	protected bool wasStickedToTop, wasStickedToLeft, wasStickedToRight;
	protected Vector3 velocityBeforeSticked;

	public bool canActivateTriggers;

	//para empujar
	[System.NonSerialized] public bool isPushingSomething;
	public bool isPushable = true;
	public bool canTryPushing;


	/// <summary>
	/// Updated by CalculateCurrentTerrain whenever the bottom centre is over terrain.
	/// UpdateOutSideTerrainStatus compares its y to decide whether to count time out of terrain.
	/// </summary>
	protected Vector3 lastPositionOnTerrain;

	

	/// <summary>
	/// The quad is rebuilt from these pixel sizes, so changing them has no effect until
	/// CalculatePhysicsDimensions runs again, as it does in ChangeColliderHeight and
	/// ChangeColliderWidth.
	/// </summary>
	public float physicsWidth = 10;//in pixels
    public float physicsHeight = 10;//in pixels
	/// <summary>
	/// Sizes that UpdateControlVars steps the quad toward at progressiveColliderChangeSpeed pixels
	/// per second. The change directions decide which side stays put while the size changes.
	/// </summary>
	protected float targetHeight;
	protected float targetWidth;
	protected Direction changeHeightDirection;
	protected Direction changeWidthDirection = Direction.Left;
	public float progressiveColliderChangeSpeed = 100; // in pixels per second

	/// <summary>
	/// Sizes restored by Reset; they are set in Initialize from the quad, or by
	/// SaveNewInitialDimensions.
	/// </summary>
	private float initWidth;
	private float initHeight;

	/// <summary>
	/// Reset uses this to choose between Enable and Disable.
	/// </summary>
	public bool default_Enabled = true;

	public CollisionLayer collisionLayer = CollisionLayer.Standard;

	/// <summary>
	/// CanCollisionWith calls Contains on this list, so it has to be non-null by then.
	/// </summary>
	public List<CollisionLayer> doNotCollisionWith;

    [System.NonSerialized] public bool marked; //for physics manager

    [System.NonSerialized] public bool redApplyed;
	/// <summary>
	/// Seconds of accumulated burning, kept between 0 and physicsManager.redKillTime by
	/// UpdateRedCounter.
	/// </summary>
	[System.NonSerialized] protected float redCounter;

	public bool ignoreTerrainCollisions;
	public bool ignoreObjectCollisions;
	public bool disableCollisionsFromFloor;
	public bool ignoreCheckGroundedForRed;

	[System.NonSerialized] protected VD_Terrain currentTerrain;
    [System.NonSerialized] protected Vector2 currentTerrainPixel;

	[System.NonSerialized] protected bool isGrounded;
	/// <summary>
	/// justStartedFalling counts down through timeToStartFalling in UpdateControlVars. While it is
	/// set, IsOnAir is false, and IsOnTerrain is true if the body was on terrain before falling.
	/// </summary>
	protected bool justStartedFalling;
	protected bool wasOnTerrainBeforeStartedFalling;
	protected float timeToStartFalling;

    [System.NonSerialized] protected bool isOnTerrain, isOverIce;
	protected bool wasOverIce;
	/// <summary>
	/// elapsedTimeOutOfTerrain grows while the body is off terrain and below its last on-terrain
	/// height. isOutOfTerrain becomes true once that time passes the manager's limit, but only for
	/// a body that has touched terrain at least once.
	/// </summary>
	protected bool isOutOfTerrain;
	protected float elapsedTimeOutOfTerrain;

	protected bool isOnTerrainThisFrame, wasOnTerrainLastFrame;

	[System.NonSerialized] public VD_CollisionsInfo collisionInfo;



	[System.NonSerialized] protected Vector3 velocity;
	/// <summary>
	/// lastVelocity and lastVelocityTwoFramesAgo form a two-step history that UpdateControlVars
	/// shifts each frame.
	/// </summary>
	protected Vector3 lastVelocity,lastVelocityTwoFramesAgo,velocityModifier,acceleration;

	/// <summary>
	/// Fire particle layout: base size, random size jitter, vertical offset as a fraction of sprite
	/// height with its jitter, and horizontal jitter in world units.
	/// </summary>
	public float fireParticleSize = 25;
	public float sizeVariation = 2;
	public float particleDisplacementHeightPerc = 0.4f;
	public float particleDisplacementHeightPercVariation = 0.05f;
	public float xPositionVariation = 2;
	public bool spawnParticles = true;

	protected List<VD_LogicParticleFire> fireParticleList;
	protected List<Vector2> fireSpriteDisplacementList;
	/// <summary>
	/// A value of zero disables every fire particle path; the particle lists exist only when this
	/// is above zero at Initialize.
	/// </summary>
	public int numberOfFireParticles;
	public int skipFrames = 4;
	protected float particleDisplacementY;

    public bool disableAutoSleeping;

	private bool hasToCheckCollisions;

	/// <summary>
	/// Latches true the first time CalculateCurrentTerrain finds terrain, and is cleared only by
	/// Reset.
	/// </summary>
	private bool hasBeenOnTerrainOnce;

	/// <summary>
	/// Counts down one per UpdateControlVars. While it is above zero, IsGrounded is true and
	/// IsOnAir is false, which gives freshly reset bodies a few frames of forced grounding.
	/// </summary>
	private int framesForGrounding;

	public VD_PhysicsManager GetPhysicsManager ()
	{
		return physicsManager;
	}

	/// <summary>
	/// Triggers are exempt from ignoreObjectCollisions, but the layer test reads only this object's
	/// doNotCollisionWith. So if A excludes B's layer and B does not exclude A's,
	/// A.CanCollisionWith(B) is false while B.CanCollisionWith(A) can be true.
	/// </summary>
	public bool CanCollisionWith(VD_Physics p)
	{
		return (!ignoreObjectCollisions || this.IsTrigger()  || p.IsTrigger())//no ignorar triggers
			&& !this.doNotCollisionWith.Contains(p.GetCollisionLayer())//si no han puesto que no quiero colisionar con esa layer
				&&  this.GetInstanceID() != p.GetInstanceID();//no es el mismo objeto obviamente
	}

	public virtual Vector3 GetAccelerationInput()
	{
		return Vector3.zero;
	}



	public virtual float GetFrictionFactor()
	{
		return physicsManager.blackFrictionFactor;
	}

	public virtual bool IsNotOnTerrain()
	{
		return currentTerrain == null;
	}
	public virtual bool IsOnNotReadedTerrain()
	{
		return currentTerrain != null && !currentTerrain.IsReaded();
	}
	public virtual bool IsOnReadedTerrain()
	{
		return currentTerrain != null && currentTerrain.IsReaded();
	}
	/// <summary>
	/// elapsedTimeOutOfTerrain is clamped to the maximum in UpdateOutSideTerrainStatus, so this
	/// becomes true once the clamp is reached.
	/// </summary>
	public virtual bool IsOverOutOfTerrainElapsedTime()
	{
		return this.elapsedTimeOutOfTerrain >= physicsManager.maxElapsedTimeOutOfTerrain;
	}
	
	
	
	
	public Vector3 GetPosition()
	{
		return this.transform.position;
	}
	public Vector3 GetLastPosition()
	{
		return lastPosition;
	}
	public bool IsOverIce()
	{
		return this.isOverIce;
	}

	/// <summary>
	/// While the fall grace timer runs, a body that was on terrain before falling still reports
	/// being on terrain.
	/// </summary>
	public  bool IsOnTerrain()
	{
		return (this.isOnTerrain || (this.justStartedFalling && this.wasOnTerrainBeforeStartedFalling));
	}
	/// <summary>
	/// Air needs all three: not grounded, no fall grace timer running, and no forced grounding
	/// frames left.
	/// </summary>
	public bool IsOnAir()
	{

		return (!this.isGrounded && (!this.justStartedFalling) && (this.framesForGrounding <= 0));

	}

	/// <summary>
	/// Returns only the fall grace flag; it does not check grounding.
	/// </summary>
	public bool JustStartedFallingButIsGrounded()
	{
		return this.justStartedFalling;
	}
	public bool IsGrounded()
	{
		return this.isGrounded || (this.framesForGrounding > 0);
	}

	public Vector3 GetLastMovement()
	{
		return lastMovement;
	}

	public virtual Color GetDebugLinesColor()
	{
		return new Color(1,0.5f,1);
	}

	public CollisionLayer GetCollisionLayer()
	{
		return this.collisionLayer;
	}
	/// <summary>
	/// The base reports black terrain, which neither pushes nor breaks anything. It treats anything
	/// non-pushable as fixed, and the base IsPushable returns false, so the base answer is true.
	/// </summary>
	public virtual bool IsConnectedToStatic(Direction d, out TerrainColor collisionColor)
	{
		collisionColor = TerrainColor.Black;// colission with terrain black doesnt push neither break any thing
		return !IsPushable();
	}
    public virtual bool IsConnectedToStaticRec(Direction d, out TerrainColor collisionColor)
    {
        collisionColor = TerrainColor.Black;// colission with terrain black doesnt push neither break any thing
        return !IsPushable();
    }



	public virtual void NotifyOverlaping(VD_Physics overlappingObject)
	{
		
	}



	

	public Vector2 GetCurrentTerrainPixel()
	{
		return currentTerrainPixel;
	}
	
	public virtual void LateUpdate () 
	{
	}
	
	public virtual void UpdateBounceStuff()
	{
	
	}
	



	public virtual void UpdateGraphicsDisplacement()
	{
		
	}

	/// <summary>
	/// Passing true for updateTargetHeight makes this size the new target as well, so the
	/// progressive stepping in UpdateControlVars does not pull it back.
	/// </summary>
	public void ChangeColliderHeight(float newHeight, Direction direction, bool progressive)
	{
		this.ChangeColliderHeight (newHeight, direction, progressive, true);
	}

	/// <summary>
	/// A non-progressive call applies the size now; a progressive call only stores the target, and
	/// UpdateControlVars then steps toward it. UpdateControlVars passes false for
	/// updateTargetHeight so its own steps keep the target. The body shifts by half the change:
	/// going from height 10 to 20 with Floor moves y down by 5, with Roof moves it up by 5, and
	/// with any other direction does not move it.
	/// </summary>
	public virtual void ChangeColliderHeight(float newHeight, Direction direction, bool progressive, bool updateTargetHeight)
	{
		if (!progressive && this.GetHeight() != newHeight) 
		{
			// The old height is read before the quad is rebuilt, because the shift depends on the
			// difference.
			float height = this.quad.height;
			this.physicsHeight = newHeight;

			this.quad = this.CalculatePhysicsDimensions ();

			float dif = this.quad.height - height;
			float posAdd;

			switch(direction)
			{
				case Direction.Floor : posAdd = -dif * 0.5f; break;
				case Direction.Roof : posAdd = dif * 0.5f; break;
				default : posAdd = 0; break;
			}




			this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y + posAdd, this.transform.position.z);

			// The terrain pixel moves by half the size change, converted to terrain pixels, and
			// only on terrain that has been read.
			if (this.CanUpdateTerrainStuff ()) 
			{
				this.currentTerrainPixel.y += dif* 0.5f * this.currentTerrain.worldToTerrainPixelFactor.y;
			}
			// Resetting lastPosition keeps the resize shift from being counted as movement in the
			// next UpdateControlVars. The terrain is recomputed because the bottom centre has
			// moved.
			lastPosition = transform.position;

			this.CalculateCurrentTerrain ();

			this.hasToCheckCollisions = true;

		}

		if (updateTargetHeight) 
		{
			this.targetHeight = newHeight;
			this.changeHeightDirection = direction;
		}

	}

	public void ChangeColliderWidth( float newWidth, Direction direction, bool progressive)
	{
		this.ChangeColliderWidth (newWidth, direction, progressive, true);
	}



	/// <summary>
	/// The particles are created the first time, when the list is empty, and then reused; any
	/// particle that is ending or deactivated is restarted. They spread across 60% of the width:
	/// width 10 with 3 particles gives x offsets -3, 0 and 3, plus a random jitter of up to half of
	/// xPositionVariation either way.
	/// </summary>
	public void AttachFireParticle()
	{
		if (this.numberOfFireParticles > 0 && this.spawnParticles) 
		{
			if(fireParticleList.Count <= 0)
			{

				float initDisplacement, separation;

				if (this.numberOfFireParticles >  1) 
				{
					initDisplacement = -this.GetWidth () * 0.3f;
					separation = (this.GetWidth () * 0.3f * 2) / (numberOfFireParticles - 1);
				}
				else
				{
					initDisplacement = 0f;
					separation = 0f;
				}

				for(int i = 0; i < numberOfFireParticles; i++)
				{

					// Integer division makes the middle particle the largest. With 3 particles,
					// n/2 is 1, so perc is 0.75, 1.0 and 0.75.
					float perc = 0.5f + 0.5f * (1f / (Mathf.Abs(i - this.numberOfFireParticles / 2) + 1));

					VD_LogicParticle p = gameWorldManager.InitParticle (ParticleType.Fire, TextAnchor.UpperCenter, this.transform.position, Quaternion.identity, 
						fireParticleSize * perc + Random.value * this.sizeVariation);

					//solo un sonido, no tiene ningun sentido tener varios
					if (i > 0)
					{
						p.StopAudio();
					}

					fireParticleList.Add(p.GetComponent<VD_LogicParticleFire>());

					VD_GraphicsSprite graphicParticleInFire =  fireParticleList[i].GetComponent<VD_GraphicsSprite>();

					fireSpriteDisplacementList.Add ( new Vector2(
						initDisplacement + separation * i + this.xPositionVariation * (0.5f - Random.value), 
						graphicParticleInFire.GetHeight() * particleDisplacementHeightPerc + graphicParticleInFire.GetHeight() * particleDisplacementHeightPercVariation * (0.5f - Random.value)) );


                }
			}

			for (int i = 0; i < this.numberOfFireParticles; i++) 
			{
				if(fireParticleList[i].GetCurrentState() == LogicState.PerformingAnimationEnd || fireParticleList[i].GetCurrentState() == LogicState.Disactivated)
				{
					fireParticleList[i].StartParticle ();
				}
			}

			this.UpdateFireParticlePosition ();


		}
	}

	/// <summary>
	/// Each particle is placed at the bottom centre plus its stored offset and the shared
	/// particleDisplacementY, with z 0.01 lower than the body. It indexes the list up to
	/// numberOfFireParticles, so the list must already be filled.
	/// </summary>
	private void UpdateFireParticlePosition()
	{
		if (this.numberOfFireParticles > 0) 
		{
			Vector3 posParticle = this.GetBottomCenterPosition ();

			for (int i = 0; i < numberOfFireParticles; i++) 
			{
				this.fireParticleList [i].transform.position = new Vector3 (
					posParticle.x + this.fireSpriteDisplacementList[i].x, 
					posParticle.y + this.fireSpriteDisplacementList[i].y + this.particleDisplacementY, 
					posParticle.z - 0.01f);
			}
		}
	}

	public virtual void SetForceUnattachAllParticles(bool unattach)
	{
		this.UnattachFireParticle (unattach);
	}

	public virtual void ForceUnAttachAllParticles()
	{
		this.UnattachFireParticle (true);
	}

	/// <summary>
	/// The first particle's state stands for all of them. Without force, particles that are already
	/// deactivated are finished and the list is cleared, so the next AttachFireParticle builds new
	/// ones; otherwise, if they are not already ending, their end animation starts. With force, all
	/// of them are finished at once and the list is cleared.
	/// </summary>
	public void UnattachFireParticle(bool force )
	{
		if (this.numberOfFireParticles > 0) 
		{
			if (!force) 
			{
				if (fireParticleList.Count > 0 )
					this.UpdateFireParticlePosition ();

				if (fireParticleList.Count > 0 && fireParticleList [0].GetCurrentState() == LogicState.Disactivated) 
				{
					for(int i = 0; i < numberOfFireParticles; i++)
					{
						fireParticleList[i].FinishParticle();
					}

					fireParticleList.Clear();
				}
				else if (fireParticleList.Count > 0 && fireParticleList[0].GetCurrentState() != LogicState.PerformingAnimationEnd) 
				{
					for(int i = 0; i < numberOfFireParticles; i++)
					{
						fireParticleList[i].FinishParticlePerformingAnimation();
					}
				}
			}
			else 
			{
				if (fireParticleList.Count > 0)
				{
					for(int i = 0; i < numberOfFireParticles; i++)
					{
						fireParticleList[i].FinishParticle();
					}
					
					fireParticleList.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Works like the height version. Going from width 10 to 16 with Right moves x by +3, with Left
	/// moves it by -3, and with any other direction does not move it.
	/// </summary>
	public virtual void ChangeColliderWidth( float newWidth, Direction direction, bool progressive, bool updateTargetWidth)
	{
		if (!progressive && this.GetWidth() != newWidth) 
		{
			float width = this.quad.width;
			this.physicsWidth = newWidth;
			this.quad = this.CalculatePhysicsDimensions ();

			float dif = this.quad.width - width;
			float posAdd;

			switch(direction)
			{
				case Direction.Right : posAdd = dif * 0.5f; break;
				case Direction.Left : posAdd = -dif * 0.5f; break;
				default : posAdd = 0; break;
			}
			
			this.transform.position = new Vector3 (this.transform.position.x + posAdd, this.transform.position.y, this.transform.position.z);

			if (this.CanUpdateTerrainStuff ()) 
			{
				this.currentTerrainPixel.x += dif* 0.5f * this.currentTerrain.worldToTerrainPixelFactor.x;
			}
			lastPosition = transform.position;

			this.CalculateCurrentTerrain ();

			this.hasToCheckCollisions = true;
		}

		if (updateTargetWidth) 
		{
			this.targetWidth = newWidth;
			this.changeWidthDirection = direction;
		}
	}


    public void SaveNewInitialTransform() {
        this.initPos = this.transform.position;
        this.initScale = this.transform.localScale;
        this.initRotation = this.transform.rotation;

    }

    /// <summary>
    /// The current physics sizes become both the sizes Reset restores and the targets, so no
    /// progressive resize is left pending.
    /// </summary>
    public void SaveNewInitialDimensions()
    {
        this.CalculatePhysicsDimensions ();
        this.targetWidth = this.physicsWidth;
        this.initWidth = this.physicsWidth;
        this.targetHeight = this.physicsHeight;
        this.initHeight = this.physicsHeight;
    }

	/// <summary>
	/// The order matters: collisionInfo and the managers must exist before Enable, which calls
	/// physicsManager, and the quad must be built before its size is read into initWidth and
	/// initHeight.
	/// </summary>
	public virtual void Initialize()
	{
		this.elapsedTimeOutOfTerrain = 0;
		//save collision info
		this.collisionInfo = new VD_CollisionsInfo();
		this.collisionInfo.Initialize();
		
        gameWorldManager = (VD_GameWorldManager) FindObjectOfType (typeof(VD_GameWorldManager));
        screenManager = (VD_ScreenManager) FindObjectOfType(typeof(VD_ScreenManager));
        physicsManager = (VD_PhysicsManager) FindObjectOfType (typeof(VD_PhysicsManager));

        //save initial position, scale & rotation
        this.SaveNewInitialTransform();

		this.quad = this.CalculatePhysicsDimensions ();

		marked = false;

		enabledThisFrame = false;

        this.SaveState ();

        this.currentTerrainPixel = new Vector2(0, 0);

		this.isGrounded = false;

		this.Enable ();

		this.initWidth = GetWidth ();
		this.initHeight = GetHeight ();

		if (this.numberOfFireParticles > 0) 
		{
			fireParticleList = new List<VD_LogicParticleFire>();
			fireSpriteDisplacementList = new List<Vector2>();
		}

	}

	public Vector3 GetVelocityTwoFramesAgo()
	{
		return this.lastVelocityTwoFramesAgo;
	}

	public Vector3 GetLastVelocity()
	{
		return lastVelocity;
	}

	public Vector3 GetVelocity()
	{
		return this.velocity;
	}

	/// <summary>
	/// All velocity assignments made through here pass through ApplyMaxSpeed, which returns the
	/// value unchanged in the base class.
	/// </summary>
	public void SetVelocity(Vector3 newV)
	{
		this.velocity = this.ApplyMaxSpeed(newV);
	}

    public float GetMinXVelocityFromRightConnectedCollisions()
    {
        return this.GetMinXVelocityFromRightConnectedCollisionsRec();
    }

    /// <summary>
    /// Walks the chain of objects touching on the right; the end of the chain returns its own
    /// maximum x velocity. The first neighbour's result is taken as it is, and later results
    /// replace it only when they are non-negative and smaller: 5, 2, -1 gives 2. The recursion ends
    /// only at objects with no right-side object collisions.
    /// </summary>
    private float GetMinXVelocityFromRightConnectedCollisionsRec()
    {
        float minVel;

        if (this.collisionInfo.Right.collisionsWithObjects.Count > 0)
        {
            minVel = this.collisionInfo.Right.collisionsWithObjects[0].otherObject.GetMinXVelocityFromRightConnectedCollisionsRec();

            for (int i = 1; i < this.collisionInfo.Right.collisionsWithObjects.Count; i++)
            {
                var vel = this.collisionInfo.Right.collisionsWithObjects[i].otherObject.GetMinXVelocityFromRightConnectedCollisionsRec();
                if ( vel >= 0 && vel <  minVel )
                    minVel = vel;
            }
        }
        else 
        {
            minVel = this.GetCurrentMaxVelocity().x;
        }

        return minVel;
    }

    public float GetMaxXVelocityFromLeftConnectedCollisions()
    {
        return this.GetMaxXVelocityFromLeftConnectedCollisionsRec();
    }

    /// <summary>
    /// Mirror of the right-side walk. The end of the chain returns its negated maximum x velocity,
    /// and later neighbours replace the result only when they are non-positive and larger: -5, -2,
    /// 1 gives -2.
    /// </summary>
    private float GetMaxXVelocityFromLeftConnectedCollisionsRec()
    {
        float maxVel;


        if (this.collisionInfo.Left.collisionsWithObjects.Count > 0)
        {
            maxVel = this.collisionInfo.Left.collisionsWithObjects[0].otherObject.GetMaxXVelocityFromLeftConnectedCollisionsRec();

            for (int i = 1; i < this.collisionInfo.Left.collisionsWithObjects.Count; i++)
            {
                var vel = this.collisionInfo.Left.collisionsWithObjects[i].otherObject.GetMaxXVelocityFromLeftConnectedCollisionsRec();
                if ( vel <= 0 && vel >  maxVel )
                    maxVel = vel;
            }
        }
        else 
        {
            maxVel = -this.GetCurrentMaxVelocity().x;
        }

        return maxVel;
    }

    public virtual void SetAccelerationModifier(int id, Vector3 a)
    {
    }

    public virtual Vector3 GetCurrentMaxVelocity()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Subclasses clamp here. The base returns the vector unchanged, and AddForce bypasses it.
    /// </summary>
    public virtual Vector3 ApplyMaxSpeed(Vector3 v)
    {
        return v;
    }

    public Vector3 GetVelocityModifier()
    {
        return this.velocityModifier;
    }

    public void SetVelocityModifier(Vector3 newV)
    {
        this.velocityModifier = newV;
    }

	public float GetWidth()
	{
		return this.quad.width;
	}
	public float GetHeight()
	{
        return this.quad.height;
	}



	/// <summary>
	/// The current corners come from the transform plus the quad offsets. The GetLast* versions
	/// below use lastPosition but the current quad, so right after a resize they reflect the new
	/// size.
	/// </summary>
	public Vector3 GetBottomCenterPosition()
	{
		return this.transform.position + this.quad.GetBottomCenterPosition();
	}
	public Vector3 GetTopCenterPosition()
	{
        return this.transform.position + this.quad.GetTopCenterPosition();
	}

	public Vector3 GetTopLeftPosition()
	{
        return this.transform.position + this.quad.GetTopLeftPosition();
	}

	public Vector3 GetTopRightPosition()
	{
        return this.transform.position + this.quad.GetTopRightPosition();
	}

	public Vector3 GetBottomLeftPosition()
	{
        return this.transform.position + this.quad.GetBottomLeftPosition();
	}
	
	public Vector3 GetBottomRightPosition()
	{
        return this.transform.position + this.quad.GetBottomRightPosition();
	}

	public Vector3 GetCenterPosition()
	{
        return this.transform.position + this.quad.GetCenterPosition();
	}
	public Vector3 GetCenterLeftPosition()
	{
        return this.transform.position + this.quad.GetCenterLeftPosition();
	}
	public Vector3 GetCenterRightPosition()
	{
        return this.transform.position + this.quad.GetCenterRightPosition();
	}





	public Vector3 GetLastBottomCenterPosition()
	{
		return this.lastPosition + this.quad.GetBottomCenterPosition();
	}
	public Vector3 GetLastTopCenterPosition()
	{
		return this.lastPosition + this.quad.GetTopCenterPosition();
	}
	public Vector3 GetLastTopLeftPosition()
	{
		return this.lastPosition + this.quad.GetTopLeftPosition();
	}

	public Vector3 GetLastTopRightPosition()
	{
		return this.lastPosition + this.quad.GetTopRightPosition();
	}

	public Vector3 GetLastBottomLeftPosition()
	{
		return this.lastPosition + this.quad.GetBottomLeftPosition();
	}

	public Vector3 GetLastBottomRightPosition()
	{
		return this.lastPosition + this.quad.GetBottomRightPosition();
	}

	public Vector3 GetLastCenterPosition()
	{
		return this.lastPosition + this.quad.GetCenterPosition();
	}
	public Vector3 GetLastCenterLeftPosition()
	{
		return this.lastPosition + this.quad.GetCenterLeftPosition();
	}
	public Vector3 GetLastCenterRightPosition()
	{
		return this.lastPosition + this.quad.GetCenterRightPosition();
	}
	

	/// <summary>
	/// The base quad has a zero offset and the pixel sizes; overrides can change the shape that
	/// every corner query and resize uses.
	/// </summary>
	protected virtual VD_Quad CalculatePhysicsDimensions()
	{
		VD_Quad newQuad = new VD_Quad (Vector3.zero,  this.physicsWidth ,  this.physicsHeight); 

		return newQuad;
	}



	
	
	/// <summary>
	/// Prints only for objects the game world manager reports as born.
	/// </summary>
	protected void printC (string s)
	{
		if(this.gameWorldManager.IsBorn(this))
		{
			print(s);
		}
	}

	/// <summary>
	/// Runs only while enabled and after two frames in a row off terrain. The timer resets while a
	/// gravity-affected body is above its last on-terrain height; otherwise it adds the frame time.
	/// With a limit of 2 s and 0.5 s frames, the fifth frame reaches 2.5 s, which is clamped to 2.
	/// Because the test is a strict greater-than, reaching exactly the limit does not yet set
	/// isOutOfTerrain.
	/// </summary>
	public void UpdateOutSideTerrainStatus()
	{
		if (this.IsEnabled()) 
		{
			if (!this.isOnTerrainThisFrame && !this.wasOnTerrainLastFrame) //no puede salirse estando sobre el terreno
			{
				if (this.transform.position.y > this.lastPositionOnTerrain.y && this.affectedByGravity) //si estoy por encima de la última posición sobre el terreno y me afecta la gravedad, resetear el contador de tiempo fuera del terreno
				{
					this.elapsedTimeOutOfTerrain = 0;
				} 
				else 
				{
					this.elapsedTimeOutOfTerrain += Time.deltaTime;
				}
				
				if (this.elapsedTimeOutOfTerrain > physicsManager.maxElapsedTimeOutOfTerrain)
				{
					this.elapsedTimeOutOfTerrain = physicsManager.maxElapsedTimeOutOfTerrain;
					this.isOutOfTerrain = hasBeenOnTerrainOnce;// para no poder morir sin haber estado antes en el terreno
				}
			}
		}
	}

	/// <summary>
	/// The manager gets the bottom centre and the previous terrain, and updates currentTerrainPixel
	/// by reference. hasBeenOnTerrainOnce is latched before currentTerrain is replaced.
	/// </summary>
	public virtual void CalculateCurrentTerrain()
	{


		VD_Terrain t = physicsManager.CalculateCurrentTerrain (GetBottomCenterPosition (),currentTerrain,  ref this.currentTerrainPixel);
		this.isOnTerrainThisFrame = (t!= null);
		SetHasBeenOnTerrainOnce ();



		if (this.isOnTerrainThisFrame) 
		{
			this.lastPositionOnTerrain = this.transform.position;
		}

		this.currentTerrain = t;

	}

	protected virtual void SetHasBeenOnTerrainOnce ()
	{
		this.hasBeenOnTerrainOnce =  this.isOnTerrainThisFrame || this.hasBeenOnTerrainOnce ;
	}

	


	protected bool IsInsideTerrain()
	{
		return this.currentTerrain != null;
	}

	/// <summary>
	/// Guards the pixel adjustments in the resize methods, which need currentTerrain's conversion
	/// factor.
	/// </summary>
	public virtual bool CanUpdateTerrainStuff()
	{
		if (this.currentTerrain != null)
			return this.currentTerrain.IsReaded();
		else
			return false;
	}


	public VD_Terrain GetCurrentTerrain()
	{
		return this.currentTerrain;
	}


	public bool CanMove()
	{
		return this.canMove;
	}

	public void SetCanMove(bool can)
	{
		this.canMove = can;
	}

	public bool IsSleeping()
	{
		return this.physicsManager.IsSleeping(this);
	}

	/// <summary>
	/// Velocity is zeroed on every call, but collisions are reset and the manager is told only when
	/// the body goes from enabled to disabled.
	/// </summary>
	public virtual void Disable()
	{
		//paso a 0 la velocidad y desactivo el script
        
		SetVelocity (Vector3.zero);

		if (this.my_enabled) 
		{
			this.collisionInfo.ResetAllCollisions();
			this.physicsManager.DisablePhysicsObject (this);
		}

		this.my_enabled = false;
	}

	/// <summary>
	/// The timer, velocity and collision reset happens only when re-enabling, but the manager is
	/// notified on every call, even if the body is already enabled.
	/// </summary>
	public virtual void Enable()
	{
		if (!this.my_enabled) {
			this.elapsedTimeOutOfTerrain = 0;
			SetVelocity (Vector3.zero);
			this.collisionInfo.ResetAllCollisions ();
		}

		this.my_enabled = true;

		this.physicsManager.EnablePhysicsObject (this);
	}

	public bool IsEnabled()
	{
		return this.my_enabled;
	}

	public virtual bool CanStackObjectsOnTop()
	{
		return true;
	}

	/// <summary>
	/// Turning it on also zeroes the vertical velocity through SetVelocity, so no leftover fall
	/// continues.
	/// </summary>
	public void SetGravityTemporarilyDisactivated(bool disactivate)
	{
		this.disactivateGravityTemporarily = disactivate;
		if (disactivate) 
		{
			//paro cualquier posible movimiento vertical
			this.SetVelocity(new Vector3(this.velocity.x, 0, this.velocity.z));
		}
	}

	public bool IsGravityTemporarilyDisactivated()
	{
		return this.disactivateGravityTemporarily;
	}


	public virtual void PreReset()
	{
		this.SetGrounded (true);
	}

	public void SetFramesForGrounding(int numFrames)
	{
		this.framesForGrounding = numFrames;
	}


	/// <summary>
	/// The collider sizes are restored first, using the stored change directions, which shifts the
	/// body and recomputes the terrain. Then the flags and velocities are cleared, and finally the
	/// body is teleported to initPos. The teleport scrubs other bodies' references to this one and
	/// recomputes the terrain, and wasOnTerrainLastFrame is taken from that final terrain.
	/// </summary>
	public virtual void Reset ()
    {
		this.hasBeenOnTerrainOnce = false;

		this.ChangeColliderHeight (this.initHeight, this.changeHeightDirection, false, true); 
		this.ChangeColliderWidth (this.initWidth, this.changeWidthDirection, false, true);

		this.ResetRedStuff ();

		if (this.default_Enabled)
			this.Enable ();
		else
			this.Disable ();

		//inits de las variables de control
		this.isOnTerrain = false;

		this.elapsedTimeOutOfTerrain = 0;
		this.isOutOfTerrain = true;

		this.isOnTerrainThisFrame = false;

		this.disactivateGravityTemporarily = false;

		this.quad = this.CalculatePhysicsDimensions ();

		this.lastPosition = this.transform.position;

		this.SetCanMove (true);

		this.isMoving = false;
		this.lastMovement = Vector3.zero;



		this.hasToRecalculateStickPixel = false;
		this.isStickedToTop = false;
		this.isStickedToLeft = false;
		this.isStickedToRight = false;
		this.isStickedFloor = false;

		this.wasStickedToTop = false;
		this.wasStickedToLeft = false;
		this.wasStickedToRight = false;
		this.velocityBeforeSticked = Vector3.zero;

		this.isPushingSomething = false;

		this.lastPositionOnTerrain = this.transform.position;

		this.particleDisplacementY = 0f;

        this.marked = false;

		this.isGrounded = false;
		// Forced grounding frames from the manager make IsGrounded true for the first frames after
		// a reset.
		this.SetFramesForGrounding(physicsManager.framesForGrounding);
		this.justStartedFalling = false;
		this.wasOnTerrainBeforeStartedFalling = false;
		this.timeToStartFalling = 0f;
		
		this.isOverIce = false;
		this.wasOverIce = false;
		
		
		
		this.collisionInfo.ResetAllCollisions ();
		
		this.velocity = Vector3.zero;
		this.lastVelocity = this.velocity;
		this.lastVelocityTwoFramesAgo = this.velocity;
		this.velocityModifier = Vector3.zero;
		this.acceleration = Vector3.zero;
		
		this.redCounter = 0.0f;

		// Disable is called again when the body is disabled; with my_enabled already false, that
		// only zeroes the velocity.
		if (!this.my_enabled) 
		{
			this.Disable ();
		}

		this.SetPositionWithoutDetectingCollisions (this.initPos);

        if (this.numberOfFireParticles > 0) 
        {
            this.UnattachFireParticle(true);
            this.fireParticleList.Clear();
        }

		// A virtual hook. In the base class, with the list already emptied, the non-forced
		// unattach finds nothing to do.
		this.SetForceUnattachAllParticles (false);

		this.wasOnTerrainLastFrame = this.currentTerrain != null;

		this.hasToCheckCollisions = false;

	}

	public virtual bool HasToCheckCollisions()
	{
		return this.hasToCheckCollisions;
	}

	public virtual void SetGrounded(bool onTerrain)
	{
	}

	public virtual void SetOnAir()
	{
	}

	public virtual void Move()
	{
	}

	public virtual void CheckCollisionsWithTerrain()
	{
	}

	public virtual void ResetAllCollisionsWithTerrain()
	{
	}

	public virtual void SaveState()
	{
	}

	public bool IsStickedNotFloor()
	{
		return this.isStickedToLeft || this.isStickedToRight || this.isStickedToTop;
	}

	public bool WasStickedNotFloor()
	{
		return this.wasStickedToLeft || this.wasStickedToRight || this.wasStickedToTop;
	}

	
	
	public virtual bool IsTrigger()
	{
		return false;
	}
	
	public virtual bool IsPushable()
	{
		return false;
	}

	public virtual bool IsCharacter()
	{
		return false;
	}

	

	public void UpdatePushingStuff()
	{
		this.isPushingSomething = false;
	}


	public virtual void UpdateBrownStuff()
	{
		
	}

	public void UpdateIceStuff()
	{
		
		this.wasOverIce = this.isOverIce;
		this.isOverIce = false;
	}

	/// <summary>
	/// Movement and the flags are computed from lastPosition before it is advanced. Then the fall
	/// timer, the burn counter, one resize step toward each target, and the grounding countdown run
	/// in that order.
	/// </summary>
	public virtual void UpdateControlVars()
	{
		this.lastMovement = this.lastPosition - this.transform.position;

		this.isMoving = (this.transform.position != this.lastPosition);

        this.hasToCheckCollisions = this.hasToCheckCollisions || this.isMoving;

		this.wasOnTerrainLastFrame = this.isOnTerrainThisFrame;

		this.lastVelocityTwoFramesAgo = this.lastVelocity;
		this.lastVelocity = this.velocity;

        // This replaces the value set above with whether the position changed since the previous
        // frame.
        this.hasToCheckCollisions = this.lastPosition != this.transform.position;
		this.lastPosition = this.transform.position;

		if (this.justStartedFalling) 
		{
			this.timeToStartFalling -= Time.deltaTime;
			if(this.timeToStartFalling < 0)
			{
				this.justStartedFalling = false;
			}
		}

		this.UpdateRedCounter();

		// One step per frame at progressiveColliderChangeSpeed. From 20 toward 10 at 100 px/s with
		// 0.02 s frames, the height goes 18, 16 and so on. A 0.2 s frame would give 0, which is
		// clamped up to 10 so the step never overshoots.
		if (this.targetHeight != this.GetHeight ()) 
		{
			float newH = this.GetHeight() + Mathf.Sign(this.targetHeight - this.GetHeight()) * Time.deltaTime * this.progressiveColliderChangeSpeed;

			if (this.targetHeight < this.GetHeight() && newH < this.targetHeight)
				newH = this.targetHeight;

			if (this.targetHeight > this.GetHeight() && newH > this.targetHeight)
				newH = this.targetHeight;

			this.ChangeColliderHeight(newH, this.changeHeightDirection, false, false);

		}

		if (this.targetWidth != this.GetWidth()) 
		{
			float newWidth = this.GetWidth() + Mathf.Sign(this.targetWidth - this.GetWidth()) * Time.deltaTime * this.progressiveColliderChangeSpeed;
			
			if (this.targetWidth < this.GetWidth() && newWidth < this.targetWidth)
				newWidth = this.targetWidth;
			
			if (this.targetWidth > this.GetWidth() && newWidth > this.targetWidth)
				newWidth = this.targetWidth;
			
			this.ChangeColliderWidth(newWidth, this.changeWidthDirection, false, false);
		}

		if (this.framesForGrounding > 0)
			this.framesForGrounding --;



	}

	/// <summary>
	/// Burning must be renewed every frame, because UpdateRedCounter clears redApplyed after each
	/// use.
	/// </summary>
	public void ActivateBurnThisFrame()
	{
		this.redApplyed = true;
	}

	public virtual void ResetRedStuff ()
	{
		this.SendMessageUpwards("Burning", 0, SendMessageOptions.DontRequireReceiver);
		this.redCounter = 0;
		this.redApplyed = false;
	}

	protected virtual bool CanBeBurnt()
	{
		return true;
	}

	/// <summary>
	/// While burnt this frame, the counter rises; otherwise, if CanBeBurnt, it falls back toward 0.
	/// The ratio sent as Burning runs from 0 to 1. With redKillTime 1 and 0.25 s frames, the fourth
	/// burnt frame reaches 1 and sends KillIt, and every further burnt frame sends KillIt again.
	/// </summary>
	public virtual void UpdateRedCounter()
	{
		if (this.redCounter > 0 && !this.redApplyed && CanBeBurnt ()) //se esta curando
		{
			this.redCounter -= Time.deltaTime;
			if(this.redCounter < 0)
			{
				this.redCounter = 0;
			}
			this.SendMessageUpwards("Burning", redCounter / physicsManager.redKillTime, SendMessageOptions.DontRequireReceiver);
			
		}
		else if (this.redApplyed) //me queman --> me muero
		{
			this.redCounter += Time.deltaTime;
			
			if( this.redCounter >= physicsManager.redKillTime)  //me he quemado-->me muero por fuego
			{
				this.redCounter = physicsManager.redKillTime;
				this.SendMessageUpwards("KillIt", Dying.Fire, SendMessageOptions.DontRequireReceiver);
			}
			this.redApplyed = false;
			this.SendMessageUpwards("Burning", redCounter / physicsManager.redKillTime, SendMessageOptions.DontRequireReceiver);
			
		}
	}

	#region Collision Functions

	/// <summary>
	/// Searches every VD_Physics in the scene and removes entries pointing at this body from all
	/// four directions. The j-- keeps the index valid after RemoveAt shifts the list, and only
	/// directions whose HasCollided is true are scanned.
	/// </summary>
	public void RemoveCollisionsWithThisObjectFromOtherObjects ()
	{
		//borro las referencias de mi antigua posición
		
		Object[] objects = FindObjectsOfType(typeof(VD_Physics));
		foreach(var o in objects)
		{
			VD_Physics p = (VD_Physics)o;
			
			if(p.collisionInfo != null)
			{
				if(p.collisionInfo.Floor != null && p.collisionInfo.Floor.HasCollided())
				{
					for (int j = 0; j < p.collisionInfo.Floor.collisionsWithObjects.Count; j++) 
					{
						if(p.collisionInfo.Floor.collisionsWithObjects[j].otherObject == this)
						{
							p.collisionInfo.Floor.collisionsWithObjects.RemoveAt(j);
							j--;
						}
					}
				}
				
				if(p.collisionInfo.Roof != null && p.collisionInfo.Roof.HasCollided())
				{
					for (int j = 0; j < p.collisionInfo.Roof.collisionsWithObjects.Count; j++) 
					{
						if(p.collisionInfo.Roof.collisionsWithObjects[j].otherObject == this)
						{	
							p.collisionInfo.Roof.collisionsWithObjects.RemoveAt(j);
							j--;
						}
					}
				}
				
				if(p.collisionInfo.Left != null && p.collisionInfo.Left.HasCollided())
				{
					for (int j = 0; j < p.collisionInfo.Left.collisionsWithObjects.Count; j++) 
					{
						if(p.collisionInfo.Left.collisionsWithObjects[j].otherObject == this)
						{
							p.collisionInfo.Left.collisionsWithObjects.RemoveAt(j);
							j--;
						}
					}
				}
				
				if(p.collisionInfo.Right != null && p.collisionInfo.Right.HasCollided())
				{
					for (int j = 0; j < p.collisionInfo.Right.collisionsWithObjects.Count; j++) 
					{
						if(p.collisionInfo.Right.collisionsWithObjects[j].otherObject == this)
						{
							p.collisionInfo.Right.collisionsWithObjects.RemoveAt(j);
							j--;
						}
					}
				}
			}


		}

	}

	/// <summary>
	/// Keeps the current z and does not update lastPosition, so the next UpdateControlVars sees the
	/// jump as movement.
	/// </summary>
	public virtual void SetPositionWithoutDetectingCollisions (Vector3 position)
	{		
        this.RemoveCollisionsWithThisObjectFromOtherObjects();

		this.isMoving = false;
		transform.position = new Vector3 (position.x, position.y, transform.position.z);

		this.CalculateCurrentTerrain ();

	}

	/// <summary>
	/// Compares by instance ID, skips null entries and stops at the first match.
	/// </summary>
	protected bool IsCollisionWithObject(VD_CollisionDirection colli, VD_Physics o)
	{
		bool isCollision = false;
		
		for(int i = 0; i < colli.collisionsWithObjects.Count && !isCollision; i++)
		{
			if(colli.collisionsWithObjects[i].otherObject != null)
			{
				isCollision = (colli.collisionsWithObjects[i].otherObject.GetInstanceID() == o.GetInstanceID());
			}
		}
		
		return isCollision;
		
	}
	public bool IsCollisionWithObject(Direction collisionDirection, VD_Physics o)
	{
        return IsCollisionWithObject (this.collisionInfo.GetCollisionDirection(collisionDirection), o);
	}

	

	
	public bool HasCollidedWithObject(VD_Physics o)
	{
		return  (IsCollisionWithObject (this.collisionInfo.Floor, o)) || (IsCollisionWithObject (this.collisionInfo.Roof, o)) || (IsCollisionWithObject (this.collisionInfo.Left, o)) || (IsCollisionWithObject (this.collisionInfo.Right, o));
	}
	

	

	

	

	/// <summary>
	/// Returns the y of the box bottom, for ordering bodies by how low they sit.
	/// </summary>
	public float CalculateCheckCollisionsOrder()
    {
        return this.GetBottomCenterPosition().y;
	}

    /// <summary>
    /// Adds straight to the velocity without ApplyMaxSpeed.
    /// </summary>
    public virtual void AddForce(Vector3 force)
    {
        this.velocity = this.velocity + force;
    }

	/// <summary>
	/// Dispatches by SendMessage on the collision colour. Black and NonTraspasableNonPaintable both
	/// send ApplyBlackEffect, and colours not listed send nothing.
	/// </summary>
	protected virtual void ApplyColorEffect(VD_Collision collision)
	{
        switch (collision.collisionColor)
        {
		case TerrainColor.Object: 
	        SendMessage("ApplyObjectEffect", collision, SendMessageOptions.DontRequireReceiver);
	        break;
        case TerrainColor.NonTraspasableNonPaintable: 
            SendMessage("ApplyBlackEffect", collision, SendMessageOptions.DontRequireReceiver); 
            break;
        case TerrainColor.Black: 
            SendMessage("ApplyBlackEffect", collision, SendMessageOptions.DontRequireReceiver); 
            break;
        case TerrainColor.Blue:
			SendMessage ("ApplyBlueEffect", collision, SendMessageOptions.DontRequireReceiver);
            break;

        case TerrainColor.Red: 
			SendMessage ("ApplyRedEffect", collision, SendMessageOptions.DontRequireReceiver);
            break;
        case TerrainColor.Green:
			SendMessage ("ApplyGreenEffect", collision, SendMessageOptions.DontRequireReceiver);
            break;
        case TerrainColor.Brown:
			SendMessage ("ApplyBrownEffect", collision, SendMessageOptions.DontRequireReceiver);
            break;
        case TerrainColor.White:
			SendMessage ("ApplyWhiteEffect", collision, SendMessageOptions.DontRequireReceiver);
            break;
        case TerrainColor.Yellow:
			SendMessage ("ApplyYellowEffect", collision, SendMessageOptions.DontRequireReceiver);
            break;
        }
    }

	/// <summary>
	/// Records the collision on this side and applies the effect of the returned collision. If the
	/// other body will not check collisions itself, the same contact is added to it in the opposite
	/// direction, so a resting body still learns it was touched.
	/// </summary>
	public void AddCollisionWithObject( Direction collisionDirection, VD_Physics otherObject)
	{
		this.ApplyColorEffect (collisionInfo.GetCollisionDirection (collisionDirection).AddCollision (TerrainColor.Object, otherObject));

        if (!otherObject.HasToCheckCollisions())
        {
            Direction opositeDir = Direction.Floor;
            
            switch(collisionDirection)
            {
                case Direction.Roof :       opositeDir = Direction.Floor; break;
                case Direction.Floor :      opositeDir = Direction.Roof;  break;
                case Direction.Left :       opositeDir = Direction.Right; break;
                case Direction.Right :      opositeDir = Direction.Left; break;
            }

            otherObject.AddCollisionWithObject(opositeDir, this);
        }
        

	}

	#endregion






}
