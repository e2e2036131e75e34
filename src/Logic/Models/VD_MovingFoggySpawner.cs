/*
 * Spawns fog objects at random points in a rectangle around the spawner and steps each of them
 * through a fixed state sequence, paced by a shared alpha cycle on their materials. Initialize
 * must run first: it creates the pool list, finds the target VD_Node and builds the material map.
 * Each UpdateState adds frame time, spawns at most one fog, then advances the alpha cycle. A spawn
 * reuses a deactivated fog or creates a new one, up to maxFogsAtOnce. Each time the cycle wraps,
 * every fog is pushed one step along its fade and move sequence. GetMoveDirection gives a heading
 * in the XY plane, towards the node or, when expanding, away from it.
 */
using UnityEngine;
using System.Collections.Generic;

// VD_MovingFoggySpawner
//
// This class spawns 'fogs' moving them to a certain place.
//

/////////////////////////////////////////////////////////////////////////////
public class VD_MovingFoggySpawner : VD_Logic 
{
	/////////////////////////////////////////////////////////////////////////////
	// 
	//							PROTECTED
	// 
	/////////////////////////////////////////////////////////////////////////////
	protected VD_Node movingToNode;
	/// <summary>
	/// Seconds since the last spawn; set back to 0 rather than reduced, so any overshoot past
	/// timeBetweenSpawns is dropped.
	/// </summary>
	protected float currentTimeSinceLastSpawn = 0f;
	protected List<VD_MovingFoggy> spawnedFogs = null;
    /// <summary>
    /// Time into the current alpha cycle; the overshoot past alphaCycleTime is carried into the
    /// next cycle.
    /// </summary>
    protected float currentAlphaCycleTime = 0.0f;
    /// <summary>
    /// Falls by 0.00001 for each spawn, so every new fog gets a slightly lower z than the one
    /// before it; after about 100,000 spawns it passes -1 and wraps.
    /// </summary>
    protected float zDisplacement = 0.0f;
    protected Dictionary<Material, MovingFoggyMaterial> fogMaterials = null;		// Each of the materials of the fogs, indexed by the prefab material
    	
    public float moveSpeed = 0.1f;
    /// <summary>
    /// Full height of the spawn rectangle, centred on the spawner: 100 gives y offsets within ±50.
    /// </summary>
    public float spawnRangeHeight = 100.0f;
    public float spawnRangeWidth = 100.0f;
    /// <summary>
    /// The check is a strict "greater than", so a spawn needs slightly more than this many seconds.
    /// </summary>
    public float timeBetweenSpawns = 0.3f;
    /// <summary>
    /// Given to each fog on every spawn, so a reused fog starts with a fresh lifetime.
    /// </summary>
    public float foggyObjectsLifeTime = 5.0f;
    /// <summary>
    /// Pool cap; once it is reached and no fog is deactivated, spawns are skipped.
    /// </summary>
    public int maxFogsAtOnce = 10;
    /// <summary>
    /// Length of one fade cycle in seconds, which is also the interval at which fog states advance.
    /// </summary>
    public float alphaCycleTime = 1.5f;

    /// <summary>
    /// Each prefab needs a MeshRenderer, read by InitMaterials, and a VD_MovingFoggy component,
    /// read on creation.
    /// </summary>
    public GameObject[] movingFoggyPrefabs;
    public bool expanding;

	/////////////////////////////////////////////////////////////////////////////
	public override void Initialize()
	{
        base.Initialize();
        spawnedFogs = new List<VD_MovingFoggy>();

		// GetMoveDirection and subclasses read this node, so a VD_Node must exist on this object
		// or one of its children.
		movingToNode = GetComponentInChildren<VD_Node>();

        InitMaterials();
	}

