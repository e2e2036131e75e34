/*
 * Button with only a constructor that calls the base one, so it behaves as a plain VD_HudButton.
 */
using UnityEngine;

public class VD_HudButtonPurchaseFull : VD_HudButton {
	public VD_HudButtonPurchaseFull() : base() {
		
	}
}
