/*
 * Queues paint requests and commits them as geometry split by colour into fill groups and border
 * groups. PaintQuad, PaintBorder and PaintRemovingQuad only add entries to three pending lists.
 * ApplyChanges then gives each entry a depth, hands it to the matching VD_PaintGroup and rebuilds
 * every mesh. Removal, repaint, visibility and flashing work through allPaintsSortedByZ and
 * allBordersSortedByZ, which this class creates and reads but never adds to.
 * InitializeTerrainPainter has to run before any other method, because it creates every list and
 * dictionary the others use.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_TerrainPainter : MonoBehaviour 
{
   	//public variables
   	
	public LayerMask paintLayer = 17;
	
	//SETTINGS
   	
	private VD_BrushManager brushManager;
	
	private VD_PhysicsManager physicsManager;
   	
   	private VD_Terrain myTerrain;
	
	private VD_Quad removePaintQuad;
	
	/// <summary>
	/// Colour of the last fill or border committed; a change of colour makes both groups of the new
	/// colour find or create a paint slot.
	/// </summary>
	private TerrainColor lastTerrainColor;
	
	/// <summary>
	/// Fill groups, one per colour, keyed by TerrainColor. Only Red, Blue, Brown, Yellow and Green
	/// get entries, so a quad of any other colour throws KeyNotFoundException when it is committed.
	/// </summary>
	private Dictionary<TerrainColor, VD_PaintGroup> paintGroups;
	
	/// <summary>
	/// Border groups, built with exactly the same arguments as the fill groups. The difference is
	/// which dictionary ApplyChanges routes a quad to, and the isBorder flag it passes.
	/// </summary>
	private Dictionary<TerrainColor, VD_PaintGroup> paintBorders;
	
	[System.NonSerialized]
	public List<VD_Paint> allPaintsSortedByZ;
	
	[System.NonSerialized]
	public List<VD_Paint> allBordersSortedByZ;

	
	/// <summary>
	/// Pending fill quads, committed first by ApplyChanges and then cleared.
	/// </summary>
	private List<VD_PaintQuad> quadsToPaint;
	/// <summary>
	/// Pending border quads, committed second; each one also removes nearby borders of other
	/// colours.
	/// </summary>
	private List<VD_PaintQuad> bordersToPaint;
	/// <summary>
	/// Pending quads that keep their own z, committed last. RevertChanges does not clear this list.
	/// </summary>
	private List<VD_PaintQuad> removingQuadsToPaint;
	
	/// <summary>
	/// Speed handed to every paint's UpdatePaintings.
	/// </summary>
	private float removePaintingsSpeed;
	
	/// <summary>
	/// Counter behind GetNewId; reset to 0 on initialization.
	/// </summary>
	private int currentId;
	
	/// <summary>
	/// True until the next fill or removing quad is queued, so only the first quad after StartPack,
	/// EndPack, ApplyChanges or initialization is marked as starting a pack.
	/// </summary>
	private bool newPack;
	
	/// <summary>
	/// When true, every committed quad is pushed back by
	/// brushManager.permanentPaintingZDisplacement.
	/// </summary>
	private bool isPermanentPainting;
	
	private bool visible = true;
	
	/// <summary>
	/// Added to the brush-manager depth of every fill and border, but not to removing quads, which
	/// keep their own z.
	/// </summary>
	private float zDisplacement;
	
	/// <summary>
	/// Read during initialization, so it must be set before InitializeTerrainPainter to keep a
	/// custom paintLayer.
	/// </summary>
	public bool useAlternativePaintLayer;
	 
	/// <summary>
	/// Shorthand overload: every prefab and material argument is null, so all of them come from the
	/// brush manager.
	/// </summary>
	public void InitializeTerrainPainter(
		VD_BrushManager bm,
		VD_Terrain terrain, 
		VD_PhysicsManager tm,
		float removeSpeed,
		float removingDistanceRadium,
		bool isPermanent,
		float zDisplacement = 0
	)
	{
		InitializeTerrainPainter(
			bm,
			terrain, 
			tm,
			removeSpeed,
			removingDistanceRadium,
			isPermanent,
			zDisplacement,
			null,
			null,
			null,
			null,
			null,
			null
		);
	}
	
    /// <summary>
    /// Full initialization. Any null prefab or material falls back to the brush manager's prefab or
    /// to that brush's own material, so a caller can override single colours.
    /// </summary>
    public void InitializeTerrainPainter(
		VD_BrushManager bm,
		VD_Terrain terrain,
		VD_PhysicsManager tm,
		float removeSpeed,
		float removingDistanceRadium,
		bool isPermanent,
		float zDisplacement,
		Object paintPrefab,
		Material redMaterial,
		Material blueMaterial,
		Material brownMaterial,
		Material yellowMaterial,
		Material greenMaterial
	) 
	{
		this.zDisplacement = zDisplacement;
		
		brushManager = bm;
		
		myTerrain = terrain;
		  
		physicsManager = tm;
		
		isPermanentPainting = isPermanent;
		
		// Created empty here and only read inside this class.
		allPaintsSortedByZ = new List<VD_Paint>();
		allBordersSortedByZ = new List<VD_Paint>();
		
		
		currentId = 0;
		
		quadsToPaint = new List<VD_PaintQuad>();
		bordersToPaint = new List<VD_PaintQuad>();
		removingQuadsToPaint = new List<VD_PaintQuad>();
		
		
		removePaintingsSpeed = removeSpeed;
		
		if (paintPrefab == null)
		{
			paintPrefab = brushManager.paintPrefab;
		}
		if (redMaterial == null)
		{
			redMaterial = brushManager.redBrush.GetMaterial();
		}
		if (blueMaterial == null)
		{
			blueMaterial = brushManager.blueBrush.GetMaterial();
		}
		if (yellowMaterial == null)
		{
			yellowMaterial = brushManager.yellowBrush.GetMaterial();
		}
		if (brownMaterial == null)
		{
			brownMaterial = brushManager.brownBrush.GetMaterial();
		}
		if (greenMaterial == null)
		{
			greenMaterial = brushManager.greenBrush.GetMaterial();
		}
		
		paintGroups = new Dictionary<TerrainColor, VD_PaintGroup>();
		
		// NameToLayer returns a layer index, which is stored in paintLayer and passed to every
		// group.
		if (!useAlternativePaintLayer)
		{
			paintLayer = LayerMask.NameToLayer("Paintings");
		}
		
		// Each group is created and then initialized with its brush colour, material, this
		// painter, the removal radius and the layer.
		paintGroups[TerrainColor.Red] = new VD_PaintGroup();
		paintGroups[TerrainColor.Red].Initialize(brushManager.redBrush.paintColor, paintPrefab, redMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintGroups[TerrainColor.Blue] = new VD_PaintGroup();
		paintGroups[TerrainColor.Blue].Initialize(brushManager.blueBrush.paintColor, paintPrefab, blueMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintGroups[TerrainColor.Brown] = new VD_PaintGroup();
		paintGroups[TerrainColor.Brown].Initialize(brushManager.brownBrush.paintColor, paintPrefab, brownMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintGroups[TerrainColor.Yellow] = new VD_PaintGroup();
		paintGroups[TerrainColor.Yellow].Initialize(brushManager.yellowBrush.paintColor, paintPrefab, yellowMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintGroups[TerrainColor.Green] = new VD_PaintGroup();
		paintGroups[TerrainColor.Green].Initialize(brushManager.greenBrush.paintColor, paintPrefab, greenMaterial, this, brushManager, removingDistanceRadium, paintLayer);
		
		paintBorders = new Dictionary<TerrainColor, VD_PaintGroup>();
		
		paintBorders[TerrainColor.Red] = new VD_PaintGroup();
		paintBorders[TerrainColor.Red].Initialize(brushManager.redBrush.paintColor, paintPrefab, redMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintBorders[TerrainColor.Blue] = new VD_PaintGroup();
		paintBorders[TerrainColor.Blue].Initialize(brushManager.blueBrush.paintColor, paintPrefab, blueMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintBorders[TerrainColor.Brown] = new VD_PaintGroup();
		paintBorders[TerrainColor.Brown].Initialize(brushManager.brownBrush.paintColor, paintPrefab, brownMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintBorders[TerrainColor.Yellow] = new VD_PaintGroup();
		paintBorders[TerrainColor.Yellow].Initialize(brushManager.yellowBrush.paintColor, paintPrefab, yellowMaterial, this, brushManager, removingDistanceRadium, paintLayer);
        paintBorders[TerrainColor.Green] = new VD_PaintGroup();
		paintBorders[TerrainColor.Green].Initialize(brushManager.greenBrush.paintColor, paintPrefab, greenMaterial, this, brushManager, removingDistanceRadium, paintLayer);
		
		visible = true;
		
		// The first quad queued after initialization starts a new pack.
		newPack = true;
    }

	public VD_Terrain GetTerrain()
	{
		return myTerrain;
	}
	
	public void StartNewPaint()
	{
	}
	
	
	/// <summary>
	/// Checks the groups themselves rather than the sorted lists. It returns true only if all ten
	/// groups, fills and borders, report empty.
	/// </summary>
	public bool IsEmpty()
	{
		foreach (KeyValuePair<TerrainColor, VD_PaintGroup> paintGroup in paintGroups)
		{
			if (!paintGroup.Value.IsEmpty())
			{
				return false;
			}
		}
		foreach (KeyValuePair<TerrainColor, VD_PaintGroup> paintBorder in paintBorders)
		{
			if (!paintBorder.Value.IsEmpty())
			{
				return false;
			}
		}
		return true;
	}
	
	
	/// <summary>
	/// Propagates visibility to every group and records it for IsVisible.
	/// </summary>
	public void SetVisible(bool visible)
	{
		foreach (KeyValuePair<TerrainColor, VD_PaintGroup> paintGroup in paintGroups)
		{
			paintGroup.Value.SetVisible(visible);
		}
		foreach (KeyValuePair<TerrainColor, VD_PaintGroup> paintBorder in paintBorders)
		{
			paintBorder.Value.SetVisible(visible);
		}
		this.visible	= visible;
	}
	
	public bool IsVisible()
	{
		return visible;
	}
	
	public bool IsPermanentPainting()
	{
		return isPermanentPainting;
	}
	
	/// <summary>
	/// Also drops every pending request, so an ApplyChanges right after this commits nothing. The
	/// sorted lists are left untouched here.
	/// </summary>
	public void DeletePaintings()
	{
		foreach (KeyValuePair<TerrainColor, VD_PaintGroup> paintGroup in paintGroups)
		{
			paintGroup.Value.DeletePaintings();
		}
		foreach (KeyValuePair<TerrainColor, VD_PaintGroup> paintBorder in paintBorders)
		{
			paintBorder.Value.DeletePaintings();
		}
		
		quadsToPaint.Clear();
		bordersToPaint.Clear(); 
		removingQuadsToPaint.Clear();
	}
	
	/// <summary>
	/// Pre-increments, so after initialization the ids are 1, 2, 3 and so on.
	/// </summary>
	public int GetNewId()
	{
		currentId++;
		return currentId;
	}
	
	/// <summary>
	/// Returns the depth for the next committed quad: the brush manager's current z for borders or
	/// fills, plus zDisplacement. It then advances the brush z so each quad gets its own depth. For
	/// example, current z 5 with zDisplacement 0.5 gives 5.5.
	/// </summary>
	float CalculateNextPaintPositionAndUpdateStuff(TerrainColor color, bool isBorder)
	{
		float z = brushManager.GetCurrentBrushZ(isBorder) + zDisplacement;
		
		brushManager.IncrBrushZ();
		
		// A colour switch asks both the fill group and the border group of the new colour for a
		// slot.
		if (color != lastTerrainColor)
		{
			paintGroups[color].FindEmptySlotOrCreateNewPaint(false);
			paintBorders[color].FindEmptySlotOrCreateNewPaint(true);
		}
		
		lastTerrainColor = color;
		
		return z;
	}

    /// <summary>
    /// Queues a fill with a rectangle and UVs the caller supplies; depth is assigned only in
    /// ApplyChanges.
    /// </summary>
    public void PaintQuad(TerrainColor color, bool doRecentVertexAnimation, Vector3 packCenter, float minX, float minY, float w, float h, float minU, float minV, float maxU, float maxV)
    {
		VD_PaintQuad p = new VD_PaintQuad();
		p.minX = minX;
		p.minY = minY;
		p.w = w;
		p.h = h;
        p.minU = minU;
		p.minV = minV;
		p.maxU = maxU;
		p.maxV = maxV;
		p.newPack = newPack;
		p.packCenter = packCenter;
		p.color = color;
		p.doRecentVertexAnimation = doRecentVertexAnimation;
		
		// Clearing the flag means later quads in the same batch join the pack the first one
		// opened.
		newPack = false;
		
		quadsToPaint.Add(p);
    }
	
	/// <summary>
	/// Queues a brush-sized fill centred on position. With x = 10 and brushWidth = 2, minX = 9 and
	/// w = 2. The z of position is ignored because depth comes from the brush manager at commit
	/// time.
	/// </summary>
	public void PaintQuad(TerrainColor color, bool doRecentVertexAnimation, Vector3 position)
	{
		VD_PaintQuad p = new VD_PaintQuad();
		
		float minU;
		float minV;
		float maxU;
		float maxV;
		CalculateTextureCoords(false, out minU, out minV, out maxU, out maxV);
		
		float minX = position.x - (brushManager.brushWidth * 0.5f);
		float minY = position.y - (brushManager.brushHeight * 0.5f);
		float w 	= brushManager.brushWidth;
		float h 	= brushManager.brushHeight;
		Vector3 packCenter = position;
		
		p.minX = minX;
		p.minY = minY;
		p.w = w;
		p.h = h;
        p.minU = minU;
		p.minV = minV;
		p.maxU = maxU;
		p.maxV = maxV;
		p.newPack = newPack;
		p.packCenter = packCenter;
		p.color = color;
		p.doRecentVertexAnimation = doRecentVertexAnimation;
		
		newPack = false;
		
		quadsToPaint.Add(p);
	}

	/// <summary>
	/// Queues a brush-sized quad that is always marked as a new pack. It keeps position.z as its
	/// depth instead of taking the next brush depth. It is committed after all fills and borders,
	/// into the fill group of its colour.
	/// </summary>
	public void PaintRemovingQuad(TerrainColor color, bool doRecentVertexAnimation, Vector3 position, Transform removingQuadTransform)
    {
		float minU;
		float minV;
		float maxU;
		float maxV;
		CalculateTextureCoords(false, out minU, out minV, out maxU, out maxV);
		
		VD_PaintQuad p = new VD_PaintQuad();
		p.minX = position.x - (0.5f * brushManager.brushWidth);
		p.minY = position.y - (0.5f * brushManager.brushHeight);
		p.w = brushManager.brushWidth;
		p.h = brushManager.brushHeight;
        p.minU = minU;
		p.minV = minV;
		p.maxU = maxU;
		p.maxV = maxV;
		p.color = color;
		p.doRecentVertexAnimation = doRecentVertexAnimation;
		p.newPack = true;
		p.packCenter = position;
		p.removingQuadTransform = removingQuadTransform;
		p.removingQuadStartingZ = position.z;
		
		// Clears the shared flag so a fill queued next does not also open a pack.
		newPack = false;
		
		removingQuadsToPaint.Add(p);
    }
	
	/// <summary>
	/// Writes a grey of the given brightness, with alpha 0, into "_Color" on every fill and border
	/// renderer's material.
	/// </summary>
	public void SetFlashingAmount(float amount)
	{
		Color c = new Color(amount, amount, amount, 0.0f);
		for (int i=0; i < allPaintsSortedByZ.Count; ++i)
		{
			allPaintsSortedByZ[i].renderer.material.SetColor("_Color", c);
		}
		for (int i=0; i < allBordersSortedByZ.Count; ++i)
		{
			allBordersSortedByZ[i].renderer.material.SetColor("_Color", c);
		}
	}
	
	/// <summary>
	/// Chooses the UV rectangle of one brush cell. Interior borders get a random cell; terrain
	/// ends, or a brush manager without interestingBorder, get the fixed cell at U 0.75, V 0. The
	/// max values are min plus the relative width for U and the relative height for V.
	/// </summary>
	public void CalculateTextureCoords(
		bool isTerrainEnd,
		out float minU,
		out float minV,
		out float maxU,
		out float maxV
	)
	{
		if (!isTerrainEnd && brushManager.interestingBorder)
		{
			// Multiplying and dividing by numSpritesV cancels out, so this is a random value minus
			// one cell step. The loop rounds it up to the next multiple of that step. For example,
			// with step 0.25 and random 0.6: target 0.35, vv goes 0, 0.25, 0.5, so minV = 0.5. Any
			// random value below one step gives 0.
			float vRandom 	= brushManager.numSpritesV * UnityEngine.Random.value / brushManager.numSpritesV - brushManager.brushTextureRelativeWidth;
			float vv = 0.0f;
			while (vv < vRandom)
			{
				vv += brushManager.brushTextureRelativeWidth;
			}
			minV = vv;
			
			// Same rounding for U, stepping by brushTextureRelativeHeight.
			float uRandom 	= brushManager.numSpritesU * UnityEngine.Random.value / brushManager.numSpritesU - brushManager.brushTextureRelativeHeight;
			float uu = 0.0f;
			while (uu < uRandom)
			{
				uu += brushManager.brushTextureRelativeHeight;
			}
			minU = uu;
		}
		else
		{
			minU = 0.75f;
			minV = 0.0f;
		}
		maxU = minU + brushManager.brushTextureRelativeWidth;
		maxV = minV + brushManager.brushTextureRelativeHeight;
	}
	
	/// <summary>
	/// Queues a border quad that is always marked as a new pack and leaves the shared newPack flag
	/// alone.
	/// </summary>
	public void PaintBorder(
		TerrainColor color,
		bool doRecentVertexAnimation,
		Vector2 terrainPixelToWorldFactor,
		Vector3 packCenter,
		float minX,
		float minY,
		float w,
		float h,
		bool isTerrainEnd
	)
	{
		VD_PaintQuad p = new VD_PaintQuad();
		
		float minU;
		float minV;
		float maxU;
		float maxV;
		CalculateTextureCoords(isTerrainEnd, out minU, out minV, out maxU, out maxV);
		
		// Shifts the origin left by half a terrain pixel and down by a quarter of one.
		p.minX = minX - (terrainPixelToWorldFactor.x * 0.5f);
		p.minY = minY - (terrainPixelToWorldFactor.y * 0.25f);
		p.w = w;
		p.h = h;
        p.minU = minU;
        p.minV = minV;
		p.maxU = maxU;
		p.maxV = maxV;
		p.color = color;
		
		// Adds the brush manager's fixed variance plus a random jitter in [-0.5, 0.5] on each
		// axis, so borders do not line up exactly.
		p.minX = p.minX + brushManager.borderVarianceX + (UnityEngine.Random.value - 0.5f);
		p.minY = p.minY + brushManager.borderVarianceY + (UnityEngine.Random.value - 0.5f);
		
		p.newPack = true;
		p.packCenter = packCenter;
		p.doRecentVertexAnimation = doRecentVertexAnimation;
		
		bordersToPaint.Add(p);
	}
	
	/// <summary>
	/// Only fills are tested, not borders, and the loop stops at the first paint that reports a
	/// hit.
	/// </summary>
	public bool HasPaintingInsideRadium(Vector3 center, float radium)
	{
		bool hasPainting = false;
		for (int i=0; i < allPaintsSortedByZ.Count && !hasPainting; ++i)
		{
			hasPainting = allPaintsSortedByZ[i].HasPaintingInsideRadium(center, radium);
		}
		return hasPainting;
	}
	
	
   	/// <summary>
   	/// Strips geometry outside removeQuad from each non-empty fill, then asks the physics manager
   	/// to check the electricity path against that quad. Returns the total that the paints report.
   	/// </summary>
   	public int RemovePaintsOutside(
		bool addBrushManagerRemovingPaints,
		ref VD_Quad totalRemovedPaintQuad,
		VD_Quad removeQuad,
		float radiumToUseInsteadQuad,
		VD_Logic logicToRemovePaints,
		bool createParticleWhenRemovingQuad
	)
   	{
   		int paintsRemoved = 0;
		for (int i=0; i < allPaintsSortedByZ.Count; ++i)
		{
			if (!allPaintsSortedByZ[i].IsEmpty())
			{
				paintsRemoved += allPaintsSortedByZ[i].RemoveGeometryOutsideQuad(
					removeQuad,
					addBrushManagerRemovingPaints, 
					radiumToUseInsteadQuad,
					logicToRemovePaints,
					createParticleWhenRemovingQuad
				);
			}
		}
		physicsManager.CheckIfElectricityPathHasBeenCutOutside(removeQuad);
		return paintsRemoved;
  	}
	
	/// <summary>
	/// Uses the quad rather than a radius (-1), no logic object and no particles.
	/// </summary>
	public int RemovePaints(
		bool addBrushManagerRemovingPaints,
		bool resetRemovePaintsQuad,
		ref VD_Quad totalRemovedPaintQuad,
		VD_Quad removeQuad
	) 
	{
		return RemovePaints(
			addBrushManagerRemovingPaints,
			resetRemovePaintsQuad,
			ref totalRemovedPaintQuad,
			removeQuad,
			(float)-1.0f,
			null,
			false
		);
	}
	
	public int RemovePaints(
		bool addBrushManagerRemovingPaints,
		bool resetRemovePaintsQuad,
		ref VD_Quad totalRemovedPaintQuad,
		VD_Quad removeQuad, 
		float radiumToUseInsteadQuad
	)
	{
		return RemovePaints(
			addBrushManagerRemovingPaints,
			resetRemovePaintsQuad,
			ref totalRemovedPaintQuad,
			removeQuad,
			radiumToUseInsteadQuad,
			null,
			false
		);
	}
	
	/// <summary>
	/// The colour argument is compared only when removeOnlyOneColor is true, so passing false
	/// removes every colour.
	/// </summary>
	public int RemovePaints(
		bool addBrushManagerRemovingPaints, 
		bool resetRemovePaintsQuad, 
		ref VD_Quad totalRemovedPaintQuad,
		VD_Quad removeQuad,
		float radiumToUseInsteadQuad,
		VD_Logic logicToRemovePaints,
		bool createParticleWhenRemovingQuad
	)
	{
		return RemovePaints(
			addBrushManagerRemovingPaints,
			resetRemovePaintsQuad,
			ref totalRemovedPaintQuad,
			removeQuad,
			radiumToUseInsteadQuad,
			logicToRemovePaints,
			createParticleWhenRemovingQuad,
			false,
			TerrainColor.Black
		);
	}
	
	/// <summary>
	/// Removes fill geometry inside removeQuad and grows totalRemovedPaintQuad to cover it.
	/// RemoveBorders, RemoveOverlappedPaints and the repaint methods later use that accumulated
	/// area. Passing resetRemovePaintsQuad = true starts a new area instead of extending the old
	/// one.
	/// </summary>
	public int RemovePaints(
		bool addBrushManagerRemovingPaints,
		bool resetRemovePaintsQuad,
		ref VD_Quad totalRemovedPaintQuad,
		VD_Quad removeQuad,
		float radiumToUseInsteadQuad,
		VD_Logic logicToRemovePaints,
		bool createParticleWhenRemovingQuad,
		bool removeOnlyOneColor,
		TerrainColor colorToRemove
	)
	{
  		int paintsRemoved = 0;
		
		removePaintQuad = removeQuad;
		
		if (resetRemovePaintsQuad)
		{
			totalRemovedPaintQuad = removePaintQuad;
		}
		else
		{
			totalRemovedPaintQuad.AddQuadToTotalArea(removePaintQuad);
		}
		
		for (int i=0; i < allPaintsSortedByZ.Count; ++i)
		{
			if (!removeOnlyOneColor || colorToRemove == allPaintsSortedByZ[i].color)
			{
				if (!allPaintsSortedByZ[i].IsEmpty())
				{
					// A positive radius skips the bounds test, so every matching non-empty fill
					// gets the call and does its own radius check.
					if (allPaintsSortedByZ[i].QuadOverlapsBounds(removePaintQuad) || radiumToUseInsteadQuad > 0.0f)
					{
						paintsRemoved += allPaintsSortedByZ[i].RemoveGeometryInsideQuad(
							removePaintQuad,
							addBrushManagerRemovingPaints,
							radiumToUseInsteadQuad,
							logicToRemovePaints,
							createParticleWhenRemovingQuad,
							removeOnlyOneColor,
							colorToRemove
						);
					}
				}
			}
		}
		// The electricity path is rechecked when all colours were targeted or only yellow was;
		// other single-colour removals skip it.
		if (!removeOnlyOneColor || colorToRemove == TerrainColor.Yellow)
		{
			physicsManager.CheckIfElectricityPathHasBeenCut(removePaintQuad);
		}
		return paintsRemoved;
  	} 
	
	/// <summary>
	/// Does nothing unless the terrain reader has been read or removal is forced. The accumulated
	/// area is widened by borderScale on each side, so width 4 with borderScale 0.5 becomes 5.
	/// Unlike the fill version, every non-empty border is checked without a bounds pre-test.
	/// </summary>
	public int RemoveBorders (
		Vector2 worldToTerrainPixelFactor,
		Vector2 terrainPixelToWorldFactor,
		Vector2 minTerrainPosition,
		ref TerrainTextureReader terrainReader,
		VD_Quad totalRemovedPaintQuad,
		bool removeIfTerrainReaderIsNotReaded
	)
	{
		int paintsRemoved = 0;
		if (terrainReader.IsReaded() || removeIfTerrainReaderIsNotReaded)
		{
			VD_Quad newRemovingQuad = new VD_Quad(totalRemovedPaintQuad.center, totalRemovedPaintQuad.width + brushManager.borderScale * 2.0f, totalRemovedPaintQuad.height + brushManager.borderScale * 2.0f);
			
			paintsRemoved = 0;
			
			for (int i=0; i < allBordersSortedByZ.Count; ++i)
			{
				if (!allBordersSortedByZ[i].IsEmpty())
				{
					paintsRemoved += allBordersSortedByZ[i].CheckIfHasPaintOnCenterAndRemoveIfNot(
						worldToTerrainPixelFactor,
						terrainPixelToWorldFactor,
						minTerrainPosition,
						ref terrainReader,
						newRemovingQuad
					);
				}
			}
		}
		return paintsRemoved;
	}
	
	
	/// <summary>
	/// Same widened area as RemoveBorders, but only fills whose bounds overlap it are checked. When
	/// usePaintings is true, the brush manager is reloaded with the removed count, even if the
	/// reader was unread and that count is 0.
	/// </summary>
	public int RemoveOverlappedPaints(
		bool usePaintings,
		Vector2 worldToTerrainPixelFactor,
		Vector2 terrainPixelToWorldFactor,
		Vector2 minTerrainPosition,
		ref TerrainTextureReader terrainReader,
		VD_Quad totalRemovedPaintQuad, bool removeIfTerrainReaderIsNotReaded
	)
	{
		int paintsRemoved = 0;
		if (terrainReader.IsReaded() || removeIfTerrainReaderIsNotReaded)
		{
			VD_Quad newRemovingQuad = new VD_Quad(
				totalRemovedPaintQuad.center,
				totalRemovedPaintQuad.width + brushManager.borderScale * 2.0f,
				totalRemovedPaintQuad.height + brushManager.borderScale * 2.0f
			);
			
			paintsRemoved = 0;
			
			for (int i=0; i < allPaintsSortedByZ.Count; ++i)
			{
				if (!allPaintsSortedByZ[i].IsEmpty())
				{
					if (allPaintsSortedByZ[i].QuadOverlapsBounds(newRemovingQuad))
					{
						paintsRemoved += allPaintsSortedByZ[i].CheckIfHasPaintOnCenterAndRemoveIfNot(
							worldToTerrainPixelFactor,
							terrainPixelToWorldFactor,
							minTerrainPosition,
							ref terrainReader,
							newRemovingQuad
						);
					}
				}
			}
		}
		if (usePaintings)
		{
			brushManager.ReloadPainting(paintsRemoved);
		}
		return paintsRemoved;
	}
	
	/// <summary>
	/// Repaints the fills that overlap the accumulated area, or every fill if the area is
	/// uninitialized. The area is then reset. RepaintBorders does not reset it, so calling
	/// RepaintBorders first lets both use the same area; calling this first makes RepaintBorders
	/// repaint every border.
	/// </summary>
	public void RepaintPaintings(
		Vector2 worldToTerrainPixelFactor,
		Vector2 terrainPixelToWorldRatio,
		VD_Quad terrainQuad,
		ref TerrainTextureReader terrainReader,
		ref VD_Quad totalRemovedPaintQuad 
	)
	{
		for (int i=0; i < allPaintsSortedByZ.Count; ++i)
		{
			if (!allPaintsSortedByZ[i].IsEmpty())
			{
				if (!totalRemovedPaintQuad.IsInitialized() || allPaintsSortedByZ[i].QuadOverlapsBounds(totalRemovedPaintQuad))
				{
					allPaintsSortedByZ[i].Repaint(worldToTerrainPixelFactor, terrainQuad, ref terrainReader);
				}
			}
		}
		totalRemovedPaintQuad = VD_Quad.NotInitialized;
	}
	
	public void RepaintBorders(
		Vector2 worldToTerrainPixelFactor,
		Vector2 terrainPixelToWorldRatio,
		VD_Quad terrainQuad,
		ref TerrainTextureReader terrainReader,
		ref VD_Quad totalRemovedPaintQuad 
	)
	{
		for (int i=0; i < allBordersSortedByZ.Count; ++i)
		{
			if (!allBordersSortedByZ[i].IsEmpty())
			{
				if (!totalRemovedPaintQuad.IsInitialized() || allBordersSortedByZ[i].QuadOverlapsBounds(totalRemovedPaintQuad))
				{
					allBordersSortedByZ[i].Repaint(worldToTerrainPixelFactor, terrainQuad, ref terrainReader);
				}
			}
		}
	}
	
	//private functions
	
	private void AddQuadToGroups(VD_PaintQuad q, VD_PaintGroup paintGroup, TerrainColor color, bool isBorder, bool removeQuadAfterAddingIt)
	{
		float z;
		if (removeQuadAfterAddingIt)
		{
			z = q.removingQuadStartingZ;
		}
		else
		{
			z = CalculateNextPaintPositionAndUpdateStuff(color,isBorder);
		}
		
		if (isPermanentPainting)
		{
			z -= brushManager.permanentPaintingZDisplacement;
		}
		
		paintGroup.Paint
		(
			q.doRecentVertexAnimation,
			removeQuadAfterAddingIt,
			q.removingQuadTransform,
			q.minX,
			q.minY,
			z,
			q.w,
			q.h,
			q.minU,
			q.minV,
			q.maxU,
			q.maxV,
			isBorder,
			q.newPack,
			q.packCenter
		);
	}

	/// <summary>
	/// Commits the pending work in a fixed order: fills, then borders, then removing quads. Meshes
	/// are rebuilt once, after all geometry is added, and the pack flag is reset for the next
	/// batch.
	/// </summary>
	public void ApplyChanges()
	{
		VD_Quad newRemovingQuad = VD_Quad.NotInitialized;
		
		for (int i=0; i < quadsToPaint.Count; ++i)
		{
			AddQuadToGroups(quadsToPaint[i],paintGroups[quadsToPaint[i].color],quadsToPaint[i].color, false, false);
		}
		
		quadsToPaint.Clear();
		
		for (int i=0; i < bordersToPaint.Count; ++i)
		{
			AddQuadToGroups(bordersToPaint[i],paintBorders[bordersToPaint[i].color],bordersToPaint[i].color, true, false);
			
			// Builds a quad centred on the new border, scaled by removeBordersExtraQuadSizeFactor;
			// a factor of 1.5 turns w = 2 into 3. Border groups of other colours lose their
			// geometry inside it, while same-colour borders are kept.
			newRemovingQuad = new VD_Quad(
				new Vector3(
					bordersToPaint[i].minX + bordersToPaint[i].w * 0.5f,
					bordersToPaint[i].minY + bordersToPaint[i].h * 0.5f,
					1.0f
				), 
				bordersToPaint[i].w * brushManager.removeBordersExtraQuadSizeFactor,
				bordersToPaint[i].h * brushManager.removeBordersExtraQuadSizeFactor
			);
			
			RemoveOldColorBordersNearQuad(newRemovingQuad, bordersToPaint[i].color);
		}
		
		bordersToPaint.Clear();
		
		for (int i=0; i < removingQuadsToPaint.Count; ++i)
		{
			AddQuadToGroups(removingQuadsToPaint[i],paintGroups[removingQuadsToPaint[i].color],removingQuadsToPaint[i].color, false, true);
		}
		
		removingQuadsToPaint.Clear();
		
		UpdateMeshes();
		
		ResetPaintPacks();
	}
	
	/// <summary>
	/// StartPack and EndPack have the same effect: the next queued fill opens a new pack.
	/// </summary>
	public void StartPack()
	{
		newPack = true;
	}
	 
	public void EndPack()
	{
		newPack = true;
	}
	
	void ResetPaintPacks()
	{
		newPack = true;
	}
	
	/// <summary>
	/// Counts only pending fills, so it is 0 right after ApplyChanges or RevertChanges.
	/// </summary>
	public int GetNumberOfPaintedQuads()
	{
		return quadsToPaint.Count;
	}
	
	/// <summary>
	/// Removes geometry inside removeQuad from every non-empty border whose colour differs from
	/// newColor and whose bounds overlap the quad.
	/// </summary>
	void RemoveOldColorBordersNearQuad(VD_Quad removeQuad, TerrainColor newColor)
	{
		int paintsRemoved = 0;
		for (int i=0; i < allBordersSortedByZ.Count; ++i)
		{
			if (!allBordersSortedByZ[i].IsEmpty() && allBordersSortedByZ[i].QuadOverlapsBounds(removeQuad) && allBordersSortedByZ[i].color != newColor)
			{
				paintsRemoved += allBordersSortedByZ[i].RemoveGeometryInsideQuad(removeQuad, false); 
			}
		}
	}

	//PUBLIC FUNCTIONS 

	public void RevertChanges()
	{
		quadsToPaint.Clear();
		bordersToPaint.Clear();
	}

	public void EndCurrentPaint(bool b)
	{
	}

	/// <summary>
	/// Rebuilds the mesh of every fill and border paint, including empty ones.
	/// </summary>
	void UpdateMeshes()
	{
		for (int i=0; i < allPaintsSortedByZ.Count; ++i)
		{
			allPaintsSortedByZ[i].UpdateMesh();
		}
		for (int i=0; i < allBordersSortedByZ.Count; ++i)
		{
			allBordersSortedByZ[i].UpdateMesh();
		}
	}

	/// <summary>
	/// Passes the stored removal speed to every fill and border paint.
	/// </summary>
	public void UpdatePaintings()
	{
		for (int i=0; i < allPaintsSortedByZ.Count; ++i)
		{
			allPaintsSortedByZ[i].UpdatePaintings(removePaintingsSpeed);
		}
		for (int i=0; i < allBordersSortedByZ.Count; ++i)
		{
			allBordersSortedByZ[i].UpdatePaintings(removePaintingsSpeed);
		}
	}
}
