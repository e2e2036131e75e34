/*
 * Contract for a mesh bound to a sprite that exposes its texture, material, vertices and UVs, and
 * updates or hides them.
 */
using UnityEngine;

public interface ISpriteMesh
{
	SpriteRoot sprite { set; get; }
	
	Texture	texture	{ get; }
	
	Material material { get; }
	
	Vector3[] vertices { get; }
	
	Vector2[] uvs { get; }
	
	void Init();
	
	void UpdateVerts();
	
	void UpdateUVs();
	
	void UpdateColors( Color color );
	
	void Hide( bool tf );
	
	bool IsHidden();
}
