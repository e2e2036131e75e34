/*
 * Stores a target position from MoveToPosition and applies it in Move; Reset sets the target to
 * the current position.
 */
using UnityEngine;

public class VD_PhysicsSolidMovable : VD_Physics
{
	private Vector3 nextPosition;
	
	public override void Reset()
	{
		base.Reset ();
		nextPosition = transform.position;
	}
	
	public void MoveToPosition(Vector3 position)
	{
		nextPosition = position;
	}
	
	public override void Move()
	{
		base.Move();
		transform.position = nextPosition;
	}
}
