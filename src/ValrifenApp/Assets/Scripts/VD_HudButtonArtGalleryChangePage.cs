/*
 * Page-turn arrow for the art gallery: mNextPage decides whether a released press calls NextPage
 * or PreviousPage on the low-resolution gallery element. Gaining focus records this button's name
 * there as the fallback focus target, and mRotationZ replaces only the z angle.
 */
using UnityEngine;

public class VD_HudButtonArtGalleryChangePage : VD_HudButton
{
	private VD_HudButtonArtGalleryLowResolution mLowHudElement;
	public float mRotationZ = 0f;
	public bool mNextPage;

	// Initializers
	public override void Initialize()
	{
		base.Initialize();
		
		mLowHudElement = FindObjectOfType(typeof(VD_HudButtonArtGalleryLowResolution)) as VD_HudButtonArtGalleryLowResolution;
	}
	
	public override void Reset()
	{
		base.Reset();
	}

	// Set rotation per axis.
	protected override void SetRotation()
	{
		base.SetRotation();

		// The x and y angles keep what base.SetRotation produced.
		Vector3 lEulerAngles = gameObject.transform.rotation.eulerAngles;
		lEulerAngles.z = mRotationZ;
		gameObject.transform.rotation = Quaternion.Euler(lEulerAngles.x, lEulerAngles.y, lEulerAngles.z);
	}

	public override void OnFocus()
	{
		base.OnFocus();

		mLowHudElement.SetLastChangePageButton(name);
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();

		if (isElementPressUpAndFingerReleased())
		{
			PlaySound();
			if (mNextPage)
				mLowHudElement.NextPage();
			else
				mLowHudElement.PreviousPage();
		}
	}
}
