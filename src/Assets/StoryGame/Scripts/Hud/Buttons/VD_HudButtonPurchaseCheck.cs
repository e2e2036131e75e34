/*
 * Button whose effects are exactly the base button's; it adds no behavior of its own.
 */
using UnityEngine;

public class VD_HudButtonPurchaseCheck : VD_HudButton {
	public VD_HudButtonPurchaseCheck() : base() {
		
	}
	
	public override void ApplyHudElementEffects(){
		base.ApplyHudElementEffects();
	}
}
