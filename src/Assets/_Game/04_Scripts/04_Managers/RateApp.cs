using UnityEngine;

public class RateApp
{
	// Seconds of play before the player is asked to rate the game (the game world manager stops counting there)
	private const float    timePlayedBeforePetition = 5000f;

	private VD_GameWorldManager           gameWorldManager;
	private VD_ProfileManager             profileManager;
	private VD_HudManager                 hudManager;

	public void    Initialize( VD_GameWorldManager aGameWorldManager, VD_ProfileManager aProfileManager )
	{
		gameWorldManager = aGameWorldManager;
		profileManager = aProfileManager;
		hudManager = (VD_HudManager) (Object.FindObjectOfType( typeof( VD_HudManager ) ) );
	}

	// On every entry to the main menu: once the player has played long enough, the rate button is shown, only once
	public void    RateAppPetition()
	{
		if( gameWorldManager.GetHasPromptedRateApplication() == false
		    && gameWorldManager.GetTimePlayed() >= timePlayedBeforePetition )
		{
			hudManager.AddHudElement( "RateApplicationButton" );

			gameWorldManager.SetHasPromptedRateApplication( true );
			profileManager.SaveMetaProfileData();
		}
	}
}
