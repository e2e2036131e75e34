/*
 * Drives a light and a spark HUD element as one focus-point effect. It registers both with the HUD
 * manager by name, places them at the same position, and forwards Show, Hide and their forced
 * versions to both. On each unpaused LateUpdate it reads the light material's color, changes only
 * its alpha, and writes that color to both materials. Before finishedCutscene the alpha flickers
 * at random or fades out; afterwards it pulses slowly.
 */
using UnityEngine;

public class VD_HudFocusPointLightSpark : VD_HudElement {

	private Vector3 focusPoint;
	
	public VD_HudLightSparkElement hudLight;
	public VD_HudLightSparkElement spark;
	
	public bool alphaGrowingDown = true;
	public bool supressAlpha = false;
	
	public bool finishedCutscene = false;
	
	
	private VD_GameWorldManager gameWorldManager;
	
	public override void Initialize() {
		base.Initialize();
		gameWorldManager = GameObject.FindObjectOfType( typeof(VD_GameWorldManager) ) as VD_GameWorldManager;
	}
	
	public override void Reset() {
		base.Reset();
		ForceHide();
		
		supressAlpha = false;
	}
	
	public override void OnAddedToHudManager() {
		hudManager.AddHudElement( "HudLight" );
		hudManager.AddHudElement( "HudSpark" );
		
		base.OnAddedToHudManager();
	}
	
	public override void OnRemovedFromHudManager() {
		hudManager.RemoveHudElement( "HudLight" );
		hudManager.RemoveHudElement( "HudSpark" );
		
		base.OnRemovedFromHudManager();
	}
	
	/// <summary>
	/// Uses the same parameters for light and spark.
	/// </summary>
	public void SetFocusPoint( Vector2 relativePosition, float zDisplacement, HudAlignment alignment, VD_HudLightSparkElementParameters sparkParameters ) {
		SetFocusPoint( relativePosition, zDisplacement, alignment, sparkParameters, sparkParameters );
	}
	
	public void SetFocusPoint( Vector2 relativePosition, float zDisplacement, HudAlignment alignment, VD_HudLightSparkElementParameters sparkParameters, VD_HudLightSparkElementParameters lightParameters ) {
		hudLight.alignment = alignment;
		spark.alignment = alignment;
		
		zOrder = zDisplacement;
		
		hudLight.zOrder = zDisplacement;
		// The spark sits 0.01 below the light in zOrder, so the two do not share one zOrder value.
		spark.zOrder = zDisplacement - 0.01f;
		
		// Position and unit scale are set before RecalculateInitialTransform and
		// RecalculateTransforms, so those calls start from the new point.
		hudLight.transform.position = new Vector3( relativePosition.x, relativePosition.y, 0.0f );
		hudLight.transform.localScale = Vector3.one;
		hudLight.RecalculateInitialTransform();
		hudLight.RecalculateTransforms();
		
		spark.transform.position = new Vector3( relativePosition.x, relativePosition.y, 0.0f );
		spark.transform.localScale = Vector3.one;
		spark.RecalculateInitialTransform();
		spark.RecalculateTransforms();
		
		hudLight.SetParameters( lightParameters );
		spark.SetParameters( sparkParameters );
	}
	
	public void UpdateFocusPosition( Vector2 relativePosition ) {
		// Moves both elements without touching their parameters or scale.
		hudLight.CalculateTransforms( Vector3.one, new Vector3( relativePosition.x, relativePosition.y, 0.0f ) );
		spark.CalculateTransforms( Vector3.one, new Vector3( relativePosition.x, relativePosition.y, 0.0f ) );
	}
	
	public override void OnInitializeLevel() {
		ForceHide();
	}
	
	public override void Show() {
		hudLight.Show();
		spark.Show();
	}
	
	public override void Hide() {
		hudLight.Hide();
		spark.Hide();
	}
	
	public override void ForceHide() {
		hudLight.ForceHide();
		spark.ForceHide();
	}
	
	public void ForceShow() {
		hudLight.ForceShow();
		spark.ForceShow();
	}
					
	public override void LateUpdate() {
		if( isAddedToHudManager ) {
			if( !gameWorldManager.IsPaused() ) {
				if( !finishedCutscene ) {
					Color c = hudLight.renderer.material.GetColor( "_Color" );
					
					if( !supressAlpha ) {
						// Each frame adds a random step of up to ±0.3 and clamps to [0.7, 1],
						// giving a flicker that never drops below 0.7.
						c.a += Random.Range( -0.3f, 0.3f );
						if( c.a < 0.7f ) {
							c.a = 0.7f;
						}
						
						if( c.a > 1.0f ) {
							c.a = 1.0f;
						}
					} else {
						// Fades at 0.85 per second, so going from 1 to 0 takes about 1.18 seconds,
						// after which the alpha stays at 0.
						c.a = c.a - Time.deltaTime * 0.85f;
						if( c.a < 0 ) {
							c.a = 0;
						}
					}
					
					// The spark receives the light's full color, RGB included, not just the alpha.
					hudLight.renderer.materials[0].SetColor( "_Color", c );
					spark.renderer.materials[0].SetColor( "_Color", c );
				} else {
					Color c = hudLight.renderer.material.GetColor( "_Color" );
				
					// Ping-pongs between 0.5 and 1 at 0.25 per second, which is 2 seconds each way
					// and 4 seconds per cycle; alphaGrowingDown flips at each bound.
					if( alphaGrowingDown ) {
						c.a = c.a - Time.deltaTime * 0.25f;
						if( c.a < 0.5f ) {
							c.a = 0.5f;
							alphaGrowingDown = false;
						}
					} else {
						c.a = c.a + Time.deltaTime * 0.25f;
						if( c.a > 1.0f ) {
							c.a = 1.0f;
							alphaGrowingDown = true;
						}
					}
					
					hudLight.renderer.materials[0].SetColor( "_Color", c );
					spark.renderer.materials[0].SetColor( "_Color", c );
				}
			}
		}
		base.LateUpdate();
	}	
	
}
