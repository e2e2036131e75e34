/*
 * Runs the Born as a state machine. Move, Jump and CancelBounce only store asks, and
 * UpdateBornMovements hands them to the physics and clears them, so each ask counts for one
 * hand-off. UpdateState picks the next state from the current one, from what the physics reports
 * and from one-shot flags set by the action methods. Most of its helpers start from the fixed
 * priority list in UpdateFree. ChangeState plays the matching animation on both the sprite and the
 * aura, sets up the physics and clears the flag that asked for the state. After the base update,
 * UpdateLogic moves the sprite and the aura.
 */
using UnityEngine;

/// <summary>
/// The Born, the character the player moves. Its children are BornPhysics (the body that walks, jumps, sticks and bounces),
/// BornSprite (its animations) and BornAura (the coloured aura around it).
/// Input only asks (Move, Jump, CancelBounce); UpdateBornMovements passes the asks to the physics once per frame,
/// and the states below follow what the physics did.
/// </summary>
public class VD_LogicBorn : VD_Logic
{
	/// <summary>
	/// Seconds of plain Idle before IdleBlink; it is copied into currentTimeBetweenLinksLeft each
	/// time Idle starts.
	/// </summary>
	public float timeBetweenBlinks = 3.0f;
	/// <summary>
	/// Seconds spent in IdleCold before a sneeze is asked; it is reloaded by Reset and each time
	/// Sneeze starts.
	/// </summary>
	public float minimumTimeBetweenSneeze = 6.0f;
	
	protected VD_PhysicsBorn physicsComponent;
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	protected VD_GraphicsSpriteWithMultipleAtlas bornAuraSprite;
	protected VD_InputManager inputManager;
	
	protected bool canControl;
	/// <summary>
	/// Counts down only in UpdateNormalIdle, so only while the state is Idle in a level that is
	/// neither hot nor cold.
	/// </summary>
	protected float currentTimeBetweenLinksLeft;
	protected float currentTimeBetweenSneeze;
	/// <summary>
	/// Time the physics has not reported sticking while the state is StickedStart or StickedLoop;
	/// it goes back to zero whenever sticking is seen again.
	/// </summary>
	protected float timeSinceNotSticked;
	/// <summary>
	/// Facings saved when Turn, Landing, SlideLoop and PushStart start, so a later change of facing
	/// can end those states or keep the animation on the same side.
	/// </summary>
	protected bool lookingRightBeforeTurn;
	protected bool wasLookingRightWhenStartedLanding;
	protected bool lastSlideLoopWasRight;
	protected bool pushStartLookingRight;
	
	/// <summary>
	/// One-shot flag: the next landing from the air becomes Crash instead of Landing; the Crash
	/// state clears it.
	/// </summary>
	protected bool nextLandIsCrash;
	protected bool doTeleportAppear;
	protected bool doTeleportDisappear;
	protected bool doLookAnimation;
	protected bool doSneeze;
	
	/// <summary>
	/// At 60 frames per second this grace period is about six frames.
	/// </summary>
	private const float timeUntilNotSticked = 0.1f;	// the physics can lose the sticking for a frame
	
	private VD_LogicBornAura aura;
	private VD_GraphicsDisplacementController graphicsDisplacementController;
	
	/// <summary>
	/// Asks from input, kept until UpdateBornMovements; hasTriedToJump is the jump result of the
	/// last hand-off and is what the states read.
	/// </summary>
	private MoveDirection nextMoveDirection;
	private bool tryJump;
	private bool hasTriedToJump;
	private bool cancelBounce;
	private bool allowMove;
	private bool allowJump;
	private bool autoMove;
	private MoveDirection autoMoveDirection;
	
	/// <summary>
	/// When false, KillIt does nothing and falling out of the terrain does not kill.
	/// </summary>
	private bool enableDie;
	private bool isDead;
	/// <summary>
	/// Keeps the return to the checkpoint to a single request per death; Reset clears it.
	/// </summary>
	private bool isReturningToLastCheckPoint;
	private bool isStoryTelling;
	private bool isGettingColor;
	private bool doTransform;
	/// <summary>
	/// Shared by both teleport asks, so the last DoTeleportAppear or DoTeleportDisappear call
	/// decides whether the effect plays.
	/// </summary>
	private bool playTeleportFx;
	
