/*
 * Runs a ground-crawling enemy as a state machine that is checked once per update. UpdateState
 * reads the physics component, the sprite's animation progress and the Born object's position,
 * then returns the next LogicState. ChangeState runs the entry actions for a state (animation,
 * sounds, facing, chase rectangle) before handing over to the base class. Walking follows a
 * VD_Patrol, and the body only advances during a window of walk frames. When the Born comes inside
 * a facing-dependent rectangle, the walk becomes a chase in a fixed direction, which ends on a
 * timeout, a border, a crash or a direction change. Death, sticking, sliding, falling and bouncing
 * are checked ahead of the other transitions.
 */
using UnityEngine;

public class VD_LogicCrawlaggar : VD_LogicWithGraphicsDisplacementController {
	
	/* ========================   PUBLIC   ================================= */
	
	public float chaseRangeFrontWhenChasing			= 300.0f;
	/// <summary>
	/// Front reach of the chase rectangle while walking or idle. From WalkToChase, TurnToChase,
	/// Chase and IceChase on, the chasing reach above replaces it, so a target already chased is
	/// followed farther than the distance at which it is first noticed.
	/// </summary>
	public float chaseRangeFrontWhenWalking			= 200.0f;
	/// <summary>
	/// Height of the chase rectangle. Its offset has a y of 0, so it only shifts along x.
	/// </summary>
	public float chaseVisualHeightRange 			= 100.0f;
	/// <summary>
	/// Speed handed to Move during the walk-frame window. Outside that window the walk requests
	/// speed 0.
	/// </summary>
	public float walkSpeed							= 0.5f;
	public float chaseSpeed							= 1.0f;
	/// <summary>
	/// Together with minMovingWalkFrame, this bounds the inclusive range of sprite frames in which
	/// the walk advances. With min 0 and max 3, the body moves on frames 0 to 3 and holds still on
	/// the others, so motion comes in steps tied to the animation.
	/// </summary>
	public int maxMovingWalkFrame					= 3;
	/// <summary>
	/// Number of paint particles spawned on each Disactivated update while respawnWhenDead is set.
	/// </summary>
	public int numRespawnWhenDeadParticles			= 3;
	/// <summary>
	/// Fraction of the body's width and height over which each particle is scattered around the
	/// body centre.
	/// </summary>
	public float respawnWhenDeadPositionVariationPerc= 0.5f;
	/// <summary>
	/// Particle size is width*sizePerc*(1+sizeVariationPerc), with no random part. For a width of
	/// 40 it is 20+6 = 26.
	/// </summary>
	public float sizePerc							= 0.5f;
	public float sizeVariationPerc					= 0.3f;
	/// <summary>
	/// Seconds, accumulated from Time.deltaTime, that the target must stay out of range before a
	/// chase counts as lost.
	/// </summary>
	public float timeUntilStopChasing				= 0.5f;
	/// <summary>
	/// Depth given to the sprite in Initialize. The respawn particles use the value below it
	/// instead.
	/// </summary>
	public float zPosition							= -6.0f;
	public float zPositionRespawnWhenDeadParticles	= -6.1f;
	
	/// <summary>
	/// Side that LateReset sticks the body to when the initial state is one of the four sticked
	/// states.
	/// </summary>
	public Direction stickedStartDirection			= Direction.Roof;
	/// <summary>
	/// Number of UpdateLogic calls after Reset before DoWalkMovement starts moving.
	/// </summary>
	public int framesToStartMoving					= 2;
	
	protected VD_PhysicsCharacter physicsComponent;
	protected VD_GameCamera gameCamera;
	protected VD_ScreenManager screenManager;
	protected VD_PhysicsManager physicsManager;
	protected VD_InputManager inputManager;
	protected VD_Patrol patrol;
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	
	/// <summary>
	/// Reach of the chase rectangle behind the enemy. It has no default other than 0.
	/// </summary>
	public float chaseRangeBack;
	protected bool isDead;
	protected bool isBurning;
	public int minMovingWalkFrame;
	/// <summary>
	/// Chosen when a chase begins, by SetChasingDirection or LateReset. ChasePrey keeps using it,
	/// so the chase does not follow the Born if it passes behind.
	/// </summary>
	private MoveDirection chasingDirection;
	/// <summary>
	/// Written by the floor probe in UpdateIsAtBorder. Both flags are cleared when the body is off
	/// readable terrain or its physics is disabled.
	/// </summary>
	protected bool isAtBorderLeft;
	protected bool isAtBorderRight;
	/// <summary>
	/// Stored when a chase exits to LosingTargetScream, or cleared on a crash exit.
	/// LosingTargetToWalk turns the enemy around when it is true.
	/// </summary>
	private bool hadCrashedOrFoundBorderBeforeLosingTarget;
	private bool hasBeenChasing;
	
	public bool respawnWhenDead;
	/// <summary>
	/// Part of the condition that drops Walk into Idle. Reset clears it.
	/// </summary>
	private bool hasBeenOnIdle;
	/// <summary>
	/// Makes the walk sound play once per pass through the moving walk frames. It is cleared
	/// whenever the frame leaves the window.
	/// </summary>
	private bool hasPlayedWalkFxThisCycle;
	/// <summary>
	/// Grows while the target is out of range and is clamped at timeUntilStopChasing. It is zeroed
	/// while the target is in range and on entering Chase or IceChase.
	/// </summary>
	private float currentTimeSinceLostTarget;
	/// <summary>
	/// Rebuilt on state entries from the current facing and the chasing or walking reach.
	/// IsInChaseRange tests the Born against it.
	/// </summary>
	protected VD_Quad chaseRangeQuad;
	private int currentFramesToStartMoving;
	
