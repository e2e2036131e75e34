/*
 * Slides a textured HUD element off screen and back by adding an offset to its position each
 * LateUpdate, after the base class has updated. Initialize sizes the hide offset from the
 * element's scaled mesh plus its click-quad margins, pointing toward the corner it is aligned to.
 * It then derives a speed so the trip lasts the manager's default hide time. Show and Hide only
 * set a target and a direction. UpdateDisplacement then steps toward that target and snaps onto it
 * once HasReachedEnd reports a crossing. ForceShow and ForceHide jump straight to the end state.
 */
using UnityEngine;

public class VD_HudHideByMoving : VD_HudElementTextured {
	
	/// <summary>
	/// Unit vector from the current end toward the target. Each step scales it by speed and frame
	/// time.
	/// </summary>
	protected Vector3 displacementDirection;
	protected Vector3 currentDisplacement;
	protected Vector3 targetDisplacement;
	
	[System.NonSerialized]
	public Vector3 hideDisplacement;
	
	[System.NonSerialized]
	public float displacementSpeed;
	
	[System.NonSerialized]
	public float elapsedTime = 0.25f;
	
	public bool hideByRotation;	
	
	private bool isAnimationDone = false;
	
	public bool IsAnimationDone() {
		return isAnimationDone;
	}
	
	public override void Initialize() {
		base.Initialize();
		// The hide offset has to exist before the speed is computed from its length, so this call
		// must come first.
		CalculateHideDisplacement();
		VD_HudManager hudManager = GameObject.FindObjectOfType( typeof(VD_HudManager) ) as VD_HudManager;
		
		// Replaces the field's 0.25 initial value with the manager's default.
		elapsedTime = hudManager.DefaultHideElapsedTime;
		CalculateDisplacementSpeed();
	}
	
	public override void Reset() {
		base.Reset();
		if( isAddedToHudManager ) {
			ForceShow();
		}
	}
	
	public void CalculateDisplacementSpeed() {
		// Example: an offset of (-3, 2, 0) has length about 3.61, so with elapsedTime 0.25 the
		// speed is about 14.4 units per second. Center alignment gives a zero offset and therefore
		// zero speed.
		displacementSpeed = Vector3.Distance( hideDisplacement, Vector3.zero ) / elapsedTime;
	}
	
	public virtual void ForceShow() {
		hidden = false;
		// Points from the hidden offset back toward zero, so a later Hide or Show starts from a
		// consistent direction.
		displacementDirection = Vector3.zero - hideDisplacement;
		displacementDirection.Normalize();
		targetDisplacement = Vector3.zero;
		currentDisplacement = Vector3.zero;
		isAnimationDone = true;
	}
	
	public override void Show() {
		if( hidden ) {
			hidden = false;
			displacementDirection = Vector3.zero - hideDisplacement;
			displacementDirection.Normalize();
			targetDisplacement = Vector3.zero;
			isAnimationDone = false;
		}
	}
	
	public override void Hide() {
		if( !hidden ) {
			hidden = true;
			displacementDirection = hideDisplacement - Vector3.zero;
			displacementDirection.Normalize();
			targetDisplacement = hideDisplacement;
			isAnimationDone = false;
		}
	}
	
	public override void ForceHide() {
		currentDisplacement = hideDisplacement;
		targetDisplacement = hideDisplacement;
		SetPosition();
		// Adds the full offset at once instead of waiting for LateUpdate to move the element.
		transform.position += currentDisplacement;
		hidden = true;
	}
	
	public virtual void CalculateHideDisplacement() {
		float xLength = transform.localScale.x * meshDimensions.x + clickQuadOffsetLeft + clickQuadOffsetRight;
		float yLength = transform.localScale.y * meshDimensions.y + clickQuadOffsetBottom + clickQuadOffsetTop;
		
		hideDisplacement = Vector3.zero;
			
		switch( alignment ) {
			case HudAlignment.TopLeft:
				// Top-left hides up and to the left, so x is negative and y is positive by the
				// padded size.
				hideDisplacement.x = -xLength;
				hideDisplacement.y = yLength;
				break;
				
			case HudAlignment.TopRight:
				hideDisplacement.x = xLength;
				hideDisplacement.y = yLength;
				break;
				
			case HudAlignment.BottomLeft:
				hideDisplacement.x = -xLength;
				hideDisplacement.y = -yLength;
				break;
				
			case HudAlignment.BottomRight:
				hideDisplacement.x = xLength;
				hideDisplacement.y = -yLength;
				break;
				
			case HudAlignment.Center:
			default:
				break;
		}
	}
		
	public override void LateUpdate() {
		base.LateUpdate();
		if( isAddedToHudManager ) {
			UpdateDisplacement();
			transform.position += currentDisplacement;
		}
	}
	
	public bool HasReachedEnd() {
		bool result;
		// For each corner alignment, the result is true once either axis has reached or passed the
		// target in the direction of travel. Because the axes are joined with OR, one axis
		// finishing ends the move. Center and any other alignment always report true, so they
		// never step.
		switch( alignment ) {
			case HudAlignment.TopRight:
				if( hidden ) {
					// Hiding top-right moves toward positive x and y, so meeting or exceeding the
					// target on either axis counts as done.
					result = ( currentDisplacement.x >= targetDisplacement.x ) ||
							( currentDisplacement.y >= targetDisplacement.y );
				} else {
					result = ( currentDisplacement.x <= targetDisplacement.x ) ||
							( currentDisplacement.y <= targetDisplacement.y );
				}
				
				break;
				
			case HudAlignment.TopLeft:
				if( hidden ) {
					result = ( currentDisplacement.x <= targetDisplacement.x ) ||
							( currentDisplacement.y >= targetDisplacement.y );
				} else {
					result = ( currentDisplacement.x >= targetDisplacement.x ) ||
							( currentDisplacement.y <= targetDisplacement.y );
				}
				
				break;
				
			case HudAlignment.BottomRight:
				if( hidden ) {
					result = ( currentDisplacement.x >= targetDisplacement.x ) ||
							( currentDisplacement.y <= targetDisplacement.y );
				} else {
					result = ( currentDisplacement.x <= targetDisplacement.x ) ||
							( currentDisplacement.y >= targetDisplacement.y );
				}
				break;
				
			case HudAlignment.BottomLeft:
				if( hidden ) {
					result = ( currentDisplacement.x <= targetDisplacement.x ) ||
							( currentDisplacement.y <= targetDisplacement.y );
				} else {
					result = ( currentDisplacement.x >= targetDisplacement.x ) ||
							( currentDisplacement.y >= targetDisplacement.y );
				}
				break;
				
			case HudAlignment.Center:
				result = true;
				break;
				
			default:
				result = true;
				break;
		}
		
		return result;
	}
	
	public virtual void UpdateDisplacement() {
		// Exact equality skips stepping when the element is already at the target, for example
		// after ForceShow.
		if( currentDisplacement != targetDisplacement ) {
			if( !HasReachedEnd() ) {
					currentDisplacement += displacementDirection * Time.deltaTime * displacementSpeed;
					// Checked again after the step so any overshoot is clamped onto the target and
					// the animation is marked finished.
					if( HasReachedEnd() ) {
						currentDisplacement = targetDisplacement;
						isAnimationDone = true;
					}
			}
		} else {
			isAnimationDone = true;
		}
	}
}
