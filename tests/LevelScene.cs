using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A story level's part: what a "WorldNN-LevelMM" scene holds (VD_LevelLoader with the Born prefab, a VD_Screen, a starting
/// checkpoint, terrains whose texture the test makes, the change-level trigger, the pause and confirm HUD) and the level's
/// resources and Inspector values of the persistent managers that a playable level needs.
/// Terrain texture colours, as TerrainTextureReader reads them: black = solid paintable terrain, magenta = solid,
/// not paintable, white = empty, cyan = empty but paintable.
/// </summary>
public static class LevelScene {
	
	public const string Name = "World01-Level01";
	public const string NextName = "World01-Level02";
	public const int Number = 101;
	
	// One screen, 800 x 360 world units around (0, 0), of which the camera (at the centre, on a 16:9 window) shows
	// x = -320 to 320; its terrain covers 800 x 400 with 128 x 64 pixels, 6.25 units a pixel.
	public const int TextureWidth = 128, TextureHeight = 64;
	/// <summary>
	/// 800 / 128 = 400 / 64 = 6.25, so the pixels are square.
	/// </summary>
	public const float PixelSize = 6.25f;
	
	// The ground: the bottom 8 rows are solid, so its top is at y = -150.
	public const int GroundRows = 8;
	/// <summary>
	/// The terrain's bottom is at y = -200, and 8 rows of 6.25 put the ground's top at -150.
	/// </summary>
	public const float GroundTop = -200f + GroundRows * PixelSize;
	/// <summary>
	/// y = -110 is 17.5 over the standing centre (-127.5), so the Born drops onto the ground at the
	/// start.
	/// </summary>
	public static readonly Vector3 Respawn = new Vector3(-300f, GroundTop + 40f, 0f);
	
	/// <summary>
	/// The flat ground of every test level, black: paintable.
	/// </summary>
	public static Color Ground(int x, int y) {
		// y counts rows from the texture's bottom, so rows 0 to 7 are the ground.
		return y < GroundRows ? Color.black : Color.white;
	}
	
	public static Texture2D MakeTexture(Func<int, int, Color> pixel) {
		Texture2D texture = new Texture2D(TextureWidth, TextureHeight);
		Color[] colors = new Color[TextureWidth * TextureHeight];
		for (int y = 0; y < TextureHeight; y++) {
			// SetPixels reads rows bottom to top, each left to right, hence the index x + y *
			// width.
			for (int x = 0; x < TextureWidth; x++) colors[x + y * TextureWidth] = pixel(x, y);
		}
		texture.SetPixels(colors);
		// SetPixels alone changes only the CPU copy. Apply uploads it, so the rendered texture has
		// these pixels.
		texture.Apply();
		return texture;
	}
	
	static GameObject Make(string name, Transform parent, params Type[] components) {
		return GameBoot.Make(name, parent, components);
	}
	
	static GameObject MakeRendered(string name, Transform parent, params Type[] components) {
		return GameBoot.MakeRendered(name, parent, components);
	}
	
	// A sprite with no animations: every animation asked for is done at once.
	static GameObject MakeSprite(string name, Transform parent, params Type[] components) {
		GameObject go = MakeRendered(name, parent, typeof(PackedSprite));
		foreach (Type t in components) go.AddComponent(t);
		VD_GraphicsSpriteWithMultipleAtlas atlas = go.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		// Only a multi-atlas sprite gets an atlas list, and it holds just the object's own
		// PackedSprite.
		if (atlas != null) atlas.atlases = new PackedSprite[] { go.GetComponent<PackedSprite>() };
		return go;
	}
	
