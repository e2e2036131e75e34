using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
public class VD_HudElementTexturedWOScale : VD_HudHideByMoving {
	
	// This class has no scale or rotation!
	//===========================================
	protected override void SetScale(){}
	/// <summary>
	/// Without this, the base SetRotation would reorient the element to the camera every
	/// LateUpdate.
	/// </summary>
	protected override void SetRotation() {}
}
