/*
 * Keeps the element over a game object. On each Reset and ApplyHudElementEffects it converts the
 * object's world x and y into the relativeElementPosition that SetPosition needs for the current
 * alignment, then rebuilds the click quad. SetScale is emptied, so the element keeps its authored
 * size.
 */
using UnityEngine;

public class VD_HudElementFollowGameObject : VD_HudElement {

	public GameObject gameobjectToControl;
	
	//===========================================
	public override void Reset () {
        base.Reset();
        FollowGameObject();
    }	

	//===========================================
	protected override void SetScale(){
		// do not resize the hud element, instead move it
    }

	//===========================================
	public override void ApplyHudElementEffects() {
        base.ApplyHudElementEffects();

        FollowGameObject();
    }

	//===========================================
	protected virtual void FollowGameObject() {
		// Does nothing when no object is set, which leaves the last relative position in place.
		if (gameobjectToControl != null) {
			relativeElementPosition = GetHudPositionFromGameObject();
			SetClickQuad();
		}
	}
	
	//===========================================
	protected Vector3 GetHudPositionFromGameObject() {

        // Converts to HUD space first, then undoes SetPosition's corner shift for the alignment.
        // Example Center: object at (3, 2), camera at (0, 0) and half size (8, 4.5) give (11,
        // 6.5), then (3, 2), which puts the element's centre on the object. The returned Vector2
        // becomes a Vector3 with z 0.
        Vector2 rPosition = new Vector2(gameobjectToControl.transform.position.x - hudManager.GetHudCamera().transform.position.x + hudManager.halfHudSize.x,
                                        gameobjectToControl.transform.position.y - hudManager.GetHudCamera().transform.position.y + hudManager.halfHudSize.y);

        switch (alignment) { 
            case HudAlignment.TopLeft:
                rPosition.x = rPosition.x - positionOffsetX - clickQuadOffsetLeft - transform.localScale.x * 0.5f;
                rPosition.y = rPosition.y + positionOffsetY + clickQuadOffsetTop - hudManager.hudSize.y + transform.localScale.y * 0.5f;
                break;
            case HudAlignment.TopRight:
                rPosition.x = rPosition.x + positionOffsetX + clickQuadOffsetRight - hudManager.hudSize.x + transform.localScale.x * 0.5f;
                rPosition.y = rPosition.y + positionOffsetY + clickQuadOffsetTop - hudManager.hudSize.y + transform.localScale.y * 0.5f;
                break;
            case HudAlignment.BottomLeft:		
                rPosition.x = rPosition.x - positionOffsetX - clickQuadOffsetLeft - transform.localScale.x * 0.5f;
                rPosition.y = rPosition.y - positionOffsetY - clickQuadOffsetBottom - transform.localScale.y * 0.5f;
                break;
            case HudAlignment.BottomRight:
                rPosition.x = rPosition.x + positionOffsetX + clickQuadOffsetRight - hudManager.hudSize.x + transform.localScale.x * 0.5f;
                rPosition.y = rPosition.y - positionOffsetY - clickQuadOffsetBottom - transform.localScale.y * 0.5f;
                break;
            case HudAlignment.Center:
                rPosition.x = rPosition.x - hudManager.halfHudSize.x;
                rPosition.y = rPosition.y - hudManager.halfHudSize.y;
                break;
            default:
                break;
        }

        return rPosition;
    }
}
