/*
 * A stationary enemy that keeps a pool of VD_LogicMandakkar minions alive, up to mandakkarMax at
 * once. It kills whatever touches its roof, left or right side, and shows burning when its fire
 * checker reports the right paint colour. UpdateState picks the next state each frame, and
 * ChangeState runs the entry actions. Idle switches to Spawn once fewer than mandakkarMax minions
 * are active and the spawn cooldown has run out. Spawn and Attack go back to Idle when their
 * animation ends, and Die goes to Disactivated the same way. Minions are reused from mandakkarList
 * before new ones are created, and each one's list index picks where it flies after spawning.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
[RequireComponent(typeof(VD_Physics))]
public class VD_LogicFillior : VD_Logic {

	public void Burning(float perc) {
		sprite.SetColor(gameWorldManager.GetBurningColor(perc));
	}

	public override void Initialize() {
		sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		sprite.transform.position = new Vector3(sprite.transform.position.x,sprite.transform.position.y, zPosition);

		physicsComponent = GetComponent(typeof(VD_Physics)) as VD_Physics;
		mandakkarList = new List<VD_LogicMandakkar>();
		fireChecker = transform.FindChild("FireChecker").GetComponent(typeof(VD_ColorChecker)) as VD_ColorChecker;

		base.Initialize();
	}

	public float chaseVisualHeightRange = 100;
	public float chaseRangeFront = 50;
	public float chaseRangeBack = 50;
	public float losingTarget = 1;

	public int mandakkarMax = 1;
	public float timeBetweenSpawn = 1;
	public float positionRandomizerX = 10;
	public float positionRandomizerY = 10;
	public float zPosition = -5.9F;
	public int mandakkarsCreatedPerSpawnMax = 5;

	public GameObject mandakkarPrefab;
	private List<VD_LogicMandakkar> mandakkarList;

	/// <summary>
	/// Returns the first minion that is Disactivated and not recently created, and gives its list
	/// index through slot. When none qualifies it gives slot -1 and returns null, and
	/// SpawnMandakkars then instantiates a new one.
	/// </summary>
	private VD_LogicMandakkar FindEmptyMandakkarSlot(out int slot) {
		for (int i=0; i<mandakkarList.Count; i++) {
			if (mandakkarList[i].GetCurrentState()==LogicState.Disactivated &&
				!mandakkarList[i].IsRecentCreated()) {
				slot = i;
				return mandakkarList[i];
			}
		}
		slot = -1;
		return null;
	}
	
	/// <summary>
	/// Clears the dead flag and zeroes the cooldown, so spawning is not delayed by the previous
	/// run.
	/// </summary>
	public override void Reset() {
		sprite.Enable();
		physicsComponent.Enable();

		isDead = false;
		timeBetweenSpawnNow = 0;

		base.Reset();
	}

	/// <summary>
	/// Disables every pooled minion and refills the pool up to the cap. It then snaps each minion
	/// straight to its target so none are seen flying in after a reset.
	/// </summary>
	public void LateReset() {
		for (int i = 0; i < mandakkarList.Count; i++) {
			mandakkarList[i].Disable();
		}
		SpawnMandakkars();
		for (int i = 0; i < mandakkarList.Count; i++) {
			mandakkarList[i].ForceReachPosition();
		}
	}

	private VD_Physics physicsComponent;
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	private VD_ColorChecker fireChecker;
	private float timeBetweenSpawnNow = 0;
	private bool isDead =false;

	// -----------------------------

	public void CheckBurning() {
		// Runs every frame in Idle, Spawn and Attack. It burns and attaches the fire particle
		// while the checker matches, and otherwise detaches the particle.
		fireChecker.StartChecking();
		if (fireChecker.IsPaintedOfRightColor()) {
			physicsComponent.ActivateBurnThisFrame();
			physicsComponent.AttachFireParticle();
		} else {
			physicsComponent.UnattachFireParticle(false);
		}
	}

	public override void Pause() {
		sprite.Pause();
		base.Pause();
	}
	public override void Unpause() {
		sprite.Unpause();
		base.Unpause();
	}

	public void ActivateDieState() {
		isDead = true;
	}

	/// <summary>
	/// A Box death still runs the base kill but does not set isDead, so the state machine never
	/// enters Die from it.
	/// </summary>
	public override void KillIt(Dying wayToDie) {
		base.KillIt(wayToDie);
		if (wayToDie!=Dying.Box) {
			ActivateDieState();
		}
	}

	/// <summary>
	/// Counts every minion that is not Disactivated, including ones still flying to their spot.
	/// </summary>
	private int CountMandakkars() {
		int count = 0;
		for (int i = 0; i < mandakkarList.Count; i++) {
			if (mandakkarList[i].GetCurrentState()!=LogicState.Disactivated) {
				count++;
			}
		}
		return count;
	}

	protected override LogicState UpdateState() {
		switch (currentState) {
			case LogicState.Idle:
				if (isDead) {
					return LogicState.Die;
				}
				if (CheckRoofCollision()) {
					return LogicState.Attack;
				}

				// The cooldown only ticks down on Idle frames where Spawn was not chosen. Entering
				// Idle sets it back to timeBetweenSpawn.
				if (CountMandakkars() < mandakkarMax && timeBetweenSpawnNow <= 0) {
					return LogicState.Spawn;
				}
				if (timeBetweenSpawnNow>0) {
					timeBetweenSpawnNow = timeBetweenSpawnNow-Time.deltaTime;
				}
				// Burning is only checked when the state is kept, not on a frame that switches
				// state.
				CheckBurning();
				break;

			case LogicState.Spawn:
				if (isDead) {
					return LogicState.Die;
				}
				if (CheckRoofCollision()) {
					return LogicState.Attack;
				}

				// Spawn lasts one animation, but the minions are already created when the state is
				// entered.
				if (sprite.IsAnimationDone()) {
					return LogicState.Idle;
				}
				CheckBurning();
				break;

			case LogicState.Die:
				if (sprite.IsAnimationDone()) {
					return LogicState.Disactivated;
				}
				break;

			case LogicState.Disactivated:
				break;

			case LogicState.Attack:
				if (isDead) {
					return LogicState.Die;
				}
				if (sprite.IsAnimationDone()) {
					return LogicState.Idle;
				}
				CheckBurning();
				break;
		}
		return currentState;
	}

	private void SpawnMandakkars(){
		int createdSoFar = 0;
		int currentAliveMandakkarCount = CountMandakkars();
		// Stops at the cap or at the per-call limit. For example, with mandakkarMax 3, one minion
		// alive and a per-call limit of 5, the loop runs twice.
		while (currentAliveMandakkarCount+createdSoFar < mandakkarMax && createdSoFar<mandakkarsCreatedPerSpawnMax) {
			VD_LogicMandakkar mandakkar;
			int slot;
			mandakkar = FindEmptyMandakkarSlot(out slot);
			// Minions start at the spawner's position, 0.05 further along z.
			Vector3 spawnPosition = new Vector3(transform.position.x, 
			                                    transform.position.y, 
			                                    transform.position.z+0.05f);
			if (mandakkar==null) {
				GameObject gameObject = gameWorldManager.CreateGameObject(mandakkarPrefab, spawnPosition);
				mandakkar = gameObject.GetComponent(typeof(VD_LogicMandakkar)) as VD_LogicMandakkar;
				
				mandakkarList.Add(mandakkar);
				// A new minion takes the last index, which then picks its target offset.
				slot = mandakkarList.Count-1;
			} else {
				
				mandakkar.transform.position = spawnPosition;
				// Reused minions go through PreReset, Reset and LateReset in that order.
				// DontRequireReceiver ignores any that lack a handler.
				mandakkar.SendMessage("PreReset",SendMessageOptions.DontRequireReceiver);
				mandakkar.SendMessage("Reset",SendMessageOptions.DontRequireReceiver);
				mandakkar.SendMessage("LateReset",SendMessageOptions.DontRequireReceiver);
			}

			mandakkar.Enable();
			mandakkar.SetTargetPositionAfterSpawn(GetMandakkarAfterSpawnPosition(slot, spawnPosition));
			createdSoFar++;
		}
	}

	protected override void ChangeState(LogicState newState) {
		switch (newState) {
			case LogicState.Idle:	
				// Entering Idle, including on return from Spawn or Attack, restarts the full spawn
				// cooldown.
				timeBetweenSpawnNow = timeBetweenSpawn;
				sprite.SetAnimation("Idle");
				break;
			case LogicState.Spawn:	
				sprite.SetAnimation("Spawn");
				gameWorldManager.PlayFx("Fillior_spawns",GetFxGameObject());

				SpawnMandakkars();
				break;
			case LogicState.Die:	
				physicsComponent.Disable();
				sprite.SetAnimation("Die");
				gameWorldManager.PlayFx("Fillior_dies",GetFxGameObject());
				break;
			case LogicState.Disactivated:
				sprite.Disable();
				physicsComponent.Disable();
				break;

			case LogicState.Attack:
				gameWorldManager.PlayFx("Fillior_eats",GetFxGameObject());
				sprite.SetAnimation("Eat");
				break;
		}
		base.ChangeState(newState);
	}

	private Vector3 GetMandakkarAfterSpawnPosition(int mandakkarSlot, Vector3 spawnPosition) {

		// Slots 0 to 4 get fixed offsets fanned above the spawner. Higher slots get no offset,
		// only the jitter.
		switch (mandakkarSlot) {
			case 0:
				spawnPosition.y +=90;
				break;
			case 1:
				spawnPosition.x -=50;
				spawnPosition.y +=70;
				break;
			case 2:
				spawnPosition.x +=50;
				spawnPosition.y +=70;
				break;
			case 3:
				spawnPosition.x +=80;
				spawnPosition.y +=40;
				break;
			case 4:
				spawnPosition.x -=80;
				spawnPosition.y +=40;
				break;
		}

		// Adds uniform jitter in [-X/2, X/2]. For example, positionRandomizerX 10 shifts x by -5
		// to +5.
		spawnPosition.x += positionRandomizerX*Random.value - positionRandomizerX*0.5F;
		spawnPosition.y += positionRandomizerY*Random.value - positionRandomizerY*0.5F;

		return spawnPosition;
	}

	/// <summary>
	/// Sends KillIt with Dying.Normal to every object in the roof, left and right collision lists,
	/// and returns true if any were found. Calling it as a test therefore also kills. Floor
	/// contacts are not checked.
	/// </summary>
	public bool CheckRoofCollision() {
		bool HasCollided = false;
		for(int i=0; i<physicsComponent.collisionInfo.Roof.collisionsWithObjects.Count; i++){
			(physicsComponent.collisionInfo.Roof.collisionsWithObjects[i].otherObject).SendMessageUpwards("KillIt",
			                                                               Dying.Normal,
			                                                               SendMessageOptions.DontRequireReceiver);
			HasCollided = true;
		}
		for(int i=0; i<physicsComponent.collisionInfo.Left.collisionsWithObjects.Count; i++){
			(physicsComponent.collisionInfo.Left.collisionsWithObjects[i].otherObject).SendMessageUpwards("KillIt",
			                                                             Dying.Normal,
			                                                             SendMessageOptions.DontRequireReceiver);
			HasCollided = true;
		}
		for(int i=0; i<physicsComponent.collisionInfo.Right.collisionsWithObjects.Count; i++){
			(physicsComponent.collisionInfo.Right.collisionsWithObjects[i].otherObject).SendMessageUpwards("KillIt",
																		 Dying.Normal,
																		 SendMessageOptions.DontRequireReceiver);
			HasCollided = true;
		}
		return HasCollided;
	}

	
}
