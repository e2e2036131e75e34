/*
 * A button that fades in and out through its material's _Color alpha and is disabled once it has
 * faded out. Show starts a fade-in, and Hide only flags a fade-out. LateUpdate then steps the
 * alpha each frame. A press raises the fade-in speed to apparitionSpeedWhenPressed, and a release
 * switches it to disapparitionSpeed.
 */
using UnityEngine;

public class VD_HudButtonCheckpoint : VD_HudButton
{
	#region fields
	public float apparitionSpeed = 1.0f;
	protected float currentApparitionSpeed;
	public float apparitionSpeedWhenPressed = 5.0f;
	public float disapparitionSpeed = 5.0f;
	
	
	Color currentAlpha;
	bool isHiding = false;
	public bool startAnimation;
	#endregion
	
	#region initialize
	public override void Initialize()
	{
		base.Initialize ();
		
		currentAlpha = new Color(1, 1, 1, 0);
	}
	
	public override void Reset()
	{
		base.Reset();
		
		currentApparitionSpeed = apparitionSpeed;
		
		ForceHide();
		
		startAnimation = false;
		
		Disable();
	}
	#endregion
	
	#region update
	public override void ApplyHudElementEffects()
	{
		// This is true only on the frame a finger is lifted over the button while it is not fading
		// out. Touch feedback is also suppressed during a fade-out.
		startAnimation = isElementPressUpAndFingerReleased() && (!isHiding);
		
		if(isElementActivated() && (!isHiding))
		{
			SetTouched(true);
		}
		else
		{
			SetTouched(false);
		}
		
		if(isElementPressDown())
			currentApparitionSpeed = apparitionSpeedWhenPressed;
		else if (isElementPressUp())
			currentApparitionSpeed = disapparitionSpeed;
	}
	
	public override void Show()
	{
		Enable();
		isHiding = false;
		hidden = false;
		renderer.enabled = true;
	}
	
	public override void Hide()
	{
		isHiding = true;
	}
	
	public override void ForceHide()
	{
		hidden = true;
		renderer.enabled = false;
		
		currentAlpha.a = 0.0f;
		
		renderer.materials[0].SetColor("_Color", currentAlpha);
	}
	
	public override void LateUpdate()
	{
		if( (!hidden) && isHiding)
		{
			if(currentAlpha.a != 0.0f)
			{
				// At disapparitionSpeed 5 and a 0.05 s frame, each frame removes 0.25 alpha. Only
				// an undershoot below zero is clamped and calls Disable.
				currentAlpha.a -= disapparitionSpeed * Time.deltaTime;
				
				if(currentAlpha.a < 0.0f)
				{
					currentAlpha.a = 0.0f;
					Disable();
				}
				
				renderer.materials[0].SetColor("_Color", currentAlpha); 
			}
		}
		else if ((!hidden) && (!isHiding))
		{
			if(currentAlpha.a != 1.0f)
			{
				currentAlpha.a += currentApparitionSpeed * Time.deltaTime;
				
				if(currentAlpha.a > 1.0f)
				{
					currentAlpha.a = 1.0f;
				}
				
				renderer.materials[0].SetColor("_Color", currentAlpha); 
			}
		}
		
		// A zero alpha from either fading or ForceHide marks the element hidden and turns the
		// renderer off. No further fade steps happen until Show.
		if(currentAlpha.a == 0.0f)
		{
			hidden = true;
			renderer.enabled = false;
		}
		
		base.LateUpdate();
	}
	#endregion
	
	#region public functions
	public bool IsOpaque()
	{
		return !hidden && currentAlpha.a == 1.0f;
	}
	#endregion
	
}
