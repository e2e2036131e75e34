/*
 * Shows the current profile's name on a menu button and sets a configured game state when the
 * button is pressed and released. Reset refreshes the button from the profile manager. If no
 * usable profile exists, the button is hidden, blank and untouchable, and OnFocus passes the focus
 * on. The six color icon renderers are found by child name in Initialize and are disabled on every
 * path shown.
 */
using UnityEngine;

public class VD_MenuButtonSelectProfile : VD_HudButtonWithText {

	protected VD_MenuManager menuManager;
	public GameState gameStateWhenPressed;

	private bool emptyProfile = false;
	private VD_ProfileManager profileManager;
	private VD_HudButtonDeleteProfile deleteProfileButton;
	private MeshRenderer blueColorMesh, brownColorMesh, greenColorMesh, yellowColorMesh, redColorMesh, blackColorMesh;


	public override void Initialize() {
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		base.Initialize();

		//PROFILE ACHIEVEMENTS
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;

		// Each named child must exist; otherwise GetComponent is called on null and Initialize
		// throws.
		blueColorMesh = transform.FindChild("IconColorBlue").GetComponent<MeshRenderer>();
		brownColorMesh = transform.FindChild("IconColorBrown").GetComponent<MeshRenderer>();
		greenColorMesh = transform.FindChild("IconColorGreen").GetComponent<MeshRenderer>();
		yellowColorMesh = transform.FindChild("IconColorYellow").GetComponent<MeshRenderer>();
		redColorMesh = transform.FindChild("IconColorRed").GetComponent<MeshRenderer>();
		blackColorMesh = transform.FindChild("IconColorBlack").GetComponent<MeshRenderer>();

		// Starts with the icons off and the text blank until Reset loads the profile.
		HideProfileAchievements();
	}
	
	public override void Reset() {
		base.Reset();

		UpdateProfileAchievements();
		SetTouched(false);
	}

	public override void OnFocus() {
		//If this button is at the level of the deleteButton whcich is hidden, ignore OnFocus.
		if(!renderer.enabled) {
			//We got to this button from moving up, so we will move up once more to pass it
			if(hudManager.GetLastDirectionMove() == THudDirections.Down) {
				// A hidden button only redirects the focus when the last move was Down. From any
				// other direction nothing happens, and base.OnFocus is skipped.
				hudManager.MoveFocus(THudDirections.Up);
			}
		} else {
			base.OnFocus();
		}
	}

	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();

		//Hides current profile achievements
		HideProfileAchievements();
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		
		// The state change fires only once the press has been released, not on touch-down.
		if (isElementPressUpAndFingerReleased()) {
			menuManager.SetGameState(gameStateWhenPressed);
		}

	}

	//****************************************************
	//************			PROFILE			**************
	//****************************************************

	/**	::::::::::	UpdateProfileAchievements	::::::::::
		Using the current profile updates the profile name and achievement icons
		:::::::::::::::::::::::::::::::::::::::::::::::::::*/
	private void UpdateProfileAchievements() {
		// Recomputed on every Reset, so the button reappears as soon as a valid profile exists.
		emptyProfile = profileManager.AllProfilesAreEmptyOrCorrupted();
		if(!emptyProfile) {
			renderer.enabled = true;
			isTouchable = true;
			SetText(profileManager.GetCurrentProfileName());
			blueColorMesh.enabled = false;
			brownColorMesh.enabled = false;
			greenColorMesh.enabled = false;
			yellowColorMesh.enabled = false;
			redColorMesh.enabled = false;
			blackColorMesh.enabled = false;
			// The font is refreshed after the text is set, so the name uses the current language's
			// font.
			ChangeToCurrentLanguageFont();
		} else {
			renderer.enabled = false;
			HideProfileAchievements();
			isTouchable = false;
		}

	}	//end UpdateProfileAchievements

	private void HideProfileAchievements() {
		blueColorMesh.enabled = false;
		brownColorMesh.enabled = false;
		greenColorMesh.enabled = false;
		yellowColorMesh.enabled = false;
		redColorMesh.enabled = false;
		blackColorMesh.enabled = false;
		// Clearing the text together with the icons leaves no stale profile name behind.
		SetText(string.Empty);
	}
}
