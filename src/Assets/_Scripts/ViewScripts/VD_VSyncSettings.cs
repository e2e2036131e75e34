/*
 * On/off toggle for vertical sync: its state is read from the game world manager and each change
 * is passed back to it. Its right neighbour is the back button of the screen it sits on.
 */
using UnityEngine;

public class VD_VSyncSettings : VD_HudOnOffToggle
{
	private VD_GameWorldManager mGameWorldManager;
	private VD_MenuManager mMenuManager;
	
	public override void Initialize()
	{
		base.Initialize();
		mGameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		mMenuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
	}

	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		mRightHudElement = hudManager.GetHudElement(GetBackToSettingsName());
	}
	
	protected override bool ResetIsDisabled()
	{
		return false;
	}
	
	protected override bool ResetIsOn()
	{
		return mGameWorldManager.GetVSyncActive();
	}
	
	protected override void SetOn()
	{		
		base.SetOn();
		mGameWorldManager.ActivateVSync();
	}
	
	protected override void SetOff()
	{
		base.SetOff();
		mGameWorldManager.DeactivateVSync();
	}
	
	private string GetBackToSettingsName()
	{
		// Outside menu mode the toggle is on the pause screen, so the back button there is the
		// pause one.
		if (mMenuManager.IsMenuMode(mMenuManager.GetGameState()))
		{
			return "QualitySettingsBackToSettings";
		}
		else
		{
			return "PauseQualityOptionsBackToPauseSettings";
		}
	}
}
