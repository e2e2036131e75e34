using UnityEngine;

// This script is only used to make the virtual quad the player see when resolving the areas.
public class VD_PaintGeometry 
{
	// We're going to save our vertices geometries that is the same for all the objects, this save a lot of time, because calculating vertices after can be expensive.
	private Mesh basicGeometry;
	
	public Vector3[] vertices;           
	public Vector2[] uv;
	public int[] triangles;
	
	public float minUcoord = 0.0F;      
	public float minVcoord = 0.0F;
	public float maxUcoord = 1.0F;
	public float maxVcoord = 1.0F;
	/// <summary>
	/// Defaults give a 1 by 1 quad from (-1, -1) to (0, 0).
	/// </summary>
	public float w = 1.0F, h = 1.0F; 
	public float minX = -1.0f;          
	public float minY = -1.0f;

	public void Initialize()
	{
		basicGeometry = new Mesh();

		vertices = new Vector3[4];	   
		uv = new Vector2[4];
		triangles = new int[6];
		
		// Fill texture coords
		maxUcoord = 1.0F;
		maxVcoord = 1.0F;
		minUcoord = 0.0F;
		minVcoord = 0.0F;
		
		// Fill triangles
		triangles[0] = 1;
		triangles[1] = 3;
		triangles[2] = 2;
		
		triangles[3] = 3;
		triangles[4] = 1;
		triangles[5] = 0;
		
		// Populate the vertices array
		UpdateGeometry();
	}
	
	/// <summary>
	/// Must run after any change to the position, size or uv fields, and only after Initialize has
	/// created the arrays.
	/// </summary>
	public void UpdateGeometry()
	{
		vertices[0] = new Vector3(minX,        minY,           0.0f);
		vertices[1] = new Vector3(minX + w,    minY,           0.0f);
		vertices[2] = new Vector3(minX + w,    minY + h,       0.0f);
		vertices[3] = new Vector3(minX,        minY + h,       0.0f);
		
		uv[0] = new Vector2(minUcoord, minVcoord);
		uv[1] = new Vector2(maxUcoord, minVcoord);
		uv[2] = new Vector2(maxUcoord, maxVcoord);
		uv[3] = new Vector2(minUcoord, maxVcoord);
		
		basicGeometry.vertices = vertices;
		basicGeometry.uv = uv;
		basicGeometry.triangles = triangles;
	}
	
	// This function is used to return and draw the Mesh, so imagine that we don't create new geometric information, we just draw the same mesh multiple times and save all this vertex data.
	public Mesh GetBasicGeometry()
	{
		return basicGeometry;
	}
}
