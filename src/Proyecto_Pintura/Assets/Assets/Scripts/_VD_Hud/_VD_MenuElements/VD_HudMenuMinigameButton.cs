/*
 * A menu button that switches the menu to gameStateWhenPressed when the press is released. On its
 * first effects pass it also points its up and left navigation at the ApplyResolution element.
 */
using UnityEngine;

public class VD_HudMenuMinigameButton : VD_HudButton
{
	protected VD_MenuManager menuManager;
	
	public GameState gameStateWhenPressed;
	

	public VD_HudMenuMinigameButton() { }

	private bool	 mInit;
	
	// Use this for initialization
	public override void Initialize ()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		mInit = false;
		
		base.Initialize();
	}
	
	public override void ApplyHudElementEffects()
	{
		if(mInit == false) 
		{
			// When ApplyResolution is absent the links are left as they were, but mInit is still
			// set, so the lookup is not tried again.
			if(hudManager.GetHudElement("ApplyResolution")) 
			{	
				mUpHudElement = hudManager.GetHudElement("ApplyResolution");
				mLeftHudElement = hudManager.GetHudElement("ApplyResolution");
			}
			mInit = true;
		}
		
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) 
		{
			menuManager.SetGameState( gameStateWhenPressed );
		}
	}
}