	/// <summary>
	/// The Born prefab: the logic with its physics body, sprite and aura, as VD_LogicBorn expects. The body and the sprite
	/// carry a VD_Logic too: VD_GameWorldManager.SetBornEnabled adds theirs to the updated logic objects.
	/// </summary>
	public static GameObject BornPrefab() {
		GameObject born = Make("Born", null, typeof(VD_LogicBorn));
		VD_PhysicsBorn physics = Make("BornPhysics", born.transform, typeof(VD_PhysicsBorn), typeof(VD_Logic)).GetComponent<VD_PhysicsBorn>();
		// A 30 x 45 body has a half-width of 15 and a half-height of 22.5. The tests use these for
		// wall contact and standing height.
		physics.physicsWidth = 30f;
		physics.physicsHeight = 45f;
		physics.maxVelocityDefault = new Vector3(250f, 900f, 0f);
		// With gravity 1500, a jump at 600 rises 600² / (2 · 1500) = 120 units in 0.4 s.
		physics.jumpSpeed = 600f;
		// At this acceleration the Born reaches the 250 top speed in 250 / 2000 = 0.125 s.
		physics.moveAcceleration = 2000f;
		physics.canActivateTriggers = true;
		physics.isLookingRight = true;
		MakeSprite("BornSprite", born.transform, typeof(VD_GraphicsSpriteWithMultipleAtlas), typeof(VD_Logic));
		MakeSprite("BornAura", born.transform, typeof(VD_GraphicsSpriteWithMultipleAtlas), typeof(VD_LogicBornAura));
		return EngineHost.MakePrefab(born);
	}
	
	/// <summary>
	/// The project's assets every level load uses (MenuScene.ProjectAssets) and the Inspector values of the persistent
	/// physics and brush managers' prefabs that a level plays with: gravity, the colours' acceleration, friction and
	/// top speed factors, and the amount of paint.
	/// </summary>
	public static void SetUpManagers() {
		MenuScene.ProjectAssets();
		VD_PhysicsManager physics = GameFixture.Find<VD_PhysicsManager>();
		physics.gravity = 1500f;
		// Acceleration and top-speed factors are neutral, so black and blue differ here only in
		// friction: 1000 against 100.
		physics.blackAccelerationFactor = physics.blueAccelerationFactor = physics.brownAccelerationFactor = physics.whiteAccelerationFactor = 1f;
		physics.blackMaxVelocityFactor = physics.blueMaxVelocityFactor = physics.brownMaxVelocityFactor = 1f;
		physics.blackFrictionFactor = physics.brownFrictionFactor = physics.whiteFrictionFactor = 1000f;
		physics.blueFrictionFactor = 100f;
		// A stroke's brushes are spaced for a terrain texture of one pixel a world unit at its largest: the terrain's width.
		physics.maxTerrainTextureSize = 800;
		// The palette's place: its elements in the top left corner, a tenth of the HUD; the terrain painter under it covers
		// the whole HUD, borders included, and takes the touches the palette does not, with both mouse buttons (the right
		// one erases).
		foreach (string name in new string[] { "HudPalette", "HudBlue", "HudRed", "HudGreen", "HudYellow", "HudBlack", "HudBrown", "HudPaletteFastAccess", "HudPaletteResetLevel", "HudNoPaintingsLeft", "HudColorBar", "HudColorEmpty" }) {
			// GameObject.Find returns null for a missing element, so each of these must already
			// exist after ProjectAssets.
			GameObject element = GameObject.Find(name);
			element.GetComponent<VD_HudElement>().alignment = HudAlignment.TopLeft;
			element.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		}
		foreach (TerrainColor color in new TerrainColor[] { TerrainColor.Blue, TerrainColor.Red, TerrainColor.Green, TerrainColor.Yellow, TerrainColor.Black, TerrainColor.Brown }) {
			// Each element's name is "Hud" plus the colour's enum name, e.g. HudBlue for Blue.
			GameObject.Find("Hud" + color).GetComponent<VD_HudColor>().color = color;
		}
		VD_HudElement terrainPainter = GameObject.Find("HudTerrainPainter").GetComponent<VD_HudElement>();
		terrainPainter.priority = -1;
		terrainPainter.forceBasicGameSize = false;
		terrainPainter.allowedFingerIds = new int[] { 0, 1 };
		// The focus light of the menus is a light, not a button.
		GameFixture.Find<VD_HudFocusPointLightSpark>().isTouchable = false;
		// Out of paint, the palette's reset button, over the palette, asks whether to reset the level.
		VD_HudPaletteResetLevel resetLevel = GameFixture.Find<VD_HudPaletteResetLevel>();
		resetLevel.gameStateWhenPressed = GameState.PauseHudPaletteConfirmResetLevel;
		resetLevel.priority = 1;
	}
	
