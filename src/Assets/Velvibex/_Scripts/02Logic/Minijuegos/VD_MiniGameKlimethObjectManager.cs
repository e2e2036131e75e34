using System;
using UnityEngine;
using System.Collections.Generic;

public class VD_MiniGameKlimethObjectManager : VD_Logic 
{
	/// <summary>
	/// Pairs a pooled box with the fixed x it respawns at. Both are set once in Initialize and
	/// never changed afterwards.
	/// </summary>
	private struct TScreenRegion
	{
		public GameObject mBox;
		public float mRespawnPositionX;

		public TScreenRegion(GameObject aBox, float aPositionX)
		{
			mBox = aBox;
			mRespawnPositionX = aPositionX;
		}
	}

	private List<TScreenRegion> mObjectList;
	private List<Vector3> mObjectListInitialPosition;
	public GameObject mBallon;

    private Vector3 mRespawnBoxPosition = new Vector3(0.0f, 200.0f, -6.0f);
	private float mTimer;
	private float mTimerChangeSpawn;
	private float TimerSpawnVariation;
	private float TimerChangeSpawn;
	private float TimerSpawn;
	private float TimerSpawnInitial;

	public override void Initialize()
    {
        base.Initialize();

        mObjectList = new List<TScreenRegion>();
        mObjectListInitialPosition = new List<Vector3>();

		float w = mBallon.transform.FindChild("BoxPhysics").GetComponent<VD_PhysicsMovable>().physicsWidth;
		// Boxes are laid in a row across the 480-unit-wide screen (x from -240 to 240), each slot
		// w + 1 wide. Example: w = 30 gives 480 / 31 = 15.48, so 15 boxes.
		float numberOfBoxes = 480.0f / (w + 1);			// Width of the camera + 1 for separation.
		float boxSeparation = numberOfBoxes - (int)numberOfBoxes;
		// Centre of the first box. The fractional slot count, halved and scaled by w, pads the
		// left edge. With w = 30 this is -240 + 15 + 0.24 * 30 = -217.8, and the next boxes follow
		// every 31 units, the last at 216.2.
		boxSeparation = -240.0f + w/2 + (boxSeparation/2)*w;

        Vector3 boxRespawnPosition = mRespawnBoxPosition;
        for(int i = 0; i < (int)numberOfBoxes; i++)
		{
            // Both lists are appended in the same iteration, so index i of
            // mObjectListInitialPosition belongs to mObjectList[i]. FinishAllBoxes relies on that
            // pairing.
            mObjectListInitialPosition.Add(boxRespawnPosition);
            boxRespawnPosition.x = boxSeparation;

            // Instantiate the box
            GameObject oGameObject;
            oGameObject = Instantiate(mBallon, boxRespawnPosition, Quaternion.identity) as GameObject;
            oGameObject.GetComponent<VD_LogicKlimethBox>().Initialize();

            mObjectList.Add(new TScreenRegion(oGameObject, boxSeparation));
			boxSeparation += (w + 1.0f);
		}
	}
	
	public override void Reset()
	{
		base.Reset();
		
		// TimerSpawnInitial comes from InitializeValues, which must have run before Reset or the
		// spawn interval restarts at zero.
		TimerSpawn 					= TimerSpawnInitial;
		
		// Puedo utilizar esta función aquí porque la lista de cajas 
		// ha sido inicializada en el método Initialize, que se invoca desde 
		// la clase VD_MiniGameKlimethLogic.
		FinishAllBoxes();
		
		mTimer 						= 0.0f;
		mTimerChangeSpawn 			= 0.0f;
	}
	
	public void InitializeValues(float aTimerSpawn, float aTimerChangeSpawn, float aTimerSpawnVariation)
	{
		TimerSpawn 					= aTimerSpawn;
		TimerSpawnInitial			= aTimerSpawn;
        TimerChangeSpawn            = aTimerChangeSpawn;
        TimerSpawnVariation         = aTimerSpawnVariation;
	}

	/// <summary>
	/// Spawns at the first box whose renderer is disabled. When every box is visible nothing spawns
	/// and xPos is ignored. Forced boxes are never black.
	/// </summary>
	public void ForceSpawnBox(float xPos)
    {
        // Search for a free box to respawn
        VD_LogicKlimethBox box;
		bool foundFreeBox = false;
		for (int i = 0; i < mObjectList.Count && !foundFreeBox; i++)
		{
			box = mObjectList[i].mBox.GetComponent<VD_LogicKlimethBox>();
			if (!box.GetRenderer().enabled)
			{
				foundFreeBox = true;
                // Spawn Box.
                Vector3 pos = mRespawnBoxPosition;
                pos.x = xPos;
                gameWorldManager.RecycleGameObject(box.gameObject, pos, box.transform.rotation);
				box.Empieza( GenerateRandomNonBlackColor(), true);
                box.GetComponentInChildren<VD_Physics>().SetPositionWithoutDetectingCollisions(pos);
			}
		}
    }

