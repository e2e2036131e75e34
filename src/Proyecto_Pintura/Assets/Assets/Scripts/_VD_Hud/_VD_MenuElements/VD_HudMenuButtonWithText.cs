/*
 * A text button that, when a press ends with the finger released, asks the scene's VD_MenuManager
 * to switch to the configured gameStateWhenPressed.
 */
using UnityEngine;

public class VD_HudMenuButtonWithText : VD_HudButtonWithText
{
	protected VD_MenuManager menuManager;
	
	public GameState gameStateWhenPressed;
	

	public VD_HudMenuButtonWithText() { }

	
	// Use this for initialization
	public override void Initialize ()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		base.Initialize();
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) 
		{
			menuManager.SetGameState( gameStateWhenPressed );
		}
	}
}
