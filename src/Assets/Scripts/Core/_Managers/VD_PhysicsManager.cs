/*
 * Runs the per-frame physics step for game objects and manages the terrain pieces that can be
 * painted on. Physics objects move between three lists: enabled, sleeping and disabled.
 * UpdatePhysics moves the enabled ones, collides them with terrain and with each other, and moves
 * objects between enabled and sleeping based on distance from gameWorldManager.GetBornPosition()
 * and on whether their terrain has been read. Terrains register through AddTerrain, which links
 * overlapping pieces. A fixed pool of TerrainTextureReader slots is handed to the nearest terrains
 * whenever the current terrain changes, and reading then proceeds in time-budgeted slices whose
 * budget adapts to sampled success ratios. Initialize must run before InitializeLevel, painting or
 * physics calls, because it creates the lists, readers and pfModule.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VD_PhysicsManager : VD_Manager
{
	/// <summary>
	/// Starting value for the deltaTime threshold; frames with a longer deltaTime skip the physics
	/// step. Initialize and Reset copy it into mCurrentTimeToUpdatePhysics.
	/// </summary>
	public float maximumTimeToUpdatePhysics = 0.2f;

	/// <summary>
	/// Current deltaTime threshold. It only grows, by 0.1 each time skipped frames exceed
	/// mFramesToChangeTime. For example, 0.2 becomes 0.3 on the 21st skipped frame. Reset restores
	/// it.
	/// </summary>
	private float mCurrentTimeToUpdatePhysics;
	/// <summary>
	/// Count of skipped physics frames since the threshold last grew; reset to 0 when the threshold
	/// grows.
	/// </summary>
	private float mCurrentFrames;
	private float mFramesToChangeTime = 20f;

	/// <summary>
	/// Tolerance added to or subtracted from bounds in the object-to-object side tests, so that
	/// touching objects still classify as floor, roof, left or right.
	/// </summary>
	public float objectCollisionMargin = 1f;
	
	public float displacementSpeedScale = 4f;
	public float displacementAmortiguation = 1.8f;
	public int fingerWidth = 1;
	public int fingerHeight = 1;
	public int framesForGrounding = 2;
	public float minVelocityToBounceY = 20f;
	public float bounceExtraHeight = 2f;

    public float whiteFrictionFactor;
    public float blueFrictionFactor;
    public float blackFrictionFactor;
    public float brownFrictionFactor;
    public float afterGreenCollisionFrictionFactor;

    public float whiteAccelerationFactor;
    public float blueAccelerationFactor;
    public float blackAccelerationFactor;
    public float brownAccelerationFactor;

    // Must be less than 1
    public float blueMaxVelocityFactor;
    // Must be less than 1
    public float blackMaxVelocityFactor;
    // Must be less than 1
    public float brownMaxVelocityFactor;

	public float maxFrictionModifierFactorByAngle = 10f;
	public float slopePushPower = 0.1f;
	public float gravity = 4.5f;
	public int widthUsedToCalculateAngle = 10;
	public int maxAngleHeight = 50;
	public float timeToStartFalling = 0.05f;
    public float timeToStartFallingOnIce = 0.12f;

	/// <summary>
	/// Id of the terrain that reader slots were last allocated around. -1 means none, so the first
	/// UpdateDynamicTerrainLoading that has a current terrain always reallocates.
	/// </summary>
	private int lastTerrainId = -1;
	public float initYVelocity = 10f;
	public int blockSize = 1;
	public float timeUntilCanControlAfterUnsticked = 0.2f;
    private bool hadPaintedOnMagentaLastFrame = false;

    private bool destroyedonetime = true;

	private VD_ScreenManager screenManager;
	private VD_GameWorldManager gameWorldManager;
	private VD_BrushManager brushManager;
	private VD_MenuManager menuManager;
	private VD_GameCamera gameCamera;
	private VD_InputManager inputManager;

	/// <summary>
	/// Indexed by terrain id: AddTerrain sets id to the list count before appending.
	/// GetLevelTerrain and DisallocateTextureReadersSlots rely on id equalling the index.
	/// ClearTerrains empties the list, so ids restart at 0 for the next level.
	/// </summary>
	[NonSerialized]
	public List<VD_Terrain> levelTerrains = new List<VD_Terrain>();

	/// <summary>
	/// Fixed pool of readers, sized to terrainCacheSize once in InitTextureReaders. Readers are
	/// reassigned between terrains rather than created per terrain.
	/// </summary>
	private TerrainTextureReader[] terrainTextArray;

	/// <summary>
	/// Distance from gameWorldManager.GetBornPosition() at or beyond which an enabled object is put
	/// to sleep, and below which a sleeping one wakes.
	/// </summary>
	public float physicsUpdateRadium = 1000f;
	/// <summary>
	/// Margin passed to the quad overlap test in AddTerrain, so pieces that are slightly apart
	/// still become connected.
	/// </summary>
	public float connectionBorder = 20f;
	public float physicsObjectsBorderY = 3f;
    public float physicsObjectsBorderX = 3f;

	private int numConnec = 0;

	public float terrainDistanceMargin = 5f;
	public int maxTerrainTextureSize = 128;

	/// <summary>
	/// Number of reader slots and, below it, how many of the nearest terrains
	/// ReturnToLastCheckPoint force-loads. Both are set by CalculateTerrainCacheSize before the
	/// readers are built.
	/// </summary>
	[NonSerialized]
	public int terrainCacheSize;
	[NonSerialized]
	public int startingCacheTerrains;

	/// <summary>
	/// Time budget per frame for terrain reading, checked by CanContinueReading; always set through
	/// SetMinFramerate as 1 / minimum framerate.
	/// </summary>
	private float maxTimePerFrame = 0.033f;
    public float framesForTerrainLoadingFramerate = 3f;
    /// <summary>
    /// If the share of reading frames that finished their reading falls below this lower bound, or
    /// rises above the upper bound on the next line, the minimum framerate moves by 1.
    /// </summary>
    public float minReadFramesRatio = 0.2f;
    public float maxReadFramesRatio = 0.9f;
    /// <summary>
    /// Number of frames in each sampling window before the read ratio is evaluated.
    /// </summary>
    public int numSamples = 100;
	
	/// <summary>
	/// Size and preload pairs for several platforms; CalculateTerrainCacheSize reads only this
	/// editor pair.
	/// </summary>
	public int unityEditor_Size = 6;
	public int unityEditor_Preloaded = 4;
	
	public int iPhone2_Size = 6;
	public int iPhone2_Preloaded = 4;
	
	public int iPhone3G_Size = 6;
	public int iPhone3G_Preloaded = 4;
	
	public int iPhone3GS_Size = 6;
	public int iPhone3GS_Preloaded = 4;
	
	public int iPhone4_Size = 10;
	public int iPhone4_Preloaded = 7;
	
	public int iPhone4S_Size = 10;
	public int iPhone4S_Preloaded = 7;
	
	public int iPad1_Size = 10;
	public int iPad1_Preloaded = 7;
	
	public int iPad2_Size = 10;
	public int iPad2_Preloaded = 7;
	
	public int iPad3_Size = 10;
	public int iPad3_Preloaded = 7;
	
	public int iTouch1_Size = 6;
	public int iTouch1_Preloaded = 4;
	
	public int iTouch2_Size = 6;
	public int iTouch2_Preloaded = 4;
	
	public int iTouch3_Size = 6;
	public int iTouch3_Preloaded = 4;
	
	public int iTouch4_Size = 10;
	public int iTouch4_Preloaded = 7;
	
	/// <summary>
	/// Copies the editor size and preload values into the fields that InitTextureReaders and
	/// ReturnToLastCheckPoint use.
	/// </summary>
	private void CalculateTerrainCacheSize()
	{
        terrainCacheSize = unityEditor_Size;
        startingCacheTerrains = unityEditor_Preloaded;
	}
	
	/// <summary>
	/// Must run first, because the cache size has to be known before InitTextureReaders sizes the
	/// pool. slopePushPower is multiplied in place, so each call scales it again.
	/// </summary>
	public override void Initialize()
	{
		CalculateTerrainCacheSize();
		base.Initialize();
		
		// Created here because SetLevelDisabledTerrainConnections and AddTerrain both use it, so
		// neither can be called before Initialize.
		levelDisabledTerrainConnections = new List<TerrainPair>();
		
		// FindObjectOfType returns null when no such object exists; later code dereferences these
		// managers without checks, so each one must be present in the scene.
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
        menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		enabledPhysicsObjects = new List<VD_Physics>();
		disabledPhysicsObjects = new List<VD_Physics>();
		sleepingPhysicsObjects = new List<VD_Physics>();

        pfModule = new VD_PathfindingModule();
		
		// Converts the push power into screen-width-scaled units.
		slopePushPower *= screenManager.screenWidthFactorInPixels;
		
		InitTextureReaders();
		
		lastWorldPoint = Vector3.zero;

		SetElectricityCanBeCut(true);

        mCurrentTimeToUpdatePhysics = maximumTimeToUpdatePhysics;
    }
	
	/// <summary>
	/// State for the adaptive reading budget. readRatio is 1 after InitFrameRateVars and -1 when a
	/// window had no frames that needed reading.
	/// </summary>
	private float lastFrameTime = 0;
	private float currentMinFramerate = 0;
	private int currentSamplesThatCouldRead = 0;
	private int currentSamplesThatHadToRead = 0;
	private int currentSamples = 0;
	private float readRatio = 0;
	
	/// <summary>
	/// Pairs entries by index, so A[i] and B[i] form one disabled link. Entries past the shorter
	/// array's length are ignored. Connections are decided inside AddTerrain, so these pairs must
	/// be set before terrains are added.
	/// </summary>
	public void SetLevelDisabledTerrainConnections(ref VD_Terrain[] disabledTerrainConnectionsA, ref VD_Terrain[] disabledTerrainConnectionsB)
	{
		levelDisabledTerrainConnections.Clear();
		
		for(int cTerrainPair = 0; cTerrainPair < disabledTerrainConnectionsA.Length && cTerrainPair < disabledTerrainConnectionsB.Length; cTerrainPair++)
		{
			TerrainPair terrainPair;
			terrainPair.terrainPairA = disabledTerrainConnectionsA[cTerrainPair];
			terrainPair.terrainPairB = disabledTerrainConnectionsB[cTerrainPair];
			
			levelDisabledTerrainConnections.Add(terrainPair);
		}
	}
	
	/// <summary>
	/// Skips objects already in the enabled or sleeping list, so an object is not stepped twice.
	/// </summary>
	public void AddPhysicsObject(VD_Physics p)
	{
		if(!enabledPhysicsObjects.Contains(p) && !sleepingPhysicsObjects.Contains(p))
		{
			enabledPhysicsObjects.Add(p);
		}
	}

    /// <summary>
    /// Passes the generator id to pfModule; the overload below reactivates pathfinding with no id.
    /// </summary>
    public void ActivateRefreshYellow(int generatorId)
    {
        pfModule.ReactivatePathfinding(generatorId);
    }

    public void ActivateRefreshYellow()
    {
        pfModule.ReactivatePathfinding();
    }

    public bool GetDestroyedOneTime()
    {
        return destroyedonetime;
    }
	
	/// <summary>
	/// Resets the sampling window and the minimum framerate. For example, a target of 30 with a
	/// margin of 3 gives 27 fps, which is about 0.037 s per frame.
	/// </summary>
	private void InitFrameRateVars()
	{
		SetMinFramerate(Application.targetFrameRate - framesForTerrainLoadingFramerate);

		currentSamples = 0;
		currentSamplesThatCouldRead = 0;
		currentSamplesThatHadToRead = 0;
		readRatio = 1;
	}
	
	/// <summary>
	/// Keeps the budget and the framerate in step. For example, a minimum of 20 fps gives a 0.05 s
	/// budget.
	/// </summary>
	private void SetMinFramerate(float minFrame)
	{
		maxTimePerFrame = 1.0f/minFrame;
		currentMinFramerate = minFrame;
	}
	
	private void InitTextureReaders()
	{
		// One reader per cache slot; each reader is initialized with this manager.
		terrainTextArray = new TerrainTextureReader[terrainCacheSize];
		for(int cReader = 0; cReader < terrainTextArray.Length; cReader++)
		{
			terrainTextArray[cReader] = new TerrainTextureReader();
			terrainTextArray[cReader].Initialize(this);
		}
	}
	
	public void ClearTerrains()
	{
		levelTerrains.Clear();
	}
	
	/// <summary>
	/// Prepares a new level. The painters are collected first because DeleteAllPaintingObjects
	/// walks that array. The physics lists and reader slots are emptied so nothing from the
	/// previous level survives. Each VD_Terrain is then initialized, and nearest-terrain lists are
	/// computed only over the terrains that are in levelTerrains once all of them are initialized.
	/// </summary>
	public void InitializeLevel()
	{
		SetElectricityCanBeCut(true);
		
		// FindObjectsOfType returns only the active objects of the type, so inactive painters are
		// not collected.
		UnityEngine.Object [] terrainPainters = FindObjectsOfType(typeof(VD_TerrainPainter));
		terrainPainterObjects = new VD_TerrainPainter[terrainPainters.Length];
		
		int currTerrainPainter = 0;
		foreach(UnityEngine.Object terrainPainter in terrainPainters)
		{
			terrainPainterObjects[currTerrainPainter] = terrainPainter as VD_TerrainPainter;
			currTerrainPainter++;
		}
		
		enabledPhysicsObjects.Clear();
		sleepingPhysicsObjects.Clear();
		disabledPhysicsObjects.Clear();


        pfModule.InitializeLevel();
		
		for(int cReader = 0; cReader < terrainTextArray.Length; cReader++)
		{
			// Frees every slot so no reader stays assigned to a terrain from the previous level.
			terrainTextArray[cReader].SetEmpty();
		}
		
		// Forces the first PaintNextTouch of the level to start a new line.
		firstTouch = true;
		ClearTerrains();
		
		UnityEngine.Object[] gameTerrains = FindObjectsOfType(typeof(VD_Terrain));
		foreach(UnityEngine.Object gameTerrain in gameTerrains)
		{
			VD_Terrain terrain = gameTerrain as VD_Terrain;
			
			terrain.Initialize();
		}
		
		for(int cTerrain = 0; cTerrain < levelTerrains.Count; cTerrain++)
		{
			levelTerrains[cTerrain].PrecalculateNearestTerrains();
		}

		// Restarts the modifier ids at 0 each level. Electricity cutting is then enabled only when
		// the brush set includes yellow.
		currentAccelerationModifierId = 0;
		SetElectricityCanBeCut(brushManager.HasBrushColor(TerrainColor.Yellow));
	}
	
	private int currentAccelerationModifierId = 0;
	/// <summary>
	/// Hands out 0, 1, 2 and so on; each call returns the current value and then advances it.
	/// </summary>
	public int GetAccelerationModifierId()
	{
		int currentId = currentAccelerationModifierId;
		currentAccelerationModifierId++;
		return currentId;
	}
	
	/// <summary>
	/// Paintings on all terrains are always deleted. Painter objects are deleted only if they are
	/// not permanent, unless deletePermanentPaintings is true. The flag set at the end becomes
	/// visible through HasDeletedAllPaintings only after the next Update.
	/// </summary>
	public void DeleteAllPaintingObjects(bool deletePermanentPaintings)
	{
		int currTerrain = 0;
		for(; currTerrain < levelTerrains.Count; currTerrain++)
		{
			levelTerrains[currTerrain].DeletePaintings();
		}

		currTerrain = 0;
		for(; currTerrain < terrainPainterObjects.Length; currTerrain++)
		{
			if(!terrainPainterObjects[currTerrain].IsPermanentPainting() || deletePermanentPaintings)
			{
				terrainPainterObjects[currTerrain].DeletePaintings();
			}
		}

        brushManager.ResetBrushZ();
        brushManager.RefillPainting();
		
		hasDeletedAllPaintingsThisFrame = true;
	}
	
	/// <summary>
	/// Returns the flag Update copied from the previous frame, so it reads true during the frame
	/// after a deletion.
	/// </summary>
	public bool HasDeletedAllPaintings()
	{
		return hasDeletedAllPaintingsLastFrame;
	}
	
	/// <summary>
	/// Finds the terrain containing the respawn position, or the one with the nearest center if
	/// none contains it. The reader slots are then given to that terrain's nearest terrains.
	/// Setting lastTerrainPainted lets the next paint lookup start from the respawn terrain.
	/// </summary>
	public void ReturnToLastCheckPoint()
	{
		Vector2 terrainPixel = Vector2.zero;
        DeleteAllPaintingObjects(true);
		
		firstTouch = true;
		
		VD_Terrain currentTerrainBorn = CalculateCurrentTerrain(gameWorldManager.GetCurrentCheckPointRespawnPosition(), null, ref terrainPixel);
		if(currentTerrainBorn == null)
		{
			currentTerrainBorn = CalculateNearestTerrain(gameWorldManager.GetCurrentCheckPointRespawnPosition());
		}
		
		if(currentTerrainBorn != null)
		{
			lastTerrainId = currentTerrainBorn.id;
			lastTerrainPainted = currentTerrainBorn;
			List<VD_Terrain> newTerrains = currentTerrainBorn.GetNearestTerrains();
			ReAllocateTerrainTextureReaders(newTerrains);
			
			// Only the first startingCacheTerrains entries are loaded synchronously. For example,
			// 6 nearest terrains with a preload of 4 loads the first 4; the rest load gradually in
			// UpdateDynamicTerrainLoading.
			for(int cTerrain = 0; cTerrain < newTerrains.Count && cTerrain < startingCacheTerrains; cTerrain++)
			{
				newTerrains[cTerrain].ForceLoadEntireTerrain();
			}
		}
	}
	
	/// <summary>
	/// Repaints only terrains that are fully read. The same uninitialized quad is passed by ref to
	/// every call.
	/// </summary>
	public void RepaintAllAutoPaints()
	{
		int currentTerrain = 0;
		VD_Quad nullquad = VD_Quad.NotInitialized;
		for(currentTerrain = 0; currentTerrain < levelTerrains.Count; currentTerrain++)
		{
			if(levelTerrains[currentTerrain].IsReaded())
			{
				gameWorldManager.RepaintAutoPaintsOfTerrain(levelTerrains[currentTerrain], ref nullquad);
			}
		}
	}
	
	/// <summary>
	/// Frees slots before assigning them, so that slots released by terrains that are no longer
	/// near can be given to the new ones.
	/// </summary>
	private void ReAllocateTerrainTextureReaders(List<VD_Terrain> newTerrains)
	{
		DisallocateTextureReadersSlots(newTerrains);
		
		AllocateTextureReadersSlots(newTerrains);
	}
	
	/// <summary>
	/// The first pass keeps a reader already assigned to this terrain. The second pass claims the
	/// first empty slot and assigns it. If every slot belongs to another terrain, it logs the error
	/// and returns null.
	/// </summary>
	private TerrainTextureReader FindTextureReaderSlot(VD_Terrain terrain)
	{
		bool found = false;
		
		TerrainTextureReader foundReader = null;
		
		for(int cReader = 0; cReader < terrainTextArray.Length && !found; cReader++)
		{
			if(terrainTextArray[cReader].IsAssignedToTerrain(terrain))
			{
				found = true;
				foundReader = terrainTextArray[cReader];
			}
		}
		
		for(int cReader = 0; cReader < terrainTextArray.Length && !found; cReader++)
		{
			if(terrainTextArray[cReader].IsEmpty())
			{
				found = true;
				foundReader = terrainTextArray[cReader];
				terrainTextArray[cReader].SetCurrentTerrain(terrain);
			}
		}
		
		if(!found)
		{
			Debug.Log("Error: did not find an empty slot for terrain " + terrain.name);
		}
		
		return foundReader;
	}
	
	/// <summary>
	/// A reader is freed when none of the new terrains owns it. The owning terrain's terrainReader
	/// is cleared through levelTerrains[id], which relies on id equalling the list index.
	/// </summary>
	private void DisallocateTextureReadersSlots(List<VD_Terrain> newTerrains)
	{
		for(int cReader = 0; cReader < terrainTextArray.Length; cReader++)
		{
			bool foundInNewTerrains = false;
			int cTerrain;
			for(cTerrain = 0; cTerrain < newTerrains.Count && !foundInNewTerrains; cTerrain++)
			{
				if(terrainTextArray[cReader].IsAssignedToTerrain(newTerrains[cTerrain]))
				{
					foundInNewTerrains = true;
				}
			}
			
			if(!foundInNewTerrains)
			{
				if(!terrainTextArray[cReader].IsEmpty())
				{
					levelTerrains[terrainTextArray[cReader].GetTerrainId()].terrainReader = null;
				}
				terrainTextArray[cReader].SetEmpty();
			}
		}
	}
	
	/// <summary>
	/// Builds a multi-line debug report. The percentage is truncated, so a ratio of 0.856 shows as
	/// 85.
	/// </summary>
	public string GetTerrainInfo()
	{
		string terrainInfo = string.Empty;
		if(gameWorldManager.GetCurrentTerrain() != null)
		{
			terrainInfo += "Current Born Terrain " + gameWorldManager.GetCurrentTerrain().id + "\n";
		}
		else
		{
			terrainInfo += "Current Born Terrain -NONE-\n";
		}
		
		if(readRatio != -1)
		{
			terrainInfo += "Min Read FrameRate " + currentMinFramerate + " Read Ratio " + (int)(readRatio * 100) + " %\n";
		}
		else
		{
			terrainInfo += "Min Read FrameRate " + currentMinFramerate + " Read Ratio -ALL READ-\n";
		}
		
		int cReader;
		for(cReader = 0; cReader < terrainTextArray.Length; cReader++)
		{
			if(terrainTextArray[cReader].GetCurrentState() == TerrainReaderState.Empty)
			{
				terrainInfo += "TextureReader " + cReader + " <-> Empty\n";
			}
			else
			{
				terrainInfo += "TextureReader " + cReader + " <-> " + "Terrain " + terrainTextArray[cReader].GetTerrainId() + " " + terrainTextArray[cReader].GetCurrentState().ToString() + " " + terrainTextArray[cReader].GetReadingPercentage() + "\n";
			}
		}
		
		return terrainInfo;
	}
	
	/// <summary>
	/// Terrains beyond the pool size receive null from FindTextureReaderSlot, which leaves them
	/// without a reader.
	/// </summary>
	private void AllocateTextureReadersSlots(List<VD_Terrain> newTerrains)
	{
		for(int cTerrain = 0; cTerrain < newTerrains.Count; cTerrain++)
		{
			newTerrains[cTerrain].SetTextureReader(FindTextureReaderSlot(newTerrains[cTerrain]));
		}
	}
	
	/// <summary>
	/// The id is used as a list index; an id outside the range throws ArgumentOutOfRangeException.
	/// </summary>
	public VD_Terrain GetLevelTerrain(int terrainId)
	{
		return levelTerrains[terrainId];
	}
	
	
	public void PrepareTerrainPaintingsMatrix(int terrainId)
	{
		levelTerrains[terrainId].RepaintAll(false, false);
	}

	
	public void SetElectricityCanBeCut(bool canBeCut)
	{
		electricityCanBeCut = canBeCut;
	}

	/// <summary>
	/// Both checks forward to pfModule only while electricity cutting is enabled.
	/// </summary>
	public void CheckIfElectricityPathHasBeenCut(VD_Quad electricityRemoved)
	{
		if(electricityCanBeCut)
		{
			pfModule.CheckIfElectricityPathHasBeenCut(electricityRemoved);
		}
	}

	public void CheckIfElectricityPathHasBeenCutOutside(VD_Quad electricityRemoved)
	{
		if(electricityCanBeCut)
		{
			pfModule.CheckIfElectricityPathHasBeenCutOutside(electricityRemoved);
		}
	}
	
	/// <summary>
	/// Reallocates reader slots only when the current terrain's id differs from lastTerrainId, and
	/// loads that terrain immediately so the player's own terrain is never left partly read. The
	/// loop then advances each reader in turn, up to the pool size or the terrain count. It stops
	/// at the first reader whose ContinueReading returns false. allReaded stays true only while
	/// every reader visited so far reports itself read.
	/// </summary>
	private void UpdateDynamicTerrainLoading()
	{
		VD_Terrain currentTerrainBorn = gameWorldManager.GetCurrentTerrain();
		// The Unity object conversion to bool is false for null and for destroyed terrains.
		if(currentTerrainBorn && lastTerrainId != currentTerrainBorn.id)
		{
			List<VD_Terrain> newTerrains = currentTerrainBorn.GetNearestTerrains();
			ReAllocateTerrainTextureReaders(newTerrains);
			
			if(!currentTerrainBorn.IsReaded())
			{
				currentTerrainBorn.ForceLoadEntireTerrain();
			}
			
			lastTerrainId = currentTerrainBorn.id;
		}
		
		bool couldReadThisFrame = true;
		bool allReaded = true;
		for(int cReader = 0; cReader < terrainTextArray.Length && couldReadThisFrame && cReader < levelTerrains.Count; cReader++)
		{
			if(allReaded)
			{
				allReaded = terrainTextArray[cReader].IsReaded();
			}
			couldReadThisFrame = terrainTextArray[cReader].ContinueReading();
		}
		
		UpdateFrameRateVars(couldReadThisFrame, allReaded);
	}
	
	/// <summary>
	/// True while the time since the end of the previous UpdateFrameRateVars call fits in
	/// maxTimePerFrame.
	/// </summary>
	public bool CanContinueReading()
	{
		return ( Time.realtimeSinceStartup - lastFrameTime ) <= maxTimePerFrame;
	}
	
	/// <summary>
	/// Counts frames that needed reading and frames that could finish their reading. After
	/// numSamples frames it adjusts the budget. For example, with 50 reading frames and 48
	/// successful, the ratio is 0.96, above 0.9, so the minimum framerate rises by 1 and the budget
	/// shrinks. With 5 of 50, the ratio is 0.1, below 0.2, so the minimum drops by 1 and the budget
	/// grows.
	/// </summary>
	private void UpdateFrameRateVars(bool couldReadThisFrame, bool isAllReaded)
	{
		currentSamples++;
		if(!isAllReaded)
		{
			currentSamplesThatHadToRead++;
			if(couldReadThisFrame)
			{
				currentSamplesThatCouldRead++;
			}
		}
		else
		{
			// While all readers are done, the minimum framerate is pinned back to the target minus
			// the loading margin every frame.
			SetMinFramerate(Application.targetFrameRate - framesForTerrainLoadingFramerate);
		}
		
		if(currentSamples >= numSamples)
		{
			if(currentSamplesThatHadToRead != 0)
			{
				readRatio = (float)currentSamplesThatCouldRead/((float)currentSamplesThatHadToRead);
			    if(readRatio > maxReadFramesRatio)
				{
					SetMinFramerate(currentMinFramerate + 1.0f);
				}
				else if(readRatio < minReadFramesRatio)
				{
					SetMinFramerate(currentMinFramerate - 1);
				}
			}
			else
			{
				readRatio = -1;
			}
			
			currentSamples = 0;
			currentSamplesThatCouldRead = 0;
			currentSamplesThatHadToRead = 0;
		}
		
		// Marks the start point that CanContinueReading measures from.
		lastFrameTime = Time.realtimeSinceStartup;
	}
	
	
	/// <summary>
	/// Closes the stroke on the last painted terrain, if there is one, so the next touch begins a
	/// separate line.
	/// </summary>
	private void EndCurrentPaint()
	{
		if(lastTerrainPainted)
		{
			lastTerrainPainted.EndCurrentPaint();
		}
	}
	
	/// <summary>
	/// Screen position of the previous touch; Reset sets it to -1 so the first touch never matches
	/// it.
	/// </summary>
	private float lastScreenX;
	private float lastScreenY;
	
	private bool hasTouchedPaintableLastTimePainted = false;
	
	private TerrainColor lastSpriteColor;
	/// <summary>
	/// Update copies hasTouchedPaintable here each frame and clears it, so this holds the previous
	/// frame's result.
	/// </summary>
	private bool hasTouchedPaintableLastFrame = false;
	private bool hasTouchedPaintable = false;
	
	public int maxYellowIterationsPerFrame = 5;
	private bool hasDeletedAllPaintingsThisFrame = false;
	private bool hasDeletedAllPaintingsLastFrame = false;
	/// <summary>
	/// Cleared at the end of every UpdatePhysics call; callers count yellow iterations against
	/// maxYellowIterationsPerFrame.
	/// </summary>
	private int numberOfYellowIterationsThisFrame = 0;
	
	public int pathfindingReduction = 2;
	
	/// <summary>
	/// Clears the per-attempt painting and deletion state, seeds the last sprite color from the
	/// selected brush, and restores the physics threshold. mCurrentFrames is not cleared here.
	/// </summary>
	public void Reset()
	{
		lastScreenX = -1;
		lastScreenY = -1;
		
		hasTouchedPaintable = false;
		hasTouchedPaintableLastFrame = false;
		hasTouchedPaintableLastTimePainted = false;

		lastSpriteColor = brushManager.GetSelectedBrushTerrainColor();
		hasDeletedAllPaintingsThisFrame = false;
		hasDeletedAllPaintingsLastFrame = false;
		
		numberOfYellowIterationsThisFrame = 0;
		
		SetCanUpdateBrownStuff(true);
		
		mCurrentTimeToUpdatePhysics = maximumTimeToUpdatePhysics;
    }
	
	/// <summary>
	/// Re-sorts objects into sleeping or enabled from their current positions, and restarts the
	/// reading budget.
	/// </summary>
	public void LateReset()
	{
		UpdateSleepingObjects();
		InitFrameRateVars();
	}
	
	/// <summary>
	/// Paints with the default arguments: no painter, only on read terrains, and backgrounds not
	/// ignored.
	/// </summary>
	public bool PaintPoint(Vector3 worldPoint, TerrainColor color, bool doRecentVertexAnimation)
	{
		return PaintPoint(worldPoint, color, doRecentVertexAnimation, null, false, false);
	}
	
	public bool PaintPoint(Vector3 worldPoint, TerrainColor color, bool doRecentVertexAnimation, VD_TerrainPainter terrainPainter)
	{
		return PaintPoint(worldPoint, color, doRecentVertexAnimation, terrainPainter, false, false);
	}
	
	/// <summary>
	/// Searches every terrain (no starting terrain) for the one containing the point. It paints
	/// only if that terrain is read, or readTerrainPainting is true, and it has a reader. The
	/// return value is PaintBrush's out flag; it is false when no terrain or no reader was found.
	/// </summary>
	public bool PaintPoint(Vector3 worldPoint, TerrainColor color, bool doRecentVertexAnimation, VD_TerrainPainter terrainPainter, bool readTerrainPainting, bool ignoreBackgorunds)
	{
		TerrainColor paintedColor = TerrainColor.White;
        Vector2 terrainPixel = Vector2.zero;

		VD_Terrain paintableTerrain = CalculateCurrentTerrain(worldPoint, null, ref terrainPixel);
		bool paintedOnMagmaOrElectricOrIce = false;
		
		if(paintableTerrain != null)
		{
			if(readTerrainPainting || paintableTerrain.IsReaded())
			{
                if(paintableTerrain.terrainReader != null)
                {
                    paintableTerrain.PaintBrush((int)terrainPixel.x, (int)terrainPixel.y, brushManager.GetBrushFromColor(color), doRecentVertexAnimation, false, out paintedOnMagmaOrElectricOrIce, ignoreBackgorunds, ref paintedColor, false, terrainPainter);
                }
			}
		}
		
		return paintedOnMagmaOrElectricOrIce;
	}
	
	
	/// <summary>
	/// Every read terrain is processed, and the results are combined, so the method returns true if
	/// any terrain removed something.
	/// </summary>
	public bool RemovePaintingsOutsideQuad(RemovePaintingsMode removePaintingMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad)
	{
		int currTerrain = 0;
		bool removedSomething = false;
		
		for(currTerrain = 0; currTerrain < levelTerrains.Count; currTerrain++)
		{
			if(levelTerrains[currTerrain].IsReaded())
			{
				bool removedSomethingThisTerrain = levelTerrains[currTerrain].RemovePaintingsOutside(removePaintingMode, removeQuad, usePainting, brushSizeMargin, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad);
				removedSomething = removedSomething || removedSomethingThisTerrain;
			}
		}
		
		return removedSomething;
	}
	
	public bool RemovePaintingsInsideQuad(RemovePaintingsMode removePaintingMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad)
	{
		return RemovePaintingsInsideQuad(removePaintingMode, removeQuad, usePainting, brushSizeMargin, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad, false, TerrainColor.Black);
	}
	
	public bool RemovePaintingsInsideQuad(RemovePaintingsMode removePaintingMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad, bool removeOnlyOneColor, TerrainColor colorToRemove)
	{
		int currTerrain = 0;
		bool removedSomething = false;
		
		for(currTerrain = 0; currTerrain < levelTerrains.Count; currTerrain++)
		{
			if(levelTerrains[currTerrain].IsReaded() && levelTerrains[currTerrain].HasBeenPainted())
			{
				// The call is written before the OR so that removal still runs on every terrain
				// after one has already succeeded.
				removedSomething = (levelTerrains[currTerrain].RemovePaintings(removePaintingMode, removeQuad, usePainting, brushSizeMargin, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad, removeOnlyOneColor, colorToRemove)) || removedSomething;
			}
		}
		
		return removedSomething;
	}
	
	/// <summary>
	/// Stops at the first read, painted terrain that reports painting within the radius.
	/// </summary>
	public bool HasPaintingInsideRadium(Vector3 center, float radium)
	{
		int currTerrain = 0;
		bool hasPainting = false;
		
		for(currTerrain = 0; currTerrain < levelTerrains.Count && !hasPainting; currTerrain++)
		{
			if(levelTerrains[currTerrain].IsReaded() && levelTerrains[currTerrain].HasBeenPainted())
			{
				hasPainting = levelTerrains[currTerrain].HasPaintingInsideRadium(center, radium);
			}
		}
		
		return hasPainting;
	}
	
	/// <summary>
	/// Changes lastSpriteColor only when the color from the last PaintNextTouch is neither the
	/// non-paintable color nor white.
	/// </summary>
	public void FastAccessChangeColor(TerrainColor terrainColor)
	{
		if(spritePaintedColor != TerrainColor.NonTraspasableNonPaintable && spritePaintedColor != TerrainColor.White)
		{
			lastSpriteColor = terrainColor;
		}
	}
	
	/// <summary>
	/// Selected brush color at the start of PaintNextTouch; PaintTouch can overwrite it through
	/// ref.
	/// </summary>
	private TerrainColor spritePaintedColor;
	
	/// <summary>
	/// Converts a screen touch into terrain pixels and paints it. Consecutive touches on the same
	/// terrain continue one stroke. When a touch lands on a different terrain than the previous
	/// one, the stroke is split at both terrain edges so the line stays continuous.
	/// </summary>
	public void PaintNextTouch(float screenX, float screenY, bool newLine)
	{
        // The magenta flag survives only if the touch has not moved and the flag was already set.
        brushManager.SetHasPaintedOnMagenta(screenX == lastScreenX && screenY == lastScreenY && brushManager.HasPaintedOnMagenta());
        spritePaintedColor = brushManager.GetSelectedBrushTerrainColor();
		
		lastScreenX = screenX;
		lastScreenY = screenY;
		
		hasTouchedPaintable = false;
		
		Vector3 worldPoint = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screenX, screenY, 0));
		
		if(newLine)
		{
			EndCurrentPaint();
		}
		
		VD_Terrain paintableTerrain;
		Vector2 terrainPixel = Vector2.zero;
		// Starts the lookup from the last painted terrain, so the common case checks that terrain
		// and its connections before scanning the whole list.
		paintableTerrain = CalculateCurrentTerrain(worldPoint, lastTerrainPainted, ref terrainPixel);

		// A new line is forced when nothing was painted before or when this is the first touch
		// after a level start or respawn.
		newLine = (newLine || lastTerrainPainted == null || firstTouch);
		// The previous "touched paintable" state carries over only while the stroke stays on the
		// same terrain.
		hasTouchedPaintableLastTimePainted = hasTouchedPaintableLastTimePainted && lastTerrainPainted != null && lastTerrainPainted == paintableTerrain;

		if(paintableTerrain != null && !paintableTerrain.IsReaded())
		{
			// Loads an unread terrain synchronously so the touch is not lost.
			paintableTerrain.ForceLoadEntireTerrain();
		}
		
		if(paintableTerrain != null && paintableTerrain.IsReaded())
		{
			if(newLine || lastTerrainPainted == paintableTerrain)
			{
				hasTouchedPaintable = paintableTerrain.PaintTouch((int)terrainPixel.x, (int)terrainPixel.y, newLine, hasTouchedPaintableLastTimePainted, ref spritePaintedColor, lastSpriteColor);
			}
			else
			{
				TerrainColor currentColor = brushManager.GetSelectedBrushTerrainColor();
				 
				Vector2 firstTerrainPixel = Vector2.zero;
				Vector2 secondTerrainPixel = Vector2.zero;
				// Walks from the previous world point toward the current one in unit steps. If
				// both points are equal, direction is zero and the loops do not run. Example: old
				// quad up to x=4.5, new quad from x=6, moving from (0,0) to (10,0). The first loop
				// stops at 5 and steps back to 4 to end the old stroke. The second stops at 6 and
				// steps on to 7 to start the new one.
				Vector3 direction = worldPoint - lastWorldPoint;
				direction.Normalize();
				Vector3 worldCollisionPoint = lastWorldPoint;
				while(lastTerrainPainted.quad.IsPointInsideQuad(worldCollisionPoint) && direction != Vector3.zero)
				{
					worldCollisionPoint += direction;
				}
				worldCollisionPoint -= direction;
				Vector3 lastWorldCollisionPoint = worldCollisionPoint;
				CalculateCurrentTerrain(lastWorldCollisionPoint, lastTerrainPainted, ref firstTerrainPixel);
				while(!paintableTerrain.quad.IsPointInsideQuad(worldCollisionPoint) && direction != Vector3.zero)
				{
					worldCollisionPoint += direction;
				}
                worldCollisionPoint += direction;
				Vector3 newWorldCollisionPoint = worldCollisionPoint;
                CalculateCurrentTerrain(newWorldCollisionPoint, paintableTerrain, ref secondTerrainPixel);
				
				// Ends the stroke at the old terrain's edge pixel, starts a new line at the new
				// terrain's edge, then continues to the touched pixel.
				hasTouchedPaintable = lastTerrainPainted.PaintTouch((int) firstTerrainPixel.x, (int) firstTerrainPixel.y, false, hasTouchedPaintableLastFrame, ref currentColor, lastSpriteColor);
				paintableTerrain.PaintTouch((int) secondTerrainPixel.x, (int) secondTerrainPixel.y, true, hasTouchedPaintableLastTimePainted, ref currentColor, lastSpriteColor);
				
				paintableTerrain.PaintTouch((int)terrainPixel.x, (int)terrainPixel.y, false, hasTouchedPaintableLastFrame, ref currentColor, lastSpriteColor);
			}
		}
		
		lastWorldPoint = worldPoint;
		lastTerrainPainted = paintableTerrain;
		firstTouch = false;
		
		// The particle position comes from the input manager's world mouse position, not from
		// screenX and screenY.
		brushManager.ShowPaintingParticleEffect(new Vector3(inputManager.GetWorldMousePosition().x, inputManager.GetWorldMousePosition().y, 0), spritePaintedColor, newLine);
	
		hasTouchedPaintableLastTimePainted = hasTouchedPaintable;

		lastSpriteColor = spritePaintedColor;
	}
	
	/// <summary>
	/// Clears the caller's list and refills it with every terrain whose quad overlaps the given
	/// quad.
	/// </summary>
	public void CalculateOverlappingTerrains(VD_Quad quad, ref List<VD_Terrain> listOfTerrains)
	{
		listOfTerrains.Clear();
		for(int cTerrain = 0; cTerrain < levelTerrains.Count; cTerrain++)
		{
			if(quad.Overlaps(levelTerrains[cTerrain].quad))
			{
				listOfTerrains.Add(levelTerrains[cTerrain]);
			}
		}
	}
	
	/// <summary>
	/// Compares distances to quad centers. The strict comparison keeps the first terrain on ties,
	/// and the method returns null when there are no terrains.
	/// </summary>
	public VD_Terrain CalculateNearestTerrain(Vector3 position)
	{
		int currentTerrainPositioned = -1;
		float minDistance = float.PositiveInfinity;
		
		{
			float currentDistance;
			for(int cTerrain = 0; cTerrain < levelTerrains.Count; cTerrain++)
			{
				currentDistance = Vector3.Distance(position, levelTerrains[cTerrain].quad.center);
				if(currentDistance < minDistance)
				{
					minDistance = currentDistance;
					currentTerrainPositioned = cTerrain;
				}
			}
		}
		
		if(currentTerrainPositioned != -1)
		{
			return (levelTerrains[currentTerrainPositioned]);
		}
		
		return null;
	}
	
	/// <summary>
	/// With no current terrain it returns the first terrain in the list that contains the position.
	/// Otherwise it checks the current terrain, then its connections. terrainPixel is written only
	/// when a terrain is returned; otherwise the caller's value is left as it was.
	/// </summary>
	public VD_Terrain CalculateCurrentTerrain(Vector3 position, VD_Terrain currentTerrain, ref Vector2 terrainPixel)
	{
		VD_Terrain terrainPositioned = null;
		Vector2 newTerrainPixel = Vector2.zero;

		if(currentTerrain == null)
		{
			bool found = false;
			
			for(int cTerrain = 0; cTerrain < levelTerrains.Count && !found; cTerrain++)
			{
				found = levelTerrains[cTerrain].IsInsideTerrain(position, ref newTerrainPixel);
				if(found)
				{
					terrainPositioned = levelTerrains[cTerrain];
				}
			}
		}
		else
		{
			bool found = currentTerrain.IsInsideTerrain(position, ref newTerrainPixel);
			if(found)
			{
				terrainPositioned = currentTerrain;
			}
			else
			{
				for(int cTerrain = 0; cTerrain < currentTerrain.terrainConnections.Count && !found; cTerrain++)
				{
					found = currentTerrain.terrainConnections[cTerrain].IsInsideTerrain(position, ref newTerrainPixel);
					if(found)
					{
						terrainPositioned = currentTerrain.terrainConnections[cTerrain];
					}
				}
				
				if(!found)
				{
					CalculateCurrentTerrain(position, null, ref newTerrainPixel);
				}
			}
		}

		if(terrainPositioned == null)
		{
			terrainPositioned = null;
		}
		else
		{
			terrainPixel = newTerrainPixel;
		}
		
		return terrainPositioned;
	}
	
	/// <summary>
	/// Points along z toward this manager's own z plane: +z when the position is behind it, -z
	/// otherwise, including when it is equal.
	/// </summary>
	public Vector3 CalculateRaycastDirection(Vector3 position)
	{
		Vector3 direction;
		if(position.z < transform.position.z)
		{
			direction = new Vector3(0, 0, 1);
		}
		else
		{
			direction = new Vector3(0, 0, -1);
		}
		
		return direction;
	}
	
	/// <summary>
	/// Links the new terrain both ways to each existing terrain whose quad overlaps it within
	/// connectionBorder, unless the pair is disabled. It then takes the next index as its id.
	/// </summary>
	public void AddTerrain(VD_Terrain terrain)
	{
		for(int cTerrain = 0; cTerrain < levelTerrains.Count; cTerrain++)
		{
			if(TerrainConnectionIsPossible(levelTerrains[cTerrain], terrain) && levelTerrains[cTerrain].quad.Overlaps(terrain.quad, connectionBorder, connectionBorder))
			{
				terrain.AddConnection(levelTerrains[cTerrain]);
				levelTerrains[cTerrain].AddConnection(terrain);
			}
		}
		terrain.id = levelTerrains.Count;
		levelTerrains.Add(terrain);
	}
	
	/// <summary>
	/// Returns false as soon as any disabled pair matches, and true when the list is empty.
	/// </summary>
	private bool TerrainConnectionIsPossible(VD_Terrain terrain1, VD_Terrain terrain2)
	{
		bool possibleConnection = true;
		for(int cTerrainPair = 0; cTerrainPair < levelDisabledTerrainConnections.Count && possibleConnection; cTerrainPair++)
		{
			possibleConnection = !levelDisabledTerrainConnections[cTerrainPair].IsTerrainPair(terrain1, terrain2);
		}
		
		return possibleConnection;
	}
	
	public bool HasTouchedPaintableLastFrame()
	{
		return hasTouchedPaintableLastFrame;
	}
	
	/// <summary>
	/// Objects enabled this frame keep the contacts given by CheckCollisionsForNewEnabledObject.
	/// </summary>
	private void ResetAllCollisionsWithObjects()
	{
		for(int cPhysic = 0; cPhysic < enabledPhysicsObjects.Count; cPhysic++)
		{
			if(!enabledPhysicsObjects[cPhysic].enabledThisFrame)
			{
				enabledPhysicsObjects[cPhysic].collisionInfo.ResetCollisionsWithObjects();
			}
		}
	}
	
	public void UnMarkAllPhysicsObjects()
	{
		for(int cPhysic = 0; cPhysic < enabledPhysicsObjects.Count; cPhysic++)
		{
			enabledPhysicsObjects[cPhysic].marked = false;
		}
	}
	
	/// <summary>
	/// For each enabled object A that checks collisions, tests it against every enabled B. Contacts
	/// are added only to A; B gets its own contacts when it is the outer object. Pairs where either
	/// object was enabled this frame are skipped. Trigger A objects only report overlaps with
	/// non-trigger objects that can activate triggers. A's enabledThisFrame is cleared after its
	/// pass, so the flag lasts one step.
	/// </summary>
	private void CheckPhysicsObjectsCollisionsAndResolve()
	{
		for(int cPhysicA = 0; cPhysicA < enabledPhysicsObjects.Count; cPhysicA++)
		{
			VD_Physics physicA = enabledPhysicsObjects[cPhysicA];
			if(physicA.HasToCheckCollisions() && physicA.IsEnabled())
			{
				for(int cPhysicB = 0; cPhysicB < enabledPhysicsObjects.Count; cPhysicB++)
				{
					VD_Physics physicB = enabledPhysicsObjects[cPhysicB];
					if(physicB.IsEnabled() && physicA.CanCollisionWith(physicB) && physicB.CanCollisionWith(physicA))
					{
						if(!physicA.IsTrigger() && !physicB.IsTrigger())
						{
							if(!physicA.enabledThisFrame && !physicB.enabledThisFrame)
							{
								// Set once a side has been classified, so later side tests and the
								// swept checks below are skipped for this pair.
								bool isFreeCollisionCheck = false;
								
								{
									// The first test needs a current overlap and uses last-frame
									// positions to decide which side A came from. Example: with a
									// margin of 1, A's last y of 10 and bottom bound of -5 give 6,
									// which is at least B's top of 6, so A is on B's floor.
									if((!isFreeCollisionCheck) && physicA.quad.Overlaps(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
									{
										Vector3 velocityA = physicA.transform.position - physicA.GetLastPosition();
										Vector3 velocityB = physicB.transform.position - physicB.GetLastPosition();
									
										if(velocityA.y <= velocityB.y)
										{
											if(physicA.GetLastPosition().y + physicA.quad.bottomBound + objectCollisionMargin >= physicB.quad.topBound + physicB.transform.position.y)
											{
												if(!physicA.disableCollisionsFromFloor)
												{
                                                    physicA.AddCollisionWithObject(Direction.Floor, physicB);
                                                }
                                                isFreeCollisionCheck = true;
											}
										}
										
										if(!isFreeCollisionCheck && velocityA.y >= velocityB.y)
										{
											if(physicA.GetLastPosition().y + physicA.quad.topBound - objectCollisionMargin <= physicB.quad.bottomBound + physicB.transform.position.y)
											{
												// A roof contact for A is suppressed by B's floor
												// flag, since it is B resting on A.
												if(!physicB.disableCollisionsFromFloor)
												{
                                                    physicA.AddCollisionWithObject(Direction.Roof, physicB);
                                                }
                                                isFreeCollisionCheck = true;
											}
										}
										
										if(!isFreeCollisionCheck && velocityA.x <= velocityB.x)
										{
											if(physicA.GetLastPosition().x + physicA.quad.leftBound + objectCollisionMargin >= physicB.quad.rightBound + physicB.transform.position.x)
											{
												physicA.AddCollisionWithObject(Direction.Left, physicB);
                                                isFreeCollisionCheck = true;
											}
										}
										
										if(!isFreeCollisionCheck && velocityA.x >= velocityB.x)
										{
											if(physicA.GetLastPosition().x + physicA.quad.rightBound - objectCollisionMargin <= physicB.quad.leftBound + physicB.transform.position.x)
											{
												physicA.AddCollisionWithObject(Direction.Right, physicB);
												isFreeCollisionCheck = true;
											}
										}
									}
								}

								// Swept checks for pairs with no current overlap. Each needs
								// overlap on the other axis at both the last and current
								// positions, and a crossing of the facing edges between frames.
								// Each continue moves on to the next B.
								if(!isFreeCollisionCheck)
								{
									if(physicA.quad.OverlapsX(physicB.quad, 0, 0, physicA.GetLastPosition(), physicB.GetLastPosition()) && physicA.quad.OverlapsX(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
									{
										if(physicA.GetLastBottomCenterPosition().y + objectCollisionMargin >= physicB.GetLastTopCenterPosition().y)
										{
											if(physicA.GetBottomCenterPosition().y - objectCollisionMargin <= physicB.GetTopCenterPosition().y)
											{
												if(physicA.GetVelocity().y <= physicB.GetVelocity().y)
												{
													if(!physicA.disableCollisionsFromFloor)
													{
														physicA.AddCollisionWithObject(Direction.Floor, physicB);
													}
													continue;
												}
											}
										}
									}
									
									if(physicA.quad.OverlapsX(physicB.quad, 0, 0, physicA.GetLastPosition(), physicB.GetLastPosition()) && physicA.quad.OverlapsX(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
									{
										if(physicB.GetLastBottomCenterPosition().y + objectCollisionMargin >= physicA.GetLastTopCenterPosition().y)
										{
											if(physicB.GetBottomCenterPosition().y - objectCollisionMargin <= physicA.GetTopCenterPosition().y)
											{
												if(physicB.GetVelocity().y <= physicA.GetVelocity().y)
												{
													if(!physicB.disableCollisionsFromFloor)
													{
														physicA.AddCollisionWithObject(Direction.Roof, physicB);
													}
													continue;
												}
											}
										}
									}
									
									if(physicA.quad.OverlapsY(physicB.quad, 0, 0, physicA.GetLastPosition(), physicB.GetLastPosition()) && physicA.quad.OverlapsY(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
									{
										if(physicA.GetLastCenterLeftPosition().x >= physicB.GetLastCenterRightPosition().x)
										{
											if(physicA.GetCenterLeftPosition().x < physicB.GetCenterRightPosition().x)
											{
												physicA.AddCollisionWithObject(Direction.Left, physicB);
												continue;
											}
										}
									}
									
									if(physicA.quad.OverlapsY(physicB.quad, 0, 0, physicA.GetLastPosition(), physicB.GetLastPosition()) && physicA.quad.OverlapsY(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
									{
										if(physicB.GetLastCenterLeftPosition().x >= physicA.GetLastCenterRightPosition().x)
										{
											if(physicB.GetCenterLeftPosition().x < physicA.GetCenterRightPosition().x)
											{
												physicA.AddCollisionWithObject(Direction.Right, physicB);
											}
										}
									}
								}
							}
						}
						else if(physicA.IsTrigger() && !physicB.IsTrigger())
						{
							if(physicB.canActivateTriggers)
							{
								if(physicA.quad.Overlaps(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
								{
									physicA.NotifyOverlaping(physicB);
								}
							}
						}
					}
				}
			}
			
			enabledPhysicsObjects[cPhysicA].enabledThisFrame = false;
		}
	}
	
	/// <summary>
	/// Also requires the object to report itself enabled.
	/// </summary>
	public bool IsSleeping(VD_Physics p)
	{
		return (sleepingPhysicsObjects.Contains(p)) && p.IsEnabled();
	}
	
	/// <summary>
	/// No effect on objects already enabled or sleeping, so a sleeping object stays sleeping.
	/// </summary>
	public void EnablePhysicsObject(VD_Physics p)
	{
		if(!enabledPhysicsObjects.Contains(p) && !sleepingPhysicsObjects.Contains(p))
		{
			disabledPhysicsObjects.Remove(p);
			enabledPhysicsObjects.Add(p);
		}
	}
	
	/// <summary>
	/// Gives p and each overlapping solid enabled object opposite side contacts, based on their
	/// horizontal centers; if the centers are equal, p counts as the left one. It does not add p to
	/// any list. enabledThisFrame protects these contacts from the next reset and from the pairwise
	/// check for one step.
	/// </summary>
	public void CheckCollisionsForNewEnabledObject(VD_Physics p)
	{
		for(int cPhysicB = 0; cPhysicB < enabledPhysicsObjects.Count; cPhysicB++)
		{
			VD_Physics physicA = p;
			VD_Physics physicB = enabledPhysicsObjects[cPhysicB];
			if(physicB.IsEnabled() && physicA.CanCollisionWith(physicB) && physicB.CanCollisionWith(physicA))
			{
				if(!physicA.IsTrigger() && !physicB.IsTrigger())
				{
					if(physicA.quad.Overlaps(physicB.quad, 0, 0, physicA.transform.position, physicB.transform.position))
					{
						if(physicA.GetCenterPosition().x <= physicB.GetCenterPosition().x)
						{
							physicB.AddCollisionWithObject(Direction.Left, physicA);
							physicA.AddCollisionWithObject(Direction.Right, physicB);
						}
						else
						{
							physicB.AddCollisionWithObject(Direction.Right, physicA);
							physicA.AddCollisionWithObject(Direction.Left, physicB);
						}
					}
				}
			}
		}
		
		p.enabledThisFrame = true;
	}
	
	/// <summary>
	/// Moves the object into the disabled list and out of both others; no effect if it is already
	/// disabled.
	/// </summary>
	public void DisablePhysicsObject(VD_Physics p)
	{
		if(!disabledPhysicsObjects.Contains(p))
		{
			disabledPhysicsObjects.Add(p);
			enabledPhysicsObjects.Remove(p);
			sleepingPhysicsObjects.Remove(p);
		}
	}

	private bool canUpdateBrownStuff;
    public void SetCanUpdateBrownStuff(bool canUpdate)
    {
        canUpdateBrownStuff = canUpdate;
    }
	
	/// <summary>
	/// Order matters: bounce state is updated before moving, the object does not move while on
	/// unread terrain, and the terrain lookup runs only if the position changed since the last
	/// frame.
	/// </summary>
	public void DoNextMovement(VD_Physics p)
	{
		p.UpdateBounceStuff();
		if(!p.IsOnNotReadedTerrain())
		{
			p.Move();
		}
		
		if(p.transform.position != p.GetLastPosition())
		{
			p.CalculateCurrentTerrain();
		}
		p.UpdateOutSideTerrainStatus();
		if (canUpdateBrownStuff)
		{
			p.UpdateBrownStuff();
		}
		p.UpdatePushingStuff();
		p.UpdateIceStuff();
	}
	
	/// <summary>
	/// Disabled objects still update red and, if allowed, brown state, and have their particles
	/// detached.
	/// </summary>
	private void UpdateDisabledObjects()
	{
		for(int cPhysicB = 0; cPhysicB < disabledPhysicsObjects.Count; cPhysicB++)
		{
			disabledPhysicsObjects[cPhysicB].UpdateRedCounter();
			if (canUpdateBrownStuff)
			{
				disabledPhysicsObjects[cPhysicB].UpdateBrownStuff();
			}
			disabledPhysicsObjects[cPhysicB].ForceUnAttachAllParticles();
		}
	}

    public void RemovePhysicsObjectFromManager(VD_Physics physicsToRemove)
    {
        enabledPhysicsObjects.Remove(physicsToRemove);
        sleepingPhysicsObjects.Remove(physicsToRemove);
        disabledPhysicsObjects.Remove(physicsToRemove);
    }

    public void EndLevel()
    {
        enabledPhysicsObjects.Clear();
        disabledPhysicsObjects.Clear();
        sleepingPhysicsObjects.Clear();
    }
	
	/// <summary>
	/// Removing at the index and then decrementing it keeps the element shifted into that slot from
	/// being skipped. An object sleeps at or beyond the radius (1000 exactly sleeps) and wakes only
	/// below it. Waking checks only distance, so an object near the position but on unread terrain
	/// wakes here and goes back to sleep on the next call.
	/// </summary>
	private void UpdateSleepingObjects()
	{
        int cPhysicB = 0;
		for(; cPhysicB < enabledPhysicsObjects.Count; cPhysicB++)
		{
			if(!enabledPhysicsObjects[cPhysicB].disableAutoSleeping)
			{
				if(enabledPhysicsObjects[cPhysicB].IsOnNotReadedTerrain() || Vector3.Distance(enabledPhysicsObjects[cPhysicB].transform.position, gameWorldManager.GetBornPosition()) >= physicsUpdateRadium)
				{
					sleepingPhysicsObjects.Add(enabledPhysicsObjects[cPhysicB]);
					enabledPhysicsObjects.RemoveAt(cPhysicB);
					cPhysicB--;
				}
			}
		}
		
		cPhysicB = 0;
		for(; cPhysicB < sleepingPhysicsObjects.Count; cPhysicB++)
		{
			if(sleepingPhysicsObjects[cPhysicB].IsNotOnTerrain())
			{
				sleepingPhysicsObjects[cPhysicB].UpdateOutSideTerrainStatus();
			}
			if(sleepingPhysicsObjects[cPhysicB].disableAutoSleeping || Vector3.Distance(sleepingPhysicsObjects[cPhysicB].transform.position, gameWorldManager.GetBornPosition()) < physicsUpdateRadium)
			{
				// The current terrain is recalculated before the object rejoins the enabled list,
				// since its position may have changed while it was asleep.
				sleepingPhysicsObjects[cPhysicB].CalculateCurrentTerrain();
				enabledPhysicsObjects.Add(sleepingPhysicsObjects[cPhysicB]);
				sleepingPhysicsObjects.RemoveAt(cPhysicB);
				cPhysicB--;
			}
		}
	}
	
	public void UpdateYellowPaintingsStuff()
	{
		numberOfYellowIterationsThisFrame = 0;
	}

	
	public void IncreaseYellowIterationsThisFrame()
	{
		numberOfYellowIterationsThisFrame++;
	}
	
	public int GetNumberOfYellowIterationsThisFrame()
	{
		return numberOfYellowIterationsThisFrame;
	}
	
	/// <summary>
	/// Moves this frame's touch and deletion flags into the last-frame fields and clears them for
	/// the new frame.
	/// </summary>
	public void Update()
	{
        hasTouchedPaintableLastFrame = hasTouchedPaintable;
        hasTouchedPaintable = false;
        hasDeletedAllPaintingsLastFrame = hasDeletedAllPaintingsThisFrame;
        hasDeletedAllPaintingsThisFrame = false;
    }

    /// <summary>
    /// In the playing state it runs the full step. The Minigame state skips sleeping and disabled
    /// updates, terrain loading, the separate player step and the screen update. A frame whose
    /// deltaTime exceeds the threshold does no physics and instead counts toward raising the
    /// threshold.
    /// </summary>
    public void UpdatePhysics()
    {
        if(menuManager.IsPlayingGameState())
        {
            if(Time.deltaTime <= mCurrentTimeToUpdatePhysics)
            {
                ResetAllCollisionsWithObjects();

                UpdateSleepingObjects();
                UpdateDisabledObjects();

                // The object from GetBornPhysics moves first, before terrain loading, and is
                // excluded by instance id from the loop that moves the others.
                if(gameWorldManager.GetBorn().GetBornPhysics().CanMove())
                {
                    DoNextMovement(gameWorldManager.GetBorn().GetBornPhysics());
                }

                UpdateDynamicTerrainLoading();

                for(int catCharacters = 0; catCharacters < enabledPhysicsObjects.Count; catCharacters++)
                {
                    if(enabledPhysicsObjects[catCharacters].CanMove() && enabledPhysicsObjects[catCharacters].GetInstanceID() != gameWorldManager.GetBorn().GetBornPhysics().GetInstanceID())
                    {
                        if(enabledPhysicsObjects[catCharacters].IsOnReadedTerrain() || enabledPhysicsObjects[catCharacters].IsNotOnTerrain())
                        {
                            DoNextMovement(enabledPhysicsObjects[catCharacters]);
                        }
                    }
                }

                // Collision order is recomputed every step. List.Sort is not stable, so objects
                // with equal keys may change order between frames.
                enabledPhysicsObjects.Sort(delegate(VD_Physics e1, VD_Physics e2) { return e1.CalculateCheckCollisionsOrder().CompareTo(e2.CalculateCheckCollisionsOrder()); });

                for(int cTerrain = 0; cTerrain < enabledPhysicsObjects.Count; cTerrain++)
                {
                    if((enabledPhysicsObjects[cTerrain].IsOnReadedTerrain() || enabledPhysicsObjects[cTerrain].IsNotOnTerrain()) && !enabledPhysicsObjects[cTerrain].ignoreTerrainCollisions)
                    {
                        enabledPhysicsObjects[cTerrain].CheckCollisionsWithTerrain();
                    }
                    else
                    {
                        enabledPhysicsObjects[cTerrain].ResetAllCollisionsWithTerrain();
                    }
                }

                CheckPhysicsObjectsCollisionsAndResolve();

                // Control and graphics updates run only after both terrain and object contacts are
                // known.
                for(int cPhysicsObjectCalculateCurrTerrain = 0; cPhysicsObjectCalculateCurrTerrain < enabledPhysicsObjects.Count; cPhysicsObjectCalculateCurrTerrain++)
                {
                    if((enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].IsOnReadedTerrain() || enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].IsNotOnTerrain()))
                    {
                        enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].UpdateControlVars();
                        enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].UpdateGraphicsDisplacement();
                    }
                }

                screenManager.UpdateCurrentScreen();
            }
            else
            {
                mCurrentFrames += 1f;

                if(mCurrentFrames > mFramesToChangeTime)
                {
                    mCurrentTimeToUpdatePhysics += 0.1f;
                    mCurrentFrames = 0;
                }
            }
        }
        else if(menuManager.GetGameState() == GameState.Minigame)
        {
            if(Time.deltaTime <= mCurrentTimeToUpdatePhysics)
            {
                ResetAllCollisionsWithObjects();

                for(int catCharacters = 0; catCharacters < enabledPhysicsObjects.Count; catCharacters++)
                {
                    if(enabledPhysicsObjects[catCharacters].CanMove())
                    {
                        if(enabledPhysicsObjects[catCharacters].IsOnReadedTerrain() || enabledPhysicsObjects[catCharacters].IsNotOnTerrain())
                        {
                            DoNextMovement(enabledPhysicsObjects[catCharacters]);
                        }
                    }
                }

                enabledPhysicsObjects.Sort(delegate(VD_Physics e1, VD_Physics e2) { return e1.CalculateCheckCollisionsOrder().CompareTo(e2.CalculateCheckCollisionsOrder()); });

                for(int cTerrain = 0; cTerrain < enabledPhysicsObjects.Count; cTerrain++)
                {
                    if((enabledPhysicsObjects[cTerrain].IsOnReadedTerrain() || enabledPhysicsObjects[cTerrain].IsNotOnTerrain()) && !enabledPhysicsObjects[cTerrain].ignoreTerrainCollisions)
                    {
                        enabledPhysicsObjects[cTerrain].CheckCollisionsWithTerrain();
                    }
                    else
                    {
                        enabledPhysicsObjects[cTerrain].ResetAllCollisionsWithTerrain();
                    }
                }

                CheckPhysicsObjectsCollisionsAndResolve();

                for(int cPhysicsObjectCalculateCurrTerrain = 0; cPhysicsObjectCalculateCurrTerrain < enabledPhysicsObjects.Count; cPhysicsObjectCalculateCurrTerrain++)
                {
                    if((enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].IsOnReadedTerrain() || enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].IsNotOnTerrain()))
                    {
                        enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].UpdateControlVars();
                        enabledPhysicsObjects[cPhysicsObjectCalculateCurrTerrain].UpdateGraphicsDisplacement();
                    }
                }
            }
            else
            {
                mCurrentFrames += 1f;

                if(mCurrentFrames > mFramesToChangeTime)
                {
                    mCurrentTimeToUpdatePhysics += 0.1f;
                    mCurrentFrames = 0;
                }
            }
        }

        // Runs in every state, even on skipped frames, so the yellow counter always restarts.
        UpdateYellowPaintingsStuff();
    }
	
	/// <summary>
	/// Lists created in Initialize. Enable, Disable and Remove keep each object in at most one of
	/// them.
	/// </summary>
	[NonSerialized]
	private List<VD_Physics> enabledPhysicsObjects;
	[NonSerialized]
	private List<VD_Physics> disabledPhysicsObjects;
	[NonSerialized]
	private List<VD_Physics> sleepingPhysicsObjects;
	/// <summary>
	/// Terrain of the previous PaintNextTouch, or null; it is the starting point for terrain
	/// lookups and stroke splitting.
	/// </summary>
	private VD_Terrain lastTerrainPainted;
	
	/// <summary>
	/// World point of the previous touch, the start of the walk that splits a stroke across
	/// terrains.
	/// </summary>
	private Vector3 lastWorldPoint;
	public VD_PathfindingModule pfModule; // Modulo de electricidad, yellow mode

	private bool firstTouch = false;

	public float maxElapsedTimeOutOfTerrain = 1.5f;
	public float minBounceHeight = 5f;
	public Vector3 autoPushWhenCantStackForce = new Vector3(100, 100, 0);
	public int minTerrainBounceAngle = 20;
	public int maxTerrainBounceAngle = 70;
    public float brownStickedPositionMargin = 2f;
    public float brownStickedPositionMarginFromGrounded = 2f;
    public float maxPositionCorrectionIfChangedTerrain = 10f;
	public float maxTerrainAngle = 60;
	public float maxSlidingAngleIfNotBorder = 89f;
	public int nearAnglesUsedToDetectSliding = 3;
	
	private List<TerrainPair> levelDisabledTerrainConnections;

    public float minGreenSidesBounceVelocity = 50f;
    public float timeToNeglectFrictionAfterCollisionWithGreenSides = 0.5f;

	public float redKillTime = 5f;

    /// <summary>
    /// Setup is done in Initialize, not here.
    /// </summary>
    public VD_PhysicsManager()
    {
    }

    /// <summary>
    /// Gates both electricity path checks; InitializeLevel sets it from whether yellow is
    /// available.
    /// </summary>
    private bool electricityCanBeCut;

	/// <summary>
	/// Filled by InitializeLevel; DeleteAllPaintingObjects iterates it, so it must have run first.
	/// </summary>
	private VD_TerrainPainter[] terrainPainterObjects;
}