	public override void Initialize()
	{
		// The children are found by name, so BornPhysics, BornSprite and BornAura must be direct
		// children; the aura's sprite sits on the same object as its logic.
		physicsComponent = transform.FindChild("BornPhysics").GetComponent<VD_PhysicsBorn>();
		sprite = transform.FindChild("BornSprite").GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		aura = transform.FindChild("BornAura").GetComponent<VD_LogicBornAura>();
		bornAuraSprite = aura.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		
		base.Initialize();
		
		// The physics, the sprite and the aura are initialized with the Born
		for(int i = 0; i < transform.childCount; i++)
		{
			// Every child goes through the game world manager's initialization, not only the three
			// found above.
			gameWorldManager.SendMessageInitialize(transform.GetChild(i).gameObject);
		}
		
		// Created after the children are initialized, with the physics body it follows and the
		// sprite it moves.
		graphicsDisplacementController = new VD_GraphicsDisplacementController();
		graphicsDisplacementController.Initialize(physicsComponent, sprite);
	}
	
	/// <summary>
	/// Brings back a living, controllable Born with no pending asks or one-shot flags. The blink
	/// countdown is not set here; it is loaded when Idle starts.
	/// </summary>
	public override void Reset()
	{
		canControl = true;
		allowMove = true;
		allowJump = true;
		autoMove = false;
		enableDie = true;
		isDead = false;
		isReturningToLastCheckPoint = false;
		isStoryTelling = false;
		isGettingColor = false;
		doTransform = false;
		nextLandIsCrash = false;
		doTeleportAppear = false;
		doTeleportDisappear = false;
		doLookAnimation = false;
		doSneeze = false;
		currentTimeBetweenSneeze = minimumTimeBetweenSneeze;
		
		nextMoveDirection = MoveDirection.Stop;
		tryJump = false;
		hasTriedToJump = false;
		cancelBounce = false;
		
		// Undoes the gravity that Die and StoryTellingMode turn off and the terrain collisions
		// that SetIgnoreTerrainCollisions may have turned off.
		physicsComponent.affectedByGravity = true;
		physicsComponent.ignoreTerrainCollisions = false;
		
		graphicsDisplacementController.Reset();
		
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
	
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		// Runs after the base update, so the graphics follow the physics position reached in this
		// update.
		UpdateGraphicsPosition();
	}
	
	private void UpdateGraphicsPosition()
	{
		graphicsDisplacementController.UpdateDisplacement();
		// The aura follows the drawn sprite (after the displacement), not the physics body, plus
		// its own offset.
		aura.transform.position = sprite.transform.position + aura.auraDisplacement;
	}
	
	#region Gets
	
	public VD_PhysicsBorn GetBornPhysics()
	{
		return physicsComponent;
	}
	
	public VD_LogicBornAura GetAura()
	{
		return aura;
	}
	
	public VD_Terrain GetCurrentTerrain()
	{
		return physicsComponent.GetCurrentTerrain();
	}
	
	public Vector3 GetSpritePosition()
	{
		return sprite.transform.position;
	}
	
	public bool HasTriedToJump()
	{
		return hasTriedToJump;
	}
	
	public bool HasTriedToMove()
	{
		return physicsComponent.HasTriedToMove();
	}
	
	// The accelerometer keeps cancelling the bounce until the bounce is cancelled or the Born is on the floor without bouncing
	public bool AcelerometerCanResetCancelJump()
	{
		return physicsComponent.CancelledBounce() || (physicsComponent.IsGrounded() && !physicsComponent.isBouncing);
	}
	
	#endregion
	
	#region Control
	
	public void Move(MoveDirection direction)
	{
		// Ignored while moves are not allowed; if Move is called several times before the
		// hand-off, the last direction wins.
		if(allowMove)
		{
			nextMoveDirection = direction;
		}
	}
	
	public void Jump()
	{
		if(allowJump)
		{
			tryJump = true;
		}
	}
	
	public void CancelBounce()
	{
		// Not gated by the allow flags; canControl is checked only at the hand-off.
		cancelBounce = true;
	}
	
	// Looks to a side without moving
	public void ForceDirection(MoveDirection direction)
	{
		// A direction with zero speed turns the Born without moving it.
		physicsComponent.SetNextMovement(direction, 0f);
	}
	
	public void Stop()
	{
		// Clears both the stored ask and the physics movement, then drops only the horizontal
		// speed: a velocity of (3, -2, 0) becomes (0, -2, 0), so a fall goes on.
		nextMoveDirection = MoveDirection.Stop;
		physicsComponent.SetNextMovement(MoveDirection.Stop);
		
		Vector3 velocity = physicsComponent.GetVelocity();
		physicsComponent.SetVelocity(new Vector3(0f, velocity.y, velocity.z));
	}
	
