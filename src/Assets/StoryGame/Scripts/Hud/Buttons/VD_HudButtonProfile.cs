/*
 * One button per save slot, chosen by profileSlotNumber. Reset reloads that slot and reads its
 * empty and corrupted flags. UpdateProfileAchievements then sets the name text and the six color
 * icons, and ChangeMesh picks the progress bar's mesh and material from the profile level. The
 * shared VD_HudButtonDeleteProfile's delete mode changes every path. In delete mode, empty slots
 * are skipped by focus and made untouchable, while filled or corrupted slots show deleteMesh and a
 * press asks to confirm deletion. Outside delete mode, a press on an empty slot starts name entry,
 * a press on a filled slot selects it and goes to the main menu, and a press on a corrupted slot
 * does nothing.
 */
using UnityEngine;

public class VD_HudButtonProfile : VD_HudButtonWithText {
	/// <summary>
	/// Both flags are refreshed in Reset. Several checks test corruptedProfile alongside
	/// emptyProfile, so a corrupted slot is treated as deletable even if it also reads as empty.
	/// </summary>
	bool emptyProfile;
	bool corruptedProfile;
	VD_MenuManager menuManager;
	VD_ProfileManager profileManager;
	VD_HudButtonDeleteProfile	 deleteProfileButton;
	public int profileSlotNumber;
	/// <summary>
	/// Child renderers for the six color icons. Each one is shown only when its matching color
	/// event has happened for this slot.
	/// </summary>
	MeshRenderer blueColorMesh;
	MeshRenderer brownColorMesh;
	MeshRenderer greenColorMesh;
	MeshRenderer yellowColorMesh;
	MeshRenderer redColorMesh;
	MeshRenderer blackColorMesh;
	MeshFilter profileBar;

	public Material		MaterialWorlds1;
	public Material		MaterialWorlds2;

	public Mesh			emptyMesh;
	public Mesh 		emptyMeshTouched;
	public Mesh 		world1Mesh;

	public Mesh				 world1MeshTouched;
	public Mesh 		world2Mesh;
	public Mesh				 world2MeshTouched;
	public Mesh 		world3Mesh;
	public Mesh				 world3MeshTouched;
	public Mesh 		world4Mesh;
	public Mesh				 world4MeshTouched;
	public Mesh 		world5Mesh;
	public Mesh				 world5MeshTouched;
	public Mesh 		gameClearedMesh;
	public Mesh				 gameClearedMeshTouched;
	public Mesh		 deleteMesh;
	/// <summary>
	/// Delete-mode state seen on the previous frame. CheckEmptyProfileDeleteModeStuff compares it
	/// with the current state to notice when delete mode turns on or off.
	/// </summary>
	bool			 wasDeleteModeActivated;

