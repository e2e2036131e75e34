using UnityEngine;
using System.Collections.Generic;

// This script is created to be able to paint electricity when transfering energy between platforms. 
public class VD_PaintElectricity : VD_Paint 
{
	/// <summary>
	/// Found once in Initialize and used to look up each path point's terrain by id.
	/// </summary>
	protected VD_PhysicsManager physicsManager;         // we need to get the current physics manager we're using.
	
	protected List<GameObject> lightPoints;             // a list of light points.
	
	public Vector3 lastPaint;                           // the last position painted, the electricity between two points is drawn from here to the new target position.
	
	// we need to set the quad size and position randomize for the electricity!
	public float quadSize = 20.0f;                      
	public float quadPositionRandomize = 2.0f;

	public void Initialize()
	{
		// clear the mesh in the start.
		GetComponent<MeshFilter>().mesh.Clear();

		// find the physicsmanager at the moment.
		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager; 

		// find the brush manager.
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		
		// call the base class initialize function, set the color as always red!.
		Initialize(TerrainColor.Red, GetInstanceID(), brushManager.removingDistance);
		
		// initialize the light point list.
		lightPoints = new List<GameObject>();

		// make the electricity visible.
		renderer.enabled = true;
	}
	
	// Set path for the electricity itself.
	public void SetElectricityPath(ref List<TerrainPosition> path, Vector3 recieverPos, Vector3 generatorPos, float zElectricityPosition)
	{
		// Every point of path becomes quads in this one mesh; path is passed by ref and emptied
		// once the mesh is updated.
		int i;
		// -1 makes the first point always look up its terrain, as long as no terrain reports id
		// -1.
		int lastTerrainId = -1;
		float finalX;
		float finalY;
		float addToZ = 0.0f;

		// The terrain is reused for consecutive points with the same terrain id and only looked up
		// again when the id changes.
		VD_Terrain terrain = null;

		for(i = 0; i < path.Count; i++)
		{
			// get the terrain we're using.
			if(path[i].reader.GetTerrainId() != lastTerrainId)
			{
				terrain = physicsManager.GetLevelTerrain(path[i].reader.GetTerrainId());
			}

			finalX = terrain.CalculateTerrainX(path[i].x);
			finalY = terrain.CalculateTerrainH(path[i].y);

			// Shift by half quadSize so the quad is centred on the point, e.g. point (100, 50)
			// with quadSize 20 gives corner (90, 40).
			float middleX = finalX - (quadSize) * 0.5f;
			float middleY = finalY - (quadSize) * 0.5f;

			// Jitter of up to half of quadPositionRandomize each way; with 2.0 each axis moves by
			// at most 1.
			middleX += (Random.value - 0.5f) * quadPositionRandomize;
			middleY += (Random.value - 0.5f) * quadPositionRandomize;

			// add the main quad to the electricity, this is at the middle of the electricity, and creates height.
			AddQuad(false, false, null,middleX, middleY, zElectricityPosition + addToZ, quadSize, quadSize, 0.0f,  0.0f, 1.0f, 1.0f, i == 0);

			// The bend quad sits halfway between this quad's corner and lastPaint with ±0.5
			// jitter, so it needs a previous point and is skipped on the first.
			if (i > 0)
			{
				// we need to add a smaller quad between the previous main quad and the new main quad, so it creates a slight bend in the 
				// electricity.
				AddQuad(false, false, null, middleX - (middleX - lastPaint.x) * 0.5f + Random.Range(-0.5f, 0.5f), middleY - (middleY - lastPaint.y) * 0.5f + Random.Range(-0.5f, 0.5f), zElectricityPosition + addToZ, quadSize, quadSize, 0.0f,  0.0f, 1.0f, 1.0f, i == 0);
			}

			// should only add these code when we're at the beginning.
			if (i == 0)
			{
				// Two quads at 30% and 70% of the way from the first point toward the receiver
				// fill the gap to it, e.g. point x 0 and receiver x 100 put them near 30 and 70.
				AddQuad(false, false, null, finalX - (finalX - recieverPos.x) * 0.3f - (quadSize) * 0.5f, finalY - (finalY - recieverPos.y) * 0.3f - (quadSize) * 0.5f, 
				        zElectricityPosition + addToZ, quadSize, quadSize, 0.0f,  0.0f, 1.0f, 1.0f, i == 0);

				AddQuad(false, false, null, finalX - (finalX - recieverPos.x) * 0.7f - (quadSize) * 0.5f, finalY - (finalY - recieverPos.y) * 0.7f - (quadSize) * 0.5f, 
				        zElectricityPosition + addToZ, quadSize, quadSize, 0.0f,  0.0f, 1.0f, 1.0f, i == 0);
			}

			// should only add these code when we're at the end.
			if (i == path.Count - 1)
			{
				// Same bridge from the last point toward the generator; a single-point path gets
				// both bridges.
				AddQuad(false, false, null, finalX - (finalX - generatorPos.x) * 0.3f - (quadSize) * 0.5f, finalY - (finalY - generatorPos.y) * 0.3f - (quadSize) * 0.5f,
				        zElectricityPosition + addToZ, quadSize, quadSize, 0.0f,  0.0f, 1.0f, 1.0f, i == 0);

				AddQuad(false, false, null, finalX - (finalX - generatorPos.x) * 0.7f - (quadSize) * 0.5f, finalY - (finalY - generatorPos.y) * 0.7f - (quadSize) * 0.5f,
				        zElectricityPosition + addToZ, quadSize, quadSize, 0.0f,  0.0f, 1.0f, 1.0f, i == 0);
			}

			// Saved after this point is drawn, so the next point compares against it.
			lastTerrainId = path[i].reader.GetTerrainId();

			// why i'm doing this? Because sometimes the electricity is painted inside muliple wood planks, so some part of the electricity is behind other part, but other part is in front of the wood plank, so it looks broken up
			// so to fix this, we need to add an small extra Z position to every new electricity we paint to fix this.
			addToZ += 0.00001f;

			// we need to set the last paint position.
			lastPaint = new Vector3(middleX, middleY, zElectricityPosition + addToZ);
		}
		
		// update the mesh.
		UpdateMesh();

		// clear the path we used.
		path.Clear();
    }
	
