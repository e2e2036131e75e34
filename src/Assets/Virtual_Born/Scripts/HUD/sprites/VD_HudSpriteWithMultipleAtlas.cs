/*
 * HUD element drawn by a VD_GraphicsSpriteWithMultipleAtlas. It faces the HUD camera at unit scale
 * and is placed by alignment from the camera position and the sprite's size. Its click quad comes
 * from that size plus the click offsets. While the element is added, Update switches the sprite
 * from initialAnimation to idleAnimation once the intro has finished.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_HudSpriteWithMultipleAtlas : VD_HudElement {
	
    protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	
    /// <summary>
    /// Animation name that Update waits to finish before switching to idleAnimation.
    /// </summary>
    public string initialAnimation = "Intro";
    public string idleAnimation = "Idle";
    
	public override void Initialize() {
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.Initialize();
		// Drawing is done by the sprite component, so this renderer is turned off.
		renderer.enabled = false;
		base.Initialize();
	}
	
	protected override void SetRotation() {
		transform.rotation = hudManager.GetHudCamera().transform.rotation;
		transform.Rotate(Vector3.zero);
	}
	
	protected override void SetScale() {
		transform.localScale = Vector3.one;
	}
	
	public override void OnAddedToHudManager() {
		sprite.Enable();
	}
	
	public override void OnRemovedFromHudManager() {
		sprite.Disable();
	}
	
	protected override void SetPosition() {
		Vector3 position = transform.position;
		
        position = hudManager.GetHudCamera().transform.position;
		
        switch(alignment) {
            case HudAlignment.TopLeft:
			// Each corner case centers the sprite half its size in from the HUD edge, then moves
			// it further in by the offsets; Center adds nothing and leaves the camera position.
			position.x += sprite.GetWidth() * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			position.y += -sprite.GetHeight() * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
            case HudAlignment.TopRight:
			position.x += -sprite.GetWidth() * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
			position.y += -sprite.GetHeight() * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
            case HudAlignment.BottomLeft:
			position.x += sprite.GetWidth() * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			position.y += sprite.GetHeight() * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
            case HudAlignment.BottomRight:
			position.x += -sprite.GetWidth() * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
			position.y += sprite.GetHeight() * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
            case HudAlignment.Center:
			break;
		}
		
		
		position.z = hudManager.hudZposition + zOrder;
		
        // relativeElementPosition is added after the alignment and z are set, so it offsets every
        // case, including Center.
        position += relativeElementPosition;
		
		transform.position = position;
	}  
	
	protected override void SetClickQuad() {
		Vector3 newClickPosition = transform.position - hudManager.GetHudCamera().transform.position;
        newClickPosition.z = hudManager.hudZposition + zOrder;
        
        // Adds half the HUD size so positions are measured from the HUD's bottom-left instead of
        // the camera center.
        newClickPosition.x += hudManager.halfHudSize.x;
        newClickPosition.y += hudManager.halfHudSize.y;
        
        newClickPosition.x += clickQuadOffsetLeft * 0.5f;
        newClickPosition.y += clickQuadOffsetTop * 0.5f;
        newClickPosition.x -= clickQuadOffsetRight * 0.5f;
        newClickPosition.y -= clickQuadOffsetBottom * 0.5f;
        quad = new VD_Quad(newClickPosition, sprite.GetWidth() + clickQuadOffsetLeft + clickQuadOffsetRight, sprite.GetHeight() + clickQuadOffsetBottom + clickQuadOffsetTop);
    }
	
	public override void Show() {
        /// hud state
		sprite.Enable();
		base.Show();
	}
	
	public override void Hide() {
		sprite.Disable();
		base.Hide();
	}
	
    public override void Update () {
        base.Update();
        
        // This is checked each frame; comparing the animation name keeps it from firing again once
        // the idle animation is running.
        if(isAddedToHudManager && sprite.IsAnimationDone() && sprite.GetCurrentAnimation().CompareTo(initialAnimation) == 0) {
			sprite.SetAnimation(idleAnimation);
		}
    }
    
}
