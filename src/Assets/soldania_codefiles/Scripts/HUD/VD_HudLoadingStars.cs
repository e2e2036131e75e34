using UnityEngine;

/// <summary>
/// Sprite version of the loading HUD that is aligned by sprite width and height instead of mesh
/// dimensions.
/// </summary>
public class VD_HudLoadingStars : VD_HudSprite {
	
	
	public VD_HudLoadingStars() : base () {}
	
	
	public void SetColor(Color color){
		// Reading renderer.material gives this renderer its own material copy, so sharing objects
		// keep their color.
		this.renderer.material.SetColor("_Color", color);
	}	
	
	// Positioning
	protected override void SetPosition () {
		Vector3 hudElementPosition = transform.position;
		
		hudElementPosition = hudManager.GetHudCamera().transform.position;
		
		// Same corner rule as the loading ball but using the sprite size. Example: borders height
		// 12, sprite height 2, offset 1 on TopLeft gives y = camera y - 1 + 6 - 1 = camera y + 4,
		// so the top edge is 1 unit below the top border.
		switch(alignment) {
        case HudAlignment.TopLeft:
			// here positionOffsetY is the distance from the top border of the screen
			hudElementPosition.x += sprite.GetWidth() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x + positionOffsetX;
			hudElementPosition.y += - sprite.GetHeight() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - positionOffsetY;
			break;
		case HudAlignment.TopRight:
			// here positionOffsetY is the distance from the top border of the screen
			hudElementPosition.x += - sprite.GetWidth() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - positionOffsetX;
			hudElementPosition.y += - sprite.GetHeight() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - positionOffsetY;
			break;
		case HudAlignment.BottomLeft:
			// here positionOffsetY is the distance from the bottom border of the screen
			hudElementPosition.x += sprite.GetWidth() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x + positionOffsetX;
			hudElementPosition.y += sprite.GetHeight() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y + positionOffsetY;
			break;
		case HudAlignment.BottomRight:
			// here positionOffsetY is the distance from the bottom border of the screen
			hudElementPosition.x += - sprite.GetWidth() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - positionOffsetX;
			hudElementPosition.y += sprite.GetHeight() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y + positionOffsetY;
			break;
		case HudAlignment.Center:
			// do nothing
			break;
		}
		
		// z replaces the camera z. relativeElementPosition is added last, so its z also shifts the
		// final depth.
		hudElementPosition.z = hudManager.hudZposition + zOrder;
		hudElementPosition += relativeElementPosition;
		this.transform.position = hudElementPosition;	
	}
}
