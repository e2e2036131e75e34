/*
 * A language toggle button: on release it stores its language in the text manager and moves the
 * menu from the active language-selection state to the matching next menu. Its look comes from
 * four meshes chosen by the touched and selected flags. Each time it swaps meshes, it recomputes
 * the mesh dimensions and the hud quad. The Internet button removes itself from the hud until that
 * language is unlocked. Once it is unlocked, the Russian and Internet buttons are set as each
 * other's right and left neighbour elements.
 */
using UnityEngine;

public class VD_HudButtonSelectLanguage : VD_HudButton {
	
	public Language language;
	
	private VD_MenuManager menuManager;
	protected VD_TextManager textManager;
	protected VD_GameWorldManager gameWorldManager;
	private VD_HudButtonSelectLanguage[] languageToggles;
	private GameObject selected;
	
	public Mesh touchedNotSelected;
	public Mesh touchedSelected;
	public Mesh normalNotSelected;
	public Mesh normalSelected;
	
	private bool mInit = false;
	
	/// <summary>
	/// With no normal mesh assigned, the renderer is turned off, so the button stays invisible.
	/// </summary>
	protected override void SetInitialMeshAndDimensions() {
		if(normalNotSelected != null) {
			meshFilter.sharedMesh = normalNotSelected;
		}
		else {
			renderer.enabled = false;
		}
	}
	
	public override void Initialize() {
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		Object[] objects = FindObjectsOfType(typeof(VD_HudButtonSelectLanguage));
		languageToggles = new VD_HudButtonSelectLanguage[objects.Length];
		int i=0;
		foreach(VD_HudButtonSelectLanguage language in objects) {
			languageToggles[i] = language;
			i++;
		}
		base.Initialize();
	}
	
	public override void Reset() {
		base.Reset();
		if(language == Language.Internet) {
			if(!textManager.HasUnlockedInternetLanguage()) {
				// The Internet button only stays in the hud once the text manager reports that
				// language unlocked.
				hudManager.RemoveHudElement(name);
			}
		}
		mInit = false;
	}
	
	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();
		if(language == Language.Internet) {
			if(textManager.HasUnlockedInternetLanguage()) {
				VD_HudElement rightHudElement = GameObject.Find("LanguageButtonRussian").GetComponent<VD_HudElement>();
				mLeftHudElement = rightHudElement;
			}
		}
		else if(language == Language.Russian) {
			if(!textManager.HasUnlockedInternetLanguage()) {
				// While Internet is locked, Russian has no right neighbour, matching the removal
				// of the Internet button in Reset.
				mRightHudElement = null;
			}
			else {
				VD_HudElement leftHudElement = GameObject.Find("LanguageButtonInternet").GetComponent<VD_HudElement>();
				mRightHudElement = leftHudElement;
			}
		}
	}
	
	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
	}
	
	public override void SetTouched(bool touched) {
		if(touched) {
			if(!isTouched) {
				if(isSelected) {
					meshFilter.sharedMesh = touchedSelected;
				}
				else {
					meshFilter.sharedMesh = touchedNotSelected;
				}
				// Dimensions and quad are only recomputed when a mesh exists; a null mesh keeps
				// the previous dimensions.
				if(meshFilter.sharedMesh != null) {
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else {
			if(isTouched) {
				meshFilter.sharedMesh = normalNotSelected;
				if(meshFilter.sharedMesh != null) {
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		// The flag is stored after the mesh swap because the checks above compare against the old
		// value, so repeated calls with the same value change nothing.
		isTouched = touched;
	}
	
	public override void SetSelected(bool aSelected) {
		if(aSelected) {
			if(!isSelected) {
				if(isTouched) {
					meshFilter.sharedMesh = touchedSelected;
				}
				else {
					meshFilter.sharedMesh = normalSelected;
				}
				if(meshFilter.sharedMesh != null) {
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else {
			if(isSelected) {
				if(isTouched) {
					meshFilter.sharedMesh = touchedNotSelected;
				}
				else {
					meshFilter.sharedMesh = normalNotSelected;
				}
				if(meshFilter.sharedMesh != null) {
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		isSelected = aSelected;
	}

	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased()) {
			if(textManager.GetSelectedLanguage() != language) {
				textManager.SetSelectedLanguage(language);
			}
			// Each selection state goes back to its own menu: first-time selection to the main
			// menu, pause selection to pause settings, and regular selection to settings. Any
			// other state is left as it is.
			if(menuManager.GetGameState() == GameState.SelectLanguageFirstTime) {
				menuManager.SetGameState(GameState.MainMenu);
			}
			else if(menuManager.GetGameState() == GameState.SelectLanguagePause) {
				menuManager.SetGameState(GameState.PauseSettingsMenu);
			}
			else if(menuManager.GetGameState() == GameState.SelectLanguage) {
				menuManager.SetGameState(GameState.SettingsMenu);
			}
		}
	}
	
	public void SetNormalNotSelected() {
		meshFilter.sharedMesh = normalNotSelected;
	}
	
}
