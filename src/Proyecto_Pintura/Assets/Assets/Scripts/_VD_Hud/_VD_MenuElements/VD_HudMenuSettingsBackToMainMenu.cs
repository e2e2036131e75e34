/*
 * A back button used from the main-menu mode. On release it sets gameStateWhenPressed, and on its
 * first effects pass after a Reset it points its up and left navigation at QualitySettingsButton.
 */
using UnityEngine;

// CLASE USADA DESDE EL MODO MAIN MENU
public class VD_HudMenuSettingsBackToMainMenu : VD_HudButton
{
	protected VD_MenuManager menuManager;
	
	public GameState gameStateWhenPressed;

	private bool mInit;
	
	public VD_HudMenuSettingsBackToMainMenu() { }
	
	// Use this for initialization
	public override void Initialize ()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		base.Initialize();
	}
	
	public override void Reset ()
	{
		// Clearing mInit after base.Reset makes the next ApplyHudElementEffects look the neighbour
		// up again.
		base.Reset();
		
		mInit = false;	
	}
	
	public override void ApplyHudElementEffects()
	{
		if(mInit == false) {
			mUpHudElement = hudManager.GetHudElement("QualitySettingsButton");
			mLeftHudElement = hudManager.GetHudElement("QualitySettingsButton");
			mInit = true;
		}
		
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased()) 
		{
			menuManager.SetGameState( gameStateWhenPressed );
		}
	}
}