	/// <summary>
	/// What the level holds. Tests change these before Register.
	/// </summary>
	public class Level {
		public string name = Name;
		public int number = Number;
		public GameState startingState = GameState.Playing;
		/// <summary>
		/// The pixel function takes column x and row y, with row 0 at the bottom.
		/// </summary>
		public Func<int, int, Color> terrain = Ground;
		/// <summary>
		/// Runs on each load, after the standard objects are made.
		/// </summary>
		public Action extra;
		// What the player has got before: the colours and other events of the profile.
		public GameEvent[] events = new GameEvent[0];
		// The brush manager's paint (Inspector).
		public float paint = 100f;
	}
	
	public static GameObject Terrain(string name, Texture2D texture, Vector3 position, Vector2 size) {
		GameObject go = MakeRendered(name, null, typeof(VD_TerrainPainter), typeof(VD_Terrain));
		go.transform.position = position;
		// The scale is the world size, so the terrain covers size.x by size.y around position.
		go.transform.localScale = new Vector3(size.x, size.y, 1f);
		go.renderer.material.mainTexture = texture;
		return go;
	}
	
	// A trigger of this size that the Born walks into; a trigger's logic starts waiting to be activated (Inspector).
	static GameObject Trigger(string name, Vector3 position, Vector2 size, params Type[] components) {
		GameObject go = Make(name, null, typeof(VD_PhysicsTrigger));
		foreach (Type t in components) go.AddComponent(t);
		VD_LogicTrigger logic = go.GetComponent<VD_LogicTrigger>();
		// This applies only when the object has a VD_LogicTrigger (GetComponent also finds
		// subclasses). CheckPoint sets its own initial state afterwards, which overrides this one.
		if (logic != null) logic.initialState = LogicState.Disactivated;
		go.transform.position = position;
		VD_PhysicsTrigger trigger = go.GetComponent<VD_PhysicsTrigger>();
		trigger.physicsWidth = size.x;
		trigger.physicsHeight = size.y;
		// Triggers stay where they are placed instead of falling.
		trigger.affectedByGravity = false;
		return go;
	}
	
	/// <summary>
	/// A checkpoint: the starting one is hidden; another is waiting for the Born (NeverActivated) until it passes.
	/// </summary>
	public static VD_LogicCheckPoint CheckPoint(string name, Vector3 position, bool starting) {
		GameObject go = Trigger(name, position, new Vector2(40f, 200f), typeof(VD_TerrainPainter), typeof(VD_LogicCheckPoint));
		MakeRendered("CheckPointInsider", go.transform, typeof(AnimatedUV));
		MakeSprite("CheckPointStars", go.transform, typeof(VD_GraphicsSprite));
		MakeRendered("CheckPointFugunas", go.transform);
		MakeRendered("RamaBack", go.transform);
		MakeRendered("RamaFront", go.transform);
		// The respawn point is the checkpoint's own position; the death test expects the Born back
		// at its x.
		Make("RespawnPosition", go.transform).transform.position = position;
		VD_LogicCheckPoint checkPoint = go.GetComponent<VD_LogicCheckPoint>();
		checkPoint.startingCheckPoint = starting;
		checkPoint.initialState = LogicState.NeverActivated;
		return checkPoint;
	}
	
	/// <summary>
	/// The end of the level: walking into it loads the next one.
	/// </summary>
	public static VD_LogicChangeLevel ChangeLevel(Vector3 position, string levelName, int levelNumber) {
		// 40 x 400 at x = 380 spans x 360 to 400, at the screen's right edge beyond the camera's
		// view (up to 320), and covers the whole height.
		VD_LogicChangeLevel changeLevel = Trigger("ChangeLevel", position, new Vector2(40f, 400f), typeof(VD_LogicChangeLevel)).GetComponent<VD_LogicChangeLevel>();
		changeLevel.levelName = levelName;
		changeLevel.levelNumber = levelNumber;
		changeLevel.changeLevelType = ChangeLevelType.AdvanceRight;
		return changeLevel;
	}
	