	/// <summary>
	/// Caches the child components and finds the scene managers by type, then moves the sprite to
	/// zPosition before base.Initialize. A sprite component must exist among the children, or the
	/// position write throws.
	/// </summary>
	public override  void Initialize() {
		physicsComponent = (VD_PhysicsCharacter)GetComponentInChildren(typeof(VD_PhysicsCharacter));
		inputManager = (VD_InputManager)GameObject.FindObjectOfType(typeof(VD_InputManager));
		screenManager = (VD_ScreenManager)GameObject.FindObjectOfType (typeof(VD_ScreenManager));
		gameCamera =  (VD_GameCamera) GameObject.FindObjectOfType (typeof(VD_GameCamera));
		physicsManager =  (VD_PhysicsManager) GameObject.FindObjectOfType (typeof(VD_PhysicsManager));
		patrol = (VD_Patrol)GetComponentInChildren(typeof(VD_Patrol));
		sprite = transform.GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		base.Initialize();
	}
	/// <summary>
	/// Re-enables the sprite and physics that the death and Disactivated entries turn off, and
	/// stops a chase sound that may still be playing. It then clears the walk, border and chase
	/// flags. base.Reset runs before patrol.Reset. The start-up delay is then restored and
	/// SetRandomFrame is called on the sprite.
	/// </summary>
	public override void Reset(){
		sprite.Enable();
		physicsComponent.Enable();
		gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
		hasPlayedWalkFxThisCycle = false;
		hadCrashedOrFoundBorderBeforeLosingTarget = false;
		isAtBorderLeft = false;
		isAtBorderRight = false;
		hasBeenChasing = false;
		isDead = false;
		hasBeenOnIdle = false;
		base.Reset();
		patrol.Reset();
		currentFramesToStartMoving = framesToStartMoving;
		sprite.SetRandomFrame();
	}
	/// <summary>
	/// For the four sticked initial states, it probes the terrain, sticks the body to
	/// stickedStartDirection and re-runs ChangeState on currentState. That entry code disables
	/// physics and picks the glue animation from the sticked sides, which are only known after
	/// SetSticked. A Chase start takes chasingDirection from the facing, because the ChangeState
	/// entry for Chase does not set it and ChasePrey depends on it.
	/// </summary>
	public void LateReset(){
		switch(initialState){
		case LogicState.StickedLoopMorphed:
			physicsComponent.CheckCollisionsWithTerrain();
			physicsComponent.SetSticked(stickedStartDirection,true);
			ChangeState(currentState);
			break;
		case LogicState.StickedLoopUnmorphed:
			physicsComponent.CheckCollisionsWithTerrain();
			physicsComponent.SetSticked(stickedStartDirection,true);
			ChangeState(currentState);
			break;
		case LogicState.StickedStartMorphed:
			physicsComponent.CheckCollisionsWithTerrain();
			physicsComponent.SetSticked(stickedStartDirection,true);
			ChangeState(currentState);
			break;
		case LogicState.StickedStartUnmorphed:
			physicsComponent.CheckCollisionsWithTerrain();
			physicsComponent.SetSticked(stickedStartDirection,true);
			ChangeState(currentState);
			break;
		case LogicState.Chase:
			if(physicsComponent.isLookingRight){
				chasingDirection = MoveDirection.Right;
			}else{
				chasingDirection = MoveDirection.Left;
			}
			break;
		}
	}
	
	public override void Pause(){
		sprite.Pause();
		base.Pause();
	}
	public override void Unpause(){
		sprite.Unpause();
		base.Unpause();
	}
	
	/// <summary>
	/// Builds a rectangle reaching frontDistance ahead and chaseRangeBack behind. The x offset
	/// (front-back)/2 and width back+front place its edges at -back and +front around the offset's
	/// origin, mirrored when facing left. For example, facing right with back 50 and front 300
	/// gives offset 125 and width 350, spanning -50 to 300.
	/// </summary>
	private VD_Quad RecalculateChaseRangeQuad(bool chasing){
		VD_Quad quad;
		float frontDistance;
		if(chasing){
			frontDistance = chaseRangeFrontWhenChasing;
		}else{
			frontDistance = chaseRangeFrontWhenWalking;
		}
	
		if(physicsComponent.isLookingRight){
			quad = new VD_Quad(new Vector3((-chaseRangeBack+frontDistance)*0.5f,0,0),chaseRangeBack+frontDistance,chaseVisualHeightRange);
		}else{
			quad = new VD_Quad(new Vector3((chaseRangeBack-frontDistance)*0.5f,0,0),chaseRangeBack+frontDistance,chaseVisualHeightRange);		
		}
		return quad;
	}
	/// <summary>
	/// Only sets the flag. The next UpdateState sees isDead and picks DieMorphed or DieUnmorphed
	/// depending on the current state.
	/// </summary>
	public void ActivateDieState(){
		isDead = true;
	}
	/// <summary>
	/// The base kill runs first, then the flag is set.
	/// </summary>
	public override void KillIt(Dying wayToDie){
		base.KillIt(wayToDie);
		ActivateDieState();	
	}
	/// <summary>
	/// Probes the floor half a body width ahead in the facing direction to learn whether the body
	/// stands at a left or right edge.
	/// </summary>
	protected void UpdateIsAtBorder(){
		if(physicsComponent.IsOnReadedTerrain() && physicsComponent.IsEnabled()){
			bool isOnFloor;
			bool notOnSlippingTerrainForThisState;
			TerrainColor terrainColor;
			float angle;
			int collisionX;
			int collisionY;
			Vector2 terrainNormal;
			bool foundFloor;
			
			int subpixelOffsetX;
			// Half the body width is converted to terrain pixels and signed by facing. The cast
			// truncates before the halving. For example, width 20 and factor 0.5 give 10, then 5,
			// or -5 when facing left.
			if(physicsComponent.isLookingRight){
				subpixelOffsetX = (int) (physicsComponent.quad.width*physicsComponent.GetCurrentTerrain().worldToTerrainPixelFactor.x)/2;
			}else{
				subpixelOffsetX = (int) (-physicsComponent.quad.width*physicsComponent.GetCurrentTerrain().worldToTerrainPixelFactor.x)/2;
			}
			
			// The probe spans twice the body width, starting at the current terrain row and one
			// row below. Only the two border outputs are kept, written straight into the fields;
			// the other outputs are discarded locals.
			physicsComponent.GetCurrentTerrain().CheckFloor( (int) physicsComponent.GetCurrentTerrainPixel().x + subpixelOffsetX, 
			                                                 (int) physicsComponent.GetCurrentTerrainPixel().y,
			                                                 (int) physicsComponent.GetCurrentTerrainPixel().y - 1,
			                                                 physicsComponent.quad.width*2, 
			                                                 physicsComponent.quad.height, 
			                                                 !physicsComponent.IsOnAir(),
			                                                 physicsManager.maxAngleHeight,
			                                                 out terrainColor, 
			                                                 out angle, 
			                                                 out collisionX, 
			                                                 out collisionY,
			                                                 out isAtBorderLeft,
			                                                 out isAtBorderRight,
			                                                 out terrainNormal,
			                                                 out isOnFloor,
			                                                 out foundFloor
			);
			
		}else{
			isAtBorderLeft = false;
			isAtBorderRight = false;
		}
		
	}
	protected bool CheckIfBorder(){
		return (physicsComponent.IsOnPhysicsTerrain() &&
		        (isAtBorderLeft && physicsComponent.isLookingRight) || 
		        (isAtBorderRight && !physicsComponent.isLookingRight)); 
	}
	protected bool CheckIfBackBorder(){
		return (physicsComponent.IsOnPhysicsTerrain() &&
		        (isAtBorderRight && physicsComponent.isLookingRight) || 
		        (isAtBorderLeft && !physicsComponent.isLookingRight)); 
	}
	/// <summary>
	/// On a border reported by CheckIfBorder, cancels horizontal motion.
	/// </summary>
	protected void StopIfBorder(){
		if(CheckIfBorder()){
			StopMovement();
		}
	}
	protected void StopIfBackBorder(){
		if(CheckIfBackBorder()){
			StopMovement();
		}
	}
	
