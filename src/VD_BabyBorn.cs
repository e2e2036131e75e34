/*
 * Drives the character's state logic and lays a trail of paint particles behind it. Each
 * UpdateState first calls SpawnParticles, then the base state update. SpawnParticles spaces
 * particles by time when the trail point is close to the last spawn, and fills the gap at fixed
 * steps when it has moved far. ChangeState sets each state's animation, effects and physics, and
 * sets a vertical offset for the trail point. It then hands the state to ChangeBaseState.
 * Initialize must run before Reset or any update, because it finds the particle node and the
 * darkness HUD that later code uses.
 */
using UnityEngine;

public class VD_BabyBorn : VD_LogicBorn
{
	/// <summary>
	/// Child node of the physics component, found in Initialize. Its world position is the raw
	/// origin of every trail particle.
	/// </summary>
	private VD_Node particlesNode;
	/// <summary>
	/// Position of the last spawned particle, or the current trail point while the character is
	/// still. The distance from it decides whether gaps get filled.
	/// </summary>
	private Vector3 lastParticlePosition;
	
	public float timeBetweenSpawnParticles = 0.03f; // About 33 particles per second
	public float maxDistanceSpawnParticles = 2f;
	public float particlesScale = 20.0f;
	public float particlesDisplacementYWhenJumping = 8f;
	public float transformDarknessSpeed = 1.0f;
	public int maxParticlesCreatedPerFrame = 3;
	
	private float currentTimeSinceLastSpawn = 0f;
	/// <summary>
	/// Added to y by GetParticlesCorrectedPosition. ChangeState sets it to a fraction of
	/// particlesDisplacementYWhenJumping: with 8 it is 3.2 at JumpStart, 6.4 when rising and 8 at
	/// the top.
	/// </summary>
	private float currentParticlesNodeDisplacementY = 0f;
	
	/// <summary>
	/// Spawning goes ahead only while the world's paint particle count is at most this value.
	/// </summary>
	public int maxNumberOfPaintParticlesToSpawnMore;

	private VD_HudFocusPointDarkness hudFocusDarkness;


	
	public override void Initialize()
	{
		base.Initialize();
		
		particlesNode = physicsComponent.GetComponentInChildren<VD_Node>();
		
		hudFocusDarkness = FindObjectOfType(typeof(VD_HudFocusPointDarkness)) as VD_HudFocusPointDarkness;
		
	}
	
	protected override void SpawnJumpParticles ()
	{
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		currentTimeSinceLastSpawn = 0f;
		
		currentParticlesNodeDisplacementY = 0f;
		
		// The displacement is zeroed first so this start point has no jump offset. The point is
		// built from the checkpoint respawn position plus the node's local offset, not from the
		// node's current world position.
		lastParticlePosition = GetParticlesCorrectedPosition(gameWorldManager.GetCurrentCheckPointRespawnPosition() + particlesNode.transform.localPosition);

		// Puts the collider height back to 30; DoTransform raises it to 48.
		physicsComponent.ChangeColliderHeight(30f, Direction.Roof, false);
	}
	
	protected override void SetAnimation (string animation, bool isLookingRight, bool reverseAnimation)
	{
		sprite.SetAnimation(animation,isLookingRight, reverseAnimation);
		// The aura sprite plays Idle whatever animation the body was given.
		bornAuraSprite.SetAnimation("Idle", isLookingRight,reverseAnimation);
	}
	
	public override void ResetLastParticlesPosition ()
	{
		lastParticlePosition = GetParticlesCorrectedPosition(particlesNode.transform.position);
	}
	
	Vector3 GetParticlesCorrectedPosition(Vector3 particlesPosition)
	{
		// Example: node at (5, 2, 1) while rising with offset 6.4 gives (5, 8.4, 1.05).
		return new Vector3(particlesPosition.x,particlesPosition.y+currentParticlesNodeDisplacementY,particlesPosition.z + 0.05f);
	}
	
