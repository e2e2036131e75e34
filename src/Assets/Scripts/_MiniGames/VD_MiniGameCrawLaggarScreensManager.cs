/*
 * Runs an endless side-scroller by moving the world instead of the player. Each frame,
 * UpdateScreenManager shifts the background layers, the terrain screens and the pooled obstacles
 * left by velocity times delta time. A screen whose terrain falls behind the player is moved to
 * the front of the chain, and background objects and obstacles that pass the player are hidden and
 * reused. Boxes, spikes and coins come from fixed pools of 15 each, and renderer.enabled serves as
 * the "in use" flag for every pooled object. Every 1300 scrolled units, an eight-slot sequence
 * chosen by round and difficulty is placed at the right edge. Initialize and InitializeValues must
 * both run before Reset, since Reset uses the lists Initialize builds and the coin frequency
 * InitializeValues sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_MiniGameCrawLaggarScreensManager : VD_Logic {

   /// <summary>
   /// Pairs a scrolling screen with its terrain. The fields are Transform references, so setting
   /// positions through a copy read from mScreensList still moves the scene objects.
   /// </summary>
   struct TScreenInfo{
      public Transform mScreen;
      public Transform mTerrain;

      public TScreenInfo(Transform aScreen, Transform aTerrain){
         mScreen = aScreen;
         mTerrain = aTerrain;
      }
   }

   /// <summary>
   /// One slot of an obstacle sequence. Each slot is placed 100 units right of the previous one,
   /// and X still takes up its slot.
   /// </summary>
   enum TSeqTo{
      BD, //box down
      BU, //box up
      S,  //spikes on the floor
      SB, //spikes on the box
      CU, //coin up
      CD, //coin down
      SC, //spikes and coin
      X   //nothing, empty space
   }

   /// <summary>
   /// Difficulty only moves forward, one step at a spawn once mTimerChangeDifficulty seconds have
   /// built up, and it stops at PROFESSIONAL.
   /// </summary>
   enum TDifficulty{
      PIECE_OF_CAKE,
      NORMAL,
      HARDCORE,
      PROFESSIONAL
   }

   /*
    * CONSTANTS
    */
   private const float mWidthTerrain = 480;
   /// <summary>
   /// Scrolled distance between two sequence spawns. A sequence spans 700 units (slots at 500 to
   /// 1200), so the next one's first slot appears 600 units after the previous last slot.
   /// </summary>
   private const float mDistanceGenerateSequence = 1300;

   /*
    * FUNCTION VARIABLES
    */
   private VD_GameWorldManager mGameWorldManager;

   private VD_MiniGameCrawlaggarLogic mGameLogic;
   /// <summary>
   /// Scroll speed in units per second, set by InitializeValues.
   /// </summary>
   private float mVelocity;

   private float mTimer;
   private GameObject mPlayer;

   /// <summary>
   /// Y of the last terrain at Initialize; every terrain is held at this height while scrolling.
   /// </summary>
   private float mAlturaTerrain;

   /// <summary>
   /// Index in mScreensList of the rightmost screen. A recycled screen is placed 480 units after it
   /// and then becomes the new last.
   /// </summary>
   private int mLastIndex;

   /// <summary>
   /// Seconds since a cloud or mountain last respawned. It is compared with
   /// mTimerRespawnMovingObject, which Reset sets to 3.
   /// </summary>
   private float mCurrentTimerRespawnMovingObject;
   private float mTimerRespawnMovingObject;

   /// <summary>
   /// A coin sequence replaces the difficulty pick on every round that is a multiple of this value.
   /// Zero would make the modulo in GenerateCombination throw.
   /// </summary>
   private int CoinSequenceFrequency;

   // to change the difficulty along the game this variable will be change acording
   // the time passed
   private TDifficulty mCurrentDifficulty;
   /// <summary>
   /// Grows only on frames that do not spawn, and is checked against mTimerChangeDifficulty only at
   /// a spawn.
   /// </summary>
   private float mCurrentTimerDifficulty;
   private float mTimerChangeDifficulty;


   /*
    * GAMEOBJECT LISTS
    */
   public GameObject mBox;
   /// <summary>
   /// mBox, mSpikes and mCoins are the prefabs that Initialize clones 15 times each into the pools.
   /// </summary>
   public GameObject mSpikes;
   public GameObject mCoins;

   //list containing boxes
   private List<GameObject> mBoxesList;
   /// <summary>
   /// Cached in parallel with mBoxesList, so index j in each list refers to the same box.
   /// </summary>
   private List<VD_PhysicsSolidMovable> mBoxesSolidMovable;
   private List<VD_LogicBoxCrawlaggar> mBoxesLogic;
   
   //list containing spikes
   private List<GameObject> mSpikesList;
   private List<VD_PhysicsTrigger> mSpikesPhysics;

   //list containing coins
   private List<GameObject> mCoinsList;
   private List<VD_PhysicsTrigger> mCoinsPhysics;

   /// <summary>
   /// Position of slot 0 for bottom boxes (BD) and bottom coins (CD); each later slot adds 100 on
   /// x.
   /// </summary>
   private Vector3 mPositionRespawnBoxBottom = new Vector3(500.0f, -57.0f, -6.5f);
   /// <summary>
   /// Slot 0 position for top boxes (BU, SB) and top coins (CU, SC).
   /// </summary>
   private Vector3 mPositionRespawnBoxTop = new Vector3(500.0f, 35.0f, -6.5f);
   /// <summary>
   /// Slot 0 position for spikes, used by S, SB and SC.
   /// </summary>
   private Vector3 mPositionRespawnSpikes = new Vector3(500.0f, -67.0f, -6.5f);


   /*
    * SEQUENCES VARIABLES
    */

	// to know it has reach a new difficulty and is giving 
	// the first combination to obstacles
	private bool mSpawnObstacles;

	//numeros de rondas (combinacinoes generadas)
	private int mRound;
   private List<TScreenInfo> mScreensList;

   /// <summary>
   /// Start positions recorded by Initialize and restored by Reset, index-aligned with
   /// mScreensList.
   /// </summary>
   private List<Vector3> mScreensListInitialPosition; 
   private List<Vector3> mScreensListTerrainInitialPosition;

   /*
    * LAYERS
    */
   private List<GameObject> mNubes;
   /// <summary>
   /// Scene positions of the clouds, index-aligned with mNubes, so Reset can put them back.
   /// </summary>
   private List<Vector3> mNubesInitialPosition;

   private List<GameObject> mMountains;
   private List<Vector3> mMountainsInitialPosition;

   //all the types of sequences

   //all the sequences with coins 
   private List<List<TSeqTo>> mCoinSequences = new List<List<TSeqTo>>(){
      new List<TSeqTo>(){TSeqTo.SC,TSeqTo.X ,TSeqTo.SC,TSeqTo.X,TSeqTo.SC,TSeqTo.X,TSeqTo.SC,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.X,TSeqTo.SC,TSeqTo.CD ,TSeqTo.CD,TSeqTo.SC,TSeqTo.CD,TSeqTo.CU,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.CU,TSeqTo.CD,TSeqTo.CU,TSeqTo.CD,TSeqTo.CU,TSeqTo.CD,TSeqTo.CU,TSeqTo.CD},
      new List<TSeqTo>(){TSeqTo.CU,TSeqTo.CU,TSeqTo.CD,TSeqTo.CD,TSeqTo.CU,TSeqTo.CU,TSeqTo.CD,TSeqTo.CD},
      new List<TSeqTo>(){TSeqTo.CD,TSeqTo.BU, TSeqTo.CD,TSeqTo.BU,TSeqTo.CD,TSeqTo.BU,TSeqTo.CD,TSeqTo.BU}, 
      new List<TSeqTo>(){TSeqTo.CD,TSeqTo.BD, TSeqTo.CD,TSeqTo.X  ,TSeqTo.X  ,TSeqTo.S ,TSeqTo.CU,TSeqTo.BD}, 
      new List<TSeqTo>(){TSeqTo.CU,TSeqTo.X,TSeqTo.CU,TSeqTo.X,TSeqTo.S,TSeqTo.CD,TSeqTo.X,TSeqTo.S},
      new List<TSeqTo>(){TSeqTo.CU,TSeqTo.X, TSeqTo.CD,TSeqTo.X,TSeqTo.CU,TSeqTo.CU,TSeqTo.X ,TSeqTo.S},
   };

   //normal sequences
   private List<List<TSeqTo>> mNormalSequences = new List<List<TSeqTo>>(){
      new List<TSeqTo>(){TSeqTo.BD,TSeqTo.X ,TSeqTo.BU,TSeqTo.BU,TSeqTo.X ,TSeqTo.BD,TSeqTo.BU,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.BU,TSeqTo.X ,TSeqTo.BD,TSeqTo.BD,TSeqTo.X ,TSeqTo.BU,TSeqTo.BD,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.S ,TSeqTo.X ,TSeqTo.X ,TSeqTo.BU,TSeqTo.X ,TSeqTo.S ,TSeqTo.BU,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.S ,TSeqTo.X ,TSeqTo.X ,TSeqTo.BU,TSeqTo.S ,TSeqTo.BD,TSeqTo.X ,TSeqTo.BD},
      new List<TSeqTo>(){TSeqTo.X ,TSeqTo.BD,TSeqTo.X ,TSeqTo.BU,TSeqTo.BU,TSeqTo.X ,TSeqTo.BD,TSeqTo.BU},
      new List<TSeqTo>(){TSeqTo.X ,TSeqTo.BU,TSeqTo.X ,TSeqTo.BD,TSeqTo.BD,TSeqTo.X ,TSeqTo.BU,TSeqTo.BD},
      new List<TSeqTo>(){TSeqTo.BD,TSeqTo.BD,TSeqTo.BD,TSeqTo.BD,TSeqTo.BD,TSeqTo.BD,TSeqTo.BD,TSeqTo.BD}
   };

   //hard sequences
   private List<List<TSeqTo>> mHardSequences = new List<List<TSeqTo>>(){
      new List<TSeqTo>(){TSeqTo.X,TSeqTo.SB,TSeqTo.BU,TSeqTo.X,TSeqTo.BD,TSeqTo.X,TSeqTo.BD,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.SB,TSeqTo.X,TSeqTo.BU,TSeqTo.X,TSeqTo.BD,TSeqTo.X,TSeqTo.BU,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.S,TSeqTo.SB,TSeqTo.X,TSeqTo.BD,TSeqTo.BD,TSeqTo.X,TSeqTo.BU,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.X,TSeqTo.SB,TSeqTo.X,TSeqTo.BD,TSeqTo.BU,TSeqTo.X,TSeqTo.BD,TSeqTo.X},
      new List<TSeqTo>(){TSeqTo.X,TSeqTo.SB,TSeqTo.X,TSeqTo.S,TSeqTo.BU,TSeqTo.X,TSeqTo.S,TSeqTo.SB},
   };
   
   //professional sequences
   private List<List<TSeqTo>> mProfesionalSequences = new List<List<TSeqTo>>(){
      new List<TSeqTo>(){TSeqTo.S,TSeqTo.BU,TSeqTo.BU,TSeqTo.S,TSeqTo.X,TSeqTo.SB,TSeqTo.BD,TSeqTo.BU},
      new List<TSeqTo>(){TSeqTo.S,TSeqTo.BU,TSeqTo.S,TSeqTo.X,TSeqTo.BD,TSeqTo.SB,TSeqTo.BU,TSeqTo.S},
      new List<TSeqTo>(){TSeqTo.S,TSeqTo.BU,TSeqTo.BU,TSeqTo.S,TSeqTo.BU,TSeqTo.SB,TSeqTo.BU,TSeqTo.SB},
      new List<TSeqTo>(){TSeqTo.S,TSeqTo.BU,TSeqTo.S,TSeqTo.X,TSeqTo.BD,TSeqTo.SB,TSeqTo.BU,TSeqTo.SB},
      new List<TSeqTo>(){TSeqTo.BD,TSeqTo.BD,TSeqTo.S,TSeqTo.BD,TSeqTo.S,TSeqTo.SB,TSeqTo.X,TSeqTo.S},
      new List<TSeqTo>(){TSeqTo.BD,TSeqTo.SB,TSeqTo.X,TSeqTo.S,TSeqTo.SB,TSeqTo.BU,TSeqTo.BU,TSeqTo.S},
      new List<TSeqTo>(){TSeqTo.BU,TSeqTo.BU,TSeqTo.BU,TSeqTo.S,TSeqTo.SB,TSeqTo.X,TSeqTo.BD,TSeqTo.SB},
      new List<TSeqTo>(){TSeqTo.BU,TSeqTo.SB,TSeqTo.BU,TSeqTo.SB,TSeqTo.BU,TSeqTo.BU,TSeqTo.BU,TSeqTo.SB},
   };

   //list containing all the current sequence
   private List<TSeqTo> mCurrentSequence;

   /// <summary>
   /// Units scrolled since the last sequence spawn; reaching mDistanceGenerateSequence triggers the
   /// next one.
   /// </summary>
   private float mDistanceSequencebegin = 0;

   /*
    * INIT
    */
   public override void Initialize(){
      base.Initialize();

      // Player object whose x is the threshold for recycling screens, background objects and
      // obstacles.
      mPlayer = GameObject.Find("CrawlaggarMinigame");
      mGameLogic = FindObjectOfType(typeof(VD_MiniGameCrawlaggarLogic)) as VD_MiniGameCrawlaggarLogic;

      mBoxesList = new List<GameObject>();
      mBoxesSolidMovable = new List<VD_PhysicsSolidMovable>();
      mBoxesLogic = new List<VD_LogicBoxCrawlaggar>();
      mSpikesList = new List<GameObject>();
      mSpikesPhysics = new List<VD_PhysicsTrigger>();
      mCoinsList = new List<GameObject>();
      mCoinsPhysics = new List<VD_PhysicsTrigger>();


      mGameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
      
      //initialize all the movable objects lists
      for(int i=0;i<15;++i){
         // Pool entries start hidden at x = -500. A hidden renderer marks a free slot, so spawning
         // later takes the first hidden entry.
         GameObject lBox = mGameWorldManager.CreateGameObject(mBox, new Vector3(-500.0f, -67.0f, -6.5f), Quaternion.identity); 
         lBox.renderer.enabled = false;
         mBoxesList.Add(lBox);
         mBoxesSolidMovable.Add(lBox.GetComponent<VD_PhysicsSolidMovable>());
         mBoxesLogic.Add(lBox.GetComponent<VD_LogicBoxCrawlaggar>());
      }
      for(int i=0;i<15;++i){
         GameObject lSpike = mGameWorldManager.CreateGameObject(mSpikes, new Vector3(-500.0f, -67.0f, -6.5f), Quaternion.identity); 
         lSpike.renderer.enabled = false;
         mSpikesList.Add(lSpike);
         mSpikesPhysics.Add(lSpike.GetComponent<VD_PhysicsTrigger>());
      }
      for(int i=0;i<15;++i){
         GameObject lCoins = mGameWorldManager.CreateGameObject(mCoins, new Vector3(-500.0f, -67.0f, -6.5f), Quaternion.identity); 
         lCoins.renderer.enabled = false;
         mCoinsList.Add(lCoins);
         mCoinsPhysics.Add(lCoins.GetComponent<VD_PhysicsTrigger>());
      }

       
       mScreensList = new List<TScreenInfo>();
       mScreensListInitialPosition = new List<Vector3>();
       mScreensListTerrainInitialPosition = new List<Vector3>();
       List<Transform> lScreenList = new List<Transform>();
      // Screens and terrains are paired by child order under the two parents, so both parents must
      // list them in the same order.
      foreach(Transform child in GameObject.Find("Screens").transform){
         lScreenList.Add(child);
      }
      List<Transform> lScreenTerrainList = new List<Transform>();      
      foreach(Transform child in GameObject.Find("ScreenWithTerrain").transform){
         lScreenTerrainList.Add(child);
      }      

      // On a count mismatch mScreensList stays empty, so no screen is scrolled, recycled or reset.
      if(lScreenList.Count == lScreenTerrainList.Count){
         for(int i=0;i<lScreenList.Count;i++){
            mScreensList.Add(new TScreenInfo(lScreenList[i],lScreenTerrainList[i]));
         }
         
         for(int i=0; i<mScreensList.Count; i++){
            Vector3 lPosition;

            // Screen i is shifted right by 480*i - 20 from where it sits in the scene; for i = 2
            // that is +940.
            lPosition = mScreensList[i].mScreen.transform.position;
            // Se recoloca la 'pantalla' con los terrenos con respecto de su padre 480*id
            lPosition.x += (mWidthTerrain*i)-20;
            mScreensList[i].mScreen.transform.position = lPosition;
            mScreensListInitialPosition.Add(lPosition);

            
            // The terrain takes the screen's x and z but keeps its own height.
            lPosition.y = mScreensList[i].mTerrain.transform.position.y;
            //todas las coordenadas del terrain deberian estar alineadas en el eje y. Siempre sus coordenadas deberian ser <x,Y,z>

            mScreensList[i].mTerrain.transform.position = lPosition;
            mScreensListTerrainInitialPosition.Add(lPosition);
         }
         mAlturaTerrain = mScreensList[mScreensList.Count-1].mTerrain.transform.position.y;
         mLastIndex = mScreensList.Count - 1;
      }
      else{
         Debug.Log("[ MiniGame Crawlaggar ] : ERROR, no hay el mismo nmero de screens que de terrenos");
      }

      mNubes = new List<GameObject>();
      mNubesInitialPosition = new List<Vector3>();
      GameObject[] lNubes = GameObject.FindGameObjectsWithTag("MinigameCrawlaggarNube");
      for(int i=0;i<lNubes.Length;++i){
         mNubes.Add(lNubes[i]);
         mNubesInitialPosition.Add(lNubes[i].transform.position);
      }
      
      mMountains = new List<GameObject>();
      mMountainsInitialPosition = new List<Vector3>();
      // lNubes is reused here for the mountain objects.
      lNubes = GameObject.FindGameObjectsWithTag("MinigameCrawlaggarMountain");
      for(int i=0;i<lNubes.Length;++i){
         mMountains.Add(lNubes[i]);
         mMountainsInitialPosition.Add(lNubes[i].transform.position);
      }
   }

   /// <summary>
   /// Must run before Reset, because Reset calls GenerateCombination, which divides by the coin
   /// frequency.
   /// </summary>
   public void InitializeValues(float aVelocity, float aTimerChangeDifficulty, int aCoinSequenceFrequency){
      mVelocity = aVelocity;
      mTimerChangeDifficulty = aTimerChangeDifficulty;
      CoinSequenceFrequency = aCoinSequenceFrequency;
   }

   /*
    * RESET
    */
   public override void Reset(){
      base.Reset();

      // Obstacles stay frozen until SetSpawnObstacles(true) is called.
      mSpawnObstacles = false;
      mTimer = 0;

      mCurrentTimerRespawnMovingObject = 0;
      mTimerRespawnMovingObject = 3;

      mCurrentTimerDifficulty = 0;
      mCurrentDifficulty = TDifficulty.PIECE_OF_CAKE;

      mCurrentSequence = null;

      mDistanceSequencebegin = 0;

      // reset Screens positions
      for(int i=0;i<mScreensList.Count;i++){
         // Restoring positions also restores the order, so the last list entry is again the
         // rightmost screen.
         mScreensList[i].mScreen.transform.position = mScreensListInitialPosition[i];
          mScreensList[i].mTerrain.transform.position = mScreensListTerrainInitialPosition[i];
      }
      mLastIndex = mScreensList.Count - 1;
         

      // reset nubes positions
      for(int i=0;i<mNubes.Count;++i){
         mNubes[i].transform.position =  mNubesInitialPosition[i];
      }
      // reset mountains positions
      for(int i=0;i<mMountains.Count;++i){
         mMountains[i].transform.position =  mMountainsInitialPosition[i];
      }

      //reset boxes
      for(int i=0;i<mBoxesList.Count; ++i){
         // Every pooled object is parked and hidden, which frees all pool slots for the next run.
         mGameWorldManager.RecycleGameObject(mBoxesList[i], mPositionRespawnBoxBottom, Quaternion.identity);
         mBoxesSolidMovable[i].MoveToPosition(mPositionRespawnBoxBottom);
         mBoxesList[i].renderer.enabled = false;
      }
      for(int i=0;i<mSpikesList.Count; ++i){
         mGameWorldManager.RecycleGameObject(mSpikesList[i], mPositionRespawnBoxBottom, Quaternion.Euler(0,180,0));
         mSpikesList[i].GetComponent<VD_PhysicsTrigger>().Disable();
         mSpikesList[i].GetComponent<VD_PhysicsTrigger>().MoveToPosition(mPositionRespawnBoxBottom);
         mSpikesList[i].renderer.enabled = false;
      }
      for(int i=0;i<mCoinsList.Count; ++i){
         mGameWorldManager.RecycleGameObject(mCoinsList[i], mPositionRespawnBoxBottom, Quaternion.identity);
         mCoinsList[i].GetComponent<VD_PhysicsTrigger>().Disable();
         mCoinsList[i].GetComponent<VD_PhysicsTrigger>().MoveToPosition(mPositionRespawnBoxBottom);
         mCoinsList[i].renderer.enabled = false;
      }

      // The round counter restarts; GenerateCombination increments it to 1 before the coin check.
      mRound = 0;
      GenerateCombination();
   }


   /// <summary>
   /// Per-frame entry point. The scroll step is velocity times delta time, for example 200 units/s
   /// at 0.02 s gives 4 units, and it is applied to every layer.
   /// </summary>
   public void UpdateScreenManager(){
      float lDeltaTime = Time.deltaTime;

      mTimer += lDeltaTime;
      mCurrentTimerRespawnMovingObject += lDeltaTime;

      float lDesplazamiento = mVelocity * lDeltaTime;

      VD_Profiler mProfiler = FindObjectOfType(typeof(VD_Profiler)) as VD_Profiler;
      mProfiler.StartSection("Auxxx");
      UpdateBackgroundObjects(lDesplazamiento);
      UpdateScreens(lDesplazamiento);
      // While spawning is off, obstacles do not move and the distance toward the next sequence
      // does not grow.
      if(mSpawnObstacles){
         UpdateObstacles(lDesplazamiento);
      }
      mProfiler.EndSection("Auxxx");
      
      // The score grows by the frame's scroll truncated to an int, so 4.6 units adds 4.
      mGameLogic.SetPuntuationWithoutMultiplier((int)lDesplazamiento);
   }

   private void UpdateScreens(float aDesplazamiento){
      for(int i=0; i<mScreensList.Count; i++){
         bool lAvanzaIndex = true;
         // A screen is recycled once its terrain's right edge (x + 480) is left of the player.
         if(mScreensList[i].mTerrain.transform.position.x + mWidthTerrain < mPlayer.transform.position.x){
            mScreensList[i].mScreen.transform.position = new Vector3(mWidthTerrain,0,0) + mScreensList[mLastIndex].mScreen.transform.position;
            mScreensList[i].mTerrain.transform.position = new Vector3(mWidthTerrain,0,0) + mScreensList[mLastIndex].mTerrain.transform.position;


            // When i > mLastIndex, the reference screen was already shifted earlier in this loop,
            // so the recycled screen skips this frame's shift to keep exact 480 spacing. When i is
            // lower, the reference is shifted later, so this screen must shift too. Example: with
            // 3 screens and last index 2, screen 0 is placed at screen 2 + 480, and both then
            // shift.
            if(i>mLastIndex){
               lAvanzaIndex = false;
            }

            // The recycled screen becomes the new rightmost, wrapping around: with 3 screens,
            // index 2 becomes 0.
            mLastIndex++;
            mLastIndex = mLastIndex%mScreensList.Count;
         }
         if(lAvanzaIndex){
            Vector3 lPosition = mScreensList[i].mScreen.transform.position;
            lPosition.x -= aDesplazamiento;
            mScreensList[i].mScreen.transform.position = lPosition;

            //la coordendada y debe ser igual que la del primer terrain que crea
            lPosition.y = mAlturaTerrain; 			
            // Terrain follows the screen's x and z at the fixed height.
            mScreensList[i].mTerrain.transform.position = lPosition;
         }
      }
   }
   /*
    * CAPAS DE FONDO
    */
   private void UpdateBackgroundObjects(float aDesplazamiento){
      //MANAGE NUBES
      for(int i=0;i<mNubes.Count;++i){
         // A visible renderer marks an active cloud; hidden ones wait for the respawn timer.
         if(mNubes[i].renderer.enabled){
            Vector3 lPosition = mNubes[i].transform.position;
            Vector3 lSize = mNubes[i].renderer.bounds.size;
            
            // Hidden once its right edge passes the player's x.
            if(lPosition.x + lSize.x < mPlayer.transform.position.x){
               mNubes[i].renderer.enabled = false;
            }
            else{
               float lDesplazamientoCaja = 0;
               // Parallax: clouds with a greater z than the player move at half the scroll step,
               // the others at one and a half times it. With a 4-unit step that is 2 or 6 units.
               if(lPosition.z > mPlayer.transform.position.z){
                  lDesplazamientoCaja = 0.5f;
               }
               else{
                  lDesplazamientoCaja = 1.5f;
               }
               lPosition.x -= (aDesplazamiento * lDesplazamientoCaja);
               mNubes[i].transform.position = lPosition;
            }
         }
         else if(mCurrentTimerRespawnMovingObject > mTimerRespawnMovingObject){
            // Respawns at x = 700, keeping y and z. Resetting the shared timer means at most one
            // cloud or mountain appears per interval, and a mountain cannot respawn in the same
            // frame as a cloud.
            Vector3 lPosition = mNubes[i].transform.position;
            mNubes[i].transform.position = new Vector3(700,lPosition.y,lPosition.z);
            mNubes[i].renderer.enabled = true;
            mCurrentTimerRespawnMovingObject = 0;
         }
      }

      //MANAGE MOUNTAINS
      for(int i=0;i<mMountains.Count;++i){
         // Mountains follow the same hide, parallax and respawn rules as clouds and share the same
         // timer.
         if(mMountains[i].renderer.enabled){
            Vector3 lPosition = mMountains[i].transform.position;
            Vector3 lSize = mMountains[i].renderer.bounds.size;
            
            if(lPosition.x + lSize.x < mPlayer.transform.position.x){
               mMountains[i].renderer.enabled = false;
            }
            else{
               float lDesplazamientoCaja = 0;
               if(lPosition.z > mPlayer.transform.position.z){
                  lDesplazamientoCaja = 0.5f;
               }
               else{
                  lDesplazamientoCaja = 1.5f;
               }
               lPosition.x -= (aDesplazamiento * lDesplazamientoCaja);
               mMountains[i].transform.position = lPosition;
            }
         }
         else if(mCurrentTimerRespawnMovingObject > mTimerRespawnMovingObject){
            Vector3 lPosition = mMountains[i].transform.position;
            mMountains[i].transform.position = new Vector3(700,lPosition.y,lPosition.z);
            mMountains[i].renderer.enabled = true;
            mCurrentTimerRespawnMovingObject = 0;
         }
      }
   }

   /*
    * OBSTACULOS
    */
   private void UpdateObstacles(float aDesplazamiento){
      //Move and disable boxes
      for(int i=0;i<mBoxesList.Count;++i){
         // Only active (visible) boxes move; free pool slots are skipped.
         if(mBoxesList[i].renderer.enabled){
            
            Vector3 lPosition = mBoxesList[i].transform.position;
            Vector3 lSize = mBoxesList[i].renderer.bounds.size;
            
            // Removed only after its x plus four of its own widths is behind the player.
            if(lPosition.x + lSize.x*4 < mPlayer.transform.position.x){
               mBoxesList[i].renderer.enabled = false;
               mBoxesLogic[i].DisablePhysics();
            }
            else{
               lPosition.x -= aDesplazamiento;
               // Moved through the VD_PhysicsSolidMovable component rather than by setting the
               // transform directly.
               mBoxesSolidMovable[i].MoveToPosition(lPosition);
            }
         }
      }
      //Move and disable spikes
      for(int i=0;i<mSpikesList.Count;++i){
         if(mSpikesList[i].renderer.enabled){
            
            Vector3 lPosition = mSpikesList[i].transform.position;
            Vector3 lSize = mSpikesList[i].renderer.bounds.size;
            
            // Spikes use the same removal margin as boxes and move through their trigger.
            if(lPosition.x + lSize.x*4 < mPlayer.transform.position.x){
               mSpikesList[i].renderer.enabled = false;
               mSpikesPhysics[i].Disable();
            }
            else{
               lPosition.x -= aDesplazamiento;
               mSpikesPhysics[i].MoveToPosition(lPosition);
            }
         }
      }
      //Move and disable coins
      for(int i=0;i<mCoinsList.Count;++i){
         if(mCoinsList[i].renderer.enabled){
            
            Vector3 lPosition = mCoinsList[i].transform.position;
            Vector3 lSize = mCoinsList[i].renderer.bounds.size;
            
            // Coins use the same removal margin and move through their trigger.
            if(lPosition.x + lSize.x*4 < mPlayer.transform.position.x){
               mCoinsList[i].renderer.enabled = false;
               mCoinsPhysics[i].Disable();
            }
            else{
               lPosition.x -= aDesplazamiento;
               mCoinsPhysics[i].MoveToPosition(lPosition);
            }
         }
      }

      // Spawns once 1300 units have scrolled since the last sequence. The frame that spawns adds
      // neither distance nor difficulty time.
      if(mDistanceSequencebegin >= mDistanceGenerateSequence){
         mDistanceSequencebegin = 0;
         // Difficulty is checked only here, at spawn time, so a step can wait up to one sequence
         // longer than mTimerChangeDifficulty.
         if(mCurrentTimerDifficulty > mTimerChangeDifficulty){
            mCurrentTimerDifficulty = 0;
            if(mCurrentDifficulty == TDifficulty.PIECE_OF_CAKE){
               mCurrentDifficulty = TDifficulty.NORMAL;
            }
            else if(mCurrentDifficulty == TDifficulty.NORMAL){
               mCurrentDifficulty = TDifficulty.HARDCORE;
            }
            else{ //mCurrentDifficulty == Hard
               // HARDCORE and PROFESSIONAL both land on PROFESSIONAL, so it is the ceiling.
               mCurrentDifficulty = TDifficulty.PROFESSIONAL;
            }
         }

         // The new sequence is chosen with the possibly raised difficulty.
         GenerateCombination();

         /*************** SPAWN NEW OBSTACLES *****************/
         Vector3 lSpawnMove = Vector3.zero;

         // Slot i is placed at x = 500 + 100*i. One slot may spawn two objects: SB gives a top box
         // plus spikes, and SC gives spikes plus a top coin.
         for(int i=0;i<mCurrentSequence.Count;++i){
            Vector3 lNewPosition = Vector3.zero;

            /*************** BOXES *****************/
            if(mCurrentSequence[i] == TSeqTo.BD || mCurrentSequence[i] == TSeqTo.SB || mCurrentSequence[i] == TSeqTo.BU )
            {
               if(mCurrentSequence[i] == TSeqTo.BD){
                  lNewPosition = mPositionRespawnBoxBottom + lSpawnMove;
               }
               else if(mCurrentSequence[i] == TSeqTo.SB || mCurrentSequence[i] == TSeqTo.BU){
                  lNewPosition = mPositionRespawnBoxTop + lSpawnMove;
               }

               // Takes the first hidden box. If all 15 are in use, this slot gets no box and
               // nothing reports it.
               for(int j=0;j<mBoxesList.Count;++j){
                  if(!mBoxesList[j].renderer.enabled){
                     mGameWorldManager.RecycleGameObject(mBoxesList[j], lNewPosition+lSpawnMove, Quaternion.identity);
                     mBoxesSolidMovable[j].MoveToPosition(lNewPosition);
                     mBoxesLogic[j].EnablePhysics();
                     mBoxesList[j].renderer.enabled = true;
                     break;
                  }
               }
            }

            /*************** SPIKES *****************/
            if(mCurrentSequence[i] == TSeqTo.S || mCurrentSequence[i]== TSeqTo.SB  || mCurrentSequence[i]==TSeqTo.SC){
               lNewPosition = mPositionRespawnSpikes + lSpawnMove;
               // Takes the first free spike, turning its trigger on before moving it into place.
               for(int j=0;j<mSpikesList.Count;++j){
                  if(!mSpikesList[j].renderer.enabled){
                     mGameWorldManager.RecycleGameObject(mSpikesList[j], lNewPosition, Quaternion.Euler(0,180,0));
                     mSpikesPhysics[j].Enable();
                     mSpikesPhysics[j].MoveToPosition(lNewPosition);
                     mSpikesList[j].renderer.enabled = true;
                     break;
                  }
               }
            }

            /*************** COINS *****************/
            if(mCurrentSequence[i]==TSeqTo.CD || mCurrentSequence[i]==TSeqTo.CU || mCurrentSequence[i]==TSeqTo.SC){
                if(mCurrentSequence[i] == TSeqTo.CD){
                  lNewPosition = mPositionRespawnBoxBottom + lSpawnMove;
               }
               else if(mCurrentSequence[i] == TSeqTo.CU || mCurrentSequence[i]==TSeqTo.SC){
                  lNewPosition = mPositionRespawnBoxTop + lSpawnMove;
               }
               // Takes the first free coin; with every coin in use the slot gets none.
               for(int j=0;j<mCoinsList.Count;++j){
                  if(!mCoinsList[j].renderer.enabled){
                     mGameWorldManager.RecycleGameObject(mCoinsList[j], lNewPosition+lSpawnMove, Quaternion.identity);
                     mCoinsPhysics[j].Enable();
                     mCoinsPhysics[j].MoveToPosition(lNewPosition);
                     mCoinsList[j].renderer.enabled = true;
                     break;
                  }
               }
            }
            lSpawnMove.x += 100; //100: distancia de spawneo entre elementos de la lista
         }
      }
      else{
         mDistanceSequencebegin += aDesplazamiento;
         mCurrentTimerDifficulty += Time.deltaTime;
      }
   }

   /// <summary>
   /// Maps Random.value to an index from 0 to range-1. The check below keeps a product equal to
   /// range in bounds, so range 8 gives 0..7.
   /// </summary>
   private int GetRandomNumber(int range){
      int lRNG = (int)(Random.value * range); // Returns number between 0 and range -1 //distribucion uniforme [0, 1)
      if(lRNG==range){
         lRNG = range-1;
      }
      return lRNG;
   }

   /// <summary>
   /// Advances the round, then picks the next sequence. Every CoinSequenceFrequency-th round (with
   /// frequency 4: rounds 4, 8, 12) takes a coin sequence; the others draw by difficulty.
   /// </summary>
   private void GenerateCombination(){
      mRound++;
      if(mRound%CoinSequenceFrequency==0){
         mCurrentSequence = mCoinSequences[GetRandomNumber(mCoinSequences.Count)];
      }
      else{ 

      
         // PIECE_OF_CAKE draws only normal sequences; each higher level mixes its own pool with a
         // neighbouring one.
         switch(mCurrentDifficulty){
            case TDifficulty.PIECE_OF_CAKE:
               mCurrentSequence = mNormalSequences[GetRandomNumber(mNormalSequences.Count)];
            break;

            case TDifficulty.NORMAL:
               if(Random.value < 0.8f){ //80%
                  mCurrentSequence = mNormalSequences[GetRandomNumber(mNormalSequences.Count)];
               }
               else{ //20%
                  mCurrentSequence = mHardSequences[GetRandomNumber(mHardSequences.Count)];
               }
            break;

            case TDifficulty.HARDCORE:
               if(Random.value < 0.8f){ //80%
                  mCurrentSequence = mHardSequences[GetRandomNumber(mHardSequences.Count)];
               }
               else{ //20%
                  mCurrentSequence = mProfesionalSequences[GetRandomNumber(mProfesionalSequences.Count)];
               }            
            break;

            case TDifficulty.PROFESSIONAL:
               if(Random.value < 0.66f){ //66%
                  mCurrentSequence = mProfesionalSequences[GetRandomNumber(mProfesionalSequences.Count)];
               }
               else{ //33%
                  mCurrentSequence = mHardSequences[GetRandomNumber(mHardSequences.Count)];
               }            
            break;
         }
      }
   }
   /// <summary>
   /// Called from outside to start or stop obstacle movement and spawning; Reset turns it off.
   /// </summary>
   public void SetSpawnObstacles(bool aSpawn){
      mSpawnObstacles = aSpawn;
   }
}
