/*
 * Resumes play by setting the menu manager back to the game state it recorded before the pause.
 */
using UnityEngine;

public class VD_HudButtonPauseResumeGame : VD_HudButtonWithText {

	protected VD_MenuManager	menuManager;
	
	public override void Initialize(){
		menuManager = (FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager);
		base.Initialize();
	}

	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		if(this.isElementPressUpAndFingerReleased()){
			menuManager.SetGameState(menuManager.GetGameStateBeforePause());
		}
	}
}
