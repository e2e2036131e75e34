/*
 * Moves a pixel-terrain physics object each frame and resolves its contacts with painted terrains
 * and with other physics objects. UpdateControlVars rolls the per-frame state: it copies
 * currentTerrainPixel into lastTerrainPixel and currentTerrain into lastTerrain, clears the "this
 * frame" flags and toggles particles. Move then integrates input, gravity, sliding and modifier
 * accelerations into velocity and position. CheckCollisionsWithTerrain sweeps each side from
 * lastTerrainPixel to currentTerrainPixel, snaps the position back, and dispatches the
 * Apply*Effect color handlers. Those handlers swap in the friction, acceleration and max-velocity
 * factors that Move reads, make brown surfaces sticky, make green ones bounce, and mark blue
 * floors as ice. targetBounceHeight links the green floor bounce to UpdateBounceStuff, which caps
 * how high the bounce can rise.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_PhysicsMovable : VD_Physics{
	protected MoveDirection slidingDirection;
	[System.NonSerialized]
	public bool isAtBorderLeft;		// used for brown sliding
	[System.NonSerialized]
	public bool isAtBorderRight;	// used for brown sliding
	// flag modificado por el paleta/player para saltar
	[System.NonSerialized]
	public bool isJumping;
	[System.NonSerialized]
	public bool hasMovedByNotACollisionX;
	[System.NonSerialized]
	public bool hasMovedByNotACollisionY;

	/// <summary>
	/// Terrain pixel held at the start of the frame; the terrain sweeps run from here to
	/// currentTerrainPixel, so it is resynced whenever the object jumps (resize, teleport, landing,
	/// reset) to keep a sweep from spanning the jump.
	/// </summary>
	protected Vector2 lastTerrainPixel;

	protected Vector3 movementYAppliedThisFrame;
	protected bool hasCorrectedMovement;

	// no se puede usar la fisica incorporada de unity (por la tecnica brown...)
	protected float currentFrictionFactor;
	protected float currentAccelerationFactor;
	protected float currentMaxVelocityFactor;
	/// <summary>
	/// The x component is scaled by currentMaxVelocityFactor while y is used unscaled as the
	/// vertical clamp in ApplyMaxSpeed; an x of zero makes IsPushable false and makes
	/// SetWhiteMovementFactors use the raw speed as the factor.
	/// </summary>
	public Vector3 maxVelocityDefault;

	/// <summary>
	/// Horizontal acceleration magnitude added while isSlidingLeft or isSlidingRight is set; like
	/// input, it is multiplied by currentAccelerationFactor in Move.
	/// </summary>
	public float slidingAcceleration = 1000;

	protected Vector3 accelerationInput;
	protected Vector3 accelerationGravity;
	protected Vector3 accelerationSliding;
	/// <summary>
	/// Extra accelerations keyed by caller id and summed in Move; a negative summed y also ends any
	/// bounce and resets the bounce target.
	/// </summary>
	protected Dictionary<int, Vector3> accelerationModifiers;

	/// <summary>
	/// Id of the terrain found by the last CalculateCurrentTerrain, or -1 when there was none;
	/// comparing it with the new terrain id sets hasChangedTerrainThisFrame.
	/// </summary>
	protected int lastCalculatedTerrainId;

	// angle of the terrain we are on
	private int terrainAngle;
	// angle of the roof terrain
	private int roofTerrainAngle;

	// time until bounce dissapears
	private float neglectFrictionAfterCollisionWithGreenSidesTime;

	// cached terrains
	protected VD_Terrain lastTerrain;

	// cached bounce variables
	[System.NonSerialized]
	public bool isBouncing;
	[System.NonSerialized]
	public bool isSlidingLeft;
	[System.NonSerialized]
	public bool isSlidingRight;
	protected float targetBounceHeight;	// bounce stops when y = targetBounceHeight
	/// <summary>
	/// Height and vertical speed recorded the last time the bounce speed was not capped;
	/// UpdateBounceStuff interpolates its cap between this point and targetBounceHeight.
	/// </summary>
	protected float lastNonCorrectedBounceHeight;
	protected float lastNonCorrectedBounceSpeed;
	/// <summary>
	/// Per-second displacement last used by Move; SetWhiteMovementFactors derives the max-velocity
	/// factor from its x, so leaving the ground keeps the current speed as the air speed limit.
	/// </summary>
	protected Vector3 lastAppliedVelocity;
	/// <summary>
	/// Cleared in UpdateControlVars and set only on an air-to-ground transition (SetGrounded or a
	/// green bounce); the green side bounces and the side velocity stops are skipped while it is
	/// set.
	/// </summary>
	private bool hasBeenGroundedThisFrame;
	private bool hasCollisionedWithTerrainRoofThisFrame;
	/// <summary>
	/// Set by CalculateCurrentTerrain when the terrain id differs from the previous one; it enables
	/// the checks against lastTerrain and limits the size of position corrections through
	/// maxPositionCorrectionIfChangedTerrain.
	/// </summary>
	protected bool hasChangedTerrainThisFrame;

	// flags for not unattaching particles when not needed
	protected VD_LogicParticle iceParticle;
	protected Vector2 iceSpriteDisplacement;
	protected bool forceUnattachIceParticle;
	protected bool blockUnattachIceParticle;

	protected VD_LogicParticle stickedFloorParticle;
	protected Vector2 stickedFloorSpriteDisplacement;
	protected bool forceUnattachStickedFloorParticle;
	protected bool blockUnattachStickedFloorParticle;

	protected bool forceUnattachStickedParticle;
	protected bool blockUnattachStickedParticle;
	/// <summary>
	/// Keeps the brown check in UpdateBrownStuff from dropping a stick that
	/// RecalculateStickingIfNeeded has just restored; it is cleared in UpdateControlVars and, while
	/// awake, after the brown check.
	/// </summary>
	protected bool ignoreNextUnstick;

	protected VD_LogicParticleSticked stickedParticle;
	protected Vector2 stickedSpriteDisplacement;

	// flags to cancel a bounce - used by bounce green virtual platform that follows the player
	// cancelBounce - should receive it before calling UpdateControlVars
	// cancelledBounce - should check it after calling UpdateControlVars
	protected bool cancelBounce;
	protected bool cancelledBounce;

	// a reference to the graphics component
	protected VD_GraphicsComponent graphicsComponent;

	// if its bouncing when collided less than 15º and stick falling => should bounce 0
	protected bool isLessThanQuarterHeightCollisionLeft;
	protected bool isLessThanQuarterHeightCollisionRight;
	protected bool isLessThanQuarterHeightCollisionLeftTop;
	protected bool isLessThanQuarterHeightCollisionRightTop;

	/// <summary>
	/// Seconds spent with a slide flag set; CheckSliding adds deltaTime at the end of every terrain
	/// check and resets it to zero otherwise.
	/// </summary>
	public float timeSliding;

	/// <summary>
	/// Terrain pixel that UpdateBrownStuff samples to decide whether the object is still stuck;
	/// SetSticked copies it from one of the three candidates below, which the terrain checks or
	/// CalculateInitialCheckBrownPixels refresh.
	/// </summary>
	private Vector2 terrainPixelToCheckForBrown;
	private Vector2 possibleTerrainPixelToCheckForBrownLeft;
	private Vector2 possibleTerrainPixelToCheckForBrownRight;
	private Vector2 possibleTerrainPixelToCheckForBrownTop;

	/// <summary>
	/// Set by UpdateBeingPushed; a push forces the horizontal terrain check even when the object
	/// has not moved in x.
	/// </summary>
	private bool isBeingPushedRight;
	private bool isBeingPushedLeft;

	public bool preventFromStickingToWall; // use this if you dont want, for example, paint the player (tal) sticked to walls

	/// <summary>
	/// Incremented by every green bounce: floor, roof and both sides.
	/// </summary>
	private int numBounces;	// used to know how many bounces it has done, to get the achievements

	/// <summary>
	/// Gates SetSticked and brown sticking; Reset turns it back on.
	/// </summary>
	private bool enableSticking = true;

	private float firstPositionOnTerrain;

	public void SetEnableSticking(bool enabledStick) {
		enableSticking = enabledStick;
	}

	public bool HasChangedTerrainThisFrame(){
		return hasChangedTerrainThisFrame;
	}

	public override bool HasToCheckCollisions(){
		return true;
	}

	/// <summary>
	/// A non-progressive resize moves the collider at once, so lastTerrainPixel is resynced to make
	/// the next sweep start at the new pixel.
	/// </summary>
	public override void ChangeColliderWidth(float newWidth, Direction direction, bool progressive, bool updateTargetWidth){
		base.ChangeColliderWidth (newWidth, direction, progressive, updateTargetWidth);

		if (!progressive) {
			lastTerrainPixel = currentTerrainPixel;
		}
	}

	public override void ChangeColliderHeight(float newHeight, Direction direction, bool progressive, bool updateTargetHeight){
		base.ChangeColliderHeight (newHeight, direction, progressive, updateTargetHeight);

		if (!progressive) {
			lastTerrainPixel = currentTerrainPixel;
		}
	}

	/// <summary>
	/// The dictionary has to exist before Reset, because Reset clears it.
	/// </summary>
	public override void Initialize(){
		graphicsComponent = gameObject.GetComponent<VD_GraphicsComponent>();
		accelerationModifiers = new Dictionary<int, Vector3>();

		base.Initialize ();
	}

	public bool HasBeenGroundedThisFrame(){
		return hasBeenGroundedThisFrame;
	}

	public void SetParticleDisplacementY(float displacement){
		particleDisplacementY = displacement;
	}

	public bool HasTriedToMove(){
		return hasTriedToMoveLeft || hasTriedToMoveRight;
	}

	/// <summary>
	/// Red can burn the object when it stands on ground, is flagged to ignore the ground check, is
	/// disabled, or is stuck to a wall or roof.
	/// </summary>
	protected override bool CanBeBurnt () {
		return IsGrounded() || ignoreCheckGroundedForRed || !IsEnabled() || IsStickedNotFloor();
	}

	/// <summary>
	/// The red counter does not advance while a jump is in progress.
	/// </summary>
	public override void UpdateRedCounter () {
		if (!isJumping) {
			base.UpdateRedCounter ();
		}
	}

	public override Color GetDebugLinesColor () {
		return new Color (1f, 0.5f, 1f);
	}

	/// <summary>
	/// Bounce limits are measured from the height at which the object is re-enabled.
	/// </summary>
	public override void Enable () {
		base.Enable ();
		SetTargetBounceHeight (transform.position.y);
	}

	public override void ForceUnAttachAllParticles () {
		// The block flags still apply, so a blocked particle survives this call.
		base.ForceUnAttachAllParticles ();
		UnattachIceParticle ();
		UnattachStickedFloorParticle ();
		UnattachStickedParticle (true);
	}

	// creates particles
	public virtual void AttachIceParticle () {
		if (spawnParticles && !forceUnattachIceParticle) {
			if (iceParticle == null && velocity.x != 0) {
				iceParticle = gameWorldManager.InitParticle (ParticleType.Ice, TextAnchor.UpperCenter, Vector3.zero, Quaternion.identity, GetWidth ());
				VD_GraphicsSprite spriteAux = iceParticle.GetComponent<VD_GraphicsSprite>();
				// The offsets are fractions of the sprite's own size, so a sprite 1 unit wide is
				// placed 0.2 units off center.
				iceSpriteDisplacement = new Vector2 (spriteAux.GetWidth()*0.2f, spriteAux.GetHeight()*0.45f);
			}
			if (iceParticle != null && velocity.x < 0) {
				iceParticle.SetLookingRight(false);
				Vector3 pos = GetBottomCenterPosition ();
				// The z offset of -0.01 draws the particle just in front of the object.
				iceParticle.transform.position = new Vector3 (pos.x + iceSpriteDisplacement.x, pos.y + iceSpriteDisplacement.y + particleDisplacementY, pos.z - 0.01f);
			}else if (iceParticle != null && velocity.x > 0) {
				iceParticle.SetLookingRight(true);
				Vector3 pos = GetBottomCenterPosition ();
				iceParticle.transform.position = new Vector3 (pos.x - iceSpriteDisplacement.x, pos.y + iceSpriteDisplacement.y + particleDisplacementY, pos.z - 0.01f);
			} else {
				UnattachIceParticle ();
			}
		}
	}

	/// <summary>
	/// Same life cycle as the ice particle, with its own sprite fractions; the facing is reversed,
	/// so it faces right while moving left.
	/// </summary>
	public virtual void AttachStickedFloorParticle () {
		if (spawnParticles && !forceUnattachStickedFloorParticle) {
			if (stickedFloorParticle == null && velocity.x != 0) {
				stickedFloorParticle = gameWorldManager.InitParticle (ParticleType.StickedFloor, TextAnchor.UpperCenter, Vector3.zero, Quaternion.identity, GetWidth ());
				VD_GraphicsSprite spriteAux = stickedFloorParticle.GetComponent<VD_GraphicsSprite>();
				stickedFloorSpriteDisplacement = new Vector2 (spriteAux.GetWidth()*0.27f, spriteAux.GetHeight()*0.38f);
			}
			if (stickedFloorParticle != null && velocity.x < 0) {
				stickedFloorParticle.SetLookingRight(true);
				Vector3 pos = GetBottomCenterPosition ();
				stickedFloorParticle.transform.position = new Vector3 (pos.x + stickedFloorSpriteDisplacement.x, pos.y + stickedFloorSpriteDisplacement.y + particleDisplacementY, pos.z - 0.01f);
			}else if (stickedFloorParticle != null && velocity.x > 0) {
				stickedFloorParticle.SetLookingRight(false);
				Vector3 pos = GetBottomCenterPosition ();
				stickedFloorParticle.transform.position = new Vector3 (pos.x - stickedFloorSpriteDisplacement.x, pos.y + stickedFloorSpriteDisplacement.y + particleDisplacementY, pos.z - 0.01f);
			} else {
				UnattachStickedFloorParticle ();
			}
		}
	}

	/// <summary>
	/// Creates one sticked particle per stick: for a side it is placed half a height inward from
	/// the side center and rotated 270 or 90 degrees, and for the roof it sits at the top center,
	/// is rotated 180 plus the roof angle and is sized to the width; Floor creates nothing.
	/// </summary>
	public void AttachStickedParticle (Direction stickedDirection) {
		if (spawnParticles) {
			switch (stickedDirection) {
			case Direction.Left:
				if (!forceUnattachStickedParticle && stickedParticle == null) {
					Vector3 pos = GetCenterLeftPosition ();
					float height = GetHeight () * 0.5f;
					VD_LogicParticle paintParticle = gameWorldManager.InitParticle (ParticleType.Sticked, TextAnchor.MiddleCenter, new Vector3(pos.x + height, pos.y, pos.z - 0.01f), Quaternion.Euler (0,0,270), height);
					stickedParticle = paintParticle.GetComponent<VD_LogicParticleSticked> ();
				}
				break;
			case Direction.Right:
				if (stickedParticle == null) {
					Vector3 pos = GetCenterRightPosition ();
					float height = GetHeight () * 0.5f;
					VD_LogicParticle paintParticle = gameWorldManager.InitParticle (ParticleType.Sticked, TextAnchor.MiddleCenter, new Vector3(pos.x - height, pos.y, pos.z - 0.01f), Quaternion.Euler (0,0,90), height);
					stickedParticle = paintParticle.GetComponent<VD_LogicParticleSticked> ();
				}
				break;
			case Direction.Floor: // no hay...
				break;
			case Direction.Roof:
				if (stickedParticle == null) {
					Vector3 pos = GetTopCenterPosition ();
					VD_LogicParticle paintParticle = gameWorldManager.InitParticle (ParticleType.Sticked, TextAnchor.LowerCenter, new Vector3(pos.x, pos.y, pos.z - 0.01f), Quaternion.Euler (0,0,180 + roofTerrainAngle), GetWidth ());
					stickedParticle = paintParticle.GetComponent<VD_LogicParticleSticked> ();
				}
				break;
			}

			// The direction is passed to the particle even when it already existed, so a reused
			// particle follows the new stick side.
			if (stickedParticle != null) {
				stickedParticle.SetStickedDirection(stickedDirection);
			}
		}
	}

	/// <summary>
	/// Finishes the particle and drops the reference unless removal is blocked.
	/// </summary>
	public void UnattachStickedParticle (bool force) {
		if (stickedParticle != null && !blockUnattachStickedParticle) {
			stickedParticle.FinishParticle ();
			stickedParticle = null;
		}
	}

	/// <summary>
	/// Places the sticked particle at the bottom center plus stickedSpriteDisplacement;
	/// stickedParticle must not be null here.
	/// </summary>
	private void UpdateStickedParticlePosition () {
		Vector3 pos = GetBottomCenterPosition ();
		stickedParticle.transform.position = new Vector3 (pos.x + stickedSpriteDisplacement.x, pos.y + stickedSpriteDisplacement.y + particleDisplacementY, pos.z - 0.01f);
	}

	/// <summary>
	/// One switch blocks or unblocks removal for all three particles.
	/// </summary>
	public void SetBlockUnattachParticle(bool cantUnattach){
		blockUnattachIceParticle = cantUnattach;
		blockUnattachStickedFloorParticle = cantUnattach;
		blockUnattachStickedParticle = cantUnattach;
	}

	public void UnattachIceParticle () {
		if (iceParticle != null && !blockUnattachIceParticle) {
			iceParticle.FinishParticle ();
			iceParticle = null;
		}
	}

	public void UnattachStickedFloorParticle () {
		if (stickedFloorParticle != null && !blockUnattachStickedFloorParticle) {
			stickedFloorParticle.FinishParticle ();
			stickedFloorParticle = null;
		}
	}

	/// <summary>
	/// Turning force on also removes the existing particles at once, unless they are blocked;
	/// turning it off only allows new ones.
	/// </summary>
	public override void SetForceUnattachAllParticles(bool unattach) {
		base.SetForceUnattachAllParticles(unattach);
		forceUnattachIceParticle = unattach;
		forceUnattachStickedFloorParticle = unattach;
		forceUnattachStickedParticle = unattach;

		if (forceUnattachIceParticle) {
			UnattachIceParticle ();
		}

		if (forceUnattachStickedFloorParticle) {
			UnattachStickedFloorParticle ();
		}

		if (forceUnattachStickedParticle) {
			UnattachStickedParticle (true);
		}
	}

	public override void Reset () {
		base.Reset ();

		// cache
		if (currentTerrain != null) {
			// -1 stands for "no terrain", so the first CalculateCurrentTerrain after a reset
			// compares against the terrain the object starts on.
			lastCalculatedTerrainId = currentTerrain.id;
		} else {
			lastCalculatedTerrainId = -1;
		}

		slidingDirection = MoveDirection.Stop;
		timeSliding = 0;
		neglectFrictionAfterCollisionWithGreenSidesTime = 0f;

		// move variables
		hasTriedToMoveLeft = false;
		hasTriedToMoveRight = false;
		isAtBorderLeft = false;
		isAtBorderRight = false;

		numBounces = 0;

		isJumping = false;
		SetEnableSticking (true);
		hasMovedByNotACollisionX = false;
		hasMovedByNotACollisionY = false;

		movementYAppliedThisFrame = Vector3.zero;
		hasCorrectedMovement = false;
		lastAppliedVelocity = Vector3.zero;

		// lastAppliedVelocity was just zeroed, so the white factor becomes 0 and is raised to
		// blackMaxVelocityFactor by the floor in SetWhiteMovementFactors.
		SetWhiteMovementFactors ();

		acceleration = Vector3.zero;
		accelerationInput = Vector3.zero;
		accelerationGravity = Vector3.zero;
		accelerationSliding = Vector3.zero;
		accelerationModifiers.Clear ();

		// collision variables
		terrainAngle = 0;
		roofTerrainAngle = 0;
		isBeingPushedRight = isBeingPushedLeft = false;

		// cache
		lastTerrain = currentTerrain;

		// bounce variables
		isBouncing = false;
		isSlidingLeft = false;
		isSlidingRight = false;
		// The bounce target starts at the spawn height.
		SetTargetBounceHeight(initPos.y);
		lastNonCorrectedBounceHeight = targetBounceHeight;
		lastNonCorrectedBounceSpeed = 0f;
		hasBeenGroundedThisFrame = false;
		hasCollisionedWithTerrainRoofThisFrame = false;
		hasChangedTerrainThisFrame = false;

		// particle variables
		SetBlockUnattachParticle (false);
		UnattachIceParticle ();
		UnattachStickedFloorParticle ();

		cancelBounce = false;
		cancelledBounce = false;

		isLessThanQuarterHeightCollisionLeft = false;
		isLessThanQuarterHeightCollisionRight = false;
		isLessThanQuarterHeightCollisionLeftTop = false;
		isLessThanQuarterHeightCollisionRightTop = false;

		// Starts with one frame of gravity cancelled: gravity is (0, -g, 0), so velocity.y = g*dt
		// + initYVelocity, and the first Move adds -g*dt back; with g=20 and dt=0.02 the start is
		// 0.4 + initYVelocity.
		velocity = velocity = ( -CalculateAccelerationGravity () * Time.deltaTime ) + new Vector3 (0, physicsManager.initYVelocity, 0);
		lastTerrainPixel = currentTerrainPixel;
		// The brown candidates must match the start pixel, or a stick check could sample a stale
		// pixel.
		CalculateInitialCheckBrownPixels ();
	}

	/// <summary>
	/// Builds the three brown candidate pixels around currentTerrainPixel: one full collider height
	/// plus one pixel up, and half a width plus one pixel to each side, each converted to pixels;
	/// with a height of 1 and a y factor of 100 the top candidate is 101 pixels up.
	/// </summary>
	private void CalculateInitialCheckBrownPixels () {
		if (currentTerrain != null && currentTerrain.IsReaded ()) {
			possibleTerrainPixelToCheckForBrownTop = currentTerrainPixel + new Vector2(0, GetHeight() * currentTerrain.worldToTerrainPixelFactor.y + 1);
			possibleTerrainPixelToCheckForBrownRight = currentTerrainPixel + new Vector2(0.5f * GetWidth() * currentTerrain.worldToTerrainPixelFactor.x + 1, 0);
			possibleTerrainPixelToCheckForBrownLeft = currentTerrainPixel + new Vector2(-0.5f * GetWidth() * currentTerrain.worldToTerrainPixelFactor.x - 1, 0);
		} else {
			// if we are painting, in the same frame, possibly we received the pixel check values
			hasToRecalculateStickPixel = true;
		}
	}

	private void SetBrownMovementFactors () {
		currentMaxVelocityFactor = physicsManager.brownMaxVelocityFactor;
		currentFrictionFactor = physicsManager.brownFrictionFactor;
		currentAccelerationFactor = physicsManager.brownAccelerationFactor;
	}

	private void SetBlueMovementFactors () {
		currentMaxVelocityFactor = physicsManager.blueMaxVelocityFactor;
		currentFrictionFactor = physicsManager.blueFrictionFactor;
		currentAccelerationFactor = physicsManager.blueAccelerationFactor;
	}

	/// <summary>
	/// The air max-velocity factor keeps the current speed: with maxVelocityDefault.x 5 and
	/// lastAppliedVelocity.x -3 the factor is 0.6, and a black factor of 1 lifts it to 1; the black
	/// factor acts as a minimum.
	/// </summary>
	private void SetWhiteMovementFactors () {
		if (maxVelocityDefault.x == 0) {
			currentMaxVelocityFactor = Mathf.Abs (lastAppliedVelocity.x);
		} else {
			currentMaxVelocityFactor = Mathf.Abs (lastAppliedVelocity.x) / maxVelocityDefault.x;
		}
		if (currentMaxVelocityFactor < physicsManager.blackMaxVelocityFactor) {
			currentMaxVelocityFactor = physicsManager.blackMaxVelocityFactor;
		}

		currentFrictionFactor = physicsManager.whiteFrictionFactor;
		currentAccelerationFactor = physicsManager.whiteAccelerationFactor;
	}

	// this is not a terrain, so there is no white
	private void SetStickedMovementFactors () {
		currentMaxVelocityFactor = physicsManager.blackMaxVelocityFactor;
		currentFrictionFactor = physicsManager.whiteFrictionFactor;
		currentAccelerationFactor = physicsManager.whiteAccelerationFactor;
	}

	private void SetBlackMovementFactors () {
		currentMaxVelocityFactor = physicsManager.blackMaxVelocityFactor;
		currentFrictionFactor = physicsManager.blackFrictionFactor;
		currentAccelerationFactor = physicsManager.blackAccelerationFactor;
	}

	// metodos update

	// se actualizan cosas de control en mover (y poco mas)
	// (lo mira updatephysicsobjects en physicsmanager)
	public override void UpdateControlVars(){
		// guardar la posicion actual anterior
		lastTerrainPixel = currentTerrainPixel;

		// These per-frame flags are cleared here, so during the frame they only report events
		// after this call.
		movementYAppliedThisFrame = Vector3.zero;
		hasBeenGroundedThisFrame = false;
		hasCollisionedWithTerrainRoofThisFrame = false;
		hasChangedTerrainThisFrame = false;

		// Counts down and clamps at zero, so the check for a positive value ends cleanly.
		neglectFrictionAfterCollisionWithGreenSidesTime -= Time.deltaTime;
		if(neglectFrictionAfterCollisionWithGreenSidesTime < 0){
			neglectFrictionAfterCollisionWithGreenSidesTime = 0f;
		}

		// lastTerrain has to be copied before the terrain is recalculated this frame, because the
		// collision checks fall back to it.
		lastTerrain = currentTerrain;

		// turn on/off ice particles
		if (isOverIce) {
			AttachIceParticle ();
		} else {
			UnattachIceParticle ();
		}

		// turn on/off stick floor particle
		if (isStickedFloor) {
			AttachStickedFloorParticle();
		} else {
			UnattachStickedFloorParticle();
		}

		// turn on/off fire particle

		if (redApplyed && !IsStickedNotFloor()) {
			AttachFireParticle ();
		} else {
			UnattachFireParticle (false);
		}

		// The falling grace is kept only for a plain walk-off; jumps, bounces and sticks end it,
		// which turns gravity back on in CalculateAccelerationGravity.
		justStartedFalling = justStartedFalling && !isJumping && !isBouncing && !IsStickedNotFloor( );

		isLessThanQuarterHeightCollisionLeft = false;
		isLessThanQuarterHeightCollisionRight = false;
		isLessThanQuarterHeightCollisionLeftTop = false;
		isLessThanQuarterHeightCollisionRightTop = false;

		ignoreNextUnstick = false;

		// Reads the neighbours' move attempts, so it sees the state their own inputs left.
		UpdateBeingPushed ();

		base.UpdateControlVars ();
	}

	/// <summary>
	/// Marks this object as pushed right when any object touching its left side tried to move
	/// right, and pushed left in the mirrored case; each loop stops at the first match.
	/// </summary>
	private void UpdateBeingPushed () {
		isBeingPushedRight = false;
		for (int i=0; i<collisionInfo.Left.collisionsWithObjects.Count && !isBeingPushedRight; i++) {
			isBeingPushedRight = collisionInfo.Left.collisionsWithObjects [i].otherObject.hasTriedToMoveRight;
		}

		isBeingPushedLeft = false;
		for (int i=0; i<collisionInfo.Right.collisionsWithObjects.Count && !isBeingPushedLeft; i++) {
			isBeingPushedLeft = collisionInfo.Right.collisionsWithObjects [i].otherObject.hasTriedToMoveLeft;
		}
	}

	/// <summary>
	/// Clearing the cancel request also clears the cancelledBounce result, so an old result does
	/// not carry into later frames.
	/// </summary>
	public void SetCancelBounce(bool cancel){
		cancelBounce = cancel;
		if (!cancelBounce) {
			cancelledBounce = false;
		}
	}

	/// <summary>
	/// Also true for the frame after stepping off a terrain into empty space, while lastTerrain is
	/// still null.
	/// </summary>
	public override bool IsNotOnTerrain(){
		return (currentTerrain == null) || (wasOnTerrainLastFrame && lastTerrain == null);
	}

	public override bool IsOnNotReadedTerrain(){
		return (currentTerrain != null && !currentTerrain.IsReaded()) || (wasOnTerrainLastFrame && lastTerrain != null && !lastTerrain.IsReaded());
	}

	public override bool IsOnReadedTerrain() {
		return (currentTerrain != null && currentTerrain.IsReaded()) || (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded());
	}

	/// <summary>
	/// When sticking was set up on a terrain that was not readable yet, this waits until it is
	/// readable and the object is awake, recomputes the brown candidates and re-sticks in the same
	/// direction, trying roof first, then left, then right.
	/// </summary>
	private bool RecalculateStickingIfNeeded () {
		// if we are painting, in the same frame, possibly we received the pixel check values
		if (hasToRecalculateStickPixel && currentTerrain != null && currentTerrain.IsReaded() && !IsSleeping ()) {
			CalculateInitialCheckBrownPixels ();
			// The flags are cleared before SetSticked so that the Left and Right cases are not
			// blocked by the existing isStickedToTop.
			if (isStickedToTop) {
				isStickedToTop = false;
				isStickedToLeft = false;
				isStickedToRight = false;
				SetSticked (Direction.Roof, ignoreNextUnstick);
			} else if (isStickedToLeft) {
				isStickedToTop = false;
				isStickedToLeft = false;
				isStickedToRight = false;
				SetSticked (Direction.Left, ignoreNextUnstick);
			} else if (isStickedToRight) {
				isStickedToTop = false;
				isStickedToLeft = false;
				isStickedToRight = false;
				SetSticked (Direction.Right, ignoreNextUnstick);
			}
			hasToRecalculateStickPixel = false;
			// Protects the restored stick from this frame's brown check; returning true skips the
			// normal brown processing for the frame.
			ignoreNextUnstick = true;

			return true;
		}

		return false;
	}

	public override void UpdateBrownStuff(){
		// no hay que ajustar pos al fisicas, porque con el marron ya se ajusta bien
		// si esta caminando por el suelo y el terreno es marron: hay que actualizar la posicion actual de la pixel del terreno (porque se puede ir moviendo esta por haber modificado su terreno)

		if (!RecalculateStickingIfNeeded ()) {
			
			// When the object was airborne last frame, is on terrain now and is stuck, the terrain
			// and its collisions are refreshed so the brown pixel is sampled on the right terrain.
			if (isOnTerrainThisFrame && !wasOnTerrainLastFrame && IsStickedNotFloor () ) {
				CalculateCurrentTerrain ();
				CheckCollisionsWithTerrain ();
			}

			// These copies feed WasStickedNotFloor for the rest of the frame.
			wasStickedToTop = isStickedToTop;
			wasStickedToLeft = isStickedToLeft;
			wasStickedToRight = isStickedToRight;

			// Drops every stick when the sampled pixel is no longer brown, for example after it
			// was repainted; this is skipped while the checkpoint removes all paint, and while the
			// stick is protected.
			if (!ignoreNextUnstick && !gameWorldManager.IsPerformingCheckPointRemoveAllPaintings () && 
				currentTerrain != null && currentTerrain.IsReaded () && 
				(currentTerrain.GetColor ((int)terrainPixelToCheckForBrown.x, (int)terrainPixelToCheckForBrown.y) != TerrainColor.Brown)) {
				isStickedToTop = false;
				isStickedToLeft = false;
				isStickedToRight = false;
			} 

			if (!IsSleeping ()) {
				ignoreNextUnstick = false;
			}

			// The brown floor flag is cleared here and set again only by a brown floor collision
			// later in the frame.
			isStickedFloor = false;
		}

	}

	public bool IsOnPhysicsTerrain(){
		return isOnTerrain; 
	}

	/// <summary>
	/// Limits how high a green bounce rises: above targetBounceHeight the bounce ends and y is
	/// clamped; while rising slowly under gravity alone, the speed is held at minVelocityToBounceY;
	/// a downward velocityModifier ends the bounce.
	/// </summary>
	public override void UpdateBounceStuff(){
		if (isBouncing) {
			float yVel = velocity.y;
			if (transform.position.y > targetBounceHeight) {
				isBouncing = false;
				yVel = 0f;
				transform.position = new Vector3 (transform.position.x, targetBounceHeight, transform.position.z);
			} else if (velocity.y <= physicsManager.minVelocityToBounceY && acceleration.y >= accelerationGravity.y) {
				yVel = physicsManager.minVelocityToBounceY;
				if (velocityModifier.y < 0f) {
					isBouncing = false;
				}
			}

			// The cap is the last uncapped speed times (0.1 + min(0.9, remaining/span)): target
			// 10, last height 6, y 8 and last speed 10 give 10*(0.1+0.5) = 6; with a zero span the
			// cap is 10%.
			float bounceSpeedCorrection;
			if(targetBounceHeight - lastNonCorrectedBounceHeight == 0){
				bounceSpeedCorrection = lastNonCorrectedBounceSpeed * 0.1f;
			}else{
				bounceSpeedCorrection = lastNonCorrectedBounceSpeed * (0.1f + Mathf.Min (0.9f, (targetBounceHeight - transform.position.y) / (targetBounceHeight - lastNonCorrectedBounceHeight)));
			}

			if (yVel > bounceSpeedCorrection) {
				// Over the cap, the speed becomes cap plus one frame of gravity (gravity y is
				// negative), and no more than the last speed: with g=20, dt=0.02 and cap 6 this
				// gives 6.4.
				yVel = Mathf.Min (lastNonCorrectedBounceSpeed, bounceSpeedCorrection - CalculateAccelerationGravity ().y * Time.deltaTime);
			} else {
				// Below the cap, the sample becomes the new reference for later caps.
				lastNonCorrectedBounceSpeed = yVel;
				lastNonCorrectedBounceHeight = transform.position.y;
			}

			velocity.y = yVel;
		}else if (transform.position.y > targetBounceHeight) {
			// Outside a bounce, the target follows any height gained, for example by a jump.
			SetTargetBounceHeight (transform.position.y);
		}
	}

	public void SetTargetBounceHeight (float h) {
		targetBounceHeight = h;
	}

	/// <summary>
	/// A teleport resyncs lastPosition and the pixel, so no sweep or correction runs across the
	/// jump, and the bounce target is reset to the new height.
	/// </summary>
	public override void SetPositionWithoutDetectingCollisions(Vector3 position) {
		base.SetPositionWithoutDetectingCollisions (position);
		lastPosition = transform.position;
		lastTerrainPixel = currentTerrainPixel;

		SetTargetBounceHeight (transform.position.y);
	}

	public float GetTargetBounceHeight (){
		return targetBounceHeight;
	}

	public override void CalculateCurrentTerrain() {
		base.CalculateCurrentTerrain ();

		// en el primer update lastposition se ha inicializado a la inicial
		// si estabamos en el aire y ahora en el terreno
		if (!wasOnTerrainLastFrame && isOnTerrainThisFrame) {
			lastTerrainPixel = currentTerrainPixel;
		}else if (isOnTerrainThisFrame && wasOnTerrainLastFrame) {
			// The terrain counts as changed only when the object was on terrain in both frames and
			// the id differs.
			hasChangedTerrainThisFrame = (lastCalculatedTerrainId != currentTerrain.id);
		} else {
			hasChangedTerrainThisFrame = false;
		}

		if (currentTerrain == null) {
			lastCalculatedTerrainId = -1;
		} else {
			lastCalculatedTerrainId = currentTerrain.id;
		}
	}

	/// <summary>
	/// Only the first call after being airborne counts as a landing; the bounce target is reset to
	/// the current height on every call.
	/// </summary>
	public override void SetGrounded (bool onTerrain) {
		if (!isGrounded) {
			isGrounded = true;
			justStartedFalling = false;
			hasBeenGroundedThisFrame = true;
		}
		isOnTerrain = onTerrain;
		wasOnTerrainBeforeStartedFalling = onTerrain;
		SetTargetBounceHeight (transform.position.y);
	}

	public override void SetOnAir () {
		// During a terrain change the grounded state is kept, so stepping across a seam does not
		// start a fall.
		if (isGrounded && !hasChangedTerrainThisFrame) {
			// A walk-off starts a grace period whose length depends on wasOverIce; gravity is off
			// while justStartedFalling holds.
			justStartedFalling = !isJumping && !isBouncing;
			if (justStartedFalling) {
				if(wasOverIce){
					timeToStartFalling = physicsManager.timeToStartFallingOnIce;
				}else{
					timeToStartFalling = physicsManager.timeToStartFalling;
				}
			}
			isGrounded = false;
			// Leaving the ground keeps the current horizontal speed as the air limit.
			SetWhiteMovementFactors ();
		}
		isOnTerrain = false;
	}

	/// <summary>
	/// True only when that side touches terrain and no objects, and the terrain check flagged the
	/// hit as low; other directions return false.
	/// </summary>
	public bool IsCollisionWithLessthanMaxTerrainAngle (Direction direction) {
		switch (direction) {
			case Direction.Left:
				return collisionInfo.Left.collisionsWithObjects.Count <= 0 && collisionInfo.Left.collisionWithTerrain.hasCollided && isLessThanQuarterHeightCollisionLeft;
			case Direction.Right:
				return collisionInfo.Right.collisionsWithObjects.Count <= 0 && collisionInfo.Right.collisionWithTerrain.hasCollided && isLessThanQuarterHeightCollisionRight;
		}

		return false;
	}

	/// <summary>
	/// Forces the side and roof checks even without movement: after brown was painted on the
	/// terrain last frame, in the air, or while stuck now or last frame.
	/// </summary>
	private bool NeedsCheckingBecauseOfBrown () {
		return (currentTerrain != null && currentTerrain.HasPaintedBrownLastFrame()) || (IsOnAir () || WasStickedNotFloor ()) || IsStickedNotFloor ();
	}

	public override void ResetAllCollisionsWithTerrain () {
		collisionInfo.ResetCollisionsWithTerrain (Direction.Right);
		collisionInfo.ResetCollisionsWithTerrain (Direction.Left);
		collisionInfo.ResetCollisionsWithTerrain (Direction.Floor);
		collisionInfo.ResetCollisionsWithTerrain (Direction.Roof);
	}

	public bool IsBeingPushedRight () {
		return isBeingPushedRight;
	}

	public bool IsBeingPushedLeft () {
		return isBeingPushedLeft;
	}

	public override void CheckCollisionsWithTerrain() {
		Vector2 floorFirstPositionAux;
		TerrainColor terrainColorAux;
		float wallAngleAux;
		int wallAngleIAux;
		Vector3 auxPosition;
		bool rightCollision = false;
		bool leftCollision = false;
		bool floorCollision = false;
		bool roofCollision = false;
		bool isLessThanQuarterHeightCollisionAuxLeft = false;
		bool isLessThanQuarterHeightCollisionAuxRight = false;
		//check right
		auxPosition = transform.position;
		Vector2 auxLastTerrainPixel = currentTerrainPixel;
		// Right is checked only on x movement, a brown reason, or a push from the left.
		if (lastPosition.x != transform.position.x || NeedsCheckingBecauseOfBrown () || IsBeingPushedRight ()){
			terrainColorAux = TerrainColor.White;
			wallAngleAux = 0f;
			wallAngleIAux = 0;
			collisionInfo.ResetCollisionsWithTerrain (Direction.Right);
			// Branches in order: on a change from a terrain lying to the left, the last terrain is
			// swept over the distance moved and the new one is then checked at its pixel; on any
			// other change only the new terrain is checked; on the same terrain the sweep runs
			// from the last pixel to the current one; after leaving terrain the old terrain is
			// swept up to its right edge.
			if (lastTerrain != null && hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()  && lastTerrain.quad.rightBound - physicsManager.terrainDistanceMargin <= currentTerrain.quad.leftBound){ //when changing terrain, we check against the terrain from which we came
				// Moving 0.1 world units with a pixel factor of 100 gives a sweep of 10 pixels on
				// the old terrain.
				rightCollision = !lastTerrain.CanAdvanceRight ((int)lastTerrainPixel.x, (int)(lastTerrainPixel.x + (transform.position.x - lastPosition.x) * lastTerrain.worldToTerrainPixelFactor.x), (int)lastTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle,  quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

				if (!rightCollision) {
					rightCollision = !currentTerrain.CanAdvanceRight ((int)currentTerrainPixel.x, (int)currentTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);
				} else {
					// A hit on the old terrain keeps the object on that terrain.
					currentTerrain = lastTerrain;
				}
			} else if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()) {
				rightCollision = !currentTerrain.CanAdvanceRight ((int)currentTerrainPixel.x, (int)currentTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

			} else if (isOnTerrainThisFrame && currentTerrain.IsReaded()) {
				rightCollision = !currentTerrain.CanAdvanceRight ((int)lastTerrainPixel.x, (int)currentTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

			} else if (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded()) {
				// we have walked out of the terrain, but what we have in front of this was a gap in our last terrain, so we check collisions against it
				if (GetTopRightPosition().x > lastTerrain.GetMaxPosition().x) {
					rightCollision = !lastTerrain.CanAdvanceRight ((int)lastTerrainPixel.x, lastTerrain.GetWidthInPixels (), (int)currentTerrainPixel.y, !IsOnAir (), 
						physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle,  quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

					if (rightCollision) {
						currentTerrain = lastTerrain;
					}
				}
			}

			// The hit is recorded and the position is snapped now; the color effect is applied
			// after the vertical checks.
			if (rightCollision) {
				collisionInfo.Right.AddCollision (terrainColorAux, null, wallAngleAux, wallAngleIAux);
				CorrectPosition (collisionInfo.Right.collisionWithTerrain);
			}
		}

		//check left
		if (!rightCollision && (lastPosition.x != transform.position.x || NeedsCheckingBecauseOfBrown () || IsBeingPushedLeft ())) {
			terrainColorAux = TerrainColor.White;
			wallAngleAux = 0f;
			wallAngleIAux = 0;

			// we don't want to re-apply collision effect twice
			leftCollision = false;
			collisionInfo.ResetCollisionsWithTerrain (Direction.Left);
			if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()  && lastTerrain.quad.leftBound + physicsManager.terrainDistanceMargin >= currentTerrain.quad.rightBound) { //when changing terrain, we check against the terrain from which we came
				leftCollision = !lastTerrain.CanAdvanceLeft ((int)lastTerrainPixel.x, (int)(lastTerrainPixel.x + (transform.position.x - lastPosition.x) * lastTerrain.worldToTerrainPixelFactor.x), (int)lastTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);
				if (!leftCollision) {
					leftCollision = !currentTerrain.CanAdvanceLeft ((int)currentTerrainPixel.x, (int)currentTerrainPixel.x, (int)currentTerrainPixel.y, isOnTerrain, 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);
				} else {
					currentTerrain = lastTerrain;
				}
			} else if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()) {
				leftCollision = !currentTerrain.CanAdvanceLeft ((int)currentTerrainPixel.x,(int) currentTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);

			} else if (isOnTerrainThisFrame && currentTerrain.IsReaded()) {
				leftCollision = !currentTerrain.CanAdvanceLeft ((int)lastTerrainPixel.x, (int)currentTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);
			} else if (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded()) {
				// we have walked out of the terrain, but what we have in back of this was a gap in our last terrain, so we check collisions against it
				if (GetBottomLeftPosition().x < lastTerrain.GetMinPosition().x) {
					leftCollision = !lastTerrain.CanAdvanceLeft ((int)lastTerrainPixel.x, 0, (int)currentTerrainPixel.y, !IsOnAir (), 
						physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle,  quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);

					if (leftCollision) {
						currentTerrain = lastTerrain;
					}
				}
			}

			if (leftCollision) {
				collisionInfo.Left.AddCollision (terrainColorAux, null, wallAngleAux, wallAngleIAux);
				CorrectPosition (collisionInfo.Left.collisionWithTerrain);
			}
		}

		// ignore, for example green left, when moving vertical
		if (lastPosition.y != transform.position.y || NeedsCheckingBecauseOfBrown ()) {
			//check roof
			terrainColorAux = TerrainColor.White;
			wallAngleAux = 0f;
			wallAngleIAux = 0;
			// we don't want to re-apply collision effect twice
			roofCollision = false;
			collisionInfo.ResetCollisionsWithTerrain (Direction.Roof);

			// roof
			if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()  && lastTerrain.quad.topBound - physicsManager.terrainDistanceMargin >= currentTerrain.quad.bottomBound) { //when changing terrain, we check against the terrain from which we came
				roofCollision = lastTerrain.CheckRoof ((int)lastTerrainPixel.x, (int)lastTerrainPixel.y, (int)(lastTerrainPixel.y + (transform.position.y - lastPosition.y) * lastTerrain.worldToTerrainPixelFactor.y), 
								quad.width, quad.height, out roofTerrainAngle, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out possibleTerrainPixelToCheckForBrownTop);
				if (!roofCollision) {
					roofCollision = currentTerrain.CheckRoof ((int)currentTerrainPixel.x, (int)currentTerrainPixel.y, (int)currentTerrainPixel.y, 
									quad.width, quad.height, out roofTerrainAngle, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out possibleTerrainPixelToCheckForBrownTop);
				} else {
					currentTerrain = lastTerrain;
				}
			} else if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()) {
				roofCollision = currentTerrain.CheckRoof ((int)currentTerrainPixel.x, (int)lastTerrainPixel.y, (int)currentTerrainPixel.y, 
								quad.width, quad.height, out roofTerrainAngle, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out possibleTerrainPixelToCheckForBrownTop);
			} else if (isOnTerrainThisFrame && currentTerrain.IsReaded()) {
				roofCollision = currentTerrain.CheckRoof ((int)currentTerrainPixel.x, (int)lastTerrainPixel.y, (int)currentTerrainPixel.y, 
								quad.width, quad.height, out roofTerrainAngle, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out possibleTerrainPixelToCheckForBrownTop);
			} else if (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded()) {
				// we have walked out of the terrain, but what we have on top of this was a gap in our last terrain, so we check collisions against it
				if (GetTopRightPosition().y > lastTerrain.GetMaxPosition().y) {
					roofCollision = lastTerrain.CheckRoof ((int)currentTerrainPixel.x, (int)lastTerrainPixel.y, lastTerrain.GetHeightInPixels (), 
						quad.width, quad.height, out roofTerrainAngle, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out possibleTerrainPixelToCheckForBrownTop);

					if (roofCollision) {
						currentTerrain = lastTerrain;
					}
				}
			}

			if (roofCollision) {
				collisionInfo.Roof.AddCollision (terrainColorAux, null, wallAngleAux, wallAngleIAux);
				CorrectPosition (collisionInfo.Roof.collisionWithTerrain);
			}
		}

		// The floor is also checked when the object has just gone from stuck to grounded without
		// moving vertically.
		if (lastPosition.y != transform.position.y || (WasStickedNotFloor () && IsGrounded())) {
			//check floor
			terrainColorAux = TerrainColor.White;
			wallAngleAux = 0f;
			wallAngleIAux = 0;

			// we don't want to re-apply collision effect twice
			floorCollision = false;
			collisionInfo.ResetCollisionsWithTerrain (Direction.Floor);

			if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()  && lastTerrain.quad.bottomBound + physicsManager.terrainDistanceMargin >= currentTerrain.quad.topBound) { //when changing terrain, we check against the terrain from which we came
				floorCollision = lastTerrain.CheckFloor ((int)lastTerrainPixel.x, (int)lastTerrainPixel.y, (int)(lastTerrainPixel.y + (transform.position.y - lastPosition.y) * lastTerrain.worldToTerrainPixelFactor.y), 
					quad.width, quad.height, !IsOnAir () && !IsStickedNotFloor(), physicsManager.maxAngleHeight, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out terrainAngle,
					out isAtBorderLeft, out isAtBorderRight, out floorFirstPositionAux, out isSlidingLeft, out isSlidingRight);

				if (!floorCollision) {
					floorCollision = currentTerrain.CheckFloor ((int)currentTerrainPixel.x, (int)currentTerrainPixel.y, (int)currentTerrainPixel.y, 
						quad.width, quad.height, !IsOnAir (), physicsManager.maxAngleHeight, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out terrainAngle,
						out isAtBorderLeft, out isAtBorderRight, out floorFirstPositionAux, out isSlidingLeft, out isSlidingRight);

				} else {
					currentTerrain = lastTerrain;
				}
			} else if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()) {
				floorCollision = currentTerrain.CheckFloor ((int)currentTerrainPixel.x, (int)currentTerrainPixel.y, (int)currentTerrainPixel.y, 
					quad.width, quad.height, !IsOnAir () && !IsStickedNotFloor(), physicsManager.maxAngleHeight, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out terrainAngle,
					out isAtBorderLeft, out isAtBorderRight, out floorFirstPositionAux, out isSlidingLeft, out isSlidingRight);
			} else if (isOnTerrainThisFrame && currentTerrain.IsReaded()) {
				floorCollision = currentTerrain.CheckFloor ((int)currentTerrainPixel.x, (int)lastTerrainPixel.y, (int)currentTerrainPixel.y, 
					quad.width, quad.height, !IsOnAir () && !IsStickedNotFloor(), physicsManager.maxAngleHeight, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out terrainAngle,
					out isAtBorderLeft, out isAtBorderRight, out floorFirstPositionAux, out isSlidingLeft, out isSlidingRight);

			} else if (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded()) {
				// we have walked out of the terrain, but what we have under this was a gap in our last terrain, so we check collisions against it
				if (GetBottomLeftPosition().y < lastTerrain.GetMinPosition().y) {
					floorCollision = lastTerrain.CheckFloor ((int)currentTerrainPixel.x, (int)lastTerrainPixel.y, 0, 
						quad.width, quad.height, !IsOnAir () && !IsStickedNotFloor(), physicsManager.maxAngleHeight, out terrainColorAux, out wallAngleAux, out wallAngleIAux, out terrainAngle,
						out isAtBorderLeft, out isAtBorderRight, out floorFirstPositionAux, out isSlidingLeft, out isSlidingRight);

					if (floorCollision) {
						currentTerrain = lastTerrain;
					}
				}
			}

			if (floorCollision) {
				collisionInfo.Floor.AddCollision (terrainColorAux, null, wallAngleAux, wallAngleIAux);
				CorrectPosition (collisionInfo.Floor.collisionWithTerrain);
			}
		}

		// aplicar los efectos del ROOF y FLOOR
		if (roofCollision) {
			ApplyColorEffect (collisionInfo.Roof.collisionWithTerrain);
		}
		if (floorCollision) {
			ApplyColorEffect (collisionInfo.Floor.collisionWithTerrain);
		} else {
			// cuando hay playermovable encima (como la paleta) uno no puede aplicar physics traspasables, ya que este ultimo evento mira si hay playermovable para resetear la velocidad y etc para controlar platformas moviles
			ApplyTraspassableTerrainEffectFloor ();
		}

		// si hay colision por arriba o por abajo, hay que comprobar colisiones por los lados, 
		// esto es util en cuanto a desplazamiento con colisiones - sino hay que hacer ya una deteccion de colision, pero muy estricta
		// ... pero en brown no es necesario, porque ya nos importa poco dejarnos pixeles pegadillos
		if (floorCollision || roofCollision) {
			// right
			// si hemos colisionado a derechas, y la pixel de colision tiene altura suficiente, detectar colisiones
			if (!wasStickedToTop && ((collisionInfo.Right.collisionWithTerrain.hasCollided && !isLessThanQuarterHeightCollisionAuxRight) || lastPosition.x != transform.position.x)) {
				// check right
				terrainColorAux = TerrainColor.White;
				wallAngleAux = 0f;
				wallAngleIAux = 0;
				// we don't want to re-apply collision effect twice
				rightCollision = false;
				collisionInfo.ResetCollisionsWithTerrain (Direction.Right);
				if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()  && lastTerrain.quad.rightBound - physicsManager.terrainDistanceMargin <= currentTerrain.quad.leftBound) {//when changing terrain, we check against the terrain from which we came
					rightCollision = !lastTerrain.CanAdvanceRight ((int)lastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);
					if (!rightCollision) {
						rightCollision = !currentTerrain.CanAdvanceRight ((int)auxLastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
									physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);
					} else {
						currentTerrain = lastTerrain;
					}
				} else if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()) {
					rightCollision = !currentTerrain.CanAdvanceRight ((int)auxLastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

				} else if (currentTerrain.IsReaded()) {
					rightCollision = !currentTerrain.CanAdvanceRight ((int)lastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

				} else if (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded()) {
					// we have walked out of the terrain, but what we have in front of this was a gap in our last terrain, so we check collisions against it
					if (GetTopRightPosition().x > lastTerrain.GetMaxPosition().x) {
						rightCollision = !lastTerrain.CanAdvanceRight ((int)lastTerrainPixel.x, lastTerrain.GetWidthInPixels (), (int)currentTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle,  quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxRight, out isLessThanQuarterHeightCollisionRight, out isLessThanQuarterHeightCollisionRightTop, out possibleTerrainPixelToCheckForBrownRight);

						if (rightCollision) {
							currentTerrain = lastTerrain;
						}
					}
				}
				if (rightCollision) {
					collisionInfo.Right.AddCollision (terrainColorAux, null, wallAngleAux, wallAngleIAux);
					CorrectPosition (collisionInfo.Right.collisionWithTerrain);
				} else {
					// With no side hit, x and the pixel x go back to their values before the first
					// horizontal correction, so an earlier correction against a wall that is no
					// longer in reach is undone.
					transform.position = new Vector3 (auxPosition.x, transform.position.y, transform.position.z);
					currentTerrainPixel = new Vector2 (auxLastTerrainPixel.x, currentTerrainPixel.y);
				}
			}

			// left
			// si hemos colisionado a izquierdas, y la pixel de colision tiene altura suficiente, aplicar los efectos
			if (!wasStickedToTop && ((collisionInfo.Left.collisionWithTerrain.hasCollided && !isLessThanQuarterHeightCollisionAuxLeft) || lastPosition.x != transform.position.x)) {
				// check left
				terrainColorAux = TerrainColor.White;
				wallAngleAux = 0f;
				wallAngleIAux = 0;
				// we don't want to re-apply collision effect twice
				leftCollision = false;
				collisionInfo.ResetCollisionsWithTerrain (Direction.Left);
				if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()  && lastTerrain.quad.leftBound + physicsManager.terrainDistanceMargin >= currentTerrain.quad.rightBound) { //when changing terrain, we check against the terrain from which we came
					leftCollision = !lastTerrain.CanAdvanceLeft ((int)lastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);
					if (!leftCollision) {
						leftCollision = !currentTerrain.CanAdvanceLeft ((int)auxLastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
									physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);
					} else {
						currentTerrain = lastTerrain;
					}
				} else if (hasChangedTerrainThisFrame && lastTerrain.IsReaded() && currentTerrain.IsReaded()) {
					leftCollision = !currentTerrain.CanAdvanceLeft ((int)auxLastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);

				} else if (currentTerrain.IsReaded()) {
					leftCollision = !currentTerrain.CanAdvanceLeft ((int)lastTerrainPixel.x, (int)auxLastTerrainPixel.x, (int)currentTerrainPixel.y, !IsOnAir (), 
								physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle, quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);
				} else if (wasOnTerrainLastFrame && lastTerrain != null && lastTerrain.IsReaded()) {
					// we have walked out of the terrain, but what we have in back of this was a gap in our last terrain, so we check collisions against it
					if (GetBottomLeftPosition().x < lastTerrain.GetMinPosition().x) {
						leftCollision = !lastTerrain.CanAdvanceLeft ((int)lastTerrainPixel.x, 0, (int)currentTerrainPixel.y, !IsOnAir (), 
							physicsManager.maxAngleHeight, physicsManager.maxTerrainAngle,  quad.width, quad.height, out wallAngleAux, out wallAngleIAux, out terrainColorAux, out isLessThanQuarterHeightCollisionAuxLeft, out isLessThanQuarterHeightCollisionLeft, out isLessThanQuarterHeightCollisionLeftTop, out possibleTerrainPixelToCheckForBrownLeft);

						if (leftCollision) {
							currentTerrain = lastTerrain;
						}
					}
				}
				if (leftCollision) {
					collisionInfo.Left.AddCollision (terrainColorAux, null, wallAngleAux, wallAngleIAux);
					CorrectPosition (collisionInfo.Left.collisionWithTerrain);
				} else if(!rightCollision){
					transform.position = new Vector3 (auxPosition.x, transform.position.y, transform.position.z);
					currentTerrainPixel = new Vector2 (auxLastTerrainPixel.x, currentTerrainPixel.y);
				}
			}
		}

		// Side color effects run last, using the final collision data.
		if (rightCollision) {
			ApplyColorEffect (collisionInfo.Right.collisionWithTerrain);
		}
		if (leftCollision) {
			ApplyColorEffect (collisionInfo.Left.collisionWithTerrain);
		}

		CheckSliding ();
	}

	/// <summary>
	/// Runs at the end of every terrain check.
	/// </summary>
	protected void CheckSliding () {
		if (IsSliding ()) {
			timeSliding += Time.deltaTime;
		} else {
			timeSliding = 0;
		}
	}

	protected virtual void ApplyVelocityCorrection(){
		rigidbody.velocity = Vector3.zero;
	}

	/// <summary>
	/// Attaches the object to a brown surface: it stops, goes into the air state and takes sticked
	/// factors; it returns false without changes when sticking is disabled or prevented.
	/// </summary>
	public bool SetSticked (Direction stickingDirection, bool ignoreNextUnstick) {
		if (enableSticking && !preventFromStickingToWall) {
			// A side hit flagged as low at the top becomes a roof stick.
			if ((stickingDirection == Direction.Left && isLessThanQuarterHeightCollisionLeftTop) || (stickingDirection == Direction.Right && isLessThanQuarterHeightCollisionRightTop)) {
				stickingDirection = Direction.Roof;
			}

			this.ignoreNextUnstick = ignoreNextUnstick;
			switch (stickingDirection) {
			case Direction.Floor:
				// cannot stick to the floor actually... must be falling
				break;
			case Direction.Roof:
				terrainPixelToCheckForBrown = possibleTerrainPixelToCheckForBrownTop;
				isStickedToTop = true;
				isStickedToLeft = false;
				isStickedToRight = false;
				break;
			case Direction.Left:
				terrainPixelToCheckForBrown = possibleTerrainPixelToCheckForBrownLeft;
				// A side stick does not replace a roof stick, but it still updates the pixel to
				// sample.
				if (!isStickedToTop) {
					isStickedToLeft = true;
					isStickedToRight = false;
				}
				break;
			case Direction.Right:
				terrainPixelToCheckForBrown = possibleTerrainPixelToCheckForBrownRight;
				if (!isStickedToTop) {
					isStickedToRight = true;
					isStickedToLeft = false;
				}
				break;
			}
			SetVelocity (Vector3.zero);
			SetOnAir ();
			SetStickedMovementFactors ();

			return true;
		}

		return false;
	}

	// efecto global de aplicar fisicas segun la terreno y direccion de colision
	public virtual void ApplyBrownEffect (VD_Collision collision) {
		ApplyNonTraspassableTerrainEffect (collision);
		//el estar sobre el suelo ya controla el rebote (porque se pone la pos de la pixel en la que se aterriza)
		isBouncing = false;
		SetTargetBounceHeight (transform.position.y);
		switch (collision.direction){
		case Direction.Floor:
			SetBrownMovementFactors ();
			isStickedFloor = true;
			break;
		case Direction.Left:
			// not grounded implies terrain angle >= maxAngleHeight
			if (!isLessThanQuarterHeightCollisionLeft || WasStickedNotFloor ()) {
				if (!isStickedToTop && enableSticking && SetSticked (collision.direction, false)) {
					if (!WasStickedNotFloor ()) {
						// crear particulas sticked arriba...
						if (spawnParticles) {
							Vector3 pos = GetCenterLeftPosition ();
							float height = GetHeight () * 0.5f;
							gameWorldManager.InitParticle (ParticleType.Sticked, TextAnchor.MiddleCenter, new Vector3 (pos.x + height, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, 270), height);
						}
					}
				}
			}
			break;
		case Direction.Right:
			// not grounded implies terrain angle >= maxAngleHeight
			if (!isLessThanQuarterHeightCollisionRight || WasStickedNotFloor ()) {
				if (!isStickedToTop && enableSticking && SetSticked (collision.direction, false)) {
					if (!WasStickedNotFloor ()) {
						// crear particulas sticked
						if (spawnParticles) {
							Vector3 pos = GetCenterRightPosition ();
							float height = GetHeight () * 0.5f;
							gameWorldManager.InitParticle (ParticleType.Sticked, TextAnchor.MiddleCenter, new Vector3 (pos.x - height, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, 90), height);
						}
					} 
				}
			}
			break;
		case Direction.Roof:
			// not grounded implies terrain angle >= maxAngleHeight
			if (!IsGrounded ()) {
				if (enableSticking && SetSticked (collision.direction, false)) {
					if (!WasStickedNotFloor ()) {
						// crear particulas sticked arriba...
						if (spawnParticles) {
							Vector3 pos = GetTopCenterPosition ();
							gameWorldManager.InitParticle (ParticleType.Sticked, TextAnchor.MiddleCenter, new Vector3 (pos.x, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, 180 + roofTerrainAngle), GetWidth ());
						}
					}
				}
			}
			break;
		}
	}
	/// <summary>
	/// Black floors set black movement factors; other directions only get the non-traspassable
	/// effect.
	/// </summary>
	public virtual void ApplyBlackEffect (VD_Collision collision) {
		if (collision.direction == Direction.Floor) {
			SetBlackMovementFactors ();
		}
		ApplyNonTraspassableTerrainEffect (collision);
	}
	/// <summary>
	/// Yellow uses the black factors as well.
	/// </summary>
	public virtual void ApplyYellowEffect (VD_Collision collision) {
		if (collision.direction == Direction.Floor) {
			SetBlackMovementFactors ();
		}
		ApplyNonTraspassableTerrainEffect (collision);
	}
	/// <summary>
	/// redApplyed is never cleared here; it drives the fire particle in UpdateControlVars.
	/// </summary>
	public virtual void ApplyRedEffect (VD_Collision collision) {
		if (collision.direction == Direction.Floor) {
			SetBlackMovementFactors ();
		}
		if (!redApplyed) {
			redApplyed = true;
		}
		ApplyNonTraspassableTerrainEffect (collision);
	}
	/// <summary>
	/// A blue floor turns on blue factors and isOverIce, which makes UpdateControlVars show the ice
	/// particle.
	/// </summary>
	public virtual void ApplyBlueEffect (VD_Collision collision) {
		ApplyNonTraspassableTerrainEffect (collision);
		if (collision.direction == Direction.Floor) {
			SetBlueMovementFactors ();
			isOverIce = true;
		}
	}
	/// <summary>
	/// White floors put the object in the air; friction and acceleration switch to white while the
	/// speed limit is kept.
	/// </summary>
	public virtual void ApplyWhiteEffect (VD_Collision collision) {
		ApplyTraspassableTerrainEffect (collision);
		//las fisicas las ajustamos en funcion de la terreno en lo que estamos (y no con la deteccion de colision, que en white siempre es false)
		currentFrictionFactor = physicsManager.whiteFrictionFactor;
		currentAccelerationFactor = physicsManager.whiteAccelerationFactor;

	}

	public override float GetFrictionFactor () {
		return currentFrictionFactor;
	}

	/// <summary>
	/// Lands on another object: the center is put at the other's y plus its quad topBound plus half
	/// our height, and the terrain pixel y moves by the same distance; a shift of 0.05 with factor
	/// 100 moves it 5 pixels.
	/// </summary>
	protected virtual void ApplyObjectEffectFloor (VD_Collision collision) {
		Vector3 newPosition = transform.position;
		float currentHeight = quad.height * 0.5f;
		isBouncing = false;

		// encima del otro objeto
		newPosition.y = collision.otherObject.transform.position.y + collision.otherObject.quad.topBound + currentHeight;
		SetBlackMovementFactors ();

		// corregir la terreno y pos de la terreno en que estamos
		if (currentTerrain != null) {
			currentTerrainPixel.y = currentTerrainPixel.y + ((int)((newPosition.y - transform.position.y) * currentTerrain.worldToTerrainPixelFactor.y));
		}
		else if (wasOnTerrainLastFrame && lastTerrain != null){
			currentTerrainPixel.y = currentTerrainPixel.y + ((int)((newPosition.y - transform.position.y) * lastTerrain.worldToTerrainPixelFactor.y));
		}


		if (velocity.y < 0) {
			if (collision.otherObject.CanStackObjectsOnTop ()) {
				float auxXVelocity;
				// si el otro objeto va marcha atras en el raton
				if (velocity.x <= 0 && collision.otherObject.GetVelocity().x < 0) {
					auxXVelocity = Mathf.Min (velocity.x, collision.otherObject.GetVelocity ().x);
					if (auxXVelocity < velocity.x) {
						currentFrictionFactor = collision.otherObject.GetFrictionFactor ();
					}
					// si el otro objeto va "adelante" en el raton
				} else if ((velocity.x >= 0 && collision.otherObject.GetVelocity().x > 0)) {
					auxXVelocity = Mathf.Max (velocity.x, collision.otherObject.GetVelocity ().x);
					if (auxXVelocity > velocity.x) {
						currentFrictionFactor = collision.otherObject.GetFrictionFactor ();
					}
					// si los dos objetos tienen distinto signo la suma sirve
				} else {
					auxXVelocity = velocity.x + collision.otherObject.GetVelocity ().x;
				}
				velocity = new Vector3 (auxXVelocity, 0, velocity.z);
			} else {
				// An object that cannot be stacked on pushes the faller off, away from its center,
				// with the manager's push velocity mirrored for the left side.
				if (collision.otherObject.transform.position.x < transform.position.x) {
					SetVelocity (physicsManager.autoPushWhenCantStackForce);
				} else {
					SetVelocity (new Vector3 (-physicsManager.autoPushWhenCantStackForce.x, physicsManager.autoPushWhenCantStackForce.y, physicsManager.autoPushWhenCantStackForce.z));
				}
			}
		}
		transform.position = newPosition;
		SetGrounded (false);

	}

	/// <summary>
	/// Pushable only with a positive speed factor and a positive default x speed.
	/// </summary>
	public override bool IsPushable () {
		return currentMaxVelocityFactor > 0 && maxVelocityDefault.x > 0;
	}

	/// <summary>
	/// Walks the chain of touching objects in one direction and reports whether it ends at
	/// something fixed; every object is unmarked first so that the marks stop loops.
	/// </summary>
	public override bool IsConnectedToStatic (Direction collisionDirection, out TerrainColor collisionColor) {
		collisionColor = TerrainColor.White;
		if (!IsPushable ()) {
			collisionColor = TerrainColor.Black;
			return true;
		}

		physicsManager.UnMarkAllPhysicsObjects ();
		return IsConnectedToStaticRec (collisionDirection, out collisionColor);
	}

	/// <summary>
	/// Ends true with black at a stuck or unpushable object, true with the terrain color at a
	/// terrain hit, and false when the chain ends free; it follows the first neighbour not yet
	/// marked.
	/// </summary>
	public override bool IsConnectedToStaticRec (Direction collisionDirection, out TerrainColor collisionColor) {
		VD_CollisionDirection auxCollisionDirection = collisionInfo.GetCollisionDirection (collisionDirection);

		collisionColor = TerrainColor.White;
		marked = true;

		if (IsStickedNotFloor ()) {
			collisionColor = TerrainColor.Black;
			return true;
		}

		if (auxCollisionDirection.collisionWithTerrain.hasCollided) {
			collisionColor = auxCollisionDirection.collisionWithTerrain.collisionColor;
			return true;
		}

		for (int i = 0; i < auxCollisionDirection.collisionsWithObjects.Count; i++) {
			if (!auxCollisionDirection.collisionsWithObjects [i].otherObject.IsPushable ()) {
				collisionColor = TerrainColor.Black;
				return true;
			}

			if (!auxCollisionDirection.collisionsWithObjects [i].otherObject.marked) {
				return auxCollisionDirection.collisionsWithObjects [i].otherObject.IsConnectedToStaticRec (collisionDirection, out collisionColor);
			}
		}

		return false;
	}

	/// <summary>
	/// Puts the other object against our right side, unless its chain to the right is blocked.
	/// </summary>
	private void SetOtherObjectToThisRightBorder (VD_Collision collision) {
		TerrainColor collisionColor;
		if (!collision.otherObject.IsConnectedToStatic (Direction.Right, out collisionColor)) {
			collision.otherObject.transform.position = new Vector3 (GetCenterRightPosition ().x + collision.otherObject.quad.width * 0.5f, collision.otherObject.transform.position.y, collision.otherObject.transform.position.z);
		}
	}

	private void SetOtherObjectToThisLeftBorder (VD_Collision collision) {
		TerrainColor collisionColor;
		if (!collision.otherObject.IsConnectedToStatic (Direction.Left, out collisionColor)) {
			collision.otherObject.transform.position = new Vector3 (GetCenterLeftPosition ().x - collision.otherObject.quad.width * 0.5f, collision.otherObject.transform.position.y, collision.otherObject.transform.position.z);
		}
	}

	/// <summary>
	/// Puts this object against the other's right side, unless this object's chain to the right is
	/// blocked.
	/// </summary>
	private void SetThisToOtherObjectRightBorder (VD_Collision collision) {
		TerrainColor collisionColor;
		if (!IsConnectedToStatic (Direction.Right, out collisionColor)) {
			transform.position = new Vector3 (collision.otherObject.GetCenterRightPosition ().x + quad.width * 0.5f, transform.position.y, transform.position.z);
		}
	}

	private void SetThisToOtherObjectLeftBorder (VD_Collision collision) {
		TerrainColor collisionColor;
		if (!IsConnectedToStatic (Direction.Left, out collisionColor)) {
			transform.position = new Vector3 (collision.otherObject.GetCenterLeftPosition ().x - quad.width * 0.5f, transform.position.y, transform.position.z);
		}
	}

	// las fisicas que afectaran a en que terreno estamos esta en funcion de aceleraciones, por lo que este metodo debe dar la aceleracion del input actual para el metodo getCurrentMaxVelocity
	public override Vector3 GetAccelerationInput () {
		return accelerationInput;
	}

	/// <summary>
	/// Handles an object touching our left side: a blocked one stops leftward motion (or bounces us
	/// off green) and we are placed at its right edge; a character with input shares velocity with
	/// a pushable object; otherwise two free pushables trade velocities.
	/// </summary>
	protected virtual void ApplyObjectEffectLeft (VD_Collision collision) {
		TerrainColor collisionColor = TerrainColor.Black;
		if (!collision.otherObject.IsPushable () || collision.otherObject.IsConnectedToStatic (Direction.Left, out collisionColor)) {
			// ajustar pos
			if (collisionColor != TerrainColor.Green) {
				if (velocity.x < 0 ) {
					SetVelocity (new Vector3(0, velocity.y, velocity.z));
				}
				isPushingSomething = accelerationInput.x < 0 && collision.otherObject.isPushable;
			} else {
				ApplyGreenEffectLeft ();
			}
			SetThisToOtherObjectRightBorder (collision);

		} else if (IsCharacter() && collision.otherObject.IsPushable () && accelerationInput.x != 0) {
			Vector3 thisVelocity = velocity;
			Vector3 otherObjectVelocity = collision.otherObject.GetVelocity ();
			// for characters, infect velocities of different signs it really doesnt matter
			float auxXVelocity;
			// On opposite signs the character takes the sum and the other object takes the
			// character's velocity, as in the existing comment on differing signs.
			if ((thisVelocity.x < 0 && otherObjectVelocity.x > 0) || (thisVelocity.x > 0 && otherObjectVelocity.x < 0)) {
				auxXVelocity = thisVelocity.x + otherObjectVelocity.x;
				collision.otherObject.SetVelocity (new Vector3 (thisVelocity.x, otherObjectVelocity.y, otherObjectVelocity.z));
			} else if (thisVelocity.x < otherObjectVelocity.x) {
				auxXVelocity = Mathf.Max (thisVelocity.x, GetMaxXVelocityFromLeftConnectedCollisions ());
				collision.otherObject.SetVelocity (new Vector3 (auxXVelocity, otherObjectVelocity.y, otherObjectVelocity.z));
			} else {
				auxXVelocity = thisVelocity.x;
				collision.otherObject.SetVelocity (new Vector3 (auxXVelocity, otherObjectVelocity.y, otherObjectVelocity.z));
			}
			SetVelocity (new Vector3 (auxXVelocity, thisVelocity.y, thisVelocity.z));
			SetThisToOtherObjectRightBorder (collision);
			isPushingSomething = accelerationInput.x < 0 && collision.otherObject.isPushable;
		} else if (collision.otherObject.IsPushable () && IsPushable ()) {
			// if the other is not a char in a down direction (from up the directionality not seeing the input)
			if (!collision.otherObject.IsCharacter () || collision.otherObject.GetAccelerationInput().x == 0) {
				// si no hay algo no empujable empujando por la derecha
				if (!collision.otherObject.IsCollisionWithObject (Direction.Right, this)) {
					ApplyTwoPushableHoritzontalCollision (collision, Direction.Left);
				}
			}
		}
	}

	/// <summary>
	/// With maxVelocityDefault.x 5 and a factor of 0.6 the x limit is 3.
	/// </summary>
	public override Vector3 GetCurrentMaxVelocity () {
		return (new Vector3(maxVelocityDefault.x * currentMaxVelocityFactor, maxVelocityDefault.y, maxVelocityDefault.z));
	}

	protected bool IsDifferentSign (float a, float b) {
		return (a < 0 && b > 0) || (a > 0 && b < 0);
	}

	/// <summary>
	/// Swaps only x; each object keeps its own y and z.
	/// </summary>
	protected void SwapVelocities (VD_Physics obj1, VD_Physics obj2) {
		float velN = obj1.GetVelocity ().x;

		obj1.SetVelocity (new Vector3 (obj2.GetVelocity ().x, obj1.GetVelocity ().y, obj1.GetVelocity ().z));
		obj2.SetVelocity (new Vector3 (velN, obj2.GetVelocity ().y, obj2.GetVelocity ().z));
	}

	// dir is the direction of the collision from collision.otherObject's point of view
	// revisar los objetos que colisionan con collision.otherObject para ajustar velocidades y demas
	protected void ApplyTwoPushableHoritzontalCollision (VD_Collision collision, Direction dir) {
		float thisVel = velocity.x;
		float otherObjVel = collision.otherObject.GetVelocity ().x;
		float thisMaxVel = GetCurrentMaxVelocity ().x;
		float otherObjMaxVel = collision.otherObject.GetCurrentMaxVelocity ().x;

		VD_Physics thisC = this;
		VD_Physics otherObjC = collision.otherObject;

		if (dir == Direction.Right) {
			if (otherObjVel >= 0 && thisVel > otherObjVel) {
				if (otherObjMaxVel <= thisVel) {
					SwapVelocities (thisC, otherObjC);
					SetThisToOtherObjectLeftBorder (collision);
				}else{
					SwapVelocities (thisC, otherObjC);
					SetOtherObjectToThisRightBorder (collision);
				}
			}else if (thisVel <= 0 && otherObjVel < thisVel) {
				if (-thisMaxVel >= otherObjVel) {
					SwapVelocities (thisC, otherObjC);
					SetOtherObjectToThisRightBorder (collision);
				}else{
					SwapVelocities (thisC, otherObjC);
					SetThisToOtherObjectLeftBorder (collision);
				}
			}else if (IsDifferentSign (thisVel, otherObjVel)) {
				SwapVelocities (thisC, otherObjC);
				if (Mathf.Abs (thisVel) > Mathf.Abs (otherObjVel)) {
					SetOtherObjectToThisRightBorder (collision);
				}else{
					SetThisToOtherObjectLeftBorder (collision);
				}
			}
		} else if (dir == Direction.Left) {
			if (thisVel >= 0 && otherObjVel > thisVel) {
				if (thisMaxVel <= otherObjVel) {
					SwapVelocities (thisC, otherObjC);
					SetOtherObjectToThisLeftBorder (collision);
				}else{
					SwapVelocities (thisC, otherObjC);
					SetThisToOtherObjectRightBorder (collision);
				}
			}else if (otherObjVel <= 0 && thisVel < otherObjVel) {
				if (-otherObjMaxVel >= thisVel) {
					SwapVelocities (thisC, otherObjC);
					SetThisToOtherObjectRightBorder (collision);
				}else{
					SwapVelocities (thisC, otherObjC);
					SetOtherObjectToThisLeftBorder (collision);
				}
			}else if (IsDifferentSign (thisVel, otherObjVel)) {
				SwapVelocities (thisC, otherObjC);
				if (Mathf.Abs (thisVel) > Mathf.Abs (otherObjVel)) {
					SetOtherObjectToThisLeftBorder (collision);
				}else{
					SetThisToOtherObjectRightBorder (collision);
				}
			}
		}
	}

	protected virtual void ApplyObjectEffectRight (VD_Collision collision) {

		TerrainColor collisionColor = TerrainColor.Black;
		if (!collision.otherObject.IsPushable () || collision.otherObject.IsConnectedToStatic (Direction.Right, out collisionColor)) {
			// ajustar pos
			if (collisionColor != TerrainColor.Green) {
				if (velocity.x > 0 ) {
					SetVelocity (new Vector3(0, velocity.y, velocity.z));
				}
				isPushingSomething = accelerationInput.x > 0 && collision.otherObject.isPushable;
			} else {
				ApplyGreenEffectRight ();
			}
			SetThisToOtherObjectLeftBorder (collision);

		} else if (IsCharacter() && collision.otherObject.IsPushable () && accelerationInput.x != 0) {
			Vector3 thisVelocity = velocity;
			Vector3 otherObjectVelocity = collision.otherObject.GetVelocity ();
			// for characters, infect velocities of different signs it really doesnt matter
			float auxXVelocity;
			if ((thisVelocity.x < 0 && otherObjectVelocity.x > 0) || (thisVelocity.x > 0 && otherObjectVelocity.x < 0)) {
				auxXVelocity = thisVelocity.x + otherObjectVelocity.x;
				collision.otherObject.SetVelocity (new Vector3 (thisVelocity.x, otherObjectVelocity.y, otherObjectVelocity.z));
			} else if (thisVelocity.x > otherObjectVelocity.x) {
				auxXVelocity = Mathf.Min (thisVelocity.x, GetMinXVelocityFromRightConnectedCollisions ());
				collision.otherObject.SetVelocity (new Vector3 (auxXVelocity, otherObjectVelocity.y, otherObjectVelocity.z));
			} else {
				auxXVelocity = thisVelocity.x;
				collision.otherObject.SetVelocity (new Vector3 (auxXVelocity, otherObjectVelocity.y, otherObjectVelocity.z));
			}
			SetVelocity (new Vector3 (auxXVelocity, thisVelocity.y, thisVelocity.z));
			SetThisToOtherObjectLeftBorder (collision);
			isPushingSomething = accelerationInput.x > 0 && collision.otherObject.isPushable;
		} else if (collision.otherObject.IsPushable () && IsPushable ()) {
			// if the other is not a char in a down direction (from up the directionality not seeing the input)
			if (!collision.otherObject.IsCharacter () || collision.otherObject.GetAccelerationInput().x == 0) {
				// si no hay algo no empujable empujando por la izquierda
				if (!collision.otherObject.IsCollisionWithObject (Direction.Left, this)) {
					ApplyTwoPushableHoritzontalCollision (collision, Direction.Right);
				}
			}
		}
	}

	protected virtual void ApplyObjectEffectRoof (VD_Collision collision) {
		TerrainColor terrainColor;

		// Acts only when this object is not resting on something fixed, and only while moving up.
		if (!IsConnectedToStatic (Direction.Floor, out terrainColor)) {
			float wallHeight = quad.height * 0.5f;

			if (transform.position.y > lastPosition.y) {
				// Puts our top just under the other's bottom.
				transform.position = new Vector3 (transform.position.x, collision.otherObject.GetBottomCenterPosition ().y - wallHeight, transform.position.z);
				if (velocity.y > 0) {
					// Upward speed is passed on as a force only to a pushable object that is free
					// above; our own vertical speed is then zeroed.
					if (CanStackObjectsOnTop () && collision.otherObject.IsPushable() &&
						!collision.otherObject.IsConnectedToStatic (Direction.Roof, out terrainColor)) {
						collision.otherObject.AddForce (new Vector3 (0, velocity.y, 0));
					}
					SetVelocity (new Vector3 (velocity.x, 0, velocity.z));
				}

				OnRoofCollision (collision);
			}
		}
	}

	// efecto global de aplicar fisicas segun la terreno y direccion de colision
	private void ApplyObjectEffect (VD_Collision collision) {
		// Both objects must displace others for any object effect to run.
		if (displacesOtherObjectsWhenCollision && collision.otherObject != null && collision.otherObject.displacesOtherObjectsWhenCollision) {
			switch (collision.direction) {
			case Direction.Floor:
				ApplyObjectEffectFloor (collision);
				break;
			case Direction.Left:
				ApplyObjectEffectLeft (collision);
				break;
			case Direction.Right:
				ApplyObjectEffectRight (collision);
				break;
			case Direction.Roof:
				ApplyObjectEffectRoof (collision);
				break;
			}
		}
	}
	// corregir pos en funcion de colision y direccion
	private void CorrectPosition (VD_Collision collision) {
		// White contacts never move the object.
		if (collision.collisionColor != TerrainColor.White) {
			switch (collision.direction) {
			case Direction.Floor:
				CorrectPositionFloor (collision);
				break;
			case Direction.Left:
				CorrectPositionLeft (collision);
				break;
			case Direction.Right:
				CorrectPositionRight (collision);
				break;
			case Direction.Roof:
				CorrectPositionRoof (collision);
				break;
			}
		}
	}
	// aplica fisicas en funcion de la terreno y direccion de colision
	private void ApplyNonTraspassableTerrainEffect (VD_Collision collision) {
		switch (collision.direction){
		case Direction.Floor:
			ApplyNonTraspassableTerrainEffectFloor (collision);
			break;
		case Direction.Left:
			ApplyNonTraspassableTerrainEffectLeft(collision);
			break;
		case Direction.Right:
			ApplyNonTraspassableTerrainEffectRight(collision);
			break;
		case Direction.Roof:
			ApplyNonTraspassableTerrainEffectRoof(collision);
			break;
		}
	}
	/// <summary>
	/// Bounces away from a green wall on the left unless a landing or roof hit happened this frame:
	/// with a minimum of 5, vx -2 becomes 5 and vx -6 becomes 12; the neglect timer then holds
	/// input and friction off.
	/// </summary>
	protected void ApplyGreenEffectLeft () {
		if (!hasBeenGroundedThisFrame && !hasCollisionedWithTerrainRoofThisFrame) {
			// hacemos que salga disparado a la derecha!
			if (Mathf.Abs (velocity.x) < physicsManager.minGreenSidesBounceVelocity) {
				SetVelocity (new Vector3 (physicsManager.minGreenSidesBounceVelocity, velocity.y, velocity.z));
			} else if (velocity.x < 0) {
				SetVelocity (new Vector3 (-velocity.x * 2f, velocity.y, velocity.z));
			}

			neglectFrictionAfterCollisionWithGreenSidesTime = physicsManager.timeToNeglectFrictionAfterCollisionWithGreenSides;

			Vector3 pos = GetCenterLeftPosition ();
			float height = GetHeight () * 0.5f;
			if (spawnParticles) {
				gameWorldManager.InitParticle (ParticleType.Bounce, TextAnchor.MiddleCenter, new Vector3 (pos.x + 0.39f*height, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, 270), height);
			}

			numBounces ++;
		}
	}

	public bool HasCollidedWithGreenFloor() {
		return collisionInfo.Floor.collisionWithTerrain.hasCollided && collisionInfo.Floor.collisionWithTerrain.collisionColor == TerrainColor.Green;
	}
		
	/// <summary>
	/// Mirror of the left case: with a minimum of 5, vx 2 becomes -5 and vx 6 becomes -12.
	/// </summary>
	protected void ApplyGreenEffectRight () {
		if (!hasBeenGroundedThisFrame && !hasCollisionedWithTerrainRoofThisFrame) {
			// hacemos que salga disparado a la izquierda!
			if (Mathf.Abs (velocity.x) < physicsManager.minGreenSidesBounceVelocity) {
				SetVelocity (new Vector3 (-physicsManager.minGreenSidesBounceVelocity, velocity.y, velocity.z));
			} else if (velocity.x > 0) {
				SetVelocity (new Vector3 (-velocity.x * 2f, velocity.y, velocity.z));
			}

			neglectFrictionAfterCollisionWithGreenSidesTime = physicsManager.timeToNeglectFrictionAfterCollisionWithGreenSides;

			Vector3 pos = GetCenterRightPosition ();
			float height = GetHeight () * 0.5f;
			if (spawnParticles) {
				gameWorldManager.InitParticle (ParticleType.Bounce, TextAnchor.MiddleCenter, new Vector3 (pos.x - 0.39f*height, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, 90), height);
			}

			numBounces ++;
		}
	}
	// "roof" collision
	protected void ApplyGreenEffectRoof(VD_Collision collision) {
		if (transform.position.y >= lastPosition.y) {
			OnRoofCollision (collision);
			SetBlackMovementFactors ();

			hasCollisionedWithTerrainRoofThisFrame = true;

			Vector3 angleVect;
			// Within the bounce band the roof tilts the deflection; at 30 degrees, sin(-30°) =
			// -0.5, so vy 4 gives vx + 2 and vy -4.
			if (Mathf.Abs (roofTerrainAngle) >= physicsManager.minTerrainBounceAngle && Mathf.Abs (roofTerrainAngle) <= physicsManager.maxTerrainBounceAngle) {
				angleVect = new Vector3 (Mathf.Sin (-roofTerrainAngle * Mathf.Deg2Rad), Mathf.Cos (Mathf.Abs (roofTerrainAngle) * Mathf.Deg2Rad), 0);
			} else {
				angleVect = new Vector3 (0, 1, 0);
			}

			// The new y is min(-vy, 0), so upward speed is reversed into a fall and downward speed
			// is zeroed.
			SetVelocity (new Vector3 (velocity.x - velocity.y * angleVect.x, Mathf.Min (-velocity.y, 0), velocity.z - velocity.y * angleVect.z));
			isBouncing = false;

			Vector3 pos = GetTopCenterPosition ();
			if (spawnParticles) {
				gameWorldManager.InitParticle (ParticleType.Bounce, TextAnchor.LowerCenter, new Vector3 (pos.x, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, 180 + roofTerrainAngle), GetWidth ());
			}

			numBounces ++;
		}
	}
	// "floor" collision
	protected void ApplyGreenEffectFloor () {
		// comprobacion extra que no esta añadida a las demas funciones
		// modificado para evitar glitches con el tic bounce que se enceraba entre escenas
		if (transform.position.y <= lastPosition.y) {
			// Bounces only when airborne, not cancelled and falling faster than
			// minVelocityToBounceY.
			if (!cancelBounce && !isGrounded && velocity.y < -physicsManager.minVelocityToBounceY) {
				SetWhiteMovementFactors();
				isBouncing = true;
				isGrounded = true;
				hasBeenGroundedThisFrame = true;
				Vector3 angleVect;
				if (Mathf.Abs (terrainAngle) >= physicsManager.minTerrainBounceAngle && Mathf.Abs (terrainAngle) <= physicsManager.maxTerrainBounceAngle) {
					angleVect = new Vector3 (Mathf.Sin (-terrainAngle * Mathf.Deg2Rad), Mathf.Cos (Mathf.Abs (terrainAngle) * Mathf.Deg2Rad), 0);
				} else {
					angleVect = new Vector3 (0, 1, 0);
				}

				// Bounce speed is -vy*cos*1.2: on a flat floor vy -10 gives 12; at 20 degrees it
				// gives about 11.28, and vx changes by 10*sin(-20°), about -3.42.
				SetVelocity (new Vector3 (velocity.x - velocity.y * angleVect.x, Mathf.Max (-velocity.y * angleVect.y * 1.2f, 0), velocity.z - velocity.y * angleVect.z));
				// A tilted floor lowers a positive target by cos(angle), so sloped bounces rise
				// less.
				SetTargetBounceHeight (Mathf.Min (targetBounceHeight, targetBounceHeight * angleVect.y));
				lastNonCorrectedBounceHeight = transform.position.y;
				lastNonCorrectedBounceSpeed = velocity.y;

				Vector3 pos = GetBottomCenterPosition ();
				if (spawnParticles) {
					gameWorldManager.InitParticle (ParticleType.Bounce, TextAnchor.UpperCenter, new Vector3 (pos.x, pos.y, pos.z - 0.01f), Quaternion.Euler (0, 0, terrainAngle), GetWidth ());
				}

				numBounces ++;
			} else {
				// booleano extra para controlar rebotes en los que luego nos quedamos grounded, para controlar sitios donde se cortan rebotes (RayEnter - green) por ejemplo
				cancelledBounce = !isGrounded && velocity.y < -physicsManager.minVelocityToBounceY;
				SetBlackMovementFactors();
				SetGrounded (true);
				if(velocity.y < 0) {
					SetVelocity (new Vector3 (velocity.x, 0, velocity.z));
				}
			}
		}
	}

	public int GetNumBounces () {
		return numBounces;
	}

	public bool CancelledBounce () {
		return cancelledBounce;
	}

	public virtual void ApplyGreenEffect (VD_Collision collision) {
		switch (collision.direction) {
		case Direction.Floor:
			ApplyGreenEffectFloor();
			break;
		case Direction.Roof:
			ApplyGreenEffectRoof(collision);
			break;
		case Direction.Right:
			ApplyGreenEffectRight ();
			break;
		case Direction.Left:
			ApplyGreenEffectLeft ();
			break;
		}
	}

	// corregir pos en funcion de la terrene y direccion de colision
	private void CorrectPositionFloor (VD_Collision collision) {
		if(transform.position.y < lastPosition.y) {
			float y = collision.paramF + quad.height * 0.5f;

			if (!hasChangedTerrainThisFrame || Mathf.Abs (y - transform.position.y) <= physicsManager.maxPositionCorrectionIfChangedTerrain) {
				transform.position = new Vector3 (transform.position.x, y, transform.position.z);
				currentTerrainPixel.y = collision.paramI;
			}
		}
	}
	// corregir pos en funcion de la terrene y direccion de colision
	private void CorrectPositionRoof (VD_Collision collision) {
		if(transform.position.y > lastPosition.y) {
			float y = collision.paramF + quad.height * 0.5f;

			if (!hasChangedTerrainThisFrame || Mathf.Abs (y - transform.position.y) <= physicsManager.maxPositionCorrectionIfChangedTerrain) {
				transform.position = new Vector3 (transform.position.x, y, transform.position.z);
				currentTerrainPixel.y = collision.paramI;
			}
		}
	}
	// corregir pos en funcion de la terrene y direccion de colision
	private void CorrectPositionLeft (VD_Collision collision) {
		float x;
		if (IsGrounded ()) {
			x = collision.paramF;
		} else {
			x = collision.paramF - physicsManager.brownStickedPositionMargin;
		}

		if (x > transform.position.x) {
			if (!hasChangedTerrainThisFrame || Mathf.Abs (x - transform.position.x) <= physicsManager.maxPositionCorrectionIfChangedTerrain) {
				transform.position = new Vector3 (x, transform.position.y, transform.position.z);
				currentTerrainPixel.x = collision.paramI;
			}
		}
	}
	// corregir pos en funcion de la terrene y direccion de colision
	private void CorrectPositionRight (VD_Collision collision) {
		float x;
		if (IsGrounded ()) {
			x = collision.paramF;
		} else {
			x = collision.paramF + physicsManager.brownStickedPositionMargin;
		}

		if (x < transform.position.x) {
			if (!hasChangedTerrainThisFrame || Mathf.Abs (x - transform.position.x) <= physicsManager.maxPositionCorrectionIfChangedTerrain) {
				transform.position = new Vector3 (x, transform.position.y, transform.position.z);
				currentTerrainPixel.x = collision.paramI;
			}
		}
	}

	protected void ApplyNonTraspassableTerrainEffectFloor (VD_Collision collision) {
		// Stuck objects are not grounded by floor contact.
		if (!IsStickedNotFloor ()) {
			SetGrounded (true);
		}
		if (velocity.y < 0) {
			SetVelocity (new Vector3 (velocity.x, 0, velocity.z));
		}
	}

	protected virtual void ApplyNonTraspassableTerrainEffectRoof (VD_Collision collision) {
		OnRoofCollision (collision);

		hasCollisionedWithTerrainRoofThisFrame = true;

		// Only upward speed is stopped, so a fall continues.
		if (velocity.y > 0) {
			SetVelocity (new Vector3 (velocity.x, 0, velocity.z));
		}
		isBouncing = false;
	}

	private void OnRoofCollision (VD_Collision collision) {
		SetTargetBounceHeight (transform.position.y);
		isBouncing = false;
	}

	protected virtual void ApplyNonTraspassableTerrainEffectLeft (VD_Collision collision) {
		// bounce cancel when roof => ending this way avoids change velocity when jumping bouncing on green floor
		if (velocity.x < 0 && !hasBeenGroundedThisFrame && !hasCollisionedWithTerrainRoofThisFrame) {
			SetVelocity (new Vector3 (0, velocity.y, velocity.z));
		}

		// Pushing against a wall counts only with leftward input, no terrain change, and a hit not
		// flagged as low.
		isPushingSomething = accelerationInput.x < 0 && !hasChangedTerrainThisFrame && !isLessThanQuarterHeightCollisionLeft;
	}

	protected virtual void ApplyNonTraspassableTerrainEffectRight (VD_Collision collision) {
		// bounce cancel when roof => ending this way avoids change velocity when jumping bouncing on green floor
		if (velocity.x > 0 && !hasBeenGroundedThisFrame && !hasCollisionedWithTerrainRoofThisFrame) {
			SetVelocity (new Vector3 (0, velocity.y, velocity.z));
		}

		isPushingSomething = accelerationInput.x > 0 && !hasChangedTerrainThisFrame && !isLessThanQuarterHeightCollisionRight;
	}

	// aplica fisicas en funcion de la terreno y direccion de colision
	private void ApplyTraspassableTerrainEffect (VD_Collision collision) {
		Direction dir = collision.direction;
		if (dir == Direction.Floor) {
			ApplyTraspassableTerrainEffectFloor ();
		}
	}
	public virtual void ApplyTraspassableTerrainEffectFloor () {
		SetOnAir ();
	}

	protected virtual Vector3 CalculateAccelerationInput () {
		return Vector3.zero;
	}

	public bool IsSliding(){
		return isSlidingLeft || isSlidingRight;
	}

	/// <summary>
	/// Left takes priority when both slide flags are set.
	/// </summary>
	protected virtual Vector3 CalculateAccelerationSliding () {
		// deslizar cuando hay glitch que no se posiciona en el sitio justo, y se queda ligeramente colgado
		if (isSlidingLeft) {
			return new Vector3 (-slidingAcceleration, 0, 0);
		}
		if (isSlidingRight) {
			return new Vector3 (slidingAcceleration, 0, 0);
		}

		return Vector3.zero;
	}

	public override void LateUpdate () {
		//do nothing
	}

	public bool IsAtTerrainBorder () {
		return (collisionInfo.Floor.collisionWithTerrain.hasCollided && (isAtBorderLeft || isAtBorderRight));
	}

	/// <summary>
	/// No gravity during the falling grace; otherwise gravity applies when it is enabled and not
	/// paused, or while on a brown floor.
	/// </summary>
	protected Vector3 CalculateAccelerationGravity () {
		Vector3 calculatedAccelerationGravity = Vector3.zero;
		if (!justStartedFalling) {
			if ((!disactivateGravityTemporarily && affectedByGravity) || isStickedFloor) {
				calculatedAccelerationGravity = new Vector3 (0, -physicsManager.gravity, 0);
			}
		}
		return calculatedAccelerationGravity;
	}

	/// <summary>
	/// Moves vx toward zero without crossing it: vx 3 with friction 10 and dt 0.02 becomes 2.8, and
	/// vx 0.1 becomes 0.
	/// </summary>
	protected Vector3 ApplyFriction (Vector3 v) {
		float auxFrictionFactor = currentFrictionFactor;
		if (neglectFrictionAfterCollisionWithGreenSidesTime > 0) {
			auxFrictionFactor = physicsManager.afterGreenCollisionFrictionFactor;
		}
		if (v.x < 0) {
			v.x = v.x + auxFrictionFactor * Time.deltaTime;
			if (v.x > 0) {
				v.x = 0;
			}
		} else if (v.x > 0) {
			v.x = v.x - auxFrictionFactor * Time.deltaTime;
			if (v.x < 0) {
				v.x = 0;
			}
		}
		return (v);
	}

	/// <summary>
	/// Clamps x to the scaled limit and y to maxVelocityDefault.y, and always zeroes z.
	/// </summary>
	public override Vector3 ApplyMaxSpeed (Vector3 v) {
		Vector3 currentMaxVel = GetCurrentMaxVelocity ();
		if (v.x < -currentMaxVel.x) {
			v = new Vector3 (-currentMaxVel.x, v.y, v.z);
		} else if (v.x > currentMaxVel.x) {
			v = new Vector3 (currentMaxVel.x, v.y, v.z);
		}
		if (v.y < -currentMaxVel.y) {
			v = new Vector3 (v.x, -currentMaxVel.y, v.z);
		} else if (v.y > currentMaxVel.y) {
			v = new Vector3 (v.x, currentMaxVel.y, v.z);
		}
		v.z = 0f;
		return (v);
	}

	/// <summary>
	/// Stores or replaces the acceleration for this id.
	/// </summary>
	public override void SetAccelerationModifier (int id, Vector3 a) {
		if (!accelerationModifiers.ContainsKey (id)) {
			accelerationModifiers [id] = new Vector3 ();
		}

		accelerationModifiers [id] = a;
	}

	/// <summary>
	/// The Dictionary indexer throws KeyNotFoundException for an id never set.
	/// </summary>
	public Vector3 GetAccelerationModifier (int id) {
		return accelerationModifiers [id];
	}

	public Vector3 GetAccelerationFromModifiers () {
		Vector3 calculatedAcceleration = Vector3.zero;

		foreach (KeyValuePair<int, Vector3> a in accelerationModifiers) {
			calculatedAcceleration += a.Value;
		}

		return calculatedAcceleration;
	}

	// mover el objeto (velocidad, aceleracion y demas)
	public override void Move () {
		// calcular accelerations
		accelerationInput = CalculateAccelerationInput ();
		// During a green side bounce, horizontal input is ignored.
		if (neglectFrictionAfterCollisionWithGreenSidesTime > 0) {
			accelerationInput = new Vector3 (0, accelerationInput.y, accelerationInput.z);
		}
		accelerationGravity = CalculateAccelerationGravity (); // normalmente solo la que tiene sentido es la del eje y
		accelerationSliding = CalculateAccelerationSliding ();
		Vector3 accelerationFromModifiers = GetAccelerationFromModifiers ();

		// calcular acceleration total
		acceleration = accelerationInput + accelerationSliding + accelerationGravity + accelerationFromModifiers;
		// Only x is scaled by the surface, so gravity stays the same on every color.
		acceleration = new Vector3 (acceleration.x * currentAccelerationFactor, acceleration.y, acceleration.z);

		// Order matters: acceleration, then friction, then the speed clamp, so the clamp has the
		// last word.
		velocity = velocity + acceleration * Time.deltaTime;
		velocity = ApplyFriction (velocity);
		velocity = ApplyMaxSpeed (velocity);

		Vector3 positionToMoveThisFrame;
		// si esta flotando no anadimos la velocity modifer calculada por el tic bounce -> pq el tic bouce es constante hacia arriba y hay que interpolarlo en si
		// o si la terreno de por debajo no es marron, ya que la terreno marron hara colisones con floor y pos corregidas
		if (!isStickedFloor) {
			positionToMoveThisFrame = velocity + velocityModifier;
		} else {
			positionToMoveThisFrame = velocity;
		}

		// Any downward modifier ends the bounce and resets its target.
		if (velocityModifier.y < 0 || accelerationFromModifiers.y < 0) {
			SetTargetBounceHeight (transform.position.y);
			isBouncing = false;
		}

		// Stuck objects neither move nor keep velocity.
		if (IsStickedNotFloor()) {
			positionToMoveThisFrame = Vector3.zero;
			SetVelocity (Vector3.zero);
		}

		lastAppliedVelocity = positionToMoveThisFrame;

		// While skipFrames is positive, only y moves, and one skipped frame is used up per call.
		if (skipFrames <= 0) {
			transform.position = transform.position + positionToMoveThisFrame * Time.deltaTime;
		} else {
			transform.position = new Vector3 (transform.position.x, transform.position.y + positionToMoveThisFrame.y * Time.deltaTime, transform.position.z);
			skipFrames--;
		}
	}
}