	/////////////////////////////////////////////////////////////////////////////
	private void InitMaterials()
	{
        fogMaterials = new Dictionary<Material, MovingFoggyMaterial>();
        Material currentMat = null;
        for (int i = 0; i < movingFoggyPrefabs.Length; ++i)
        {
            // The shared material is used as the key, so prefabs that use the same asset map to a
            // single entry.
            currentMat = movingFoggyPrefabs[i].GetComponent<MeshRenderer>().sharedMaterial;

            // Add if we do not already have a fog mat
            if (fogMaterials.ContainsKey(currentMat) == false)
            {
                fogMaterials.Add(currentMat, new MovingFoggyMaterial(currentMat));
            }
        }
	}
    
	/////////////////////////////////////////////////////////////////////////////
	public override void Reset()
	{
		base.Reset();
		// Only the timers and the depth offset return to zero; fogs already in the pool are kept.
		currentTimeSinceLastSpawn = 0f;
        currentAlphaCycleTime = 0f;
        zDisplacement = 0.0f;
    }

    //////////////////////////////////////////////////////////////////
    public Vector3 GetMoveDirection(Vector3 currentPosition)
    {
        // Dropping z keeps the direction in the XY plane. For example, a fog at (3,4) with the
        // node at (0,0) gives (0.6,0.8) when expanding and (-0.6,-0.8) when not.
        Vector3  apparentCurrentPosition = new Vector3(currentPosition.x, currentPosition.y, 0);
        Vector3 apparentPos = new Vector3(movingToNode.transform.position.x, movingToNode.transform.position.y, 0);

        Vector3 direction = apparentCurrentPosition - apparentPos;

        direction.Normalize();

        if( expanding == false )
        {
            direction = -direction;
        }

        return direction;
    }


	/////////////////////////////////////////////////////////////////////////////
	// 
	//					FOGGY OBJECTS SPAWNING AND HANDLING
	// 
	/////////////////////////////////////////////////////////////////////////////
	private int GetRandomMovingFoggyPrefabPosition()
	{
		// Unity's Random.value can return exactly 1, so with 3 prefabs the product can be 3, which
		// is then lowered to index 2.
		int random = (int)(Random.value * movingFoggyPrefabs.Length);
		if(random == movingFoggyPrefabs.Length) random--;
		return random;
	}

    ///////////////////////////////////////////////////////////
    private VD_MovingFoggy FindEmptyAntenaRaySlotOrCreateNewOne()
    {
        // The first fog found in the Disactivated state is reset and returned, so the pool only
        // grows when none is free.
        for (int i = 0; i < spawnedFogs.Count; ++i)
        {
            if (spawnedFogs[i].GetCurrentState() == LogicState.Disactivated)
            {
                spawnedFogs[i].Reset();
                return spawnedFogs[i];
            }       
        }

        if (spawnedFogs.Count < maxFogsAtOnce)
        {
            int pos = GetRandomMovingFoggyPrefabPosition();
            GameObject obj = gameWorldManager.CreateGameObject(movingFoggyPrefabs[pos], transform.position, transform.rotation);
            VD_MovingFoggy component = obj.GetComponent<VD_MovingFoggy>();
            spawnedFogs.Add(component);
            component.SetSpawner(this);
            return component;
        }

        // Null means the pool is full and every fog is active; SpawnMovingFoggy then does nothing.
        return null;
    }

    ///////////////////////////////////////////////////////////
    private void SpawnMovingFoggy()
    {
        VD_MovingFoggy fog = FindEmptyAntenaRaySlotOrCreateNewOne();

        if (fog)
        {
            zDisplacement -= 0.00001f;
            if (zDisplacement < -1.0f)
            {
                zDisplacement = 0.0f;
                // Moving every fog up by 1 in z offsets the wrap of zDisplacement, so earlier fogs
                // still sit above later ones.
                for (int i = 0; i < spawnedFogs.Count; ++i)
                {
                    spawnedFogs[i].transform.position = new Vector3( spawnedFogs[i].transform.position.x, spawnedFogs[i].transform.position.y, spawnedFogs[i].transform.position.z + 1);      
                }
                
            }
            // Subclasses override this to choose where the fog is placed.
            Vector3 spawnerPos = CalculateSpawnPosition();

            fog.transform.position = spawnerPos;
            fog.SetLifeTime(foggyObjectsLifeTime);
        }
    }

