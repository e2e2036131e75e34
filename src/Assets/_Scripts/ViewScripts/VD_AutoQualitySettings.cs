/*
 * Settings-menu toggle for automatic quality. It mirrors the game world manager's auto-quality
 * flag, and whenever that flag changes it enables or disables the VSync, HD and render-to-texture
 * toggles and rewires HUD navigation to match. Initialize must run before OnAddedToHudManager,
 * because the latter uses the managers and toggles it finds. Which back button navigation leads to
 * depends on whether the menu manager reports menu mode or not.
 */
using UnityEngine;

public class VD_AutoQualitySettings : VD_HudOnOffToggle
{
	private VD_GameWorldManager mGameWorldManager;
	private VD_MenuManager mMenuManager;
	private VD_VSyncSettings vsyncSettings;
	private VD_HDSettings hdSettings;
	private VD_HudRenderToTexturePaintings rttSettings;
	private VD_HudElement backToSettingsMainMenu;
	
	public override void Initialize()
	{
		base.Initialize();
		mGameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		mMenuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		vsyncSettings = FindObjectOfType(typeof(VD_VSyncSettings)) as VD_VSyncSettings;
		hdSettings = FindObjectOfType(typeof(VD_HDSettings)) as VD_HDSettings;
		rttSettings = FindObjectOfType(typeof(VD_HudRenderToTexturePaintings)) as VD_HudRenderToTexturePaintings;
	}
	
	/// <summary>
	/// Each settings screen has its own back button. Menu mode selects the main-menu one, and any
	/// other game state selects the pause-menu one.
	/// </summary>
	private string GetBackToSettingsName()
	{
		if (mMenuManager.IsMenuMode(mMenuManager.GetGameState()))
		{
			return "QualitySettingsBackToSettings";
		}
		else
		{
			return "PauseQualityOptionsBackToPauseSettings";
		}
	}
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		// The back button's component is kept so its up and left neighbours can be rewritten
		// later. Moving right from this toggle also leads to that button.
		backToSettingsMainMenu = GameObject.Find(GetBackToSettingsName ()).GetComponent<VD_HudElement>();
		mRightHudElement = hudManager.GetHudElement(GetBackToSettingsName());
		UpdateEnabledElements();
	}
	
	private void UpdateEnabledElements()
	{
		if (!mGameWorldManager.GetAutoQualityActive())
		{
			EnableElements();
		}
		else
		{
			DisableElements();
		}
	}
	
	/// <summary>
	/// With the three toggles usable, moving down goes to the render-to-texture toggle, and up or
	/// left from the back button lands on the VSync toggle.
	/// </summary>
	private void EnableElements()
	{
		vsyncSettings.EnableToggle();
		hdSettings.EnableToggle();
		rttSettings.EnableToggle();
		mDownHudElement = hudManager.GetHudElement(rttSettings.name);
		backToSettingsMainMenu.mUpHudElement = hudManager.GetHudElement(vsyncSettings.name);
		backToSettingsMainMenu.mLeftHudElement = hudManager.GetHudElement(vsyncSettings.name);
	}
	
	/// <summary>
	/// With the toggles disabled, navigation skips them: down goes straight to the back button,
	/// whose up and left neighbours point back here.
	/// </summary>
	private void DisableElements()
	{
		vsyncSettings.DisableToggle();
		hdSettings.DisableToggle();
		rttSettings.DisableToggle();
		mDownHudElement = hudManager.GetHudElement(GetBackToSettingsName());
		backToSettingsMainMenu.mUpHudElement = this;
		backToSettingsMainMenu.mLeftHudElement = this;
	}
	
	protected override bool ResetIsDisabled()
	{
		return false;
	}
	
	protected override bool ResetIsOn()
	{
		return mGameWorldManager.GetAutoQualityActive();
	}
	
	/// <summary>
	/// The base state change comes first, then the game world flag, and only then are the dependent
	/// toggles refreshed from that flag.
	/// </summary>
	protected override void SetOn()
	{
		base.SetOn();
		mGameWorldManager.ActivateAutoQuality();
		UpdateEnabledElements();
	}
	
	protected override void SetOff()
	{
		base.SetOff();
		mGameWorldManager.DeactivateAutoQuality();
		UpdateEnabledElements();
	}
}
