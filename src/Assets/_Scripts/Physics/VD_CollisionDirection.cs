/*
 * Collects the collisions found along one direction. Terrain hits keep only the latest one, object
 * hits are all kept in a list, and each recorded hit is stamped with this direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_CollisionDirection
{	
	public Direction direction;
	public VD_Collision collisionWithTerrain;
	public List<VD_Collision> collisionsWithObjects = new List<VD_Collision>();
	
	public bool HasCollided()
	{
		// True if any object was hit, or if the stored terrain hit is marked as collided and its
		// color is not White; a White terrain hit alone does not count.
		return collisionsWithObjects.Count>0 || (collisionWithTerrain.hasCollided && collisionWithTerrain.collisionColor!=TerrainColor.White);
	}
	
	public VD_Collision AddCollision(TerrainColor collisionColor)
	{
		return AddCollision(collisionColor, null);		
	}
	public VD_Collision AddCollision(TerrainColor collisionColor,VD_Physics otherObject)
	{
		return AddCollision(collisionColor,otherObject,0f,0);
	}
	
	public VD_Collision AddCollision(TerrainColor collisionColor,VD_Physics otherObject,float paramF,int paramI)
	{
		VD_Collision col=new VD_Collision();
		
		col.collisionColor=collisionColor;
		col.otherObject=otherObject;
		col.paramF=paramF;
		col.paramI=paramI;
		col.direction=direction;
		col.hasCollided=true;
		
		// Object-colored hits accumulate, while any other color overwrites the previous terrain
		// hit.
		if(collisionColor==TerrainColor.Object)
			collisionsWithObjects.Add(col);
		else
			collisionWithTerrain=col;
		
		return col;
	}
	
}
