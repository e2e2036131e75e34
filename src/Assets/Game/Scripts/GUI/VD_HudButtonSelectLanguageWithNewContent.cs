/*
 * Adds a "NewContent" marker to the language button. The marker shows while the internet language
 * is unlocked and the TriedInternetLanguage event has not happened yet. Once that event has
 * happened, the marker is hidden and the HasViewedInternetLanguage unviewed-settings entry is
 * removed, both while the button is active and when it leaves the hud manager.
 */
using UnityEngine;

public class VD_HudButtonSelectLanguageWithNewContent : VD_HudButtonSelectLanguage {
	
	private GameObject mNewContent;
	
	public override void Initialize() {
		base.Initialize();
		mNewContent = transform.FindChild("NewContent").gameObject;
	}
	
	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();
		if(!textManager.HasUnlockedInternetLanguage()) {
			mNewContent.renderer.enabled = false;
		}
		else {
			if(!gameWorldManager.EventHappened(GameEvent.TriedInternetLanguage)) {
				mNewContent.renderer.enabled = true;
			}
			else {
				mNewContent.renderer.enabled = false;
			}
		}
	}
	
	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		mNewContent.renderer.enabled = false;
		if(gameWorldManager.EventHappened(GameEvent.TriedInternetLanguage)) {
			gameWorldManager.RemoveUnviewedSettingsHappened(SettingsUnviewedElements.HasViewedInternetLanguage);
		}
	}
	
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		// Checked on every call, not only on activation, so the marker disappears as soon as the
		// event is recorded.
		if(gameWorldManager.EventHappened(GameEvent.TriedInternetLanguage)) {
			gameWorldManager.RemoveUnviewedSettingsHappened(SettingsUnviewedElements.HasViewedInternetLanguage);
			mNewContent.renderer.enabled = false;
		}
	}
}
