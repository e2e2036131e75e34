/*
 * Button that leaves keyboard input and goes on to play. If every profile is empty or corrupted,
 * it opens first-time name entry for the selected slot. If the selected profile is at level 0, it
 * fades into the first level. Otherwise it opens the default level-select state.
 */
using UnityEngine;

public class VD_HudButtonProfileToPlayGame : VD_HudButton {
	
	VD_ProfileManager		 profileManager;
	protected VD_MenuManager		 menuManager;
	
	
	public override void Initialize(){
		menuManager = (FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager);
		profileManager = (FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager);
		base.Initialize();
	}

	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		if(this.isElementPressUpAndFingerReleased()){
			// Keyboard mode is turned off first, whichever branch follows.
			inputManager.SetInputKeyboardModeActive(false);
			if(profileManager.AllProfilesAreEmptyOrCorrupted()) {
				menuManager.SetCurrentInputProfileSlot(profileManager.GetSelectedProfileNumber());
				menuManager.SetGameState(GameState.KeyboardInputProfileNameFirstTime);
			}
			else if(profileManager.GetSelectedProfileLevel() == 0) {
				menuManager.DoFadeOutAndLoadFirstLevel();
			}
			else {
				menuManager.SetGameState(menuManager.GetDefaultSelectLevelState());
			}
		}
	}
	
}
