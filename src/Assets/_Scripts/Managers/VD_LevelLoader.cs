/*
 * Prepares each scene at load. For every persistent manager, the game camera, the sprite animation
 * pump and the profiler, it creates an instance from its prefab only when none exists yet, and
 * marks that instance to survive scene loads. It then looks each one up and calls Initialize only
 * on those it just created, so managers carried over from an earlier scene keep their state. Next
 * it switches the managers on with StartUpdating, refreshes the resolution and spawns the player
 * character for Playing levels. Finally it pushes this level's settings into the managers and
 * moves the menu manager into the starting game state. Start runs these steps in a fixed order,
 * and later steps use the references filled in by earlier ones.
 */
using UnityEngine;

public class VD_LevelLoader : MonoBehaviour {

	/// <summary>
	/// Instantiated in Start only when the scene has no VD_InputManager yet; the manager prefabs
	/// below follow the same pattern for their own component types.
	/// </summary>
	public Object inputManagerPrefab;
	public Object gameCameraPrefab;
	public Object paintingsCameraPrefab;
	public Object screenManagerPrefab;
	public Object menuManagerPrefab;
	public Object hudManagerPrefab;
	public Object debugPanelPrefab;
	public Object brushManagerPrefab;
	public Object physicsManagerPrefab;
	public Object textManagerPrefab;
	public Object gameWorldManagerPrefab;
	public Object profileManagerPrefab;
	public Object audioManagerPrefab;
	public Object inAppPurchaseManagerPrefab;
	public Object socialNetworkManagerPrefab;
	public Object addsManagerPrefab;
	/// <summary>
	/// Spawned by CreateBornObject whenever the baby form is not granted; the instance is cast to
	/// GameObject and must carry a VD_LogicBorn component.
	/// </summary>
	public Object bornPrefab;
	/// <summary>
	/// Spawned by CreateBornObject only while the baby-born-transform event has not happened.
	/// </summary>
	public Object babyBornPrefab;
	public Object spriteAnimationPumpPrefab;
	public Object profilerPrefab;
	
	/// <summary>
	/// Inspector value of the state the menu manager enters after loading; a state queued by the
	/// game world manager can replace it in SetInitialGameState, but the born spawn check reads it
	/// earlier, before that replacement.
	/// </summary>
	public GameState startingGameState;
	public CameraMode cameraMode;
	/// <summary>
	/// Requested born form for levels flagged Normal; Challenge uses bornTypeChallenge and
	/// AfterTutorial uses bornTypeAfterTutorial.
	/// </summary>
	public BornType bornType;
	public BornType bornTypeChallenge;
	public BornType bornTypeAfterTutorial;
	/// <summary>
	/// Passed to the menu manager only when the level starts in Playing or Minigame.
	/// </summary>
	public int levelNumber;
	public bool isTutorialLevel;
	/// <summary>
	/// Played with PlaySong(song, true) at level start; forceRestartSong also calls RestartSong
	/// afterwards.
	/// </summary>
	public string song;
	public bool forceRestartSong;
	
	private VD_InputManager inputManager;
	private VD_GameCamera gameCamera;
	private VD_PaintingsCamera paintingsCamera;
	private VD_HudCamera hudCamera;
	private VD_ScreenManager screenManager;
	private VD_MenuManager menuManager;
	private VD_HudManager hudManager;
	private VD_IphoneDebugPanel debugPanel;
	private VD_BrushManager brushManager;
	private VD_PhysicsManager physicsManager;
	private VD_TextManager textManager;
	private VD_GameWorldManager gameWorldManager;
	private VD_ProfileManager profileManager;
	private VD_AudioManager audioManager;
	private VD_Profiler profiler;
	private VD_InAppPurchaseManager inAppPurchaseManager;
	private VD_SocialNetworkManager socialNetworkManager;
	private VD_AddsManager addsManager;
	
