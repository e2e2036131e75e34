/*
 * Menu background that pulses in size each frame, following the configured game size plus a
 * sine-driven margin while keeping its z scale.
 */
using UnityEngine;

public class VD_BackgroundUnlockChallengeMode : VD_MenuBackground
{
	public float scalingSize = 15.0f;

	protected void SetScale()
	{
		// The margin is 2s - s·sin(t), so with s = 15 it swings between 15 and 45 units above the
		// game size.
		transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x + 2*scalingSize - scalingSize*Mathf.Sin(Time.time),
			VD_ConfigurationManager.GetInstance().GetGameSize().y + 2*scalingSize - scalingSize*Mathf.Sin(Time.time),
			transform.localScale.z);
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
		SetScale();
	}
}
