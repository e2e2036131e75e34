/*
 * Manages painting brushes for a Unity game: it selects the brush by terrain colour, tracks the
 * paint supply, samples a per-brush alpha mask, and drives the mouse cursor and the paint
 * particles that follow it. Initialize finds the scene managers and must run before everything
 * else, since later calls use the references and particle list it sets up. InitializeLevel then
 * loads the world's brush textures and derives the sprite-grid sizes, and Reset restores per-level
 * state. Every frame, Update flushes the terrain painter and advances the particle timer, while
 * UpdateMouse places the cursor and spawns particles through ShowMouse and CreateParticles.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
public class VD_BrushManager : VD_Manager
{
	/// <summary>
	/// Ends any mouse-tracking particles still alive when a level finishes.
	/// </summary>
	public void EndLevel()
	{
		FinishAllParticles();
	}

#region variable access
	/// <summary>
	/// Both border sizes come from the green brush's material texture, so InitializeLevel can only
	/// use them after the level brush textures are assigned.
	/// </summary>
	public float GetBorderTextureWidth()
	{
		return greenBrush.GetMaterial().mainTexture.width;
	}

	public float GetBorderTextureHeight()
	{
		return greenBrush.GetMaterial().mainTexture.height;
	}
	
	public Transform GetPaletteTransform()
	{
		return hudPalette.transform;
	}
	
	public float GetBrushTextureRelativeWidth()
	{
		return brushTextureRelativeWidth;
	}
	
	public float GetBrushTextureRelativeHeight()
	{
		return brushTextureRelativeHeight;
	}
	
	public float GetRemainingPaintingPercentage()
	{
		return remainingPainting / maxPainting;
	}
	
	/// <summary>
	/// Border quads sit slightly in front of the regular brush depth; with defaults, -5.7 + -0.095
	/// gives -5.795.
	/// </summary>
	public float GetCurrentBrushZ( bool isBorder)
	{
		if ( isBorder )
			return currentBrushZ + borderZDisplacement;
		return currentBrushZ;
	}
	
	/// <summary>
	/// Stops both palette effects and clears the flag that CreateParticles and IsPainting read.
	/// </summary>
	public void HideParticlesEffect()
	{
		gameWorldManager.StopFx("Born_Paint", hudPalette.gameObject, true);
		gameWorldManager.StopFx("Borrar", hudPalette.gameObject, true);
		particlesActive = false;
	}
	
	public bool IsParticleEffectVisible()
	{
		return particlesActive;
	}
	
	/// <summary>
	/// Reports the same flag as IsParticleEffectVisible, set by ShowPaintingParticleEffect and
	/// cleared by HideParticlesEffect or Reset.
	/// </summary>
	public bool IsPainting()
	{
		return particlesActive;
	}
	
	/// <summary>
	/// After the palette drops its added colours, the brush falls back to defaultBrushColor, which
	/// also recolours the aura.
	/// </summary>
	public void ResetAddedPaletteColors()
	{
		hudPalette.ResetAddedPaletteColors();
		SetSelectedBrushColor(defaultBrushColor);
	}
	
	/// <summary>
	/// Stores the colour and position that CreateParticles uses on later frames, and switches the
	/// palette effect between erase and paint. Black and the enum's zero value both select the
	/// erase effect.
	/// </summary>
	public void ShowPaintingParticleEffect(Vector3 particlesPosition, TerrainColor particlesColor, bool resetLastParticlePosition)
	{
		particlesActive = true;
		nextParticlesColor = particlesColor;
		nextParticlesPosition = particlesPosition;

		if ((nextParticlesColor == TerrainColor.Black) || (nextParticlesColor == default(TerrainColor)))
		{
			gameWorldManager.PlayFx("Borrar", hudPalette.gameObject, true, true);
			gameWorldManager.StopFx("Born_Paint", hudPalette.gameObject, true);
		}
		else
		{
			gameWorldManager.PlayFx("Born_Paint", hudPalette.gameObject, true, true);
			gameWorldManager.StopFx("Borrar", hudPalette.gameObject, true);
		}
	}
	
	/// <summary>
	/// Spawns at most one particle pair each time the timer reaches timeBetweenPaintParticles and
	/// resets it to zero. Update clamps the timer to that limit, so a long pause never yields a
	/// burst.
	/// </summary>
	private void CreateParticles()
	{
		if (particlesActive)
		{
			if (currentTimeBetweenPaintParticles >= timeBetweenPaintParticles)
			{
				currentTimeBetweenPaintParticles = 0;
				
				SpawnOneParticle(nextParticlesPosition, GetParticleAnimation(nextParticlesColor), CalculateMovingDirection(nextParticlesPosition,nextParticlesColor), IsErasingParticle(nextParticlesColor));	
			}
		}
	}
	
	/// <summary>
	/// Black, White and NonTraspasableNonPaintable count as erasing. Erasing particles stay still
	/// and are drawn larger.
	/// </summary>
	private bool IsErasingParticle(TerrainColor particlesColor)
	{
		return particlesColor == TerrainColor.Black || particlesColor == TerrainColor.NonTraspasableNonPaintable || particlesColor == TerrainColor.White;
	}
	
	/// <summary>
	/// Erasing particles get a zero vector. If the mouse has not moved since the last frame, a
	/// random xy direction is used; for example, random values 0.2 and 0.9 give (0.6, -0.8), which
	/// is already unit length. Otherwise the particle follows the mouse's xy movement, normalized.
	/// </summary>
	private Vector3 CalculateMovingDirection(Vector3 particlesPosition, TerrainColor particlesColor)
	{
		Vector3 movingDirection;
		if (IsErasingParticle(particlesColor))
		{
			movingDirection = new Vector3(0,0,0);
		}
		else if (inputManager.GetWorldMousePosition() == inputManager.GetLastWorldMousePosition())
		{
			movingDirection = new Vector3((0.5f - UnityEngine.Random.value) * 2, (0.5f - UnityEngine.Random.value) * 2, 0);
			movingDirection.Normalize();
		}
		else
		{
			movingDirection = new Vector3(inputManager.GetWorldMousePosition().x - inputManager.GetLastWorldMousePosition().x, inputManager.GetWorldMousePosition().y - inputManager.GetLastWorldMousePosition().y, 0);
			movingDirection.Normalize();
		}
		
		return movingDirection;
	}
	
	/// <summary>
	/// Maps a terrain colour to a particle animation name. Unlisted colours print an error and
	/// return an empty string.
	/// </summary>
	public string GetParticleAnimation(TerrainColor particlesColor)
	{
		string particleAnimation = string.Empty;
		
		switch (particlesColor)
		{
			case TerrainColor.Red: particleAnimation = "Red"; break;
			case TerrainColor.Blue: particleAnimation = "Blue"; break;
			case TerrainColor.Brown : particleAnimation = "Brown"; break;
			case TerrainColor.Green : particleAnimation = "Green"; break;
			case TerrainColor.Yellow : particleAnimation = "Yellow"; break;
			case TerrainColor.Black : particleAnimation = "Black"; break;
			case TerrainColor.White : particleAnimation = "EraseWhite"; break;
			case TerrainColor.NonTraspasableNonPaintable : particleAnimation = "NonTraspasableNonPaintable"; break; 
			default: print("Error: selected brush not found"); break;
		}
		
		return particleAnimation;
	}
	
	/// <summary>
	/// Creates two particles. The first sits at the paint position, on the fixed particle depth,
	/// and moves. The second sits at the cursor, stays still and is tracked in mouseParticles.
	/// </summary>
	public void SpawnOneParticle(Vector3 particlesPosition, string particleAnimation, Vector3 movingDirection, bool isErasingParticle)
	{
		#region normal particle
		Vector3 worldMousePosition = particlesPosition;
		worldMousePosition = new Vector3(worldMousePosition.x, worldMousePosition.y, brushParticleEffectZ);
		
		// With defaults, the size ranges from 20 to 25; erasing scales that by 1.3 to 26 to 32.5.
		float size = brushParticleSize-UnityEngine.Random.value * brushParticlesSizeRandomization;
		if (isErasingParticle)
		{
			size *= erasingParticleRelativeSize;
		}
		
		Quaternion rot = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360));
		
		// Overriding the animation here also affects the cursor particle below, because both use
		// the same variable.
		if (mForceWhite)
		{
			particleAnimation = GetParticleAnimation(TerrainColor.White);
		}
		
		VD_LogicParticle paintParticle = gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, worldMousePosition, rot, size, particleAnimation);
		paintParticle.SetMoving(movingDirection, particlesMovingSpeed);
		#endregion
		
		#region mouse particle
		rot = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360));
		
		// The cursor particle is drawn at 80% of the base size, which gives 15 to 20 with
		// defaults.
		size = brushParticleSize*0.8f-UnityEngine.Random.value * brushParticlesSizeRandomization;
		
		paintParticle = gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, inputManager.GetWorldMousePosition() + mouseDisplacementGameCursor, rot, size, particleAnimation);
		
		mouseParticles.Add(paintParticle);
		// Prunes entries whose state is Disactivated so the list does not keep growing.
		RefreshMouseParticlesList();
		#endregion
	}
	
	public void ForceWhiteParticle(bool forceWhite)
	{
		mForceWhite = forceWhite;
	}
#endregion
	
	/// <summary>
	/// Recolours the in-game cursor to the aura colour and moves it to the mouse. It then ends all
	/// tracked mouse particles whether or not the right button was held.
	/// </summary>
	void SpawnMouseParticle()
	{
		if (Input.GetMouseButton(1) && mInputManager.GetCanControlRight())
		{
			FinishAllParticles();
		}
		Color auraColor = gameWorldManager.GetBorn().GetAura().GetAuraColor();
		cursorGame.SetColor(auraColor);
		
		cursorGame.transform.position = inputManager.GetWorldMousePosition() + mouseDisplacementGameCursor;
		cursorGame.ShowParticleEffect();
		FinishAllParticles();
	}
#region mouse
	/// <summary>
	/// Iterates backwards so removals do not shift entries that are still to be checked.
	/// </summary>
	void RefreshMouseParticlesList()
	{
		for (int i = mouseParticles.Count - 1; i >= 0; --i)
		{
			if (mouseParticles[i].GetCurrentState() == LogicState.Disactivated)
			{
				mouseParticles.Remove(mouseParticles[i]);
			}
		}
	}
	
	/// <summary>
	/// Runs when the mouse is visible or the game is paused. Menus and pause show the menu cursor
	/// offset; the loading screen keeps the offset but hides the cursor. Minigames pick a per-game
	/// offset, and unknown minigame names keep a zero offset. Play with the palette on the HUD
	/// hides the cursor in favour of the in-game cursor.
	/// </summary>
	void ShowMouse()
	{
		if (mMouseVisible || menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			Vector3 mouseDisplacementToChange = Vector3.zero;
			if (menuManager.IsMenuMode(menuManager.GetGameState()) || menuManager.IsPauseGameState(menuManager.GetGameState()))
			{
				if (menuManager.IsLoadingScreenActive())
				{
					cursor.renderer.enabled = false;
					mouseDisplacementToChange = mouseDisplacementMenuCursor;
				}
				else
				{
					cursor.renderer.enabled = true;
					mouseDisplacementToChange = mouseDisplacementMenuCursor;
				}
			}
			else if (menuManager.GetGameState() == GameState.Minigame)
			{
				cursor.renderer.enabled = true;
				if (miniGameController.GetMiniGameName().CompareTo("Vaccumore") == 0)
				{
					mouseDisplacementToChange = mouseDisplacementVaccumoreCursor;
				}
				else if (miniGameController.GetMiniGameName().CompareTo("Shyphonith") == 0)
				{
					mouseDisplacementToChange = mouseDisplacementShyphonithCursor;
				}
			}
			else if (hudPalette.isAddedToHudManager)
			{
				cursor.renderer.enabled = false;
				SpawnMouseParticle();
			}
			else
			{
				cursor.renderer.enabled = false;
			}
			
			cursor.transform.position = inputManager.GetWorldMousePosition() + mouseDisplacementToChange;
			
			// Particles are only created while this branch runs, so a hidden mouse outside pause
			// spawns none.
			CreateParticles();
		}
		else
		{
			cursor.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// The default cursor stays hidden during play while the palette is on the HUD. UpdateMouse
	/// runs only on a hidden-to-visible change, so the cursor is placed immediately.
	/// </summary>
	public void ChangeMouseVisible(bool aVisible)
	{
		bool lastMouseVisible = mMouseVisible;
		
		mMouseVisible = aVisible;
		cursor.renderer.enabled = aVisible && !(hudPalette.isAddedToHudManager && menuManager.IsPlayingGameState());
		
		if (!lastMouseVisible)
		{
			UpdateMouse();
		}
	}
	
	public bool IsMouseVisisble()
	{
		return mMouseVisible;
	}
	
	/// <summary>
	/// The first overload disables mesh swapping. The second keeps the given hold and unhold meshes
	/// and, when asked, starts on the unhold mesh; UpdateMouse swaps between them on left-button
	/// presses.
	/// </summary>
	public void ChangeMouseCursor(GameObject aNewCursor)
	{
		cursor.renderer.enabled = false;
		cursor = aNewCursor;
		cursor.renderer.enabled = true;
		mChangeMesh = false;
		mMouseChanged = true;
	}
	
	public void ChangeMouseCursor(GameObject aNewCursor, bool aChangeMesh, Mesh aUnholdMesh, Mesh aHoldMesh)
	{
		mChangeMesh = aChangeMesh;
		cursorUnhold = aUnholdMesh;
		cursorHold = aHoldMesh;
		
		cursor.renderer.enabled = false;
		cursor = aNewCursor;
		cursor.renderer.enabled = true;
		
		mMouseChanged = true;
		if (aChangeMesh)
		{
			cursor.GetComponent<MeshFilter>().mesh = cursorUnhold;
		}
	}
	
	/// <summary>
	/// Returns to the child object named "MousePointer", the same one Initialize picks. This ends
	/// custom mesh swapping because mMouseChanged is cleared.
	/// </summary>
	public void ResetMouseCursor()
	{
		cursor.renderer.enabled = false;
		cursor = transform.FindChild("MousePointer").gameObject;
		cursor.renderer.enabled = true;
		mMouseChanged = false;
	}
#endregion
	
	/// <summary>
	/// The particles are finished only while the stored flag is still false, meaning before the new
	/// value is written. The list itself is not cleared here.
	/// </summary>
	public void SetHasPaintedOnMagenta( bool has )
	{
		if (!hasPaintedOnMagenta)
		{
			for (int i = 0; i < mouseParticles.Count; ++i)
			{
				mouseParticles[i].FinishParticle();
			}
		}
		hasPaintedOnMagenta = has;
	}
	
	public bool HasPaintedOnMagenta()
	{
		return hasPaintedOnMagenta;
	}
	
	/// <summary>
	/// Maps u, v in 0..1 to the flattened mask. For example, with brushWidth 32 and factor 2 the
	/// mask is 64 by 64, and u = v = 0.5 gives row 31 times 64 plus column 31, which is index 2015.
	/// Indices outside 1..Length-1 return 'w'.
	/// </summary>
	public char GetAlphaMaskValue(float u, float v)
	{
		int index = (int)(v * (brushHeight * alphaMaskResolutionFactor - 1)) * brushWidth * alphaMaskResolutionFactor + (int)(u * (brushWidth * alphaMaskResolutionFactor - 1));
		if (index > 0 && index < alphaMask.Length)
		{
			return alphaMask[index];
		}
		
		return 'w';
	}
	
	/// <summary>
	/// Builds a grid of (brushWidth × factor) by (brushHeight × factor) from brushPhysicsTexture by
	/// nearest-pixel sampling. Each cell is 'b' when alpha exceeds brushAlphaMaskMinAlpha and 'w'
	/// otherwise. Rows are stored from the texture's bottom, following GetPixels order.
	/// </summary>
	private void CalculateAlphaMask()
	{
		int i, j, brushWidthResolution, brushHeightResolution;
		Texture2D brushTexture = brushPhysicsTexture;
		Color[] colors = brushTexture.GetPixels(0, 0, brushTexture.width, brushTexture.height);
		
		brushWidthResolution = brushWidth * alphaMaskResolutionFactor;
		brushHeightResolution = brushHeight * alphaMaskResolutionFactor;
		alphaMask = new char[brushWidthResolution * brushHeightResolution];
		
		for (j = 0; j < brushHeightResolution; j++)
		{
			for (i = 0; i < brushWidthResolution; i++)
			{
				Color color = colors[(int)(((float)j/(float)brushHeightResolution) * brushTexture.height) * brushTexture.width + (int)(((float)i/(float)brushWidthResolution) * brushTexture.width)];
				if (color.a > brushAlphaMaskMinAlpha)
				{
					alphaMask[j*brushWidthResolution + i] = 'b';
				}
				else
				{
					alphaMask[j*brushWidthResolution + i] = 'w';
				}
			}
		}
	}
	
	/// <summary>
	/// Each IncrBrushZ call moves the depth by zIncr, -0.00001 by default, from brushZ. ResetBrushZ
	/// restores brushZ for a new level.
	/// </summary>
	public void ResetBrushZ()
	{
		currentBrushZ = brushZ;
	}
	
	public void IncrBrushZ()
	{
		currentBrushZ += zIncr;
	}
#region initialization and releases
	/// <summary>
	/// The in-game cursor is initialized before the base manager. Scene singletons are then found
	/// by type, and the later calls depend on them, such as gameWorldManager for the cursor setting
	/// and physicsManager for the terrain painter.
	/// </summary>
	public override void Initialize()
	{
		cursorGame = GetComponentInChildren<VD_LogicCursor>();
		
		cursorGame.SendMessage("Initialize");
		base.Initialize();
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
		VD_HudColorBarCounter hudColorBarCounter = FindObjectOfType(typeof(VD_HudColorBarCounter)) as VD_HudColorBarCounter;
		colorBarTransform = hudColorBarCounter.transform;
		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		paintingsCamera = FindObjectOfType(typeof(VD_PaintingsCamera)) as VD_PaintingsCamera;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		mouseParticles = new List<VD_LogicParticle>();
		
		CalculateAlphaMask();
		
		// The system cursor is shown only when hideCursor is set, and that setting also enlarges
		// brush particles by 1.2.
		if (!gameWorldManager.hideCursor)
		{
			Screen.showCursor = false;
		}
		else
		{
			Screen.showCursor = true;
		}
		
		if (gameWorldManager.hideCursor)
		{
			brushParticleSize = brushParticleSize * 1.2f;
		}
		
		cursor = transform.FindChild("MousePointer").gameObject;
		
		UnityEngine.Object[] objects;
		objects = FindObjectsOfType(typeof(VD_Brush));
		// Initializes every VD_Brush in the scene, not only the six assigned brushes.
		foreach(UnityEngine.Object b in objects)
 		{
			VD_Brush brush = (VD_Brush) b;
			brush.Initialize();
		}
		
		SetSelectedBrushColor(defaultBrushColor);
		
		// Both speeds are doubled in place, so each further Initialize call doubles them again
		// before they reach the terrain painter.
		removingSpeed = removingSpeed * 2;
		recentAddedDecreaseSpeed = recentAddedDecreaseSpeed * 2;
		terrainPainter = gameObject.GetComponent<VD_TerrainPainter>();
		terrainPainter.InitializeTerrainPainter(this, null, physicsManager, removingSpeed, removingDistance, false, 0.0f);
	
		sprite = gameObject.GetComponent<VD_GraphicsSprite>();
		
		mInputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
	}
	
	/// <summary>
	/// Marks that the painter has pending changes for Update. The per-frame counter starts at 0 and
	/// the check uses &lt;=, so with the default limit of 6 up to seven quads are painted per frame
	/// and the rest are dropped.
	/// </summary>
	public void AddRemovingQuad( Vector3 position, TerrainColor color)
	{
		addedRemovingQuads = true;
		if (currentNumberOfRemovingPaintingsAddedThisFrame <= maxNumberOfRemovingPaintingsAddedPerFrame)
		{
			terrainPainter.PaintRemovingQuad( color, false, position, colorBarTransform);	
			currentNumberOfRemovingPaintingsAddedThisFrame ++;
		}
	}
	
	public void SetBornWhenNoPalette()
	{
		gameWorldManager.GetBorn().GetAura().SetColor(auraColorWhenNoPalette);
	}
	
	/// <summary>
	/// The aura shows the selected brush colour only while the palette is on the HUD; otherwise it
	/// shows auraColorWhenNoPalette.
	/// </summary>
	public void UpdateBornAura()
	{
		if(hudPalette.isAddedToHudManager)
		{
			gameWorldManager.GetBorn().GetAura().SetColor(selectedBrush.paintColor);
		}
		else
		{
			gameWorldManager.GetBorn().GetAura().SetColor(auraColorWhenNoPalette);
		}
	}
#endregion
	/// <summary>
	/// Skips everything until canStartUpdating is set. Once addedRemovingQuads is true it stays
	/// true until Reset, so ApplyChanges then runs every frame.
	/// </summary>
	void Update ()
	{
		if (!canStartUpdating)
			return;
		
		if (addedRemovingQuads)
		{
			terrainPainter.ApplyChanges();
		}
		currentNumberOfRemovingPaintingsAddedThisFrame = 0;
		
		terrainPainter.UpdatePaintings();
		
		amountPaintedThisFrame = 0.0f ;
		hasTouchedPaintableLastFrame = physicsManager.HasTouchedPaintableLastFrame();
		
		// Clamping to the interval, 0.2 s by default, keeps the timer from accumulating beyond one
		// spawn.
		currentTimeBetweenPaintParticles += Time.deltaTime;
		if (currentTimeBetweenPaintParticles > timeBetweenPaintParticles)
		{
			currentTimeBetweenPaintParticles = timeBetweenPaintParticles;
		}
		
	}
	
	/// <summary>
	/// Place the cursor first, then, for custom cursors with mesh swapping, show the hold mesh on
	/// left-button press and the unhold mesh on release.
	/// </summary>
	public void UpdateMouse()
	{
		ShowMouse();
		if (mChangeMesh && mMouseChanged)
		{
			if (Input.GetMouseButtonDown(0))
			{
				cursor.GetComponent<MeshFilter>().mesh = cursorHold;
			}
			if (Input.GetMouseButtonUp(0))
			{
				cursor.GetComponent<MeshFilter>().mesh = cursorUnhold;
			}
		}
	}
	
	/// <summary>
	/// s must have at least two characters, because Substring runs before the 'c' check. For
	/// example, "Common" gives "COMMON", "03_x" gives "03", and "3_" gives an empty string.
	/// </summary>
	public static string ParseFirstNumber(string s)
	{
		int result;
		string firstTwoChars = s.Substring(0, 2);
		
		if (s[0] == 'c' || s[0] == 'C')
			return "COMMON";
		
		if (Int32.TryParse(firstTwoChars, out result))
		{
			return firstTwoChars;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Splits s on the literal pattern and parses the start of the text after the first match. For
	/// example, pattern "World" with "Level_World02_05" yields "02".
	/// </summary>
	public string ParseStringAndGetNumber(string pattern, string s)
	{
		string[] splitted;
		string number = string.Empty;
		
		splitted = Regex.Split( s, Regex.Escape(pattern));
		if (splitted.Length > 1)
		{
			number = ParseFirstNumber(splitted[1]);
			if (number.CompareTo(string.Empty) != 0)
			{
				return number;
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Converts the two digits after "World" to an integer, so "World02" gives 2. Names without a
	/// number give -1.
	/// </summary>
	public int GetWorld(string levelName)
	{
		string world = ParseStringAndGetNumber("World", levelName);
		if (world.CompareTo(string.Empty) != 0)
		{
			return Convert.ToInt32(world);
		}
		return -1;
	}
	
	public void ReleaseBrushTextures()
	{
		blueBrush.ReleaseBrushMaterial();
		redBrush.ReleaseBrushMaterial();
		yellowBrush.ReleaseBrushMaterial();
		greenBrush.ReleaseBrushMaterial();
		brownBrush.ReleaseBrushMaterial();
		eraserBrush.ReleaseBrushMaterial();
	}
	
	
	/// <summary>
	/// Integer division gives the world: level 205 maps to world 2 and loads "BrushesWorld02", with
	/// world 1 assets as the fallback when a resource is missing. The loaded prefab is instantiated
	/// only so the brushes can copy textures from its VD_LevelBrushes, and is then destroyed.
	/// </summary>
	private void SetLevelBrushTextures( int levelNumber)
	{
		int numWorld = levelNumber/100;
		
		UnityEngine.Object objLevelBrushes = Resources.Load("BrushesWorld0" + numWorld.ToString());
		
		if (objLevelBrushes == null)
		{
			objLevelBrushes = Resources.Load("BrushesWorld01");	
		}
		
		objLevelBrushes = UnityEngine.Object.Instantiate(objLevelBrushes, Vector3.zero, Quaternion.identity);
		
		GameObject objLevelBrushes2 = (GameObject) objLevelBrushes;
		VD_LevelBrushes levelBrushes = objLevelBrushes2.GetComponent<VD_LevelBrushes>();
		
		blueBrush.SetLevelBrushTexture(levelBrushes);
		
		redBrush.SetLevelBrushTexture(levelBrushes);
		
		yellowBrush.SetLevelBrushTexture(levelBrushes);
		
		greenBrush.SetLevelBrushTexture(levelBrushes);
		
		brownBrush.SetLevelBrushTexture(levelBrushes);
		
		eraserBrush.SetLevelBrushTexture(levelBrushes);
		
		paintParticle = Resources.Load("PaintParticleWorld0" + numWorld.ToString());
		if (paintParticle == null)
		{
			paintParticle = Resources.Load("PaintParticleWorld01");	
		}
		
		stickedFloorParticle = Resources.Load("StickedFloorParticleWorld0" + numWorld.ToString());
		if (stickedFloorParticle == null)
		{
			stickedFloorParticle = Resources.Load("StickedFloorParticleWorld01");	
		}
		
		UnityEngine.Object.DestroyImmediate(objLevelBrushes);
	}
	
	public UnityEngine.Object GetPaintParticlePrefab()
	{
		return paintParticle;
	}
	
	public UnityEngine.Object GetStickedFloorParticlePrefab()
	{
		return stickedFloorParticle;
	}
	
	/// <summary>
	/// ForceToTargetColor makes the aura jump straight to the brush colour.
	/// </summary>
	private void SetBornAura()
	{
		gameWorldManager.GetBorn().GetAura().SetColor(selectedBrush.paintColor);
		gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
	}

	/// <summary>
	/// Texture loading must come first: it sets paintParticle, which is instantiated below, and the
	/// border texture whose size is read afterwards. For example, a 256-pixel border with 8-pixel
	/// tiles gives a relative width of 0.03125 and 32 sprites along U.
	/// </summary>
	public void InitializeLevel( int levelNumber )
	{
		SetLevelBrushTextures(levelNumber);
		if (gameWorldManager.GetBorn() != null)
		{
			SetBornAura();
		}
		// Each prefab is instantiated and then destroyed at once.
		GameObject paintPrefabReferenceToInitializeTextures = (GameObject) Instantiate(paintPrefab);
		DestroyImmediate(paintPrefabReferenceToInitializeTextures);
		
		paintPrefabReferenceToInitializeTextures = (GameObject) Instantiate(paintParticle);
		DestroyImmediate(paintPrefabReferenceToInitializeTextures);
		
		brushTextureRelativeWidth = brushTextureWidth / GetBorderTextureWidth();
		brushTextureRelativeHeight = brushTextureHeight / GetBorderTextureHeight();
		numSpritesU = (int)(GetBorderTextureWidth() / brushTextureWidth);
		numSpritesV = (int)(GetBorderTextureHeight() / brushTextureHeight);
		miniGameController = FindObjectOfType(typeof(VD_MiniGameController)) as VD_MiniGameController;
		CreateBasicGeometry();
		
		FinishAllParticles();
	}
	
	/// <summary>
	/// Negates the paintings camera's near clip distance.
	/// </summary>
	public float GetPaintingsCameraMinZ()
	{
		return -paintingsCamera.camera.near;
	}
	
	private void CreateBasicGeometry()
	{
		paintGeometry = new VD_PaintGeometry();
		paintGeometry.Initialize();
	}
	
	void CalculateGraphicsMaskColor(ref TerrainTextureReader reader, int index)
	{	
		
	}
	
	/// <summary>
	/// Restores the brush for a new attempt. The previous colour is kept only if its unlock event
	/// has happened; otherwise the brush falls back to auraColorWhenNoPalette, Black by default,
	/// which is the eraser. The mouse and particle flags are restored, and the timer is set to full
	/// so a particle may spawn at once.
	/// </summary>
	public void Reset()
	{
		hasPaintedOnMagenta = false;
		addedRemovingQuads = false;
		particlesActive = false;
		currentNumberOfRemovingPaintingsAddedThisFrame = 0;
		terrainPainter.DeletePaintings();
		
		bool hasColorAdded = false;
		switch (selectedBrush.paintColor)
		{
			case TerrainColor.Red: hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetRedColor); break;
			case TerrainColor.Blue: hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetBlueColor); break;
			case TerrainColor.Brown : hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetBrownColor); break;
			case TerrainColor.Green :hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetGreenColor); break;
			case TerrainColor.Yellow :hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetYellowColor); break;
			case TerrainColor.Black :hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetEraserColor); break;
			default: print("Error: selected brush not found"); break;
		}
		
		if (hasColorAdded)
		{
			SetSelectedBrushColor(selectedBrush.paintColor);
		}
		else
		{
			SetSelectedBrushColor(auraColorWhenNoPalette);
		}
		lastBrush = selectedBrush;
		
		RefillPainting();
		ResetBrushZ();
		
		
		if (gameWorldManager.GetBorn() != null)
		{
			gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
		}
		
		ResetBorderAnimations();
		
		hasTouchedPaintableLastFrame = false ;
		amountPaintedThisFrame = 0.0f ;
		
		ForceWhiteParticle(false);
		mMouseVisible = true;
		mMouseChanged = false;
		mChangeMesh = false;
		HideParticlesEffect();
		currentTimeBetweenPaintParticles = timeBetweenPaintParticles;
		
		cursorUnhold = null;
		cursorHold = null;
	}
	
	private void ResetBorderAnimations()
	{
		currentCoord = new Vector2(0, 0);
	}
	
	/// <summary>
	/// Fills the paint supply to maxPainting and shows a full palette bar.
	/// </summary>
	public void RefillPainting( )
	{
		remainingPainting = maxPainting;
		hudPalette.SetRemainingPainting(1);
	}
	
	/// <summary>
	/// Adds paint up to maxPainting. The HUD bar is not updated while the palette's chosen colour
	/// is Black.
	/// </summary>
	public void ReloadPainting( float amount )
	{
		if (amount != 0.0f)
		{
			amountPaintedThisFrame += amount;
			
			remainingPainting += amount ;
			if (remainingPainting > maxPainting)
			{
				remainingPainting = maxPainting;
			}
			if (hudPalette.choosenColor != TerrainColor.Black)
				hudPalette.SetRemainingPainting(GetRemainingPaintingPercentage());
		}
	}
	
	/// <summary>
	/// Removes paint, floored at zero, and counts the amount toward this frame's total. As with
	/// reloading, the HUD bar is skipped while the eraser is chosen.
	/// </summary>
	public void UsePainting( float amount )
	{
		if (amount != 0.0f)
		{
			amountPaintedThisFrame += amount;
		
			remainingPainting -= amount  ;
		
			if (remainingPainting < 0.0f)
			{
				remainingPainting = 0.0f;
			}
		
			if (hudPalette.choosenColor != TerrainColor.Black)
				hudPalette.SetRemainingPainting(GetRemainingPaintingPercentage());
		}
		
	}
	
	public bool HasTouchedPaintableLastFrame()
	{
		return hasTouchedPaintableLastFrame;
	}
	
	/// <summary>
	/// Returns the terrain painter's IsEmpty result directly.
	/// </summary>
	public bool IsRemovingPaintings()
	{
		return terrainPainter.IsEmpty();
	}
	
	/// <summary>
	/// Painting needs the palette on the HUD, plus paint left, the eraser selected, or god mode.
	/// </summary>
	public bool CanPaint()
	{
		return (hudPalette.isAddedToHudManager && (remainingPainting > 0.0f || GetSelectedBrushTerrainColor() == TerrainColor.Black || gameWorldManager.IsGodModeActivated()));
	}
	
	public VD_Brush GetSelectedBrush()
	{
		return selectedBrush;
	}
	
	public Material GetSelectedBrushMaterial()
	{
		return selectedBrush.GetMaterial();
	}
	
	public Material GetLastBrushMaterial()
	{
		return lastBrush.GetMaterial();
	}
	
	public VD_PaintGeometry GetBasicBrushGeometry()
	{
		return paintGeometry;
	}
	
	public float GetSelectedBrushSeparationFactor()
	{
		return brushSeparationFactor;
	}
	
	public TerrainColor GetSelectedBrushTerrainColor()
	{
		return selectedBrush.paintColor;
	}
	
	/// <summary>
	/// Only the six brush colours map to a brush; any other colour prints an error and returns
	/// null.
	/// </summary>
	public VD_Brush GetBrushFromColor( TerrainColor color )
	{
		VD_Brush brush = null;
		switch (color)
		{
			case TerrainColor.Red: brush = redBrush; break;
			case TerrainColor.Blue: brush = blueBrush; break;
			case TerrainColor.Brown: brush = brownBrush; break;
			case TerrainColor.Green: brush = greenBrush; break;
			case TerrainColor.Yellow: brush = yellowBrush; break;
			case TerrainColor.Black: brush = eraserBrush; break;
			default: print("Error: selected brush not found " + color.ToString()); break;
		}
		return brush;
	}
	
	/// <summary>
	/// The aura is updated only when a Born object exists, so this is safe before the level's
	/// character is spawned.
	/// </summary>
	public void SetSelectedBrushColor(TerrainColor color)
	{
		selectedBrush = GetBrushFromColor(color);
		if (gameWorldManager.GetBorn() != null)
		{
			gameWorldManager.GetBorn().GetAura().SetColor(color);
		}
	}
	
	/// <summary>
	/// Null entries are skipped, and the list is cleared in every case, so finished particles are
	/// no longer tracked.
	/// </summary>
	public void FinishAllParticles()
	{
		for (int i = 0; i < mouseParticles.Count; ++i)
		{
			if (mouseParticles[i] != null)
			{
				mouseParticles[i].FinishParticle();
			}
		}
		mouseParticles.Clear();
	}
	
	/// <summary>
	/// Reports whether the unlock event for the colour has happened. Unlisted colours print an
	/// error and return false.
	/// </summary>
	public bool HasBrushColor( TerrainColor color )
	{
		bool hasColorAdded = false;
		switch (color)
		{
			case TerrainColor.Red: hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetRedColor); break;
			case TerrainColor.Blue: hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetBlueColor); break;
			case TerrainColor.Brown : hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetBrownColor); break;
			case TerrainColor.Green :hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetGreenColor); break;
			case TerrainColor.Yellow :hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetYellowColor); break;
			case TerrainColor.Black :hasColorAdded = gameWorldManager.EventHappened(GameEvent.GetEraserColor); break;
			default: print("Error: selected brush not found"); break;
		}
		return hasColorAdded;
	}
	
#region variables
	/// <summary>
	/// Source for CalculateAlphaMask, read in full with GetPixels.
	/// </summary>
	public Texture2D brushPhysicsTexture;
	
	public VD_Brush blueBrush;
	public VD_Brush redBrush;
	public VD_Brush greenBrush;
	public VD_Brush brownBrush;
	public VD_Brush yellowBrush;
	public VD_Brush eraserBrush;
	
	private VD_Brush selectedBrush;
	private VD_Brush lastBrush;
	
	protected VD_HudPalette hudPalette;
	protected VD_GameWorldManager gameWorldManager;
	protected VD_PhysicsManager physicsManager;
	protected VD_GraphicsSprite sprite;
	protected VD_PaintingsCamera paintingsCamera;
	
	protected UnityEngine.Object paintParticle;
	protected UnityEngine.Object stickedFloorParticle;
	
	public TerrainColor defaultBrushColor = TerrainColor.Blue;
	public TerrainColor auraColorWhenNoPalette = TerrainColor.Black;
	
	public UnityEngine.Object paintPrefab;
	//basic opengl parameters
	protected float currentBrushZ;
	
	/// <summary>
	/// Upper limit for remainingPainting and the denominator of the HUD percentage.
	/// </summary>
	public float maxPainting;
	[System.NonSerialized]
	public float remainingPainting;
	
	[System.NonSerialized]
	public VD_PaintGeometry paintGeometry;
	
	//terrain sizes
	public int standardTerrainWidth;
	
	//removing vars
	public float removingDistance = 3.0f ;
	public float removingSpeed = 1.0f;
	
	//painting parameters
	public int paintBetweenTerrainsMargin = 10;
	public float lineWidth = 1.0f;
	public int maxPaintsPerObject = 20;
	
	public float brushZ = -5.7f;
	public float zIncr = -0.00001f;
	public float borderZDisplacement = -0.095f;
	public float permanentPaintingZDisplacement = -0.1f;
	public float brushParticleEffectZ = -9.5f;
	public float removedBrushZ = -13;
	public float removingPaintingsZ = -8.9f;

	//intersecting lines with collision geometry
	
	public float borderScale = 5.0f;
	public int brushWidth = 32; //Fixed for now
	public int brushHeight = 32;
	public int eraserHeight = 96;
	public int eraserWidth = 96;
	
	private const int maxShowParticles = 20;
	
	//alpha mask properties
	public float brushAlphaMaskMinAlpha = 0.1f;
	
	public float brushSeparationFactor = 0.5f;
	public float maxBrushDistancePerFrame = 120.0f;
	public float bounceTime = 0.6f;
	public float bounceCycles = 2.0f;
	public float bounceLength = 10.0f;
	public float minRebounceTime = 0.1f;
	public float removeBordersExtraQuadSizeFactor = 2.0f;
	
	[System.NonSerialized]
	public float brushTextureRelativeWidth, brushTextureRelativeHeight;
	/// <summary>
	/// Tile size in pixels within the border texture, used by InitializeLevel to derive the
	/// relative sizes and sprite counts.
	/// </summary>
	public int brushTextureWidth = 8, brushTextureHeight = 8; //hardcode this values for now
	[System.NonSerialized]
	public float numSpritesU, numSpritesV;
	
	//borders animation vars
	public float borderAnimationFrameRate = 15.0f;
	public bool paintBordersGraphicsActivated = true;
	public float borderVarianceX = 1.0f;
	public float borderVarianceY = 1.0f;
	public bool interestingBorder = true;
	
	public float minPaintDisplacement = 2.0f;
	
	protected Vector2 currentCoord;
	
	private bool hasPaintedOnMagenta = false;
	
	//paintStore vars
	public float minRecentPaintedIncr = 0.05f;
	public float recentAddedExtraSizeFactorX = 1.0f;
	public float recentAddedExtraSizeFactorY = 1.0f;
	
	private bool hasTouchedPaintableLastFrame = false;
	private float amountPaintedThisFrame = 0.0f;
	
	//removin paint vars
	public float recentAddedDecreaseSpeed = 1.0f;
	
	//paint particles vars
	public float timeBetweenPaintParticles = 0.2f;
	public float erasingParticleRelativeSize = 1.3f;
	public float brushParticleSize = 25.0f;
	public float brushParticlesSizeRandomization = 5.0f;
	public float particlesMovingSpeed = 100.0f;
	[System.NonSerialized]
	public float currentTimeBetweenPaintParticles;
	
	[System.NonSerialized]
	protected System.Char[] alphaMask;
	public int alphaMaskResolutionFactor = 2;
	
	private bool addedRemovingQuads = false;
	
	protected VD_TerrainPainter terrainPainter;
	
	/// <summary>
	/// Per-frame limit checked by AddRemovingQuad; Update sets the counter back to zero each frame.
	/// </summary>
	public int maxNumberOfRemovingPaintingsAddedPerFrame = 6;
	private int currentNumberOfRemovingPaintingsAddedThisFrame = 0;
	
	private Transform colorBarTransform;
	private VD_LevelBrushes levelBrushes;
	
	private VD_MenuManager menuManager;
	private VD_InputManager inputManager;
	/// <summary>
	/// Cursor-following particles from SpawnOneParticle. Inactive ones are pruned on spawn, and all
	/// are finished by FinishAllParticles.
	/// </summary>
	private List<VD_LogicParticle> mouseParticles;
	
	public Shader brushMaterialShader;
	
	private GameObject cursor;
	private VD_LogicCursor cursorGame;
	
	private bool mForceWhite = false;
	private bool mMouseVisible = false;
	private bool mMouseChanged = false;
	private Mesh cursorUnhold;
	private Mesh cursorHold;
	private bool mChangeMesh = false;
	
	//mouse cursor custom displacement vars
	public Vector3 mouseDisplacementGameCursor = Vector3.zero; //Common to all MinigameInputs
	
	public Vector3 mouseDisplacementMenuCursor = Vector3.zero;
	
	public Vector3 mouseDisplacementShyphonithCursor = Vector3.zero;
	public Vector3 mouseDisplacementVaccumoreCursor = Vector3.zero;
	
	private VD_MiniGameController miniGameController;
	
	private VD_InputManager mInputManager;
	
	//paint particle effect
	private bool particlesActive = false;
	/// <summary>
	/// Latest colour and position handed to ShowPaintingParticleEffect, used for every later spawn
	/// until replaced.
	/// </summary>
	private TerrainColor nextParticlesColor;
	private Vector3 nextParticlesPosition;
	
	public float flashingAmount = 0.5f;
	public float flashSpeed = 1.0f;
	
	public float flashAutoPaintOnVoidDistance = 620.0f;
	
	public int maxNumRepaintsAutopaintPerFrame = 6;
	
	public int maxParticlesCreatedWhenRemovingQuad = 6;
#endregion
	
	
}
