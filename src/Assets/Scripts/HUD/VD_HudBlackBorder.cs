/*
 * Puts a textured border on the "HudBorder" layer and positions it from the HUD camera's position
 * rather than its own. Each corner alignment sets the border so its outer edge meets the HUD edge,
 * with offsets applied inward. Center keeps the camera's x and y.
 */
using UnityEngine;

public class VD_HudBlackBorder : VD_HudElementTextured 
{
	#region initialize
	public override void Initialize()
	{
		base.Initialize();
		
		gameObject.layer = LayerMask.NameToLayer("HudBorder");
	}	
	#endregion

	#region set position
	protected override void SetPosition()
	{
		Vector3 newPosition = transform.position;
		newPosition = hudManager.GetHudCamera().transform.position;
		
		switch (alignment)
		{
			case HudAlignment.TopLeft:
				// For TopLeft with scale.x 2, halfHudSize.x 10 and positionOffsetX 1, x becomes
				// camera x + 1 - 10 + 1, which is camera x - 8.
				newPosition.x += transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
				newPosition.y += -transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
			
			case HudAlignment.TopRight:
				newPosition.x += -transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
				newPosition.y += -transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
			
			case HudAlignment.BottomLeft:
				newPosition.x += transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
				newPosition.y += transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
			
			case HudAlignment.BottomRight:
				newPosition.x += -transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
				newPosition.y += transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
			
			case HudAlignment.Center:
			break;
		}
		
		// Depth comes from the HUD plane plus zOrder, replacing the camera's z. The relative and
		// attach-to-screen offsets are added after that.
		newPosition.z = hudManager.hudZposition + zOrder;
		newPosition += relativeElementPosition;
		newPosition = AddAttachToScreenOffset(newPosition);
		
		transform.position = newPosition;
	}
	#endregion
}
