using System.Linq;
using UnityEngine;

/// <summary>
/// Credits scene: scrolls the background textures and, when done, loads one of the unlock scenes
/// the first time it applies, otherwise nextLevel.
/// </summary>
public class VD_CutSceneCredits : VD_CutSceneStoryTelling
{
	public MeshRenderer[] backgroundRenderers; //This script will change the texture scrolling of this materials
	public float moveBackgroundSpeed = 1.0f;
	
	public string challengeModeUnlockedLevel;
	public string internetLanguageUnlockedLevel;
	
	#region Initialization
	
	public override void Initialize () {
		base.Initialize();
	}
		
	public override void Reset() {
		base.Reset();
		
		// Only renderers carrying an AnimatedUV are touched; the others keep scrolling through
		// MoveBackgroundMaterial alone.
		SetBackgroundsRotating(false);
		
		//After achieving the 100% the first time, if you play again you must have the skip option on the HUD from the beginning
		if(gameWorldManager.EventHappened(GameEvent.HasSeenCredits)) {
			hudManager.AddHudElement("HudSkipCutScene");
		} else {
			hudManager.RemoveHudElement("HudSkipCutScene");
		}
	}
	
	#endregion
	#region Story-telling functionality
	
	protected override void StartStep02() {
		base.StartStep02();
		
		if(gameWorldManager.EventHappened(GameEvent.UnlockedChallengeMode) && !gameWorldManager.EventHappened(GameEvent.HasShownUnlockedChallengeModeLabel)) {
			// The "shown" event is set as the label is added, so each unlock label appears at most
			// once across all playthroughs.
			gameWorldManager.SetGameEventHappened(GameEvent.HasShownUnlockedChallengeModeLabel);
			hudManager.AddHudElement("UnlockChallengeLabel");
		}
		
		if(gameWorldManager.EventHappened(GameEvent.UnlockedInternetLanguage) && !gameWorldManager.EventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel)) {
			gameWorldManager.SetGameEventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel);
			hudManager.AddHudElement("UnlockInternetLabel");
		}
		
		//After achieving the 100% the first time, if you play again you must have the skip option on the HUD from the beginning
		if(gameWorldManager.EventHappened(GameEvent.HasSeenCredits)) {
			hudManager.AddHudElement("HudSkipCutScene");
		} else {
			hudManager.RemoveHudElement("HudSkipCutScene");
		}
	}
	
	protected override void StartStep03() {
		base.StartStep03();
		//It's just possible to win the challenge AFTER the credits in the same playthrough, so the 03 step is fine
		hudManager.RemoveHudElement("UnlockChallengeLabel");
		hudManager.RemoveHudElement("UnlockInternetLabel");
	}
	
	private void MoveBackgroundMaterial() {
		// Runs every frame from Update. With moveBackgroundSpeed 1 at 60 fps the offset drops
		// about 0.0167 per frame. A null array throws here.
		for(int i = 0; i < backgroundRenderers.Length; i++) {		
			//The texture is moved down
			backgroundRenderers[i].material.mainTextureOffset = new Vector2(
				backgroundRenderers[i].material.mainTextureOffset.x, 
				backgroundRenderers[i].material.mainTextureOffset.y - Time.deltaTime * moveBackgroundSpeed);
				
			//If the texture offset is above the maximum limit, it is set back to the minimum limit
			if(backgroundRenderers[i].material.mainTextureOffset.y >= 1.0f) {
				backgroundRenderers[i].material.mainTextureOffset = new Vector2(
					backgroundRenderers[i].material.mainTextureOffset.x, 
					backgroundRenderers[i].material.mainTextureOffset.y - 1.0f);	
			}
		}
	}
	
	public override void Update () {
		base.Update();
		
		MoveBackgroundMaterial();
	}
	
	#endregion
	#region Private methods
	
	private void SetBackgroundsRotating(bool rotating) {
		for(int i = 0; i < backgroundRenderers.Length; i++) {
			AnimatedUV anim = backgroundRenderers[i].GetComponent<AnimatedUV>();
			if(anim != null) {
				anim.ROTATINGX = rotating;
			}
		}
	}
	
	protected override void LoadLevelAfterStoryTelling() {
		//The skip option is no longer useful
		this.hudManager.RemoveHudElement("HudSkipCutScene");
		
		// Set before the level choice, so Reset and StartStep02 add the skip element from the
		// start on every later run.
		gameWorldManager.SetGameEventHappened(GameEvent.HasSeenCredits);
	
		// Only one unlock scene is considered per run, picked by whether challenge mode is active;
		// each loads at most once, and once its flag is set nextLevel loads.
		if(gameWorldManager.IsChallengeModeActivated() && !gameWorldManager.EventHappened(GameEvent.HasDoneUnlockedInternetLanguageCutScene)) {
			gameWorldManager.SetGameEventHappened(GameEvent.HasDoneUnlockedInternetLanguageCutScene);
			gameWorldManager.LoadLevel(this.internetLanguageUnlockedLevel, this.changeSongBeforeLoadingNextLevel);
		}else if(!gameWorldManager.IsChallengeModeActivated() && !gameWorldManager.EventHappened(GameEvent.HasDoneUnlockedChallengeModeCutScene)) {
			gameWorldManager.SetGameEventHappened(GameEvent.HasDoneUnlockedChallengeModeCutScene);
			gameWorldManager.LoadLevel(this.challengeModeUnlockedLevel, this.changeSongBeforeLoadingNextLevel);
		} else {
			gameWorldManager.LoadLevel(this.nextLevel, this.changeSongBeforeLoadingNextLevel);
		}
		
	}
	
	#endregion
}
