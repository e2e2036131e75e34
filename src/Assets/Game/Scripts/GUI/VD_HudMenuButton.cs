/*
 * Button that, on release with the finger lifted, passes gameStateWhenPressed to the
 * VD_MenuManager found in Initialize.
 */
using UnityEngine;

public class VD_HudMenuButton : VD_HudButton {

	protected VD_MenuManager menuManager;

	public GameState gameStateWhenPressed;
	
	public override void Initialize(){
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		base.Initialize();
	}
	
	
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased()) {
			menuManager.SetGameState(gameStateWhenPressed);
		}
	}
	
}
