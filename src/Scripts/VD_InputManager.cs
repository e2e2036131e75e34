/*
 * Turns each frame's mouse, keyboard and accelerometer readings into actions for the HUD, the
 * character returned by GetBorn, the menus and an optional minigame controller. UpdateInput is the
 * per-frame entry point. While input is enabled and no loading screen shows, it maps mouse buttons
 * into the touches array as fingers 0 and 1, drops finger reservations that ended, runs keyboard
 * handling for the minigame or the main game, then sends touches to HUD elements. It always
 * finishes by copying touches into lastTouches and clearing touches. Initialize must run first,
 * because it allocates the arrays and finds every scene object used here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class VD_InputManager : VD_Manager {
	
	/// <summary>
	/// Filled by FindObjectOfType in Initialize; every method below dereferences these without null
	/// checks, except minigameController.
	/// </summary>
	protected VD_PhysicsManager physicsManager;
	protected VD_HudManager hudManager;
	protected VD_MenuManager menuManager;
	protected VD_GameWorldManager gameWorldManager;
	protected VD_TextManager textManager;
	protected VD_MiniGameController minigameController;
	private VD_AudioManager audioManager;

	/// <summary>
	/// Sets the length of touches and lastTouches in Initialize; ReadInputMouse writes slots 0 and
	/// 1, so the value must be at least 2.
	/// </summary>
	public int maxTouches = 5;
	
	/// <summary>
	/// This frame's readings, cleared by ResetInputVars at the end of every UpdateInput;
	/// lastTouches keeps the previous frame's copy for the distance check.
	/// </summary>
	[NonSerialized]
	public VD_Touch[] touches;	
	public VD_Touch[] lastTouches;
	
	/// <summary>
	/// Finger id to the HUD element that locked it. CallInputFunctions adds entries,
	/// UpdateReservedFingerIds removes ended ones, and SetInputToInitialState drops them all.
	/// </summary>
	private Dictionary<int, VD_HudElement> reservedFingerId;
	
	private bool inputKeyboardModeActive;
	/// <summary>
	/// Text typed while inputKeyboardModeActive is true; screenBuffer instead collects digits for
	/// the debug teleport while LeftControl is held.
	/// </summary>
	private string inputKeyboardBuffer;
	private string screenBuffer;
	
	private Vector3 lastAccelerometerInput = Vector3.zero;
	private Vector3 mousePositionSinceLastMouseFocus = Vector3.zero;
	
	/// <summary>
	/// Fixed z given to worldMousePosition on every update.
	/// </summary>
	public float cursorZ = -10.19f;
	public float minDisplacementForScrollWithAccelerometer = 0.02f;
	public float scrollWithAccelerometerMoveFactorX = 50.0f;
	public float scrollWithAccelerometerMoveFactorY = 10.0f;
	public float scrollWithAccelerometerZFactor = 3.0f;
	/// <summary>
	/// Pixels a reserved finger may move between two frames before its reservation is released.
	/// </summary>
	public float maxFingerMovementDistancePerFrame = 120.0f;
	
	/// <summary>
	/// Device-specific thresholds picked by hudManager.GetDevice in ProcessAccelerometerInput: move
	/// values compare against acceleration.y, jump and cancel values against the change in
	/// acceleration.z.
	/// </summary>
	public float bornMoveSensibilityIPad = 0.09f;
	public float bornMoveSensibilityIPhone = 0.14f;
	
	public float bornJumpAccelerationSensibilityIPad = 0.5f;
	public float bornJumpAccelerationSensibilityIPhone = 0.3f;
	
	public float cancelBounceAccelerationSensibilityIPad = 0.5f;
	public float cancelBounceAccelerationSensibilityIPhone = 0.3f;
	
	private VD_HudTerrainPainter terrainPainter;
	private VD_HudPalette hudPalette;
	private VD_HudColor hudBlue;
	private VD_HudColor hudRed;
	private VD_HudColor hudGreen;
	private VD_HudColor hudYellow;
	private VD_HudColor hudEraser;
	private VD_HudColor hudBrown;
	private VD_HudPaletteFastAccess hudPaletteFastAccess;
	private VD_HudPaletteResetLevel hudPaletteResetLevel;
	
	private VD_BrushManager brushManager;
	private VD_GameCamera gameCamera;
	
	/// <summary>
	/// Kept within 0.1 to 1 by SetMouseSpeed; multiplied with mouseSpeedFactor to scale raw axis
	/// deltas in fullscreen.
	/// </summary>
	private float mouseSpeed = 0.5f;
	public float mouseSpeedFactor = 0.05f;
	
	/// <summary>
	/// Lets Tab fold and unfold the palette even when canControl is false.
	/// </summary>
	private bool canControlTab;
	private bool canControl;
	/// <summary>
	/// Baseline for the z-change test in ProcessAccelerometerInput; refreshed there and by
	/// ResetInputVars.
	/// </summary>
	private Vector3 lastInsideControlLimitsAcceleration;
	
	/// <summary>
	/// Latched true by a large z change and cleared only when the character reports
	/// AcelerometerCanResetCancelJump, so CancelBounce repeats every frame in between.
	/// </summary>
	private bool acelerometarHasCancelledJump;
	private bool disableAllHudButtons = false;
	
	
	/// <summary>
	/// Starts false, so UpdateInput processes nothing until SetInputEnabled(true) or Reset.
	/// </summary>
	private bool inputEnabled = false;
	
	/// <summary>
	/// Right-button state in play: the first frame of a right press switches the palette to black,
	/// later held frames paint as finger 1, and release restores the last colour.
	/// </summary>
	private bool mPulsado = false;
	
	private bool canControlMouseLeft = false;
	private bool canControlMouseRight = false;
	
	private Vector3 screenMousePosition = Vector3.zero;
	private Vector3 worldMousePosition = Vector3.zero;
	private Vector3 lastWorldMousePosition = Vector3.zero;
	
	/// <summary>
	/// Grows by deltaTime on every keyboard pass; Backspace deletes only when it exceeds
	/// mTimeConstant, giving at most one deletion per 0.15 s while held.
	/// </summary>
	private float mTime = 0;
	private const float mTimeConstant = 0.15f;
	
	/// <summary>
	/// Seconds the jump, up or down keys have been held; once it reaches
	/// cancelBounceTimePressedTotal it is clamped there and CancelBounce is sent every frame.
	/// </summary>
	private float cancelBounceTimePressed = 0;
	public float cancelBounceTimePressedTotal = 0.5f;
	/// <summary>
	/// True while LeftControl is held in debug mode; digit keys then feed screenBuffer and the
	/// colour hotkeys are skipped.
	/// </summary>
	private bool screenBufferActive;
	
	
	public bool CanControl()
	{
		return canControl;
	}
	
	/// <summary>
	/// Input state is reset only on a false-to-true change, so calling this again while already
	/// enabled keeps the text buffer and reservations; the cursor is not re-centred.
	/// </summary>
	public void EnableControl()
	{
		
		terrainPainter.SetCanControl(true);
		hudPalette.SetCanControl(true);
		hudBlue.SetCanControl(true);
		hudRed.SetCanControl(true);
		hudGreen.SetCanControl(true);
		hudYellow.SetCanControl(true);
		hudEraser.SetCanControl(true);
		hudBrown.SetCanControl(true);
		hudPaletteFastAccess.SetCanControl(true);
		hudPaletteResetLevel.SetCanControl(true);
		hudPalette.SetEnableAutoFoldPalette(true);
		
		canControlMouseLeft = true;
		canControlMouseRight = true;
		canControlTab = true;
		
		if (!canControl) SetInputToInitialState(false);
		canControl = true;
	}
	
	/// <summary>
	/// Mirrors EnableControl. The hold timer is zeroed even when control was already off.
	/// </summary>
	public void DisableControl()
	{
		
		terrainPainter.SetCanControl(false);
		hudPalette.SetCanControl(false);
		hudBlue.SetCanControl(false);
		hudRed.SetCanControl(false);
		hudGreen.SetCanControl(false);
		hudYellow.SetCanControl(false);
		hudEraser.SetCanControl(false);
		hudBrown.SetCanControl(false);
		hudPaletteFastAccess.SetCanControl(false);
		hudPaletteResetLevel.SetCanControl(false);
		hudPalette.SetEnableAutoFoldPalette(false);
		
		canControlMouseLeft = false;
		canControlMouseRight = false;
		canControlTab = false;
		
		if (canControl) SetInputToInitialState(false);
		canControl = false;
		
		cancelBounceTimePressed = 0;
	}
	
	public void SetCanControlTab(bool aCanControlTab)
	{
		canControlTab = aCanControlTab;
	}
	
	public void SetInputEnabled(bool inputEnabled) {
		this.inputEnabled = inputEnabled;
	}
	
	/// <summary>
	/// The minigame controller is optional; when the scene has none the field stays null, and
	/// UpdateInput and ReadInputMouse check for that.
	/// </summary>
	public void InitializeLevel() {
		
		minigameController = (VD_MiniGameController) FindObjectOfType(typeof(VD_MiniGameController));
		if (minigameController) {
			minigameController.Initialize();
		}
	}
	
	/// <summary>
	/// HUD parts are found by exact GameObject names, and the eraser colour is the one named
	/// HudBlack. If a name is missing, Find returns null and the GetComponent call throws.
	/// </summary>
	public override void Initialize () {	

		base.Initialize();
		
		touches = new VD_Touch[maxTouches];
		lastTouches = new VD_Touch[maxTouches];
		reservedFingerId = new Dictionary<int, VD_HudElement>();
		
		physicsManager = (VD_PhysicsManager) FindObjectOfType(typeof(VD_PhysicsManager));
		gameWorldManager = (VD_GameWorldManager) FindObjectOfType(typeof(VD_GameWorldManager));
		hudManager = (VD_HudManager) FindObjectOfType(typeof(VD_HudManager));
		menuManager = (VD_MenuManager) FindObjectOfType(typeof(VD_MenuManager));
		textManager = (VD_TextManager) FindObjectOfType(typeof(VD_TextManager));
		brushManager = (VD_BrushManager) FindObjectOfType(typeof(VD_BrushManager));
		audioManager = (VD_AudioManager) FindObjectOfType(typeof(VD_AudioManager));
		gameCamera = (VD_GameCamera) FindObjectOfType(typeof(VD_GameCamera));
		terrainPainter = (VD_HudTerrainPainter) GameObject.Find("HudTerrainPainter").GetComponent(typeof(VD_HudTerrainPainter));
		hudPalette = (VD_HudPalette) GameObject.Find("HudPalette").GetComponent(typeof(VD_HudPalette)) ;
		hudBlue = (VD_HudColor) GameObject.Find("HudBlue").GetComponent(typeof(VD_HudColor));
		hudRed = (VD_HudColor) GameObject.Find("HudRed").GetComponent(typeof(VD_HudColor));
		hudGreen = (VD_HudColor) GameObject.Find("HudGreen").GetComponent(typeof(VD_HudColor));
		hudYellow = (VD_HudColor) GameObject.Find("HudYellow").GetComponent(typeof(VD_HudColor));
		hudEraser = (VD_HudColor) GameObject.Find("HudBlack").GetComponent(typeof(VD_HudColor));
		hudBrown = (VD_HudColor) GameObject.Find("HudBrown").GetComponent(typeof(VD_HudColor));
		hudPaletteFastAccess = (VD_HudPaletteFastAccess)GameObject.Find("HudPaletteFastAccess").GetComponent(typeof(VD_HudPaletteFastAccess));
		hudPaletteResetLevel = (VD_HudPaletteResetLevel)GameObject.Find("HudPaletteResetLevel").GetComponent(typeof(VD_HudPaletteResetLevel));
		mTime = 0;		
		mPulsado = false;
		
	}
	
	/// <summary>
	/// Linear scan that stops at the first active slot with this id; returns false when no slot
	/// matches.
	/// </summary>
	public bool HasTouch(int fingerId) {
		bool existsTouch = false;
		for(int i=0; i < touches.Length && !existsTouch; i++) {
			existsTouch = touches[i].hasTouch && touches[i].fingerId == fingerId;
	}
		return existsTouch;
	}
	
	public void SetKeyboardInputBuffer(string text) {
		inputKeyboardBuffer = text;
	}
	
	public string GetKeyboardInputBuffer() {
		return inputKeyboardBuffer;
	}
	
	public void ResetInputKeyboardBuffer() {
		inputKeyboardBuffer = string.Empty;
	}
	
	public void SetInputKeyboardModeActive(bool active) {
		inputKeyboardModeActive = active;
	}
	
	public bool IsInpuKeyboardModeActive() {
		return inputKeyboardModeActive;
	}
	
	public void SetCanControlMouseLeft(bool can) {
		canControlMouseLeft = can;
	}
	
	public void SetCanControlMouseRight(bool can) {
		canControlMouseRight = can;
	}
	
	public bool GetCanControlLeft() {
		return canControlMouseLeft;
	}
	
	public bool GetCanControlRight() {
		return canControlMouseRight;
	}
	
	/// <summary>
	/// Order matters: EnableControl may already reset without touching the mouse, and the final
	/// call resets again with resetMouse true so the cursor is centred.
	/// </summary>
	public void Reset() {
		SetInputEnabled(true);
		EnableControl();
		SetInputToInitialState(true);
	}
	
	/// <summary>
	/// Also snapshots Input.acceleration so the next accelerometer read does not see a jump from an
	/// old value.
	/// </summary>
	private void SetInputToInitialState(bool resetMouse) {
		
		inputKeyboardModeActive = false;
		screenBufferActive = false;
		ResetInputKeyboardBuffer();

		if (resetMouse) {
			ResetMousePosition();
		}
		ResetInputVars();
		reservedFingerId.Clear();
		
		lastAccelerometerInput = Input.acceleration;
		
		cancelBounceTimePressed = 0;
	}
	
	/// <summary>
	/// Copies before clearing; in the other order lastTouches would only ever hold empty slots. The
	/// x and y values stay in touches, with hasTouch false and fingerId -1.
	/// </summary>
	private void ResetInputVars() {
		
		hudManager.PrepareForNextRead();
		for(int i=0; i<touches.Length; i++) {
			lastTouches[i].hasTouch = touches[i].hasTouch;
			lastTouches[i].fingerId = touches[i].fingerId;
			lastTouches[i].x = touches[i].x;
			lastTouches[i].y = touches[i].y;
		}
		
		for(int i=0; i<touches.Length; i++) {
			touches[i].hasTouch = false;
			touches[i].fingerId = -1;
		}
		lastInsideControlLimitsAcceleration = Input.acceleration;

	}
	
	/// <summary>
	/// Uses the finger id as a slot index, which matches the mouse code that stores finger N in
	/// slot N. Example: now (300,200), before (150,200) gives distance 150 &gt; 120, so true.
	/// </summary>
	private bool IsOverMaximumFingerDistance(int finger) {
		return touches[finger].hasTouch && lastTouches[finger].hasTouch && Vector2.Distance(new Vector2(touches[finger].x, touches[finger].y), new Vector2(lastTouches[finger].x, lastTouches[finger].y)) > maxFingerMovementDistancePerFrame; 
	}
	
	/// <summary>
	/// Keys are collected and removed after the loop because changing a Dictionary during foreach
	/// throws InvalidOperationException. A finger is released when it is no longer down or when it
	/// moved too far in one frame.
	/// </summary>
	private void UpdateReservedFingerIds() {
		List<int> releasedFingers = new List<int>();
		
		foreach(KeyValuePair<int, VD_HudElement> entry in reservedFingerId) {
			
			bool isReservedButPressed = HasTouch(entry.Key) && !IsOverMaximumFingerDistance(entry.Key);
			
			if (!isReservedButPressed) {
				entry.Value.Release();
				releasedFingers.Add(entry.Key);
			}

		}
		
		for(int i=0; i<releasedFingers.Count; i++) {
			reservedFingerId.Remove(releasedFingers[i]);
		}
	}
	
	/// <summary>
	/// UpdateMousePosition keeps this value only in fullscreen with a visible cursor, where it is
	/// the start of the relative movement; otherwise Input.mousePosition replaces it.
	/// </summary>
	public void SetMousePosition(Vector3 screenPosition) {
		screenMousePosition = screenPosition;
		UpdateMousePosition();
	}
	
	public Vector3 GetScreenMousePosition() {
		return screenMousePosition;
	}
	
	public Vector3 GetWorldMousePosition() {
		return worldMousePosition;
	}
	
	public Vector3 GetLastWorldMousePosition() {
		return lastWorldMousePosition;
	}
	
	public void UpdateResolution() {
		ResetMousePosition();
	}
	
	/// <summary>
	/// Centres the cursor, for example (960,540) on 1920x1080, then lets the brush manager follow.
	/// </summary>
	public void ResetMousePosition() {
		screenMousePosition = new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 0);
		UpdateMousePosition();
		brushManager.UpdateMouse();
	}
	
	/// <summary>
	/// With hideCursor false, fullscreen adds axis deltas. For example, axis 1, width 1920,
	/// mouseSpeed 0.5, factor 0.05 and aspect 1.78 give about 85 px. Windowed mode uses the
	/// absolute position. Either way the result is clamped to the configured game area centred on
	/// screen. With a 1920 screen and 1600 configured width, x is held between 160 and 1760. With
	/// hideCursor true, the raw position is used without clamping.
	/// </summary>
	private void UpdateMousePosition() {
		if(!gameWorldManager.hideCursor) {
			if(gameWorldManager.GetFullscreen()) {
				screenMousePosition += new Vector3(Input.GetAxis("Mouse X") * Screen.width * mouseSpeed * mouseSpeedFactor * VD_ConfigurationManager.GetInstance().GetAspectRatio(), Input.GetAxis("Mouse Y") * Screen.height * mouseSpeed * mouseSpeedFactor, 0);
			} else {
				screenMousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
			}
			
			float minX = ((Screen.width - VD_ConfigurationManager.GetInstance().GetScreenWidth()) * 0.5f);
			float maxX = (Screen.width - VD_ConfigurationManager.GetInstance().GetScreenWidth()) * 0.5f + VD_ConfigurationManager.GetInstance().GetScreenWidth();
			
			float minY = (Screen.height - VD_ConfigurationManager.GetInstance().GetScreenHeight()) * 0.5f;
			float maxY = (Screen.height - VD_ConfigurationManager.GetInstance().GetScreenHeight()) * 0.5f + VD_ConfigurationManager.GetInstance().GetScreenHeight();

			if(screenMousePosition.x < minX) {
				screenMousePosition.x = minX;
			} else if (screenMousePosition.x > maxX) {
				screenMousePosition.x = maxX;
			}
			
			if(screenMousePosition.y < minY) {
				screenMousePosition.y = minY;
			} else if (screenMousePosition.y > maxY) {
				screenMousePosition.y = maxY;
			}
		} else {
			screenMousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
		}

		// Saved before the overwrite so callers can compare the previous world position with the
		// new one.
		lastWorldMousePosition = worldMousePosition;
		
		worldMousePosition.x = gameCamera.transform.position.x + hudManager.ScreenToHudClickX(screenMousePosition.x) - hudManager.halfHudSize.x;
		worldMousePosition.y = gameCamera.transform.position.y + hudManager.ScreenToHudClickY(screenMousePosition.y) - hudManager.halfHudSize.y;
		worldMousePosition.z = cursorZ;
		
		// World clamp is 0.497 of the game-plus-borders size on each side of the camera, keeping
		// the cursor just inside the half-extent.
		float minWorldCursorX = gameCamera.transform.position.x-VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x*0.497f;
		float maxWorldCursorX = gameCamera.transform.position.x+VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x*0.497f;

		float minWorldCursorY = gameCamera.transform.position.y-VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y*0.497f;
		float maxWorldCursorY = gameCamera.transform.position.y+VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y*0.497f;

		if(worldMousePosition.x < minWorldCursorX) {
			worldMousePosition.x = minWorldCursorX;
		} else if (worldMousePosition.x > maxWorldCursorX) { 
			worldMousePosition.x = maxWorldCursorX;
		}
		
		if(worldMousePosition.y < minWorldCursorY) {
			worldMousePosition.y = minWorldCursorY;
		} else if (worldMousePosition.y > maxWorldCursorY) { 
			worldMousePosition.y = maxWorldCursorY;
		}
		
	}
	
	
	public float GetMouseSpeed() {
		return mouseSpeed;
	}
	
	/// <summary>
	/// Clamped: 0.05 becomes 0.1 and 2 becomes 1.
	/// </summary>
	public void SetMouseSpeed(float aValue) {
		mouseSpeed = aValue;
		if (mouseSpeed < 0.1f) mouseSpeed = 0.1f;
		if (mouseSpeed > 1f) mouseSpeed = 1.0f;
	}
	
	/// <summary>
	/// Reserved fingers go straight to their owner in HUD coordinates. Other fingers go through
	/// hudManager.DoClick with screen coordinates, and a hit on an element that locks fingers
	/// reserves that finger for later frames. The ContainsKey branch keeps Add from seeing a
	/// duplicate key.
	/// </summary>
	private void CallInputFunctions() {
		VD_HudElement hudElementToLock = null;
		for(int i=0; i < touches.Length; i++) {
			if (touches[i].hasTouch) {
				if (reservedFingerId.ContainsKey(touches[i].fingerId)) {
					reservedFingerId[touches[i].fingerId].DoClick(hudManager.ScreenToHudClickX(touches[i].x), hudManager.ScreenToHudClickY(touches[i].y), touches[i].fingerId);
				} else if (hudManager.DoClick(touches[i].x, touches[i].y, touches[i].fingerId, ref hudElementToLock) && hudElementToLock.locksFingerWhenTouched) {
					hudElementToLock.Lock(touches[i].fingerId);
					reservedFingerId.Add(touches[i].fingerId, hudElementToLock);
				}
				
			}
		}
		
		hudManager.UpdateActivations();
		hudManager.ApplyHudElementEffects();
	}
	
	/// <summary>
	/// Tab palette handling needs either canControl or canControlTab; everything else in play needs
	/// canControl and a non-null character.
	/// </summary>
	public void ProcessKeyboardInputMainGame() {
		mTime+=Time.deltaTime;
		if(menuManager.IsPlayingGameState()) {
			if (canControl || canControlTab) {
				if(gameWorldManager.GetBorn() != null)
				{
					if(Input.GetKeyDown(KeyCode.Tab) && hudPalette.isAddedToHudManager) {
						if(hudPalette.GetIsUnFolded()) {
							hudPalette.AutoFoldPalette();
						} else if(hudPalette.GetIsFolded()) {
							hudPalette.ForceOpenPalette();
						}
					}
				}
			}
		}
		
		if(menuManager.IsPlayingGameState() && canControl && gameWorldManager.GetBorn() != null) {
			// Stop is sent first every frame so releasing the keys halts movement; if Left and
			// Right are both held, Right is sent last.
			gameWorldManager.GetBorn().Move(MoveDirection.Stop);

			if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
				gameWorldManager.GetBorn().Move(MoveDirection.Left);
			}
			
			if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
				gameWorldManager.GetBorn().Move(MoveDirection.Right);
			}
			
			// Example: at 0.016 s per frame, about 32 held frames reach 0.5 s, then CancelBounce
			// repeats each frame. In god mode, holding these keys also jumps every frame.
			if(Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)) {
				cancelBounceTimePressed+=Time.deltaTime;
				if(cancelBounceTimePressed>=cancelBounceTimePressedTotal) {
					cancelBounceTimePressed = cancelBounceTimePressedTotal;
					gameWorldManager.GetBorn().CancelBounce();
				}
				if(gameWorldManager.IsGodModeActivated()) {
					gameWorldManager.GetBorn().Jump();
				}
			} else {
				cancelBounceTimePressed = 0;
			}
			
			// A normal jump needs a fresh press of Space, W or Up; Down and S only jump when stuck
			// to the top.
			if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) {
				gameWorldManager.GetBorn().Jump();
			}
			
			// When stuck to a surface, pressing away from it jumps: Down or S from the top, Left
			// or A from the right wall, Right or D from the left wall.
			if(gameWorldManager.GetBorn().GetBornPhysics().isStickedToTop) {
				if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S)) {
					gameWorldManager.GetBorn().Jump();
				}
			}
			
			if(gameWorldManager.GetBorn().GetBornPhysics().isStickedToRight) {
				if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) {
					gameWorldManager.GetBorn().Jump();
				}
			}
			if(gameWorldManager.GetBorn().GetBornPhysics().isStickedToLeft) {
				if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) {
					gameWorldManager.GetBorn().Jump();
				}
			}
			if(Input.GetKeyDown(KeyCode.Escape)) {
				//Para que no se queden pintados aleatoriamente al pulsar escape cuando se pinta en diagonal rapido
				brushManager.FinishAllParticles();
				
			}
			
			// Digits 1 to 5 pick a colour only after its unlock event; E toggles between black and
			// the last colour, and needs the blue colour event.
			if(!screenBufferActive) {
				
				if(Input.GetKeyDown(KeyCode.Alpha1) && gameWorldManager.EventHappened(GameEvent.GetBlueColor)) {
					StartCoroutine(ShowPaletteCoroutine(TerrainColor.Blue));
				}
				
				if(Input.GetKeyDown(KeyCode.Alpha2) && gameWorldManager.EventHappened(GameEvent.GetGreenColor)) {
					StartCoroutine(ShowPaletteCoroutine(TerrainColor.Green));
				}
				
				if(Input.GetKeyDown(KeyCode.Alpha3) && gameWorldManager.EventHappened(GameEvent.GetBrownColor)) {
					StartCoroutine(ShowPaletteCoroutine(TerrainColor.Brown));
				}
				
				if(Input.GetKeyDown(KeyCode.Alpha4) && gameWorldManager.EventHappened(GameEvent.GetRedColor)) {
					StartCoroutine(ShowPaletteCoroutine(TerrainColor.Red));
				}
				
				if(Input.GetKeyDown(KeyCode.Alpha5) && gameWorldManager.EventHappened(GameEvent.GetYellowColor)) {
					StartCoroutine(ShowPaletteCoroutine(TerrainColor.Yellow));
				}
				
				if(Input.GetKeyDown(KeyCode.E) && gameWorldManager.EventHappened(GameEvent.GetBlueColor)) {
					TerrainColor color = TerrainColor.Black;
					if(hudPalette.GetCurrentColor()==TerrainColor.Black) {
						color = hudPalette.GetLastColor();
					} 
					StartCoroutine(ShowPaletteCoroutine(color));
				}
			}
			
			
			if(gameWorldManager.debugging) { 
				

				if(Input.GetKeyDown(KeyCode.P)) {
					QualitySettings.IncreaseLevel(true);
				}
				
				if(Input.GetKeyDown(KeyCode.O)) {
					QualitySettings.DecreaseLevel(true);
				}
				
				// Example: hold LeftControl, press 1 then 2, release: god mode turns on and
				// TeleportToScreen(12) runs; with no digits the next screen is used.
				if(Input.GetKeyUp(KeyCode.LeftControl)) {
					gameWorldManager.SetGodMode(true);
					if(screenBuffer == string.Empty) {
						gameWorldManager.TeleportToNextScreen();
					} else {
						int newScreenAux = int.Parse(screenBuffer);
						gameWorldManager.TeleportToScreen(newScreenAux);
					}
					screenBufferActive = false;
				} else if(Input.GetKeyDown(KeyCode.LeftControl)) {
					screenBuffer = string.Empty;
					screenBufferActive = true;
				}
				
				
				if(screenBufferActive) {
					if(Input.GetKeyDown(KeyCode.Alpha0)) {screenBuffer+="0";} 
					else if(Input.GetKeyDown(KeyCode.Alpha1)) {screenBuffer+="1";} 
					else if(Input.GetKeyDown(KeyCode.Alpha2)) {screenBuffer+="2";} 
					else if(Input.GetKeyDown(KeyCode.Alpha3)) {screenBuffer+="3";} 
					else if(Input.GetKeyDown(KeyCode.Alpha4)) {screenBuffer+="4";} 
					else if(Input.GetKeyDown(KeyCode.Alpha5)) {screenBuffer+="5";} 
					else if(Input.GetKeyDown(KeyCode.Alpha6)) {screenBuffer+="6";} 
					else if(Input.GetKeyDown(KeyCode.Alpha7)) {screenBuffer+="7";} 
					else if(Input.GetKeyDown(KeyCode.Alpha8)) {screenBuffer+="8";} 
					else if(Input.GetKeyDown(KeyCode.Alpha9)) {screenBuffer+="9";} 
				} else {
					// These debug keys work only when no screen number is being typed, since the
					// same digits feed the buffer.
					if(Input.GetKeyDown(KeyCode.Alpha7)) {
						gameWorldManager.SetGodMode(!gameWorldManager.IsGodModeActivated());
					}
					
					if(Input.GetKeyDown(KeyCode.Alpha8)) {
						VD_LogicChangeLevel changeLevel = (VD_LogicChangeLevel) FindObjectOfType(typeof(VD_LogicChangeLevel));
						changeLevel.ForceChangeLevel();
					}
					
					if(Input.GetKeyDown(KeyCode.Alpha9)) {
						gameWorldManager.ActivateChangeMode();
					}
				}
			}
		}
		
		if(gameWorldManager.debugging) {
			if(Input.GetKeyDown(KeyCode.T)) {
				// Cycles languages in the fixed order listed. The German step also marks
				// UnlockedInternetLanguage, any unlisted language becomes Language.Error, and
				// every VD_TextDisplay is refreshed afterwards.
				switch(textManager.GetSelectedLanguage()) {
					case Language.Spanish: textManager.SetSelectedLanguage(Language.Catalan); break;
					case Language.Russian: textManager.SetSelectedLanguage(Language.English); break;
					case Language.Catalan: textManager.SetSelectedLanguage(Language.Russian); break;
					case Language.English: textManager.SetSelectedLanguage(Language.French); break;
					case Language.French: textManager.SetSelectedLanguage(Language.German); break;
					case Language.German: gameWorldManager.SetGameEventHappened(GameEvent.UnlockedInternetLanguage); textManager.SetSelectedLanguage(Language.Internet); break;
					case Language.Internet: textManager.SetSelectedLanguage(Language.Italian); break;
					case Language.Korean: textManager.SetSelectedLanguage(Language.Chinese); break;
					case Language.Italian: textManager.SetSelectedLanguage(Language.Korean); break;
					case Language.Chinese: textManager.SetSelectedLanguage(Language.Japanese); break;
					case Language.Japanese: textManager.SetSelectedLanguage(Language.Polish); break;
					case Language.Polish: textManager.SetSelectedLanguage(Language.Spanish); break;
					default: textManager.SetSelectedLanguage(Language.Error); break;
				}
				object[] displayTextObjects = FindObjectsOfType(typeof(VD_TextDisplay));
				foreach(object ob in displayTextObjects) {
					VD_TextDisplay displayText = (VD_TextDisplay)ob;
					displayText.SetText();
				}
			}
		}
		
		// Branches are exclusive per frame: held Backspace deletes on the timer, Return ends entry
		// only with a non-empty buffer, Escape clears and ends, otherwise typed characters are
		// appended. Escape here also reaches OnESCAction below in the same frame.
		if(inputKeyboardModeActive) {
			if(Input.GetKey(KeyCode.Backspace)) {
				if(mTime>mTimeConstant) {
					if(inputKeyboardBuffer.Length > 0) {
						inputKeyboardBuffer = inputKeyboardBuffer.Remove(inputKeyboardBuffer.Length-1);
					}
					mTime = 0;
				}
			} else if (Input.GetKeyDown(KeyCode.Return)) {
				if(inputKeyboardBuffer.Length > 0) {
					inputKeyboardModeActive = false;
				}
			} else if(Input.GetKeyDown(KeyCode.Escape)) {
				inputKeyboardBuffer = string.Empty;
				inputKeyboardModeActive = false;
			} else if(Input.inputString != string.Empty){
				inputKeyboardBuffer += Input.inputString;
			}				
		}
		
		// Menu navigation outside play: each direction first marks keyboard use, then moves focus;
		// Return or Space activates the focused element.
		if(!menuManager.IsPlayingGameState()) {
			if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W)) {
				hudManager.SetKeyboardPressed();
				hudManager.MoveFocus(THudDirections.Up);
			}
			
			if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S)) {
				hudManager.SetKeyboardPressed();
				hudManager.MoveFocus(THudDirections.Down);
			}
			
			if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) {
				hudManager.SetKeyboardPressed();
				hudManager.MoveFocus(THudDirections.Left);
			}
			
			if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) {
				hudManager.SetKeyboardPressed();
				hudManager.MoveFocus(THudDirections.Right);
			}
			
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) {
				hudManager.ActivateFocusedElement();
			}
		}
		
		if(Input.GetKeyDown(KeyCode.Escape)) {
			menuManager.OnESCAction();
		}
		
		
	}
	
	/// <summary>
	/// From Folded, it hides the palette, waits for the animation, switches fast access to the
	/// colour, shows it, waits again, and plays open and close sounds around this. While choosing a
	/// colour, it clicks the matching colour element instead. In other states it only yields once.
	/// </summary>
	private IEnumerator ShowPaletteCoroutine(TerrainColor aNewColor) {
		if(hudPalette.GetPaletteState() == PaletteState.Folded) {
			audioManager.PlayFx("Open_colors", hudPalette.gameObject, true);
			hudPalette.Hide();
			while(!hudPalette.IsAnimationDone()) {
				yield return null;
			}
			hudPalette.ActivateFastAccess(aNewColor);
			hudPalette.Show();
			while(!hudPalette.IsAnimationDone()) {
				yield return null;
			}
			audioManager.PlayFx("Close_colors", hudPalette.gameObject, true);
		} else {
			if(hudPalette.GetPaletteState() == PaletteState.ChoosingColor) {
				switch(aNewColor) {
					case TerrainColor.Blue: hudManager.GetHudElement("HudBlue").DoClick(2);break;
					case TerrainColor.Green: hudManager.GetHudElement("HudGreen").DoClick(2);break;
					case TerrainColor.Brown: hudManager.GetHudElement("HudBrown").DoClick(2);break;
					case TerrainColor.Red: hudManager.GetHudElement("HudRed").DoClick(2);break;
					case TerrainColor.Yellow: hudManager.GetHudElement("HudYellow").DoClick(2);break;
					case TerrainColor.Black: hudManager.GetHudElement("HudBlack").DoClick(2);break;
				}
			}
			yield return null;
		}
	}
	
	public Vector3 GetLastAccelerometerInput() {
		return lastAccelerometerInput;
	}
	
	/// <summary>
	/// Always records the reading; it acts only in accelerometer HUD mode during play. Example on
	/// iPhone (0.14) with Orientation.Right: y = -0.3 moves Right, y = -0.1 stops, and y = -1
	/// exactly stops because the range is open.
	/// </summary>
	public void ProcessAccelerometerInput() {
		lastAccelerometerInput = Input.acceleration;
		if(menuManager.IsPlayingGameState() && hudManager.GetHudMode() == HudMode.Accelerometer && canControl && gameWorldManager.GetBorn() != null) {
			
			if(IsInsideControlLimits()) {
			

				float moveSensibility;
				if(hudManager.GetDevice() == VD_Device.IPad) {
					moveSensibility = bornMoveSensibilityIPad;
				} else {
					moveSensibility = bornMoveSensibilityIPhone;
				}
				
				if(gameWorldManager.GetOrientation()==Orientation.Right) {
					if(Input.acceleration.y<-moveSensibility && Input.acceleration.y>-1) {
						gameWorldManager.GetBorn().Move(MoveDirection.Right);
					} else if(Input.acceleration.y>moveSensibility && Input.acceleration.y<1) {
						gameWorldManager.GetBorn().Move(MoveDirection.Left);
					} else {
						gameWorldManager.GetBorn().Move(MoveDirection.Stop);
					}
				} else {
					if(Input.acceleration.y<-moveSensibility && Input.acceleration.y>-1) {
						gameWorldManager.GetBorn().Move(MoveDirection.Left);
					} else if(Input.acceleration.y>moveSensibility && Input.acceleration.y<1) {
						gameWorldManager.GetBorn().Move(MoveDirection.Right);
					} else {
						gameWorldManager.GetBorn().Move(MoveDirection.Stop);
					}
				}
				
				float jumpSensibility;
				if(hudManager.GetDevice() == VD_Device.IPad) {
					jumpSensibility = bornJumpAccelerationSensibilityIPad;
				} else {
					jumpSensibility = bornJumpAccelerationSensibilityIPhone;
				}
				
				float cancelBounceSensibility;
				if(hudManager.GetDevice() == VD_Device.IPad) {
					cancelBounceSensibility = cancelBounceAccelerationSensibilityIPad;
				} else {
					cancelBounceSensibility = cancelBounceAccelerationSensibilityIPhone;
				}
				
				
				// Compares z against the baseline. On iPhone both thresholds are 0.3, so a jump
				// always latches the cancel too; on iPad a 0.6 change does both.
				if(Mathf.Abs(lastInsideControlLimitsAcceleration.z-Input.acceleration.z) > jumpSensibility) {
					gameWorldManager.GetBorn().Jump();
				}
				
				if(Mathf.Abs(lastInsideControlLimitsAcceleration.z-Input.acceleration.z) > cancelBounceSensibility) {
					acelerometarHasCancelledJump = true;
				}
				
				if(acelerometarHasCancelledJump) {
					gameWorldManager.GetBorn().CancelBounce();
				}
				
				if(gameWorldManager.GetBorn().AcelerometerCanResetCancelJump()) {
					acelerometarHasCancelledJump = false;
				}
				
				lastInsideControlLimitsAcceleration = Input.acceleration;
				
			}
			else //Simulacion touchEnd
			{
				gameWorldManager.GetBorn().Move(MoveDirection.Stop);
					
			}
		}
	}
	
	/// <summary>
	/// The x sign must match the orientation; x equal to 0 is outside for both orientations.
	/// </summary>
	private bool IsInsideControlLimits() {
		if(gameWorldManager.GetOrientation()==Orientation.Right) {
			return  (Input.acceleration.x < 0);
		} else {
			return  (Input.acceleration.x > 0);
		}
	}
	
	/// <summary>
	/// When the cursor is hidden and not suppressed, the lock is cleared and set again to the
	/// fullscreen flag. Returning on canStartUpdating skips the clear at the end; otherwise
	/// ResetInputVars runs even when input is disabled or loading. Reservations are pruned before
	/// CallInputFunctions, so a released finger can hit a new element in the same frame.
	/// </summary>
	public void UpdateInput () {
		if(!gameWorldManager.hideCursor) {
			if(!Screen.showCursor) {
				Screen.lockCursor = false;
				Screen.lockCursor = gameWorldManager.GetFullscreen();
			}
		}
		
		if (!canStartUpdating) return;
		
		if(!menuManager.IsLoadingScreenActive() && inputEnabled) {
			ProcessInput();
			UpdateReservedFingerIds();
			if(menuManager.GetGameState() == GameState.Minigame) {
				if(minigameController != null) {
					minigameController.ProcessKeyboardInput();
				}
			} else {
				ProcessKeyboardInputMainGame();
			}
			CallInputFunctions();
		}
		
		ResetInputVars();
	}
	
	private void ProcessInput() {
		UpdateMouseFocus();
		ReadInputMouse();
	}
	
	/// <summary>
	/// Only outside Playing and only after the mouse moved. Focus moves only to elements with at
	/// least one keyboard neighbour, and keyboard mode is cancelled so the mouse takes over.
	/// </summary>
	private void UpdateMouseFocus() {
		VD_HudElement aux = null;
		if(menuManager.GetGameState() != GameState.Playing) {
			if(mousePositionSinceLastMouseFocus.x != GetScreenMousePosition().x || mousePositionSinceLastMouseFocus.y != GetScreenMousePosition().y) {
				if(hudManager.CheckIfItWouldClick(GetScreenMousePosition().x, GetScreenMousePosition().y, 3, ref aux)) {
					if(aux.mUpHudElement!=null || aux.mDownHudElement!=null || aux.mLeftHudElement!=null || aux.mRightHudElement!=null) {
						hudManager.InvalidateKeyboardPressed();
						hudManager.SetFocus(aux);
					}
				}
				mousePositionSinceLastMouseFocus = GetScreenMousePosition();
			}
		}
	}
	
	/// <summary>
	/// Minigame: both buttons may press at once as fingers 0 and 1. Play: the mouse does nothing
	/// until both the blue and eraser events happened, the left button alone paints, and the right
	/// button follows mPulsado. Other states use only the left button.
	/// </summary>
	private void ReadInputMouse() {
		UpdateMousePosition();
		if(menuManager.GetGameState() == GameState.Minigame) {
			if(minigameController!=null) {
				minigameController.ProcessMouseInput();
			}
			if(Input.GetMouseButton(0) && canControlMouseLeft) {
				touches[0].hasTouch = true;
				touches[0].x = GetScreenMousePosition().x;
				touches[0].y = GetScreenMousePosition().y;
				touches[0].fingerId = 0;
			}
			if(Input.GetMouseButton(1) && canControlMouseRight) {
				touches[1].hasTouch = true;
				touches[1].x = GetScreenMousePosition().x;
				touches[1].y = GetScreenMousePosition().y;
				touches[1].fingerId = 1;
			}
		} else if(menuManager.IsPlayingGameState()) {
			if(gameWorldManager.EventHappened(GameEvent.GetBlueColor) && gameWorldManager.EventHappened(GameEvent.GetEraserColor)) {
				if(Input.GetMouseButton(0) && !Input.GetMouseButton(1) && canControlMouseLeft) {
					touches[0].hasTouch = true;
					touches[0].x = GetScreenMousePosition().x;
					touches[0].y = GetScreenMousePosition().y;
					touches[0].fingerId = 0;
				}
				if(!mPulsado) {
					if(Input.GetMouseButton(1) && !Input.GetMouseButton(0) && canControlMouseRight) {
						hudPalette.ActivateFastAccess(TerrainColor.Black);
						mPulsado = true;
					}
				} else if (Input.GetMouseButton(1) && !Input.GetMouseButton(0) && canControlMouseRight) {
					touches[1].hasTouch = true;
					touches[1].x = GetScreenMousePosition().x;
					touches[1].y = GetScreenMousePosition().y;
					touches[1].fingerId = 1;
				} else {
					hudPalette.ActivateFastAccess(hudPalette.GetLastColorBlackIncluded());
					mPulsado = false;
				}
				// Middle click toggles between black and the last colour; the wheel steps to the
				// previous or next colour through the palette coroutine.
				if(canControlMouseRight && canControlMouseLeft) {
					if(Input.GetMouseButtonDown(2) ) {
						if(hudPalette.GetCurrentColor() == TerrainColor.Black) {
							StartCoroutine(ShowPaletteCoroutine(hudPalette.GetLastColor()));
						} else {
							StartCoroutine(ShowPaletteCoroutine(TerrainColor.Black));
						}
					}
					if(Input.GetAxis("Mouse ScrollWheel") < 0 ) {
						StartCoroutine(ShowPaletteCoroutine(gameWorldManager.GetPreviousColor()));
					}
					if(Input.GetAxis("Mouse ScrollWheel") > 0 ) {
						StartCoroutine(ShowPaletteCoroutine(gameWorldManager.GetNextColor()));
					}
					
				}
				
			}
		} else {
			if(Input.GetMouseButton(0) && !Input.GetMouseButton(1) && canControlMouseLeft) {
				touches[0].hasTouch = true;
				touches[0].x = GetScreenMousePosition().x;
				touches[0].y = GetScreenMousePosition().y;
				touches[0].fingerId = 0;
			}
		}
	}
}