	/// <summary>
	/// A colour flower standing on the ground: touched, it gives its colour and loads its tutorial level.
	/// </summary>
	public static VD_Flower Flower(float x, TerrainColor color, string tutorialLevel) {
		// Centred 30 over the ground top with a height of 60, the trigger stands on the ground.
		// The easter egg's is placed the same way.
		GameObject go = Trigger("Flower", new Vector3(x, GroundTop + 30f, 0f), new Vector2(30f, 60f), typeof(MeshFilter), typeof(MeshRenderer), typeof(VD_Flower));
		go.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		MakeRendered("FlowerLight", go.transform, typeof(AnimatedUV));
		MakeRendered("FlowerGlow", go.transform, typeof(AnimatedUV));
		MakeRendered("FlowerLightPoints", go.transform);
		// The sound trigger is made at the flower's position and then parented; setting the parent
		// keeps its world position.
		Trigger("FlowerSoundTrigger", go.transform.position, new Vector2(200f, 200f), typeof(VD_LogicBornTrigger)).transform.parent = go.transform;
		VD_Flower flower = go.GetComponent<VD_Flower>();
		flower.flowerColor = color;
		flower.tutorialLevel = tutorialLevel;
		flower.flowerMesh = MenuScene.Quad(30f, 60f, "Flower");
		flower.takenFlowerMesh = MenuScene.Quad(30f, 60f, "TakenFlower");
		return flower;
	}
	
	/// <summary>
	/// A hidden place that unlocks an art gallery picture.
	/// </summary>
	public static VD_LogicUnlockEasterEgg EasterEgg(float x, UnlockedArtGallery picture, ExtrasUnviewedArtGalleryEvents unviewed) {
		VD_LogicUnlockEasterEgg egg = Trigger("EasterEgg", new Vector3(x, GroundTop + 30f, 0f), new Vector2(30f, 60f), typeof(VD_LogicUnlockEasterEgg)).GetComponent<VD_LogicUnlockEasterEgg>();
		egg.extrasUnlockedEventstoAddWhenLevelIsCleared = new UnlockedArtGallery[] { picture };
		egg.extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared = new ExtrasUnviewedArtGalleryEvents[] { unviewed };
		return egg;
	}
	
	/// <summary>
	/// A closed door and, in front of it, the trigger that opens it. The trigger sends its messages to a skeltogoth (its
	/// receiver's type), so the door's object holds one, out of action, with the children it looks up.
	/// </summary>
	public static Collider Door(float triggerX, float doorX) {
		GameObject door = MakeSprite("Door", null, typeof(VD_GraphicsSpriteWithMultipleAtlas), typeof(VD_LogicSkeltogoth), typeof(Animation), typeof(Collider), typeof(VD_AnimatedDoor));
		door.transform.position = new Vector3(doorX, GroundTop + 50f, 0f);
		// The skeltogoth looks these children up by name.
		foreach (string name in new string[] { "AwakeTrigger", "SleepTrigger", "ActivateKillTrigger" }) Make(name, door.transform, typeof(VD_LogicTrigger));
		Make("FireChecker", door.transform, typeof(VD_ColorChecker));
		// Disactivated keeps the skeltogoth out of action; the door needs it only as the trigger's
		// receiver.
		door.GetComponent<VD_LogicSkeltogoth>().initialState = LogicState.Disactivated;
		// 100 x 100 centred 50 over the ground: the trigger stands on the ground at triggerX.
		VD_LogicTriggerActFunc trigger = Trigger("DoorTrigger", new Vector3(triggerX, GroundTop + 50f, 0f), new Vector2(100f, 100f), typeof(VD_LogicTriggerActFunc)).GetComponent<VD_LogicTriggerActFunc>();
		trigger.reciever = door.GetComponent<VD_LogicSkeltogoth>();
		// These are method names called on the receiver, so they must match the skeltogoth's.
		trigger.funcToActivate = "HeyActivated";
		trigger.funcToDisactivate = "HeyDisactivated";
		return door.GetComponent<Collider>();
	}
	
