/*
 * Button that reloads the current level with challenge mode switched. Lifting a finger over it
 * shows the white loading screen and fades out sound effects. LateUpdate then waits until the
 * loading screen is opaque before switching. In debugging mode the level flags flip between
 * Challenge and Normal along with the mode; otherwise the challenge flag is simply inverted.
 */
using UnityEngine;

public class VD_HudChangeLevelMode : VD_HudButton {
	#region fields
	public GameState nextGameState;
	protected VD_GameWorldManager gameWorldManager;
	protected VD_HudLoading hudLoading;
	
	bool hasBeenActivated = false;
	#endregion
	
	#region initialize
	public override void Initialize()
	{
		base.Initialize();
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		
		hudLoading = FindObjectOfType(typeof(VD_HudLoading)) as VD_HudLoading;
	}
	
	
	public override void Reset()
	{
		base.Reset();
		
		if(isAddedToHudManager)
		{
			hasBeenActivated = false;
		}
	}
	#endregion
	
	#region update
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		if(isElementPressUpAndFingerReleased())
		{
			DoEndLevelStuff();
			
			hasBeenActivated = true;
		}
	}
	#endregion
	
	private void DoEndLevelStuff()
	{
		hudLoading.Show(true, true);
		hudLoading.SetColor(LoadingColor.White);
		audioManager.FadeOutAllFxSounds();
	}
	
	public override void LateUpdate()
	{
		base.LateUpdate();
		
		if(hasBeenActivated && hudLoading.IsOpaque())
		{
			// Cleared first so that each press requests only one reload.
			hasBeenActivated = false;
			
			if(!gameWorldManager.debugging)
			{
				gameWorldManager.SetChallengeModeActivated(!gameWorldManager.IsChallengeModeActivated());
			}
			else
			{
				if(gameWorldManager.debuggingLevelFlags == LevelFlags.Challenge)
				{
					gameWorldManager.debuggingLevelFlags = LevelFlags.Normal;
					gameWorldManager.SetChallengeModeActivated(false);
				}
				else
				{
					gameWorldManager.debuggingLevelFlags = LevelFlags.Challenge;
					gameWorldManager.SetChallengeModeActivated(true);
				}
			}
			gameWorldManager.LoadLevel(Application.loadedLevelName, false);
		}
	}
}
