/*
 * Pause-menu button that quits the running level to the scene named by levelName. It uses the same
 * order as the other exit buttons. On the press frame it restores normal time scale, stops
 * effects, shows the black overlay and fades the song. On the first frame the overlay is opaque,
 * it hides the focus-point overlays, saves the profile and loads the level. The state to load is
 * chosen from the game state recorded before the pause.
 */
using UnityEngine;
using System;

public class VD_HudButtonPauseBackToMainMenu : VD_HudText {

	public string		 levelName;
	[NonSerialized]
	public bool 		 hasBeenActivated;
	public LevelFlags	 nextLevelFlags;
	VD_HudLoading		 hudLoading;
	VD_MenuManager		 menuManager;
	VD_ProfileManager	 profileManager;
	VD_GameWorldManager	 gameWorldManager;
	VD_HudFocusPointDarkness		hudFocusDarkness;
	VD_HudFocusPointLightSpark		hudFocusLightSpark;
	
	public override void Initialize(){
		
		hudFocusDarkness = (GameObject.Find("HudFocusPointDarkness").GetComponent(typeof(VD_HudFocusPointDarkness)) as VD_HudFocusPointDarkness);
		hudFocusLightSpark = (GameObject.Find("HudFocusPointLightSpark").GetComponent(typeof(VD_HudFocusPointLightSpark)) as VD_HudFocusPointLightSpark);
		hudLoading = (GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading);
		menuManager = (FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager);
		profileManager = (FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager);
		gameWorldManager = (FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager);
		base.Initialize();
	}
	
	public override void Reset() {
		base.Reset();
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
	}

	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		if(this.isElementPressUpAndFingerReleased()){
			Time.timeScale = 1.0f;
			audioManager.StopAllFxSounds();
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			hasBeenActivated = true;
			gameWorldManager.FadeOutSong();
		}
	}
	
	
	public override void Update(){
		base.Update();
		// Polled each frame; clearing the flag first makes the load happen once.
		if (hasBeenActivated && hudLoading.IsOpaque()) {
			hasBeenActivated = false;
			hudFocusDarkness.ForceHide();
			hudFocusLightSpark.ForceHide();
			profileManager.CheckColorEventsClearedLevelsAndGetColors();
			profileManager.SaveGame();
			GameState stateToLoad;
			// A pause taken during a minigame returns to ExtrasMenu. Any other paused state
			// returns to the menu manager's default level-select state.
			if (menuManager.GetGameStateBeforePause() == GameState.Minigame) {
				stateToLoad = GameState.ExtrasMenu;
			} else {
				stateToLoad = menuManager.GetDefaultSelectLevelState();
			}
			gameWorldManager.LoadLevel(levelName, true, stateToLoad);
		}
	}	
}
