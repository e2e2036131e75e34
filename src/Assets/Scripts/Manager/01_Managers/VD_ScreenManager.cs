using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tracks the level's screens, the screen the camera is fixed to and the one before it, and keeps
/// screen data in step with the window resolution.
/// </summary>
public class VD_ScreenManager : VD_Manager {
	
	// BorderExtraSize
	public float extraBorderSize;
	
	// UnityEditor public variable
	public Vector2 gameResolution = new Vector2(4,3);
	
	//Level settings, given in the editor
	[NonSerialized]
	public List<VD_Screen> levelScreens = new List<VD_Screen>(); 
	
	private VD_Screen currentScreen;
	private VD_Screen lastScreen;

	// General settings
	public float screenWidthFactorInPixels = 800;
	[NonSerialized]
	public float screenHeightFactorInPixels = 600;
	
	//Min space between screens (minimum distance to decide of two screens are in contact
	public float extraBlackBordersSpacePerc = 0.1f;
	public float connectionBorder = 20.0f;

	VD_GameCamera gameCamera;
	VD_GameWorldManager gameWorldManager;
	VD_MenuManager menuManager;

	public List<Vector3> screenCentersSortedByX;

	bool hasChangedScreen = false;
	
	//Distorsion borders for 3D models
	public bool usingDistorsionBorders = true;
	
	float lastFrameResolutionWidth;
	float lastFrameResolutionHeight;
	public bool usingBlackBorders;
	public bool usingBlackBordersDefault;
		
	public void UpdateResolution()
	{
		// Also clears the screen-change flag, so a change seen earlier is no longer reported after
		// a resolution update.
		this.screenHeightFactorInPixels = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y;
		this.hasChangedScreen = false;
	}
	
	public VD_Screen GetCurrentScreen(){
		return currentScreen;	
	}
	
	public VD_Screen GetLastScreen(){
		return lastScreen;		
	}
		
	/**
	 * Retrives the screen by its id
	 */
	public VD_Screen GetScreen (int id) {
		for (int i = 0; i < levelScreens.Count; i++) {
			if (levelScreens[i].id == id) {
				return levelScreens[i];
			}
		}
		return null;
	}

	/**
	 * Initializes the data that each screen needs to work
	 */
	public void InitializeLevelScreens() {
		this.levelScreens.Clear();
		// The list is emptied first, so only screens added again while each one initializes take
		// part in the sort and id pass below.
		object[] screens = UnityEngine.Object.FindObjectsOfType(typeof(VD_Screen));
		foreach (object screenAsObject in screens) {
			VD_Screen screen = (VD_Screen)screenAsObject;
			screen.Initialize();
		}
		// Order against the sort below does not matter, because this method sorts its own copy of
		// the centers.
		screenCentersSortedByX = GetScreenCameraCenterSortedByX();
		//Sorting screens by center x
		this.levelScreens.Sort((VD_Screen v1, VD_Screen v2) => {
			return v1.quad.center.x.CompareTo(v2.quad.center.x);	
		});
		//Assigning Ids
		for (int i = 0; i < levelScreens.Count; i++) {
			// Ids are overwritten by sorted position, replacing those AddScreen gave. Centers at x
			// = 300, -100 and 50 get ids 2, 0 and 1.
			levelScreens[i].id = i;
		}
	}


	/**
	 * Asks two positions in game if there are in the same screen
	 * @return boolean
	 */
	public bool SameScreen (Vector3 position1, Vector3 position2) {
		return SameScreen(position1, position2, false);		
	}


	/**
	 * Asks two positions in game if there are in the same screen
	 * @return boolean
	 */
	public bool SameScreen (Vector3 position1, Vector3 position2, bool calculateNearestIfNotFound) {
		VD_Screen screen1 = CalculateScreenByPosition(position1, calculateNearestIfNotFound);		
		VD_Screen screen2 = CalculateScreenByPosition(position2, calculateNearestIfNotFound);		
		// If null then, potentially are the same
		return screen1 == null || screen2 == null || screen1.GetInstanceID() == screen2.GetInstanceID();
	}

