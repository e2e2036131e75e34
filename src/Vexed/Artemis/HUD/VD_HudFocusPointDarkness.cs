/*
 * Draws a darkness overlay with a hole around a HUD focus point. It uses a center quad plus four
 * side quads found as children, and all of them are switched on and off together. SetFocusPoint
 * picks the materials and alpha and stores the scale range. Show and Hide set the direction of a
 * scale transition, and LateUpdate steps currentScale between 0 and 1 on each unpaused frame.
 * currentScale 0 gives minScale, where the focus is fully shown; 1 gives maxScale, where the
 * overlay is hidden and its renderers are disabled. Until SetFocusPoint runs, minScale and
 * maxScale are zero vectors, so UpdateScale collapses the overlay.
 */
using UnityEngine;

public class VD_HudFocusPointDarkness : VD_HudElementTextured {
	
	private Vector3 focusPoint;
	
	public Material fullDarknessMaterial;
	public Material translucidMaterial;
	public Material sidesFullDarknessMaterial;
	public Material sidesTranslucidMaterial;
	
	private Material sidesMaterial;
	
	private GameObject sides1;
	private GameObject sides2;
	private GameObject sides3;
	private GameObject sides4;
	
	private Vector2 currentRelativePosition;
	
	private bool isHiding;
	private float currentScale;
	private float transitionSpeed = 1.0f;
	private Vector3 minScale;
	private Vector3 maxScale;
	
	private bool initialTransition;
	
	private VD_GameWorldManager gameWorldManager;
	
	private bool TorchEffect;
	
	public override void Initialize() {
		transitionSpeed = 1.0f;
		initialTransition = false;
		currentRelativePosition = Vector2.zero;
		// Renderers start off here, and only Show turns them back on.
		DisableAllRenderers();
		
		gameWorldManager = GameObject.FindObjectOfType( typeof(VD_GameWorldManager) ) as VD_GameWorldManager;
		
		// The four side quads are looked up by child name, so renaming those children breaks
		// Initialize.
		sides1 = transform.FindChild( "BlackQuad1" ).gameObject;
		sides2 = transform.FindChild( "BlackQuad2" ).gameObject;
		sides3 = transform.FindChild( "BlackQuad3" ).gameObject;
		sides4 = transform.FindChild( "BlackQuad4" ).gameObject;
		
		base.Initialize();
	}
	
	public override void RecalculateTransforms() {
		CalculateTransforms( Vector3.one, currentRelativePosition );
		RecalculateHudQuad();
		
		// Reapplies the stored position and then the current transition scale through UpdateScale.
		UpdateFocusPosition( currentRelativePosition );
	}
	
	public void SetFocusPoint( DarknessType type, Vector2 relativePosition, float zDisplacement, HudAlignment a, float speed, bool initialTransition,  Vector3 minScale, Vector3 maxScale, float alpha, bool DoTorchEffect ) {
		
		// Any type other than FullDarkness and Translucid falls back to the full darkness
		// materials.
		if( type == DarknessType.FullDarkness ) {
			renderer.material = fullDarknessMaterial;
			
			sides1.renderer.material = sidesFullDarknessMaterial;
			sides2.renderer.material = sidesFullDarknessMaterial;
			sides3.renderer.material = sidesFullDarknessMaterial;
			sides4.renderer.material = sidesFullDarknessMaterial;
			
			sidesMaterial = sidesFullDarknessMaterial;
			
		} else if( type == DarknessType.Translucid ) {
			renderer.material = translucidMaterial;
			
			sides1.renderer.material = sidesTranslucidMaterial;
			sides2.renderer.material = sidesTranslucidMaterial;
			sides3.renderer.material = sidesTranslucidMaterial;
			sides4.renderer.material = sidesTranslucidMaterial;
			
			sidesMaterial = sidesTranslucidMaterial;
		} else {
			renderer.material = fullDarknessMaterial;
			
			sides1.renderer.material = sidesFullDarknessMaterial;
			sides2.renderer.material = sidesFullDarknessMaterial;
			sides3.renderer.material = sidesFullDarknessMaterial;
			sides4.renderer.material = sidesFullDarknessMaterial;
			
			sidesMaterial = sidesFullDarknessMaterial;
			
		}
		
		// The new alpha keeps the center material's RGB and is written to the center material and
		// to the side material assigned above, so the side quads take the center's color too.
		Color c = renderer.material.GetColor( "_Color" );
		renderer.material.SetColor( "_Color", new Color( c.r, c.g, c.b, alpha ) );
		sidesMaterial.SetColor( "_Color", new Color( c.r, c.g, c.b, alpha ) );
		
		this.maxScale = maxScale;
		this.minScale = minScale;
		
		transitionSpeed = speed;
		this.initialTransition = initialTransition;
		
		alignment = a;
		zOrder = zDisplacement;
		
		currentRelativePosition = relativePosition;
		CalculateTransforms( Vector3.one, new Vector3( relativePosition.x, relativePosition.y, 0.0f ) );
		
		// TorchEffect only acts in LateUpdate once the shrink to currentScale 0 has finished and
		// the overlay is not hiding.
		TorchEffect = DoTorchEffect;
	}
	
