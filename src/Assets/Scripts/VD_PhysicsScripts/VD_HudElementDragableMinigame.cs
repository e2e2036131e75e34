/*
 * A draggable HUD element for the minigame. While an object is held, its VD_PhysicsMovable stops
 * acting on it; on release, the movable is restored. Initialize caches that component, the scene's
 * game world manager and the palette, whose object is used as the sound source. Grabbing plays a
 * sound, turns off gravity, collisions and trigger activation, clears the velocity and disables
 * the physics. Releasing reverses each of these and also starts the object at zero velocity.
 */
using UnityEngine;

public class VD_HudElementDragableMinigame : VD_HudElementDragable
{
	private VD_PhysicsMovable physics;
	private VD_HudPalette hudPalette;
	private VD_GameWorldManager gameWorldManager;
	public override void Initialize()
	{
		base.Initialize();
		physics = gameobjectToControl.GetComponent<VD_PhysicsMovable>();
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
	}

	public override void OnGrabGameObject()
	{
		base.OnGrabGameObject();
		
		gameWorldManager.PlayFx("Pisar boton", hudPalette.gameObject,true);
		physics.affectedByGravity = false;
		gameobjectToControl.GetComponent<VD_PhysicsMovable>().ignoreObjectCollisions = true;
		gameobjectToControl.GetComponent<VD_PhysicsMovable>().canActivateTriggers = false;
		physics.SetVelocity(Vector3.zero);
		// Velocity is zeroed before the physics is disabled, so the object does not resume its old
		// motion on release.
		physics.Disable();
	}

	public override void OnReleaseGameObject()
	{
		base.OnReleaseGameObject();
		
		gameWorldManager.PlayFx("FxClick", hudPalette.gameObject,true);
		physics.Enable();
		physics.affectedByGravity = true;
		gameobjectToControl.GetComponent<VD_PhysicsMovable>().ignoreObjectCollisions = false;
		gameobjectToControl.GetComponent<VD_PhysicsMovable>().canActivateTriggers = true;
		// The object starts falling from rest instead of keeping any velocity from before the
		// grab.
		gameobjectToControl.GetComponent<VD_PhysicsMovable>().SetVelocity(Vector3.zero);
	}
}
