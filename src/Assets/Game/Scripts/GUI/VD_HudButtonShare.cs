/*
 * Share button that, on each release, adds or removes the rate, Facebook and Twitter buttons.
 * mPulsado records whether they are currently added; it starts false in Initialize.
 */
using UnityEngine;

public class VD_HudButtonShare : VD_HudButton {
	
	bool mPulsado;
	
	public override void Initialize() {
		base.Initialize();
		mPulsado = false;
	}
	
	public override void ApplyHudElementEffects() {
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased()) {
			if(!mPulsado) {
				hudManager.AddHudElement("RateApplicationButton");
				hudManager.AddHudElement("FacebookButton");
				hudManager.AddHudElement("TwitterButton");
			}
			else {
				hudManager.RemoveHudElement("RateApplicationButton");
				hudManager.RemoveHudElement("FacebookButton");
				hudManager.RemoveHudElement("TwitterButton");
			}
			// Flipped after either branch, so consecutive releases alternate between adding and
			// removing.
			mPulsado = !mPulsado;
		}
	}
}
