using UnityEngine;

public class VD_LogicWithGraphicsDisplacementController : VD_Logic 
{
	VD_GraphicsDisplacementController graphicsDisplacementController;
	
	GameObject fxGameObject = null; //If the LogicBehaviour has a more complex structure and has VD_PhysicsMovable attached in various places, the one have to assign the script to the correct GameObject that contain a VD_PhysicsMovable directly attached in its root.
	
	public override void Initialize()
	{
		//Note: If there are more than a VD_Physics/VD_PhysicsMovable component attached to children of the LogicBehaviour, then the Deserializer should be updated when comparing VD_Physics objects for checking that objects exist in the serialized level.
		VD_PhysicsMovable physicsMovable = transform.GetComponentInChildren<VD_PhysicsMovable>();
		fxGameObject = physicsMovable.gameObject;
		graphicsDisplacementController = new VD_GraphicsDisplacementController();
		graphicsDisplacementController.Initialize(physicsMovable,transform.GetComponentInChildren<VD_GraphicsComponent>());
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		graphicsDisplacementController.Reset();
		
		base.Reset();
	}
	
	public override void UpdateLogic()
	{
		// Displacement is updated after the base logic so that it follows this update's physics
		// result.
		base.UpdateLogic();
		
		graphicsDisplacementController.UpdateDisplacement();
	}
	
	/// <summary>
	/// Sounds are emitted from the physics object rather than from the root.
	/// </summary>
	public override GameObject GetFxGameObject()
	{
		return fxGameObject;
	}
}
