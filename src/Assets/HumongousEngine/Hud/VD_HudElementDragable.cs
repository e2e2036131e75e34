/*
 * Drags the element together with an optional game object. While the element is activated,
 * DoOnClickEvents moves it so the grabbed point stays under the finger, and ApplyHudElementEffects
 * copies its x and y onto the object. While not activated, it follows the object as its parent
 * class does. Grab and release callbacks fire on state changes tracked from frame to frame.
 */
using UnityEngine;

public class VD_HudElementDragable : VD_HudElementFollowGameObject {

    private bool wasActivatedLastFrame = false;
    private Vector2 initialClickRelativePosition;

    private bool grabbed = false;
    
	public override void Initialize () {
	    base.Initialize();
	}
	
	public override void Reset () {
        base.Reset();
        wasActivatedLastFrame = false;
        grabbed = false;
    }

    //===========================================
    protected override void FollowGameObject(){

        // Only if the element is not being dragged...
        if (!isElementActivated()) {
            base.FollowGameObject();
        }
    }

	//===========================================
    protected override void DoOnClickEvents(float x, float y) {

        // On the first read of a press, records where inside the quad the finger landed, so the
        // element does not jump to put its origin under the finger. Base DoClick stores
        // relativeClickPosition before calling this method.
        if (isActivated && !wasActivated) {
            initialClickRelativePosition = relativeClickPosition;
        }

        relativeElementPosition = GetPositionFromRelativePosition(new Vector2(x, y));
		SetClickQuad();
        // Keeps the element active even after the finger leaves the quad, because base DoClick
        // also calls this method when wasActivated is set.
        isActivated = true;
    }

	//===========================================
    public override void ApplyHudElementEffects() {

		//---------------------------
        // MOVE THE REAL OBJECT IF ACTIVATED - MUST BE USED BY LOGIC for non moved..: VD_Unit
		if (isElementActivated()) {
			if (gameobjectToControl != null) {
				// Z keeps the object's own depth; only x and y follow the element.
				gameobjectToControl.transform.position = new Vector3(transform.position.x, transform.position.y, gameobjectToControl.transform.position.z);
			}
		}

        base.ApplyHudElementEffects();

		//---------------------------
        // MOVE HUD ELEMENT IF IT TAKEN OUT...
        if (isElementActivated()) {

            if (gameobjectToControl != null) {
                SetPosition();
            }

            if (!wasActivatedLastFrame) {
                OnGrabGameObject();
            }
        } else {

            // grabbed is set only in OnGrabGameObject, so an override that skips the base call
            // means OnReleaseGameObject never runs.
            if (grabbed) {
                grabbed = false;
                OnReleaseGameObject();
            }
        }

        // The press-up read also counts as active, so a new press in the very next read does not
        // fire OnGrabGameObject again.
        wasActivatedLastFrame = isElementActivated() || isElementPressUp();
	}

    //===========================================
    Vector3 GetPositionFromRelativePosition(Vector2 newRelativePosition) {

        switch (alignment) {
            case HudAlignment.TopLeft:
                newRelativePosition.x = newRelativePosition.x - positionOffsetX - clickQuadOffsetLeft - transform.localScale.x * initialClickRelativePosition.x;
                newRelativePosition.y = newRelativePosition.y + positionOffsetY + clickQuadOffsetTop + transform.localScale.y * (1 - initialClickRelativePosition.y) - hudManager.hudSize.y;
                break;
            case HudAlignment.TopRight:
                newRelativePosition.x = newRelativePosition.x + positionOffsetX + clickQuadOffsetRight + transform.localScale.x * (1 - initialClickRelativePosition.x) - hudManager.hudSize.x;
                newRelativePosition.y = newRelativePosition.y + positionOffsetY + clickQuadOffsetTop + transform.localScale.y * (1 - initialClickRelativePosition.y) - hudManager.hudSize.y;
                break;
            case HudAlignment.BottomLeft:		
                newRelativePosition.x = newRelativePosition.x - positionOffsetX - clickQuadOffsetLeft - transform.localScale.x * initialClickRelativePosition.x;
                newRelativePosition.y = newRelativePosition.y - positionOffsetY - clickQuadOffsetBottom - transform.localScale.y * initialClickRelativePosition.y;
                break;
            case HudAlignment.BottomRight:
                newRelativePosition.x = newRelativePosition.x + positionOffsetX + clickQuadOffsetRight + transform.localScale.x * (1 - initialClickRelativePosition.x) - hudManager.hudSize.x;
                newRelativePosition.y = newRelativePosition.y - positionOffsetY - clickQuadOffsetBottom - transform.localScale.y * initialClickRelativePosition.y;
                break;
            case HudAlignment.Center:
                newRelativePosition.x = newRelativePosition.x - hudManager.halfHudSize.x + transform.localScale.x * (0.5f - initialClickRelativePosition.x);
                newRelativePosition.y = newRelativePosition.y - hudManager.halfHudSize.y + transform.localScale.y * (0.5f - initialClickRelativePosition.y);
                break;
            default:
                break;
        }

        return newRelativePosition;
    }

    //===========================================
    public virtual void OnGrabGameObject() {
        grabbed = true;
    }

	//===========================================
    public virtual void OnReleaseGameObject() {
        if (gameobjectToControl != null) {
            SetPosition();
            // Move the target object
            gameobjectToControl.transform.position = new Vector3(transform.position.x, transform.position.y, gameobjectToControl.transform.position.z);
        }
    }
}
