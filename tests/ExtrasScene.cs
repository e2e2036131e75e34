using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes' part for the links, the demo, the ads screen and the debug panels: the Inspector values of the game world
/// manager's prefab (demo build, expiry date), the link, share and purchase buttons, the "EndDemoCutScene" and
/// "AddsScreen" scenes and the debug HUD of a level.
/// </summary>
public static class ExtrasScene {
	
	// The demo build: levels 101 and 103 only (102 is left out), named as the story scenes are.
	public static readonly int[] DemoLevels = { 101, 103 };
	
	/// <summary>
	/// Boots as GameFixture.Boot does, with these Inspector values on the game world manager's prefab, and a save
	/// folder that may already hold saved games. Stops early if the game quits.
	/// </summary>
	public static void Boot(Action<VD_GameWorldManager> inspector, string saveFolder = null) {
		GameFixture.Start(loader => {
			// This runs inside the boot, so the game starts with these Inspector values.
			if (inspector != null) inspector(((GameObject) loader.gameWorldManagerPrefab).GetComponent<VD_GameWorldManager>());
		}, saveFolder);
	}
	
	public static void Demo(VD_GameWorldManager world) {
		world.isDemo = true;
		world.demoLevels = DemoLevels;
		// Numbers and names are parallel arrays: index i of one goes with index i of the other.
		// 102 is a level here but not a demo level.
		world.levelNumbers = new int[] { 101, 102, 103 };
		world.levelNames = new string[] { "World01-Level01", "World01-Level02", "World01-Level03" };
	}
	
	public static void NotDebugging(VD_GameWorldManager world) {
		world.debugging = false;
	}
	
	/// <summary>
	/// MenuScene.Open after this boot: the Menu scene with these screens, starting in that state, a language chosen.
	/// </summary>
	public static void OpenMenu(Action<VD_GameWorldManager> inspector, GameState state, string saveFolder, params Action[] screens) {
		Boot(inspector, saveFolder);
		// This is set after the boot and before Show, so the screens open with a language already
		// chosen.
		MenuScene.Find<VD_ProfileManager>().hasSelectedDefaultLanguage = true;
		MenuScene.Show(state, screens);
		GameFixture.NoExceptions();
	}
	
	/// <summary>
	/// LevelScene.Play after this boot.
	/// </summary>
	public static void PlayLevel(Action<VD_GameWorldManager> inspector, LevelScene.Level level) {
		Boot(inspector);
		LevelScene.SetUpManagers();
		// The profile must exist before the level's events are recorded and the level is loaded.
		GameFixture.Find<VD_ProfileManager>().CreateProfile("Ana", 0);
		// The events are set before the level loads, so the level starts with them.
		foreach (GameEvent e in level.events) LevelScene.World.SetGameEventHappened(e);
		LevelScene.Register(level);
		Application.LoadLevel(level.name);
		// This waits at most 600 frames, WaitFor's default.
		Assert.True(WaitFor(() => Playing(level.name)), "not playing " + level.name);
		GameFixture.NoExceptions();
	}
	
	// The level is loaded, in play, and its fade has cleared.
	public static bool Playing(string level) {
		return Application.loadedLevelName == level && LevelScene.Menu.GetGameState() == GameState.Playing
			&& GameObject.Find("HudLoading").GetComponent<VD_HudLoading>().IsClear();
	}
	
	// Runs frames until the condition holds (at most maxFrames).
	public static bool WaitFor(Func<bool> condition, int maxFrames = 600) {
		// The condition is tested once more after the last frame, so it may first hold at frame
		// maxFrames. With maxFrames 0, no frame runs.
		for (int i = 0; i < maxFrames && !condition(); i++) EngineHost.RunFrame();
		return condition();
	}
	
	/* OBJECTS */
	
	static T Button<T>(string name, GameState gameStateWhenPressed = GameState.NotInitialized) where T : VD_HudButton {
		T button = MenuScene.Textured<T>(name);
		// Only menu buttons take gameStateWhenPressed. For other buttons the argument is dropped.
		VD_HudMenuButton menuButton = button as VD_HudMenuButton;
		if (menuButton != null) menuButton.gameStateWhenPressed = gameStateWhenPressed;
		return button;
	}
	
