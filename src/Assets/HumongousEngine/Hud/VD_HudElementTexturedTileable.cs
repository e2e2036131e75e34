using UnityEngine;

public class VD_HudElementTexturedTileable : VD_HudElementTextured {

	//===========================================
	protected override void SetScale(){
		
		// Always multiplies by hudSize, unlike the base class, which can use basicHudSize;
		// fixedScale is ignored.
		Vector3 adaptedScale = transform.localScale;
		adaptedScale.x = relativeScale.x * hudManager.hudSize.x;
		adaptedScale.y = relativeScale.y * hudManager.hudSize.y;
		adaptedScale.z = 1;
		transform.localScale = adaptedScale;
	}
}