	public void Paralize()
	{
		Stop();
		// Control stays off until SetCanControl(true), SetStoryTellingState(false), the end of
		// Crash or TeleportAppear, or Reset.
		canControl = false;
	}
	
	// Called once per frame after the input: the asks of this frame go to the physics
	public void UpdateBornMovements()
	{
		// True only when Jump was called since the last hand-off and control is on; tryJump is
		// cleared so one Jump call gives one jump ask.
		hasTriedToJump = tryJump && canControl;
		tryJump = false;
		
		// An automatic move wins over control, so it works even while control is off.
		if(autoMove)
		{
			physicsComponent.SetNextMovement(autoMoveDirection);
		}
		else if(canControl)
		{
			physicsComponent.SetNextMovement(nextMoveDirection);
		}
		else
		{
			physicsComponent.SetNextMovement(MoveDirection.Stop);
		}
		// Cleared after each hand-off: input has to call Move again before every hand-off to keep
		// moving.
		nextMoveDirection = MoveDirection.Stop;
		
		physicsComponent.SetCancelBounce(cancelBounce && canControl);
		cancelBounce = false;
	}
	
	public void SetCanControl(bool canControl)
	{
		this.canControl = canControl;
	}
	
	public void SetAllowMove(bool allowMove)
	{
		this.allowMove = allowMove;
	}
	
	public void SetAllowJump(bool allowJump)
	{
		this.allowJump = allowJump;
	}
	
	public void SetAutoMove(bool autoMove, MoveDirection autoMoveDirection)
	{
		this.autoMove = autoMove;
		this.autoMoveDirection = autoMoveDirection;
	}
	
	public void SetEnableDie(bool enableDie)
	{
		this.enableDie = enableDie;
	}
	
	public void SetIgnoreObjectCollisions(bool ignoreObjectCollisions)
	{
		physicsComponent.ignoreObjectCollisions = ignoreObjectCollisions;
	}
	
	public void SetIgnoreTerrainCollisions(bool ignoreTerrainCollisions)
	{
		physicsComponent.ignoreTerrainCollisions = ignoreTerrainCollisions;
	}
	
	// Where the Born is now and where it goes back when the level is reset
	public void SetInitialPosition(Vector3 position)
	{
		// Moves the body without collision checks and saves it as the place the level reset
		// returns to. Then it moves the graphics at once, so they do not stay at the old place
		// until the next update.
		physicsComponent.SetPositionWithoutDetectingCollisions(position);
		physicsComponent.SaveNewInitialTransform();
		UpdateGraphicsPosition();
	}
	
	#endregion
	
	#region Actions
	
	public void NextLandIsCrash()
	{
		nextLandIsCrash = true;
	}
	
	public void DoLookAnimation()
	{
		doLookAnimation = true;
	}
	
	public void DoTransform()
	{
		doTransform = true;
	}
	
	public void DoTeleportAppear(bool playFx)
	{
		doTeleportAppear = true;
		playTeleportFx = playFx;
	}
	
	public void DoTeleportDisappear(bool playFx)
	{
		doTeleportDisappear = true;
		playTeleportFx = playFx;
	}
	
	public void SetStoryTellingState(bool storyTelling, bool changeStateNow)
	{
		// Leaving storytelling gives back gravity and control at once. Entering takes them away
		// only when the StoryTellingMode state starts.
		isStoryTelling = storyTelling;
		
		if(!storyTelling)
		{
			physicsComponent.affectedByGravity = true;
			canControl = true;
		}
		
		if(changeStateNow)
		{
			// With changeStateNow false, the switch waits for UpdateState: UpdateFree returns
			// StoryTellingMode while the flag is on, and that state returns Fall once the flag is
			// off.
			ChangeState(storyTelling ? LogicState.StoryTellingMode : LogicState.Fall);
		}
	}
	
	public void SetGetColorState(bool getColor)
	{
		isGettingColor = getColor;
	}
	
	public override void KillIt(Dying wayToDie)
	{
		if(enableDie)
		{
			base.KillIt(wayToDie);
			// isDead makes UpdateFree return Die from the next state update on, whatever else is
			// going on.
			isDead = true;
		}
	}
	
	public void Burning(float perc)
	{
		// The manager turns the fraction into a colour; the sprite and the aura get the same one.
		Color burningColor = gameWorldManager.GetBurningColor(perc);
		sprite.SetColor(burningColor);
		aura.SetAuraBurningColor(burningColor);
	}
	
	// The Born leaves no paint particles behind (VD_BabyBorn does)
	public virtual void ResetLastParticlesPosition()
	{
	}
	
