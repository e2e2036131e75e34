/*
 * Menu button that opens a fixed web page through Application.OpenURL when pressed and released.
 * Initialize and Reset only call the base.
 */
using UnityEngine;

public class VD_HudButtonRateAplication : VD_HudMenuButton {
	

	
	
	public override void Initialize(){
		base.Initialize();
	}
	
	public override void Reset() {
		base.Reset();
	}
	
	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
		if(this.isElementPressUpAndFingerReleased()){
			Application.OpenURL("http://studio-games.example/");
		}
	}

	
}
