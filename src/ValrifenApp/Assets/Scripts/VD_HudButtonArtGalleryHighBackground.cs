/*
 * Scales its width with the game width when fixedScale is set, and on release plays a sound and
 * calls the low-resolution element's HideHighRes to return from the high-resolution view to the
 * thumbnail layout.
 */
using UnityEngine;

public class VD_HudButtonArtGalleryHighBackground : VD_HudButton
{
	private VD_HudButtonArtGalleryLowResolution mLowHudElement;

	// Prev scale to shrink
	private Vector3 initialLocalScaleUnit;
	
	protected override void SetScale()
	{
		if (fixedScale)
			gameObject.transform.localScale = new Vector3(initialLocalScaleUnit.x * VD_ConfigurationManager.GetInstance().GetGameSize().x, 1, 1);
	}

	// Initializers
	public override void Initialize()
	{
		// Stores scale per unit of the basic game size: for example, x 4 at basic width 2 gives 2,
		// which SetScale then multiplies by the current width.
		initialLocalScaleUnit = new Vector3(gameObject.transform.localScale.x / VD_ConfigurationManager.GetInstance().GetBasicGameSize().x, gameObject.transform.localScale.y / VD_ConfigurationManager.GetInstance().GetBasicGameSize().y, gameObject.transform.localScale.z);
		
		base.Initialize();
		
		mLowHudElement = FindObjectOfType(typeof(VD_HudButtonArtGalleryLowResolution)) as VD_HudButtonArtGalleryLowResolution;
	}
	
	public override void Reset()
	{
		base.Reset();
	}

	// Keep the state previously selected / touched.
	public override void SetTouched(bool touched)
	{}

	// Keep the state previously touched.
	public override void SetSelected(bool selected)
	{}

	public override void ApplyHudElementEffects()
	{
		if (isElementPressUpAndFingerReleased())
		{
			PlaySound();
			mLowHudElement.HideHighRes();
		}
	}
}
