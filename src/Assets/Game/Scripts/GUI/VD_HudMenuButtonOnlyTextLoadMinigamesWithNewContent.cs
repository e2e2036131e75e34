/*
 * Minigames entry that always loads into GameState.ExtrasMenu, overriding any inspector value for
 * mStateToLoad once Initialize runs. Its "NewContent" marker shows while any minigame is unviewed
 * and hides when the button leaves the hud manager.
 */
using UnityEngine;

public class VD_HudMenuButtonOnlyTextLoadMinigamesWithNewContent : VD_HudMenuButtonOnlyTextLoadLevel {
	
	private GameObject mNewContent;
	
	public override void Initialize() {
		base.Initialize();
		mStateToLoad = GameState.ExtrasMenu;
		mNewContent = transform.FindChild("NewContent").gameObject;
	}
	
	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();
		if(gameWorldManager.GetUnviewedMinigameCount()>0) {
			mNewContent.renderer.enabled = true;
		}
		else {
			mNewContent.renderer.enabled = false;
		}
	}
	
	public override void OnRemovedFromHudManager () {
		base.OnRemovedFromHudManager();
		mNewContent.renderer.enabled = false;
	}
	
}
