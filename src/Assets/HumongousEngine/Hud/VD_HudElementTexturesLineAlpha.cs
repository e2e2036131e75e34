/*
 * Keeps a line's width as a share of the game width. Example: a starting scale x of 8 with a basic
 * width of 16 gives 0.5; at a game width of 20, SetScale sets x to 0.5 × 20 × 1.01 = 10.1, with y
 * and z at 1.
 */
using UnityEngine;

public class VD_HudElementTexturesLineAlpha : VD_HudElementTextured {

	Vector3 initialLocalScaleUnit;

	//===========================================
	public override void Initialize() {
		
		// Must run before base.Initialize, whose SetScale overwrites localScale.
		initialLocalScaleUnit = new Vector3(transform.localScale.x / VD_ConfigurationManager.GetInstance().GetBasicGameSize().x, 
		                                    transform.localScale.y / VD_ConfigurationManager.GetInstance().GetBasicGameSize().y, 
		                                    transform.localScale.z);
		base.Initialize();
	}

	//===========================================
	protected override void SetScale() {
		
		if (fixedScale) {
			transform.localScale = new Vector3(initialLocalScaleUnit.x * VD_ConfigurationManager.GetInstance().GetGameSize().x * 1.01f, 1,  1);
		}
	}
}
