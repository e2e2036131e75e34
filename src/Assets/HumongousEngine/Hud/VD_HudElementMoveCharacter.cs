/*
 * A HUD element with base setup and an empty ApplyHudElementEffects, so it never sets the cursor
 * click state.
 */
using UnityEngine;

public class VD_HudElementMoveCharacter : VD_HudElement {
	
	//===========================================
	public override void Initialize () {
        base.Initialize();
	}

	//===========================================
	public override void ApplyHudElementEffects () { }
}