	/// <summary>
	/// Zeroes only the x velocity, so falling is kept, and replaces the pending movement request
	/// with Stop.
	/// </summary>
	protected void StopMovement(){
		Vector3 velocity = physicsComponent.GetVelocity();
		physicsComponent.SetVelocity(new Vector3(0,velocity.y,velocity.z));
		Move(MoveDirection.Stop,0);
	}
	
	/// <summary>
	/// Reports a crash when a move was attempted, the terrain did not change this frame, and the
	/// side being faced touches static terrain at an angle that is not under the maximum terrain
	/// angle. crashColor holds the colour from the last IsConnectedToStatic call evaluated. It
	/// stays Black when the short-circuit skips both calls.
	/// </summary>
	private bool CheckIfCrash(out TerrainColor crashColor){
		crashColor = TerrainColor.Black;
		return (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedTerrainThisFrame() && ((physicsComponent.IsConnectedToStatic(Direction.Left, out crashColor) && !physicsComponent.isLookingRight && !physicsComponent.IsCollisionWithLessthanMaxTerrainAngle(Direction.Left)) || (physicsComponent.IsConnectedToStatic(Direction.Right, out crashColor) && physicsComponent.isLookingRight && !physicsComponent.IsCollisionWithLessthanMaxTerrainAngle(Direction.Right))));
	}
	
