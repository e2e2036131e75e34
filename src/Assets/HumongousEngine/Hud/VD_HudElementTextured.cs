/*
 * Sizes and places the element from its mesh bounds rather than its transform scale. Initialize
 * measures the shared mesh and keeps the renderer off until the manager adds the element.
 * SetPosition and SetClickQuad use meshDimensions for the corner shift and the quad size, and Show
 * and Hide also switch the renderer.
 */
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
public class VD_HudElementTextured : VD_HudElement {

	// MESH DIMENSIONS
	protected Vector2 meshDimensions;
	public bool fixedScale = true;

	//===========================================
	public override void Initialize () {
		// Must come before base.Initialize, whose CalculateTransforms reaches SetPosition and
		// SetClickQuad, which both read meshDimensions.
		meshDimensions = CalculateMeshDimensions();
		renderer.enabled = false;
		base.Initialize();
	}

	//===========================================
	protected override void SetScale(){
		if (fixedScale) {
			// At scale one, the mesh bounds match the drawn size; meshDimensions itself never
			// reflects the scale.
			transform.localScale = Vector3.one;
		}
	}

	//===========================================
	public override void OnAddedToHudManager() {
		renderer.enabled = true;
	}

	//===========================================
	public override void OnRemovedFromHudManager() {
		renderer.enabled = false;
	}

	//===========================================
	protected override void SetPosition(){
		Vector3 localPos = transform.position;

		localPos = hudManager.GetHudCamera().transform.position;

		switch (alignment) {
		case HudAlignment.TopLeft:
			localPos.x += meshDimensions.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			localPos.y += - meshDimensions.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
		case HudAlignment.TopRight:
			localPos.x += - meshDimensions.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
			localPos.y += -meshDimensions.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;
		case HudAlignment.BottomLeft:
			localPos.x += meshDimensions.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			localPos.y += meshDimensions.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
		case HudAlignment.BottomRight:
			localPos.x += - meshDimensions.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
			localPos.y += meshDimensions.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;
		case HudAlignment.Center:
			break;
		default:
			break;
		}

		localPos.z = hudManager.hudZposition + zOrder;

		localPos += relativeElementPosition;

		localPos = AddAttachToScreenOffset(localPos);

		transform.position = localPos;

	}

	//===========================================
	protected override void SetClickQuad(){
		
		// Transform to hud space
		Vector3 newPos =  transform.position - hudManager.GetHudCamera().transform.position;
		
		newPos.z = hudManager.hudZposition + zOrder;
		
		newPos.x += hudManager.halfHudSize.x;
		newPos.y += hudManager.halfHudSize.y;
		
		newPos.x += clickQuadOffsetLeft * 0.5f;
		newPos.y += clickQuadOffsetTop * 0.5f;
		newPos.x -= clickQuadOffsetRight * 0.5f;
		newPos.y -= clickQuadOffsetBottom * 0.5f;
		
		quad = new VD_Quad(newPos, meshDimensions.x + clickQuadOffsetLeft + clickQuadOffsetRight, meshDimensions.y + clickQuadOffsetBottom + clickQuadOffsetTop);
		
	}

	//===========================================
	protected virtual Vector2 CalculateMeshDimensions () {
		
		Vector2 singleResult = Vector2.zero;
		Mesh m = GetComponent<MeshFilter>().sharedMesh;
		
		if (m != null){
			// Returns the width and height of the local mesh bounds, or zero when there is no
			// mesh, in which case the click quad is just the offsets.
			singleResult.x = Mathf.Abs(m.bounds.min.x - m.bounds.max.x);
			singleResult.y = Mathf.Abs(m.bounds.min.y - m.bounds.max.y);
		}

		return singleResult;
	}

	//===========================================
	public override void Show() {	
		renderer.enabled = true;		
		base.Show();
	}

	//===========================================
	public override void Hide() {
		renderer.enabled = false;
		base.Hide();
	}
}
