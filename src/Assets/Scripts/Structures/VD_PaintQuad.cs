/*
 * Holds one quad's placement, texture coordinates, color and animation fields as a plain struct.
 */
using UnityEngine;

public struct VD_PaintQuad
{
	public float minX;

	public float minY;

	public float w;

	public float h;

	/// <summary>
	/// Texture coordinates are stored as min and max corners, while position uses a min corner plus
	/// w and h.
	/// </summary>
	public float minU;

	public float minV;

	public float maxU;

	public float maxV;

	public bool newPack;

	public bool doRecentVertexAnimation;

	public Vector3 packCenter;

	public Transform removingQuadTransform;

	public float removingQuadStartingZ;

	public TerrainColor color;
}
