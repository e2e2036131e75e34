/*
 * Shifts the object away from its starting position by the accelerometer reading in each
 * LateUpdate. The offset is scaled by the inverse of the start depth, and a dead zone on each axis
 * keeps small tilts from moving it.
 */
using UnityEngine;

public class VD_LogicScrollWithAccelerometer : VD_Logic
{
	Vector3 currentScroll;
	Vector3 initPos;

	VD_InputManager inputManager;
	
	public override void Initialize()
	{
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		initPos = transform.position;
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		currentScroll = Vector2.zero;
		base.Reset();
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
		
		// Dead zone per axis. With a threshold of 0.05 and a stored x of 0.10, a new x of 0.13 is
		// ignored, while a new x of 0.20 replaces the stored value.
		Vector3 newScroll = inputManager.GetLastAccelerometerInput();

		//Checking if dead zone and update the position in that case
		
		if(Mathf.Abs(currentScroll.x - newScroll.x) > inputManager.minDisplacementForScrollWithAccelerometer)
		{
			currentScroll = new Vector3(newScroll.x, currentScroll.y, currentScroll.z);
		}
		if(Mathf.Abs(currentScroll.y - newScroll.y) > inputManager.minDisplacementForScrollWithAccelerometer)
		{
			currentScroll = new Vector3(currentScroll.x, newScroll.y, currentScroll.z);
		}
		if(Mathf.Abs(currentScroll.z - newScroll.z) > inputManager.minDisplacementForScrollWithAccelerometer)
		{
			currentScroll = new Vector3(currentScroll.x, currentScroll.y, newScroll.z);
		}
		
		MoveScroll();
	}
	
	void SetInitDisplacement()
	{
		initPos = transform.position;
	}
	
	void MoveScroll()
	{
		float factor = GetZFactor();
		
		// The axes are crossed: the accelerometer's y moves the object along x, and its x moves it
		// along y. Position z stays at the start depth.
		transform.position = new Vector3(currentScroll.y * factor * inputManager.scrollWithAccelerometerMoveFactorX + initPos.x, currentScroll.x * factor * inputManager.scrollWithAccelerometerMoveFactorY + initPos.y, initPos.z);
	}

	
	float GetZFactor()
	{
		// A start depth of zero gives a factor of 0, which leaves the object at initPos and avoids
		// a division by zero.
		if(initPos.z == 0)
		{
			return 0;
		}
		// Evaluated as (1 / z) * scrollWithAccelerometerZFactor. With z 10 and a factor setting of
		// 5 the result is 0.5, so objects with a larger z shift less.
		return 1 / initPos.z * inputManager.scrollWithAccelerometerZFactor;
	}
}
