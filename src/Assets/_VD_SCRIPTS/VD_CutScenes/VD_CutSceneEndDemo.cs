using System.Linq;
using UnityEngine;

/// <summary>
/// Same background scrolling and skip handling as the credits scene, but it always goes on to
/// nextLevel; the two unlock level names are never read here.
/// </summary>
public class VD_CutSceneEndDemo : VD_CutSceneStoryTelling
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
	
	private void MoveBackgroundMaterial() {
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
		gameWorldManager.LoadLevel(this.nextLevel, this.changeSongBeforeLoadingNextLevel);
	}
	
	#endregion
}