	protected virtual void SpawnJumpParticles()
	{
		// Spawned at the bottom centre of the body and sized by its width; subclasses may spawn
		// other particles.
		gameWorldManager.InitParticle(ParticleType.JumpStart, TextAnchor.LowerCenter, physicsComponent.GetBottomCenterPosition(), Quaternion.identity, physicsComponent.GetWidth());
	}
	
	#endregion
	
	#region States
	
	// States that come before anything the Born does by itself. Fall if it is on the air, Idle if it is free on the floor.
	private LogicState UpdateFree()
	{
		// The first check that holds wins: a dead Born that is also sticked to a wall gets Die. Of
		// these flags only doTransform is cleared here; the others are cleared when their state
		// starts in ChangeState.
		if(isDead)
		{
			return LogicState.Die;
		}
		// The physics reports how long the Born has been over no terrain; this death only happens
		// while dying is enabled.
		if(enableDie && physicsComponent.IsOverOutOfTerrainElapsedTime())
		{
			return LogicState.DieByFalling;
		}
		if(doTeleportDisappear)
		{
			return LogicState.TeleportDisappear;
		}
		if(doTeleportAppear)
		{
			return LogicState.TeleportAppearStart;
		}
		if(isStoryTelling)
		{
			return LogicState.StoryTellingMode;
		}
		if(isGettingColor)
		{
			return LogicState.LearnColor;
		}
		if(doTransform)
		{
			doTransform = false;
			return LogicState.DoTransformStart;
		}
		if(physicsComponent.IsStickedNotFloor())
		{
			return LogicState.StickedStart;
		}
		if(physicsComponent.IsSliding())
		{
			return LogicState.SlideLoop;
		}
		if(physicsComponent.IsOnAir())
		{
			return LogicState.Fall;
		}
		return LogicState.Idle;
	}
	
	// Next state of a Born on the air: airState while it keeps flying
	private LogicState UpdateOnAir(LogicState airState)
	{
		LogicState state = UpdateFree();
		
		// Idle from UpdateFree while on the air means the Born has just reached the floor.
		if(state == LogicState.Idle)
		{
			if(nextLandIsCrash)
			{
				return LogicState.Crash;
			}
			return LogicState.Landing;
		}
		if(state == LogicState.Fall)
		{
			// In god mode the Born flies while the jump is held
			if(hasTriedToJump && gameWorldManager.IsGodModeActivated())
			{
				physicsComponent.Jump();
			}
			// While the physics is bouncing, Bouncing wins over the air state asked for.
			if(physicsComponent.isBouncing)
			{
				return LogicState.Bouncing;
			}
			return airState;
		}
		return state;
	}
	
	// Next state of a Born on the floor: Idle if it does nothing
	private LogicState UpdateOnFloor()
	{
		// Checks on top of UpdateFree, in this order: jump, turn, push, walk (on ice or not),
		// sliding to a stop on ice, and then Idle.
		LogicState state = UpdateFree();
		
		if(state != LogicState.Idle)
		{
			return state;
		}
		if(hasTriedToJump)
		{
			return LogicState.JumpStart;
		}
		if(physicsComponent.HasChangedDirection())
		{
			return LogicState.Turn;
		}
		if(physicsComponent.isPushingSomething)
		{
			return LogicState.PushStart;
		}
		if(physicsComponent.HasTriedToMove())
		{
			return physicsComponent.IsOverIce() ? LogicState.IceWalkLoop : LogicState.Walk;
		}
		// On ice with no move ask but some horizontal speed left, the Born slides to a stop; once
		// the speed is zero it is Idle.
		if(physicsComponent.IsOverIce() && physicsComponent.GetVelocity().x != 0f)
		{
			return LogicState.IceStopLoop;
		}
		return LogicState.Idle;
	}
	
	protected LogicState UpdateIdle()
	{
		// Look, sneeze and border poses are chosen only when nothing else is going on.
		LogicState state = UpdateOnFloor();
		
		if(state == LogicState.Idle)
		{
			if(doLookAnimation)
			{
				return LogicState.Look;
			}
			if(doSneeze)
			{
				return LogicState.Sneeze;
			}
			if(physicsComponent.IsAtTerrainBorder())
			{
				return LogicState.IdleBorder;
			}
		}
		return state;
	}
	
