/*
 * Confirmation button that, on a completed press, deletes the profile slot the menu manager
 * recorded for deletion. It then returns to the profile selection menu.
 */
using UnityEngine;

public class VD_HudButtonDeleteProfileConfirmation : VD_HudText
{
	private VD_MenuManager menuManager;
	private VD_ProfileManager profileManager;
	
	// Use this for initialization
	public override void Initialize ()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		base.Initialize();
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())
		{
			profileManager.DeleteProfile(menuManager.GetProfileSlotToDelete());
			menuManager.SetGameState(GameState.SelectProfileMenu);
		}
	}
}
