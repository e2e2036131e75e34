/*
 * Fades a background with separate fade-in and fade-out speeds, applied directly to scaled
 * deltaTime with no timeScale adjustment, using the same frame-time throttle as
 * VD_HudBackgroundTexture. Its LateUpdate does not call the base one. Instead, while the element
 * is added to the HUD manager, it refreshes position and rotation itself, and also refreshes the
 * click quad when a screen is attached.
 */
using UnityEngine;

public class VD_HudBackgroundTextureMinigame : VD_HudLoading {
	
	public float FadeInVelocity;
	public float FadeOutVelocity;
	
	/// <summary>
	/// Separate throttle counters: frames longer than mTimeToWait apply no step and are counted,
	/// and after more than 20 such frames the limit grows by 0.1 seconds. The limit returns to 0.1
	/// when a fade completes and on Reset.
	/// </summary>
	private float mCurrentFrames = 0.0f;
	private float mTimeToWait = 0.0f;
	private float mFramesToChangeTime = 20.0f;
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		mCurrentFrames = 0.0f;
		mTimeToWait = 0.1f;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		mTimeToWait = 0.1f;
	}
	
	public override void LateUpdate()
	{
		if (skipThisFrame == 0)
		{
			bool showChanged = false;
			if (!hidden && isHiding && currentAlpha.a != 0.0f)
			{
				if (Time.deltaTime <= mTimeToWait)
				{
					showChanged = true;
					currentAlpha.a -= FadeOutVelocity*Time.deltaTime;
				}
				else
					mCurrentFrames++;
				if (currentAlpha.a <= 0.0f)
				{
					mCurrentFrames = 0.0f;
					mTimeToWait = 0.1f;
					currentAlpha.a = 0.0f;
				}
				this.renderer.material.SetColor("_Color",currentAlpha);
				
			}
			else if (!hidden && !isHiding && currentAlpha.a != 1.0f)
			{
				if (Time.deltaTime <= mTimeToWait)
				{
					showChanged = true;
					currentAlpha.a += FadeInVelocity*Time.deltaTime;
				}
				else
					mCurrentFrames++;
				if (currentAlpha.a >= 1.0f)
				{
					mCurrentFrames = 0.0f;
					mTimeToWait = 0.1f;
					currentAlpha.a = 1.0f;
				}
				this.renderer.material.SetColor("_Color",currentAlpha);
			}
			
			// The element is hidden and disabled only after a step applied this frame brought
			// alpha to 0.
			if (showChanged && currentAlpha.a == 0.0f)
			{
				hidden = true;
				this.renderer.enabled = false;
				if(IsEnabled())
					Disable();
			}
			
			
			if (mCurrentFrames>mFramesToChangeTime)
			{
				mTimeToWait += 0.1f;
				mCurrentFrames = 0.0f;
			}
		}
		else
		{
			skipThisFrame --;
		}
		
		
		// Placement is refreshed only while the element is registered with the HUD manager.
		if (isAddedToHudManager)
		{
			SetPosition();
			SetRotation();
			if(screenToAttach != null)
				SetClickQuad();
		}
	}
}