	private void UpdateProfileAchievements() {
		if(!emptyProfile && !corruptedProfile) {
			this.SetText(profileManager.GetProfileName(profileSlotNumber));
			blueColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetBlueColor);
			brownColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetBrownColor);
			greenColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetGreenColor);
			yellowColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetYellowColor);
			redColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetRedColor);
			blackColorMesh.enabled = profileManager.EventHappened(profileSlotNumber, GameEvent.GetEraserColor);
			ChangeMesh(false);
		}
		else {
			if(corruptedProfile) {
				this.SetText("ERROR: CORRUPTED FILE");
				profileBar.sharedMesh = emptyMesh;
				this.textMesh.renderer.material.color = Color.gray;
			}
			else {
				this.SetText(textToWrite.GetText());
				profileBar.sharedMesh = emptyMesh;
				this.textMesh.renderer.material.color = Color.gray;
			}
		}
	}
	
	public override void OnFocus(){
		// In delete mode an empty, uncorrupted slot passes focus on instead of taking it. With no
		// last move it goes Up if there is an element above and Down if not. After a Down move it
		// keeps going Down.
		if (deleteProfileButton.IsDeleteModeActivated()) {
			if(emptyProfile && !corruptedProfile){
				if (hudManager.GetLastDirectionMove() == THudDirections.None){
					if(!hudManager.IsHudElementUpNull()){
						hudManager.MoveFocus(THudDirections.Up);
					} else {
						hudManager.MoveFocus(THudDirections.Down);
					}
				} else if (hudManager.GetLastDirectionMove() == THudDirections.Down){
					hudManager.MoveFocus(THudDirections.Down);
				}
			}
			else {
				base.OnFocus();	
			}
		}
		else {
			base.OnFocus();	
		}
	}
	
	/// <summary>
	/// Picks the bar by level: 600 or more is cleared, then above 500, 400, 300, 200 and 100 are
	/// worlds 5 to 1, and anything lower uses the empty bar. For example, 500 gives world4 and 250
	/// gives world2 with MaterialWorlds1. Text is black above 100 and white at 100 or below.
	/// </summary>
	private void ChangeMesh(bool aTouched) {
		if(emptyProfile) {
			profileBar.renderer.material = MaterialWorlds1;
			profileBar.sharedMesh = emptyMesh;
			// For an empty slot, the text is white only while a profile name is being typed;
			// otherwise it is gray.
			if (menuManager.GetGameState() == GameState.KeyboardInputProfileName || menuManager.GetGameState() == GameState.KeyboardInputProfileNameFirstTime)  {
				this.textMesh.renderer.material.color = Color.white;
			}
			else {
				this.textMesh.renderer.material.color = Color.gray;
			}
		}
		else {
			int level = profileManager.GetProfileLevel(profileSlotNumber);
			if(level >= 600) {
				profileBar.renderer.material = MaterialWorlds2;
				if(aTouched) {
					profileBar.sharedMesh = gameClearedMeshTouched;
				}
				else {
					profileBar.sharedMesh = gameClearedMesh;
				}
				this.textMesh.renderer.material.color = Color.black;
			}
			else if(level > 500) {
				// World 5 is the only tier whose material depends on touch: MaterialWorlds2 when
				// touched and MaterialWorlds1 when not.
				if(aTouched) {
					profileBar.renderer.material = MaterialWorlds2;
					profileBar.sharedMesh = world5MeshTouched;
				}
				else {
					profileBar.renderer.material = MaterialWorlds1;					
					profileBar.sharedMesh = world5Mesh;
				}
				this.textMesh.renderer.material.color = Color.black;
			}
			else if(level > 400) {
				profileBar.renderer.material = MaterialWorlds2;
				if(aTouched) {
					profileBar.sharedMesh = world4MeshTouched;
				}
				else {
					profileBar.sharedMesh = world4Mesh;
				}
				this.textMesh.renderer.material.color = Color.black;
			}
			else if(level > 300) {
				profileBar.renderer.material = MaterialWorlds2;
				if(aTouched) {
					profileBar.sharedMesh = world3MeshTouched;
				}
				else {
					profileBar.sharedMesh = world3Mesh;
				}
				this.textMesh.renderer.material.color = Color.black;
			}
			else if(level > 200) {
				profileBar.renderer.material = MaterialWorlds1;
				if(aTouched) {
					profileBar.sharedMesh = world2MeshTouched;
				}
				else {
					profileBar.sharedMesh = world2Mesh;
				}
				this.textMesh.renderer.material.color = Color.black;
			}
			else if(level > 100) {
				profileBar.renderer.material = MaterialWorlds1;
				if(aTouched) {
					profileBar.sharedMesh = world1MeshTouched;
				}
				else {
					profileBar.sharedMesh = world1Mesh;
				}
				this.textMesh.renderer.material.color = Color.black;
			}
			else {
				profileBar.renderer.material = MaterialWorlds1;
				if(aTouched) {
					profileBar.sharedMesh = emptyMeshTouched;
				}
				else {
					profileBar.sharedMesh = emptyMesh;
				}
				this.textMesh.renderer.material.color = Color.white;
			}
		}		
	}
	
	private void HideProfileAchievements() {
		blueColorMesh.enabled = false;
		brownColorMesh.enabled = false;
		greenColorMesh.enabled = false;
		yellowColorMesh.enabled = false;
		redColorMesh.enabled = false;
		blackColorMesh.enabled = false;
		profileBar.renderer.enabled = false;
	}
	
	/// <summary>
	/// Needs a VD_HudButtonDeleteProfile in the scene and six named children. The delete-mode state
	/// is captured here so the first check compares against the state at start. The icons are
	/// hidden after base.Initialize.
	/// </summary>
	public override void Initialize(){
		menuManager = (FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager);
		profileManager = (FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager);
		deleteProfileButton = (FindObjectOfType(typeof(VD_HudButtonDeleteProfile)) as VD_HudButtonDeleteProfile);
		wasDeleteModeActivated = deleteProfileButton.IsDeleteModeActivated();
		blueColorMesh = transform.FindChild("IconColorBlue").GetComponent<MeshRenderer>();
		brownColorMesh = transform.FindChild("IconColorBrown").GetComponent<MeshRenderer>();
		greenColorMesh = transform.FindChild("IconColorGreen").GetComponent<MeshRenderer>();
		yellowColorMesh = transform.FindChild("IconColorYellow").GetComponent<MeshRenderer>();
		redColorMesh = transform.FindChild("IconColorRed").GetComponent<MeshRenderer>();
		blackColorMesh = transform.FindChild("IconColorBlack").GetComponent<MeshRenderer>();
		profileBar = transform.FindChild("ProfileBar").GetComponent<MeshFilter>();
		base.Initialize();
		HideProfileAchievements();
	}
	

	
	/// <summary>
	/// Reloads the slot on every Reset, so the flags reflect the current save data, for example
	/// after a delete. SetTouched(false) then applies the untouched look.
	/// </summary>
	public override void Reset(){
		base.Reset();
		profileBar.renderer.enabled = true;
		profileManager.LoadProfile(profileSlotNumber, false);
		emptyProfile = profileManager.IsProfileEmpty(profileSlotNumber);
		corruptedProfile = profileManager.IsProfileCorrupted(profileSlotNumber);
		UpdateProfileAchievements();
		SetTouched(false);
	}
	
	
	public override void OnRemovedFromHudManager(){
		base.OnRemovedFromHudManager();
		HideProfileAchievements();
	}
	
	

	
	/// <summary>
	/// The button's own renderer is the highlight: touchedMesh normally, deleteMesh in delete mode
	/// for filled or corrupted slots, and hidden for empty slots in delete mode. On release a
	/// still-selected button keeps the highlight outside delete mode, and an unselected one hides
	/// it.
	/// </summary>
	public override void SetTouched(bool touched){
		if(touched){
			if(!isTouched){
				if(!deleteProfileButton.IsDeleteModeActivated()){
					ChangeMesh(true);
					gameObject.GetComponent<MeshFilter>().sharedMesh = touchedMesh;
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
					renderer.enabled = true;
				}
				else {
					if(!emptyProfile || corruptedProfile){
						ChangeMesh(true);
						gameObject.GetComponent<MeshFilter>().sharedMesh = deleteMesh;
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
						renderer.enabled = true;
					} 
					else {
						ChangeMesh(false);
						renderer.enabled = false;
					}
				}
			}
		} else {
			if(isSelected){
				if(!deleteProfileButton.IsDeleteModeActivated()){
					ChangeMesh(false);
					gameObject.GetComponent<MeshFilter>().sharedMesh = touchedMesh;
					renderer.enabled = true;
				}
			} else {
				ChangeMesh(false);
				renderer.enabled = false;
			}
		}
		isTouched = touched;
	}


	public override void SetSelected(bool selected){
		// Mirrors SetTouched but always draws the untouched bar. It is ignored while touched.
		// Deselecting hides the highlight; isSelected is always stored.
		if (!isTouched){
			if(selected){
				if (!isSelected){
					if(!deleteProfileButton.IsDeleteModeActivated()){
						ChangeMesh(false);
						gameObject.GetComponent<MeshFilter>().sharedMesh = touchedMesh;
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
						renderer.enabled = true;
					}
					else {
						if(!emptyProfile || corruptedProfile){
							ChangeMesh(false);
							gameObject.GetComponent<MeshFilter>().sharedMesh = deleteMesh;
							meshDimensions = CalculateMeshDimensions();
							RecalculateHudQuad();
							renderer.enabled = true;
						} 
						else {
							renderer.enabled = false;
						}
					}
				}
			} else {
				if (isSelected){
					renderer.enabled = false;
				}
			}
		}
		isSelected = selected;
	}

	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		// Outside delete mode, a corrupted slot ignores the press, an empty slot starts name entry
		// for this slot, and a filled slot is loaded and made the selected profile. In delete
		// mode, only filled or corrupted slots go to delete confirmation.
		if(this.isElementPressUpAndFingerReleased()){
			if(!deleteProfileButton.IsDeleteModeActivated()){
				if(!corruptedProfile){
					if (emptyProfile) {
						menuManager.SetCurrentInputProfileSlot(profileSlotNumber);
						menuManager.SetGameState(GameState.KeyboardInputProfileName);
					}
					else {
						profileManager.LoadProfile(profileSlotNumber, true);
						profileManager.SetSelectedProfile(profileSlotNumber, true);
						menuManager.SetGameState(GameState.MainMenu);
					}
				}
			}
			else {
				if(!emptyProfile || corruptedProfile){
					menuManager.SetProfileSlotToDelete(profileSlotNumber);
					menuManager.SetGameState(GameState.DeleteProfileConfirmation);
				}
			}
		}
		// Runs every frame whether or not a press happened, so delete-mode changes are picked up
		// while this button is active.
		CheckEmptyProfileDeleteModeStuff();
	}
	
	void CheckEmptyProfileDeleteModeStuff() { // Marca la empty profile si entras en deleteMode con un foco y lo mantienes hasta que salgas del deleteMode
		// Acts only on the frame delete mode flips. When it turns on, an empty, uncorrupted slot
		// becomes untouchable; when it turns off, any empty slot becomes touchable again.
		if(!wasDeleteModeActivated && deleteProfileButton.IsDeleteModeActivated()){
			if(emptyProfile && !corruptedProfile){
				this.isTouchable = false;
			}
		}
		else if(wasDeleteModeActivated && !deleteProfileButton.IsDeleteModeActivated()){
			if(emptyProfile){
				this.isTouchable = true;
			}
		}
		wasDeleteModeActivated = deleteProfileButton.IsDeleteModeActivated();
	}
}
