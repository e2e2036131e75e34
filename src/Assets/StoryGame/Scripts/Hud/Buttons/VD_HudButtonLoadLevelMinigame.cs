/*
 * Drives one minigame entry on the extras screen. OnAddedToHudManager works out whether the entry
 * is locked, and Reset then reads that flag to pick the mesh and whether the button can be
 * touched. Touching or selecting an unlocked entry pushes ArcadeName to the shared arcade preview
 * and the score label. A press fades the screen to black and fades the music out. Update then
 * waits for the overlay to become opaque before it loads LevelToLoad and saves the profile, so the
 * scene change happens behind a fully black screen.
 */
using UnityEngine;

public class VD_HudButtonLoadLevelMinigame : VD_HudButton {
	VD_GameWorldManager			gameWorldManager;
	VD_HudLoading				hudLoading;
	protected VD_ProfileManager	mProfileManager;
	
	public string				LevelToLoad;
	public string				ArcadeName;
	
	VD_HudButtonArcadeExtras 	mArcadeTexture;
	VD_HudPuntuationExtras		mPuntuationLabel;
	
	/// <summary>
	/// Set by a press and cleared in Update when the load starts. This makes the load run once even
	/// though Update keeps polling every frame.
	/// </summary>
	bool mActivated;
	
	GameObject					mTrophy;
	public UnityEngine.Mesh		TrophyBronce;
	public UnityEngine.Mesh		TrophyPlata;
	public UnityEngine.Mesh		TrophyOro;
	public UnlockedMinigames	MinigameEventToUnlock;
	public UnityEngine.Mesh		LockedMesh;
	bool						mLocked;
	
	public ExtrasUnviewedMinigameEvents	UnviewedMinigameEventToClear;
	GameObject					mNewContent;
	
	
	

	// Use this for initialization
	public override void Initialize(){
		hudLoading = (GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading);
		gameWorldManager = (FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager);
		mArcadeTexture = (FindObjectOfType(typeof(VD_HudButtonArcadeExtras)) as VD_HudButtonArcadeExtras);
		mPuntuationLabel = (FindObjectOfType(typeof(VD_HudPuntuationExtras)) as VD_HudPuntuationExtras);
		mProfileManager = (FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager);
		// The trophy is found by name, as LevelToLoad followed by "Trophy": a LevelToLoad of
		// "Race" looks for "RaceTrophy". It stays hidden until PutTrophy finds a known trophy.
		mTrophy = GameObject.Find(LevelToLoad+"Trophy");
		mTrophy.renderer.enabled = false;
		mNewContent = transform.FindChild("NewContent").gameObject;
		base.Initialize();
	}

	
	public override void Reset(){
		base.Reset();
		mActivated = false;
		// Locked entries show LockedMesh and cannot be touched. In both branches the hud quad is
		// recomputed only when a mesh is actually assigned, because CalculateMeshDimensions needs
		// one.
		if (mLocked) {
			meshFilter.sharedMesh = LockedMesh;
			if(meshFilter.sharedMesh != null) {
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
			this.isTouchable = false;
		}
		else {
			meshFilter.sharedMesh = normalMesh;
			if(meshFilter.sharedMesh != null) {
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
			this.isTouchable = true;
		}
	}

	
	public override void OnAddedToHudManager(){
		base.OnAddedToHudManager();
		// The lock state is worked out again on every add, so an unlock gained since the last
		// visit shows up. Only unlocked entries get the new-content marker and a trophy.
		mLocked = false;
		
		if (!gameWorldManager.UnlockedMinigameHappened(MinigameEventToUnlock)) {
			mLocked = true;
		}
		else {
			if (gameWorldManager.UnviewedMinigameHappened(UnviewedMinigameEventToClear)) {
				mNewContent.renderer.enabled = true;
			} else {
				mNewContent.renderer.enabled = false;
			}
			PutTrophy();
		}
	}
	
	
	public override void OnRemovedFromHudManager(){
		base.OnRemovedFromHudManager();
		if (!mLocked) {
			ResetTrophy();
		}
		mNewContent.renderer.enabled = false;
	}
	

	
	/// <summary>
	/// Visual changes happen only when the touched state actually changes. On release the button
	/// falls back to selectedMesh, and refreshes the preview, if it is still selected; otherwise it
	/// falls back to normalMesh.
	/// </summary>
	public override void SetTouched(bool touched){
		if(touched){
			if(!isTouched){
				meshFilter.sharedMesh = touchedMesh;
				mArcadeTexture.SetArcadeGame(ArcadeName);
				mPuntuationLabel.SetMinigame(ArcadeName);
				if(touchedMesh != null) {
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		} else {
			if(isTouched){
				if(isSelected){
					meshFilter.sharedMesh = selectedMesh;
					mArcadeTexture.SetArcadeGame(ArcadeName);
					mPuntuationLabel.SetMinigame(ArcadeName);
				} else {
					meshFilter.sharedMesh = normalMesh;
				}
				if(meshFilter.sharedMesh != null) {
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		isTouched = touched;
	}


	public override void SetSelected(bool selected){
		// While the button is touched, the touched look wins and selection changes draw nothing.
		// isSelected is still stored, so a later release can restore the right mesh.
		if(!isTouched){
			if(selected){
				if(!isSelected){
					meshFilter.sharedMesh = selectedMesh;
					mArcadeTexture.SetArcadeGame(ArcadeName);
					mPuntuationLabel.SetMinigame(ArcadeName);
					if(selectedMesh != null) {
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
			else {
				if(isSelected){
					meshFilter.sharedMesh = normalMesh;
					if(normalMesh != null){
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}			
			}
		}
		isSelected = selected;
	}

	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		
		if(this.isElementPressUpAndFingerReleased()){
			// Clears the unviewed flag before leaving, so the new-content marker is off the next
			// time this entry is shown.
			gameWorldManager.RemoveUnviewedMinigameHappened(UnviewedMinigameEventToClear);
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			mActivated = true;
			gameWorldManager.FadeOutSong();
		}
	}

	
	public override void Update(){
		base.Update();
		// Waits for the black overlay to be fully opaque. The flag is reset before LoadLevel so a
		// following frame cannot start a second load.
		if (mActivated && hudLoading.IsOpaque()){
			mActivated = false;
			gameWorldManager.LoadLevel(LevelToLoad, true);
			mProfileManager.CheckColorEventsClearedLevelsAndGetColors();
			mProfileManager.SaveGame();
		}
	}
	
	/// <summary>
	/// Maps the profile's trophy string for this level to a mesh: "bronce", "plata" or "oro". Any
	/// other value leaves the trophy hidden, as Initialize and ResetTrophy left it.
	/// </summary>
	void PutTrophy() {
		string trophy = mProfileManager.GetMinigameTrophy(LevelToLoad);
		switch(trophy){
			case "bronce":
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyBronce;
				mTrophy.renderer.enabled = true;
				break;
			case "plata":
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyPlata;
				mTrophy.renderer.enabled = true;
				break;
			case "oro":
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyOro;
				mTrophy.renderer.enabled = true;
				break;
			
			default:
				break;
		}
	}
	
	void ResetTrophy() {
		mTrophy.renderer.enabled = false;
	}
}
