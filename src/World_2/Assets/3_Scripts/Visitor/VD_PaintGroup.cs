using UnityEngine;
using System.Collections.Generic;

// This Script is only used to paint terrain, it is just a small wrapper with functions that are easier to use than checking all the paintings.
public class VD_PaintGroup
{
	// List of all the paints.
	private List<VD_Paint> paints;

	// A brushManager anyway to use here.
	private VD_BrushManager brushManager;

	// We need a reference to our terrain painter here because we're going to add the faces the this objects.
	private VD_TerrainPainter myPainter;

	// This is to keep track of the paint we currently are using.
	private int currentPaint;

	// The material to use in the group.
	private Material paintMaterial;

	// The mesh prefab we're going to instantiate.
	private Object paintPrefab;

	// Color of the terrain that is painted.
	private TerrainColor color;
	
	// To find out if we're inside the same pack. This is to erase the whole pack together instead of erasing single quads and not making sense.
	private int lastPackId;

	// This is to check if we just did some erasing, so we can do another check with resolved quads instead of single time.
	private bool justErasedAPainting;

	// The radium we use to check if the brush is inside the erasable area.
	private float removingDistance;

	// A custom layer for the paintings.
	private LayerMask paintLayer;

	// Initializing all the paints and creating an empty slot in the Initializing.
	public void Initialize(TerrainColor paintColor, Object p, Material mat, VD_TerrainPainter terrainPainter, VD_BrushManager bm, float removingDistanceRadium, LayerMask layer)
	{
		removingDistance = removingDistanceRadium;

		paintLayer = layer;
		
		color = paintColor;

		paintPrefab = p;

		paintMaterial = mat;

		myPainter = terrainPainter;

		brushManager = bm;
		
		paints = new List<VD_Paint>();
		
		DeletePaintings();
	}

	// know if the mesh is empty!
	public bool IsEmpty()
	{
		// A group with no paints counts as empty.
		for(int i = 0; i < paints.Count; i++)
		{
			if (!paints[i].IsEmpty())
			{
				return false;
			}
		}

		return true;
	}

	// Set the visibility for all the paints.
	public void SetVisible(bool visible)
	{
		for(int i = 0; i < paints.Count; i++)
		{
			paints[i].SetVisible(visible);
		}
	}

	// Clear all the geometry for all the paintings we have, this is used when we want to delete all existing paintings.
	public void DeletePaintings()
	{
		for(int i = 0; i < paints.Count; i++)
		{
			// Destroyed paints compare equal to null and are dropped; i-- keeps the element that
			// shifts into slot i from being skipped.
			if (paints[i] != null)
			{
				paints[i].ClearGeometry();
			}
			else
			{
				paints.RemoveAt(i);

				i--;
			}
		}
	}

	// Finds an empty slot or creates a new one that updates the brush id every time another pack is started to draw.
	public void FindEmptySlotOrCreateNewPaint(bool isBorder)
	{
		// The scan below stops one step past the empty slot it finds, which is why the reuse
		// branch uses i - 1.
		int i;
		
		// Empty slot or not?
		bool foundEmptySlot = false;

		// Copy of allBordersSortedByZ or allPaintingsSortedByZ so we can replaced border to border and paint to paint.
		List<VD_Paint> allThisTypePaintsSortedByZ;

		if (!isBorder)
		{
			// This is the painter's own list, so the removals and the add below change the
			// painter's draw order directly.
			allThisTypePaintsSortedByZ = myPainter.allPaintsSortedByZ;
		}
		else
		{
			allThisTypePaintsSortedByZ = myPainter.allBordersSortedByZ;
		}

		// Check if there is an slot empty.
		for(i = 0; i < paints.Count && !foundEmptySlot; foundEmptySlot = paints[i].IsEmpty(), i++);
		
		// If there is no an emptySlot creates a new one.
		if (!foundEmptySlot)
		{
			// Create a new instance of prefab paint.
			GameObject go = (GameObject)Object.Instantiate(paintPrefab);

			// Assign the custom layer to the paint.
			go.layer = (int) paintLayer;

			// Clear the mesh of that paint.
			go.GetComponent<MeshFilter>().mesh.Clear();
			
			// Add the created paint to the paint list.
			paints.Add(go.GetComponent<VD_Paint>());
			
			// Set this as the new current paint.
			currentPaint = paints.Count - 1;
			
			// Initialize the new paint.
			paints[currentPaint].Initialize(color, myPainter.GetNewId(), removingDistance);

			// Copy all the owner material.
			paints[currentPaint].GetComponent<MeshRenderer>().material = paintMaterial;
		}
		else
		{
			// Set the emptySlot as the new curernt paint.
			currentPaint = i - 1;

			// Delete all the other instances of this paint in all terrain painters list and add it as the lastone. This is how we draw what we pait last over all the paintings.
			for (i = 0; i < allThisTypePaintsSortedByZ.Count; i++)
			{
				// Is it the same id?
				if (allThisTypePaintsSortedByZ[i].GetId() == paints[currentPaint].GetId())
				{
					// Erase this one.
					allThisTypePaintsSortedByZ.RemoveAt(i);
				}
			}
		}
		
		// Add the current painting to the order list.
		allThisTypePaintsSortedByZ.Add(paints[currentPaint]);
	}

	// Returns true if the group needs a make a new mesh instance to draw because if this one has more objects than the permited.
	private bool CheckPaintCount()
	{
		// True on an empty list so the first pack makes a paint; the short-circuit keeps
		// paints[currentPaint] from being read when there are none.
		return paints.Count == 0 || paints[currentPaint].GetPaintCount() >= brushManager.maxPaintsPerObject;
	}
	
	// Paint the group adding parameters as UV and size.
	public void Paint(bool doRecentVertexAnimation, bool eraseAfteradded, Transform erasePoint, float minX, float minY, float z, float w, float h, float minU, float minV, float maxU, float maxV, bool isBorder, bool isNewPack, Vector3 packCenter)
	{
		// Is a new pack?
		if (isNewPack)
		{
			// Do new paints need to be made?
			if (CheckPaintCount() || paints[currentPaint].HasErasedAPainting())
			{
				// A new paint is only chosen at the start of a pack, so one pack stays in one
				// paint even past maxPaintsPerObject. The first call must have isNewPack true or
				// paints is indexed while empty.
				FindEmptySlotOrCreateNewPaint(isBorder);
			}
		}

		// Finally paint in the current paint.
		paints[currentPaint].AddQuad(doRecentVertexAnimation, eraseAfteradded, erasePoint, minX, minY, z, w, h, minU, minV, maxU, maxV, isNewPack);
	}

	// Ask if the group is pianted in a certain location within a radius.
	public bool IsPainted(Vector3 position, float radius)
	{
		bool isPainted = false;
		// Stops at the first paint that reports the position painted.
		for(int i = 0; i < paints.Count && !isPainted; isPainted = paints[i].IsPainted(position, radius), i++);
		return isPainted;
	}
}
