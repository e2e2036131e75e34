/*
 * Keeps one collision record per side (floor, roof, left, right), each holding a list of object
 * collisions and a terrain collision flag, and answers queries or resets across all four.
 * Initialize must run before any other method, because the four fields stay null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_CollisionsInfo 
{
	public VD_CollisionDirection Floor;
	public VD_CollisionDirection Roof;
	public VD_CollisionDirection Left;
	public VD_CollisionDirection Right;

	
	public VD_CollisionsInfo()
	{

	}

	/// <summary>
	/// Each call builds new records with empty lists, so any earlier records and their contents are
	/// discarded.
	/// </summary>
	public void Initialize()
	{
		Floor = new VD_CollisionDirection();
		Floor.direction = Direction.Floor;
		Floor.collisionsWithObjects = new List<VD_Collision>();
		
		Roof = new VD_CollisionDirection();
		Roof.direction = Direction.Roof;
		Roof.collisionsWithObjects = new List<VD_Collision>();
		
		Left = new VD_CollisionDirection();
		Left.direction = Direction.Left;
		Left.collisionsWithObjects = new List<VD_Collision>();
		
		Right = new VD_CollisionDirection();
		Right.direction = Direction.Right;
		Right.collisionsWithObjects = new List<VD_Collision>();
	}

	/// <summary>
	/// Any Direction value other than the four sides gives null.
	/// </summary>
	public VD_CollisionDirection GetCollisionDirection(Direction d)
	{
		switch(d)
		{
			case Direction.Floor:
				return Floor;

			case Direction.Roof:
				return Roof;

			case Direction.Left:
				return Left;

			case Direction.Right:
				return Right;

			default:
				return null;
		};
	}

	public bool HasAnyCollision()
	{
		return (Roof.HasCollided() || Left.HasCollided() || Right.HasCollided() || Floor.HasCollided());
	}

	/// <summary>
	/// Looks only at the object lists, so a terrain-only collision returns false here.
	/// </summary>
	public bool HasCollisionsWithObjects()
	{
		return (Roof.collisionsWithObjects.Count > 0 || Left.collisionsWithObjects.Count > 0 || Right.collisionsWithObjects.Count > 0 || Floor.collisionsWithObjects.Count > 0);
	}

	public void ResetCollisionsWithObjects()
	{
		Floor.collisionsWithObjects.Clear();
		Roof.collisionsWithObjects.Clear();
		Left.collisionsWithObjects.Clear();
		Right.collisionsWithObjects.Clear();
	}

	/// <summary>
	/// Clears only the terrain flag of one side and leaves its object list as it is.
	/// </summary>
	public void ResetCollisionsWithTerrain(Direction d)
	{
		GetCollisionDirection(d).collisionWithTerrain.hasCollided = false;
	}

	public void ResetAllCollisions()
	{
		ResetCollisionsWithObjects();
		ResetCollisionsWithTerrain(Direction.Floor);
		ResetCollisionsWithTerrain(Direction.Roof);
		ResetCollisionsWithTerrain(Direction.Left);
		ResetCollisionsWithTerrain(Direction.Right);
	}
}
