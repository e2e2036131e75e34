/*
 * Creates and starts the persistent managers, spread over many frames. Start creates the game
 * camera, screen manager and paintings camera, and sets up the game camera at once. Update then
 * advances loadStep by one each frame. Steps 0 to 13 instantiate prefabs, steps 14 to 26 find and
 * initialize each manager, and step 27 starts their updates and lays out the resolution. Step 28
 * shows the loading HUD and loads the starting level asynchronously. DontDestroyOnLoad keeps every
 * created object alive across that level load.
 */
using UnityEngine;


/// <summary>
/// Game loader. Set these prefabs to make things work in your game. Start is called when the application starts. This class is to be used in your bootstrap scene and is responsible for the initial loading of the game. It also sets up the order in which some elements start.
/// </summary>
public class VD_GameLoader : MonoBehaviour {
	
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
	public Object bornPrefab;
	
	
	public Object spriteAnimationPumpPrefab;
	
	public Object profilerPrefab;
	
	/// <summary>
	/// Filled during steps 14 to 26 and used together in step 27.
	/// </summary>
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
	
	/// <summary>
	/// The step that the next Update runs. Start resets it to 0.
	/// </summary>
	private int loadStep;
	
	void Start () {
		// The cursor ends up locked here. Step 27 unlocks it when gameWorldManager.hideCursor is
		// set.
		Screen.lockCursor= false;
		Screen.lockCursor= true;
		
		Application.runInBackground= false;
		
		loadStep= 0;
		
		// The screen manager is only instantiated here. Its Initialize waits until step 19.
		DontDestroyOnLoad(Instantiate(gameCameraPrefab, Vector3.zero, Quaternion.identity));
		DontDestroyOnLoad(Instantiate(screenManagerPrefab, Vector3.zero, Quaternion.identity));
		DontDestroyOnLoad(Instantiate(paintingsCameraPrefab, Vector3.zero, Quaternion.identity));
		
		gameCamera= FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		gameCamera.Initialize();
		gameCamera.UpdateCamera();
	}
	//Inicializar los demás en este método.
	void Update () {
		// Each case runs in its own frame. All instantiation finishes before any lookup, so the
		// FindObjectOfType calls in steps 14 to 26 find their objects.
		switch(loadStep) {
		case 0:
			DontDestroyOnLoad(Instantiate(textManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 1:
			DontDestroyOnLoad(Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 2:
			DontDestroyOnLoad(Instantiate(inputManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 3:
			DontDestroyOnLoad(Instantiate(inAppPurchaseManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 4:
			DontDestroyOnLoad(Instantiate(socialNetworkManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 5:
			DontDestroyOnLoad(Instantiate(addsManagerPrefab, Vector3.zero, Quaternion.identity));
			// Step 5 creates two managers in the same frame.
			DontDestroyOnLoad(Instantiate(hudManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 6:
			DontDestroyOnLoad(Instantiate(menuManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		// Step 7 creates nothing and only adds an idle frame.
		case 7:
			break;
		case 8:
			DontDestroyOnLoad(Instantiate(brushManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 9:
			DontDestroyOnLoad(Instantiate(physicsManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 10:
			DontDestroyOnLoad(Instantiate(profileManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 11:
			DontDestroyOnLoad(Instantiate(gameWorldManagerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 12:
			DontDestroyOnLoad(Instantiate(spriteAnimationPumpPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 13:
			DontDestroyOnLoad(Instantiate(profilerPrefab, Vector3.zero, Quaternion.identity));
			break;
		case 14:
			textManager= FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
			textManager.Initialize();
			break;
		case 15:
			audioManager= FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
			audioManager.Initialize();
			break;
		case 16:
			inputManager= FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
			inputManager.Initialize();
			break;
		case 17:
			// The in-app purchase manager is only looked up here for step 27. This step
			// initializes the paintings camera.
			inAppPurchaseManager= FindObjectOfType(typeof(VD_InAppPurchaseManager)) as VD_InAppPurchaseManager;
			
			paintingsCamera= FindObjectOfType(typeof(VD_PaintingsCamera)) as VD_PaintingsCamera;
			paintingsCamera.Initialize();
			break;
		case 18:
			socialNetworkManager= FindObjectOfType(typeof(VD_SocialNetworkManager)) as VD_SocialNetworkManager;
			socialNetworkManager.Initialize();
			break;
		case 19:
			// The screen manager is initialized one step before the HUD manager.
			screenManager= FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
			screenManager.Initialize();
			break;
		case 20:
			addsManager= FindObjectOfType(typeof(VD_AddsManager)) as VD_AddsManager;
			addsManager.Initialize();
			
			hudManager= FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
			hudManager.Initialize();
			break;
		case 21:
			menuManager= FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
			menuManager.Initialize();
			break;
		case 22:
			brushManager= FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
			brushManager.Initialize();
			break;
		case 23:
			physicsManager= FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
			physicsManager.Initialize();
			break;
		case 24:
			gameWorldManager= FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
			gameWorldManager.Initialize();
			break;
		case 25:
			profileManager= FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
			profileManager.Initialize();
			break;
		case 26:
			profiler= FindObjectOfType(typeof(VD_Profiler)) as VD_Profiler;
			profiler.Initialize();;
			break;
		case 27:
			
			textManager.StartUpdating();
			audioManager.StartUpdating();
			inputManager.StartUpdating();
			
			inAppPurchaseManager.StartUpdating();
			socialNetworkManager.StartUpdating();
			
			screenManager.StartUpdating();
			hudManager.StartUpdating();
			menuManager.StartUpdating();
			brushManager.StartUpdating();
			physicsManager.StartUpdating();
			profileManager.StartUpdating();
			
			gameWorldManager.StartUpdating();
			
			profiler.StartUpdating();
			
			if (gameWorldManager.hideCursor) {
				Screen.lockCursor= false;
			}
			
			// This runs after the camera, screen, input and HUD managers all exist, because
			// UpdateResolution calls each of them. If this is the first GetInstance call, the
			// constructor's lookups also find them.
			VD_ConfigurationManager.GetInstance().UpdateResolution();
			break;
		case 28:
			// Requires a scene object named HudLoading that carries a VD_HudLoading component.
			VD_HudLoading hl= GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
			hl.Initialize();
			hl.Reset();
			
			hl.Show(true, true);
			hl.ForceShow();
			Application.LoadLevelAsync(gameWorldManager.startingLevel);
			
			break;
		default: 
			break;
		}
		
		// Increments on every frame, including after step 28, when the default case does nothing.
		loadStep++;
	}
	
}
