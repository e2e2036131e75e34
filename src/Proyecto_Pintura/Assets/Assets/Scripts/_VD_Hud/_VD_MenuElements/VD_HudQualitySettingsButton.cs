/*
 * A text button that leads to the quality options. Its down and right navigation go to whichever
 * back button the current screen has, and on release it picks the menu or pause variant of the
 * quality options state.
 */
using UnityEngine;

public class VD_HudQualitySettingsButton : VD_HudMenuButtonWithText
{
	#region Initialization
	public override void OnAddedToHudManager ()
	{
		base.OnAddedToHudManager();
		// SettingsBack is used when it exists. Otherwise the menu mode of the current game state
		// chooses between the main-menu and pause back buttons.
		if(hudManager.HasHudElement("SettingsBack"))
		{
			mDownHudElement = hudManager.GetHudElement("SettingsBack");
			mRightHudElement = hudManager.GetHudElement("SettingsBack");
		}
		else if(menuManager.IsMenuMode( menuManager.GetGameState() ) ) 
		{
			mDownHudElement = hudManager.GetHudElement("SettingsBackToMainMenu");
			mRightHudElement = hudManager.GetHudElement("SettingsBackToMainMenu");
		}
		else 
		{
			mDownHudElement = hudManager.GetHudElement("PauseSettingsBackToPauseMainMenu");	
			mRightHudElement = hudManager.GetHudElement("PauseSettingsBackToPauseMainMenu");
		}
		
	}
	#endregion
	
	#region OverrideMethods
	public override void ApplyHudElementEffects ()
	{
		SetTouched( isElementActivated() );
		if(isElementPressDown())
		{
			PlaySound();
		}
		if(isElementPressUpAndFingerReleased())
		{
			if( menuManager.IsMenuMode( menuManager.GetGameState() ) ) 
			{
				menuManager.SetGameState(GameState.QualityOptions);
			}
			else 
			{
				menuManager.SetGameState(GameState.PauseQualityOptions);
			}
		}
	}
	#endregion

}
