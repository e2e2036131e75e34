/*
 * Pools the falling foods and one bonus object, and decides when and where each appears.
 * Initialize pre-creates four instances of each of seven food prefabs plus the bonus.
 * GenerateOneAliment picks an allowed type and queues a pooled instance in mSpawnList, and
 * UpdateManager shows hidden queued items at one of three spawn points. UpdateManager also wraps
 * visible foods that fall too low and times the bonus. A disabled renderer marks an object as
 * free, and both pooling and spawning rely on that. The allowed types are a growing prefix of
 * mAllAliments, and each time it changes the three vaccumores are asked to refill their menus.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class ListUtils
{
	/// <summary>
	/// In-place Fisher-Yates shuffle. n walks down from Count-1 to 1, and element n is swapped with
	/// a random index k in 0..n. Lists with zero or one element are left unchanged.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)  
	{
		System.Random rng = new System.Random();
		int n = list.Count;  
		while (n > 1) 
		{  
			n--;  
			int k = rng.Next(n + 1);
			T value = list[k];  
			list[k] = list[n];  
			list[n] = value;  
		}  
	}
}

public class VD_MinigameVaccumoreObjectManager : VD_Logic
{
	private VD_GameWorldManager			mGameWorldManager = null;
	
	/// <summary>
	/// Instances that UpdateManager cycles through for spawning.
	/// </summary>
	private List<VD_LogicAlimentVaccumore>	mSpawnList = null;
	/// <summary>
	/// Always a prefix of mAllAliments with mDifferentMenuElements+1 entries once
	/// GenerateRandomMenuForVaccumore has run.
	/// </summary>
	private List<string>					mPossibleAliments = null;
	private List<string>					mAllAliments = null;
	
	/// <summary>
	/// One pool per food type. GetFirstUnusedAliment grows a pool whenever every instance in it is
	/// visible.
	/// </summary>
	List<VD_LogicAlimentVaccumore> mAlimento1List 	= null;
	List<VD_LogicAlimentVaccumore> mAlimento2List 	= null;
	List<VD_LogicAlimentVaccumore> mAlimento3List 	= null;
	List<VD_LogicAlimentVaccumore> mAlimento4List 	= null;
	List<VD_LogicAlimentVaccumore> mAlimento5List 	= null;
	List<VD_LogicAlimentVaccumore> mAlimento6List 	= null;
	List<VD_LogicAlimentVaccumore> mAlimento7List 	= null;
		
	public GameObject mAlimento1;
	public GameObject mAlimento2;
	public GameObject mAlimento3;
	public GameObject mAlimento4;
	public GameObject mAlimento5;
	public GameObject mAlimento6;
	public GameObject mAlimento7;
	
	public GameObject mBonus;
	
	/// <summary>
	/// The three food spawn points. A and C share x=350 at different heights, and B is at x=-350.
	/// </summary>
	private Vector3 mRespawnPositionA = new Vector3(350.0f, 150.0f, -6.8f);
	private Vector3 mRespawnPositionB = new Vector3(-350.0f, 50.0f, -6.8f);
	private Vector3 mRespawnPositionC = new Vector3(350.0f, 0.0f, -6.8f);
	
	/// <summary>
	/// Lets UpdateManager avoid using the same spawn point twice in a row. Vector3.zero matches no
	/// spawn point, so the first pick is never rerolled.
	/// </summary>
	private Vector3 mLastRespawnPosition = Vector3.zero;
	
	/// <summary>
	/// Bonus spawn height. UpdateManager replaces x with a random value each time.
	/// </summary>
	private Vector3 mRespawnBonus = new Vector3(0f, 150.0f, -6.8f);
	private bool mRespawnTop = true;
	
	//Control del tiempo reaparición
	private float mTimer = 0.0f;
	
	private float mTimerBonus = 0.0f;
	
	//TiempoSpawnAlimento
	private float 					TimerSpawnAliments = 0.0f;
	
	/// <summary>
	/// Filled by InitializeValues. mTimeSpawnBonus is the current delay, redrawn on every bonus
	/// spawn.
	/// </summary>
	private float					TimerSpawnBonusMin = 0.0f;
	private float					TimerSpawnBonusVariation = 0.0f;
	private float					mTimeSpawnBonus = 0.0f;
	
	/// <summary>
	/// Set to 6 by Reset and only read through GetVaccumoreMenuSize.
	/// </summary>
	private int						mVaccumoreMenuSize = 0;
	
	//Lo que puede aparecer
	private int						mDifferentMenuElements = 0;
	
	private VD_LogicPlayerVaccumore mVaccumoreA = null;
	private VD_LogicPlayerVaccumore mVaccumoreB = null;
	private VD_LogicPlayerVaccumore mVaccumoreC = null;
		
	#region INITIALIZATION
	/// <summary>
	/// Must run before Reset, which uses mPossibleAliments and the three vaccumore references. All
	/// pooled objects start at the park position x=600.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		
		mGameWorldManager 	= FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		
		mSpawnList = new List<VD_LogicAlimentVaccumore>();
		mPossibleAliments = new List<string>();
		
		// This order decides which food types unlock first.
		mAllAliments = new List<string>() {"Alimento1", "Alimento2", "Alimento3", "Alimento4", "Alimento5", "Alimento6", "Alimento7"};
		
		
		mVaccumoreA = GameObject.Find("VaccumoreMinigameUp").GetComponent<VD_LogicPlayerVaccumore>();
		mVaccumoreB = GameObject.Find("VaccumoreMinigameCenter").GetComponent<VD_LogicPlayerVaccumore>();
		mVaccumoreC = GameObject.Find("VaccumoreMinigameDown").GetComponent<VD_LogicPlayerVaccumore>();
		
		
		mAlimento1List = new List<VD_LogicAlimentVaccumore>();
		mAlimento2List = new List<VD_LogicAlimentVaccumore>();
		mAlimento3List = new List<VD_LogicAlimentVaccumore>();
		mAlimento4List = new List<VD_LogicAlimentVaccumore>();
		mAlimento5List = new List<VD_LogicAlimentVaccumore>();
		mAlimento6List = new List<VD_LogicAlimentVaccumore>();
		mAlimento7List = new List<VD_LogicAlimentVaccumore>();
		
		GameObject searchedObject = null;
		
		//Create 4 of each type
		for(int i = 0; i < 4; i++)
		{
		// Alimento 1 	
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento1,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento1List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());
			
		// Alimento 2
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento2,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento2List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());	
			
		// Alimento 3
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento3,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento3List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());
			
		// Alimento 4
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento4,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento4List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());

		// Alimento 5
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento5,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento5List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());
			
		// Alimento 6
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento6,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento6List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());
			
		// Alimento 7
			searchedObject = 
				mGameWorldManager.CreateGameObject(
						mAlimento7,
						new Vector3(600f, 0f, -6.8f),
						Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		
			mAlimento7List.Add(searchedObject.GetComponent<VD_LogicAlimentVaccumore>());					
						
		}
		
		// Fi-Li-Or Creation
		mBonus = 
			mGameWorldManager.CreateGameObject(
					mBonus,
					new Vector3(600f, 0f, -6.8f),
					Quaternion.Euler(new Vector3(0f, 0f, 0f)));

	}
	
	/// <summary>
	/// Sets mDifferentMenuElements to 3, so after clearing, GenerateRandomMenuForVaccumore adds
	/// indices 0 to 3. That leaves Alimento1 to Alimento4 allowed, and it refills the menus with
	/// reset.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		mTimer = 0.0f;
		mRespawnTop = true;
		mLastRespawnPosition = Vector3.zero;
		
		//Timer del bonus
		mTimerBonus = 0.0f;

		mDifferentMenuElements = 3;

		mVaccumoreMenuSize = 6;

		mPossibleAliments.Clear();
		
		GenerateRandomMenuForVaccumore(true);
	}	
	#endregion
	
	#region INTERNAL_LOGIC
	
	/// <summary>
	/// The integer Random.Range excludes its maximum, so the index is always valid. The list must
	/// not be empty, which Reset ensures. The picked type's free instance is queued and the queue
	/// is reshuffled.
	/// </summary>
	public string GenerateOneAliment()
	{
		string retVal = mPossibleAliments[UnityEngine.Random.Range(0, mPossibleAliments.Count)];
		mSpawnList.Add(GetAliment(retVal));
	
		mSpawnList.Shuffle();
	
		return retVal;
	}
		
	/// <summary>
	/// Capped at Count-1 = 6, so successive calls go 3, 4, 5, 6 and then stop. At 6, all seven
	/// types are allowed.
	/// </summary>
	public void IncreaseDifferentMenuElements()
	{
		if(mDifferentMenuElements < mAllAliments.Count-1)
		{
			++mDifferentMenuElements;
		}	
	}
	
	public int GetVaccumoreMenuSize()
	{
		return mVaccumoreMenuSize;
	}
	
	/// <summary>
	/// With min 10 and variation 5, the first bonus arrives after 10 to 15 seconds of UpdateManager
	/// time.
	/// </summary>
	public void InitializeValues(float aTimerSpawnAliments, float aTimerSpawnBonusMin, float aTimerSpawnBonusVariation)
	{
		TimerSpawnAliments 				= aTimerSpawnAliments;
		
		TimerSpawnBonusMin 				= aTimerSpawnBonusMin;
		TimerSpawnBonusVariation		= aTimerSpawnBonusVariation;
		
		mTimeSpawnBonus					= aTimerSpawnBonusMin + UnityEngine.Random.value * aTimerSpawnBonusVariation;
	}
	
	// Needed for MAGNIFIER
	public void SetSpawnAlimentsTimer(float aTimerSpawnAliments)
	{
		TimerSpawnAliments = aTimerSpawnAliments;
	}
				
	/// <summary>
	/// Appends only the missing entries and never removes any. With Count 4 and
	/// mDifferentMenuElements 4, only i=4 runs and adds Alimento5. The index stays in range because
	/// of the cap of 6.
	/// </summary>
	public void GenerateRandomMenuForVaccumore(bool resetMenus)
	{
		for(int i = mPossibleAliments.Count; i < mDifferentMenuElements+1; i++)
		{
			mPossibleAliments.Add(mAllAliments[i]);
		}

		mVaccumoreA.FillVaccumoreMenu(resetMenus);
		mVaccumoreB.FillVaccumoreMenu(resetMenus);
		mVaccumoreC.FillVaccumoreMenu(resetMenus);
	}

	
	public void SetSpawningObjects(List<string> aList)
	{
		mSpawnList.Clear();
		
		for(int i = 0; i < aList.Count; i++)
		{
		}
		
		mSpawnList.Shuffle();
	}
	
	#region OBTENER_VIANDA
	
	/// <summary>
	/// Returns the first instance whose renderer is disabled. If there is none, it creates a new
	/// instance at the park position and appends it, so a pool can grow without limit.
	/// </summary>
	private VD_LogicAlimentVaccumore GetFirstUnusedAliment(
										ref List<VD_LogicAlimentVaccumore> alimentList, 
										GameObject prefabToCreate)
	{
		//buscar primero elemento no usado
		for (int i = 0; i < alimentList.Count; i++)
		{
			if(!alimentList[i].renderer.enabled)
			{
				return alimentList[i];
			}
		}
		
		GameObject aux = 
			mGameWorldManager.CreateGameObject(
					prefabToCreate,
					new Vector3(600f, 0f, -6.8f),
					Quaternion.Euler(new Vector3(0f, 180f, 0f)));

		VD_LogicAlimentVaccumore retVal = aux.GetComponent<VD_LogicAlimentVaccumore>();
		
		alimentList.Add(retVal);
		
		print(" N**** create element! ");
		return retVal;
	}
	
	/// <summary>
	/// Maps a type name to its pool. Any name outside Alimento1 to Alimento7 returns null.
	/// </summary>
	private VD_LogicAlimentVaccumore GetAliment(string s)
	{	
		switch(s)
		{
		case "Alimento1":
		{
			return GetFirstUnusedAliment(ref mAlimento1List, mAlimento1);
		}
			
		case "Alimento2":
		{
			return GetFirstUnusedAliment(ref mAlimento2List, mAlimento2);
		}
			
		case "Alimento3":
		{
			return GetFirstUnusedAliment(ref mAlimento3List, mAlimento3);
		}
			
		case "Alimento4":
		{
			return GetFirstUnusedAliment(ref mAlimento4List, mAlimento4);
		}

		case "Alimento5":
		{
			return GetFirstUnusedAliment(ref mAlimento5List, mAlimento5);
		}
			
		case "Alimento6":
		{
			return GetFirstUnusedAliment(ref mAlimento6List, mAlimento6);
		}
			
		case "Alimento7":
		{
			return GetFirstUnusedAliment(ref mAlimento7List, mAlimento7);
		}	
		
		default:
			{
				return null;
			}
		}
	}
	#endregion
	
	#endregion

	#region UPDATE

	/// <summary>
	/// One shared mTimer gates food spawns and goes to zero after each one. Even with several
	/// hidden entries, at most one food appears per TimerSpawnAliments interval, and the other
	/// hidden entries stay parked.
	/// </summary>
	public void UpdateManager()
	{
		mTimer += Time.deltaTime;
		mTimerBonus += Time.deltaTime;
		
		//Recorro la lista de alimentos spawneables
		for(int i = 0; i < mSpawnList.Count; i++)
		{					
			// Si hay alimento => no hago nada
			if(!mSpawnList[i].renderer.enabled)
			{
				if(mTimer > TimerSpawnAliments)
				{					
					Vector3 aux = Vector3.zero;
					
					float randomNumber = UnityEngine.Random.value;
					
					// Each point gets roughly a third of the picks. If the pick equals the last
					// point, one of the other two is chosen 50/50. For example, with last=A and a
					// roll of 0.2, A is rejected, and a second roll of 0.7 gives C.
					if(randomNumber < 0.333f)
					{
						if(mLastRespawnPosition == mRespawnPositionA)
						{
							if(UnityEngine.Random.value < 0.5f)
							{
								aux = mRespawnPositionB;
							}	
							else
							{
								aux = mRespawnPositionC;
							}
						}
						else
						{
							aux = mRespawnPositionA;
						}
					}
					else if(randomNumber < 0.666f)
					{
						if(mLastRespawnPosition == mRespawnPositionB)
						{
							if(UnityEngine.Random.value < 0.5f)
							{
								aux = mRespawnPositionA;
							}	
							else
							{
								aux = mRespawnPositionC;
							}
						}
						else
						{
							aux = mRespawnPositionB;
						}														
					}
					else
					{
						if(mLastRespawnPosition == mRespawnPositionC)
						{
							if(UnityEngine.Random.value < 0.5f)
							{
								aux = mRespawnPositionB;
							}	
							else
							{
								aux = mRespawnPositionA;
							}
						}
						else
						{
							aux = mRespawnPositionC;
						}						
					}
					
					mLastRespawnPosition = aux;
					
					mSpawnList[i].Activate();
					// The item is moved without collision checks and its velocity is cleared, so
					// it starts falling from rest.
					mSpawnList[i].GetComponent<VD_PhysicsMovable>().SetPositionWithoutDetectingCollisions(aux);
					mSpawnList[i].GetComponent<VD_PhysicsMovable>().SetVelocity(Vector3.zero);
					mSpawnList[i].renderer.enabled = true;
					
					// Solo cuando spawneo, desordena la lista
					mSpawnList.Shuffle();
					
					// Shuffling inside the loop keeps Count unchanged, so later indices stay valid
					// even though the order changes.
					mTimer = 0.0f;
				}
				else
				{
					//Movimiento neutro
					mSpawnList[i].GetComponent<VD_PhysicsMovable>().SetPositionWithoutDetectingCollisions(new Vector3(600f, 0f, -6.8f));
				}
			}
			else
			{
				// While this is true, a visible food that drops below y=-190 is moved to y=200 at
				// the same x with zero velocity. After NotRespawnTop, foods keep falling.
				if(mRespawnTop)
				{
					if(mSpawnList[i].GetComponent<VD_PhysicsMovable>().transform.position.y < -190.0f)
					{		
						Vector3 newPosition = mSpawnList[i].GetComponent<VD_PhysicsMovable>().transform.position;
						newPosition.y = 200.0f;
						
						mSpawnList[i].GetComponent<VD_PhysicsMovable>().SetVelocity(Vector3.zero);
						
						mSpawnList[i].GetComponent<VD_PhysicsMovable>().transform.position = newPosition;
					}		
				}		
			}
		}
		
		//Bonus Pie si esta en pantalla no logico
		if(!mBonus.renderer.enabled)
		{
			
			// A new delay is drawn on every spawn, so bonus gaps vary between min and min plus
			// variation.
			if(mTimerBonus > mTimeSpawnBonus)
			{
				mTimerBonus = 0.0f;
				mTimeSpawnBonus = TimerSpawnBonusMin + UnityEngine.Random.value * TimerSpawnBonusVariation;
				
				Vector3 aux = mRespawnBonus;
				float randomVal = UnityEngine.Random.value;
				// x lands in 0 to 140, and the height comes from mRespawnBonus.
				aux.x = randomVal * 140.0f;
				
				mBonus.GetComponent<VD_LogicBonusVaccumore>().Activate();
				
				mBonus.GetComponent<VD_PhysicsMovable>().SetPositionWithoutDetectingCollisions(aux);
				mBonus.GetComponent<VD_PhysicsMovable>().SetVelocity(Vector3.zero);	  	
			  	mBonus.renderer.enabled = true;
			  	
			  	// The bonus falls without colliding with objects or firing triggers.
			  	mBonus.GetComponent<VD_PhysicsMovable>().ignoreObjectCollisions = true;
				mBonus.GetComponent<VD_PhysicsMovable>().canActivateTriggers = false;
			  	
			  	mGameWorldManager.PlayFx("Flower_grab2", gameObject);
			}
			else
			{
				//Movimiento neutro
				mBonus.GetComponent<VD_PhysicsMovable>().SetPositionWithoutDetectingCollisions(new Vector3(600f, 0f, -6.8f));
			}
		}
		else
		{
			// Below y=-200, ComerAlimento is sent to the bonus and its ancestors.
			if(mBonus.GetComponent<VD_PhysicsMovable>().transform.position.y < -200.0f)
			{
				mBonus.SendMessageUpwards("ComerAlimento", SendMessageOptions.DontRequireReceiver);
			}
		}		
	}
	#endregion
	#region HELPER
	
	/// <summary>
	/// Called by the session logic at zero lives. Reset turns wrapping back on.
	/// </summary>
	public void NotRespawnTop()
	{
		mRespawnTop = false;
	}
	
	#endregion
}
