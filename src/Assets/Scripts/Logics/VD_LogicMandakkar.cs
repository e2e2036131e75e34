/*
 * Drives a flying enemy through a state machine. After Enable sets recentEnabled, a Disactivated
 * instance enters Spawn and flies from where it stands toward the target given to
 * SetTargetPositionAfterSpawn. It then patrols with random movement until the player stays inside
 * its sight quad long enough, then charges in a fixed direction until it collides, is killed or
 * runs out of time, and finally explodes and deactivates. UpdateState chooses the next state and
 * ChangeState runs each state's entry actions before handing off to the base class.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
[RequireComponent(typeof(VD_PhysicsFlyingCharacter))]
public class VD_LogicMandakkar : VD_Logic
{
	private VD_PhysicsFlyingCharacter physicsComponent;
	private VD_GraphicsSprite sprite;
	private VD_PhysicsCharacter physicsBorn;
	private VD_GameCamera cam;
	private VD_ScreenManager screenManager;
	private float moveToPositionSpeed;
	
	public float chaseRangeFront = 50f;
	public float chaseRangeBack = 50f;
	public float chaseVisualHeightRange = 50f;

	public float walkSpeed;
	public float moveToPositionSpeedBase = 80f;
	public float moveToPositionSpeedVariancePerc = 0.25f;
	public float kamikazedSpeed = 40f;
	public float losingTarget = 1f;
	public float patrollingSpeed = 1f;
	/// <summary>
	/// Counts down during Attack; timeToDieNow keeps the starting value from Initialize and
	/// restores it on every entry to Attack.
	/// </summary>
	private float timeToDie = 3f;
	public float timeToAttack = 0.5f;
	public float zPosition = -5.85f;
	
	private Vector3 spawnPosition;
	private Vector3 positionAfterSpawn;
	private VD_Quad bounds;
	private bool kamikazed;
	private bool recentEnabled = true;
	private Vector3 kamikazedDir;
	private float timeToDieNow;
	private VD_LogicMandakkar manLog;
	private bool forceReachPosition;
	private float totHeight;
	private float currentTimeToAttack;
	private VD_Quad seeRangeQuad;
	private bool isDead;
	/// <summary>
	/// Captured on entering Spawn; used both for the arrival margin test and as the denominator of
	/// the approach speed factor.
	/// </summary>
	private float distanceBetweenTargetAndSpawn;
	private VD_RandomMove randomMove;
	public float moveToPositionMargin;

	// Use this for initialization
	public override void Initialize()
	{
		sprite = GetComponent(typeof (VD_GraphicsSprite)) as VD_GraphicsSprite;
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		physicsComponent = GetComponent(typeof (VD_PhysicsFlyingCharacter)) as VD_PhysicsFlyingCharacter;
		cam = FindObjectOfType(typeof (VD_GameCamera)) as VD_GameCamera;
		screenManager = FindObjectOfType(typeof (VD_ScreenManager)) as VD_ScreenManager;
		// The sight quad depends on the physics component's facing, so it is built only after that
		// component is fetched.
		seeRangeQuad = RecalculateSeeRangeQuad();
		timeToDieNow = timeToDie;
		randomMove = GetComponent(typeof (VD_RandomMove)) as VD_RandomMove;

		base.Initialize();
		physicsBorn = gameWorldManager.GetBorn().GetBornPhysics();
	}

	
	public void SetTargetPositionAfterSpawn(Vector3 pos)
	{
		positionAfterSpawn = pos;
	}
	
	public override void Pause()
	{
		sprite.Pause();
		randomMove.Pause();
		
		base.Pause();
	}
	
	public override void Unpause()
	{
		sprite.Unpause();
		randomMove.Unpause();
		
		base.Unpause();
	}

	/// <summary>
	/// The x offset is half the difference of the two ranges, with its sign flipped by facing, and
	/// the width is their sum. Example: front 80, back 20, looking right gives x = (20 - 80) * 0.5
	/// = -30 and width 100. Because IsInSawRange tests self minus prey, this covers prey up to 80
	/// ahead and 20 behind.
	/// </summary>
	private VD_Quad RecalculateSeeRangeQuad()
	{
		VD_Quad quad;
		
		if (!physicsComponent.isLookingRight)
			quad = new VD_Quad(new Vector3(-chaseRangeBack + chaseRangeFront, 0, 0) * 0.5f, (chaseRangeBack + chaseRangeFront), chaseVisualHeightRange);
		else
			quad = new VD_Quad(new Vector3(chaseRangeBack - chaseRangeFront, 0, 0) * 0.5f, (chaseRangeBack + chaseRangeFront), chaseVisualHeightRange);
		
		return quad;
	}

	public void ActivateDieState()
	{
		isDead = true;
	}
	
	/// <summary>
	/// Returns true at once if the whole trip is shorter than moveToPositionMargin. Otherwise each
	/// axis is judged reached once the position passes the target on the side away from the spawn
	/// point. That coordinate is then snapped and its direction component zeroed; dir is not
	/// renormalized afterwards.
	/// </summary>
	private bool MoveToPositionAfterSpawn()
	{
		if (Mathf.Abs(distanceBetweenTargetAndSpawn) < moveToPositionMargin)
			return true;
		
		Vector3 dir = positionAfterSpawn - spawnPosition;
		dir.z = 0;
		dir.Normalize();
		
		bool reachedX = false;
		bool reachedY = false;
		
		float speedFactor;

		// Guards the division when spawn and target nearly coincide; a factor of 0 leaves only the
		// 10% speed floor.
		if (distanceBetweenTargetAndSpawn >= 0.001f || distanceBetweenTargetAndSpawn <= -0.001f)
			speedFactor = Vector3.Distance(positionAfterSpawn, transform.position) / distanceBetweenTargetAndSpawn;
		else
			speedFactor = 0f;
		
		// Squaring eases the approach. Example: total 10 with 5 left gives a factor of 0.25, so
		// speed = 0.1s + 0.9 * 0.25s = 0.325s, against the full speed at the start.
		speedFactor *= speedFactor;
		
		if (positionAfterSpawn.x >= spawnPosition.x && transform.position.x >= positionAfterSpawn.x || 
			positionAfterSpawn.x <= spawnPosition.x && transform.position.x <= positionAfterSpawn.x)
		{
			reachedX = true;
			
			dir.x = 0;
			transform.position = new Vector3(positionAfterSpawn.x, transform.position.y, transform.position.z);
		}
		
		if (positionAfterSpawn.y >= spawnPosition.y && transform.position.y >= positionAfterSpawn.y || 
			positionAfterSpawn.y <= spawnPosition.y && transform.position.y <= positionAfterSpawn.y)
		{
			reachedY = true;
			
			dir.y = 0;
			transform.position = new Vector3(transform.position.x, positionAfterSpawn.y, transform.position.z);
		}
		
		Move(dir, moveToPositionSpeed * 0.1f + moveToPositionSpeed * speedFactor * 0.9f);
		
		return reachedX && reachedY;
	}
	
	private bool IsAtCameraScreen()
	{
		return screenManager.GetCurrentScreen().quadWithAddedSides.IsPointInsideQuad(new Vector2(transform.position.x, transform.position.y));
	}
	
	private bool IsCloseToCamera()
	{
		// Only horizontal distance counts, within half of screenWidthFactorInPixels.
		return Mathf.Abs(transform.position.x - cam.transform.position.x) <= (screenManager.screenWidthFactorInPixels * 0.5f);
	}
	
	public void ForceReachPosition()
	{
		forceReachPosition = true;
	}
	
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
		case LogicState.Spawn:
			// Cleared on the first Spawn step, so IsRecentCreated reports false from then on.
			recentEnabled = false;
		
			if (isDead)
				return LogicState.Crash;
			
			//If has collisions -> crash & return crash
			if (physicsComponent.collisionInfo.HasAnyCollision())
			{
				RotateByDirection();
				return LogicState.Crash;
			}
			
			//PositionCheck
			//forceReachPosition is for debugging only,
			//can be used to exit from this state at any time 
			if (forceReachPosition || MoveToPositionAfterSpawn())
			{
				// Zeroes velocity and modifier so no motion carries into ReachedPosition.
				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.SetVelocityModifier(Vector3.zero);
				Move(Vector3.zero, 0);
				return LogicState.ReachedPosition;
			}
			break;
		case LogicState.Patrolling:			
			//If chase - is in attack range -> attack & return attack
			if (isDead)
				return LogicState.Crash;
			
			//If can I see the player?
			if (IsInSawRange(gameWorldManager.GetBornPosition()))
			{
				currentTimeToAttack += Time.deltaTime;
				if (currentTimeToAttack >= timeToAttack)
				{
					randomMove.enabled = false;
					return LogicState.Attack;
				}
			}
			//If has collisions -> crash & return crash
			else
			{
				// Collisions are checked only while the player is out of sight.
				if (physicsComponent.collisionInfo.HasAnyCollision())
				{
					RotateByDirection();
					return LogicState.Crash;
				}
				
				currentTimeToAttack = 0;
			}
			
			Move(randomMove.GetMoveDirection(), patrollingSpeed);
			break;
		case LogicState.Crash:
			//If animation done -> reachedPosition & return reachedPosition
			if (sprite.IsAnimationDone())
				return LogicState.Disactivated;
			
			//crash end
			break;
		case LogicState.Attack:
			Move(kamikazedDir, kamikazedSpeed);
			
			// Reaching zero ends the charge in Crash even without a hit.
			timeToDie -= Time.deltaTime;
			//if animation done -> crash & return crash OR if collisions -> crash & return crash OR is dead -> crash & return crash
			if (isDead || timeToDie <= 0 || physicsComponent.collisionInfo.HasAnyCollision())
				return LogicState.Crash;
			
			// Once the one-shot ChargeStart animation finishes, the charge switches to its looping
			// animation.
			if (sprite.IsAnimationDone())
				sprite.SetAnimation("ChargeLoop");
			
			break;
		case LogicState.ReachedPosition:
			return LogicState.Patrolling;
		case LogicState.Disactivated:
			// Stays deactivated until Enable sets recentEnabled.
			if (!recentEnabled)
				return currentState;
			
			// Each respawn draws a fresh random approach speed.
			CalculateMoveToPositionSpeed();
			recentEnabled = false;
			randomMove.enabled = false;
			return LogicState.Spawn;
		}
		
		return currentState;
	}
	
	/// <summary>
	/// Runs entry actions for newState first, then lets the base class record the change.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		//Way out
		switch (newState)
		{
		case LogicState.Attack:
			sprite.SetAnimation("ChargeStart");			
			gameWorldManager.PlayFx("Mandakkar charges", GetFxGameObject());
			timeToDie = timeToDieNow;
			// Fixed once per charge; see CalculateMoveDirKamikazed.
			kamikazedDir = CalculateMoveDirKamikazed();
			break;
		case LogicState.Crash:
			sprite.SetAnimation("Explode");
			gameWorldManager.PlayFx("Mandakkar crash", GetFxGameObject());
			physicsComponent.Disable();
			physicsComponent.SetCanMove(false);
			physicsComponent.SetVelocity(Vector3.zero);
			break;
		case LogicState.Patrolling:
			currentTimeToAttack = 0;
			sprite.SetAnimation("Idle");
			randomMove.enabled = true;
			randomMove.Activate();
			break;
		case LogicState.ReachedPosition:
			forceReachPosition = false;
			
			sprite.SetAnimation("Idle");
			transform.position = new Vector3(positionAfterSpawn.x, positionAfterSpawn.y, transform.position.z - 0.1f);
			break;
		case LogicState.Disactivated:
			SetDesactivated();
			break;
		case LogicState.Spawn:
			sprite.SetAnimation("Idle");
			kamikazed = false;
			// The spawn point is wherever the object stands when Spawn begins, so the object must
			// be placed before this transition.
			spawnPosition = transform.position;
			distanceBetweenTargetAndSpawn = Vector3.Distance(positionAfterSpawn, spawnPosition);
			randomMove.enabled = false;
			physicsComponent.SetCanMove(true);
			physicsComponent.Enable();
			break;
		}
		
		base.ChangeState(newState);
	}
	
	public void Move(Vector3 direction, float speed)
	{
		// Velocity is direction times speed times 10, so a zero direction or zero speed stops the
		// object.
		physicsComponent.SetVelocity(direction * speed * 10f);
	}
	
	/// <summary>
	/// The kamikazed flag locks the direction for one charge; Spawn, Enable and Reset clear it. The
	/// object is rotated so that its local down axis points along dir. A straight-up direction gets
	/// an explicit 180° z rotation because FromToRotation between opposite vectors has no unique
	/// axis.
	/// </summary>
	public Vector3 CalculateMoveDirKamikazed()
	{
		if (!kamikazed)
		{
			Vector3 dir;
			Vector3 bornPosition = physicsBorn.GetCenterPosition();
			
			dir = bornPosition - transform.position;
			dir.z= 0;
			dir.Normalize();
			kamikazed = true;
			
			if (dir == Vector3.up)
				transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
			else
				transform.rotation = Quaternion.FromToRotation(new Vector3(0,-1,0), dir);
				
			return dir;
		}
		
		return kamikazedDir;
		
	}
	
	private bool IsInSawRange(Vector3 preyPosition)
	{
		// Never sees a player that is in the Die state.
		if (gameWorldManager.GetBorn().GetCurrentState() == LogicState.Die)
			return false;
		
		bool isOnscreen = true;
		
		// Camera modes other than these two skip the on-screen test.
		if (cam.GetCameraMode() == CameraMode.CameraX)
			isOnscreen = IsAtCameraScreen();
		else if (cam.GetCameraMode() == CameraMode.CameraVoid)
			isOnscreen = IsCloseToCamera();
		
		// The offset is self minus prey; the quad's x sign in RecalculateSeeRangeQuad is built for
		// this order.
		bool isOnRange = seeRangeQuad.IsPointInsideQuad(transform.position - preyPosition);
		
		return isOnscreen && isOnRange;
	}
	
	private void SetDesactivated()
	{
		renderer.enabled = false;
		physicsComponent.Disable();
		kamikazedDir = Vector3.zero;
	}
	
	public void Disable()
	{
		ChangeState(LogicState.Disactivated);
	}
	
	public bool IsRecentCreated()
	{
		return recentEnabled;
	}
	
	/// <summary>
	/// Setting recentEnabled lets the Disactivated state proceed to Spawn on its next update.
	/// </summary>
	public void Enable()
	{
		kamikazedDir = Vector3.zero;
		
		renderer.enabled = true;
		
		physicsComponent.SetVelocityModifier(Vector3.zero);
		physicsComponent.SetPositionWithoutDetectingCollisions(transform.position);
		
		// Facing may have changed since the last life, so the sight quad is rebuilt.
		seeRangeQuad = RecalculateSeeRangeQuad();
		recentEnabled = true;
		kamikazed = false;
		
		randomMove.enabled = false;
		
		physicsComponent.Enable();
	}
	
	public void ApplyObjectEffect( VD_Collision col )
	{
		VD_Logic otherLog = ( col.otherObject.GetComponent(typeof (VD_Logic) ) as VD_Logic ) ;
		
		// Kills the other object; SendMessageOptions.DontRequireReceiver means no error is raised
		// if nothing handles KillIt.
		otherLog.SendMessageUpwards( "KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver );
	}
	
	public override void Reset()
	{
		randomMove.Reset();
		CalculateMoveToPositionSpeed();
		forceReachPosition = false;
		recentEnabled = false;
		randomMove.enabled = false;
		isDead = false;
		kamikazed = false;
		
		base.Reset();
	}
	
	private void CalculateMoveToPositionSpeed()
	{
		// Random.value is in [0, 1], so the speed lies within ±half the variance around the base.
		// Example: base 80 with variance 0.25 gives a range of 70 to 90.
		moveToPositionSpeed = moveToPositionSpeedBase - (0.5f - UnityEngine.Random.value) * moveToPositionSpeedBase * moveToPositionSpeedVariancePerc;
	}
	
	public override void KillIt( Dying wayToDie )
	{
		base.KillIt( wayToDie );
		isDead = true;
	}
	
	public void RotateByDirection()
	{
		// A floor hit sets the identity rotation, since it is a rotation from one vector to
		// itself.
		if (physicsComponent.collisionInfo.Floor.HasCollided())
			transform.rotation = Quaternion.FromToRotation(new Vector3(0, -1, 0), new Vector3(0, -1, 0));
		else if (physicsComponent.collisionInfo.Roof.HasCollided())
			transform.rotation = new Quaternion(0, 0, 90, 0);
	}
}