	/// <summary>
	/// Overridable hook for the walk sound.
	/// </summary>
	protected virtual void PlayWalkFx(){
		gameWorldManager.PlayFx("Crawlaggar_walk",GetFxGameObject());
	}
	/// <summary>
	/// The play request is skipped while the loop is already playing, because Chase calls this on
	/// every update.
	/// </summary>
	protected virtual void PlayRunFx(){
		if(!gameWorldManager.IsFxPlaying("Crawlaggar_chase",GetFxGameObject())){
			gameWorldManager.PlayFx("Crawlaggar_chase",GetFxGameObject());	
		}
		
	}
	/// <summary>
	/// Does nothing until the start-up countdown reaches zero. After that, each call either steps
	/// at walkSpeed or requests the patrol direction at speed 0, then turns around at a border or
	/// crash.
	/// </summary>
	protected void DoWalkMovement(){
		if(currentFramesToStartMoving <= 0){
			if(sprite.GetCurrentFrame()<=maxMovingWalkFrame && sprite.GetCurrentFrame()>=minMovingWalkFrame){
				if(!hasPlayedWalkFxThisCycle){
					hasPlayedWalkFxThisCycle = true;
					PlayWalkFx();
				}
				
				// The direction comes from the patrol, given the current position and facing.
				Move(patrol.FGetDirectionFromPosition(physicsComponent.transform.position,physicsComponent.isLookingRight),walkSpeed);
			}else{
				hasPlayedWalkFxThisCycle = false;
				// Leaving the window re-arms the walk sound for the next cycle. The patrol
				// direction is still passed, at zero speed.
				Move(patrol.FGetDirectionFromPosition(physicsComponent.transform.position,physicsComponent.isLookingRight),0);
			}
			
			
			TerrainColor terrainColor;
			bool hasCrashed = CheckIfCrash(out terrainColor);
			bool isBorder = CheckIfBorder();
			// A border or crash flips the requested direction. The patrol node is then re-selected
			// from the position and facing.
			if(isBorder || hasCrashed){
				ForceChangeDirection();
				patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position,physicsComponent.isLookingRight);
			}
		}
		
	}
	/// <summary>
	/// On contact, sends KillIt with Dying.Normal through SendMessageUpwards, which reaches the
	/// Born's object and its ancestors.
	/// </summary>
	protected void KillBornIfCollided(){
		if(physicsComponent.HasCollidedWithObject(gameWorldManager.GetBorn().GetBornPhysics())){
			gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
		}
		
	}
	/// <summary>
	/// Any positive percentage counts as burning. The sprite tint comes from the world manager for
	/// that percentage.
	/// </summary>
	public void Burning(float perc){
		isBurning = perc>0;
		sprite.SetColor(gameWorldManager.GetBurningColor(perc));
	}
	
	/// <summary>
	/// Accumulates time out of range, clamped at the limit, and resets on sight. With a limit of
	/// 0.5 and a step of 0.2, it goes 0.2, 0.4, then 0.6 clamped to 0.5, so HasLostTarget turns
	/// true on the third update out of range.
	/// </summary>
	private void UpdateLostTarget(bool bornIsInChaseRange){
		if(!bornIsInChaseRange){
			currentTimeSinceLostTarget+= Time.deltaTime;	
			if(currentTimeSinceLostTarget >= timeUntilStopChasing){
				currentTimeSinceLostTarget = timeUntilStopChasing;
			}	
		}else{
			currentTimeSinceLostTarget = 0; 
		}
		
	}
	private bool HasLostTarget(){
		return ( currentTimeSinceLostTarget >= timeUntilStopChasing);
	}
	/// <summary>
	/// Each case does its per-update work and then tests exits in priority order, generally death
	/// first, then falling out of the terrain, sticking, sliding and air. Returning currentState
	/// keeps the state.
	/// </summary>
	protected override LogicState UpdateState(){
		switch(currentState){
		case LogicState.Disactivated:
			// While Disactivated with respawnWhenDead, this asks the world manager to reset the
			// object and spawns paint particles at the body.
			if(respawnWhenDead == true){
				gameWorldManager.SendMessageReset(gameObject);
				for(int i=0; i<numRespawnWhenDeadParticles; i++){
					// (0.5-Random.value) lies in [-0.5, 0.5]. With a percentage of 0.5 and a width
					// of 40, the x scatter stays within ±10 of the centre.
					gameWorldManager.InitParticle(ParticleType.Paint,
					                              TextAnchor.MiddleCenter,
					                              new Vector3(physicsComponent.GetCenterPosition().x+ (0.5f-UnityEngine.Random.value)*respawnWhenDeadPositionVariationPerc*physicsComponent.GetWidth(),
					                                          physicsComponent.GetCenterPosition().y+ (0.5f-UnityEngine.Random.value)*respawnWhenDeadPositionVariationPerc*physicsComponent.GetHeight(),
					                                          zPositionRespawnWhenDeadParticles),
					                              Quaternion.identity,
					                              physicsComponent.GetWidth()*sizePerc + physicsComponent.GetWidth()*sizePerc*sizeVariationPerc,
					                              "Black");
				}
				
			}
			break;
		case LogicState.Walk:
			// Border flags are refreshed before StopIfBorder and the walk use them. The chase
			// range is sampled before this update's movement.
			UpdateIsAtBorder();
			bool isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			StopIfBorder();
			DoWalkMovement();
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(!hasBeenOnIdle && !hasBeenChasing && initialState == LogicState.Walk){
				return LogicState.Idle;
			}else if(physicsComponent.IsOverIce()){
				return LogicState.IceWalkLoop;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(physicsComponent.HasChangedDirection()){
				return LogicState.Turn;
			}else if(isInChaseRange){
				return LogicState.WalkToChase;

			}else if(HasCollidedWithBorn()){
				 return LogicState.TurnToChase;	
			}
			break;
		case LogicState.IceWalkLoop:
			// Unlike Walk, a crash on ice leads to Turn. The crash is sampled before
			// DoWalkMovement.
			isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			TerrainColor terrainColor;
			bool hasCrashed = CheckIfCrash(out terrainColor);
			DoWalkMovement();
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;	
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(!physicsComponent.IsOverIce()){	
				return LogicState.Walk;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(hasCrashed){
				return LogicState.Turn;
			}else if(physicsComponent.HasChangedDirection()){
				return LogicState.Turn;
			}else if(isInChaseRange){
				return LogicState.WalkToChase;
				
			}else if(HasCollidedWithBorn()){
				 return LogicState.TurnToChase;	
			}
			break;
		case LogicState.TurnToChase:
			// The enemy stands still for the turn animation. Once it ends, the range check picks
			// between chase and walk.
			Move(MoveDirection.Stop,0);
			isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(sprite.IsAnimationDone() && isInChaseRange){
				return LogicState.WalkToChase;
			}else if(sprite.IsAnimationDone() && !isInChaseRange){
				return LogicState.Walk;
			}
			break;
		case LogicState.Turn:
			// Holds still until the Turn animation ends, then walks.
			Move(MoveDirection.Stop,0);
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(sprite.IsAnimationDone()){
				return LogicState.Walk;
			}
			break;
		case LogicState.SlideLoopUnmorphed:
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(!physicsComponent.IsSliding()){
				return LogicState.Walk;
			}
			break;
		case LogicState.SlideLoopMorphed:
			// This state does not call KillBornIfCollided; contact leads to Attack, whose entry
			// sends KillIt.
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(HasCollidedWithBorn()){
				 return LogicState.Attack;	
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallMorphed;
			}else if(!physicsComponent.IsSliding()){
				return LogicState.Chase;
			}
			break;
		case LogicState.WalkToChase:
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.IsOnAir() && physicsComponent.IsOverIce()){
				return LogicState.FallMorphed;
			}else if(sprite.IsAnimationDone()){
				return LogicState.Chase;
			}
			break;
		case LogicState.BouncingMorphed:
			// Bouncing kills on contact. A direction change restarts the fall animation with the
			// new facing.
			if(HasCollidedWithBorn()){
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			}
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(!physicsComponent.isBouncing){
				return LogicState.FallMorphed;
			}else if(physicsComponent.HasChangedDirection()){
				sprite.SetAnimation("FallMorphed",physicsComponent.isLookingRight);
			}
			break;
		
		case LogicState.BouncingUnmorphed:
			if(HasCollidedWithBorn()){
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			}
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(!physicsComponent.isBouncing){
				return LogicState.FallUnmorphed;
			}else if(physicsComponent.HasChangedDirection()){
				sprite.SetAnimation("FallUnmorphed",physicsComponent.isLookingRight);
			}
			break;
		case LogicState.Idle:
			isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(!CheckIfBorder() && isInChaseRange){
				return LogicState.WalkToChase;
			}else if(HasCollidedWithBorn()){
				return LogicState.TurnToChase;
			}else if(	(physicsComponent.collisionInfo.Left.collisionsWithObjects.Count>0 &&physicsComponent.isLookingRight) ||
				        (physicsComponent.collisionInfo.Right.collisionsWithObjects.Count>0 &&!physicsComponent.isLookingRight)){
				return LogicState.TurnToChase;
			}else if(physicsComponent.HasChangedDirection()){
				// The rectangle depends on facing, so a turn while idle rebuilds it along with the
				// animation.
				sprite.SetAnimation("Idle",physicsComponent.isLookingRight);
				chaseRangeQuad = RecalculateChaseRangeQuad(false);
			}
			// Reached only when no exit returned, so movement stays cancelled while idle.
			StopMovement();
			break;
		case LogicState.Chase:
			// Border flags and StopIfBorder run before the crash, border and range checks of this
			// update.
			UpdateIsAtBorder();
			StopIfBorder();

			isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			hasCrashed = CheckIfCrash(out terrainColor);
			bool isBorder = CheckIfBorder();
			PlayRunFx();
			// A crash counts as out of range, so the lost-target timer keeps running against a
			// wall.
			UpdateLostTarget(isInChaseRange && !hasCrashed);
			ChasePrey(gameWorldManager.GetBornPosition());
			if(isDead){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.DieByFalling;		
			}else if(HasCollidedWithBorn()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.Attack;
			}else if(physicsComponent.IsOverIce()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.IceChase;
			}else if(physicsComponent.IsStickedNotFloor()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.IsOnAir()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				return LogicState.FallMorphed;
			}else if(HasLostTarget() || isBorder || physicsComponent.HasChangedDirection()){
				gameWorldManager.StopFx("Crawlaggar_chase",GetFxGameObject());
				hadCrashedOrFoundBorderBeforeLosingTarget = hasCrashed || isBorder;
				return LogicState.LosingTargetScream;
			}
			break;
		case LogicState.IceChase:
			isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			hasCrashed = CheckIfCrash(out terrainColor);
			 isBorder = CheckIfBorder();
			
			UpdateLostTarget(isInChaseRange && !hasCrashed);
			ChasePrey(gameWorldManager.GetBornPosition());
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(HasCollidedWithBorn()){
				return LogicState.Attack;
			}else if(!physicsComponent.IsOverIce()){
				return LogicState.Chase;
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallMorphed;
			}else if(hasCrashed){
				hadCrashedOrFoundBorderBeforeLosingTarget = false;
				if(terrainColor != TerrainColor.Green){
					return LogicState.CrashMorphed;
				}else{
					return LogicState.Turn;
				}
			}else if(HasLostTarget() || isBorder || physicsComponent.HasChangedDirection()){
				hadCrashedOrFoundBorderBeforeLosingTarget = hasCrashed || isBorder;
				return LogicState.LosingTargetScream;
			}
			break;
		case LogicState.LosingTargetScream:
			isInChaseRange = IsInChaseRange(gameWorldManager.GetBornPosition());
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(HasCollidedWithBorn()){
				return LogicState.Attack;
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallMorphed;
			}else if(sprite.IsAnimationDone()){
				return LogicState.LosingTargetToWalk;
			}
			break;
		case LogicState.LosingTargetToWalk:
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(HasCollidedWithBorn()){
				return LogicState.Attack;
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(sprite.IsAnimationDone() ){
				// After the morph, the enemy turns if the chase ended at a crash or border, and
				// otherwise resumes walking.
				if(hadCrashedOrFoundBorderBeforeLosingTarget){
					ForceChangeDirection();
					return LogicState.Turn;
				}else if(!hadCrashedOrFoundBorderBeforeLosingTarget){
					return LogicState.Walk;
				}
			}
			break;
		case LogicState.CrashMorphed:
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallMorphed;
			}else if(sprite.IsAnimationDone()){
				return LogicState.LosingTargetToWalk;
			}
			break;
		case LogicState.CrashUnmorphed:

			KillBornIfCollided();
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallUnmorphed;
			}else if(sprite.IsAnimationDone()){
				// After the crash animation, the direction is flipped and the enemy walks on ice.
				ForceChangeDirection();
				return LogicState.IceWalkLoop;
			}
			break;
		case LogicState.FallMorphed:
			if(HasCollidedWithBorn()){
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			}
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.isBouncing){
				return LogicState.BouncingMorphed;
			}else if(!physicsComponent.IsOnAir()){
				return LogicState.LandingMorphed;
			}else if(physicsComponent.HasChangedDirection()){
				sprite.SetAnimation("FallMorphed",physicsComponent.isLookingRight);
			}
			break;
		case LogicState.FallUnmorphed:
			if(HasCollidedWithBorn()){
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			}
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(physicsComponent.isBouncing){
				return LogicState.BouncingUnmorphed;
			}else if(!physicsComponent.IsOnAir()){
				return LogicState.LandingUnmorphed;
			}else if(physicsComponent.HasChangedDirection()){
				sprite.SetAnimation("FallUnmorphed",physicsComponent.isLookingRight);
			}
			break;
		case LogicState.LandingMorphed:
			if(HasCollidedWithBorn()){
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			}
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(sprite.IsAnimationDone()){
				return LogicState.Chase;
			}
			break;
		case LogicState.LandingUnmorphed:
			if(HasCollidedWithBorn()){
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			}
			if(isDead){
				return LogicState.DieUnmorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartUnmorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopUnmorphed;
			}else if(sprite.IsAnimationDone() ){
				return LogicState.Walk;
			}
			break;
		// KillIt was already sent on entry. The enemy keeps moving in the chase direction during
		// the animation unless stopped at a border.
		case LogicState.Attack:
			UpdateIsAtBorder();
			 hasCrashed = CheckIfCrash(out terrainColor);
			ChasePrey(gameWorldManager.GetBornPosition());
			StopIfBorder();
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(hasCrashed){
				hadCrashedOrFoundBorderBeforeLosingTarget = false;
				if(terrainColor != TerrainColor.Green){
					return LogicState.CrashMorphed;
				}else{
					return LogicState.Turn;
				}
			}else if(sprite.IsAnimationDone()){
				return LogicState.ScreamAfterAttack;
			}
			break;
		case LogicState.ScreamAfterAttack:
			StopIfBorder();
			if(isDead){
				return LogicState.DieMorphed;	
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				return LogicState.DieByFalling;		
			}else if(physicsComponent.IsStickedNotFloor()){
				return LogicState.StickedStartMorphed;
			}else if(physicsComponent.IsSliding()){
				return LogicState.SlideLoopMorphed;
			}else if(physicsComponent.IsOnAir()){
				return LogicState.FallMorphed;
			}else if(sprite.IsAnimationDone()){
				// Restarts the scream when it ends. Only death and the physical exits above leave
				// this state.
				sprite.SetAnimation("Scream",physicsComponent.isLookingRight);
			}
			break;
			
		// Leaves on the next update without waiting for an animation.
		case LogicState.DieByFalling:
			return LogicState.Disactivated;
		case LogicState.DieMorphed:
			if(sprite.IsAnimationDone()){
				return LogicState.Disactivated;
			}
			break;
		case LogicState.DieUnmorphed:
			if(sprite.IsAnimationDone()){
				return LogicState.Disactivated;
			}
			break;
		case LogicState.StickedStartMorphed:
			// The sticked states cancel movement on every update. Entering them disables physics,
			// so every exit re-enables it first.
			StopMovement();
			if(isDead){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieMorphed;
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieByFalling;
			}else if(physicsComponent.IsStickedNotFloor()==false && physicsComponent.IsGrounded()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.Chase;
			}else if(physicsComponent.IsStickedNotFloor()== false && physicsComponent.IsGrounded()==false){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.FallMorphed;
			}else if(sprite.IsAnimationDone()){
				return LogicState.StickedLoopMorphed;
			}
			break;
		case LogicState.StickedStartUnmorphed:
			StopMovement();
			if(isDead){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieUnmorphed;
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieByFalling;
			}else if(physicsComponent.IsStickedNotFloor() == false && physicsComponent.IsGrounded()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.Walk;
			}else if(physicsComponent.IsStickedNotFloor()==false && physicsComponent.IsGrounded()==false){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.Walk;
			}else if(sprite.IsAnimationDone()){
				return LogicState.StickedLoopUnmorphed;
			}
			break;
		case LogicState.StickedLoopMorphed:
			StopMovement();
			if(isDead){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieMorphed;
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieByFalling;
			}else if(physicsComponent.IsStickedNotFloor()==false && physicsComponent.IsGrounded()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.Chase;
			}else if(physicsComponent.IsStickedNotFloor()==false && physicsComponent.IsGrounded()==false){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.FallMorphed;
			}
			break;
		case LogicState.StickedLoopUnmorphed:
			StopMovement();
			if(isDead){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieUnmorphed;
			}else if(physicsComponent.IsOverOutOfTerrainElapsedTime()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.DieByFalling;
			}else if(physicsComponent.IsStickedNotFloor()==false && physicsComponent.IsGrounded()){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.Walk;
			}else if(physicsComponent.IsStickedNotFloor()==false && physicsComponent.IsGrounded()==false){
				EnablePhysicsAndCheckPossibleCollisions();
				return LogicState.FallUnmorphed;
			}			
			break;
		default:
			Debug.Log("ERROR "+name+" State not recognized! "+currentState);
			break;
		}
		return currentState;
	}
	
	/// <summary>
	/// Counts the start-up delay down once per call and clamps it at 0. With framesToStartMoving 2,
	/// it reads 2 after Reset, 1 after the first call and 0 after the second.
	/// </summary>
	public override void UpdateLogic(){
		base.UpdateLogic();
		
		currentFramesToStartMoving--;
		if(currentFramesToStartMoving < 0){
			currentFramesToStartMoving = 0;
		}
	}
	/// <summary>
	/// Re-enables physics, lets the physics manager resolve overlaps for the newly enabled body,
	/// and then kills the Born if it is touching.
	/// </summary>
	private void EnablePhysicsAndCheckPossibleCollisions(){
		physicsComponent.Enable();
		physicsManager.CheckCollisionsForNewEnabledObject(physicsComponent);
		KillBornIfCollided();
	}
	/// <summary>
	/// Runs the entry actions for newState, then calls base.ChangeState.
	/// </summary>
	protected override void ChangeState(LogicState newState){
		switch(newState){
		case LogicState.Walk:
			sprite.SetAnimation("Walk",physicsComponent.isLookingRight);

			// The patrol node is re-selected only when arriving from a state other than Walk or
			// IceWalkLoop. currentState is read here before base.ChangeState runs.
			if(currentState != LogicState.IceWalkLoop && currentState != LogicState.Walk){
				patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position,physicsComponent.isLookingRight);
			}
			chaseRangeQuad = RecalculateChaseRangeQuad(false);
			break;
		case LogicState.IceWalkLoop:
			sprite.SetAnimation("Walk",physicsComponent.isLookingRight);

			if(currentState != LogicState.IceWalkLoop && currentState != LogicState.Walk){
				patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position,physicsComponent.isLookingRight);
			}
			chaseRangeQuad = RecalculateChaseRangeQuad(false);
			break;
			
			
			
		case LogicState.StickedStartMorphed:
			// Sticking disables physics until the sticked exits re-enable it. The top case passes
			// the inverted facing to the animation.
			physicsComponent.Disable();
			if(physicsComponent.isStickedToTop){
				sprite.SetAnimation("GlueTopLoopUnmorphed",!physicsComponent.isLookingRight);

			}else if(physicsComponent.isStickedToLeft){
				// Sticking to a side forces the facing toward that side.
				ForceDirection(MoveDirection.Left);
				sprite.SetAnimation("GlueSidesMorphed",false);
			}else if(physicsComponent.isStickedToRight){
				ForceDirection(MoveDirection.Right);
				sprite.SetAnimation("GlueSidesMorphed",true);
			}
			break;
		case LogicState.StickedLoopMorphed:
			physicsComponent.Disable();
			if(physicsComponent.isStickedToTop){
				sprite.SetAnimation("GlueTopLoopUnmorphed",!physicsComponent.isLookingRight);

			}else if(physicsComponent.isStickedToLeft){
				sprite.SetAnimation("GlueSidesLoopMorphed",false);
			}else if(physicsComponent.isStickedToRight){
				sprite.SetAnimation("GlueSidesLoopMorphed",true);
			}
			break;
		case LogicState.StickedStartUnmorphed:
			physicsComponent.Disable();
			if(physicsComponent.isStickedToTop){
				sprite.SetAnimation("GlueTopLoopUnmorphed",!physicsComponent.isLookingRight);

			}else if(physicsComponent.isStickedToLeft){
				ForceDirection(MoveDirection.Left);
				sprite.SetAnimation("GlueSidesUnmorphed",false);
			}else if(physicsComponent.isStickedToRight){
				ForceDirection(MoveDirection.Right);
				sprite.SetAnimation("GlueSidesUnmorphed",true);
			}
			
			break;
		case LogicState.StickedLoopUnmorphed:
			physicsComponent.Disable();
			if(physicsComponent.isStickedToTop){
				sprite.SetAnimation("GlueTopLoopUnmorphed",!physicsComponent.isLookingRight);

			}else if(physicsComponent.isStickedToLeft){
				sprite.SetAnimation("GlueSidesLoopUnmorphed",false);
			}else if(physicsComponent.isStickedToRight){
				sprite.SetAnimation("GlueSidesLoopUnmorphed",true);
			}
			
			break;
			
		case LogicState.Turn:
			// The Turn animation is passed the inverted facing.
			sprite.SetAnimation("Turn",!physicsComponent.isLookingRight);
			chaseRangeQuad = RecalculateChaseRangeQuad(false);
			break;
		case LogicState.TurnToChase:
			// The chase direction is fixed toward the Born and the wider chasing rectangle is
			// applied before the turn plays.
			SetChasingDirection(gameWorldManager.GetBornPosition());
			chaseRangeQuad = RecalculateChaseRangeQuad(true);
			hasBeenChasing = true;
			sprite.SetAnimation("Turn",!physicsComponent.isLookingRight);
			break;
		case LogicState.WalkToChase:
			sprite.SetAnimation("ChaseToWalkMorph",physicsComponent.isLookingRight, true);
			
			gameWorldManager.PlayFx("Crawlaggar_scream",GetFxGameObject());
			hasBeenChasing = true;
			SetChasingDirection(gameWorldManager.GetBornPosition());
			chaseRangeQuad = RecalculateChaseRangeQuad(true);
			break;
		case LogicState.Chase:
			
			// Starts the lost-target timer from zero and applies the chasing reach.
			currentTimeSinceLostTarget = 0;
			hasBeenChasing = true;
			sprite.SetAnimation("Chase",!physicsComponent.isLookingRight);
			chaseRangeQuad = RecalculateChaseRangeQuad(true);
			break;
		
		
			
		case LogicState.IceChase:
			
			currentTimeSinceLostTarget = 0;
			hasBeenChasing = true;
			sprite.SetAnimation("IceChase",physicsComponent.isLookingRight);
			chaseRangeQuad = RecalculateChaseRangeQuad(true);
			break;
		case LogicState.Idle:
			sprite.SetAnimation("Idle",physicsComponent.isLookingRight);
			chaseRangeQuad = RecalculateChaseRangeQuad(false);
			break;
		
		
			
		case LogicState.CrashMorphed:
			sprite.SetAnimation("CrashMorphed",physicsComponent.isLookingRight);
			// The direction is flipped as the crash starts.
			ForceChangeDirection();
			gameWorldManager.PlayFx("Crawlaggar_crashes",GetFxGameObject());
			break;
		case LogicState.CrashUnmorphed:
			ForceChangeDirection();
			sprite.SetAnimation("CrashUnmorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.FallMorphed:
			gameWorldManager.PlayFx("Crawlaggar_scream",GetFxGameObject());
			sprite.SetAnimation("FallMorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.FallUnmorphed:
			sprite.SetAnimation("FallUnmorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.LandingMorphed:
			gameWorldManager.PlayFx("Crawlaggar_crashes",GetFxGameObject());
			sprite.SetAnimation("LandingMorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.LandingUnmorphed:
			gameWorldManager.PlayFx("Crawlaggar_crashes",GetFxGameObject());
			sprite.SetAnimation("LandingUnmorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.BouncingMorphed:
			sprite.SetAnimation("FallMorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.BouncingUnmorphed:
			sprite.SetAnimation("FallUnmorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.SlideLoopMorphed:
			// Sliding animations follow the sliding direction rather than the facing.
			sprite.SetAnimation("IceChase",physicsComponent.isSlidingRight);
			break;
		case LogicState.SlideLoopUnmorphed:
			sprite.SetAnimation("Walk",physicsComponent.isSlidingRight);
			break;
		case LogicState.Attack:
			sprite.SetAnimation("Attack",physicsComponent.isLookingRight);
			// The kill message goes out once, on entering Attack.
			gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
			break;
		case LogicState.ScreamAfterAttack:
			gameWorldManager.PlayFx("Crawlaggar_scream",GetFxGameObject());
			sprite.SetAnimation("Scream",physicsComponent.isLookingRight);
			break;
		case LogicState.LosingTargetScream:
			gameWorldManager.PlayFx("Crawlaggar_scream",GetFxGameObject());
			sprite.SetAnimation("Scream",physicsComponent.isLookingRight);
			break;
		case LogicState.LosingTargetToWalk:
			sprite.SetAnimation("ChaseToWalkMorph",physicsComponent.isLookingRight);
			break;

		case LogicState.DieByFalling:
			// The death sound gets an extra true argument. No animation is set, and UpdateState
			// moves on to Disactivated.
			gameWorldManager.PlayFx("Crawlaggar_dies",GetFxGameObject(),true);
			break;
		case LogicState.DieUnmorphed:
			gameWorldManager.PlayFx("Crawlaggar_dies",GetFxGameObject());
			// Particles are forced loose and physics is disabled before the death animation.
			physicsComponent.SetForceUnattachAllParticles(true);
			physicsComponent.Disable();
			sprite.SetAnimation("DieUnmorphed",physicsComponent.isLookingRight);
			break;
		case LogicState.DieMorphed:
			gameWorldManager.PlayFx("Crawlaggar_dies",GetFxGameObject());
			physicsComponent.SetForceUnattachAllParticles(true);
			physicsComponent.Disable();
			sprite.SetAnimation("DieMorphed",physicsComponent.isLookingRight);
			break;
			
	
			
		case LogicState.Disactivated:
			
			// Both are off until Reset enables them again.
			sprite.Disable();
			physicsComponent.Disable();
			break;
		}
		base.ChangeState(newState);
		
		
	}
	
	protected bool HasCollidedWithBorn(){
		return physicsComponent.HasCollidedWithObject(gameWorldManager.GetBorn().GetBornPhysics());	
	}
	
	/// <summary>
	/// Restricts a Born contact to the Born being on the facing side, by x. When facing right at an
	/// equal x, both this and HasCollidedWithBornBehind count the contact.
	/// </summary>
	protected bool HasCollidedWithBornFront(){
		bool borderOnTheFront = (gameWorldManager.GetBornPosition().x < physicsComponent.transform.position.x && !physicsComponent.isLookingRight) ||
			(gameWorldManager.GetBornPosition().x >= physicsComponent.transform.position.x && physicsComponent.isLookingRight);
		return physicsComponent.HasCollidedWithObject(gameWorldManager.GetBorn().GetBornPhysics()) && borderOnTheFront;	
	}
	protected bool HasCollidedWithBornBehind(){
		bool borderOnTheBack = (gameWorldManager.GetBornPosition().x > physicsComponent.transform.position.x && !physicsComponent.isLookingRight) ||
			(gameWorldManager.GetBornPosition().x <= physicsComponent.transform.position.x && physicsComponent.isLookingRight);
		return physicsComponent.HasCollidedWithObject(gameWorldManager.GetBorn().GetBornPhysics()) && borderOnTheBack;	
	}
	
	
	/// <summary>
	/// A sleeping body never sees the Born. Outside Chase, the enemy must also lie inside the
	/// current screen's quadWithAddedSides, unless the camera is in CameraVoid mode.
	/// </summary>
	private bool IsInChaseRange(Vector3 preyPosition){
		
		if(physicsComponent.IsSleeping()){
			return false;
		}else{
			bool isChasing = currentState == LogicState.Chase;
			bool isInScreen = gameCamera.GetCameraMode() == CameraMode.CameraVoid || 
				screenManager.GetCurrentScreen().quadWithAddedSides.IsPointInsideQuad(new Vector2(physicsComponent.transform.position.x,physicsComponent.transform.position.y));
			
			// The Born is tested against the rectangle with the enemy's position passed alongside.
			bool isInChaseRange = chaseRangeQuad.IsPointInsideQuad(preyPosition,physicsComponent.transform.position);
			
			return (isChasing || isInScreen) && isInChaseRange;
		}
		
		
		
	}
	
	
	
	/// <summary>
	/// Requests the opposite of the current facing at zero speed.
	/// </summary>
	protected void ForceChangeDirection(){
		if(physicsComponent.isLookingRight){
			ForceDirection(MoveDirection.Left);
		}else{
			ForceDirection(MoveDirection.Right);
		}
	}
	
	protected void ForceDirection(MoveDirection direction){
		physicsComponent.SetNextMovement(direction, 0);
	}
	protected void Move(MoveDirection direction,float speed){
		physicsComponent.SetNextMovement(direction, speed);
	}
	
	/// <summary>
	/// A Born at exactly the enemy's x makes the direction Left. Move with speed 0 only sets the
	/// requested direction.
	/// </summary>
	protected void SetChasingDirection(Vector3 preyPosition){
		if(preyPosition.x > physicsComponent.transform.position.x){
			chasingDirection = MoveDirection.Right;
		}else{
			chasingDirection = MoveDirection.Left;
		}
		
		Move(chasingDirection,0);
	}
	
	/// <summary>
	/// Moves at chaseSpeed in the stored chasingDirection. When that direction is neither Left nor
	/// Right, no movement is requested.
	/// </summary>
	protected void ChasePrey(Vector3 preyPosition){
		if(chasingDirection == MoveDirection.Right){
			Move(MoveDirection.Right,chaseSpeed);
		}else if(chasingDirection == MoveDirection.Left){
			Move(MoveDirection.Left,chaseSpeed);
		}
	}
}
