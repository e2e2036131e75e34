using System;
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// The five minigame scenes' parts, as the minigame jobs look them up: the scene's VD_LevelLoader (starting in
/// Minigame), the controller with its Inspector values (medal points among them), the score, trophy, finish, confirm
/// and pause HUD common to them all, and each game's own objects and prefabs. The art is blank: quads and sprites of
/// a few frames. Also the player's part: entering a minigame from the arcade, the mouse on the game's world, and the
/// finish, retry, pause and back that every minigame shares.
/// </summary>
public static class MinigameScene {
	
	public static VD_MenuManager Menu { get { return GameFixture.Find<VD_MenuManager>(); } }
	public static VD_MiniGameController Game { get { return GameFixture.Find<VD_MiniGameController>(); } }
	public static VD_ProfileManager Profiles { get { return GameFixture.Find<VD_ProfileManager>(); } }
	public static VD_GameWorldManager World { get { return GameFixture.Find<VD_GameWorldManager>(); } }
	public static int Points { get { return (int) Game.GetPuntuation(); } }
	
	// The controller's stage: INTRO, PLAY or END.
	public static string Stage {
		// This reads the controller's private field mGameState by name. If that field is renamed,
		// GetField returns null and this getter throws a NullReferenceException instead of failing
		// an assertion.
		get { return typeof(VD_MiniGameController).GetField("mGameState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game).ToString(); }
	}
	
	// The loading screen has faded out completely.
	public static bool Clear { get { return GameObject.Find("HudLoading").GetComponent<VD_HudLoading>().IsClear(); } }
	
	public static bool Shown(string hudName) {
		return GameFixture.Find<VD_HudManager>().HasHudElement(hudName);
	}
	
	public static bool WaitFor(Func<bool> condition, int maxFrames = 3000) {
		// The loop stops as soon as the condition holds, so a met condition costs no frames.
		// Otherwise it runs at most maxFrames frames.
		for (int i = 0; i < maxFrames && !condition(); i++) EngineHost.RunFrame();
		// The condition is checked once more after the last frame, so with maxFrames 0 it is still
		// evaluated once. A timeout returns false rather than throwing, so the caller's Assert can
		// print its own message.
		return condition();
	}
	
	/* PLAYER */
	
	/// <summary>
	/// A player with a profile (slot 0) who has unlocked the five minigames opens the arcade and clicks the minigame's
	/// button; runs frames until the minigame has loaded and its fade has cleared.
	/// </summary>
	public static void Play(string level, Action parts) {
		MenuScene.Boot(true);
		// The seed is fixed before the minigame loads, so its random spawns come out the same on
		// every run.
		UnityEngine.Random.seed = 7;
		MenuScene.SaveProfile(0, "Ana", 0);
		// This relies on the five unlock flags being consecutive enum values starting at
		// HasUnlockedMinigame1; the loop passes HasUnlockedMinigame1 + 0 to + 4.
		for (int i = 0; i < 5; i++) World.SetUnlockedMinigameHappened(UnlockedMinigames.HasUnlockedMinigame1 + i);
		MenuScene.Show(GameState.ExtrasMenu, MenuScene.Extras);
		LevelScene.SetUpManagers();
		// The level's parts are registered before the click, so the scene exists when the arcade
		// button asks to load it.
		EngineHost.RegisterLevel(level, parts);
		MenuScene.Click(level);
		// On failure the message lists the loaded level, the menu state and every exception the
		// engine host caught.
		Assert.True(WaitFor(() => Application.loadedLevelName == level && Menu.GetGameState() == GameState.Minigame && Clear),
			Application.loadedLevelName + " " + Menu.GetGameState() + "\n" + string.Join("\n", EngineHost.Exceptions));
		GameFixture.NoExceptions();
	}
	
	// The screen point over a world point (the HUD manager's screen to HUD mapping is linear; the HUD camera is the game camera).
	public static Vector3 ScreenPoint(Vector3 world) {
		VD_HudManager hud = GameFixture.Find<VD_HudManager>();
		Vector3 cam = hud.GetHudCamera().transform.position;
		// World to HUD coordinates: the offset from the HUD camera's position plus half the HUD
		// size. A world point under the camera maps to the centre of the HUD.
		float hudX = world.x - cam.x + hud.halfHudSize.x, hudY = world.y - cam.y + hud.halfHudSize.y;
		float w = Screen.width, h = Screen.height;
		// Two samples at a quarter and three quarters of the screen give the line of the
		// screen-to-HUD mapping, which is then inverted. The mapping must stay linear, and bx must
		// differ from ax, or the division fails.
		float ax = hud.ScreenToHudClickX(w * 0.25f), bx = hud.ScreenToHudClickX(w * 0.75f);
		float ay = hud.ScreenToHudClickY(h * 0.25f), by = hud.ScreenToHudClickY(h * 0.75f);
		// For example, with w = 800, ax = 0 and bx = 400, a hudX of 100 gives 200 + 100 / 400 *
		// 400 = 300.
		return new Vector3(w * 0.25f + (hudX - ax) / (bx - ax) * w * 0.5f, h * 0.25f + (hudY - ay) / (by - ay) * h * 0.5f, 0f);
	}
	
	// Presses the left button over one world point, moves to another (over five frames) and lets go.
	public static void Drag(Vector3 from, Vector3 to) {
		// The pointer is placed a frame before the press, so the press is registered over the
		// start point and not wherever the mouse was before.
		Input.SetMousePosition(ScreenPoint(from));
		EngineHost.RunFrame();
		Input.SetMouseButton(0, true);
		EngineHost.RunFrame();
		// The steps run from 1/5 to 5/5, so the last one lands exactly on `to`. The button is
		// still held during these steps.
		for (int i = 1; i <= 5; i++) {
			Input.SetMousePosition(ScreenPoint(from + (to - from) * (i / 5f)));
			EngineHost.RunFrame();
		}
		Input.SetMouseButton(0, false);
		EngineHost.RunFrame();
	}
	
	public static void Click(Vector3 world) {
		// A click is a drag that never moves. It still takes eight frames: one to place, one to
		// press, five to move and one to release.
		Drag(world, world);
	}
	
	// An element of the saved profile file, as written.
	public static string Saved(string element) {
		XmlDocument file = new XmlDocument();
		// Only slot 0's file is read, the slot that Play saves.
		file.Load(Path.Combine(EngineHost.PersistentDataPath, "profile0.xml"));
		// Throws if the element is missing from the file's root.
		return file.DocumentElement[element].InnerText;
	}
	
	/// <summary>
	/// The game is over: the finish screen shows the score, and the record and trophy are in the profile and its file.
	/// </summary>
	public static void Finished(string name, int points, string trophy) {
		Assert.True(WaitFor(() => Menu.GetGameState() == GameState.MinigameFinish), Stage + " " + Menu.GetGameState());
		Assert.True(Shown("FinalScore") && Shown("ScoreLabel") && Shown("ResetLevel") && Shown("BackToMainMenu"));
		Assert.False(Shown("Puntuaciones"));
		Assert.Equal(points, Points);
		// The finish screen groups thousands with dots, for example 12345 is written "12.345".
		Assert.Equal(points.ToString("#,0", new System.Globalization.NumberFormatInfo { NumberGroupSeparator = "." }), GameObject.Find("FinalScore").GetComponentInChildren<TextMesh>().text);
		Assert.Equal(points, Profiles.GetMinigamePoints(name));
		Assert.Equal(trophy, Profiles.GetMinigameTrophy(name));
		// In the file, the game's record is stored under its name in lower case, and the trophy
		// under that name plus "Trophy".
		Assert.Equal(points.ToString(), Saved(name.ToLower()));
		Assert.Equal(trophy, Saved(name.ToLower() + "Trophy"));
	}
	
	/// <summary>
	/// Retry: after the finish, Return on "ResetLevel"; else from the pause, Esc, down to "reset", Return; then Return on
	/// Yes; runs frames until the game has started again and the fade has cleared.
	/// </summary>
	public static void Retry() {
		// The two paths lead to different confirm states, so each has its own No button to return
		// to. Both use the same Yes action.
		if (Menu.GetGameState() == GameState.MinigameFinish) {
			MenuScene.Press(KeyCode.Return);
			Assert.Equal(GameState.ConfirmMinigameResetLevel, Menu.GetGameState());
		} else {
			// Escape opens the pause on its resume button. One DownArrow moves to reset along the
			// links set in Common.
			MenuScene.Press(KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(GameState.ConfirmPauseMinigameResetLevel, Menu.GetGameState());
		}
		MenuScene.Press(KeyCode.Return);
		Assert.True(WaitFor(() => Menu.GetGameState() == GameState.Minigame && Clear), Menu.GetGameState().ToString());
	}
	
	/// <summary>
	/// Retry restarts the game from its intro with no points, the record kept; Esc pauses it and Esc goes on; from the
	/// pause, "back to the menu" (two down, Return, Return on Yes) leads to the arcade; the next run of the game reads
	/// the record and trophy back from the file. record: the points saved (0 if none).
	/// </summary>
	public static void RetryPauseAndBack(string name, int record, string trophy) {
		// Retry must be called during a run or on its finish screen. From the pause path it first
		// presses Escape to open the pause.
		Retry();
		Assert.Equal(0, Points);
		Assert.Equal("INTRO", Stage);
		Assert.True(Shown("MinigameTitle"));
		Assert.False(World.IsPaused());
		Assert.Equal(record, Profiles.GetMinigamePoints(name));
		
		MenuScene.Press(KeyCode.Escape);
		Assert.Equal(GameState.MinigamePause, Menu.GetGameState());
		Assert.True(Shown("HudPauseMinigameResumeGame") && Shown("HudPauseBackground"));
		Assert.True(World.IsPaused());
		MenuScene.Press(KeyCode.Escape);
		Assert.Equal(GameState.Minigame, Menu.GetGameState());
		Assert.False(World.IsPaused() || Shown("HudPauseMinigameResumeGame"));
		
		// Two downs go from resume past reset to back, following the chain that Common links.
		MenuScene.Press(KeyCode.Escape, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
		Assert.Equal(GameState.ConfirmPauseMinigameBackToMainMenu, Menu.GetGameState());
		MenuScene.Press(KeyCode.Return);
		Assert.True(WaitFor(() => Application.loadedLevelName == "Menu" && Menu.GetGameState() == GameState.ExtrasMenu && !Menu.IsLoadingScreenActive()),
			Application.loadedLevelName + " " + Menu.GetGameState());
		Assert.True(MenuScene.Shown(name) && MenuScene.Shown("RecordPoints"));
		Assert.Equal(record, Profiles.GetMinigamePoints(name));
		GameFixture.NoExceptions();
		
		// Restart reloads the menu, so these values come from the saved file and not from the
		// profile still in memory.
		MenuScene.Restart(GameState.ExtrasMenu, MenuScene.Extras);
		Assert.Equal(record, Profiles.GetMinigamePoints(name));
		Assert.Equal(trophy, Profiles.GetMinigameTrophy(name));
	}
	
	/* OBJECTS */
	
	static GameObject Make(string name, Transform parent, params Type[] components) {
		return GameBoot.Make(name, parent, components);
	}
	
	static GameObject Hud(string name, params Type[] components) {
		return GameBoot.MakeHud(name, null, components);
	}
	
	// A HUD element that writes a text: its TextMesh child.
	static GameObject HudText(string name, Type type, string textID = "") {
		GameObject go = Hud(name, type);
		// Every text element gets its TextMesh in a child named "AssociatedText", with an unlit
		// transparent material so it draws without art.
		Make("AssociatedText", go.transform, typeof(MeshRenderer), typeof(TextMesh)).renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		VD_HudText text = go.GetComponent<VD_HudText>();
		if (text != null) {
			text.textID = textID;
			text.textPackID = "";
		}
		VD_HudButtonWithText button = go.GetComponent<VD_HudButtonWithText>();
		if (button != null) {
			button.textID = textID;
			button.textPackID = "";
		}
		return go;
	}
	
	static VD_HudMenuButton Button(string name, GameState state) {
		VD_HudMenuButton button = Hud(name, typeof(VD_HudMenuButton)).GetComponent<VD_HudMenuButton>();
		button.gameStateWhenPressed = state;
		return button;
	}
	
	static GameObject Mesh(string name, Transform parent = null) {
		GameObject go = Make(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
		go.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return go;
	}
	
	static GameObject Prefab(GameObject go) {
		return EngineHost.MakePrefab(go);
	}
	
	// A sprite that plays the named animations (each of that many frames, not looping).
	static PackedSprite Sprite(GameObject go, int frames, params string[] animations) {
		// Components are added only when missing, so this can follow Mesh or be called twice on
		// one object without adding duplicates.
		if (go.GetComponent<MeshFilter>() == null) go.AddComponent<MeshFilter>();
		if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
		go.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		PackedSprite sprite = go.GetComponent<PackedSprite>() ?? go.AddComponent<PackedSprite>();
		// The animations are replaced, not appended. Each frame is a fresh, blank CSpriteFrame.
		sprite.animations = new UVAnimation[animations.Length];
		for (int i = 0; i < animations.Length; i++) {
			sprite.animations[i] = new UVAnimation();
			sprite.animations[i].name = animations[i];
			sprite.animations[i].frames = new CSpriteFrame[frames];
			for (int f = 0; f < frames; f++) sprite.animations[i].frames[f] = new CSpriteFrame();
		}
		return sprite;
	}
	
	static VD_GraphicsSpriteWithMultipleAtlas Atlas(GameObject go, int frames, params string[] animations) {
		VD_GraphicsSpriteWithMultipleAtlas atlas = go.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>() ?? go.AddComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		// The atlas holds exactly one sprite. Sprite(...) also adds the mesh parts to the same
		// object.
		atlas.atlases = new PackedSprite[] { Sprite(go, frames, animations) };
		return atlas;
	}
	
	static T Body<T>(string name, Transform parent, float width, float height) where T : VD_Physics {
		T body = Make(name, parent, typeof(T)).GetComponent<T>();
		body.physicsWidth = width;
		body.physicsHeight = height;
		return body;
	}
	
	static Mesh Quad(float width, float height) {
		return MenuScene.Quad(width, height);
	}
	
	// A terrain of 10 x 10 unit pixels whose bottom rows are solid and paintable (black).
	static GameObject FloorTerrain(string name, Transform parent, float width, float height, int floorRows) {
		// One pixel covers 10 units, and the division truncates. For example, 800 x 600 gives an
		// 80 x 60 texture, and a width of 805 would still give 80.
		int w = (int) (width / 10f), h = (int) (height / 10f);
		Texture2D texture = new Texture2D(w, h);
		Color[] pixels = new Color[w * h];
		// SetPixels fills rows from the bottom up, so the first w * floorRows entries are the
		// bottom floorRows rows. Ten rows of 10 units make a floor 100 units high.
		for (int i = 0; i < pixels.Length; i++) pixels[i] = i < w * floorRows ? Color.black : Color.white;
		texture.SetPixels(pixels);
		texture.Apply();
		GameObject terrain = LevelScene.Terrain(name, texture, Vector3.zero, new Vector2(width, height));
		terrain.transform.parent = parent;
		return terrain;
	}
	
	// The floor of Klimeth and Custodiss: a screen, and an 800 x 600 terrain whose top is at FloorTop.
	public const float FloorTop = -200f;
	
	static void Floor() {
		Make("Screen", null, typeof(VD_Screen));
		// FloorTop (-200) is 100 units above the bottom of a 600-high terrain centred on the
		// origin, -300 + 100. Changing the height or the row count here moves the floor away from
		// FloorTop.
		FloorTerrain("Terrain", null, 800f, 600f, 10);
	}
	
	static void Tutorial(string name) {
		Mesh(name).AddComponent<VD_LogicTutorialCrawlaggar>();
	}
	
	static void Lives() {
		Hud("MinigameLifeBase", typeof(VD_HudElementTextured));
		for (int i = 1; i <= 5; i++) Hud("MinigameLife" + i, typeof(VD_HudElementTextured));
	}
	
	/// <summary>
	/// What every minigame scene holds: the level loader, the controller (medals at the points given), the score,
	/// the trophy and its flags, the title, and the finish, confirm and pause HUD with their keyboard navigation.
	/// </summary>
	static T Common<T>(float bronze, float silver, float gold) where T : VD_MiniGameController {
		VD_LevelLoader loader = Make("LevelLoader", null, typeof(VD_LevelLoader)).GetComponent<VD_LevelLoader>();
		loader.startingGameState = GameState.Minigame;
		loader.song = "";
		loader.levelDisabledTerrainConnectionsA = new VD_Terrain[0];
		loader.levelDisabledTerrainConnectionsB = new VD_Terrain[0];
		
		T controller = Make("MinigameController", null, typeof(T)).GetComponent<T>();
		// Medal thresholds are in points. The silver and gold values passed by Crawlaggar and
		// Vaccumore are far out of reach of a test run.
		controller.mBronzeMedalPoints = bronze;
		controller.mSilverMedalPoints = silver;
		controller.mGoldMedalPoints = gold;
		controller.mSpawnTrophyVelocity = 1000f;
		// All three medals share one quad each for the animation and the trophy, so the medal won
		// cannot be told apart by its mesh.
		controller.AnimationBronce = controller.AnimationPlata = controller.AnimationOro = Quad(20f, 85f);
		controller.TrophyBronce = controller.TrophyPlata = controller.TrophyOro = Quad(40f, 40f);
		
		HudText("Puntuaciones", typeof(VD_HudPuntuationMinigame));
		Mesh("FlagMiddle");
		Mesh("Trophy");
		Sprite(Make("FlagAnimation", null, typeof(VD_LogicTrophyAnimation), typeof(VD_GraphicsSprite)), 2, "Flash");
		Sprite(Make("FlagMedalAnimation", null, typeof(VD_LogicTrophyAnimation), typeof(VD_GraphicsSprite)), 2, "Flash");
		Hud("MinigameTitle", typeof(VD_HudElementTextured));
		
		foreach (string name in new string[] { "BackgroundFinish", "BackgroundEndMinigame", "FlagBack", "FlagTop", "HudPauseBackground" }) {
			Hud(name, typeof(VD_HudElementTextured));
		}
		VD_HudMenuButton reset = Button("ResetLevel", GameState.ConfirmMinigameResetLevel);
		VD_HudMenuButton back = Button("BackToMainMenu", GameState.ConfirmMinigameBackToMainMenu);
		// Only these two links are set: Left from reset reaches back, and Right from back reaches
		// reset.
		reset.mLeftHudElement = back;
		back.mRightHudElement = reset;
		HudText("GameOverLabel", typeof(VD_HudText), "gameover");
		HudText("FinalScore", typeof(VD_HudPuntuationMinigame));
		HudText("ScoreLabel", typeof(VD_HudScoreLabel));
		HudText("NewRecordLabel", typeof(VD_HudText), "newrecord");
		HudText("TryMoreLabel", typeof(VD_HudText), "trymore");
		
		// The No button goes back to the finish or to the pause, depending on where the confirm
		// was opened. The returned Yes object gets the reset or back-to-menu action.
		Confirm("ConfirmMinigameResetLevel", GameState.MinigameFinish).AddComponent<VD_HudButtonResetLevelMinigame>();
		Confirm("ConfirmMinigameBackToMainMenu", GameState.MinigameFinish).AddComponent<VD_HudButtonFinishMainMenuMinigame>().levelName = "Menu";
		Confirm("ConfirmPauseMinigameResetLevel", GameState.MinigamePause).AddComponent<VD_HudButtonResetLevelMinigame>();
		Confirm("ConfirmPauseMinigameBackToMainMenu", GameState.MinigamePause).AddComponent<VD_HudButtonFinishMainMenuMinigame>().levelName = "Menu";
		VD_HudElement resume = HudText("HudPauseMinigameResumeGame", typeof(VD_HudButtonPauseResumeGame)).GetComponent<VD_HudElement>();
		VD_HudMenuButton pauseReset = Button("HudPauseMinigameResetLevel", GameState.ConfirmPauseMinigameResetLevel);
		VD_HudMenuButton pauseBack = Button("HudPauseMinigameBackToMainMenu", GameState.ConfirmPauseMinigameBackToMainMenu);
		MenuScene.Button<VD_HudMenuButton>("HudPauseMinigameSettingsMenu", GameState.PauseMinigameSettingsMenu);
		// The pause menu is linked as resume, then reset, then back, going down. The settings
		// button is not in the chain, so the arrows never reach it.
		resume.mDownHudElement = pauseReset;
		pauseReset.mUpHudElement = resume;
		pauseReset.mDownHudElement = pauseBack;
		pauseBack.mUpHudElement = pauseReset;
		return controller;
	}
	
	// The confirm icon, label and No button; the Yes object, to which the caller gives its button.
	static GameObject Confirm(string name, GameState no) {
		Hud(name + "Icon", typeof(VD_HudElementTextured));
		HudText(name + "Label", typeof(VD_HudText), "areyousure");
		Button(name + "No", no);
		return Hud(name + "Yes");
	}
	
	/* CRAWLAGGAR */
	
	const float RunnerFloorTop = -70f;
	
	// An obstacle of the runner: a 30 x 30 body with its mesh.
	static GameObject Obstacle<T>(string name) where T : VD_Physics {
		GameObject go = Mesh(name);
		go.GetComponent<MeshFilter>().sharedMesh = Quad(30f, 30f);
		T body = go.AddComponent<T>();
		body.physicsWidth = 30f;
		body.physicsHeight = 30f;
		return go;
	}
	
	/// <summary>
	/// Crawlaggar (bronze at 1000 points, the other medals far off): the runner on three floor screens that scroll to
	/// the left, boxes and spikes (no coin sequences).
	/// </summary>
	public static void Crawlaggar() {
		// The bronze medal sits at 1000 points, and silver and gold are out of reach.
		VD_MiniGameCrawlaggarLogic game = Common<VD_MiniGameCrawlaggarLogic>(1000f, 100000f, 200000f);
		game.Velocity = 240f;
		// These timers and the coin frequency are set to 1000, which keeps difficulty changes and
		// coin sequences past the end of any run in a test.
		game.TimerChangeDifficulty = 1000f;
		game.CoinSequenceFrequency = 1000;
		
		GameObject player = Make("CrawlaggarMinigame", null);
		VD_PhysicsCharacterCrawlaggarMinigame body = Body<VD_PhysicsCharacterCrawlaggarMinigame>("CrawlaggarPhysics", player.transform, 30f, 30f);
		// The body's centre is half its 30 height above RunnerFloorTop, so it starts standing on
		// the floor. RunnerFloorTop (-70) is 9 rows of 10 units above the bottom of a 320-high
		// terrain centred on the origin, -160 + 90.
		body.transform.position = new Vector3(-150f, RunnerFloorTop + 15f, -6f);
		body.maxVelocityDefault = new Vector3(0f, 900f, 0f);
		body.jumpSpeed = 600f;
		body.isLookingRight = true;
		
		VD_MiniGameCrawLaggarScreensManager screens = Make("CrawlaggarScreens", null, typeof(VD_MiniGameCrawLaggarScreensManager)).GetComponent<VD_MiniGameCrawLaggarScreensManager>();
		GameObject box = Obstacle<VD_PhysicsSolidMovable>("CrawlaggarBox");
		box.AddComponent<VD_LogicBoxCrawlaggar>();
		// The box, spikes and coins are stored as prefabs, and the screens manager spawns copies
		// of them.
		screens.mBox = Prefab(box);
		screens.mSpikes = Prefab(Obstacle<VD_PhysicsTrigger>("CrawlaggarSpikes"));
		screens.mCoins = Prefab(Obstacle<VD_PhysicsTrigger>("CrawlaggarCoins"));
		Transform screenRoot = Make("Screens", null).transform;
		Transform terrainRoot = Make("ScreenWithTerrain", null).transform;
		for (int i = 0; i < 3; i++) {
			Make("Screen" + i, screenRoot, typeof(VD_Screen));
			// Each of the three screens gets its own 480 x 320 terrain with nine floor rows.
			FloorTerrain("Terrain" + i, terrainRoot, 480f, 320f, 9);
		}
	}
	
	/* VACCUMORE */
	
	// The foods' meshes: what a Vaccumore asks for shows in its "Alimento1" bubble.
	public static readonly Mesh[] Foods = new Mesh[7];
	
	// A thing that a Vaccumore eats (a food or the bonus pie), that the player drags by its HUD element.
	static GameObject Edible(string name, Type logic) {
		GameObject go = Mesh(name);
		VD_PhysicsMovable body = go.AddComponent<VD_PhysicsMovable>();
		body.physicsWidth = 20f;
		body.physicsHeight = 20f;
		body.maxVelocityDefault = new Vector3(600f, 600f, 0f);
		body.canActivateTriggers = true;
		go.AddComponent(logic);
		// The HUD element is the part the player drags. It is a child of the food so it moves with
		// it, scaled to 40 x 40 around the 20 x 20 body.
		VD_HudElementDragableMinigame hud = GameBoot.MakeHud(name + "Hud", go.transform, typeof(VD_HudElementDragableMinigame)).GetComponent<VD_HudElementDragableMinigame>();
		hud.gameobjectToControl = go;
		hud.alignment = HudAlignment.Center;
		hud.transform.localScale = new Vector3(40f, 40f, 1f);
		return go;
	}
	
	// A Vaccumore at a side of the screen, whose wind (700 long) blows across the screen towards it.
	static void Vaccumore(string name, float x, float y, Direction push) {
		VD_PhysicsTrigger body = Body<VD_PhysicsTrigger>(name, null, 30f, 30f);
		body.transform.position = new Vector3(x, y, -6f);
		VD_LogicPlayerVaccumore vaccumore = body.gameObject.AddComponent<VD_LogicPlayerVaccumore>();
		vaccumore.pushDirection = push;
		Atlas(body.gameObject, 2, "Suck", "Eat", "Die");
		VD_PhysicsTrigger wind = Body<VD_PhysicsTrigger>("Wind", body.transform, 40f, 700f);
		wind.gameObject.AddComponent<VD_LogicPlayerSuckingVaccumore>();
		wind.gameObject.AddComponent<MeshFilter>();
		wind.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		for (int i = 1; i <= 3; i++) Mesh("Alimento" + i, body.transform);
		for (int i = 1; i <= 7; i++) {
			// The fields alimento1 to 7 and alimento1Bafarada to 7Bafarada are set by name. Foods
			// must already be filled, or these fields get null meshes.
			typeof(VD_LogicPlayerVaccumore).GetField("alimento" + i + "Bafarada").SetValue(vaccumore, Foods[i - 1]);
			typeof(VD_LogicPlayerVaccumore).GetField("alimento" + i).SetValue(vaccumore, Foods[i - 1]);
		}
	}
	
	/// <summary>
	/// Vaccumore (bronze at 100 points, the other medals far off): three Vaccumores on the sides, their winds across the
	/// screen at the heights where the foods come in, the foods (the bonus pie comes after 1000 s), the Fillior out of
	/// the way above, the lives and counters.
	/// </summary>
	public static void VaccumoreGame() {
		VD_MinigameVaccumoreLogic game = Common<VD_MinigameVaccumoreLogic>(100f, 10000f, 20000f);
		game.mMinigameCursor = Prefab(Mesh("VaccumoreCursor"));
		game.UnholdMouse = Quad(10f, 10f);
		game.HoldMouse = Quad(10f, 10f);
		game.TimerAddAliment = 1000f;
		game.TimerAddSuckPowerVaccumoreA = game.TimerAddSuckPowerVaccumoreB = game.TimerAddSuckPowerVaccumoreC = 1000f;
		game.VelocitySuckingInitial = 150f;
		game.TimerSpawnAlimentsInitial = 1f;
		game.TimerSpawnBonusMin = 1000f;
		game.TimerIronStomach = 5f;
		game.MultiplicadorOnFire = 200;
		game.PenalizacionFillior = 500;
		
		// Foods is static and must be filled before the Vaccumores are built below, because
		// Vaccumore copies its meshes into each one. Each setup makes new meshes.
		for (int i = 0; i < 7; i++) Foods[i] = Quad(20f, 20f);
		VD_MinigameVaccumoreObjectManager objects = Make("VaccumoreObjects", null, typeof(VD_MinigameVaccumoreObjectManager)).GetComponent<VD_MinigameVaccumoreObjectManager>();
		for (int i = 1; i <= 7; i++) {
			GameObject food = Edible("Alimento" + i, typeof(VD_LogicAlimentVaccumore));
			food.GetComponent<VD_LogicAlimentVaccumore>().alimentoName = "Alimento" + i;
			// The manager's fields mAlimento1 to mAlimento7 are set by reflection, so renaming
			// them breaks this line.
			typeof(VD_MinigameVaccumoreObjectManager).GetField("mAlimento" + i).SetValue(objects, Prefab(food));
		}
		objects.mBonus = Prefab(Edible("Bonus", typeof(VD_LogicBonusVaccumore)));
		
		Vaccumore("VaccumoreMinigameUp", -220f, 150f, Direction.Right);
		Vaccumore("VaccumoreMinigameCenter", 220f, 50f, Direction.Left);
		Vaccumore("VaccumoreMinigameDown", -220f, 0f, Direction.Right);
		VD_PhysicsTrigger fillior = Body<VD_PhysicsTrigger>("Fillior", null, 40f, 40f);
		// At y = 400 the Fillior sits above the screen, clear of the winds at 0, 50 and 150.
		fillior.transform.position = new Vector3(0f, 400f, -6f);
		fillior.gameObject.AddComponent<VD_LogicFilliorVaccumore>();
		Atlas(fillior.gameObject, 2, "Idle", "Eat", "Die");
		
		Lives();
		HudText("MenuCounter", typeof(VD_HudMenuCounterMinigame));
		HudText("RoundsCounter", typeof(VD_HudRoundsCounter));
	}
	
	/* SHYPHONITH */
	
	// A Shyphonith element (its logic starts put away): the thing that flies, its click area on the HUD, its explosion.
	static GameObject ShyphonithElement(string name, Type logic) {
		GameObject go = Mesh(name);
		go.AddComponent(typeof(VD_PhyBoxShyphonith));
		((VD_Logic) go.AddComponent(logic)).initialState = LogicState.Disactivated;
		VD_HudElementShyphonithMinigame hud = GameBoot.MakeHud(name + "Hud", go.transform, typeof(VD_HudElementShyphonithMinigame)).GetComponent<VD_HudElementShyphonithMinigame>();
		hud.gameobjectToControl = go;
		hud.alignment = HudAlignment.Center;
		hud.transform.localScale = new Vector3(40f, 40f, 1f);
		Sprite(Make("Explosion", go.transform, typeof(VD_LogicTrophyAnimation), typeof(VD_GraphicsSprite)), 2, "Flash");
		// The prefab is returned, not the scene object, and the caller stores it in the object
		// manager.
		return Prefab(go);
	}
	
	/// <summary>
	/// Shyphonith (medals at 100, 200 and 300 points unless given): only boxes, thrown from the lower right every half
	/// second, always the same throw (up to the middle of the screen, then down past the bottom); the shooter, lives, multiplier.
	/// </summary>
	public static void Shyphonith() {
		// Medals at 100, 200 and 300 points.
		Shyphonith(100f, 200f, 300f);
	}
	
	public static void Shyphonith(float bronze, float silver, float gold) {
		VD_MiniGameShyphonithLogic game = Common<VD_MiniGameShyphonithLogic>(bronze, silver, gold);
		game.MinimaVelocidad = 60f;
		game.MinimoAngulo = 120f;
		game.TimerCambioVelocidad = 1000f;
		game.TiempoRespawnObjects = 0.5f;
		game.TiempoCambioRespawn = 1000f;
		game.MinimoTiempoRespawn = 0.5f;
		game.FactorTiempoVelocidadCaidaLibre = 3f;
		game.RangoProbabilidadTarget = game.RangoProbabilidadBonus = game.RangoProbabilidadBomb = 1f;
		game.mMinigameCursor = Prefab(Mesh("ShyphonithCursor"));
		
		VD_MinigameShyphonithObjectManager objects = Make("ShyphonithObjects", null, typeof(VD_MinigameShyphonithObjectManager)).GetComponent<VD_MinigameShyphonithObjectManager>();
		objects.mBox = ShyphonithElement("Box", typeof(VD_LogicBoxShyphonith));
		objects.mBonus = ShyphonithElement("Bonus", typeof(VD_LogicBonusShyphonith));
		objects.mBomba = ShyphonithElement("Bomb", typeof(VD_LogicBombaShyphonith));
		
		GameObject player = Make("Shyphonith", null, typeof(VD_LogicPlayerShyphonith));
		Mesh("Shoot", player.transform).AddComponent<VD_LogicShyphonithShoot>();
		Atlas(Make("Sprite", player.transform), 2, "Idle", "AttackStart", "AttackIdle", "AttackShoot");
		
		Lives();
		foreach (string x in new string[] { "x2", "x4", "x8", "x8Extra" }) Mesh("MinigameMultiplicadorIcon" + x);
		Hud("HudFlash", typeof(VD_HudBackgroundTextureMinigame));
		Hud("BoomFlash", typeof(VD_HudElementTextured));
		HudText("MultiplicadorCounter", typeof(VD_HudMultiplicadorCounter));
	}
	
	/* KLIMETH */
	
	/// <summary>
	/// Klimeth: the walker on the floor (its physics on its logic's object), the boxes that fall and paint the floor
	/// (a column after another, every 0.2 s), the intro Born and the tutorials.
	/// </summary>
	public static void Klimeth() {
		VD_MiniGameKlimethLogic game = Common<VD_MiniGameKlimethLogic>(100f, 200f, 300f);
		game.TimerSpawn = 0.2f;
		game.TimerChangeSpawn = 1000f;
		Floor();
		
		VD_PhysicsCharacter body = Body<VD_PhysicsCharacter>("Klimeth", null, 40f, 60f);
		// The walker's centre is half its 60 height above FloorTop, so it starts on the floor.
		body.transform.position = new Vector3(0f, FloorTop + 30f, -6f);
		body.maxVelocityDefault = new Vector3(100f, 900f, 0f);
		body.moveAcceleration = 2000f;
		body.isLookingRight = true;
		VD_LogicPlayerKlimeth klimeth = body.gameObject.AddComponent<VD_LogicPlayerKlimeth>();
		klimeth.removePaintQuadSizeX = 60f;
		klimeth.removePaintQuadSizeY = 40f;
		// The paint-removal quad is 60 x 40, shifted 20 units forward and 30 down from the body's
		// centre, which reaches the floor under its feet.
		klimeth.removePaintQuadSizeDisplacement = new Vector3(20f, -30f, 0f);
		Atlas(Make("KlimethSprite", body.transform), 10, "Walk", "Turn", "Die");
		
		GameObject box = Make("KlimethBox", null, typeof(VD_LogicKlimethBox));
		// The box template starts disactivated, so the object in the scene does nothing until it
		// is spawned from the prefab.
		box.GetComponent<VD_LogicKlimethBox>().initialState = LogicState.Disactivated;
		Body<VD_PhysicsMovable>("BoxPhysics", box.transform, 30f, 30f).maxVelocityDefault = new Vector3(0f, 600f, 0f);
		Sprite(Mesh("BoxGraphics", box.transform), 2, "Idle", "Crash").gameObject.AddComponent<VD_GraphicsSprite>();
		Make("KlimethObjects", null, typeof(VD_MiniGameKlimethObjectManager)).GetComponent<VD_MiniGameKlimethObjectManager>().mBallon = Prefab(box);
		
		Sprite(Make("IntroBorn", null, typeof(VD_LogicIntroKlimeth), typeof(VD_GraphicsSprite)), 2, "Idle");
		Tutorial("TutorialMinigameLeft");
		Tutorial("TutorialMinigameRight");
	}
	
	/* CUSTODISS */
	
	// An arm of the Custodiss: its attack trigger (over the floor at x) and the animations it plays.
	static void Arm(Transform head, string side, float x) {
		Transform arm = Make("Arm " + side, head).transform;
		VD_PhysicsTrigger top = Body<VD_PhysicsTrigger>("Arm " + side + " Top", arm, 80f, 80f);
		// The trigger's centre is half its 80 height above the floor, so its bottom touches the
		// floor at x.
		top.transform.position = new Vector3(x, FloorTop + 50f, -4.6f);
		top.affectedByGravity = false;
		top.gameObject.AddComponent<VD_LogicCustodissArmCustodiss>().isRightArm = side == "Right";
		Atlas(top.gameObject, 16, "Idle", "IdleToAlert", "Alert", "AlertToIdle", "AttackStart", "RecuperationFromAttack", "AttackEnd", "Stunt", "Wake", "SleepInhale", "SleepExhale");
	}
	
	// A creature walking on the floor that the Custodiss smashes: a Born (the target) or a friend.
	static GameObject Walker(string name, bool friend) {
		VD_PhysicsCharacter body = Body<VD_PhysicsCharacter>(name, null, 30f, 40f);
		body.maxVelocityDefault = new Vector3(30f, 900f, 0f);
		body.moveAcceleration = 2000f;
		body.jumpSpeed = 400f;
		body.canActivateTriggers = true;
		body.gameObject.AddComponent<VD_LogicBornCustodiss>().isFriend = friend;
		Atlas(body.gameObject, 2, "Idle", "Walk", "JumpRising", "Fall", "Land");
		return Prefab(body.gameObject);
	}
	
	/// <summary>
	/// Custodiss: the Custodiss over the floor (its head, eye and arms, whose attacks reach the floor at x = -120, 0
	/// and 120), the Borns to smash and the friends to spare (walking at 30 units a second), the round and recount HUD.
	/// </summary>
	public static void Custodiss() {
		VD_MiniGameCustodissLogic game = Common<VD_MiniGameCustodissLogic>(100f, 200f, 300f);
		game.mPuntuacionPorTarget = 100;
		game.mPuntuacionPorRonda = 100;
		game.mPuntuacionPorTimer = 300;
		game.mPuntuacionPorAccuracy = 100f;
		game.mMinVelocity = 30f;
		Floor();
		
		VD_PhysicsTrigger head = Body<VD_PhysicsTrigger>("CustodissMinigame", null, 60f, 80f);
		head.transform.position = new Vector3(0f, FloorTop + 50f, -4.55f);
		head.affectedByGravity = false;
		// The head starts in Alert and not in its default logic state.
		head.gameObject.AddComponent<VD_LogicCustodissHeadCustodiss>().initialState = LogicState.Alert;
		Atlas(head.gameObject, 10, "Alert", "AttackStart", "AttackEnd");
		head.gameObject.AddComponent<VD_ShakeCamera>();
		Mesh("Eye", head.transform).AddComponent<VD_LogicCustodissEyeCustodiss>();
		Arm(head.transform, "Left", -120f);
		Arm(head.transform, "Right", 120f);
		
		VD_MiniGameCustodissObjectManager objects = Make("CustodissObjects", null, typeof(VD_MiniGameCustodissObjectManager)).GetComponent<VD_MiniGameCustodissObjectManager>();
		// Borns are the targets and Crawlaggars are the friends. Both walk at up to 30 units a
		// second, the same as mMinVelocity.
		objects.mTargetObjective = Walker("BornCustodiss", false);
		objects.mFriendObjetive = Walker("CrawlaggarCustodiss", true);
		
		foreach (string name in new string[] { "SteelBlindUp", "SteelBlindDown", "RecountQuad" }) Mesh(name);
		foreach (string name in new string[] { "TimeRoundLogo", "KillsLogo", "TimeCounterLogo", "AccuracyLogo", "TotalCounterLogo" }) {
			Hud(name, typeof(VD_HudElementTextured));
		}
		HudText("RoundCounter", typeof(VD_HudRoundCounter));
		HudText("RoundsCounter", typeof(VD_HudRoundsCounter));
		HudText("RoundsBetweenRoundCounter", typeof(VD_HudRoundsCounter));
		HudText("KillsCounter", typeof(VD_HudKillCounter));
		HudText("TimeCounter", typeof(VD_HudTimeCounter));
		HudText("AccuracyCounter", typeof(VD_HudAccuracyCounter));
		HudText("TotalCounter", typeof(VD_HudPointsInRound));
		Hud("ButtonNextRound", typeof(VD_HudButtonNextRound));
		Tutorial("TutorialMinigameDown");
		Tutorial("TutorialMinigameLeft");
		Tutorial("TutorialMinigameRight");
	}
}
