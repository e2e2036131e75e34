/*
 * Shows the selected gallery image at high resolution. The low-resolution element pushes the mesh
 * and atlas in through SetMesh, and either a release or the Escape key calls that element's
 * HideHighRes to go back to the thumbnails.
 */
using UnityEngine;

public class VD_HudButtonArtGalleryHighResolution : VD_HudButton
{
	private VD_HudButtonArtGalleryLowResolution mLowHudElement;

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

	// Keep the state previously selected / touched.
	public override void SetTouched(bool touched)
	{}

	// Keep the state previously touched.
	public override void SetSelected(bool selected)
	{}

	// Sets the high resolution mesh and atlas.
	public void SetMesh(Material aAtlas, Mesh aMesh)
	{
		GetComponent<Renderer>().material = aAtlas;

		meshFilter.sharedMesh = aMesh;
		
		// Dimensions and the HUD quad are recomputed after the swap so the element's extent
		// follows the new mesh.
		meshDimensions = CalculateMeshDimensions();
		
		RecalculateHudQuad();
	}

	public override void ApplyHudElementEffects()
	{
		if (isElementPressUpAndFingerReleased())
		{
			PlaySound();
			mLowHudElement.HideHighRes();
		}
	}

	public override void Update()
	{
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PlaySound();
			mLowHudElement.HideHighRes();
		}
	}
}
