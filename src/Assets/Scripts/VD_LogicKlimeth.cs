/*
 * An enemy based on VD_LogicCrawlaggar that walks, turns and attacks the Born character, and dies
 * only to Fire, FireCocorain or Void. While walking or turning it erases paint in a quad in front
 * of it and throws black paint particles where something was removed. Erasing only happens on
 * frames where a counter, cycling modulo the manager's numberOfToughUpdateFrames, is zero.
 * UpdateState decides transitions, and ChangeState sets animations and sounds and then stores the
 * new state.
 */
using UnityEngine;

public class VD_LogicKlimeth : VD_LogicCrawlaggar {

	public int killBornFrame = 8;

	/// <summary>
	/// Cycles 0 to numberOfToughUpdateFrames-1, starting at the phase given by the manager.
	/// DeleteAPaint only acts at 0.
	/// </summary>
	private int currentToughUpdateFrame = 0;

	/// <summary>
	/// An offset and size relative to the body. It is rebuilt for the facing side each time Walk is
	/// entered.
	/// </summary>
	private VD_Quad removePaintingsQuad = VD_Quad.NotInitialized;
	private VD_BrushManager brushManager;
	public float removePaintQuadSizeX = 0;
	public float removePaintQuadSizeY = 0;
	public Vector3 removePaintQuadSizeDisplacement = Vector3.zero;
	public int numParticlesCreated= 3;

	public override void Initialize() {
		base.Initialize();
		currentToughUpdateFrame = gameWorldManager.GetInitialToughUpdateFrame();
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
	}	

	private void PlayWalkSound() {
		if (!gameWorldManager.IsFxPlaying("Klimeth_walk", GetFxGameObject())) {
			gameWorldManager.PlayFx("Klimeth_walk", GetFxGameObject());
		} 
	}

	/// <summary>
	/// Any other way of dying is ignored, so normal kills do nothing.
	/// </summary>
	public  override void KillIt(Dying wayToDie) {
		if (wayToDie==Dying.FireCocorain || wayToDie==Dying.Void || wayToDie==Dying.Fire) {
			base.KillIt(wayToDie);
		}
	}

	/// <summary>
	/// Left empty. The walking sound comes from PlayWalkSound in UpdateState instead.
	/// </summary>
	protected override void PlayWalkFx() {

	}

	/// <summary>
	/// Mirrors only the x offset for facing. For example, displacement (20,5,0) gives a centre x of
	/// 20 facing right and -20 facing left, with the same size either way.
	/// </summary>
	private VD_Quad CalculateRemoveQuad(bool lookingRight) {
		if (lookingRight) {
			return new VD_Quad(new Vector3(removePaintQuadSizeDisplacement.x,
				                              removePaintQuadSizeDisplacement.y,
				                              removePaintQuadSizeDisplacement.z), removePaintQuadSizeX, removePaintQuadSizeY);
		} else {
			return new VD_Quad(new Vector3(-removePaintQuadSizeDisplacement.x,
				                              removePaintQuadSizeDisplacement.y,
				                              removePaintQuadSizeDisplacement.z), removePaintQuadSizeX, removePaintQuadSizeY);
		}
	}

	protected override LogicState UpdateState() {
		// Advances the erase counter every frame, whatever the state.
		UpdateToughUpdateFrame();
		switch (currentState) {
			case LogicState.Disactivated:
				break;
			case LogicState.Walk:
				UpdateIsAtBorder();
				StopIfBorder();

				// Movement, erasing and sound run before the transition checks, so they also
				// happen on the frame the state changes.
				DoWalkMovement();
				DeleteAPaint();
				PlayWalkSound();

				if (isDead) {
					return LogicState.Die;
				}
				if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
					return LogicState.DieByFalling;
				}
				if (physicsComponent.HasChangedDirection()) {
					return LogicState.Turn;
				}
				if (HasCollidedWithBornFront()) {
					return LogicState.Attack;
				}
				KillBornIfCollided();
				break;

			case LogicState.Turn:
				DeleteAPaint();
				PlayWalkSound();

				if (isDead) {
					return LogicState.Die;
				}
				if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
					return LogicState.DieByFalling;
				}
				if (sprite.IsAnimationDone()) {
					return LogicState.Walk;
				}
				if (HasCollidedWithBornFront()) {
					return LogicState.Attack;
				}
				KillBornIfCollided();
				break;

