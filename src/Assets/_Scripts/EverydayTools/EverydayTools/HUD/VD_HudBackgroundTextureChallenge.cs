/*
 * Makes the background pulse by recomputing its scale from the game size and a sine of time after
 * every base update.
 */
using UnityEngine;

public class VD_HudBackgroundTextureChallenge : VD_HudBackgroundTexture {
	
	public float scalingSize = 15.0f;
	
	protected override void SetScale ()
	{
		// With scalingSize 15, each axis is the game size plus between 15 and 45 as the sine
		// swings from 1 to -1.
		this.transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x+2.0f*scalingSize-scalingSize*Mathf.Sin(Time.time),VD_ConfigurationManager.GetInstance().GetGameSize().y+2.0f*scalingSize-scalingSize*Mathf.Sin(Time.time), this.transform.localScale.z);
	}
	
	public override void LateUpdate ()
	{
		base.LateUpdate ();
		
		SetScale();
		
	}
}
