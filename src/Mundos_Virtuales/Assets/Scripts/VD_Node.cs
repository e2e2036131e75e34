using UnityEngine;

/// <summary>
/// Patrol waypoint. VD_Patrol reads only its transform; these fields only size and colour the
/// gizmo.
/// </summary>
public class VD_Node : MonoBehaviour {

	/// <summary>
	/// The size of the sphere debug.
	/// </summary>
	public int sphereRadius = 10;
	/// <summary>
	/// The color of the gizmos.
	/// </summary>
	public Color gizmosColor = Color.cyan;
}
