// Small replacement for the SpriteManager 2 package: SpriteRoot, a quad of width x height around offset,
// written to the object's MeshFilter mesh with the texture coordinates of the frame shown.
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Vector3 offset;
	// Shows the frames flipped left to right.
	public bool mirrored;

	// Texture coordinates of the frame shown.
	protected Rect uvs;

	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
		UpdateQuad();
	}

	protected void UpdateQuad()
	{
		float left = offset.x - width * 0.5f;
		float right = offset.x + width * 0.5f;
		float bottom = offset.y - height * 0.5f;
		float top = offset.y + height * 0.5f;
		float uLeft = mirrored ? uvs.x + uvs.width : uvs.x;
		float uRight = mirrored ? uvs.x : uvs.x + uvs.width;

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.vertices = new Vector3[] { new Vector3(left, top, offset.z), new Vector3(left, bottom, offset.z), new Vector3(right, bottom, offset.z), new Vector3(right, top, offset.z) };
		mesh.uv = new Vector2[] { new Vector2(uLeft, uvs.y + uvs.height), new Vector2(uLeft, uvs.y), new Vector2(uRight, uvs.y), new Vector2(uRight, uvs.y + uvs.height) };
		mesh.triangles = new int[] { 0, 3, 1, 3, 2, 1 };
	}
}