	/// <summary>
	/// Actualiza la generacion de cajas.
	/// El ritmo de operacion se incrementa cada n segundos
	/// </summary>
	public void UpdateManager()
	{
		// Si han pasado el tiempo actualizamos la variable para que lo haga la caja de Klimeth.
		float dt = Time.deltaTime;
		
		mTimer 					        += dt;
		mTimerChangeSpawn 		        += dt;
		
		// One spawn attempt per interval. The timer goes back to zero even when every box is busy,
		// so that tick is lost, and any time past TimerSpawn is dropped.
		if (mTimer > TimerSpawn)
		{
			bool found = false;
			
			// Create the index where the algorithm begins to seach from.
			int index = (int)(UnityEngine.Random.value * mObjectList.Count);
			
			// Iterator that controls that we only iterate the complete list once.
			int i = 0;
			// Random.value can return exactly 1, which gives index == Count, so the index is
			// clamped to the last box.
			if (index == mObjectList.Count) 
			{
				index = mObjectList.Count - 1;
			}
			int j = index;

			// Checks each box at most once, wrapping from the end back to 0, so a free box is
			// found wherever it sits relative to the random start. With an empty list the loop
			// never runs.
			while (i < mObjectList.Count && !found)
            {
                if (mObjectList[j].mBox.GetComponent<VD_LogicKlimethBox>().GetCurrentState() == LogicState.Disactivated)
                {
                    // Found a box to spawn. Stop the loop.
                    found = true;

                    // Spawn Box.
                    Vector3 pos = mRespawnBoxPosition;
                    pos.x = mObjectList[j].mRespawnPositionX;
					gameWorldManager.RecycleGameObject(mObjectList[j].mBox.gameObject, pos, mObjectList[j].mBox.transform.rotation);
					mObjectList[j].mBox.GetComponentInChildren<VD_Physics>().SetPositionWithoutDetectingCollisions(pos);
                    mObjectList[j].mBox.GetComponent<VD_LogicKlimethBox>().Empieza(GenerateRandomColor(), false);
				}
                
				i++;
                j = (j + 1) % mObjectList.Count;
			}
			
			mTimer = 0.0f;
		}
		
		// Cada "secondsEachTimeTimerChange" segundos aumentamos le tiempo de generacion de cajas un cierto valor.
		if(mTimerChangeSpawn > TimerChangeSpawn)
		{
			// Difficulty ramp. Example: TimerSpawn 2, variation 0.2, a change every 10 s reaches
			// the 0.4 floor after 80 s.
			TimerSpawn -= TimerSpawnVariation;
			
			// Para evitar que se vuelva muy complicado metemos una cota inferior de 0.4f segundos.
			if(TimerSpawn < 0.4f)
			{
				TimerSpawn = 0.4f;
			}

			
			mTimerChangeSpawn = 0.0f;
		}
	}

	/// <summary>
	/// Genera un color aleatorio sin tener en cuenta el negro.
	/// </summary>
    private TerrainColor GenerateRandomNonBlackColor()
    {
        // Five equal bands map to the five non-black colours. A value of exactly 5 matches no band
        // and keeps the default Blue.
        float value = UnityEngine.Random.value * 5.0f;
        TerrainColor color = TerrainColor.Blue;

        if(value < 1.0f)
		{
			color = TerrainColor.Blue;
		}
		else if(value < 2.0f)
		{
			color = TerrainColor.Green;
		}
		else if(value < 3.0f)
		{
			color = TerrainColor.Brown;
		}
		else if(value < 4.0f)
		{
			color = TerrainColor.Red;
		}
		else if(value < 5.0f)
		{
			color = TerrainColor.Yellow;
		}

		return color;
	}
	
	/// <summary>
	/// Genera un color aleatorio.
	/// </summary>
	private TerrainColor GenerateRandomColor()
    {
		// Six equal bands, so each colour, black included, has a 1 in 6 chance. A value of exactly
		// 6 falls to Black.
		float value = UnityEngine.Random.value * 6.0f;
		TerrainColor color = TerrainColor.Blue;
		
		if(value < 1.0f)
		{
			color = TerrainColor.Blue;
		}
		else if(value < 2.0f)
		{
			color = TerrainColor.Green;
		}
		else if(value < 3.0f)
		{
			color = TerrainColor.Brown;
		}
		else if(value < 4.0f)
		{
			color = TerrainColor.Red;
		}
		else if(value < 5.0f)
		{
			color = TerrainColor.Yellow;
		}
		else
		{
			color = TerrainColor.Black;
		}
		
		return color;
	}
    
	/// <summary>
	/// Liberamos todas las cajas visibles.
	/// </summary>
	public void FinishAllBoxes()
    {
		// Needs Initialize to have filled both lists with matching indices. The physics child is
		// moved back before Finish is called.
		for(int i = 0; i < mObjectList.Count; i++)
		{
			mObjectList[i].mBox.transform.FindChild("BoxPhysics").transform.position = mObjectListInitialPosition[i];
			mObjectList[i].mBox.GetComponent<VD_LogicKlimethBox>().Finish();
		}
	}
}
