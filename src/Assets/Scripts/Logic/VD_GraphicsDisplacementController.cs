using UnityEngine;

/// <summary>
/// Keeps the graphics of a logic object at the displacement they had from its physics body when initialized
/// (the graphics z is set by the logic before), so they follow the body as it moves.
/// </summary>
public class VD_GraphicsDisplacementController
{
	private VD_PhysicsMovable physicsMovable;
	private VD_GraphicsComponent graphicsComponent;
	private Vector3 displacement;
	
	public void Initialize(VD_PhysicsMovable physicsMovable, VD_GraphicsComponent graphicsComponent)
	{
		this.physicsMovable = physicsMovable;
		this.graphicsComponent = graphicsComponent;
		displacement = graphicsComponent.transform.position - physicsMovable.transform.position;
	}
	
	public void Reset()
	{
		UpdateDisplacement();
	}
	
	public void UpdateDisplacement()
	{
		graphicsComponent.transform.position = physicsMovable.transform.position + displacement;
	}
}