	/**
	 * Resets the camera to the last visited screen
	 */
	public void ReturnToLastCheckPoint(CameraMode cameraMode) {
		gameCamera.ChangeCameraMode(cameraMode, true);
		ResetCameraPosition();
	}
	
	
	/**
	 * Resets the position to the last checkpoint
	 */
	public void ResetCameraPosition(){
		currentScreen = CalculateScreenByPosition(this.gameWorldManager.GetCurrentCheckPointRespawnPosition(), true);
		lastScreen = currentScreen;
		
		if(gameCamera.GetCameraMode()==CameraMode.FixedCameraToCurrentScreen)
			gameCamera.ForceCameraPos(currentScreen.CalculateCamPos());
	}
			
	/**
	 * Initializes the state of the level screens
	 */
	public override void Initialize () {
		base.Initialize();
		this.gameWorldManager = UnityEngine.Object.FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		this.menuManager = UnityEngine.Object.FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;

		this.gameCamera = UnityEngine.Object.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		this.screenHeightFactorInPixels = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y;
		this.lastFrameResolutionWidth = VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth();
		this.lastFrameResolutionHeight = VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight();
	}
  
	/**
	 * The world is a big quad containing all the screens. Is the character at its borders?
	 */
	public bool IsAtScreenBorder(Vector3 position, Direction direction, float percMargin) {
		// The comparisons below treat posOutput as 0..1 fractions across the current screen's
		// quad. With percMargin 0.2, Left holds below 0.1 and Right above 0.9. Any other direction
		// returns false.
		Vector2 posOutput = Vector2.zero;
		
		this.currentScreen.quad.IsPointInsideQuad(position, Vector3.zero, ref posOutput);
		
		bool isAtScreenBorderInDirection = false;
		switch(direction) {
			case Direction.Floor: isAtScreenBorderInDirection = (posOutput.y < percMargin*0.5f); break;
			case Direction.Right: isAtScreenBorderInDirection = (posOutput.x > (1 - percMargin*0.5f)); break;
			case Direction.Left: isAtScreenBorderInDirection = (posOutput.x < percMargin*0.5f); break;
			case Direction.Roof: isAtScreenBorderInDirection = (posOutput.y > (1 - percMargin*0.5f)) ; break;
		}
		return isAtScreenBorderInDirection;
	}

	
	/**
	 * Returns the current screen depending on the position
	 */
	public VD_Screen CalculateScreenByPosition(Vector3 position, bool calculateNearestIfNotFound) {
		
		// When screens overlap, the first match in list order wins, which is the smaller center x
		// after InitializeLevelScreens.
		for(int i = 0; i < levelScreens.Count; i++) {
			if(levelScreens[i].IsCurrentScreen(position)) {
				return levelScreens[i];
			}
		}
	
		if(calculateNearestIfNotFound) {
			int screenIndex = -1;
			float nearestDistance = float.PositiveInfinity;
			for(int i = 0; i < levelScreens.Count; i++) {
				float distanceTo = Vector3.Distance(position, levelScreens[i].quad.center); 
				// Because of <=, a tie goes to the later screen. With no screens the result stays
				// null.
				if(distanceTo <= nearestDistance) {
					nearestDistance = distanceTo;
					screenIndex = i;			
				}
			}
			
			if(screenIndex != -1) {
				return levelScreens[screenIndex];
			}
		}
		
		
		
		return null;
	}
	
	
	/**
	 * Reset Screen Manager
	 */
	public void Reset () {
		this.hasChangedScreen = false;
	}
  
	/**
	 * Get the current screen the camera points to. This way we know the screen it needs to show
	 */
	public int GetCurrentScreenNumber() {
		// In CameraVoid mode currentScreen is ignored, and the screen is the one nearest the born
		// position.
		if (this.gameCamera.GetCameraMode() == CameraMode.CameraVoid) {
			return CalculateScreenByPosition(this.gameWorldManager.GetBornPosition(), true).id;
		}

		if (currentScreen != null) 
			return currentScreen.id;
		return -1;
	}
	
	/**
	 * Update
	 */
	public void Update () {
		if(canStartUpdating)
		{		
			//Recalculate ScreenManager properties if the resolution has changed
			if(this.lastFrameResolutionWidth != Screen.width || this.lastFrameResolutionHeight != Screen.height  )
			{	
				// Configuration is refreshed before the screens, and the centers after them, so
				// each step reads the new resolution.
				VD_ConfigurationManager.GetInstance().UpdateResolution();		
				for (int i = 0; i < this.levelScreens.Count; i++)
					this.levelScreens[i].UpdateResolution();
					
				this.screenCentersSortedByX = GetScreenCameraCenterSortedByX();
				this.UpdateCurrentScreen();
				this.gameCamera.UpdateCameraElementsResolution();
			}
			
			// Stored every frame, so one resolution change triggers a single recalculation.
			this.lastFrameResolutionWidth = Screen.width;
			this.lastFrameResolutionHeight = Screen.height;
		}
	}
	
