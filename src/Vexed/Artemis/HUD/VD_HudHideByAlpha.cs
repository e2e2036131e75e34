/*
 * Hides and shows a textured HUD element by fading a black tint whose alpha is 1 minus
 * currentAlpha. Show, Hide and HideCompletely only set flags. LateUpdate steps currentAlpha toward
 * alphaWhenShow, alphaWhenHidden or 0, and ends each fade through ForceShow, ForceHide or
 * ForceHideCompletely, which mark the animation done.
 */
using UnityEngine;

public class VD_HudHideByAlpha : VD_HudElementTextured {
	
	public float alphaWhenHidden = 0.5f;
	public float alphaWhenShow = 1.0f;
	public float hideSpeed = 1.5f;
	public float showSpeed = 2.5f;
	
	/// <summary>
	/// When true, the color is written to renderer.sharedMaterial, so every renderer using that
	/// material changes with it.
	/// </summary>
	public bool useSharedMaterial = true;
	
	protected float currentAlpha;
	
	private bool isAnimationDone = false;
	
	private bool isHiding = false;
	private bool isHidingCompletely = false;
	
	public bool IsAnimationDone() {
		return isAnimationDone;
	}
	
	public override void Reset() {
		base.Reset();
		if( isAddedToHudManager ) {
			ForceShow();
		}
	}
	
	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		ForceHideCompletely();
	}
	
	private void SetCurrentAlpha( float alpha ) {
		if( useSharedMaterial ) {
			// Alpha is inverted: currentAlpha 0.8 writes a tint alpha of 0.2, and currentAlpha 0
			// writes 1.
			renderer.sharedMaterial.SetColor( "_Color", new Color( 0.0f, 0.0f, 0.0f, 1.0f - alpha ) );
		} else {
			renderer.material.SetColor( "_Color", new Color( 0.0f, 0.0f, 0.0f, 1.0f - alpha ) );
		}
	}
	
	public void SetAlphaWhenShow() {
		SetCurrentAlpha( alphaWhenShow );
	}
	
	public virtual void ForceShow() {
		renderer.enabled = true;
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetAlphaWhenShow();
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	public override void Show() {
		renderer.enabled = true;
		Enable();
		hidden = false;
		isHiding = false;
		isAnimationDone = false;
		isHidingCompletely = false;
	}
	
	public override void Hide() {
		if( !hidden ) {
			renderer.enabled = true;
		} else if( hidden && currentAlpha == 0 ) {
			renderer.enabled = false;
			if( useSharedMaterial ) {
				SetAlphaWhenShow();
			}
		}
		
		isAnimationDone = false;
		isHiding = true;
		isHidingCompletely = false;
	}
	
	public void HideCompletely() {
		if( !hidden ) {
			renderer.enabled = true;
		} else if( hidden && currentAlpha == 0 ) {
			renderer.enabled = false;
			if( useSharedMaterial ) {
				SetAlphaWhenShow();
			}
		}
		
		isAnimationDone = false;
		isHiding = false;
		isHidingCompletely = true;
	}
	
	public void ForceHideCompletely() {
		Disable();
		hidden = true;
		currentAlpha = 0.0f;
		SetCurrentAlpha( 0 );
		
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = true;
		
		// currentAlpha was just set to 0, so this branch always runs and the renderer ends
		// disabled.
		if( currentAlpha == 0 || !isAddedToHudManager ) {
			renderer.enabled = false;
			if( useSharedMaterial ) {
				SetAlphaWhenShow();
			}
		}
	}
	
	public override void ForceHide() {
		hidden = true;
		currentAlpha = alphaWhenHidden;
		SetCurrentAlpha( alphaWhenHidden );
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = false;
		
		// With alphaWhenHidden above 0, the renderer stays on while the element is added to the
		// HUD manager.
		if( currentAlpha == 0 || !isAddedToHudManager ) {
			renderer.enabled = false;
			if( useSharedMaterial ) {
				SetAlphaWhenShow();
			}
		}
	}
	
	public bool IsHidingCompletely() {
		return isHidingCompletely;
	}
	
	public override void LateUpdate() {
		if( isAddedToHudManager ) {
			if( isHidingCompletely && currentAlpha != 0 ) {
				// At hideSpeed 1.5 a full fade from 1 to 0 takes about 0.67 seconds; dropping
				// below 0 hands over to ForceHideCompletely.
				currentAlpha -= hideSpeed * Time.deltaTime;
				if( currentAlpha < 0 ) {
					ForceHideCompletely();
				} else {
					SetCurrentAlpha( currentAlpha );
				}
			} else if( isHiding && !hidden && currentAlpha != alphaWhenHidden ) {
				// From 1 to the default alphaWhenHidden of 0.5 takes a third of a second at 1.5
				// per second, and the way back at showSpeed 2.5 takes 0.2 seconds. ForceHide sets
				// hidden, which stops this branch until Show clears it.
				currentAlpha -= hideSpeed * Time.deltaTime;
				if( currentAlpha < alphaWhenHidden ) {
					ForceHide();
				}
				SetCurrentAlpha( currentAlpha );
			} else if( !isHiding && !hidden && currentAlpha != alphaWhenShow ) {
				currentAlpha += showSpeed * Time.deltaTime;
				if( currentAlpha > alphaWhenShow ) {
					ForceShow();
				}
				SetCurrentAlpha( currentAlpha );
			}
		}
		base.LateUpdate();
	}
}