	static void Link(string name, WebLinks link, GameState gameStateWhenPressed) {
		Button<VD_HudButtonLink>(name, gameStateWhenPressed).link = link;
	}
	
	// The demo's main menu and end-demo buttons.
	public static void DemoButtons() {
		Link("FullVersionButton", WebLinks.FullVersion, GameState.MainMenu);
		Link("SteamGreenlightButton", WebLinks.SteamGreenlight, GameState.MainMenu);
	}
	
	// The share button and the buttons it shows.
	public static void ShareButtons() {
		Button<VD_HudButtonShare>("ShareButton");
		Button<VD_HudButtonRateAplication>("RateApplicationButton", GameState.MainMenu);
		Button<VD_HudButtonFacebook>("FacebookButton", GameState.MainMenu);
		Button<VD_HudMenuButton>("TwitterButton", GameState.MainMenu);
	}
	
	public static void PurchaseScreen() {
		Button<VD_HudMenuButton>("PurchaseFullBackToMainMenu", GameState.MainMenu);
		Button<VD_HudButtonPurchaseFull>("PurchaseFullButton");
		Button<VD_HudButtonPurchaseCheck>("PurchaseCheckButton");
	}
	
	// The demo's part of the pause HUD of a level.
	public static void DemoPause() {
		GameBoot.MakeHud("HudPauseDemoBackground", null, typeof(VD_HudElementTextured));
		Link("HudPauseFullVersionButton", WebLinks.FullVersion, GameState.PauseMainMenu);
		Link("HudPauseSteamGreenlightButton", WebLinks.SteamGreenlight, GameState.PauseMainMenu);
	}
	
	/// <summary>
	/// Order matters: DebugPanels gives each name its type by index.
	/// </summary>
	static readonly string[] debugPanels = { "HudGodMode", "HudDebugPanel", "HudChangeLevelMode" };
	
	// The debug buttons a level may hold.
	public static void DebugPanels() {
		Button<VD_HudGodMode>(debugPanels[0]);
		Button<VD_HudDebugPanel>(debugPanels[1]);
		Button<VD_HudChangeLevelMode>(debugPanels[2]);
	}
	
	// No code puts the debug buttons on the HUD: the developer's build did, as the scene would here.
	public static void ShowDebugPanels() {
		foreach (string name in debugPanels) MenuScene.HudManager.AddHudElement(name);
	}
	
	/// <summary>
	/// The ads scene: a level loader starting in AddsScreen over the menu background.
	/// </summary>
	public static void RegisterAddsScreen(string name) {
		// The lambda builds the scene whenever the level of that name loads.
		EngineHost.RegisterLevel(name, () => MenuScene.Base(GameState.AddsScreen));
	}
	
	/// <summary>
	/// The end-of-demo scene: a story-telling cut scene (no texts in its pack) that its level loader starts.
	/// </summary>
	public static void RegisterEndDemoCutScene(string name) {
		EngineHost.RegisterLevel(name, () => {
			VD_LevelLoader loader = GameBoot.Make("LevelLoader", null, typeof(VD_LevelLoader)).GetComponent<VD_LevelLoader>();
			loader.startingGameState = GameState.CutSceneStoryTelling;
			loader.song = string.Empty;
			loader.levelDisabledTerrainConnectionsA = new VD_Terrain[0];
			loader.levelDisabledTerrainConnectionsB = new VD_Terrain[0];
			GameBoot.Make("Screen", null, typeof(VD_Screen));
			GameObject cutScene = GameBoot.Make("EndDemo", null, typeof(VD_PhysicsTrigger), typeof(VD_CutSceneStoryTellingEndDemo));
			// The scene name doubles as the story-telling text pack id.
			cutScene.GetComponent<VD_CutSceneStoryTellingEndDemo>().storyTellingTextPackId = name;
			// Three text displays, numbered 1 to 3 in their names.
			for (int i = 1; i <= 3; i++) {
				GameObject text = GameBoot.Make("StoryTellingTextDisplay" + i, cutScene.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(TextMesh), typeof(VD_StoryTellingTextDisplay));
				// Each display gets a new material of its own, not one shared material.
				text.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
			}
			// The skip button is a child of the cut scene's object.
			GameBoot.MakeHud("HudSkipCutScene", cutScene.transform, typeof(VD_HudSkipCutScene));
		});
	}
}
