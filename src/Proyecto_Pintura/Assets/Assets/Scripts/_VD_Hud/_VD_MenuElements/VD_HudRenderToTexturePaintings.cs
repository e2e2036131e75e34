/*
 * An on/off toggle bound to the game world's render-to-texture paintings setting. Its starting
 * state is read from VD_GameWorldManager, and each flip activates or deactivates the setting
 * there. Its right neighbour is the back button that matches menu or pause mode.
 */
using UnityEngine;

public class VD_HudRenderToTexturePaintings : VD_HudOnOffToggle 
{
	private VD_GameWorldManager mGameWorldManager;
	private VD_MenuManager mMenuManager;
	
	public VD_HudRenderToTexturePaintings() { }
	
	public override void Initialize ()
	{
		base.Initialize ();
		mGameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		mMenuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
	}
		
	public override void OnAddedToHudManager ()
	{
		base.OnAddedToHudManager ();
		mRightHudElement = hudManager.GetHudElement(GetBackToSettingsName());
	}

	#region Implemented VD_HudOnOffToggle Methods
	protected override bool ResetIsDisabled()
	{
		return false;
	}
	
	/// <summary>
	/// This reads mGameWorldManager, so Reset must not run before Initialize has found it.
	/// </summary>
	protected override bool ResetIsOn()
	{
		return mGameWorldManager.GetRenderToTexturePaintingsActive();
	}
	
	protected override void SetOn()
	{
		base.SetOn ();
		mGameWorldManager.ActivateRenderToTexturePaintings();
	}
	
	protected override void SetOff() 
	{
		base.SetOff ();
		mGameWorldManager.DeactivateRenderToTexturePaintings();
	}
	
	private string GetBackToSettingsName() 
	{
		if(mMenuManager.IsMenuMode( mMenuManager.GetGameState() ) )
		{
			return "QualitySettingsBackToSettings";
		}
		
		return "PauseQualityOptionsBackToPauseSettings";
	}
	
	#endregion
}
