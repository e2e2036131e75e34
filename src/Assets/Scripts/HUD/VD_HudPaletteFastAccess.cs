/*
 * Shows a small button beside the open palette that switches between the eraser color Black and
 * the last other color. Update reads the palette's state each frame to enable the button and
 * decide whether it is drawn. UpdateColor sets its mesh to the color a press would switch to, and
 * a press calls ActivateFastAccess on the palette.
 */
using UnityEngine;

public class VD_HudPaletteFastAccess : VD_HudColor {
	public Mesh redTexture, blueTexture, greenTexture, blackTexture, brownTexture, yellowTexture;
	
	private MeshFilter m;
	public override void Initialize() {
		base.Initialize();
		// UpdateColor uses this cached filter, so it needs Initialize first.
		m = GetComponent<MeshFilter>();
		renderer.enabled = false;
	}
	
	public override void Reset() {	
		base.Reset();
		ForceHide();
	}
	
	public override void ForceHide() {
		base.ForceHide();
		renderer.enabled = false;
	}
	
	public override void Update() {
		if( isAddedToHudManager ) {
			// Disabled in the folded and closing states; drawn only in ShowColors or
			// ChoosingColor.
			if( hudPalette.GetPaletteState() == PaletteState.Idle
				|| hudPalette.GetPaletteState() == PaletteState.ShowPaletteFolded
				|| hudPalette.GetPaletteState() == PaletteState.HideColors
				|| hudPalette.GetPaletteState() == PaletteState.HidePaletteUnfolded
				|| hudPalette.GetPaletteState() == PaletteState.MovingToIdle ) {
				Disable();
			} else {
				Enable();
				if(hudPalette.GetPaletteState() == PaletteState.ShowColors ||
					hudPalette.GetPaletteState() == PaletteState.HideColors ||
					hudPalette.GetPaletteState() == PaletteState.ChoosingColor) {
					renderer.enabled = true;
				}else{
					renderer.enabled = false;
				}
			}			
		}
		
		base.Update();
	}
	
	public void UpdateColor() {
		TerrainColor currentColor;
		// Shows the color a press would switch to: the last non-black color while Black is chosen,
		// Black otherwise.
		if(hudPalette.choosenColor == TerrainColor.Black) {
			currentColor = hudPalette.GetLastColor ();
		} else {
			currentColor = TerrainColor.Black;
		}
		switch( currentColor ) {
		case TerrainColor.Black:
			m.sharedMesh = blackTexture;			
			break;
		case TerrainColor.Red:
			m.sharedMesh = redTexture;
			break;
		case TerrainColor.Yellow:
			m.sharedMesh = yellowTexture;
			break;
		case TerrainColor.Blue:
			m.sharedMesh = blueTexture;
			break;
		case TerrainColor.Green:
			m.sharedMesh = greenTexture;
			break;
		case TerrainColor.Brown:
			m.sharedMesh = brownTexture;
			break;
		default:
			break;
		}
	}
	
	public override void ApplyHudElementEffects() {
		if(isElementPressUpAndFingerReleased() && setMouseClickedState) {
			mouseCursor.SetState( LogicState.ClickStart );
		}
		// Acts on press down; the palette ignores repeats within one open cycle.
		if( isElementPressDown() ) {
			if( hudPalette.choosenColor == TerrainColor.Black ) {
				hudPalette.ActivateFastAccess( hudPalette.GetLastColor() );
			} else {
				hudPalette.ActivateFastAccess( TerrainColor.Black );
			}
		}
	}	
}
