/*
 * A text button that shows the selected language. When added to the hud it also adds a
 * LanguageFlag element and gives it the flag mesh for the text manager's language, and it removes
 * that element again when the button itself is removed. On release it opens the language selection
 * state for menu or pause mode.
 */
using UnityEngine;

public class VD_HudSelectLanguageButton : VD_HudMenuButtonWithText 
{
	public Mesh englishFlag;
	public Mesh catalanFlag;
	public Mesh chineseFlag;
	public Mesh frenchFlag;
	public Mesh germanFlag;
	public Mesh internetFlag;
	public Mesh italianFlag;
	public Mesh japaneseFlag;
	public Mesh koreanFlag;
	public Mesh polishFlag;
	public Mesh russianFlag;
	public Mesh spanishFlag;
	
	
	public VD_HudSelectLanguageButton() { }
	
	public override void Initialize ()
	{
		base.Initialize ();
	}
	
	public override void OnAddedToHudManager ()
	{
		
		base.OnAddedToHudManager ();
		
		//LANGUAGE FLAG CHECK TEXT MANAGER
		hudManager.AddHudElement("LanguageFlag");
		
		Mesh meshToSet =null;
		// Each listed Language value maps to one flag mesh assigned in the inspector.
		switch(textManager.GetSelectedLanguage()) 
		{
		case(Language.English):
			meshToSet = englishFlag;
			break;
		case(Language.Catalan):
			meshToSet = catalanFlag;
			break;
		case(Language.Chinese):
			meshToSet = chineseFlag;
			break;
		case(Language.French):
			meshToSet = frenchFlag;
			break;
		case(Language.German):
			meshToSet = germanFlag;
			break;
		case(Language.Internet):
			meshToSet = internetFlag;
			break;
		case(Language.Italian):
			meshToSet = italianFlag;
			break;
		case(Language.Japanese):
			meshToSet = japaneseFlag;
			break;
		case(Language.Korean):
			meshToSet = koreanFlag;
			break;
		case(Language.Polish):
			meshToSet = polishFlag;
			break;
		case(Language.Russian):
			meshToSet = russianFlag;
			break;
		case(Language.Spanish):
			meshToSet = spanishFlag;
			break;
		// A language with no case leaves meshToSet null, so the flag element gets no mesh.
		default:
			break;
		}
		
		
		
		hudManager.GetHudElement("LanguageFlag").GetComponent<MeshFilter>().sharedMesh = (meshToSet);
	}
	
	public override void OnRemovedFromHudManager ()
	{
		
		base.OnRemovedFromHudManager ();
		
		// This matches the AddHudElement call in OnAddedToHudManager, so the flag does not stay in
		// the hud after the button leaves.
		hudManager.RemoveHudElement("LanguageFlag");
	}
	#region OverrideMethods

	public override void ApplyHudElementEffects ()
	{
		SetTouched( isElementActivated() );
		if(isElementPressDown())
		{
			PlaySound();
		}
		if(isElementPressUpAndFingerReleased())
		{
			// Menu mode decides the target: SelectLanguage from the main menu, SelectLanguagePause
			// otherwise.
			if(menuManager.IsMenuMode( menuManager.GetGameState() ) )
			{
				menuManager.SetGameState(GameState.SelectLanguage);
			}
			else 
			{
				menuManager.SetGameState(GameState.SelectLanguagePause);
			}
		}
	}
	#endregion
}