			case LogicState.Attack:
				UpdateIsAtBorder();
				StopIfBorder();
				// Once the kill animation reaches killBornFrame, KillIt is sent to Born on every
				// frame until Born is in Die.
				if (gameWorldManager.GetBorn().GetCurrentState()!=LogicState.Die && sprite.GetCurrentFrame() >= killBornFrame) {
					gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
				}
				if (isDead) {
					return LogicState.Die;
				}
				if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
					return LogicState.DieByFalling;
				}
				if (sprite.IsAnimationDone()) {
					return LogicState.Walk;
				}
				break;

			case LogicState.DieByFalling:
				// DieByFalling lasts exactly one update before deactivating.
				return LogicState.Disactivated;

			case LogicState.Die:
				if (sprite.IsAnimationDone()) {
					return LogicState.Disactivated;
				}
				break;

			default:
				Debug.Log("ERROR "+name+" State not recognized! "+currentState);
				break;
		}
		return currentState;
	}

	protected override void ChangeState(LogicState newState) {
		switch (newState) {
			case LogicState.Walk:
				removePaintingsQuad = CalculateRemoveQuad(physicsComponent.isLookingRight);
				
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				PlayWalkSound();
				
				sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
				// The patrol node is only set when entering Walk from another state, not when Walk
				// is re-entered.
				if (currentState!=LogicState.Walk) {
					patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position, physicsComponent.isLookingRight);
				}
				break;

			case LogicState.Turn:
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				PlayWalkSound();
				sprite.SetAnimation("Turn", physicsComponent.isLookingRight);
				break;

			case LogicState.Attack:
				gameWorldManager.PlayFx("Klimeth_attack",GetFxGameObject());
				gameWorldManager.StopFx("Klimeth_walk",GetFxGameObject());
				sprite.SetAnimation("Kill", !physicsComponent.isLookingRight);
				// An airborne Born is killed at once. A grounded Born is paralysed here and killed
				// later at killBornFrame.
				if (!gameWorldManager.GetBorn().GetBornPhysics().IsGrounded()) {
					gameWorldManager.GetBorn().SendMessageUpwards("KillIt",Dying.Normal);
				} else {
					gameWorldManager.GetBorn().Paralize();
				}
				break;

			case LogicState.DieByFalling:
				gameWorldManager.StopFx("Klimeth_walk",GetFxGameObject());

				break;

			case LogicState.Die:
				physicsComponent.SetForceUnattachAllParticles(true);
				physicsComponent.Disable();
				sprite.SetAnimation("Die", !physicsComponent.isLookingRight);

				gameWorldManager.StopFx("Klimeth_walk",GetFxGameObject());
				gameWorldManager.PlayFx("Klimeth_dies",GetFxGameObject());
				break;
			case LogicState.Disactivated:
				gameWorldManager.StopFx("Klimeth_walk",GetFxGameObject());
                sprite.Disable();
				physicsComponent.Disable();
				break;
        }
		// Stores the state directly instead of calling the base ChangeState.
		currentState = newState;
	}

	private void UpdateToughUpdateFrame() {
		currentToughUpdateFrame++;
		// For example, with numberOfToughUpdateFrames 4 the counter goes 0,1,2,3,0, so erasing
		// runs every fourth frame.
		currentToughUpdateFrame = currentToughUpdateFrame %gameWorldManager.numberOfToughUpdateFrames;
	}

	public void DeleteAPaint() {
		// Does nothing off-cycle or while the physics body is sleeping.
		if (currentToughUpdateFrame!=0 || physicsComponent.IsSleeping()) {
			return;
		}
		
 		// The stored relative quad is moved to the body's current position before removal.
 		bool hasRemovedSomething = physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics,
		                                                new VD_Quad(removePaintingsQuad.center+physicsComponent.transform.position,
														removePaintingsQuad.width, removePaintingsQuad.height), false, false, -1, this, false);

		if (hasRemovedSomething) {
			for (int i = 0; i< numParticlesCreated; i++) {
				// Particle size is the brush size minus a random amount up to
				// brushParticlesSizeRandomization.
				float size = brushManager.brushParticleSize - Random.value*brushManager.brushParticlesSizeRandomization;
				// Spreads the particles evenly across the quad. With width 60, size 6 and 3
				// particles the step is (60-6)/3 = 18, so x is leftBound plus 6, 24 and 42. They
				// sit 0.3 of the height above the quad centre.
				Vector3 startPosition = new Vector3(physicsComponent.GetPosition().x + removePaintingsQuad.leftBound + ((removePaintingsQuad.width - size)/numParticlesCreated)*i + size,
				                                    removePaintingsQuad.center.y + removePaintingsQuad.height*0.3F + physicsComponent.GetPosition().y, zPositionRespawnWhenDeadParticles);
				Quaternion rotation = Quaternion.Euler(new Vector3(0,0,Random.value*360));
				gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, startPosition, rotation, size, "Black");
			}
		}
	}
}
