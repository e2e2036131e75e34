/*
 * Bundles the fields of one collision result into a struct; a default instance has hasCollided and
 * resolved false.
 */
using UnityEngine;

public struct VD_Collision
{
	public bool hasCollided;

	public TerrainColor collisionColor;

	public VD_Physics otherObject;

	public Direction direction;

	public float paramF;

	public int paramI;

	public bool resolved;
}
