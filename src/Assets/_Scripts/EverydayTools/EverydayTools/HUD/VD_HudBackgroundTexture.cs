/*
 * Draws a full-screen textured quad whose alpha fades between clear and opaque. Initialize sizes
 * the quad to the screen and starts it shown or hidden according to defaultShow. Show and Hide
 * only set the direction of the fade, and LateUpdate moves currentAlpha toward 1 or 0 each frame
 * and writes it to the material's _Color. When a fade-out reaches zero, the renderer is turned off
 * and the element is disabled; ForceShow and ForceHide jump to the end states at once.
 */
using UnityEngine;

public class VD_HudBackgroundTexture : VD_HudElementTextured
{
	private VD_ScreenManager screenManager = null;
	/// <summary>
	/// Tint written to the material's _Color; only its alpha changes, and the clamps in LateUpdate
	/// keep it within 0 to 1.
	/// </summary>
	protected Color currentAlpha;
	/// <summary>
	/// True while a fade-out is in progress; Hide sets it, while Show, ForceShow and ForceHide
	/// clear it.
	/// </summary>
	protected bool isHiding;
	public bool defaultShow = false;
	/// <summary>
	/// Number of upcoming LateUpdate calls in which the fade is paused; each paused call lowers it
	/// by one.
	/// </summary>
	protected int skipThisFrame = 0;
	public bool ignoreAutoRotation = false;
	/// <summary>
	/// Alpha change per second; with ignoreTimeScale set, a value of 1.0 takes about one real
	/// second for a full fade.
	/// </summary>
	public float transitionSpeed = 1.0f;
	public bool fixScaleToScreenSize = true;
	public bool onlyViewportSize = true;
	public bool ignoreTimeScale = true;
	
	private AnimatedUV animatedUV = null;
	
	public override void Initialize ()
	{
		meshDimensions = CalculateMeshDimensions();
		screenManager = FindObjectOfType(typeof(VD_ScreenManager))as VD_ScreenManager;
		
		base.Initialize ();
		
		animatedUV = this.GetComponent<AnimatedUV>();
		if (animatedUV != null)
			animatedUV.Initialize();
		
		// Starts transparent; the RGB stays white and only the alpha changes from here on.
		currentAlpha = new Color(1.0f,1.0f,1.0f,0.0f);
		
		this.renderer.material.SetColor("_Color",currentAlpha);
		
		// The quad is centred on the screen and as large as the screen factors, so a 1024 by 768
		// factor gives a centre at (512, 384).
		quad = new VD_Quad
			(
			new Vector3(screenManager.screenWidthFactorInPixels/2.0f,screenManager.screenHeightFactorInPixels/2.0f,0.0f),
			screenManager.screenWidthFactorInPixels,
			screenManager.screenHeightFactorInPixels
			);
		
		if(defaultShow) 
			ForceShow();
		else
			ForceHide();
		
		// Clears any frame skip and sets the fade throttle's frame-time limit to 0.1 seconds.
		skipThisFrame = 0;
		
		mCurrentFrame = 0.0f;
		mTimeToWait = 0.1f;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		mTimeToWait = 0.1f;
	}
	
	/// <summary>
	/// Pauses fading for numFrames LateUpdate calls; the base LateUpdate still runs during the
	/// pause.
	/// </summary>
	public void SkipFrames(int numFrames)
	{
		skipThisFrame = numFrames;
	}
	
