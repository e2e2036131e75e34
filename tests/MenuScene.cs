using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The Menu scene's part: the objects the menu screens look up by name, with the components and the Inspector
/// values their code implies, built when "Menu" loads. Base() holds what every Menu load needs (VD_LevelLoader,
/// a VD_Screen, "MainMenu-Background", VD_LogicBornMainMenu); each other builder adds one screen's objects.
/// </summary>
public static class MenuScene {
	
	// Boots as host/ does (its "Menu" load finds no scene), then loads "Menu" again, built with these screens, starting in
	// that state. languageChosen: a player who has picked a language before.
	public static void Open(GameState startingState, bool languageChosen, params Action[] screens) {
		Boot(languageChosen);
		Show(startingState, screens);
	}
	
	public static void Boot(bool languageChosen) {
		GameFixture.Boot();
		// This is set after GameFixture.Boot and before Show loads "Menu".
		Find<VD_ProfileManager>().hasSelectedDefaultLanguage = languageChosen;
	}
	
	// Loads "Menu" and waits until the player can act.
	public static void Show(GameState startingState, params Action[] screens) {
		Load(startingState, screens);
		WaitForInput();
	}
	
	// A player who has played before: the profile saved in that slot (it becomes the selected one), with that level reached.
	public static void SaveProfile(int slot, string name, int level) {
		VD_ProfileManager profileManager = Find<VD_ProfileManager>();
		profileManager.CreateProfile(name, slot);
		profileManager.SetSelectedProfile(slot, true);
		// Level 0 leaves the profile as created, one that has not started.
		if (level > 0) profileManager.UpdateSelectedProfileLevel(level, true);
	}
	
	// Quits and starts the game again on the same save folder, then loads "Menu" as Open does.
	public static void Restart(GameState startingState, params Action[] screens) {
		// The save folder is the one the earlier run wrote to.
		GameFixture.Boot(null, EngineHost.PersistentDataPath);
		Show(startingState, screens);
	}
	
	// Loads "Menu" built with these screens, starting in that state, as far as its VD_LevelLoader's Start.
	public static void Load(GameState startingState, params Action[] screens) {
		// The songs are registered before the load that takes them.
		ProjectAssets();
		Register(startingState, screens);
		Application.LoadLevel("Menu");
		// This allows up to ten frames for the load to make the level loader, then one more so its
		// Start runs. If the loader never appears, the assertion shows the engine log.
		for (int i = 0; i < 10 && Find<VD_LevelLoader>() == null; i++) EngineHost.RunFrame();
		EngineHost.RunFrame();
		Assert.True(Find<VD_LevelLoader>() != null, string.Join("\n", EngineHost.Log));
		GameFixture.NoExceptions();
	}
	
	// The next load of "Menu" builds these screens.
	public static void Register(GameState startingState, params Action[] screens) {
		EngineHost.RegisterLevel("Menu", () => {
			// Base runs first because it resets the layout and sets the screen that LevelSelect
			// reads.
			Base(startingState);
			foreach (Action screen in screens) screen();
		});
	}
	
	public static T Find<T>() where T : UnityEngine.Object {
		return GameFixture.Find<T>();
	}
	
	public static GameState State {
		get { return Find<VD_MenuManager>().GetGameState(); }
	}
	
	public static VD_HudManager HudManager {
		get { return Find<VD_HudManager>(); }
	}
	
	public static bool Shown(string hudName) {
		return HudManager.HasHudElement(hudName);
	}
	
	public static string Focus {
		get { return HudManager.GetFocusElement().name; }
	}
	
	// The text a HUD element shows.
	public static string TextOf(string name) {
		// Only elements made by Text have the AssociatedText child this reads.
		return GameObject.Find(name).transform.FindChild("AssociatedText").GetComponent<TextMesh>().text;
	}
	
	// A file of the save folder ("profile0.xml", "metadata1.xml"...).
	public static string SaveFile(string name) {
		return System.IO.Path.Combine(EngineHost.PersistentDataPath, name);
	}
	
	// Runs frames until no loading screen covers the HUD and the input is on.
	public static void WaitForInput(int maxFrames = 400) {
		VD_MenuManager menuManager = Find<VD_MenuManager>();
		VD_InputManager inputManager = Find<VD_InputManager>();
		for (int i = 0; i < maxFrames; i++) {
			EngineHost.RunFrame();
			// This returns after maxFrames even if the input is still off, without failing. The
			// caller's assertions decide the outcome.
			if (!menuManager.IsLoadingScreenActive() && inputManager.CanControl()) return;
		}
	}
	
