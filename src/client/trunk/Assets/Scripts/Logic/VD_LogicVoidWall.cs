/*
 * Keeps a solid movable wall just past the right edge of the view while the camera is in void
 * mode, blocking that edge, and disables its physics once the void sprite reports the end screen;
 * Reset enables it again.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsSolidMovable))]
public class VD_LogicVoidWall : VD_Logic 
{
	protected VD_PhysicsSolidMovable physics;
	//Not serialized
	private VD_GameCamera gameCamera;

	private VD_LogicVoidSprite voidSprite;

	public bool isDestroyable = true;

	private Vector3 initialPosition;

	public override void Initialize()
	{
		base.Initialize();
		
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		voidSprite = FindObjectOfType(typeof(VD_LogicVoidSprite)) as VD_LogicVoidSprite;
		
		physics = GetComponent<VD_PhysicsSolidMovable>();

		initialPosition = transform.position;
	}
	
	public override void Reset()
	{
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			physics.Enable ();
		}
		base.Reset ();
	}
	
	public void ResetToInitialState()
	{
		base.Reset();
		transform.position = initialPosition;
	}
	
	protected override LogicState UpdateState ()
	{
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			UpdatePosition();
		}
		return currentState;
	}
	
	public void UpdatePosition()
	{
		Vector3 newPosition;
		newPosition.y = gameCamera.transform.position.y;
		newPosition.z = transform.position.z;
		// Camera x plus half the game width is the view's right edge; adding half the quad width
		// puts the wall's left side on it.
		newPosition.x = gameCamera.transform.position.x + VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5f + physics.quad.width * 0.5f;
		transform.position = newPosition;
		
		physics.MoveToPosition(newPosition);
		physics.Move();
		physics.UpdateControlVars();
		if(voidSprite.HasArrivedToEndScreen() && physics.IsEnabled())
		{
			physics.Disable();
		}
	}
}