	protected override void SetRotation()
	{
		if (!ignoreAutoRotation)
			base.SetRotation();
	}
	/// <summary>
	/// When fixScaleToScreenSize is set, scales to the viewport factors or to the configured game
	/// size, plus one unit on each axis; otherwise the scale is left as it is.
	/// </summary>
	protected override void SetScale ()
	{
		if (fixScaleToScreenSize)
		{
			if (onlyViewportSize)
				this.transform.localScale = new Vector3(screenManager.screenWidthFactorInPixels+1.0f,screenManager.screenHeightFactorInPixels+1.0f, 1.0f);
			else
				this.transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x+1.0f,VD_ConfigurationManager.GetInstance().GetGameSize().y+1.0f, 1.0f);
		}
	}
	
	public void ForceShow()
	{
		Enable();
		hidden = false;
		isHiding = false;
		this.renderer.enabled = true;
		
		currentAlpha.a = 1.0f;
		this.renderer.material.SetColor("_Color",currentAlpha);
	}
	
	/// <summary>
	/// Starts a fade-in from the current alpha instead of jumping to opaque.
	/// </summary>
	public override void Show()
	{
		Enable();
		isHiding = false;
		hidden = false;
		this.renderer.enabled = true;
	}
	
	/// <summary>
	/// Only requests a fade-out; LateUpdate lowers the alpha and hides and disables the element
	/// once it reaches 0.
	/// </summary>
	public override void Hide()
	{
		isHiding = true;
		
	}
	
	public override void ForceHide()
	{
		hidden = true;
		this.renderer.enabled = false;
		isHiding = false;
		currentAlpha.a = 0.0f;
		this.renderer.material.SetColor("_Color",currentAlpha);
		Disable();
	}
	
	/// <summary>
	/// Fade throttle: a step is applied only on frames whose deltaTime is at most mTimeToWait.
	/// Longer frames are counted in mCurrentFrame, and after more than mFramesToChangeTime of them
	/// the limit grows by 0.1 seconds.
	/// </summary>
	private float mCurrentFrame = 0.0f;
	private float mTimeToWait = 0.0f;
	private float mFramesToChangeTime = 20.0f;
	
	public override void LateUpdate()
	{
		if (skipThisFrame == 0)
		{
			bool showChanged = false;
			float finalTransitionSpeed = transitionSpeed;
			// Scaled deltaTime is divided back out. With timeScale 0.5 and transitionSpeed 1 the
			// speed becomes 2, so alpha still moves about 1 per real second; at timeScale 0 the
			// fade stops.
			if (ignoreTimeScale)
			{
				if (Time.timeScale != 0.0f)
					finalTransitionSpeed = transitionSpeed / Time.timeScale;
				else
					finalTransitionSpeed = 0.0f;
			}
			if (!hidden && isHiding && currentAlpha.a != 0.0f)
			{
				// Example: with the limit at 0.1, frames of 0.15 seconds apply no step. After 21
				// such frames the limit rises to 0.2 and the fade continues. Finishing a fade
				// resets the limit to 0.1.
				if (Time.deltaTime <= mTimeToWait)
				{
					showChanged = true;
					currentAlpha.a -= finalTransitionSpeed*Time.deltaTime;
				}
				else
					mCurrentFrame++;
				// Clamping to exactly 0 lets the inequality checks in the branch conditions stop
				// the fade.
				if (currentAlpha.a <= 0.0f)
				{
					mCurrentFrame = 0.0f;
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
					currentAlpha.a += finalTransitionSpeed*Time.deltaTime;
				}
				else
					mCurrentFrame++;
				if (currentAlpha.a >= 1.0f)
				{
					mCurrentFrame = 0.0f;
					mTimeToWait = 0.1f;
					currentAlpha.a = 1.0f;
				}
				this.renderer.material.SetColor("_Color",currentAlpha);
			}
			
			// The element is hidden only when a step applied this frame brought alpha to 0, so a
			// frame with no applied step never disables it.
			if (showChanged && currentAlpha.a == 0.0f)
			{
				hidden = true;
				this.renderer.enabled = false;
				if(IsEnabled())
					Disable();
			}
			
			if (mCurrentFrame>mFramesToChangeTime)
			{
				mTimeToWait += 0.1f;
				mCurrentFrame = 0.0f;
			}
		}
		else
		{
			skipThisFrame --;
		}
		
		// The base update runs every frame, including while fading is paused.
		base.LateUpdate();
	}
	
	/// <summary>
	/// Counts as clear when alpha is 0 or the renderer is off, which includes the first moment of a
	/// fade-in from 0.
	/// </summary>
	public bool IsClear()
	{
		if(currentAlpha.a <= 0.0f || !this.renderer.enabled)
			return true;
		return false;
	}
	public bool IsOpaque()
	{
		if(!hidden && currentAlpha.a >= 1.0f)
			return true;
		return false;
	}
	
	/// <summary>
	/// Active during a fade-in and when fully shown; not active during a fade-out or when hidden.
	/// </summary>
	public bool IsActive()
	{
		if(!isHiding && !hidden)
			return true;
		return false;
	}
}
