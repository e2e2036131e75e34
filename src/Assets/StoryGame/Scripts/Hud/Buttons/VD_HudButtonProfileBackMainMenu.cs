/*
 * Button that only turns off the input manager's keyboard mode when pressed, beyond what the base
 * button does.
 */
using UnityEngine;

public class VD_HudButtonProfileBackMainMenu : VD_HudButton {
	
	

	public VD_HudButtonProfileBackMainMenu() : base() {
	}
	
	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		if(this.isElementPressUpAndFingerReleased()){
			inputManager.SetInputKeyboardModeActive(false);
		}
	}
}