    //////////////////////////////////////////////////////////////////
    protected virtual Vector3 CalculateSpawnPosition()
    {
        // Each random term lies in [-0.5,0.5]. With a width of 100 and a value of 0.8, x becomes
        // spawner x + 30.
        float randX = (Random.value - 0.5f);
        float randY = (Random.value - 0.5f);
        float extendedPosX = transform.position.x + (randX * spawnRangeWidth);
        float extendedPosY = transform.position.y + (randY * spawnRangeHeight);
        return new Vector3(extendedPosX, extendedPosY, transform.position.z + zDisplacement);
    }

    //////////////////////////////////////////////////////////////////
	protected override LogicState UpdateState()
	{
        currentTimeSinceLastSpawn += Time.deltaTime;

        // Example: with 0.3 s between spawns and 0.016 s frames, the 19th frame reaches 0.304 and
        // spawns.
        if (currentTimeSinceLastSpawn > timeBetweenSpawns)
        {
			currentTimeSinceLastSpawn = 0f;
            SpawnMovingFoggy();
        }

        UpdateMaterials();

		// The spawner never changes its own state here.
		return currentState;
	}

	/////////////////////////////////////////////////////////////////////////////
	private void UpdateStates()
	{
        for (int i = 0; i < spawnedFogs.Count; ++i)
        {
            // Each case calls the next transition for that state, so a fog moves at most one step
            // per cycle wrap.
            switch (spawnedFogs[i].GetCurrentState())
            {
                case LogicState.WaitingToFadeOut:
                    {
                        spawnedFogs[i].FadeOut();
                    }
                    break;
                case LogicState.Idle:
                    {
                        spawnedFogs[i].FadeIn();
                    }
                    break;
                case LogicState.FadeIn:
                    {
                        spawnedFogs[i].StartMoving();
                    }
                    break;
                case LogicState.FadeOut:
                    {
                        spawnedFogs[i].Disactivate();
                    }
                    break;
                case LogicState.Moving:
                    {         
                    }
                    break;
                case LogicState.Disactivated:
                    {          
                    }
                    break;
                default:

                    break;
            }
        }
	}

	/////////////////////////////////////////////////////////////////////////////
	// 
	//							MATERIAL HANDLING
	// 
	/////////////////////////////////////////////////////////////////////////////
    protected virtual void UpdateMaterials()
    {
        // The fraction is taken before the time is added, so it runs from 0 up to about 1.
        // Example: a cycle of 1.5 s at 0.75 s gives 0.5.
        float percFade = currentAlphaCycleTime / alphaCycleTime;
        UpdateMaterialsAlpha(percFade);

        currentAlphaCycleTime += Time.deltaTime;

        if(currentAlphaCycleTime > alphaCycleTime)
        {
            currentAlphaCycleTime -= alphaCycleTime;
            // States advance just after fade-in materials reach their fullest alpha for the cycle.
            UpdateStates();
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    private void UpdateMaterialsAlpha(float perc)
    {
        foreach (KeyValuePair<Material, MovingFoggyMaterial> item in fogMaterials)
        {
            SetMaterialAlpha(item.Value.GetFadeIn(), perc);
            // Fade-out materials take the complement, so one brightens while the other dims.
            SetMaterialAlpha(item.Value.GetFadeOut(), 1.0f - perc);     
        }
    }

    /////////////////////////////////////////////////////////////////////////////
    private void SetMaterialAlpha(Material mat, float alpha)
    {
        // Sets RGB to white and keeps only the alpha, replacing any tint on the "_Color" property.
        mat.SetColor("_Color", new Color(1,1,1,alpha));
    }
}
