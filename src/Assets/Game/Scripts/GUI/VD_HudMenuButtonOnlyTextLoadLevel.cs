/*
 * Text button that, on release, loads LevelToLoad with mStateToLoad as the starting state.
 * Activation resets the time scale, stops sound effects, fades a black loading overlay in, fades
 * out the song and raises hasBeenActivated. Update then polls the overlay. Once it is opaque, the
 * flag is cleared, the focus-point huds are hidden, colour events are checked, the game is saved,
 * and the level is loaded.
 */
using UnityEngine;

public class VD_HudMenuButtonOnlyTextLoadLevel : VD_HudText {

	protected VD_GameWorldManager gameWorldManager;

	public GameState mStateToLoad;
	
	public string LevelToLoad;
	
	private VD_HudLoading hudLoading;
	private VD_ProfileManager profileManager;
	private VD_HudFocusPointDarkness hudFocusDarkness;
	private VD_HudFocusPointLightSpark hudFocusLightSpark;
	
	
	private bool hasBeenActivated;
	
	public override void Initialize(){
		hudFocusDarkness = GameObject.Find("HudFocusPointDarkness").GetComponent(typeof(VD_HudFocusPointDarkness)) as VD_HudFocusPointDarkness;
		hudFocusLightSpark = GameObject.Find("HudFocusPointLightSpark").GetComponent(typeof(VD_HudFocusPointLightSpark)) as VD_HudFocusPointLightSpark;
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		base.Initialize();
	}
	
	
	public override void Reset() {
		base.Reset();
		// Re-registers the press sound with the world manager and clears any pending load, so a
		// reset button does not load a level later.
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
		hasBeenActivated = false;
	}
	
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased()) {
			// Releasing while already in the target level does nothing.
			if(Application.loadedLevelName != LevelToLoad) {
				Time.timeScale = 1;
				audioManager.StopAllFxSounds();
				hudLoading.SetColor(LoadingColor.Black);
				hudLoading.Show(true,true);
				hasBeenActivated = true;
				gameWorldManager.FadeOutSong();
			}
		}
	}
	
	public override void Update() {
		base.Update();
		if(hasBeenActivated) {
			// The load waits for a fully opaque overlay. The flag is cleared first so the save and
			// load run only once.
			if(hudLoading.IsOpaque()) {
				hasBeenActivated = false;
				hudFocusDarkness.ForceHide();
				hudFocusLightSpark.ForceHide();
				profileManager.CheckColorEventsClearedLevelsAndGetColors();
				profileManager.SaveGame();
				gameWorldManager.LoadLevel(LevelToLoad, false, mStateToLoad);
			}
		}
	}
	
}