	void SpawnOneParticle(Vector3 particlesPosition)
	{
		// Recorded even when the cap blocks the spawn, so gap filling restarts from here. The
		// timer resets only on a real spawn, so a blocked spawn is retried on the next frame.
		lastParticlePosition = particlesPosition;
		
		if(maxNumberOfPaintParticlesToSpawnMore >= gameWorldManager.GetNumberOfPaintParticles())
		{
			
			Quaternion rot;
			rot = Quaternion.Euler(new Vector3(0f,0f,Random.value*360));
			
			gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter,particlesPosition, rot, particlesScale, "EraseWhite");
			
			currentTimeSinceLastSpawn = 0f;
		}
	}
	
	void SpawnParticles()
	{
		currentTimeSinceLastSpawn += Time.deltaTime;
		
		Vector3 particlesPosition = GetParticlesCorrectedPosition(particlesNode.transform.position);
		
		// Should spawn?
		if(physicsComponent.GetLastMovement()!= Vector3.zero)
		{
			float dist = Vector3.Distance(lastParticlePosition,particlesPosition);
			
			//Is too far away
			if(dist > maxDistanceSpawnParticles)
			{
				Vector3 normalized = particlesPosition-lastParticlePosition;
				normalized.Normalize();
				
				float curDist = maxDistanceSpawnParticles;
				// A copy of the start point. Each step is measured from it, because
				// SpawnOneParticle overwrites lastParticlePosition on every call.
				Vector3 initialPosition = lastParticlePosition;
				
				int quantityInThisFrame = 0;
				while (curDist < dist && quantityInThisFrame<maxParticlesCreatedPerFrame)
				{					
					SpawnOneParticle(initialPosition + normalized*curDist);	// No time between spawns!
					curDist += maxDistanceSpawnParticles;	
					quantityInThisFrame++;
				}
				
				SpawnOneParticle(particlesPosition);
			}
			else if(currentTimeSinceLastSpawn >= timeBetweenSpawnParticles)
			{				
				SpawnOneParticle(particlesPosition);
			}
		}
		else
		{
			lastParticlePosition = particlesPosition;
		}
	}
	
	/// <summary>
	/// In Idle the blink countdown is decremented; it is reset in ChangeState(Idle). A Sneeze
	/// result from UpdateIdle is mapped to Idle here, so this path never enters Sneeze.
	/// </summary>
	protected override LogicState UpdateNormalIdle()
	{
		LogicState returnValue = UpdateIdle();
		
		switch(returnValue)
		{
			case LogicState.Idle:
				
				currentTimeBetweenLinksLeft -= Time.deltaTime;
				
				if(currentTimeBetweenLinksLeft<=0)
				{
					return LogicState.IdleBlink;					
				}
				
				break;
				
			case LogicState.Sneeze:
				return LogicState.Idle;
		}
		
		return returnValue;
	}
	
	protected override LogicState UpdateState()
	{
		SpawnParticles();
		
		return base.UpdateState();
			
	}

	/// <summary>
	/// Redirect cases such as TeleportDisappear call ChangeState again. The inner call runs
	/// ChangeBaseState with its own target, and then the outer one runs it with the original state.
	/// So ChangeBaseState gets two calls, the last one with the original state.
	/// </summary>
	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
			case LogicState.JumpStart:
				gameWorldManager.PlayFx("Born_Salto",GetFxGameObject(), true);	
				SetAnimation("JumpStart",physicsComponent.isLookingRight);
				physicsComponent.Jump();
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping * 0.4f;
				break;
		
			case LogicState.JumpRising:
				// The jump effect plays here only when the previous state was StickedLoop or
				// StickedStart.
				if(currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
					gameWorldManager.PlayFx("Born_Salto",GetFxGameObject(), true);	
				
				SetAnimation("JumpRising",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping * 0.8f;
				break;
				
			case LogicState.JumpTop:
				SetAnimation("JumpTop",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
				break;
				
			case LogicState.Bouncing:
				SetAnimation("JumpRising",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping*0.8f;
				break;
		
			case LogicState.Walk:
				SetAnimation("Walk",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
			case LogicState.WalkStart:
				SetAnimation("Walk",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
			case LogicState.IceWalkStart:
				SetAnimation("Walk",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
			case LogicState.WalkEnd:
				SetAnimation("Walk",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
				
			case LogicState.Turn:
		
				// Stores the facing before the turn. The turn animation is played toward the
				// opposite facing.
				lookingRightBeforeTurn = physicsComponent.isLookingRight;
				SetAnimation("Turn",!physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
			
			case LogicState.Idle:
				// Restarts the blink countdown that UpdateNormalIdle consumes.
				currentTimeBetweenLinksLeft = timeBetweenBlinks;
		
				ForceDirection(MoveDirection.Stop);
				
				SetAnimation("Idle",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
			
			case LogicState.IdleBlink:
				ForceDirection(MoveDirection.Stop);
				SetAnimation("IdleBlink",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
				
			case LogicState.IdleAfterBorder:
				ForceDirection(MoveDirection.Stop);
				SetAnimation("Idle",physicsComponent.isLookingRight);
				currentParticlesNodeDisplacementY = 0f;
				break;
			
			case LogicState.IdleBorder:
				// Facing here comes from which border the character is on, not from
				// isLookingRight.
				SetAnimation("Idle",physicsComponent.isAtBorderLeft);
				currentParticlesNodeDisplacementY = 0f;
				break;
			
			case LogicState.Landing:
			
				wasLookingRightWhenStartedLanding = physicsComponent.isLookingRight;
			
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping*0.2f;


				// The landing effect is skipped only when the floor collision hit terrain of Brown
				// color.
				if(!physicsComponent.collisionInfo.Floor.collisionWithTerrain.hasCollided ||
				   physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Brown)
					gameWorldManager.PlayFx("Born_Land",GetFxGameObject(), true);
			
				SetAnimation("Land",physicsComponent.isLookingRight);
				break;
				
			case LogicState.Fall:
			
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
				
				if(currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
					gameWorldManager.PlayFx("Born_Salto",GetFxGameObject(), true);
				
				SetAnimation("Fall",physicsComponent.isLookingRight);
				break;
				
			case LogicState.SlideLoop:
				currentParticlesNodeDisplacementY = 0f;
				
				SetAnimation("Walk",physicsComponent.isSlidingRight);
				
				// SlideStop faces the Idle animation in this stored direction.
				lastSlideLoopWasRight = physicsComponent.isSlidingRight;
				break;
				
			case LogicState.SlideStop:
				currentParticlesNodeDisplacementY = 0f;
				
				currentParticlesNodeDisplacementY = 0f;
				SetAnimation("Idle",lastSlideLoopWasRight);
				break;

			case LogicState.PushEnd:
				
				currentParticlesNodeDisplacementY = 0f;
				
				// The stop and input lock apply only on the ground; in the air the velocity is
				// left alone.
				if(physicsComponent.IsGrounded())
				{
					physicsComponent.DisableInputMovement();
						
					physicsComponent.SetVelocity(Vector3.zero);
				}
				
				SetAnimation("IdleBlink",pushStartLookingRight);
				
				break;
			case LogicState.PushStart:

				currentParticlesNodeDisplacementY = 0f;
				
				// The facing is captured once at PushStart and reused by PushLoop and PushEnd, so
				// turning mid-push doesn't flip the animation.
				pushStartLookingRight = physicsComponent.isLookingRight;
					
				SetAnimation("IdleBlink",pushStartLookingRight);
				break;
				
			case LogicState.PushLoop:
				currentParticlesNodeDisplacementY = 0f;
				
				SetAnimation("Walk",pushStartLookingRight);
				
				break;
				
			case LogicState.Die:

				currentParticlesNodeDisplacementY = 0f;
				
				// Particles are forced off the body before physics is disabled and gravity
				// switched off.
				physicsComponent.SetForceUnattachAllParticles(true);
				
				gameWorldManager.PlayFx("Born_Die",GetFxGameObject(), true);
				
				SetAnimation("Land",physicsComponent.isLookingRight);

				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.Disable();
				physicsComponent.affectedByGravity = false;
				canControl = false;
				
				break;
						
			case LogicState.LearnColor:
				currentParticlesNodeDisplacementY = 0f;
					
				SetAnimation("Blink",physicsComponent.isLookingRight);

				break;

			case LogicState.StoryTellingMode:
				currentParticlesNodeDisplacementY = 0f;
					
				SetAnimation("Idle",physicsComponent.isLookingRight);
				
				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.affectedByGravity = false;
				canControl = false;
				
				break;
				
			case LogicState.DieByFalling:
                   
                       currentParticlesNodeDisplacementY = 0f;
                       
				    break;
			
			case LogicState.StickedStart:
			
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
			
				timeSinceNotSticked = 0f;
			
				if(physicsComponent.isStickedToTop)
				{
					SetAnimation("JumpRising",true);
				}
				else if(physicsComponent.isStickedToLeft)
				{
					SetAnimation("JumpRising",true);
					ForceDirection(MoveDirection.Left);
				}
				else if(physicsComponent.isStickedToRight)					
				{
					SetAnimation("JumpRising",true);
					ForceDirection(MoveDirection.Right);
				}
				
				break;
				
			case LogicState.StickedLoop:
			
				currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
			
				timeSinceNotSticked = 0f;
				
				if(physicsComponent.isStickedToTop)
				{
					SetAnimation("JumpRising",true);
				}
				else if(physicsComponent.isStickedToLeft)
				{
					SetAnimation("JumpRising",true);
				}
				else if(physicsComponent.isStickedToRight)					
				{
					SetAnimation("JumpRising",true);
				}
				
				break;
			
			case LogicState.IceWalkLoop:
				currentParticlesNodeDisplacementY = 0f;
			
				SetAnimation("Walk",physicsComponent.isLookingRight);
				
				break;
				
			case LogicState.IceWalkEnd:
				currentParticlesNodeDisplacementY = 0f;
			
				SetAnimation("Blink",physicsComponent.isLookingRight);
				
				break;
			
			case LogicState.IceStopLoop:
				currentParticlesNodeDisplacementY = 0f;
			
				SetAnimation("Walk",physicsComponent.isLookingRight);
				
				break;
				
			case LogicState.IceStopEnd:
				currentParticlesNodeDisplacementY = 0f;
			
				SetAnimation("Idle",physicsComponent.isLookingRight);
				
				break;
					
			case LogicState.TeleportDisappear:
				
				// Each teleport and crash case clears its request flag, then redirects through
				// ChangeState to the state that does the real setup.
				doTeleportDisappear = false;
				
				ChangeState(LogicState.Fall);
				break;
				
			case LogicState.TeleportAppear:
				
				ChangeState(LogicState.JumpTop);
				break;
			
			case LogicState.TeleportAppearStart:
				doTeleportAppear = false;
				
				ChangeState(LogicState.JumpTop);
				break;
				
			case LogicState.Crash:
			
				nextLandIsCrash = false;
				
				SetCanControl(true);
				ChangeState(LogicState.Landing);
				break;
			case LogicState.DoTransform:
				Stop();
				SetCanControl(false);
				currentParticlesNodeDisplacementY = 0f;
				
				SetAnimation("Transform2",physicsComponent.isLookingRight);
				
				// The taller collider lasts until Reset sets it back to 30.
				physicsComponent.ChangeColliderHeight(48f, Direction.Roof, false);
				
				break;
			
			case LogicState.DoTransformStart:
				Stop();
				SetCanControl(false);
				// Input stays disabled from here until TransformDone. The darkness HUD must have
				// been found in Initialize, or these calls fail.
				inputManager.DisableControl();
				currentParticlesNodeDisplacementY = 0f;
				
				gameWorldManager.PlayFx("Born_Salto",GetFxGameObject(), true);
				
				SetAnimation("Look",physicsComponent.isLookingRight);
				ForceDirection(MoveDirection.Right);						
				
				hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness,
				                               new Vector2(0.55f,0.5f), -1f, 
				                               HudAlignment.BottomLeft,
				                               transformDarknessSpeed, 
				                               true, 
				                               new Vector3(1400.0f,1400.0f,1f), 
				                               new Vector3(10000,10000.0f,1f), 0.75f, 
				                               false);
				
				// The overlay is force-hidden first so that Show starts it from hidden.
				hudFocusDarkness.ForceHide();
				hudFocusDarkness.Show();

				break;
			
			case LogicState.TransformDone:
				currentParticlesNodeDisplacementY = 0f;
				inputManager.EnableControl();
				
				hudFocusDarkness.Hide();
								
				break;
				
			case LogicState.IdleCold:
							
			break;
			
		    case LogicState.IdleHot:
			

			break;
			
			case LogicState.Sneeze:
			
				doSneeze = false;
				// The sneeze cooldown restarts at its minimum each time a sneeze begins.
				currentTimeBetweenSneeze = minimumTimeBetweenSneeze;
			break;
			
			case LogicState.IdleToHot:
				
			break;
			
			case LogicState.HotToIdle:
				
			break;
			
			case LogicState.Look:
				doLookAnimation = false;
				ForceDirection(MoveDirection.Stop);
				SetAnimation("Look",physicsComponent.isLookingRight);
				
			break;
			
			default:
				// An unrecognized state is logged and still reaches ChangeBaseState below.
				Debug.Log("ERROR " + gameObject.name + " State not recognized! " + currentState);
				break;
		}
		
		
		ChangeBaseState(newState);
	}
	
}