	/* PLAYER */
	
	// Clicks a HUD element with the mouse: moves the pointer over the centre of its hit box, presses and releases the
	// left button, one frame each.
	public static void Click(string hudName) {
		Drag(hudName, 0.5f, 0.5f);
	}
	
	// Presses the left button over a point of a HUD element's hit box (0 its left edge, 1 its right edge, halfway up),
	// moves to another while holding it, over some frames, and releases it.
	public static void Drag(string hudName, float fromX, float toX, int frames = 1) {
		VD_HudElement element = GameObject.Find(hudName).GetComponent<VD_HudElement>();
		// The hit box is the element's private quad field, read by reflection. The points it gives
		// are in HUD units.
		VD_Quad quad = (VD_Quad) typeof(VD_HudElement).GetField("quad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(element);
		// This runs frames + 1 move frames. The pointer is over the element a frame before the
		// button goes down, and the button stays down through the moves. frames must be at least
		// 1, because the step divides by it. A Click (0.5 to 0.5, one frame) gives two frames at
		// the centre, x = leftBound + width * 0.5.
		for (int i = 0; i <= frames; i++) {
			float x = quad.leftBound + quad.width * (fromX + (toX - fromX) * i / frames);
			Input.SetMousePosition(new Vector3(ScreenX(x), ScreenY(quad.center.y), 0f));
			EngineHost.RunFrame();
			Input.SetMouseButton(0, true);
		}
		// Then comes a frame with the button still down, the release, and a frame to read it.
		EngineHost.RunFrame();
		Input.SetMouseButton(0, false);
		EngineHost.RunFrame();
		GameFixture.NoExceptions();
	}
	
	// The screen point that the HUD manager maps to this HUD point (its mapping is linear).
	static float ScreenX(float hudX) {
		// This samples the mapping at a quarter and three quarters of the width and inverts it. If
		// those give a = -120 and b = 120, HUD x 0 maps to 0.25 + 0.5 * 120 / 240, half the width.
		// a and b must differ.
		float a = HudManager.ScreenToHudClickX(Screen.width * 0.25f), b = HudManager.ScreenToHudClickX(Screen.width * 0.75f);
		return Screen.width * (0.25f + 0.5f * (hudX - a) / (b - a));
	}
	
	static float ScreenY(float hudY) {
		// This is the same inversion on the height.
		float a = HudManager.ScreenToHudClickY(Screen.height * 0.25f), b = HudManager.ScreenToHudClickY(Screen.height * 0.75f);
		return Screen.height * (0.25f + 0.5f * (hudY - a) / (b - a));
	}
	
	// Types a text (the menu shows it the frame after the input manager reads it).
	public static void Type(string text) {
		Input.AddInputString(text);
		// Two frames run: one for the input manager to read the text, one for the menu to show it.
		GameFixture.Frames(2);
	}
	
	// Presses keys one after the other.
	public static void Press(params KeyCode[] keys) {
		foreach (KeyCode key in keys) GameFixture.Press(key);
		GameFixture.NoExceptions();
	}
	
	/* OBJECTS */
	
	public static GameObject Make(string name, params Type[] components) {
		return GameBoot.Make(name, null, components);
	}
	
	// A HUD element in front of the menu background (which has priority 0), at a place of its own on the screen.
	// Its art is blank: a quad named after each mesh field, a plain material for each material field.
	public static T Hud<T>(string name) where T : VD_HudElement {
		T element = GameBoot.MakeHud(name, null, typeof(T)).GetComponent<T>();
		// Priority 1 puts the element in front of the background at 0. Backdrop and the
		// backgrounds lower it again.
		element.priority = 1;
		element.alignment = HudAlignment.Center;
		element.transform.position = NextPlace();
		// Only public fields are filled, and those already set keep their values. Meshes are 30 x
		// 12, inside a 43 x 18 cell.
		foreach (FieldInfo field in typeof(T).GetFields()) {
			if (field.FieldType == typeof(Mesh) && field.GetValue(element) == null) field.SetValue(element, Quad(30f, 12f, field.Name));
			if (field.FieldType == typeof(Material) && field.GetValue(element) == null) field.SetValue(element, new Material(Shader.Find("Unlit/Transparent")));
		}
		return element;
	}
	
	static int places;
	
	// Elements are laid out on a grid over the screen (relative HUD coordinates), so that each can be clicked.
	// Cells are 43 x 18 HUD units (the basic HUD is 480 x 360); the elements' quads are at most 36 x 12.
	static Vector3 NextPlace() {
		// The grid is ten columns by eighteen rows, 180 cells, and the 181st element takes the
		// first cell again. Element 23 sits in column 3, row 2, at (-0.135, 0.35). x runs from
		// -0.405 to 0.405, and y from 0.45 down to -0.40.
		int i = places++ % 180;
		return new Vector3(-0.405f + (i % 10) * 0.09f, 0.45f - (i / 10) * 0.05f, 0f);
	}
	
	// A HUD element that shows a text: its TextMesh is the child "AssociatedText".
	public static T Text<T>(string name, string textID = "") where T : VD_HudElement {
		T element = Hud<T>(name);
		Child(element, "AssociatedText", typeof(MeshRenderer), typeof(TextMesh));
		VD_HudText text = element as VD_HudText;
		if (text != null) text.textID = textID;
		VD_HudButtonWithText buttonText = element as VD_HudButtonWithText;
		if (buttonText != null) buttonText.textID = textID;
		return element;
	}
	
	public static T Button<T>(string name, GameState gameStateWhenPressed, string textID = "") where T : VD_HudElement {
		T element = Text<T>(name, textID);
		// T must have a public field gameStateWhenPressed. Otherwise GetField returns null and the
		// call throws.
		typeof(T).GetField("gameStateWhenPressed").SetValue(element, gameStateWhenPressed);
		return element;
	}
	
	static GameObject Child(Component parent, string name, params Type[] components) {
		GameObject child = GameBoot.Make(name, parent.transform, components);
		// Children with a renderer get a blank material.
		if (child.renderer != null) child.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return child;
	}
	
	static void ColorIcons(Component parent) {
		foreach (string color in new string[] { "Blue", "Brown", "Green", "Yellow", "Red", "Black" }) {
			Child(parent, "IconColor" + color, typeof(MeshFilter), typeof(MeshRenderer));
		}
	}
	
	static VD_MenuBackground Background(string name) {
		VD_MenuBackground background = Make(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(VD_MenuBackground)).GetComponent<VD_MenuBackground>();
		background.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return background;
	}
	
	static GameObject Prefab(string name, params Type[] components) {
		GameObject go = Make(name, components);
		if (go.renderer != null) go.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return EngineHost.MakePrefab(go);
	}
	
	// The project's prefabs that the Menu load takes and host/ leaves out: the menu's song; the art is blank.
	public static void ProjectAssets() {
		// The menu's song, new (HD) and old.
		foreach (string song in new string[] { "SongMenu", "SongMenuHD" }) {
			// Each song is a prefab with an AudioSource holding a new clip, and a VD_Song.
			GameObject prefab = Make(song, typeof(AudioSource), typeof(VD_Song));
			prefab.GetComponent<AudioSource>().clip = new AudioClip();
			EngineHost.RegisterResource(song, prefab);
		}
	}
	
	public static Mesh Quad(float width, float height, string name = "Quad") {
		return GameBoot.Quad(width, height, name);
	}
	
	/* SCREENS */
	
	static VD_Screen screen;
	
	// What every Menu load holds: the level loader, one camera screen, the menu background and the main menu Born.
	public static void Base(GameState startingState) {
		// Each load lays its elements out from the first cell again.
		places = 0;
		VD_LevelLoader loader = Make("LevelLoader", typeof(VD_LevelLoader)).GetComponent<VD_LevelLoader>();
		loader.startingGameState = startingState;
		loader.cameraMode = CameraMode.CameraMenu;
		loader.song = "Menu";
		// Empty arrays stand where the loader has no terrain connections.
		loader.levelDisabledTerrainConnectionsA = new VD_Terrain[0];
		loader.levelDisabledTerrainConnectionsB = new VD_Terrain[0];
		
		// The screen is kept for LevelSelect, whose world backgrounds centre on it, so Base must
		// run before the screens.
		screen = Make("Screen0", typeof(VD_Screen)).GetComponent<VD_Screen>();
		
		VD_HudMenuBackgroundControllerMainMenu background = Hud<VD_HudMenuBackgroundControllerMainMenu>("MainMenu-Background");
		background.title = Background("MenuTitleBackground");
		background.menuBackgroundOnlyMain = Background("MenuBackgroundOnlyMain");
		background.menuBackground = Background("MenuBackground");
		// The background it controls is the one it shows.
		background.menuBackgroundToControl = background.menuBackground;
		background.screenForCenter = screen;
		// The background is set back to priority 0 at the centre after Hud placed it, but it still
		// used up a grid cell.
		background.priority = 0;
		background.transform.position = Vector3.zero;
		background.selectors = new VD_HudWorldSelector[0];
		background.elementsToNotTouchWhileMoving = new VD_HudElement[0];
		
		GameObject born = Make("BornMainMenu", typeof(VD_LogicBornMainMenu));
		Child(born.GetComponent<VD_LogicBornMainMenu>(), "BornSprite", typeof(MeshFilter), typeof(MeshRenderer), typeof(VD_GraphicsSpriteWithMultipleAtlas))
			.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>().atlases = new PackedSprite[0];
		Make("BackgroundMagentaDark1", typeof(MeshFilter), typeof(MeshRenderer));
		Make("BackgroundMagentaDark2", typeof(MeshFilter), typeof(MeshRenderer));
	}
	
	static readonly Language[] languages = {
		Language.English, Language.German, Language.French, Language.Italian, Language.Spanish, Language.Catalan,
		Language.Russian, Language.Internet, Language.Chinese, Language.Korean, Language.Japanese, Language.Polish
	};
	
	// The language buttons (first run, settings and pause).
	public static void LanguageSelector() {
		Text<VD_HudText>("LanguagesLabel");
		foreach (Language language in languages) {
			// Only the Internet language has the new-content type and mark. The others are named
			// from the enum, as in LanguageButtonGerman.
			VD_HudButtonSelectLanguage button = language == Language.Internet
				? Hud<VD_HudButtonSelectLanguageWithNewContent>("LanguageButtonInternet")
				: Hud<VD_HudButtonSelectLanguage>("LanguageButton" + language);
			button.language = language;
			if (language == Language.Internet) Child(button, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
		}
	}
	
	// The main menu, its buttons in a column (Inspector neighbours: each one's up and down).
	public static void MainMenu() {
		VD_HudButtonPlayGame play = Text<VD_HudButtonPlayGame>("PlayGameButton");
		VD_HudMenuButtonOnlyTextWithNewContent settings = Button<VD_HudMenuButtonOnlyTextWithNewContent>("SettingsButton", GameState.SettingsMenu);
		settings.Button = VD_HudMenuButtonOnlyTextWithNewContent.ButtonType.SETTINGS;
		Child(settings, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
		VD_HudMenuButtonOnlyTextLoadArtGalleryWithNewContent artGallery = Text<VD_HudMenuButtonOnlyTextLoadArtGalleryWithNewContent>("ArtgalleryButton");
		artGallery.LevelToLoad = "ArtGallery";
		artGallery.mStateToLoad = GameState.ArtGallery;
		Child(artGallery, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
		VD_HudMenuButtonOnlyText achievements = Button<VD_HudMenuButtonOnlyText>("AchievementsButton", GameState.Achievements);
		VD_HudMenuButtonOnlyText quit = Button<VD_HudMenuButtonOnlyText>("QuitGameButton", GameState.Quit);
		Column(play, settings, artGallery, achievements, quit);
		VD_MenuButtonSelectProfile profile = Button<VD_MenuButtonSelectProfile>("SelectProfileButton", GameState.SelectProfileMenu);
		// Only the left neighbour is set, to the play button.
		profile.mLeftHudElement = play;
		ColorIcons(profile);
		Hud<VD_MenuNihilumbraTitle>("NihilumbraTitle");
	}
	
	// Inspector neighbours: each element's up and down are the ones before and after it.
	static void Column(params VD_HudElement[] elements) {
		for (int i = 0; i < elements.Length; i++) {
			if (i > 0) elements[i].mUpHudElement = elements[i - 1];
			if (i + 1 < elements.Length) elements[i].mDownHudElement = elements[i + 1];
		}
	}
	
	// Inspector neighbours: each element's left and right.
	static void Row(params VD_HudElement[] elements) {
		for (int i = 0; i < elements.Length; i++) {
			if (i > 0) elements[i].mLeftHudElement = elements[i - 1];
			if (i + 1 < elements.Length) elements[i].mRightHudElement = elements[i + 1];
		}
	}
	
	// A textured button of the menus.
	public static T Textured<T>(string name) where T : VD_HudButton {
		return Hud<T>(name);
	}
	
	// A profile slot: its name, the colour icons and the world bar.
	static VD_HudButtonProfile Profile(string name, int slot) {
		VD_HudButtonProfile profile = Text<VD_HudButtonProfile>(name, "selectprofile");
		profile.profileSlotNumber = slot;
		ColorIcons(profile);
		Child(profile, "ProfileBar", typeof(MeshFilter), typeof(MeshRenderer));
		return profile;
	}
	
	// The profile screens: select, type a name, delete and confirm.
	public static void Profiles() {
		// Slots 0 to 2 come first in the column, with delete and back below them.
		VD_HudButtonProfile[] slots = { Profile("Profile0", 0), Profile("Profile1", 1), Profile("Profile2", 2) };
		VD_HudButtonDeleteProfile delete = Textured<VD_HudButtonDeleteProfile>("DeleteProfileButton");
		VD_HudMenuButtonWithText back = Button<VD_HudMenuButtonWithText>("SelectProfileBackToMainMenu", GameState.MainMenu);
		Column(slots[0], slots[1], slots[2], delete, back);
		Text<VD_HudText>("SelectProfileTitle", "selectprofile");
		
		// The typed name gets a slot of its own, which TextOf reads as "ProfileToInputName".
		Profile("ProfileToInputName", 0);
		Text<VD_HudText>("InputProfileNameLabel");
		Textured<VD_HudButtonProfileBackMainMenu>("BackToMainMenu");
		
		Profile("ProfileToConfirmDelete", 0);
		VD_HudButtonDeleteProfileConfirmation yes = Text<VD_HudButtonDeleteProfileConfirmation>("DeleteProfileYes");
		VD_HudMenuButtonOnlyText no = Button<VD_HudMenuButtonOnlyText>("DeleteProfileNo", GameState.SelectProfileMenu);
		Row(yes, no);
		Hud<VD_HudElementTextured>("ConfirmEraseProfileIcon");
		Text<VD_HudText>("ConfirmEraseProfileLabel");
	}
	
	static T Backdrop<T>(string name) where T : VD_HudElement {
		T element = Hud<T>(name);
		// The element sits behind the buttons at the centre and is not touchable.
		element.priority = 0;
		element.isTouchable = false;
		element.transform.position = Vector3.zero;
		return element;
	}
	
	static GameState SelectLevelState(int world) {
		// Only worlds 1 to 5 name a state, so 3 gives SelectLevelMenuWorld03. Any other number
		// makes Enum.Parse throw.
		return (GameState) Enum.Parse(typeof(GameState), "SelectLevelMenuWorld0" + world);
	}
	
	// The world and level select screens of the five worlds, with the challenge mode button.
	public static void LevelSelect() {
		Backdrop<VD_HudBackgroundTextureChallenge>("Challenge-Background");
		Backdrop<VD_HudElementTexturesLineAlpha>("LineAlpha");
		VD_HudButtonChallengeMode challenge = Textured<VD_HudButtonChallengeMode>("ChallengeModeButton");
		Child(challenge, "AnimatedSelectLevelButton", typeof(MeshFilter), typeof(MeshRenderer), typeof(PackedSprite), typeof(VD_GraphicsSprite), typeof(VD_HudButtonChallengeAnimations));
		Child(challenge, "Button_MagentaDark", typeof(MeshFilter), typeof(MeshRenderer));
		Font levelFont = new Font();
		levelFont.material = new Material(Shader.Find("Unlit/Transparent"));
		for (int world = 1; world <= 5; world++) {
			string prefix = "World0" + world + "-";
			VD_HudMenuBackgroundController background = Hud<VD_HudMenuBackgroundController>(prefix + "Background");
			background.priority = 0;
			background.transform.position = Vector3.zero;
			background.world = world;
			background.menuBackgroundToControl = Background(prefix + "Menu");
			background.screenForCenter = screen;
			background.selectors = new VD_HudWorldSelector[0];
			background.elementsToNotTouchWhileMoving = new VD_HudElement[0];
			// At the world edges the level numbers change. World 3 moves left to 200 and right to
			// 400, while world 1 has -1 on the left and world 5 has -1 on the right.
			background.levelToMoveLeft = world > 1 ? (world - 1) * 100 : -1;
			background.levelToMoveRight = world < 5 ? (world + 1) * 100 : -1;
			// The states are clamped instead, so world 1's left and world 5's right stay on their
			// own world.
			background.gameStateToMoveLeft = SelectLevelState(Math.Max(world - 1, 1));
			background.gameStateToMoveRight = SelectLevelState(Math.Min(world + 1, 5));
			Text<VD_HudText>(prefix + "Label");
			// World 1 has eight levels plus its void level, and the others have seven plus theirs.
			// The last button takes the void name, "LevelVOID" in world 1 and "LevelVoid"
			// elsewhere.
			int levels = world == 1 ? 9 : 8;
			VD_HudElement[] buttons = new VD_HudElement[levels];
			for (int i = 1; i <= levels; i++) {
				string level = i < levels ? prefix + "Level0" + i : prefix + (world == 1 ? "LevelVOID" : "LevelVoid");
				VD_HudButtonLoadLevel button = Text<VD_HudButtonLoadLevel>(level);
				button.levelName = level;
				// The number is world * 100 + place, so World02-LevelVoid is 208 and
				// World01-Level03 is 103.
				button.levelNumber = world * 100 + i;
				button.NormalFontStandard = levelFont;
				Child(button, "Button_MagentaDark", typeof(MeshFilter), typeof(MeshRenderer));
				buttons[i - 1] = button;
			}
			Row(buttons);
			// Arrow names join both worlds, as in World01-World02Levels.
			if (world > 1) Arrow(prefix + "World0" + (world - 1) + "Levels", background, BackgroundMoveDirection.ToLeftLevel);
			if (world < 5) Arrow(prefix + "World0" + (world + 1) + "Levels", background, BackgroundMoveDirection.ToRightLevel);
			// There is one back button per world, numbered by it.
			Textured<VD_HudMenuButton>("SelectLevelBackToMainMenu" + world).gameStateWhenPressed = GameState.MainMenu;
		}
	}
	
	static void Arrow(string name, VD_HudMenuBackgroundController background, BackgroundMoveDirection direction) {
		VD_HudChangeSelectLevelWorld arrow = Textured<VD_HudChangeSelectLevelWorld>(name);
		arrow.menuBackgroundController = background;
		arrow.moveDirection = direction;
		// An arrow's level number is its own world's hundred, for example 300 for world 3.
		arrow.levelNumber = background.world * 100;
	}
	
	// A sliding bar, wider than a button, with its knob. Enter does not press it: it gives it the arrow keys (the HUD
	// manager does that for an element that refuses Enter).
	static T Slider<T>(string name) where T : VD_HudSlidingBar {
		T bar = Textured<T>(name);
		// Refusing Enter is what lets Enter hand the arrow keys to the bar.
		bar.AllowPressEnter = false;
		// At 36 x 12, this is the widest a quad can be and still fit its cell.
		bar.normalMesh = bar.touchedMesh = bar.selectedMesh = Quad(36f, 12f, name);
		Child(bar, "HudSlidingBarValue", typeof(MeshFilter), typeof(MeshRenderer));
		return bar;
	}
	
	// The settings screen (main menu and pause share it): the sliders, the quality and language buttons, the songs.
	public static void Settings() {
		VD_HudSelectLanguageButton language = Text<VD_HudSelectLanguageButton>("SelectLanguageButton");
		Hud<VD_HudElementTextured>("LanguageFlag");
		VD_HudSlidingBar sfx = Slider<VD_HudSlidingBarSFX>("SettingsHudSlidingBarSFX");
		VD_HudSlidingBar music = Slider<VD_HudSlidingBarMusic>("SettingsHudSlidingBarMusic");
		VD_HudSlidingBar voice = Slider<VD_HudSlidingBarVoice>("SettingsHudSlidingBarVoice");
		VD_HudSlidingBar mouse = Slider<VD_HudSlidingBarMouseSensibility>("SettingsHudSlidingBarMouseSensibility");
		VD_HudQualitySettingsButton quality = Text<VD_HudQualitySettingsButton>("QualitySettingsButton");
		// From the language button, Down reaches SFX, then music, voice, mouse and quality.
		Column(language, sfx, music, voice, mouse, quality);
		Textured<VD_HudMenuSettingsBackToMainMenu>("SettingsBackToMainMenu").gameStateWhenPressed = GameState.MainMenu;
		Text<VD_HudText>("AudioLabel");
		Text<VD_HudText>("MouseSensibilityLabel");
		VD_HudButtonNewSongs newSongs = Textured<VD_HudButtonNewSongs>("NewSongs");
		VD_HudButtonOldSongs oldSongs = Textured<VD_HudButtonOldSongs>("OldSongs");
		newSongs.OtherSongButton = oldSongs;
		oldSongs.OtherSongButton = newSongs;
		newSongs.UnviewedEvent = SettingsUnviewedElements.HasViewedNewSongs;
		oldSongs.UnviewedEvent = SettingsUnviewedElements.HasViewedOldSongs;
		Child(newSongs, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
		Child(oldSongs, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
		Textured<VD_HudMenuButton>("LanguageSelectorBackToSettings").gameStateWhenPressed = GameState.SettingsMenu;
	}
	
	// The quality options, reached from the settings.
	public static void Quality() {
		Textured<VD_HudMenuButton>("QualitySettingsBackToSettings").gameStateWhenPressed = GameState.SettingsMenu;
		Text<VD_HudText>("QualitySettingsLabel");
		Text<VD_HudText>("ScreenResolutionLabel");
		Text<VD_HudButtonWithText>("DisplayLabel");
		// Only the left resolution button has Left set.
		Textured<VD_HudScreenResolutionButton>("SelectResolutionLeft").Left = true;
		Textured<VD_HudScreenResolutionButton>("SelectResolutionRight");
		Text<VD_HudScreenResolutionApply>("ApplyResolution");
		Text<VD_HudRenderToTexturePaintings>("RenderToTexturePaintings");
		Text<VD_HDSettings>("HDTextures");
		Text<VD_VSyncSettings>("VSync");
		Text<VD_AutoQualitySettings>("AutoQuality");
		Text<VD_Fullscreen>("Fullscreen");
	}
	
	// The back buttons of the settings, quality and language screens opened from a pause.
	public static void PauseSettings() {
		Textured<VD_HudMenuButton>("PauseSettingsBackToPauseMainMenu").gameStateWhenPressed = GameState.PauseMainMenu;
		Textured<VD_HudMenuButton>("PauseQualityOptionsBackToPauseSettings").gameStateWhenPressed = GameState.PauseSettingsMenu;
		Textured<VD_HudMenuButton>("LanguageSelectorBackToPauseSettings").gameStateWhenPressed = GameState.PauseSettingsMenu;
		Textured<VD_HudMenuButton>("SettingsBack").gameStateWhenPressed = GameState.MinigamePause;
	}
	
	// The achievements screen: four slots a page, six pages.
	public static void Achievements() {
		Backdrop<VD_HudElementTextured>("AchievementsBackground");
		Text<VD_HudText>("AchievementsLabel");
		Button<VD_HudMenuButtonWithText>("AchievementsBackToMainMenu", GameState.MainMenu);
		VD_HudAchievementsManager manager = Hud<VD_HudAchievementsManager>("AchievementsManager");
		// This holds every achievement, in the enum's declared order.
		manager.achievementsOrderedList = (global::Achievements[]) Enum.GetValues(typeof(global::Achievements));
		for (int slot = 1; slot <= 4; slot++) {
			string prefix = "AchievementSlot" + slot + "_";
			Hud<VD_HudElementTextured>(prefix + "Background");
			Hud<VD_HudElementTextured>(prefix + "Icon");
			Hud<VD_HudElementTextured>(prefix + "Tick");
			foreach (string text in new string[] { "Text", "Title" }) {
				VD_HudText label = Text<VD_HudText>(prefix + text);
				label.useCustomTextPack = true;
				label.textPackID = "achievements";
			}
		}
		for (int page = 1; page <= 6; page++) Hud<VD_HudElementTextured>("Page" + page);
		Textured<VD_HudAchievementsChangePage>("NextPageButton");
		Textured<VD_HudAchievementsChangePage>("PreviousPageButton");
	}
	
	static readonly string[] minigames = { "Crawlaggar", "Vaccumore", "Shyphonith", "Klimeth", "Custodiss" };
	
	// The arcade: the five minigames (unlocked one by one in this order), their trophies and the record.
	public static void Extras() {
		Text<VD_HudText>("ExtrasLabel");
		Button<VD_HudMenuButtonOnlyText>("ExtrasBackToMainMenu", GameState.MainMenu);
		Backdrop<VD_HudElementTextured>("ArcadeBackground");
		Hud<VD_HudButtonArcadeExtras>("ArcadeMachine");
		Hud<VD_HudElementTextured>("RecordBackground");
		Text<VD_HudPuntuationExtras>("RecordPoints");
		Text<VD_HudText>("RecordLabel");
		VD_HudElement[] buttons = new VD_HudElement[minigames.Length];
		for (int i = 0; i < minigames.Length; i++) {
			VD_HudButtonLoadLevelMinigame button = Textured<VD_HudButtonLoadLevelMinigame>(minigames[i]);
			button.LevelToLoad = button.ArcadeName = minigames[i];
			// The events for minigame i are the first ones plus i, so those enums must hold them
			// consecutively in this order. Klimeth, the fourth, takes HasUnlockedMinigame1 + 3.
			button.MinigameEventToUnlock = UnlockedMinigames.HasUnlockedMinigame1 + i;
			button.UnviewedMinigameEventToClear = ExtrasUnviewedMinigameEvents.HasUnViewedMinigame1 + i;
			Child(button, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
			Make(minigames[i] + "Trophy", typeof(MeshFilter), typeof(MeshRenderer)).renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			buttons[i] = button;
		}
	}
	
	// The art gallery scene (its name and starting state are the Inspector values of the main menu's art gallery
	// button): nine pages of six images, a low and a high resolution view.
	public static void RegisterArtGallery() {
		// This is registered apart from Menu, built on the same Base with the art gallery state.
		EngineHost.RegisterLevel("ArtGallery", () => {
			Base(GameState.ArtGallery);
			Textured<VD_HudButtonLoadLevelArtGallery>("ExtrasBackToMainMenu");
			Backdrop<VD_HudElementTextured>("ArtGalleryBackground");
			Text<VD_HudText>("ExtrasLabel");
			// Only the next page button has mNextPage set.
			Textured<VD_HudButtonArtGalleryChangePage>("NextPageButton").mNextPage = true;
			Textured<VD_HudButtonArtGalleryChangePage>("PreviousPageButton");
			VD_HudButtonArtGalleryLowResolution low = Textured<VD_HudButtonArtGalleryLowResolution>("ImageLow");
			Textured<VD_HudButtonArtGalleryHighResolution>("ImageHigh");
			Textured<VD_HudButtonArtGalleryHighBackground>("ImageHighBack");
			VD_HudArtGalleryPageSelector[] selectors = new VD_HudArtGalleryPageSelector[9];
			for (int page = 0; page < 9; page++) {
				selectors[page] = Hud<VD_HudArtGalleryPageSelector>("Page" + page);
				selectors[page].mPage = page;
				VD_HudButtonArtGalleryLowResolution.TArtImage[] images = new VD_HudButtonArtGalleryLowResolution.TArtImage[6];
				for (int i = 0; i < 6; i++) {
					string name = "Page" + page + "Image" + i;
					images[i] = new VD_HudButtonArtGalleryLowResolution.TArtImage(Quad(30f, 12f, name + "Low"), Quad(36f, 12f, name + "High"), new Material(Shader.Find("Unlit/Transparent")));
					VD_HudTextArtGallery text = Text<VD_HudTextArtGallery>(name);
					text.Page = page;
					text.ElementInPage = i;
					// Image i of page p is event p * 6 + i, so page 2, image 4 is 16. The events
					// count from 0 in page order.
					text.ExtrasEventToUnlock = (UnlockedArtGallery) (page * 6 + i);
					text.UnviewedArtGalleryEventToClear = (ExtrasUnviewedArtGalleryEvents) (page * 6 + i);
					Child(text, "NewContent", typeof(MeshFilter), typeof(MeshRenderer));
				}
				// There is one field per page, GalleryPage0 to GalleryPage8, set by reflection.
				typeof(VD_HudButtonArtGalleryLowResolution).GetField("GalleryPage" + page).SetValue(low, images);
			}
			Make("ArtGallerySelectorPages", typeof(VD_HudArtGallerySelectorPages)).GetComponent<VD_HudArtGallerySelectorPages>().mPages = selectors;
		});
	}
}
