/*
 * Jump button for the player character. A press starts one jump, and the button must be released
 * before another jump can start. Holding it calls CancelBounce every frame and, in god mode, Jump
 * every frame, and the button swaps to a foil mesh while held. Its position follows the HUD finger
 * mode, and on iPad its Y offset and bottom click padding grow by iPadPositionYDisplacement.
 */
using UnityEngine;

public class VD_HudJump : VD_HudHideByAlpha {
	private VD_GameWorldManager gameWorldManager;
	
	public Mesh foilMesh;
	public Mesh normalMesh;
	
	public float iPadPositionYDisplacement = 10.0f;
	
	public Vector3 oneFingerLeftModePosition;
	public Vector3 oneFingerRightModePosition;
	public Vector3 twoFingerModePosition;
	
	private bool canJump;
	private bool isFoil = false;
	
	public override void Initialize() {
		gameWorldManager = GameObject.FindObjectOfType( typeof(VD_GameWorldManager) ) as VD_GameWorldManager;
		hudManager = GameObject.FindObjectOfType( typeof(VD_HudManager) ) as VD_HudManager;
		
		// Offsets are adjusted before base.Initialize so the base setup uses them.
		if( hudManager.GetDevice() == VD_Device.IPad ) {
			positionOffsetY += iPadPositionYDisplacement;
			clickQuadOffsetBottom += iPadPositionYDisplacement;
		}
		
		base.Initialize();
	}
	
	public override void SetHudMode( HudMode mode ) {
		switch( mode ) {
			case HudMode.TwoFingers:
				CalculateTransforms( Vector3.one, twoFingerModePosition );
				break;
				
			case HudMode.OneFingerLeft:
				CalculateTransforms( Vector3.one, oneFingerLeftModePosition );
				break;
				
			case HudMode.OneFingerRight:
				CalculateTransforms( Vector3.one, oneFingerRightModePosition );
				break;
				
			default:
				break;
		}
	}
	
	public override void Reset() {
		canJump = true;
		base.Reset();
	}
	
	public override void ApplyHudElementEffects() {
		if( canJump && isElementPressDown() ) {
				gameWorldManager.GetBorn().Jump();
				canJump = false;
		}
		
		// canJump is re-armed only on a frame when the element is not activated.
		if( isElementActivated() ) {
			gameWorldManager.GetBorn().CancelBounce();
		} else if( !isElementActivated() ) {
			canJump = true;
		}
		
		if ( ( isElementActivated() && gameWorldManager.IsGodModeActivated() ) ) {
			gameWorldManager.GetBorn().Jump();
		}

		SetFoil( isElementActivated() );
	}
	
	public void SetFoil( bool foil ) {
		if( foil ) {
			// The mesh is swapped, and the dimensions and hud quad recomputed, only when the foil
			// state changes.
			if( !isFoil ) {
				GetComponent<MeshFilter>().sharedMesh = foilMesh;
				
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		} else {
			if( isFoil ) {
				GetComponent<MeshFilter>().sharedMesh = normalMesh;
				
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		
		isFoil = foil;
	}
}
