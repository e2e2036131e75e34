/*
 * Groups six float settings into a struct, so each assignment copies all of them independently.
 */
using UnityEngine;

public struct VD_HudLightSparkElementParameters
{
	public float rotationSpeed;

	public float baseScale;

	public float scalingTransitionSpeedShow;

	public float scalingTransitionSpeedHide;

	public float autoScalingSpeed;

	public float autoScalingAmount;
}
