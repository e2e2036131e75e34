/// <summary>
/// Six painting-removal modes, with Undefined last.
/// </summary>
public enum RemovePaintingsMode
{
	PhysicsNotRepaint,
	Physics,
	Graphics,
	GraphicsAndPhysics,
	GraphicsAndPhysicsNotRepaint,
	Undefined
}
