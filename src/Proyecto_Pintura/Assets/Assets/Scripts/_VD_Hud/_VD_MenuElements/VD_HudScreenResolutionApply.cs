/*
 * A text button holding a candidate resolution index, which the arrow buttons change through
 * SetCurrentIndexResolution. Each change rewrites the DisplayLabel element, and a release applies
 * the index through VD_ConfigurationManager. Reset reloads the index from the configuration's
 * current resolution.
 */
using UnityEngine;

public class VD_HudScreenResolutionApply : VD_HudButtonWithText
{
	#region Attributes
	protected VD_MenuManager menuManager;
	
	private bool mInit;
	
	private VD_HudElement mResolutionText;
	
	private int mIndexResolution;
	#endregion
	
	#region Constructor
	public VD_HudScreenResolutionApply() { }
	#endregion
	
	#region Initialization
	public override void Initialize ()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		base.Reset();
		mInit = false;
		mIndexResolution = VD_ConfigurationManager.GetInstance().GetCurrentIndexResolution();
		// The label is refreshed only once this element is in the hud manager, because
		// UpdateResolutionLabel looks up DisplayLabel through it.
		if(isAddedToHudManager)
		{
			UpdateResolutionLabel();	
		}
	}
	#endregion
	
	#region Logic
	public override void ApplyHudElementEffects()
	{
		if(mInit == false) 
		{
			if( menuManager.IsMenuMode( menuManager.GetGameState() ) == true && menuManager.GetGameState() == GameState.PauseMinigameSettingsMenu)
			{
				print ("ERRRRROOROROROR");
			}
			mInit = true;
		}
		
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) 
		{
			VD_ConfigurationManager.GetInstance().ApplyResolution(mIndexResolution);
		}
	}
	#endregion
	
	public int GetCurrentIndexResolution()
	{
		return mIndexResolution;
	}
	
	public void SetCurrentIndexResolution(int index)
	{
		mIndexResolution = index;
		UpdateResolutionLabel();
	}
	
	#region Overridden SetTouched
	public override void SetTouched(bool touched)
	{
		base.SetTouched(touched);
	}
	#endregion
	
	#region Private Methods
	/// <summary>
	/// The label element is cached after the first lookup. Its text is the width x height of the
	/// selected entry, for example 1280 x 720, so mIndexResolution must be a valid index into
	/// GetResolutions.
	/// </summary>
	private void UpdateResolutionLabel()
	{
		if(hudManager.HasHudElement("DisplayLabel"))
		{
			if(!mResolutionText)
			{
				mResolutionText = hudManager.GetHudElement("DisplayLabel");
			}
			mResolutionText.GetComponent<VD_HudButtonWithText>().SetText(VD_ConfigurationManager.GetInstance().GetResolutions()[mIndexResolution].width + " x " + 
			VD_ConfigurationManager.GetInstance().GetResolutions()[mIndexResolution].height);
		}
	}
	#endregion
}
