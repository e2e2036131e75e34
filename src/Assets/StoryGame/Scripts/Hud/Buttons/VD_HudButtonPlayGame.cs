/*
 * Main-menu play button that chooses the next screen from the selected profile. An empty or
 * corrupted profile goes to first-time name entry. A profile at level 0 records StartedGame and
 * fades into the first level. Any other profile goes to the default level-select screen.
 */
using UnityEngine;

public class VD_HudButtonPlayGame : VD_HudText {
	
	VD_ProfileManager		profileManager;
	VD_GameWorldManager		gameWorldManager;
	protected VD_MenuManager		menuManager;
		
	
	public override void Initialize(){
		menuManager = (FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager);
		profileManager = (FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager);
		gameWorldManager = (FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager);
		base.Initialize();
	}

	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		if(this.isElementPressUpAndFingerReleased()){
			if(profileManager.SelectedProfileIsEmptyOrCorrupted()) {
				// Gives the name-entry screen the selected slot number, so the name it collects is
				// written to that slot.
				menuManager.SetCurrentInputProfileSlot(profileManager.GetSelectedProfileNumber());
				menuManager.SetGameState(GameState.KeyboardInputProfileNameFirstTime);
			}
			else if(profileManager.GetSelectedProfileLevel() == 0) {
				gameWorldManager.SetGameEventHappened(GameEvent.StartedGame);
				menuManager.DoFadeOutAndLoadFirstLevel();
			}
			else {
				menuManager.SetGameState(menuManager.GetDefaultSelectLevelState());
			}
		}
	}
}
