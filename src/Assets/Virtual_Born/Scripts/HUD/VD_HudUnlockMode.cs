/*
 * Button with text that, when shown, plays the clip of its AudioSource through the audio manager
 * if an AudioSource is attached.
 */
using UnityEngine;

public class VD_HudUnlockMode : VD_HudButtonWithText {
	AudioSource soundToPlayWhenShow;
	
	public override void Initialize () {
		soundToPlayWhenShow = GetComponent<AudioSource>();
		base.Initialize ();
	}
	
	public override void Show () {
		base.Show ();
		if (soundToPlayWhenShow != null)
			audioManager.PlayFx(soundToPlayWhenShow.clip.name, gameObject, true);
	}
}
