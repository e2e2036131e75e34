/*
 * Ties a "Rain" sound effect on this object to the background's visibility. Fades start or stop it
 * with a trailing flag of true, while the instant visible and invisible calls pass false.
 * Initialize must run first to find the audio manager.
 */
using UnityEngine;

public class VD_MenuBackgroundWithFadeSound : VD_MenuBackground {

	private VD_AudioManager audioManager;

	public override void Initialize() {
		base.Initialize();
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
	}

	public override void FadeIn() {
		base.FadeIn();
		// Fade in of the rain sound
		audioManager.PlayFx ("Rain", gameObject, true, true);				
	}

	public override void FadeOut() {
		base.FadeOut();
		// Fade out of the rain sound
		audioManager.StopFx("Rain", gameObject, true);
	}

	public override void SetVisible() {
		base.SetVisible();
		audioManager.PlayFx("Rain", gameObject, true, false);
	}

	public override void SetInvisible() {
		base.SetInvisible();
		audioManager.StopFx("Rain", gameObject, false);
	}
}
