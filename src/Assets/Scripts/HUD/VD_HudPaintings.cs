/*
 * Full-screen textured element whose mesh is scaled to the screen factors and tinted white with a
 * fixed alpha.
 */
using UnityEngine;

public class VD_HudPaintings:VD_HudElementTextured
{
	VD_ScreenManager screenManager;
	public float alphaValue;

	public override void Initialize ()
	{
		
		// Mesh dimensions are set before base.Initialize, and the alpha tint is applied after it.
		meshDimensions = CalculateMeshDimensions();
		
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		
		base.Initialize();
		renderer.material.SetColor("_Color", new Color(1,1,1,alphaValue));
		
		// The quad is centred on the screen and covers one full screen.
		quad = new VD_Quad(
			new Vector3(screenManager.screenWidthFactorInPixels / 2, screenManager.screenHeightFactorInPixels/2, 0.0f),
			screenManager.screenWidthFactorInPixels,
			screenManager.screenHeightFactorInPixels);
	}
	
	protected override void SetScale ()
	{
		transform.localScale = new Vector3(screenManager.screenWidthFactorInPixels,screenManager.screenHeightFactorInPixels,1f);
	}
	
}