	/// <summary>
	/// The credits cut scene: its three text displays and its skip button, then the next level.
	/// </summary>
	public static VD_CutSceneCredits Credits(string nextLevel) {
		GameObject go = Trigger("Credits", Vector3.zero, new Vector2(10f, 10f), typeof(VD_CutSceneCredits));
		for (int i = 1; i <= 3; i++) {
			MakeRendered("StoryTellingTextDisplay" + i, go.transform, typeof(TextMesh), typeof(VD_StoryTellingTextDisplay));
		}
		GameBoot.MakeHud("HudSkipCutScene", go.transform, typeof(VD_HudSkipCutScene));
		VD_CutSceneCredits credits = go.GetComponent<VD_CutSceneCredits>();
		credits.storyTellingTextPackId = "Credits";
		credits.nextLevel = nextLevel;
		return credits;
	}
	
	/// <summary>
	/// The pause and confirmation HUD of a story level.
	/// </summary>
	static void PauseHud() {
		MenuScene.Text<VD_HudButtonPauseResumeGame>("HudPauseResumeGame");
		MenuScene.Button<VD_HudMenuButton>("HudPauseSettingsMenu", GameState.PauseSettingsMenu);
		MenuScene.Button<VD_HudMenuButton>("HudPauseResetLevel", GameState.PauseConfirmResetLevel);
		MenuScene.Button<VD_HudMenuButton>("HudPauseBackToMainMenu", GameState.PauseConfirmBackToMainMenu);
		MenuScene.Hud<VD_HudElementTextured>("HudPauseBackground");
		MenuScene.Text<VD_HudButtonResetLevel>("ConfirmResetLevelYes");
		MenuScene.Button<VD_HudMenuButton>("ConfirmResetLevelNo", GameState.PauseMainMenu);
		// From the palette's confirmation, No goes back to play; from the pause menu's, No goes
		// back to the pause menu.
		MenuScene.Button<VD_HudMenuButton>("ConfirmResetLevelNoFromHudPalette", GameState.Playing);
		MenuScene.Hud<VD_HudElementTextured>("ConfirmResetLevelIcon");
		MenuScene.Text<VD_HudText>("ConfirmResetLevelLabel");
		MenuScene.Text<VD_HudText>("ConfirmResetLevelLabelFromHudPalette");
		MenuScene.Text<VD_HudButtonPauseBackToMainMenu>("ConfirmBackToMainMenuYes").levelName = "Menu";
		MenuScene.Button<VD_HudMenuButton>("ConfirmBackToMainMenuNo", GameState.PauseMainMenu);
		MenuScene.Hud<VD_HudElementTextured>("ConfirmBackToMainMenuIcon");
		MenuScene.Text<VD_HudText>("ConfirmBackToMainMenuLabel");
	}
	
	/// <summary>
	/// Registers the level's objects, made when the level loads.
	/// </summary>
	public static void Register(Level level) {
		// One prefab serves every load of the level, since it is made outside the load action.
		GameObject born = BornPrefab();
		// The action runs on each load, so each load gets fresh objects and a fresh texture from
		// level.terrain.
		EngineHost.RegisterLevel(level.name, () => {
			VD_LevelLoader loader = Make("LevelLoader", null, typeof(VD_LevelLoader)).GetComponent<VD_LevelLoader>();
			loader.startingGameState = level.startingState;
			loader.levelNumber = level.number;
			loader.bornPrefab = born;
			// The loader gets the same Born for both prefabs.
			loader.babyBornPrefab = born;
			loader.cameraMode = CameraMode.FixedCameraToCurrentScreen;
			loader.song = string.Empty;
			Make("Screen", null, typeof(VD_Screen));
			// 800 x 400 centred on (0, 0) spans x -400 to 400 and y -200 to 200, which Column and
			// GroundTop assume.
			Terrain("Terrain", MakeTexture(level.terrain), Vector3.zero, new Vector2(800f, 400f));
			CheckPoint("StartingCheckPoint", Respawn, true);
			ChangeLevel(new Vector3(380f, 0f, 0f), NextName, Number + 1);
			PauseHud();
			if (level.extra != null) level.extra();
		});
	}
	
	public static VD_MenuManager Menu { get { return GameFixture.Find<VD_MenuManager>(); } }
	public static VD_GameWorldManager World { get { return GameFixture.Find<VD_GameWorldManager>(); } }
	public static VD_LogicBorn Born { get { return World.GetBorn(); } }
	
