/*
 * Shows a reset button once the brush has no painting left, fading it in while it shrinks from
 * maxScale to minScale and spinning it while drawn; it fades out again when painting remains.
 * LateUpdate checks the paint each frame and steps the alpha toward its target. SetScale derives
 * both the size and whether clicks are enabled from that alpha.
 */
using UnityEngine;
public class VD_HudPaletteResetLevel : VD_HudMenuButton
{
	protected	VD_BrushManager 			brushManager;
	public 		float 						alphaWhenShow = 1.0f;
	protected 	float 						currentAlpha;
	public 		float 						alphaWhenHidden;
	private 	bool 						isHiding;
	public 		float 						hideSpeed = 1.5f;
	public 		float 						showSpeed = 3.5f;
	private 	float 						currentScale;
	public 		float 						minScale = 0.5f;
	public 		float 						maxScale = 10.0f;
	public 		bool 						useSharedMaterial = true;
	public 		float 						rotationSpeed = 1.0f;
	private 	float 						currentRotation;

	public override void Initialize()
	{
		this.brushManager = GameObject.FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager; 
		base.Initialize();
	}

	public override void Reset()
	{
		base.Reset();
		ForceHide();
		Disable();
		
		currentRotation = 0;
		transform.RotateAround(new Vector3(0,0,1), currentRotation);
	}

	public virtual void ForceShow()
	{
		// Snaps fully visible; SetScale later recomputes currentScale from the alpha.
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha( alphaWhenShow );
		currentScale = maxScale;
		renderer.enabled = true;
	}
	
	public override void Show()
	{
		hidden = false;
		isHiding = false;
		if(hidden)
		{
			currentScale = maxScale;
		}
		renderer.enabled = true;
	}
	
	public override void Hide()
	{
		// Hide only starts the fade; the element counts as hidden at once only when alpha is
		// already zero, otherwise LateUpdate fades it and calls ForceHide below alphaWhenHidden.
		hidden = currentAlpha == 0;
		isHiding = true;
		if(!hidden){
			renderer.enabled = true;
		}
	}
	
	public override void ForceHide()
	{
		hidden = true;
		currentAlpha = alphaWhenHidden;
		SetCurrentAlpha( alphaWhenHidden );
		currentRotation = 0;
		currentScale = minScale;
		renderer.enabled = false;
	}

	
	protected override void SetClickQuad() 
	{
		// The quad is placed relative to the HUD camera, shifted by half the HUD size and the
		// offsets, and sized with minScale, the scale at which clicks get enabled.
		Vector3 clickQuadPosition = transform.position - hudManager.GetHudCamera().transform.position;
		clickQuadPosition.z = hudManager.hudZposition + this.zOrder;
		clickQuadPosition.x += hudManager.halfHudSize.x;
		clickQuadPosition.y += hudManager.halfHudSize.y;
		clickQuadPosition.x += clickQuadOffsetLeft/2.0f;
		clickQuadPosition.y += clickQuadOffsetTop/2.0f;
		clickQuadPosition.x -= clickQuadOffsetRight/2.0f;
		clickQuadPosition.y -= clickQuadOffsetBottom/2.0f;

		quad = new VD_Quad( clickQuadPosition, meshDimensions.x * this.minScale + this.clickQuadOffsetLeft
			+ this.clickQuadOffsetRight, meshDimensions.y * this.minScale + this.clickQuadOffsetBottom
			+ this.clickQuadOffsetTop );
	}
	
	protected override void SetRotation() {
		
		base.SetRotation();
		
		if (this.renderer.enabled) {
			// The angle grows by rotationSpeed per second and wraps at 2π.
			currentRotation += Time.deltaTime*rotationSpeed;
			if (currentRotation >= 2 * Mathf.PI)
				currentRotation -= 2 * Mathf.PI;
			transform.RotateAround(new Vector3(0,0,1), currentRotation);
		}
		
	}
	
	protected override void SetScale() {
		base.SetScale();
	
		this.Disable();

		// Example with alphaWhenShow 1 and alphaWhenHidden 0: maxAlpha is 1, so alpha 1 gives
		// minScale 0.5, alpha 0.5 gives 0.5 + 9.5 × 0.5 = 5.25, and alpha 0 gives 10. Clicks come
		// back only at exactly minScale, that is fully faded in, since each call first disables
		// them.
		float maxAlpha = Mathf.Abs( this.alphaWhenShow - this.alphaWhenHidden );

		// Lame check for dividing by zero
		if( 0.0f == maxAlpha ) {
			this.currentScale = this.maxScale;
		} else {
			// Set scale of background
			this.currentScale = minScale + ( maxScale - minScale ) * ( 1 - currentAlpha / maxAlpha  );

			if( this.currentScale == this.minScale ) {
				this.SetClickQuad();
				this.Enable();
			}
		}

		// Multiplies the localScale left by base.SetScale.
		transform.localScale = transform.localScale * currentScale;
	}
	
	public override void LateUpdate()
	{
		if ( isAddedToHudManager ) {
			CheckRemainingPainting();
		}
		
		if( isAddedToHudManager && !hidden ) {
			// With the defaults, fading from 0 to 1 takes about 1/3.5 ≈ 0.29 s and back about
			// 1/1.5 ≈ 0.67 s.
			if( isHiding && !hidden && currentAlpha != alphaWhenHidden )
			{
				currentAlpha -= hideSpeed * Time.deltaTime;
				if(currentAlpha < alphaWhenHidden)
					ForceHide();
				SetCurrentAlpha( currentAlpha );
			}
			else if( !isHiding && !hidden && currentAlpha != alphaWhenShow )
			{
				currentAlpha += showSpeed * Time.deltaTime;
				if(currentAlpha > alphaWhenShow)
					ForceShow();
				SetCurrentAlpha( currentAlpha );
			}
			SetScale();
		}
		
		base.LateUpdate();
		
		if( isAddedToHudManager && !hidden ) {
			// In case Quad (with position and size) changed during the hide and show animation
			// scale proportionally the click quad so it is always centerd and adjusted with the
			// texture
			SetScale();
		}
	}

	private void CheckRemainingPainting()
	{
		if( isAddedToHudManager ) {
			// Shown when remainingPainting is zero or below, hidden otherwise; a call changes
			// state only when the visibility differs.
			if( brushManager.remainingPainting <= 0 && IsHidden() ) {
				Show();
			} else if( brushManager.remainingPainting > 0 && !IsHidden() ) {
				Hide();
			}
		}
	}

	private void SetCurrentAlpha(float alpha)
	{
		// sharedMaterial changes the color for every renderer using that material, while material
		// gives this renderer its own copy.
		if(useSharedMaterial)
			renderer.sharedMaterial.SetColor("_Color",new Color(1,1,1,alpha));				
		else
			renderer.material.SetColor("_Color",new Color(1,1,1,alpha));	 
	}
}