	public void UpdateFocusPosition( Vector2 relativePosition ) {
		currentRelativePosition = relativePosition;
		CalculateTransforms( Vector3.one, new Vector3( relativePosition.x, relativePosition.y, 0.0f ) );
		
		UpdateScale( currentScale );
	}
	
	public override void OnInitializeLevel() {
		ForceHide();
	}
	
	public override void Reset() {
		base.Reset();
		ForceHide();
	}
	
	public bool HasFinishedShowing() {
		// True once the shrink toward minScale has ended.
		return currentScale == 0;
	}
	
	private void EnableAllRenderers() {
		renderer.enabled = true;
		
		// Every child is assumed to carry a renderer.
		for( int i = 0; i < transform.childCount; ++i ) {
			transform.GetChild( i ).renderer.enabled = true;
		}
	}
	
	private void DisableAllRenderers() {
		renderer.enabled = false;
		
		for( int i = 0; i < transform.childCount; ++i ) {
			transform.GetChild( i ).renderer.enabled = false;
		}
	}
	
	public override void Show() {
		// With initialTransition the overlay starts at maxScale and shrinks in LateUpdate; without
		// it, it appears at minScale at once.
		if( initialTransition ) {
			currentScale = 1.0f;
		} else {
			currentScale = 0.0f;
		}
		
		isHiding = false;
		hidden = false;
		
		EnableAllRenderers();
		
		UpdateScale( currentScale );
	}
	
	public override void Hide() {
		// Only flags the grow direction; LateUpdate does the scaling and the disabling.
		isHiding = true;
	}
	
	private void UpdateScale( float s ) {
		// Linear interpolation: with minScale (1,1,1), maxScale (5,5,1) and s 0.25 the scale is
		// (2,2,1).
		transform.localScale = minScale + ( maxScale - minScale ) * s;
	}
	
	public override void ForceHide() {
		hidden = true;
		currentScale = 1.0f;
		UpdateScale( currentScale );
		DisableAllRenderers();
	}
	
	public override void LateUpdate() {
		if( isAddedToHudManager ) {
			if( !gameWorldManager.IsPaused() ) {
				if( !hidden ) {
					// Growing toward 1: at transitionSpeed 1 a hide from 0 takes one second, and
					// on passing 1 the value is clamped and Disable is called.
					if( isHiding && currentScale != 1 ) {
						currentScale += transitionSpeed * Time.deltaTime;
						if( currentScale > 1 ) { 
							currentScale = 1.0f;
							Disable();
						}
						UpdateScale( currentScale );
					} else if( !isHiding && currentScale != 0 ) {
						currentScale -= transitionSpeed * Time.deltaTime;
						if( currentScale < 0 ) {
							currentScale = 0.0f;
						}
						UpdateScale( currentScale );
					} else if( TorchEffect && !isHiding ) {
						// sin gives -1..1, so the factor swings between 1.0 and 1.4 times
						// minScale, one cycle about every 4.2 seconds (2π / 1.5); it replaces the
						// interpolated scale directly.
						float factorTorch = ( Mathf.Sin( Time.time * 1.5f ) + 1.0f ) * ( 0.2f ) + 1.0f;
						transform.localScale = minScale * factorTorch;
					}
				}
				
				// Reaching 1 ends hiding. The shrink step above runs first, so a Show that starts
				// at 1 has already moved below 1 here whenever transitionSpeed and deltaTime are
				// nonzero.
				if( currentScale == 1 ) {
					hidden = true;
					DisableAllRenderers();
				}
			}
		}
		base.LateUpdate();
	}
}
