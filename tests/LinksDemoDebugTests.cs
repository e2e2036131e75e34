/*
 * Checks the demo build, the external links, the rate and share prompts, the ads screen, the
 * expiry date and the debug keys and panels. Each test boots a menu or plays a level through the
 * scene helpers, drives it with keys, clicks or mouse positions, and asserts on the menu state,
 * the loaded level, the managers' flags and the URLs the engine host recorded. The private helpers
 * write saved-game folders, build story levels whose end trigger is redirected, build levels that
 * carry the debug panels, and wait frame by frame for scene changes. Every test ends by asserting
 * that no exception was logged.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The links, rate, share and ads jobs, the demo gating, the expiry date and the debug keys and
/// panels, then the rules they rest on.
/// </summary>
public class LinksDemoDebugTests {
	
	/// <summary>
	/// Looked up again on each access, so after a scene change it returns the manager of the scene
	/// loaded now rather than a destroyed one.
	/// </summary>
	static VD_GameWorldManager World { get { return GameFixture.Find<VD_GameWorldManager>(); } }
	
	// A saved game: profile 0 (level 103) with this time played and these other elements, and the meta data that selects it.
	static string SavedGame(float timePlayed, string extra = "") {
		string folder = GameFixture.NewSaveFolder();
		// The language is marked as already chosen and the rate prompt as not yet shown;
		// LongPlayAsksOnce reads that flag back as True once the menu has prompted.
		File.WriteAllText(Path.Combine(folder, "metadata0.xml"), "<metadata><savecount>0</savecount><selectedprofile>0</selectedprofile>"
			+ "<hasselecteddefaultlanguage>True</hasselecteddefaultlanguage><language>English</language><unlockedoldsongs>False</unlockedoldsongs>"
			+ "<unlockedinternetlanguage>False</unlockedinternetlanguage><promptedrateapplication>False</promptedrateapplication></metadata>");
		// The extra text is pasted as raw XML inside the profile element, for example the art
		// gallery unlock that the demo rules test passes in.
		File.WriteAllText(Path.Combine(folder, "profile0.xml"), "<profile><name>Ana</name><level>103</level><timeplayed>" + timePlayed + "</timeplayed>" + extra + "</profile>");
		return folder;
	}
	
	// A story level whose end trigger leads to that level. The trigger starts as the scene sets triggers: not activated.
	static LevelScene.Level DemoLevel(string name, int number, string nextName, int nextNumber) {
		LevelScene.Level level = new LevelScene.Level();
		level.name = name;
		level.number = number;
		// The delegate runs once the level's objects exist, finds the trigger object by its scene
		// name and points it at the given level instead of the one the scene held.
		level.extra = () => {
			VD_LogicChangeLevel changeLevel = GameObject.Find("ChangeLevel").GetComponent<VD_LogicChangeLevel>();
			changeLevel.initialState = LogicState.Disactivated;
			changeLevel.levelName = nextName;
			changeLevel.levelNumber = nextNumber;
		};
		return level;
	}
	
	// The demo's third and last level: its end leads to level 104, past the demo.
	static LevelScene.Level DemoLastLevel() {
		return DemoLevel("World01-Level03", 103, "World01-Level04", 104);
	}
	
	// Walks right until the level's end trigger loads another scene.
	static void WalkToTheEnd() {
		// The name is read before the key goes down, so the wait ends on any other scene,
		// including a cut scene rather than the next level.
		string level = Application.loadedLevelName;
		Input.SetKey(KeyCode.D, true);
		// The wait's result is not asserted here; each caller checks afterwards which scene was
		// loaded.
		ExtrasScene.WaitFor(() => Application.loadedLevelName != level);
		Input.SetKey(KeyCode.D, false);
	}
	
	static void WaitUntilPlaying(string level) {
		// The failure message carries the loaded level and menu state, so a timeout shows where
		// play ended up.
		Assert.True(ExtrasScene.WaitFor(() => ExtrasScene.Playing(level)), "not playing " + level + ": " + Application.loadedLevelName + " " + MenuScene.State);
	}
	
	// A level holding the debug buttons; the player has the colours, so the mouse acts in play.
	static LevelScene.Level DebugLevel(string name, int number) {
		LevelScene.Level level = new LevelScene.Level();
		level.name = name;
		level.number = number;
		level.extra = ExtrasScene.DebugPanels;
		level.events = new[] { GameEvent.GetBlueColor, GameEvent.GetEraserColor };
		return level;
	}
	
	// Waits until the level now played is left, then until it (or the next) is played again.
	static void WaitUntilReloaded(string level) {
		// The loader is taken before the level is left; once it is destroyed, UnityEngine.Object's
		// == reports it as null, and that is what ends the first wait.
		VD_LevelLoader loader = GameFixture.Find<VD_LevelLoader>();
		Assert.True(ExtrasScene.WaitFor(() => loader == null), "the level was not left");
		WaitUntilPlaying(level);
	}
	
	// Clicks the debug pause's button whose top is at that share of the screen's height, halfway across (GUI y runs down
	// from the top, the mouse's y up from the bottom).
	static void ClickPauseButton(float top) {
		VD_ConfigurationManager screen = VD_ConfigurationManager.GetInstance();
		// Example with no borders and a 600-pixel-high screen: top 0.15 gives 600 − 600 × 0.25 =
		// 450 pixels up from the bottom, which is 150 pixels down from the top, a tenth of the
		// screen below the button's top edge and so inside the button.
		Input.SetMousePosition(new Vector3(screen.GetScreenWithoutBordersWidth() * 0.5f, Screen.height - screen.GetScreenWithoutBordersHeight() * (top + 0.1f), 0f));
		Input.SetMouseButton(0, true);
		// One frame with the button held and one with it released, so both the press and the
		// release are seen.
		EngineHost.RunFrame();
		Input.SetMouseButton(0, false);
		EngineHost.RunFrame();
	}
	
	static void Expires(VD_GameWorldManager world, DateTime date) {
		// The flag has to be set as well as the date fields; the out-of-range test sets the same
		// four fields in its own lambda.
		world.hasMaxDate = true;
		world.year = date.Year;
		world.month = date.Month;
		world.day = date.Day;
	}
	
	/* JOBS */
	
	[Fact]
	public void FullVersionAndGreenlightLinksOpenTheirPages() {
		ExtrasScene.OpenMenu(ExtrasScene.Demo, GameState.MainMenu, null, MenuScene.MainMenu, ExtrasScene.DemoButtons);
		Assert.True(MenuScene.Shown("FullVersionButton") && MenuScene.Shown("SteamGreenlightButton"));
		
		// From Play the left arrow reaches the full version button and Return opens it; the
		// greenlight button is then clicked, so the URLs are expected in that order.
		GameFixture.Press(KeyCode.LeftArrow);
		GameFixture.Press(KeyCode.Return);
		MenuScene.Click("SteamGreenlightButton");
		
		GameFixture.NoExceptions();
		// The list holds only these two URLs and nothing else.
		Assert.Equal(new[] { World.fullVersionLink, World.steamGreenlightLink }, EngineHost.OpenedUrls);
		Assert.Equal(GameState.MainMenu, MenuScene.State);
	}
	
	[Fact]
	public void LongPlayAsksOnceToRateTheGameAndItsButtonOpensThePage() {
		// 5000 seconds of play is just enough: RateAppWaitsForTheWholePlayTime shows that 4999 is
		// not.
		string folder = SavedGame(5000f);
		ExtrasScene.OpenMenu(null, GameState.MainMenu, folder, MenuScene.MainMenu, ExtrasScene.ShareButtons);
		Assert.True(MenuScene.Shown("RateApplicationButton"));
		// The prompt is recorded in metadata1.xml, not in the metadata0.xml that SavedGame wrote.
		Assert.Contains("<promptedrateapplication>True</promptedrateapplication>", File.ReadAllText(Path.Combine(folder, "metadata1.xml")));
		
		MenuScene.Click("RateApplicationButton");
		
		GameFixture.NoExceptions();
		// The rate button's page is expected to be the only URL opened.
		Assert.Equal(new[] { "http://studio-games.example/" }, EngineHost.OpenedUrls);
	}
	
	[Fact]
	public void ShareShowsTheSocialButtonsAndFacebookOpensItsPage() {
		ExtrasScene.OpenMenu(null, GameState.MainMenu, null, MenuScene.MainMenu, ExtrasScene.ShareButtons);
		// No code adds the share button: the scene's main menu would hold it on the HUD.
		MenuScene.HudManager.AddHudElement("ShareButton");
		
		// The share button toggles: the first click shows the rate and social buttons, and the
		// second click, below, hides all three.
		MenuScene.Click("ShareButton");
		Assert.True(MenuScene.Shown("RateApplicationButton") && MenuScene.Shown("FacebookButton") && MenuScene.Shown("TwitterButton"));
		MenuScene.Click("FacebookButton");
		Assert.Equal(new[] { "https://www.facebook.com/ExampleStudioPage" }, EngineHost.OpenedUrls);
		MenuScene.Click("ShareButton");
		
		GameFixture.NoExceptions();
		Assert.False(MenuScene.Shown("RateApplicationButton") || MenuScene.Shown("FacebookButton") || MenuScene.Shown("TwitterButton"));
		Assert.Equal(GameState.MainMenu, MenuScene.State);
	}
	
	[Fact]
	public void AdsScreenShowsNoAdAndGoesOnToTheMenu() {
		ExtrasScene.OpenMenu(null, GameState.MainMenu, null, MenuScene.MainMenu);
		// The ads scene has to be registered under the world's name for it before LoadLevel can
		// load it.
		ExtrasScene.RegisterAddsScreen(World.addLevel);
		// A scene's level name field set to the ads scene.
		World.LoadLevel(World.addLevel, true);
		
		// The ads state shows only the menu background; no ad element is asserted, and the flow
		// returns on its own to the Menu scene's main menu.
		Assert.True(ExtrasScene.WaitFor(() => MenuScene.State == GameState.AddsScreen));
		Assert.True(MenuScene.Shown("MainMenu-Background"));
		Assert.True(ExtrasScene.WaitFor(() => Application.loadedLevelName == "Menu" && MenuScene.State == GameState.MainMenu));
		
		GameFixture.NoExceptions();
		Assert.True(MenuScene.Shown("PlayGameButton"));
	}
	
	[Fact]
	public void DemoEndsAfterItsLastLevelOnAPurchaseScreenThatSellsNothing() {
		ExtrasScene.PlayLevel(ExtrasScene.Demo, DemoLastLevel());
		// The cut scene and the Menu screens, including the purchase screen, are registered before
		// walking, so each scene the demo's end loads has content.
		ExtrasScene.RegisterEndDemoCutScene(World.endDemoCutSceneLevel);
		MenuScene.Register(GameState.MainMenu, MenuScene.MainMenu, ExtrasScene.DemoButtons, ExtrasScene.PurchaseScreen);
		
		WalkToTheEnd();
		Assert.Equal(World.endDemoCutSceneLevel, Application.loadedLevelName);
		// The cut scene plays before the menu, so this wait is given a larger limit (1200) than
		// the other waits in this file.
		Assert.True(ExtrasScene.WaitFor(() => Application.loadedLevelName == "Menu" && !LevelScene.Menu.IsLoadingScreenActive(), 1200));
		Assert.Equal(GameState.PurchaseFullMenu, MenuScene.State);
		Assert.True(MenuScene.Shown("PurchaseFullButton") && MenuScene.Shown("PurchaseCheckButton") && MenuScene.Shown("PurchaseFullBackToMainMenu"));
		
		// Neither purchase button nor Escape leaves the purchase menu; only its back button does,
		// and no URL is opened by any of them.
		MenuScene.Click("PurchaseFullButton");
		MenuScene.Click("PurchaseCheckButton");
		GameFixture.Press(KeyCode.Escape);
		Assert.Equal(GameState.PurchaseFullMenu, MenuScene.State);
		MenuScene.Click("PurchaseFullBackToMainMenu");
		
		GameFixture.NoExceptions();
		Assert.Equal(GameState.MainMenu, MenuScene.State);
		// Reaching the end of the demo leaves the game a demo, with its store button still on the
		// main menu.
		Assert.True(World.isDemo);
		Assert.True(MenuScene.Shown("FullVersionButton"));
		Assert.Empty(EngineHost.OpenedUrls);
	}
	
	[Fact]
	public void ExpiredDateQuitsTheGameAsItStarts() {
		// The expiry date is set to yesterday before the boot, so the check runs as the game
		// starts.
		ExtrasScene.Boot(w => Expires(w, DateTime.Now.AddDays(-1)));
		
		GameFixture.NoExceptions();
		Assert.True(EngineHost.QuitRequested);
		// The quit request comes before the starting level is loaded.
		Assert.NotEqual(World.startingLevel, Application.loadedLevelName);
	}
	
	[Fact]
	public void DebugKeysChangeQualityGodModeAndLanguageAndTheBetaPanelShowsThem() {
		ExtrasScene.PlayLevel(null, new LevelScene.Level());
		VD_TextManager textManager = GameFixture.Find<VD_TextManager>();
		int quality = QualitySettings.GetQualityLevel();
		Language language = textManager.GetSelectedLanguage();
		
		// P raises the quality by one, Alpha7 turns on god mode and T changes the language, here
		// from English to French.
		GameFixture.Press(KeyCode.P);
		GameFixture.Press(KeyCode.Alpha7);
		GameFixture.Press(KeyCode.T);
		GameFixture.Frames(61);
		
		GameFixture.NoExceptions();
		Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
		Assert.True(World.IsGodModeActivated());
		// The captured language is checked as well, so the test proves a change from English and
		// not only a French result.
		Assert.Equal(Language.English, language);
		Assert.Equal(Language.French, textManager.GetSelectedLanguage());
		Assert.True(MenuScene.Shown("HudBetaDebug"));
		Assert.Contains("Quality: " + (quality + 1), GameObject.Find("HudBetaDebug").GetComponentInChildren<TextMesh>().text);
	}
	
	/* RULES */
	
	[Fact]
	public void DemoMainMenuAddsTheStoreLinksAndLocksTheArtGalleryTheFullGameDoesNeither() {
		// An unlocked gallery image, so in the full game the gallery button is touchable and only
		// demo mode can lock it.
		string unlockedArt = "<unlocked_artgallery>HasUnlockedPage0Image00</unlocked_artgallery>";
		ExtrasScene.OpenMenu(null, GameState.MainMenu, SavedGame(0f, unlockedArt), MenuScene.MainMenu, ExtrasScene.DemoButtons);
		Assert.False(MenuScene.Shown("FullVersionButton") || MenuScene.Shown("SteamGreenlightButton"));
		Assert.True(MenuScene.HudManager.GetHudElement("ArtgalleryButton").isTouchable);
		// With no store links in the full game, left from Play keeps the focus on Play.
		GameFixture.Press(KeyCode.LeftArrow);
		Assert.Equal("PlayGameButton", MenuScene.HudManager.GetFocusElement().name);
		
		// The same save in demo mode: the gallery stays locked despite the unlocked image, and
		// right from Play reaches the greenlight link.
		ExtrasScene.OpenMenu(ExtrasScene.Demo, GameState.MainMenu, SavedGame(0f, unlockedArt), MenuScene.MainMenu, ExtrasScene.DemoButtons);
		Assert.False(MenuScene.HudManager.GetHudElement("ArtgalleryButton").isTouchable);
		GameFixture.Press(KeyCode.RightArrow);
		GameFixture.NoExceptions();
		Assert.Equal("SteamGreenlightButton", MenuScene.HudManager.GetFocusElement().name);
	}
	
	[Fact]
	public void DemoLevelClearSkipsTheLevelsLeftOutOfTheDemo() {
		// The level's trigger points at the level numbered one past it, but walking out is
		// expected to load the registered level 103 and to store 103 in the profile.
		ExtrasScene.PlayLevel(ExtrasScene.Demo, DemoLevel(LevelScene.Name, LevelScene.Number, LevelScene.NextName, LevelScene.Number + 1));
		LevelScene.Register(DemoLastLevel());
		
		WalkToTheEnd();
		
		WaitUntilPlaying("World01-Level03");
		GameFixture.NoExceptions();
		Assert.Equal(103, GameFixture.Find<VD_ProfileManager>().GetSelectedProfileLevel());
	}
	
	[Fact]
	public void DemoPauseOffersTheStoreLinksAboveResume() {
		LevelScene.Level level = new LevelScene.Level();
		// DemoPause adds the demo's pause elements to the level.
		level.extra = ExtrasScene.DemoPause;
		ExtrasScene.PlayLevel(ExtrasScene.Demo, level);
		
		GameFixture.Press(KeyCode.Escape);
		Assert.Equal(GameState.PauseMainMenu, MenuScene.State);
		Assert.True(MenuScene.Shown("HudPauseDemoBackground") && MenuScene.Shown("HudPauseSteamGreenlightButton") && MenuScene.Shown("HudPauseFullVersionButton"));
		// Up from Resume reaches the full version link, which is expected to open the full version
		// page alone.
		GameFixture.Press(KeyCode.UpArrow);
		GameFixture.Press(KeyCode.Return);
		Assert.Equal(new[] { World.fullVersionLink }, EngineHost.OpenedUrls);
		// Escape from the pause resumes play and hides the demo pause elements.
		GameFixture.Press(KeyCode.Escape);
		
		GameFixture.NoExceptions();
		Assert.Equal(GameState.Playing, MenuScene.State);
		Assert.False(MenuScene.Shown("HudPauseDemoBackground") || MenuScene.Shown("HudPauseFullVersionButton"));
	}
	
	[Fact]
	public void RateAppWaitsForTheWholePlayTime() {
		// One second short of the 5000 that shows the rate button.
		ExtrasScene.OpenMenu(null, GameState.MainMenu, SavedGame(4999f), MenuScene.MainMenu, ExtrasScene.ShareButtons);
		Assert.False(MenuScene.Shown("RateApplicationButton"));
		GameFixture.NoExceptions();
	}
	
	[Fact]
	public void ExpiryDateAheadOrOutOfRangeLetsThePlayerPlay() {
		// Month 13 and day 40 are taken as December 31.
		ExtrasScene.OpenMenu(w => { w.hasMaxDate = true; w.year = DateTime.Now.Year + 1; w.month = 13; w.day = 40; }, GameState.MainMenu, null, MenuScene.MainMenu);
		// Neither a date a year ahead nor month and day values past their range make the game
		// quit.
		Assert.False(EngineHost.QuitRequested);
		
		GameFixture.NoExceptions();
	}
	
	[Fact]
	public void WithoutDebuggingTheKeysDoNothingAndGodModeEndsWhenPlayResumes() {
		ExtrasScene.PlayLevel(ExtrasScene.NotDebugging, DebugLevel(LevelScene.Name, LevelScene.Number));
		int quality = QualitySettings.GetQualityLevel();
		
		// With debugging off, none of the debug keys changes the quality, the language, god mode
		// or the level.
		MenuScene.Press(KeyCode.P, KeyCode.T, KeyCode.Alpha7, KeyCode.Alpha8);
		Assert.Equal(quality, QualitySettings.GetQualityLevel());
		Assert.Equal(Language.English, GameFixture.Find<VD_TextManager>().GetSelectedLanguage());
		Assert.False(World.IsGodModeActivated());
		// The debug panel's god mode button still works while debugging is off.
		ExtrasScene.ShowDebugPanels();
		MenuScene.Click("HudGodMode");
		Assert.True(World.IsGodModeActivated());
		// Pausing and resuming turns god mode off and leaves the same level playing.
		MenuScene.Press(KeyCode.Escape, KeyCode.Escape);
		
		GameFixture.NoExceptions();
		Assert.Equal(GameState.Playing, MenuScene.State);
		Assert.Equal(LevelScene.Name, Application.loadedLevelName);
		Assert.False(World.IsGodModeActivated());
	}
	
	[Fact]
	public void DebugPauseButtonsQuitResetAndResumeByMouse() {
		LevelScene.Level level = new LevelScene.Level();
		// Only the debug pause GUI is added to the level, built on an object of its own.
		level.extra = () => GameBoot.Make("PauseOnlyGUI", null, typeof(VD_PauseOnlyGUI));
		ExtrasScene.PlayLevel(null, level);
		MenuScene.Register(GameState.MainMenu, MenuScene.MainMenu);
		
		// Quit, then, with the time stopped again by a click on the pause, Reset, which fades out to the menu.
		ClickPauseButton(0.15f);
		// Quit at 0.15 only requests a quit; the game goes on, so the same pause can be used
		// again.
		Assert.True(EngineHost.QuitRequested);
		GameFixture.Find<VD_PauseOnlyGUI>().SendMessage("OnMouseUp");
		// Reset sits at 0.75, as in the comment above.
		ClickPauseButton(0.75f);
		Assert.True(ExtrasScene.WaitFor(() => Application.loadedLevelName == "Menu"));
		GameFixture.NoExceptions();
		
		// Resume closes the pause: its buttons answer no more.
		ExtrasScene.PlayLevel(null, level);
		// Resume at 0.45, then a click where Quit was; the disabled GUI must not request a quit.
		ClickPauseButton(0.45f);
		ClickPauseButton(0.15f);
		GameFixture.NoExceptions();
		Assert.False(GameFixture.Find<VD_PauseOnlyGUI>().enabled);
		Assert.False(EngineHost.QuitRequested);
	}
	
	[Fact]
	public void DebugControlWithDigitsTeleportsToThatScreenInGodMode() {
		LevelScene.Level level = new LevelScene.Level();
		// Two more screens to the right: the screen manager numbers them 1 and 2 from left to right.
		level.extra = () => {
			// At x 800 and 1600, to the right of the level's own screen, so the digit 2 selects
			// the one at 1600.
			GameBoot.Make("Screen1", null, typeof(VD_Screen)).transform.position = new Vector3(800f, 0f, 0f);
			GameBoot.Make("Screen2", null, typeof(VD_Screen)).transform.position = new Vector3(1600f, 0f, 0f);
		};
		ExtrasScene.PlayLevel(null, level);
		
		// Control is held over the frames of the digit press, and released after it.
		Input.SetKey(KeyCode.LeftControl, true);
		EngineHost.RunFrame();
		GameFixture.Press(KeyCode.Alpha2);
		Input.SetKey(KeyCode.LeftControl, false);
		EngineHost.RunFrame();
		
		GameFixture.NoExceptions();
		Assert.True(World.IsGodModeActivated());
		// The player is expected within 10 units of screen 2's x of 1600, and god mode is turned
		// on by the teleport.
		Assert.InRange(LevelScene.Born.GetBornPhysics().transform.position.x, 1590f, 1610f);
	}
	
	[Fact]
	public void DebugKeyAndPanelForceTheLevelChange() {
		ExtrasScene.PlayLevel(null, DebugLevel(LevelScene.Name, LevelScene.Number));
		LevelScene.Register(DebugLevel(LevelScene.NextName, LevelScene.Number + 1));
		
		// Alpha8 forces the change to the registered next level.
		GameFixture.Press(KeyCode.Alpha8);
		WaitUntilReloaded(LevelScene.NextName);
		ExtrasScene.ShowDebugPanels();
		// The panel button is clicked in that next level; the test expects that level to be played
		// again and the profile to stay at Number + 1.
		MenuScene.Click("HudDebugPanel");
		WaitUntilReloaded(LevelScene.NextName);
		
		GameFixture.NoExceptions();
		Assert.Equal(LevelScene.Number + 1, GameFixture.Find<VD_ProfileManager>().GetSelectedProfileLevel());
	}
	
	[Fact]
	public void DebugKeyAndPanelReloadTheLevelInTheOtherMode() {
		ExtrasScene.PlayLevel(null, DebugLevel(LevelScene.Name, LevelScene.Number));
		
		// Alpha9 reloads the same level in challenge mode, and the panel button reloads it back in
		// normal mode.
		GameFixture.Press(KeyCode.Alpha9);
		WaitUntilReloaded(LevelScene.Name);
		Assert.True(World.IsChallengeModeActivated());
		Assert.Equal(LevelFlags.Challenge, World.GetCurrentLevelFlags());
		ExtrasScene.ShowDebugPanels();
		MenuScene.Click("HudChangeLevelMode");
		WaitUntilReloaded(LevelScene.Name);
		
		GameFixture.NoExceptions();
		Assert.False(World.IsChallengeModeActivated());
		Assert.Equal(LevelFlags.Normal, World.GetCurrentLevelFlags());
	}
}