	protected virtual LogicState UpdateNormalIdle()
	{
		LogicState returnValue = UpdateIdle();
		
		if(returnValue == LogicState.Idle)
		{
			// The level temperature wins over blinking: a hot level goes Idle, IdleToHot, IdleHot,
			// and a cold or very cold one goes to IdleCold.
			switch(gameWorldManager.GetLevelTemperature())
			{
				case LevelTemperature.Hot:
					return LogicState.IdleToHot;
					
				case LevelTemperature.Cold:
				case LevelTemperature.VeryCold:
					return LogicState.IdleCold;
			}
			
			currentTimeBetweenLinksLeft -= Time.deltaTime;
			
			// With timeBetweenBlinks at 3, after 3 seconds of Idle the Born blinks; IdleBlink then
			// goes back to Idle, which loads the 3 seconds again.
			if(currentTimeBetweenLinksLeft <= 0)
			{
				return LogicState.IdleBlink;
			}
		}
		return returnValue;
	}
	
	protected override LogicState UpdateState()
	{
		LogicState state;
		
		switch(currentState)
		{
			case LogicState.Idle:
				return UpdateNormalIdle();
				
			case LogicState.IdleBlink:
				state = UpdateIdle();
				// state is Idle when the blink animation ends, so the Born returns to Idle.
				if(state != LogicState.Idle || sprite.IsAnimationDone())
				{
					return state;
				}
				break;
				
			case LogicState.Look:
				// UpdateOnFloor rather than UpdateIdle, so another Look, sneeze or border pose
				// cannot be chosen while looking.
				state = UpdateOnFloor();
				if(state != LogicState.Idle || sprite.IsAnimationDone())
				{
					return state;
				}
				break;
				
			case LogicState.IdleBorder:
				return UpdateIdle();
				
			case LogicState.IdleCold:
				// The sneeze countdown only runs in IdleCold; doSneeze is then turned into Sneeze
				// by UpdateIdle.
				currentTimeBetweenSneeze -= Time.deltaTime;
				if(currentTimeBetweenSneeze <= 0)
				{
					doSneeze = true;
				}
				state = UpdateIdle();
				if(state != LogicState.Idle)
				{
					return state;
				}
				break;
				
			case LogicState.Sneeze:
				state = UpdateOnFloor();
				if(state != LogicState.Idle)
				{
					return state;
				}
				if(sprite.IsAnimationDone())
				{
					// Goes back to IdleCold directly, so a cold, idle Born sneezes once every
					// minimumTimeBetweenSneeze seconds.
					return LogicState.IdleCold;
				}
				break;
				
			case LogicState.IdleToHot:
				state = UpdateOnFloor();
				if(state != LogicState.Idle)
				{
					return state;
				}
				if(sprite.IsAnimationDone())
				{
					return LogicState.IdleHot;
				}
				break;
				
			case LogicState.IdleHot:
				state = UpdateIdle();
				if(state != LogicState.Idle)
				{
					return state;
				}
				break;
				
			case LogicState.Walk:
			case LogicState.IceWalkLoop:
			case LogicState.IceStopLoop:
				return UpdateOnFloor();
				
			case LogicState.Turn:
				// UpdateFree instead of UpdateOnFloor, so the direction change that started the
				// turn does not start it again.
				state = UpdateFree();
				if(state != LogicState.Idle)
				{
					return state;
				}
				if(hasTriedToJump)
				{
					return LogicState.JumpStart;
				}
				// Done, or turned back before ending
				if(sprite.IsAnimationDone() || physicsComponent.isLookingRight != lookingRightBeforeTurn)
				{
					return physicsComponent.HasTriedToMove() ? LogicState.Walk : LogicState.Idle;
				}
				break;
				
			case LogicState.PushStart:
			case LogicState.PushLoop:
				state = UpdateFree();
				if(state != LogicState.Idle)
				{
					return state;
				}
				if(hasTriedToJump)
				{
					return LogicState.JumpStart;
				}
				// The push ends when nothing is pushed or when the Born faces another way than
				// when the push started.
				if(!physicsComponent.isPushingSomething || physicsComponent.isLookingRight != pushStartLookingRight)
				{
					return LogicState.PushEnd;
				}
				// PushStart and PushLoop share this code, so the current state decides whether to
				// go to the loop.
				if(currentState == LogicState.PushStart && sprite.IsAnimationDone())
				{
					return LogicState.PushLoop;
				}
				break;
				
			case LogicState.PushEnd:
				state = UpdateFree();
				if(state != LogicState.Idle || sprite.IsAnimationDone())
				{
					// Every way out of PushEnd passes here, which gives back the input movement
					// that PushEnd took when it started on the floor.
					physicsComponent.EnableInputMovement();
					return state == LogicState.Idle ? UpdateOnFloor() : state;
				}
				break;
				
			case LogicState.SlideLoop:
				state = UpdateFree();
				if(state == LogicState.Idle)
				{
					// Any free state that is Idle means the slide is over, and SlideStop plays
					// first.
					return LogicState.SlideStop;
				}
				return state;
				
			case LogicState.SlideStop:
				state = UpdateFree();
				// A move ask ends the stop animation early.
				if(state != LogicState.Idle || sprite.IsAnimationDone() || physicsComponent.HasTriedToMove())
				{
					return state == LogicState.Idle ? UpdateOnFloor() : state;
				}
				break;
				
			case LogicState.JumpStart:
				// The jump was started in ChangeState; the state waits until the body is on the
				// air and spawns the particles once, on take-off.
				if(physicsComponent.IsOnAir())
				{
					SpawnJumpParticles();
					return UpdateOnAir(LogicState.JumpRising);
				}
				// Still on the floor and no longer jumping: the jump did not happen, so the floor
				// rules pick the next state.
				if(!physicsComponent.isJumping)
				{
					return UpdateOnFloor();
				}
				break;
				
			case LogicState.JumpRising:
				// Vertical speed reaching zero or less marks the top of the jump.
				if(physicsComponent.GetVelocity().y <= 0f)
				{
					return UpdateOnAir(LogicState.JumpTop);
				}
				return UpdateOnAir(LogicState.JumpRising);
				
			case LogicState.JumpTop:
				return UpdateOnAir(sprite.IsAnimationDone() ? LogicState.Fall : LogicState.JumpTop);
				
			case LogicState.Fall:
				return UpdateOnAir(LogicState.Fall);
				
			case LogicState.Bouncing:
				// While the physics is bouncing UpdateOnAir keeps Bouncing; when the bounce ends
				// the Born shows JumpTop.
				return UpdateOnAir(LogicState.JumpTop);
				
			case LogicState.Landing:
				state = UpdateFree();
				if(state != LogicState.Idle)
				{
					return state;
				}
				if(hasTriedToJump)
				{
					return LogicState.JumpStart;
				}
				// Turning during the landing starts Turn instead of waiting for the landing to
				// end.
				if(physicsComponent.isLookingRight != wasLookingRightWhenStartedLanding)
				{
					return LogicState.Turn;
				}
				if(sprite.IsAnimationDone() || physicsComponent.HasTriedToMove())
				{
					return UpdateOnFloor();
				}
				break;
				
			case LogicState.Crash:
				state = UpdateFree();
				if(state != LogicState.Idle)
				{
					return state;
				}
				if(sprite.IsAnimationDone())
				{
					// Control comes back when the crash animation ends.
					SetCanControl(true);
					return LogicState.Idle;
				}
				break;
				
			case LogicState.StickedStart:
			case LogicState.StickedLoop:
				state = UpdateFree();
				// StickedStart from UpdateFree means the physics still reports sticking.
				if(state == LogicState.StickedStart)
				{
					timeSinceNotSticked = 0f;
					if(hasTriedToJump)
					{
						physicsComponent.UnStick();
						// The state after unsticking depends on whether the physics started a
						// jump.
						return physicsComponent.isJumping ? LogicState.JumpRising : LogicState.Fall;
					}
					if(currentState == LogicState.StickedStart && sprite.IsAnimationDone())
					{
						return LogicState.StickedLoop;
					}
					break;
				}
				// Sticking lost: the state waits timeUntilNotSticked before leaving, while any
				// other state from UpdateFree is taken at once.
				if(state == LogicState.Fall || state == LogicState.Idle)
				{
					timeSinceNotSticked += Time.deltaTime;
					if(timeSinceNotSticked < timeUntilNotSticked)
					{
						break;
					}
					return UpdateOnAir(LogicState.Fall);
				}
				return state;
				
			case LogicState.Die:
				// Waits for the death animation; the flag asks for the checkpoint only once. A
				// fall death asks at once.
				if(!isReturningToLastCheckPoint && sprite.IsAnimationDone())
				{
					isReturningToLastCheckPoint = true;
					gameWorldManager.ResetAndReturnToLastCheckPoint(true);
				}
				break;
				
			case LogicState.DieByFalling:
				if(!isReturningToLastCheckPoint)
				{
					isReturningToLastCheckPoint = true;
					gameWorldManager.ResetAndReturnToLastCheckPoint(true);
				}
				break;
				
			case LogicState.LearnColor:
				if(!isGettingColor)
				{
					// Left only when SetGetColorState(false) is called.
					return LogicState.Idle;
				}
				break;
				
			case LogicState.StoryTellingMode:
				if(!isStoryTelling)
				{
					return LogicState.Fall;
				}
				break;
				
			case LogicState.TeleportDisappear:
				// Gone until the next level is loaded
				if(sprite.IsAnimationDone())
				{
					// The state is never left from here.
					sprite.Disable();
				}
				break;
				
			case LogicState.TeleportAppearStart:
				if(sprite.IsAnimationDone())
				{
					return LogicState.TeleportAppear;
				}
				break;
				
			case LogicState.TeleportAppear:
				if(sprite.IsAnimationDone())
				{
					// The end of the appearance gives back gravity and control, and the Born
					// starts falling.
					physicsComponent.SetGravityTemporarilyDisactivated(false);
					canControl = true;
					return LogicState.Fall;
				}
				break;
				
			case LogicState.DoTransformStart:
				if(sprite.IsAnimationDone())
				{
					return LogicState.DoTransform;
				}
				break;
				
			case LogicState.DoTransform:
				if(sprite.IsAnimationDone())
				{
					return LogicState.TransformDone;
				}
				break;
				
			case LogicState.TransformDone:
				// The trigger that asked for the transformation replaces the Born now
				break;
		}
		
		// No rule applied: the state stays as it is.
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		// Facing is read once, before any step below can change it.
		bool isLookingRight = physicsComponent.isLookingRight;
		
		switch(newState)
		{
			case LogicState.Idle:
				currentTimeBetweenLinksLeft = timeBetweenBlinks;
				// Zero-speed stop: the Born keeps its facing.
				ForceDirection(MoveDirection.Stop);
				SetAnimation("Idle", isLookingRight);
				break;
				
			case LogicState.IdleBlink:
				SetAnimation("IdleBlink", isLookingRight);
				break;
				
			case LogicState.IdleBorder:
				// The border flag is passed as the facing, so the Born faces right at a left
				// border.
				SetAnimation("IdleBorder", physicsComponent.isAtBorderLeft);
				break;
				
			case LogicState.Look:
				doLookAnimation = false;
				ForceDirection(MoveDirection.Stop);
				SetAnimation("Look", isLookingRight);
				break;
				
			case LogicState.IdleCold:
				SetAnimation("IdleCold", isLookingRight);
				break;
				
			case LogicState.Sneeze:
				doSneeze = false;
				currentTimeBetweenSneeze = minimumTimeBetweenSneeze;
				SetAnimation("Sneeze", isLookingRight);
				break;
				
			case LogicState.IdleToHot:
				SetAnimation("IdleToHot", isLookingRight);
				break;
				
			case LogicState.IdleHot:
				SetAnimation("IdleHot", isLookingRight);
				break;
				
			case LogicState.Walk:
				SetAnimation("Walk", isLookingRight);
				break;
				
			case LogicState.IceWalkLoop:
				SetAnimation("IceWalkLoop", isLookingRight);
				break;
				
			case LogicState.IceStopLoop:
				SetAnimation("IceStopLoop", isLookingRight);
				break;
				
			case LogicState.Turn:
				lookingRightBeforeTurn = isLookingRight;
				// The turn animation is played facing the other way.
				SetAnimation("Turn", !isLookingRight);
				break;
				
			case LogicState.PushStart:
				pushStartLookingRight = isLookingRight;
				// The facing at the start of the push is kept for the loop and the end.
				SetAnimation("PushStart", pushStartLookingRight);
				break;
				
			case LogicState.PushLoop:
				SetAnimation("PushLoop", pushStartLookingRight);
				break;
				
			case LogicState.PushEnd:
				if(physicsComponent.IsGrounded())
				{
					// On the floor the Born is stopped and its input movement is held until
					// PushEnd is left.
					physicsComponent.DisableInputMovement();
					physicsComponent.SetVelocity(Vector3.zero);
				}
				SetAnimation("PushEnd", pushStartLookingRight);
				break;
				
			case LogicState.SlideLoop:
				// Saved so SlideStop plays on the same side as the slide.
				lastSlideLoopWasRight = physicsComponent.isSlidingRight;
				SetAnimation("SlideLoop", lastSlideLoopWasRight);
				break;
				
			case LogicState.SlideStop:
				SetAnimation("SlideStop", lastSlideLoopWasRight);
				break;
				
			case LogicState.JumpStart:
				gameWorldManager.PlayFx("Born_Salto", GetFxGameObject(), true);
				SetAnimation("JumpStart", isLookingRight);
				// The physics jump starts together with the animation; JumpStart waits for its
				// result.
				physicsComponent.Jump();
				break;
				
			case LogicState.JumpRising:
				// A jump off a wall skips JumpStart, so its sound is played here.
				if(currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
				{
					gameWorldManager.PlayFx("Born_Salto", GetFxGameObject(), true);
				}
				SetAnimation("JumpRising", isLookingRight);
				break;
				
			case LogicState.JumpTop:
				SetAnimation("JumpTop", isLookingRight);
				break;
				
			case LogicState.Fall:
				SetAnimation("Fall", isLookingRight);
				break;
				
			case LogicState.Bouncing:
				SetAnimation("Bouncing", isLookingRight);
				break;
				
			case LogicState.Landing:
				wasLookingRightWhenStartedLanding = isLookingRight;
				// The landing sound plays unless the Born lands on brown terrain.
				if(!physicsComponent.collisionInfo.Floor.collisionWithTerrain.hasCollided ||
				   physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Brown)
				{
					gameWorldManager.PlayFx("Born_Land", GetFxGameObject(), true);
				}
				SetAnimation("Land", isLookingRight);
				break;
				
			case LogicState.Crash:
				nextLandIsCrash = false;
				gameWorldManager.PlayFx("Born_Land", GetFxGameObject(), true);
				Stop();
				SetAnimation("Crash", isLookingRight);
				break;
				
			case LogicState.StickedStart:
				timeSinceNotSticked = 0f;
				SetAnimation("StickedStart", isLookingRight);
				break;
				
			case LogicState.StickedLoop:
				timeSinceNotSticked = 0f;
				SetAnimation("StickedLoop", isLookingRight);
				break;
				
			case LogicState.Die:
				// A dead Born drops what it carries, stops, leaves the physics and gravity and
				// loses control; Reset gives back gravity and control.
				physicsComponent.SetForceUnattachAllParticles(true);
				gameWorldManager.PlayFx("Born_Die", GetFxGameObject(), true);
				SetAnimation("Die", isLookingRight);
				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.Disable();
				physicsComponent.affectedByGravity = false;
				canControl = false;
				break;
				
			case LogicState.DieByFalling:
				canControl = false;
				break;
				
			case LogicState.LearnColor:
				Stop();
				SetAnimation("LearnColor", isLookingRight);
				break;
				
			case LogicState.StoryTellingMode:
				SetAnimation("Idle", isLookingRight);
				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.affectedByGravity = false;
				canControl = false;
				break;
				
			case LogicState.TeleportDisappear:
				doTeleportDisappear = false;
				StartTeleport();
				SetAnimation("TeleportDisappear", isLookingRight);
				break;
				
			case LogicState.TeleportAppearStart:
				doTeleportAppear = false;
				StartTeleport();
				SetAnimation("TeleportAppearStart", isLookingRight);
				break;
				
			case LogicState.TeleportAppear:
				SetAnimation("TeleportAppear", isLookingRight);
				break;
				
			case LogicState.DoTransformStart:
				Stop();
				SetCanControl(false);
				// Input stays off until TransformDone.
				inputManager.DisableControl();
				SetAnimation("Look", isLookingRight);
				break;
				
			case LogicState.DoTransform:
				SetAnimation("Transform", isLookingRight);
				break;
				
			case LogicState.TransformDone:
				inputManager.EnableControl();
				break;
		}
		
		// The base change comes last, so during the switch currentState is still the old state, as
		// the JumpRising case needs.
		ChangeBaseState(newState);
	}
	
	// The Born stays still on the air while it teleports
	private void StartTeleport()
	{
		// Stops the Born, takes control and holds gravity off until TeleportAppear ends.
		Stop();
		canControl = false;
		physicsComponent.SetGravityTemporarilyDisactivated(true);
		
		if(playTeleportFx)
		{
			gameWorldManager.PlayFx("Teleport", GetFxGameObject(), true);
		}
	}
	
	protected void ChangeBaseState(LogicState newState)
	{
		// Lets a subclass that overrides ChangeState change the base state without running this
		// class's switch.
		base.ChangeState(newState);
	}
	
	protected void SetAnimation(string animation, bool isLookingRight)
	{
		SetAnimation(animation, isLookingRight, false);
	}
	
	protected virtual void SetAnimation(string animation, bool isLookingRight, bool reverseAnimation)
	{
		// The sprite and the aura always get the same animation, so they stay in step.
		sprite.SetAnimation(animation, isLookingRight, reverseAnimation);
		bornAuraSprite.SetAnimation(animation, isLookingRight, reverseAnimation);
	}
	
	#endregion
}