	/// <summary>
	/// Boots, then starts the level's scene as the engine does when a scene is opened directly (the boot's Menu scene is
	/// empty here, so the managers have no level initialized yet for the game's own LoadLevel), and runs frames until
	/// the level is in its starting state and its fade has cleared.
	/// </summary>
	public static void Play(Level level) {
		GameFixture.Boot();
		SetUpManagers();
		// The paint is set before the load, so the level starts with this much.
		GameFixture.Find<VD_BrushManager>().maxPainting = level.paint;
		GameFixture.Find<VD_ProfileManager>().CreateProfile("Ana", 0);
		// The profile is made first, and the events are set before the load, so the level starts
		// with those colours.
		foreach (GameEvent e in level.events) World.SetGameEventHappened(e);
		Register(level);
		Application.LoadLevel(level.name);
		WaitForLevel(level.name, level.startingState);
	}
	
	/// <summary>
	/// Plays the flat level, with these colours and events got before.
	/// </summary>
	public static void Play(params GameEvent[] events) {
		Level level = new Level();
		level.events = events;
		Play(level);
	}
	
	/// <summary>
	/// Runs frames until that level is loaded, in that state, with its fade cleared; no behaviour may throw meanwhile.
	/// </summary>
	public static void WaitForLevel(string name, GameState state) {
		VD_HudLoading loading = GameObject.Find("HudLoading").GetComponent<VD_HudLoading>();
		// 600 frames are ten seconds at 60 a second.
		Assert.True(WaitFor(() => Application.loadedLevelName == name && Menu.GetGameState() == state && loading.IsClear(), 600),
			Application.loadedLevelName + " " + Menu.GetGameState());
		NoExceptions();
	}
	
	/// <summary>
	/// No behaviour threw since the boot (each exception shown with the line that threw it).
	/// </summary>
	public static void NoExceptions() {
		Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions.ConvertAll(e => GameBoot.Describe(e))));
	}
	
	/// <summary>
	/// Runs frames until the condition holds or maxFrames pass; whether it holds.
	/// </summary>
	public static bool WaitFor(Func<bool> condition, int maxFrames) {
		// The condition is checked before each frame, so one that already holds runs no frame. It
		// is checked once more after the last frame.
		for (int i = 0; i < maxFrames && !condition(); i++) EngineHost.RunFrame();
		return condition();
	}
	
	/// <summary>
	/// The screen point over a world point, where the mouse goes to paint there.
	/// </summary>
	public static Vector3 ScreenPoint(Vector3 world) {
		// The game camera's own mapping puts the stroke at the world point asked for.
		return GameFixture.Find<VD_GameCamera>().camera.WorldToScreenPoint(world);
	}
	
	public static VD_Terrain Terrain() {
		return GameFixture.Find<VD_Terrain>();
	}
	
	// The colour of the terrain under a world point.
	public static TerrainColor ColorAt(Vector3 world) {
		VD_Terrain terrain = Terrain();
		Vector2 pixel = Vector2.zero;
		// Turns the world point into the terrain's pixel, written into pixel.
		terrain.IsInsideTerrain(world, ref pixel);
		return terrain.GetColor((int)pixel.x, (int)pixel.y);
	}
	
	/// <summary>
	/// Holds a mouse button down while the pointer goes from one world point to another in that many frames, then
	/// releases it.
	/// </summary>
	public static void Drag(int button, Vector3 from, Vector3 to, int frames) {
		Input.SetMouseButton(button, true);
		// frames + 1 positions run from exactly from to exactly to.
		for (int i = 0; i <= frames; i++) {
			Input.SetMousePosition(ScreenPoint(from + (to - from) * ((float)i / frames)));
			EngineHost.RunFrame();
		}
		Input.SetMouseButton(button, false);
		// One frame with the button up lets the game see the release before the next step.
		EngineHost.RunFrame();
	}
	
	/// <summary>
	/// Holds a key for some frames, then releases it.
	/// </summary>
	public static void Hold(KeyCode key, int frames) {
		Input.SetKey(key, true);
		GameFixture.Frames(frames);
		Input.SetKey(key, false);
		// One frame with the key up lets the game see the release before the next step.
		EngineHost.RunFrame();
	}
}
