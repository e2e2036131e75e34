/*
 * Animates a light effect on each logic update. The alpha of the Light and LightPoints child
 * materials pulses with a sine of time. The LightPoints alpha-blend texture scrolls along y at
 * mVelocityPoints per second, and its offset wraps.
 */
using UnityEngine;

/// <summary>
/// VD_God light. 
/// </summary>
public class VD_GodLight : VD_Logic 
{
	private GameObject mLight;
	private GameObject mLightPoints;
	
	public float mVelocityPoints;
	public float mTimeFactor;
	
	public override void Initialize ()
	{
		mLight = transform.FindChild("Light").gameObject;
		mLightPoints = transform.FindChild("LightPoints").gameObject;
		
		// UpdateLight divides Time.time by this factor, so a zero value is replaced by 0.01 to
		// avoid dividing by zero.
		if (mTimeFactor == 0)
		{
			Debug.Log ("Time Factor de GodLight es 0, cuidadito!");
			mTimeFactor = .01f;
		}
		
	}

	public override void Reset ()
	{
		base.Reset ();
	}

	public override void UpdateLogic ()
	{
		base.UpdateLogic ();
		UpdateLight();
		UpdateLightPoints();
	}
	
	/// <summary>
	/// Updates the light.
	/// </summary>
	private void UpdateLight()
	{
		Color color = mLight.renderer.material.GetColor("_Color");
		
		// Alpha ranges from 0.6 to 1.1: a sine of -1 gives 0/4+0.6 and a sine of 1 gives 2/4+0.6;
		// a smaller mTimeFactor makes the pulse faster.
		color.a = ((Mathf.Sin(Time.time / mTimeFactor) + 1) / 4 + 0.6f);
		
		mLight.renderer.material.SetColor("_Color", color);
		// Both materials get the same colour, so the two children pulse in step.
		mLightPoints.renderer.material.SetColor("_Color", color);
	}
	
	private void UpdateLightPoints()
	{
		Vector2 lightPointsTexOffset;
		lightPointsTexOffset = mLightPoints.renderer.material.GetTextureOffset("_AlphaBlendTex");		
		
		lightPointsTexOffset.y += mVelocityPoints * Time.deltaTime;
		
		// Keeps the offset within one texture repeat, for example 1.02 becomes 0.02.
		if (lightPointsTexOffset.y > 1)
		{
			lightPointsTexOffset.y--;
		}
		mLightPoints.renderer.material.SetTextureOffset("_AlphaBlendTex",lightPointsTexOffset);
	}
}
