/*
 * Runs a pushable, falling box as a state machine driven by the floor it stands on. In Unblocked
 * or Blocked, each UpdateState call first checks for a downward landing that smashes whatever lies
 * beneath. It then switches to DieByFalling once the physics reports too long out of terrain;
 * otherwise the floor's terrain color picks Blocked or Unblocked. ChangeState turns the state into
 * a horizontal speed cap on the physics component, and DieByFalling resets the box and its physics
 * through messages.
 */
using UnityEngine;

public class VD_LogicMetalBox : VD_LogicWithGraphicsDisplacementController {
	private VD_PhysicsMovable physicsComponent;
	private VD_AudioManager audioManager;

	public float maxVelocityUnblocked = 25.0f;
	public float zPosition = -6.7f;
	
	/// <summary>
	/// Compared with the y velocity from two frames back, so only a fall faster than this plays the
	/// landing sound: -60 is below -50 and plays it, -30 does not.
	/// </summary>
	public float minVelocityYToPlaySound = -50.0f;
	
	public override void Initialize() {
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		physicsComponent = GetComponentInChildren<VD_PhysicsMovable>();
		
		VD_GraphicsComponent graphicsCo = transform.GetComponentInChildren<VD_GraphicsComponent>();
		
		graphicsCo.transform.position = new Vector3 (graphicsCo.transform.position.x, graphicsCo.transform.position.y, zPosition);
		
		base.Initialize();
	}
	
	public VD_Physics GetphysicsComponent () {
		return physicsComponent;	
	}
	
	public void CheckCollisions() {
		if(physicsComponent.collisionInfo.Floor.HasCollided () && !physicsComponent.HasCollidedWithGreenFloor())
		{
			// Only falling landings count: the earlier y velocity must be negative, so a box
			// resting on a floor neither plays the sound nor kills anything under it.
			if (physicsComponent.GetVelocityTwoFramesAgo ().y < 0) {
				
				if (physicsComponent.GetVelocityTwoFramesAgo ().y < minVelocityYToPlaySound)
				{
					audioManager.PlayFx("Piston", GetFxGameObject());
				}
				
				for (int i = 0; i < physicsComponent.collisionInfo.Floor.collisionsWithObjects.Count; i++) {
					physicsComponent.collisionInfo.Floor.collisionsWithObjects [i].otherObject.SendMessageUpwards ("KillIt", Dying.Smashed);	
				}
			}
		}
	}
	
	private void PlaySounds() {
		if (!physicsComponent.IsOnAir () && physicsComponent.GetLastMovement().x != 0) {
			audioManager.PlayFx("Box_push", GetFxGameObject());
		}
		else {
			audioManager.StopFx("Box_push", GetFxGameObject());
		}
	}
	
	protected override LogicState UpdateState () {
		switch (currentState)
		{
		case LogicState.Unblocked:
			
			CheckCollisions();
			
			if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
				return LogicState.DieByFalling;
			}
			
			// Any colored floor other than Blue blocks the box, while ColorNone is excluded so an
			// uncolored floor leaves it pushable.
			if (physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Blue && 
				physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.ColorNone) {
				audioManager.StopFx("Box_push", GetFxGameObject());
				return LogicState.Blocked;
			}
			
			
			PlaySounds();
			break;
			
		case LogicState.Blocked:
			CheckCollisions();
			if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
				return LogicState.DieByFalling;
			}
			
			if (physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor == TerrainColor.Blue) {
				return LogicState.Unblocked;
			}
			
			break;
		
		case LogicState.DieByFalling:
			CrashBox();
			break ;
		}

		return currentState;
	}
	
	public override void Reset () {
		physicsComponent.Enable();
		physicsComponent.affectedByGravity = true;
		
		base.Reset();
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Unblocked:
			// Only the x part of the cap changes, so gravity's y cap is kept; Blocked sets x to 0
			// so pushing cannot move the box.
			physicsComponent.maxVelocityDefault = new Vector3(maxVelocityUnblocked, physicsComponent.maxVelocityDefault.y, physicsComponent.maxVelocityDefault.z);
			break;
			
		case LogicState.Blocked:
			physicsComponent.maxVelocityDefault = new Vector3(0, physicsComponent.maxVelocityDefault.y, physicsComponent.maxVelocityDefault.z);
			break;
			
		case LogicState.DieByFalling:
			break;
		}
		
		base.ChangeState(newState);
	}
	
	private void CrashBox() 
	{
		SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
		
		physicsComponent.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		physicsComponent.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
	}
}
