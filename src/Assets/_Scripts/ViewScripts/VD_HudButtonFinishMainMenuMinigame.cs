/*
 * Button that ends the main-menu minigame. Pressing it restores time, stops effects, fades the
 * music and starts a black loading screen. Once that screen is opaque, Update hides the focus
 * effects, updates color events, saves the game and loads levelName with the next menu state.
 * hasBeenActivated links the press to that later Update step.
 */
using UnityEngine;

public class VD_HudButtonFinishMainMenuMinigame : VD_HudButton
{
	public string levelName;
	
	/// <summary>
	/// Excluded from Unity serialization, so it is not saved with the object and starts false.
	/// </summary>
	[System.NonSerialized]
	public bool hasBeenActivated;
	
	private VD_HudLoading hudLoading;
	private VD_MenuManager menuManager;
	private VD_ProfileManager profileManager;
	private VD_GameWorldManager gameWorldManager;
	
	private VD_HudFocusPointDarkness hudFocusDarkness;
	private VD_HudFocusPointLightSpark hudFocusLightSpark;
	
	public LevelFlags nextLevelFlags;
	
	public override void Initialize()
	{
		hudFocusDarkness = GameObject.Find("HudFocusPointDarkness").GetComponent(typeof(VD_HudFocusPointDarkness)) as VD_HudFocusPointDarkness;
		hudFocusLightSpark = GameObject.Find("HudFocusPointLightSpark").GetComponent(typeof(VD_HudFocusPointLightSpark)) as VD_HudFocusPointLightSpark;
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		base.Initialize();
	}
	
	public override void Reset()
	{
		base.Reset();
		// Hands the press sound and this object to PreventFxFromPausing on every Reset.
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())
		{
			// Normal time speed is restored before the fade starts.
			Time.timeScale = 1.0f;
			audioManager.StopAllFxSounds();
			hudLoading.SetColor(LoadingColor.Black);			
			hudLoading.Show(true, true);
			hasBeenActivated = true;
			gameWorldManager.FadeOutSong();
		}
	}
	
	public override void Update()
	{		
		base.Update();
		// Runs once per activation, because the flag is cleared before the level load starts.
		if(hasBeenActivated && hudLoading.IsOpaque())
		{
			hasBeenActivated = false;
			hudFocusDarkness.ForceHide();
			hudFocusLightSpark.ForceHide();
			profileManager.CheckColorEventsClearedLevelsAndGetColors();
			profileManager.SaveGame();
			GameState aNextGameState;
			// A minigame entered from the extras menu returns there. Otherwise the menu manager's
			// default level-select state is used.
			if(menuManager.GetGameStateBeforePause() == GameState.Minigame)
			{			
				aNextGameState = GameState.ExtrasMenu;
			}
			else
			{
				aNextGameState = menuManager.GetDefaultSelectLevelState();
			}
			gameWorldManager.LoadLevel(levelName, true, aNextGameState);		
		}
	}
}
