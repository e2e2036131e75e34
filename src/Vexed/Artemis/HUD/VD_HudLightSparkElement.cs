/*
 * Renders a single light or spark sprite. SetParameters supplies the rotation speed, target size
 * and transition speeds. On each unpaused LateUpdate the sprite rotates, and currentScale moves
 * toward targetScale, which Show sets to the base scale and Hide sets to 0. Reaching 0 calls
 * ForceHide, which disables the renderer.
 */
using UnityEngine;

public class VD_HudLightSparkElement : VD_HudElementTextured {
	
	private float rotationSpeed;
	private float currentRotation;
	
	private float currentScale;
	
	private float targetScale;
	private float currentMaxScale;
	
	private float scalingTransitionSpeedShow;
	private float scalingTransitionSpeedHide;
	
	private float autoScalingAmount;
	
	private VD_GameWorldManager gameWorldManager;
	
	public override void Initialize() {
		base.Initialize();
		gameWorldManager = GameObject.FindObjectOfType( typeof(VD_GameWorldManager) ) as VD_GameWorldManager;
	}
	
	public override void Reset() {
		base.Reset();
		currentRotation = 0.0f;
		ForceHide();
	}
	
	public override void Show() {
		base.Show();
		targetScale = currentMaxScale;
		renderer.enabled = true;
	}
	
	public void ForceShow() {
		base.Show();
		targetScale = currentMaxScale;
		currentScale = targetScale;
		renderer.enabled = true;
		UpdateScale();
	}
	
	public override void Hide() {
		base.Hide();
		renderer.enabled = true;
		// hidden stays false unless the scale is already 0, so the shrink in LateUpdate keeps
		// running until it reaches 0.
		hidden = ( currentScale == 0 );
		targetScale = 0;
	}
	
	public override void ForceHide() {
		base.ForceHide();
		targetScale = 0;
		currentScale = 0;
		renderer.enabled = false;
	}
	
	public void SetParameters( VD_HudLightSparkElementParameters parameters ) {
		rotationSpeed = parameters.rotationSpeed;
		currentMaxScale = parameters.baseScale;
		scalingTransitionSpeedShow = parameters.scalingTransitionSpeedShow;
		scalingTransitionSpeedHide = parameters.scalingTransitionSpeedHide;
		autoScalingAmount = parameters.autoScalingAmount;
	}
	
	private void UpdateScale() {
		// Scale pulses around currentScale by autoScalingAmount: with currentScale 2 and an amount
		// of 0.1, x and y swing between 1.8 and 2.2 as sin(Time.time) goes from -1 to 1, while z
		// stays 1.
		Vector3 scale = Vector3.one * currentScale + Vector3.one * currentScale * autoScalingAmount * Mathf.Sin( Time.time );
		scale.z = 1.0f;
		transform.localScale = scale;
	}
	
	protected override void SetScale() {
		base.SetScale();
		
		UpdateScale();
	}
	
	public override void LateUpdate() {
		base.LateUpdate();
		
		if( isAddedToHudManager ) {
			if( !gameWorldManager.IsPaused() ) {
				currentRotation += rotationSpeed * Time.deltaTime;
				// Rotate is given the accumulated angle, not the per-frame step.
				transform.Rotate( new Vector3( 0.0f, 0.0f, currentRotation ) );
			}
		}
		
		if( isAddedToHudManager ) {
			if( !gameWorldManager.IsPaused() ) {
				if( !hidden ) {
					// Shrinking uses the hide speed and growing uses the show speed, and both
					// clamp at targetScale.
					if( currentScale > targetScale ) {
						currentScale -= scalingTransitionSpeedHide * Time.deltaTime;
						if( currentScale < targetScale ) {
							currentScale = targetScale;
						}
						UpdateScale();
					} else if( currentScale < targetScale ) {
						currentScale += scalingTransitionSpeedShow * Time.deltaTime;
						if( currentScale > targetScale ) {
							currentScale = targetScale;
						}
						UpdateScale();
					}
					if( currentScale == 0 ) {
						ForceHide();
					}
				}
			}
		}
	}
	
}
