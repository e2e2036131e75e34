/*
 * Each frame while the screen is visible, advances an angle that wraps at 2π and shifts the object
 * by its own world position, rotated by that angle and scaled by radiumFactor.
 */
using UnityEngine;

public class VD_CutSceneScreenFlower : VD_CutSceneScreen 
{
	public float rotationSpeed = 1.0f;
	public float radiumFactor = 0.006f;
	float currentAngle;
	
	public override void Initialize()
	{
		base.Initialize();
	}

	public override void Reset() 
	{
		base.Reset();
		currentAngle = 0.0f;
		UpdatePosition();
	}
	
	void UpdatePosition()
	{		
		// The offsets add up from frame to frame. At angle 0 and position (100, 0) with the
		// default factor, x becomes 100.6, and this also happens on the call from Reset.
		float xDisp = Mathf.Cos(currentAngle) * transform.position.x - Mathf.Sin(currentAngle) * transform.position.y;
		float yDisp = Mathf.Cos(currentAngle) * transform.position.y + Mathf.Sin(currentAngle) * transform.position.x;
		
		transform.position = new Vector3(transform.position.x + xDisp * radiumFactor, transform.position.y + yDisp * radiumFactor, transform.position.z);
	}
	
	public override void Update() 
	{
		base.Update();
		if(!hidden)
		{
			currentAngle += Time.deltaTime * rotationSpeed;
			if(currentAngle >= 2 * Mathf.PI)
			{
				currentAngle -= 2 * Mathf.PI;
			}
			UpdatePosition();
		}
	}
}
