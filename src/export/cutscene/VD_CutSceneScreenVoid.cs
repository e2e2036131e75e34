/*
 * Slides the screen along the line from centralPosition through its starting position, toward a
 * target distance given as a fraction of the starting distance, while its scale pulses. Initialize
 * records the direction, distance and scale. SetTargetDistanceToScreenCenter and
 * SetSpeedRelativeFactor steer later Update calls, and Reset restores the full distance and normal
 * speed. Motion and scaling pause while the screen is hidden.
 */
using UnityEngine;

public class VD_CutSceneScreenVoid : VD_CutSceneScreen 
{
	public float moveSpeedShow = 10.0f;
	public float moveSpeedHide = 30.0f;
	public float scaleVariationPerc = 0.2f;
	public float scalingSpeed = 0.1f;
	public Vector2 centralPosition = new Vector3(0.0f, 40.0f);
	float distanceToScreenCenter;
	float initialDistanceToScreenCenter;
	float targetDistanceToScreenCenter;
	Vector3 moveDirection;
	Vector3 initialScale;
	float speedRelativeFactor;
	
	public override void Initialize()
	{
		base.Initialize();
		// If the object starts exactly at centralPosition, the normalized direction is zero and
		// the screen stays at the center.
		moveDirection = new Vector2(transform.position.x, transform.position.y) - centralPosition;
		moveDirection.z = 0.0f;
		moveDirection.Normalize();
		
		initialDistanceToScreenCenter = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), centralPosition);
		targetDistanceToScreenCenter = initialDistanceToScreenCenter;
		distanceToScreenCenter = initialDistanceToScreenCenter;
		
		initialScale = transform.localScale;
		speedRelativeFactor = 1.0f;
	}
	
	public void SetSpeedRelativeFactor(float relativefactor)
	{
		speedRelativeFactor = relativefactor;
	}
	
	/// <summary>
	/// With a starting distance of 80, a perc of 0.5 gives a target of 40.
	/// </summary>
	public void SetTargetDistanceToScreenCenter(float perc)
	{
		targetDistanceToScreenCenter = initialDistanceToScreenCenter * perc;
	}
	
	void UpdatePosition()
	{	
		transform.position = new Vector3(centralPosition.x + distanceToScreenCenter * moveDirection.x, centralPosition.y + distanceToScreenCenter * moveDirection.y, transform.position.z);
	}
	
	public void ForceToTargetDistance()
	{
		distanceToScreenCenter = targetDistanceToScreenCenter;
		UpdatePosition();
	}

	public override void Reset() 
	{
		base.Reset();
		SetTargetDistanceToScreenCenter(1.0f);
		ForceToTargetDistance();
		speedRelativeFactor = 1.0f;
	}
	
	public override void Update() 
	{
		base.Update();
		if(!hidden)
		{
			// Moving outward uses moveSpeedHide and moving inward uses moveSpeedShow, both scaled
			// by speedRelativeFactor. Each step is clamped so the target is never overshot.
			if(distanceToScreenCenter < targetDistanceToScreenCenter)
			{
				distanceToScreenCenter += Time.deltaTime * moveSpeedHide * speedRelativeFactor;
				if(distanceToScreenCenter >= targetDistanceToScreenCenter)
				{
					distanceToScreenCenter = targetDistanceToScreenCenter;
				}
				UpdatePosition();
			}
			else if(distanceToScreenCenter > targetDistanceToScreenCenter)
			{
				distanceToScreenCenter -= Time.deltaTime * moveSpeedShow * speedRelativeFactor;
				if(distanceToScreenCenter <= targetDistanceToScreenCenter)
				{
					distanceToScreenCenter = targetDistanceToScreenCenter;
				}
				UpdatePosition();
			}
			
			// Scale swings between 1 - scaleVariationPerc and 1 + scaleVariationPerc times the
			// initial scale, which is 0.8 to 1.2 with the defaults.
			transform.localScale = initialScale + initialScale * scaleVariationPerc * Mathf.Sin(Time.time * scalingSpeed);
		}
	}
}