	public LevelTemperature levelTemperature;
	/// <summary>
	/// Passed by ref with the B array to the physics manager, so it can replace the arrays these
	/// fields refer to.
	/// </summary>
	public VD_Terrain[] levelDisabledTerrainConnectionsA;
	public VD_Terrain[] levelDisabledTerrainConnectionsB;
	
	/// <summary>
	/// Reset to null in Start and filled only for levels starting in Playing whose flags match a
	/// case in SetGameWorldManagerStuff.
	/// </summary>
	private VD_LogicBorn born;
	
	/// <summary>
	/// ORed with the screen manager's default, so a level can turn black borders on but never off.
	/// </summary>
	public bool forceBlackBorders;
	public TerrainColor paintedOnMagentaSpriteColor = TerrainColor.NonTraspasableNonPaintable;
	
	void Start()
	{
		// The cursor ends up locked; SetInitialGameState unlocks it again when the game world
		// manager's hideCursor flag is set.
		Screen.lockCursor = false;
		Screen.lockCursor = true;
		// The application pauses instead of running while it lacks focus.
		Application.runInBackground = false;
		born = null;
		
		// Each existence check happens before its instance is created, and the flag is kept so
		// only new instances get Initialize below; DontDestroyOnLoad keeps the new object alive
		// across later scene loads.
		bool createTextManager = FindObjectOfType(typeof(VD_TextManager)) == null;
		if(createTextManager)
			DontDestroyOnLoad(Instantiate(textManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createAudioManager = FindObjectOfType(typeof(VD_AudioManager)) == null;
		if(createAudioManager)
			DontDestroyOnLoad(Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createInputManager = FindObjectOfType(typeof(VD_InputManager)) == null;
		if(createInputManager)
			DontDestroyOnLoad(Instantiate(inputManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createInAppPurchaseManager = FindObjectOfType(typeof(VD_InAppPurchaseManager)) == null;
		if(createInAppPurchaseManager)
			DontDestroyOnLoad(Instantiate(inAppPurchaseManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createSocialNetworkManager = FindObjectOfType(typeof(VD_SocialNetworkManager)) == null;
		if(createSocialNetworkManager)
			DontDestroyOnLoad(Instantiate(socialNetworkManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createAddsManager = FindObjectOfType(typeof(VD_AddsManager)) == null;
		if(createAddsManager)
			DontDestroyOnLoad(Instantiate(addsManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createGameCamera = FindObjectOfType(typeof(VD_GameCamera)) == null;
		if(createGameCamera)
			DontDestroyOnLoad(Instantiate(gameCameraPrefab, Vector3.zero, Quaternion.identity));
		bool createScreenManager = FindObjectOfType(typeof(VD_ScreenManager)) == null;
		if(createScreenManager)
			DontDestroyOnLoad(Instantiate(screenManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createHudManager = FindObjectOfType(typeof(VD_HudManager)) == null;
		if(createHudManager)
			DontDestroyOnLoad(Instantiate(hudManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createMenuManager = FindObjectOfType(typeof(VD_MenuManager)) == null;
		if(createMenuManager)
			DontDestroyOnLoad(Instantiate(menuManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createBrushManager = FindObjectOfType(typeof(VD_BrushManager)) == null;
		if(createBrushManager)
			DontDestroyOnLoad(Instantiate(brushManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createPhysicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) == null;
		if(createPhysicsManager)
			DontDestroyOnLoad(Instantiate(physicsManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createProfileManager = FindObjectOfType(typeof(VD_ProfileManager)) == null;
		if(createProfileManager)
			DontDestroyOnLoad(Instantiate(profileManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createGameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) == null;
		if(createGameWorldManager)
			DontDestroyOnLoad(Instantiate(gameWorldManagerPrefab, Vector3.zero, Quaternion.identity));
		bool createSpriteAnimationPump = FindObjectOfType(typeof(SpriteAnimationPump)) == null;
		if(createSpriteAnimationPump)
			DontDestroyOnLoad(Instantiate(spriteAnimationPumpPrefab, Vector3.zero, Quaternion.identity));
		bool createProfiler = FindObjectOfType(typeof(VD_Profiler)) == null;
		if(createProfiler)
			DontDestroyOnLoad(Instantiate(profilerPrefab, Vector3.zero, Quaternion.identity));
		
		/*Hay que llamar al initialize de los managers a mano*/
		textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		// Instances are looked up again because the Instantiate results were not kept; Initialize
		// is skipped for reused instances so their state is not reset.
		if(createTextManager)
			textManager.Initialize();
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		if(createAudioManager)
			audioManager.Initialize();
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		if(createInputManager)
			inputManager.Initialize();
		inAppPurchaseManager = FindObjectOfType(typeof(VD_InAppPurchaseManager)) as VD_InAppPurchaseManager;
		if(createInAppPurchaseManager)
			inAppPurchaseManager.Initialize();
		socialNetworkManager = FindObjectOfType(typeof(VD_SocialNetworkManager)) as VD_SocialNetworkManager;
		if(createSocialNetworkManager)
			socialNetworkManager.Initialize();
		// The game camera is initialized here but is absent from the StartUpdating list below.
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		if(createGameCamera)
			gameCamera.Initialize();
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		if(createScreenManager)
			screenManager.Initialize();
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		if(createHudManager)
			hudManager.Initialize();
		addsManager = FindObjectOfType(typeof(VD_AddsManager)) as VD_AddsManager;
		if(createAddsManager)
			addsManager.Initialize();
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		if(createMenuManager)
			menuManager.Initialize();
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		if(createBrushManager)
			brushManager.Initialize();
		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		if(createPhysicsManager)
			physicsManager.Initialize();
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		if(createGameWorldManager)
			gameWorldManager.Initialize();
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		if(createProfileManager)
			profileManager.Initialize();
		profiler = FindObjectOfType(typeof(VD_Profiler)) as VD_Profiler;
		if(createProfiler)
			profiler.Initialize();
		
		// Runs for every manager, reused or new, after all Initialize calls; for a VD_Manager,
		// Initialize clears the flag its Update checks and StartUpdating sets it, so this order
		// must hold.
		textManager.StartUpdating();
		audioManager.StartUpdating();
		inputManager.StartUpdating();
		inAppPurchaseManager.StartUpdating();
		socialNetworkManager.StartUpdating();
		screenManager.StartUpdating();
		addsManager.StartUpdating();
		hudManager.StartUpdating();
		menuManager.StartUpdating();
		brushManager.StartUpdating();
		physicsManager.StartUpdating();
		profileManager.StartUpdating();
		gameWorldManager.StartUpdating();
		profiler.StartUpdating();
		
		// Resolution is refreshed now and again in SetInitialGameState after the black-border flag
		// is set.
		VD_ConfigurationManager.GetInstance().UpdateResolution();
		// The born must exist before SetInitialGameState moves the menu manager into its starting
		// state.
		SetGameWorldManagerStuff();
		SetInitialGameState();
	}
	
	/// <summary>
	/// Instantiates the player character at (0, 0, -6.5) and reports the form actually made.
	/// BabyBorn is granted only when it is requested and the game world manager has not recorded
	/// ClearedLevelWithBabyBornTransform. Every other case yields Born; for example, a BabyBorn
	/// request after that event gives finalBornType Born.
	/// </summary>
	private VD_LogicBorn CreateBornObject(BornType bornTypeToCreate, out BornType finalBornType)
	{
		GameObject bornObject = null;
		finalBornType = BornType.Born;
		if(bornTypeToCreate == BornType.BabyBorn && !gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform))
		{
			bornObject = (GameObject)Instantiate(babyBornPrefab, new Vector3(0f, 0f, -6.5f), Quaternion.identity);
			finalBornType = BornType.BabyBorn;
		}
		else
		{
			bornObject = (GameObject)Instantiate(bornPrefab, new Vector3(0f, 0f, -6.5f), Quaternion.identity);
			finalBornType = BornType.Born;
		}
		// GetComponent returns null if the prefab lacks VD_LogicBorn.
		return bornObject.GetComponent<VD_LogicBorn>();
	}
	
	private void SetGameWorldManagerStuff()
	{
		// Sets the tutorial flag on the game world manager, then spawns a born only for levels
		// starting in Playing.
		gameWorldManager.SetIsTutorialLevel(isTutorialLevel);
		if(startingGameState == GameState.Playing)
		{
			// If the level flags match none of the three cases, born stays null and SetBorn
			// receives null with type Born.
			BornType createdBornType = BornType.Born;
			switch(gameWorldManager.GetCurrentLevelFlags())
			{
				case LevelFlags.Normal:
					born = CreateBornObject(bornType, out createdBornType);
					break;
				case LevelFlags.Challenge:
					born = CreateBornObject(bornTypeChallenge, out createdBornType);
					break;
				case LevelFlags.AfterTutorial:
					born = CreateBornObject(bornTypeAfterTutorial, out createdBornType);
					break;
			}
			gameWorldManager.SetBorn(born, createdBornType);
		}
	}
	
	private void SetInitialGameState()
	{
		// Undoes the cursor lock taken in Start.
		if(gameWorldManager.hideCursor)
			Screen.lockCursor = false;
		
		screenManager.usingBlackBorders = screenManager.usingBlackBordersDefault || forceBlackBorders;
		VD_ConfigurationManager.GetInstance().UpdateResolution();
		
		gameWorldManager.SetCameraMode(cameraMode, false);
		gameWorldManager.SetHasPaintedOnMagentaSpriteColor(paintedOnMagentaSpriteColor);
		gameWorldManager.SetLevelTemperature(levelTemperature);
		// The physics manager receives the level's disabled terrain connections as two arrays.
		physicsManager.SetLevelDisabledTerrainConnections(ref levelDisabledTerrainConnectionsA, ref levelDisabledTerrainConnectionsB);
		
		audioManager.PlaySong(song, true);
		if(forceRestartSong)
			audioManager.RestartSong();
		
		// A state queued for the next level overrides the inspector value from here on.
		if(gameWorldManager.HasToSetNextLevelStartingGameState())
			startingGameState = gameWorldManager.GetNextLevelStartingGameState();
		
		// Each branch sets a Loading state first and then the target. Playing and Minigame also
		// set the level number first. MainMenu without a chosen language goes to
		// SelectLanguageFirstTime instead, and other menu states go through LoadingMenuMode. Any
		// remaining state goes through LoadingPlayMode.
		if(startingGameState == GameState.Playing || startingGameState == GameState.Minigame)
		{
			menuManager.SetCurrentLevelNumber(levelNumber);
			menuManager.SetGameState(GameState.LoadingPlayMode);
			menuManager.SetGameState(startingGameState);
		}
		else if(startingGameState == GameState.CutSceneStoryTelling)
		{
			menuManager.SetGameState(GameState.LoadingCutSceneStoryTelling);
			menuManager.SetGameState(startingGameState);
		}
		else if(startingGameState == GameState.MainMenu && !profileManager.hasSelectedDefaultLanguage)
		{
			// This branch is tested before the generic menu branch, so a first launch shows
			// language selection instead of MainMenu; here the main menu is forced inside the
			// void, while the branch below forces it outside.
			menuManager.SetGameState(GameState.LoadingMenuMode);
			menuManager.SetGameState(GameState.SelectLanguageFirstTime);
			menuManager.ForceMainMenuInsideVoid();
		}
		else if(menuManager.IsMenuMode(startingGameState))
		{
			menuManager.SetGameState(GameState.LoadingMenuMode);
			menuManager.SetGameState(startingGameState);
			if(startingGameState == GameState.MainMenu)
			{
				// Only a direct start in MainMenu is moved outside the void and marked as the
				// first menu start.
				menuManager.ForceMainMenuOutSideVoid();
				menuManager.StartingMenuForFirstTime();
			}
		}
		else if(!menuManager.IsMenuMode(startingGameState))
		{
			menuManager.SetGameState(GameState.LoadingPlayMode);
			menuManager.SetGameState(startingGameState);
		}
	}
}