	// set the layer of the electricity for the mask locking.
	protected override void SetLayer(bool removeQuadWhenAdded, ref float z)
	{
		// The parameters are ignored; electricity always goes on the Default layer.
		gameObject.layer = LayerMask.NameToLayer("Default");
	}

	// are any of the current vertexes painted are inside this quad?
	private bool IsAnyPaintedPointInsideQuad(VD_Quad quad, int i)
	{
		// i must be the first of a quad's six indices; with the 1,3,2,3,1,0 order of
		// VD_PaintGeometry, offsets 0, 1, 2 and 5 reach all four corners.
		bool inside = quad.IsPointInsideQuad(verticesList[trianglesList[i]]);
		if (inside) 
		{
			return true;
		} 

		inside = quad.IsPointInsideQuad(verticesList[trianglesList[i + 1]]);
		if (inside)
		{
			return true;
		}

		inside = quad.IsPointInsideQuad(verticesList[trianglesList[i + 2]]);
		if (inside)
		{
			return true;
		}

		inside = quad.IsPointInsideQuad(verticesList[trianglesList[i + 5]]);
		if (inside)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks if path has been disconnected and delete everything is it has. It would check if the player interacted with a non-yellow quad.
	/// This function will delete everything if the points are outside of the box.
	/// </summary>
	/// <returns><c>true</c>, if electricity has been disconnected, <c>false</c> otherwise.</returns>
	/// <param name="nonYellowQuad">Non-yellow quad.</param>
	public bool CheckIfPathHasBeenDisconnectedOutside(VD_Quad nonYellowQuad)
	{
		int i;
		bool disconnected = false;

		// i is divided by six because each quad has 6 triangle indexes.
		for(i = 0; i < trianglesList.Count && !disconnected; i += 6)
		{
			// The first quad with no corner inside nonYellowQuad clears all geometry and lights
			// and ends the loop; an empty mesh returns false.
			if (!IsAnyPaintedPointInsideQuad(nonYellowQuad, i))
			{
				ClearGeometry();

				LightPointsClear();
				
				disconnected = true;
			}
		}

		return disconnected;
	}

	/// <summary>
	/// Checks if path has been disconnected and delete everything is it has. It would check if the player interacted with a non-yellow quad.
	/// It would delete everything if the points are inside of the box.
	/// </summary>
	/// <returns><c>true</c>, if path has been disconnected, <c>false</c> otherwise.</returns>
	/// <param name="nonYellowQuad">Non-yellow quad.</param>
	public bool CheckIfPathHasBeenDisconnected(VD_Quad nonYellowQuad)
	{
		int i;
		bool disconnected = false;
		
		// i is divided by six because each quad has 6 triangle indexes.
		for(i = 0; i < trianglesList.Count && !disconnected; i += 6)
		{
			// The first quad with any corner inside nonYellowQuad clears everything; an empty mesh
			// returns false.
			if (IsAnyPaintedPointInsideQuad(nonYellowQuad, i))
			{
				ClearGeometry();

				LightPointsClear();
				
				disconnected = true;
			}
		}

		return disconnected;
	}

	// clean the light points.
	public void LightPointsClear()
	{
		// destroy the instances we created.
		for(int i = 0; i < lightPoints.Count; i++)
		{
			// Destroy takes effect at the end of the frame, so the list is cleared here rather
			// than relying on the objects vanishing.
			Destroy(lightPoints[i]);
		}
		
		// clear the array after.
		lightPoints.Clear();
	}
}
