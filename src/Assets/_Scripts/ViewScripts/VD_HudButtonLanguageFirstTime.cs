/*
 * Button on the first-launch language screen that sets the menu manager's game state to
 * gameStateWhenPressed on a completed press.
 */
using UnityEngine;

public class VD_HudButtonLanguageFirstTime : VD_HudButton
{
	protected VD_MenuManager menuManager;
	public GameState gameStateWhenPressed;
	private bool mInit;
	
	public override void Initialize()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		base.Initialize();
	}
	
	public override void Reset()
	{
		base.Reset();
		mInit = false;
	}

	public override void ApplyHudElementEffects()
	{
		// On the first call after each Reset, up-navigation is pointed at the English language
		// button, looked up by name through the HUD manager.
		if(!mInit)
		{
			mUpHudElement = hudManager.GetHudElement("LanguageButtonEnglish");
			mInit = true;
		}
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())
		{
			menuManager.SetGameState(gameStateWhenPressed);
		}
	}
}
