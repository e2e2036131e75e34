/*
 * Restarts the minigame from the last checkpoint in two steps. On release it restores normal time
 * scale, stops sound effects, shows a black loading overlay and cancels any pending level change.
 * Later, Update waits until that overlay is fully opaque before restoring the pre-pause menu
 * state, unpausing the world and resetting to the checkpoint, so the reset happens behind the
 * overlay.
 */
using UnityEngine;

public class VD_HudButtonResetLevelMinigame : VD_HudButton {

	protected VD_GameWorldManager gameWorldManager;
	protected VD_MenuManager menuManager;
	protected VD_HudLoading hudLoading;
	private bool hasBeenActivated;
	
	public override void Initialize(){
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		base.Initialize();
	}
	
	
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased()) {
			Time.timeScale = 1;
			audioManager.StopAllFxSounds();
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true,false);
			hasBeenActivated = true;
			VD_LogicChangeLevel logicChangeLevel = FindObjectOfType(typeof(VD_LogicChangeLevel)) as VD_LogicChangeLevel;
			if(logicChangeLevel) {
				logicChangeLevel.CancelChangeLevel();
			}
		}
	}
	
	public override void Reset() {
		base.Reset();
		// Keeps this button's press sound from being paused by the world manager, so it can still
		// play when pressed during a pause.
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
	}
	
	public override void Update(){
		base.Update();
		if(hasBeenActivated) {
			if(hudLoading.IsOpaque()) {
				// Cleared first so the reset runs once per activation rather than on every later
				// opaque frame.
				hasBeenActivated = false;
				menuManager.SetGameStateBeforePause();
				gameWorldManager.Unpause();
				gameWorldManager.ResetAndReturnToLastCheckPoint(true);	
			}
		}
	}
}