	public void UpdateCurrentScreen()
	{
		// Cleared on every call, so it is true only after a call that actually switched screens.
		this.hasChangedScreen = false;
		
		if(this.menuManager.GetGameState()==GameState.Playing || this.menuManager.GetGameState()==GameState.PauseQualityOptions)
		{		
			if (this.gameCamera.GetCameraMode() == CameraMode.FixedCameraToCurrentScreen) 
			{
				// This local hides the field, and this.currentScreen must already be set here.
				VD_Screen currentScreen = this.currentScreen.CalculateCurrentScreen(gameWorldManager.GetBorn().GetBornPhysics().transform);
				
				if (!currentScreen.Equals(this.currentScreen)) 
				{
					// The manager's current screen is switched before OnScreenChange runs, so
					// listeners read the new screen.
					this.SetScreenWithTransition(currentScreen);
					this.hasChangedScreen = true;
					gameWorldManager.OnScreenChange(currentScreen);
				} 
				else if(!this.gameCamera.isTransitioning)
				{
					// Outside a transition, the camera is pinned to the current screen on every
					// call, including after a resolution change.
					this.gameCamera.ForceCameraPos(this.currentScreen.CalculateCamPos());
				}
			}	
		}
	}
	
	public bool HasChangedScreen () {
		return this.hasChangedScreen;
	}
	
	public void SetScreenWithTransition(string name) {
		bool screenFound = false;
		// Only the first screen with that name is used, and an unknown name does nothing.
		for (int i = 0; i < levelScreens.Count && !screenFound; i++) {
			if (levelScreens[i].name.CompareTo(name) == 0) {
				SetScreenWithTransition(levelScreens[i]);				
				screenFound = true;
			}
		}
	}
	
	public void SetScreenWithoutTransition(string name) {
		bool screenFound = false;
		for (int i = 0; i < levelScreens.Count && !screenFound; i++) {
			if (levelScreens[i].name.CompareTo(name) == 0) {
				SetScreenWithoutTransition(levelScreens[i]);				
				screenFound = true;
			}
		}
	}

	public ScreenCenterDisplacement GetCurrentScreenCenterDisplacement()
	{
		return this.currentScreen.screenCenterDisplacement;
	}
	
	public ScreenCenterDisplacement GetLastScreenCenterDisplacement()
	{
		return this.lastScreen.screenCenterDisplacement;
	}
	
	public void SetScreenWithTransition(VD_Screen newScreen) {
		// Passing the screen that is already current makes lastScreen equal to currentScreen.
		this.lastScreen = this.currentScreen;
		this.currentScreen	= newScreen;
		this.gameCamera.SetCameraTransition(newScreen.CalculateCamPos());
	}
	
	public void SetScreenWithoutTransition(VD_Screen newScreen) {
		this.lastScreen = this.currentScreen;
		this.currentScreen = newScreen;
		this.gameCamera.ForceCameraPos(newScreen.CalculateCamPos());
	}
	
	/**
	 * Adds a screen to the world. The screen is given by the editor
	 */
	public void AddScreen (VD_Screen screen) {
		// Verifica se existe algum screen que encoste no novo
		for(int i = 0; i < levelScreens.Count; i++) {
			// se a tela que está na lista se sobrepor a nova de tela de alguma forma
			if(levelScreens[i].quad.Overlaps(screen.quad, this.connectionBorder, 0).Equals(true)) {
				// Connections are added on both sides, so either screen lists the other.
				screen.AddConnection(levelScreens[i]); 
				levelScreens[i].AddConnection(screen);
			}
		}
		// The id equals the list index at the time of adding.
		screen.id = levelScreens.Count;
		levelScreens.Add(screen);
	}

	public List<Vector3> GetScreenCameraCenterSortedByX()
	{
		List<Vector3> screenCenters = new List<Vector3>();
		for (int i = 0; i < levelScreens.Count; i++)
			screenCenters.Insert(0,levelScreens[i].GetCameraCenter());
		screenCenters.Sort((Vector3 v1, Vector3 v2) => {
			return v1.x.CompareTo(v2.x);	
		});
		
		return screenCenters;
	}
  
 
}
