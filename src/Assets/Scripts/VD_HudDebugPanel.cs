/*
 * A HUD button that, when a press ends with the finger released, forces a level change.
 */
using UnityEngine;

public class VD_HudDebugPanel : VD_HudButton {

	public GameState nextGameState;
	
	protected VD_IphoneDebugPanel debugPanel;
	
	public override void Initialize() {
		base.Initialize();
	}
	
	public override void Reset () {
		base.Reset();
		
		if(isAddedToHudManager) {
			
		}
	}
	
	public override void ApplyHudElementEffects () {
		base.ApplyHudElementEffects ();
		if(isElementPressUpAndFingerReleased())
		{
			// The scene is searched on every release.
			VD_LogicChangeLevel levelChanger = FindObjectOfType(typeof(VD_LogicChangeLevel)) as VD_LogicChangeLevel;
			levelChanger.ForceChangeLevel();
		}
	}
}
