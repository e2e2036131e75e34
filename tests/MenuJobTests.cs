/*
 * Drives the Menu scene's jobs through MenuScene's static helpers, imported with using static, so
 * Boot, Show, Click, Press, Type, Drag, State, Focus and Shown appear unqualified. A test usually
 * boots, writes profiles with SaveProfile or flags them through the profile manager, shows the
 * menu with the screen builders it needs, then acts as a player and asserts on the menu state, the
 * focused element, the visible elements and the XML written to the save folder read through
 * SaveFile. Restart reloads the menu on the same save folder, which is how tests check what a
 * later start keeps. Scene changes are awaited with fixed frame counts or WaitForInput before the
 * loaded level is checked.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static MenuScene;

/// <summary>
/// The start, profile, language, menu and settings jobs, each driven as a player
/// would in the Menu scene's part that MenuScene builds.
/// </summary>
public class MenuJobTests {
	
	/// <summary>
	/// Each property finds its manager again on every use, so after Restart or a scene load it
	/// returns the live instance.
	/// </summary>
	static VD_TextManager TextManager { get { return Find<VD_TextManager>(); } }
	static VD_ProfileManager ProfileManager { get { return Find<VD_ProfileManager>(); } }
	static VD_AudioManager AudioManager { get { return Find<VD_AudioManager>(); } }
	
	/// <summary>
	/// Boots, then saves profile 0 at level 0 before showing the main menu, so the menu is built
	/// with a profile already there.
	/// </summary>
	static void OpenWithProfile(params System.Action[] screens) {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, screens);
	}
	
	[Fact]
	public void FirstRunLanguageChoiceGoesToMainMenuAndIsKeptForTheNextStart() {
		// With false the menu opens on the first-time language screen; tests that pass true start
		// on the main menu.
		Open(GameState.MainMenu, false, LanguageSelector, MainMenu);
		Assert.Equal(GameState.SelectLanguageFirstTime, State);
		Assert.True(Shown("LanguageButtonSpanish"));
		Assert.False(Shown("LanguageButtonInternet"));
		Assert.False(Shown("PlayGameButton"));
		
		Click("LanguageButtonSpanish");
		
		Assert.Equal(GameState.MainMenu, State);
		Assert.Equal(Language.Spanish, TextManager.GetSelectedLanguage());
		Assert.False(Shown("LanguageButtonSpanish"));
		Assert.True(Shown("PlayGameButton"));
		// The language choice writes both metadata0.xml and metadata1.xml.
		Assert.True(File.Exists(SaveFile("metadata0.xml")));
		Assert.True(File.Exists(SaveFile("metadata1.xml")));
		GameFixture.NoExceptions();
		
		// After a restart the saved choice skips the language screen and keeps Spanish.
		Restart(GameState.MainMenu, LanguageSelector, MainMenu);
		Assert.Equal(GameState.MainMenu, State);
		Assert.Equal(Language.Spanish, TextManager.GetSelectedLanguage());
	}
	
	[Fact]
	public void MainMenuShowsItsButtonsAfterTheFirstDelayAndTheKeysMoveTheFocus() {
		Boot(true);
		Load(GameState.MainMenu, MainMenu);
		
		Assert.Equal(GameState.MainMenu, State);
		foreach (string name in new string[] { "MainMenu-Background", "PlayGameButton", "QuitGameButton", "SettingsButton", "NihilumbraTitle",
		                                       "SelectProfileButton", "AchievementsButton", "ArtgalleryButton" }) {
			Assert.True(Shown(name), name);
		}
		Assert.False(Shown("FullVersionButton"));
		// The focus starts on Play as soon as the menu is shown.
		Assert.Equal("PlayGameButton", Focus);
		// A black screen holds for the first two seconds; keys do nothing under it.
		float start = Time.time;
		GameFixture.Frames(60);
		Assert.True(Find<VD_MenuManager>().IsLoadingScreenActive());
		Press(KeyCode.DownArrow);
		Assert.Equal("PlayGameButton", Focus);
		// WaitForInput returns only after the black screen ends, so just under two seconds have
		// passed since start.
		WaitForInput();
		Assert.True(Time.time - start > 1.9f);
		
		// Down: Settings, then Achievements (the art gallery is locked), Quit, and not the profile button while no profile exists.
		Press(KeyCode.DownArrow);
		Assert.Equal("SettingsButton", Focus);
		// Two presses: Achievements, then Quit.
		Press(KeyCode.DownArrow, KeyCode.DownArrow);
		Assert.Equal("QuitGameButton", Focus);
		// Down from the last button leaves the focus where it is.
		Press(KeyCode.DownArrow);
		Assert.Equal("QuitGameButton", Focus);
		Assert.Equal(GameState.MainMenu, State);
		GameFixture.NoExceptions();
	}
	
	[Fact]
	public void PlayWithNoProfileAsksANameThenLoadsTheFirstLevel() {
		Open(GameState.MainMenu, true, MainMenu, Profiles);
		
		// With no profile, Play asks for a name first.
		Click("PlayGameButton");
		Assert.Equal(GameState.KeyboardInputProfileNameFirstTime, State);
		Assert.True(Shown("ProfileToInputName"));
		Type("Ana");
		Assert.Equal("Ana", TextOf("ProfileToInputName"));
		// Return confirms the name; 120 frames give the first level time to load.
		Press(KeyCode.Return);
		GameFixture.Frames(120);
		
		Assert.Equal("World00-Level01", Application.loadedLevelName);
		Assert.True(ProfileManager.EventHappened(GameEvent.StartedGame));
		Assert.True(File.Exists(SaveFile("profile0.xml")));
		// The restart shows that the new profile was saved and is the one the select button names.
		Restart(GameState.MainMenu, MainMenu, Profiles);
		Assert.Equal("Ana", ProfileManager.GetCurrentProfileName());
		Assert.Equal("Ana", TextOf("SelectProfileButton"));
	}
	
	[Fact]
	public void SelectAnotherProfileLoadsItAndKeepsItForTheNextStart() {
		Boot(true);
		// Profile 0 is saved last; the assertion below expects its name on the select button.
		SaveProfile(1, "Bea", 0);
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, MainMenu, Profiles);
		Assert.Equal("Ana", TextOf("SelectProfileButton"));
		
		Click("SelectProfileButton");
		Assert.Equal(GameState.SelectProfileMenu, State);
		Assert.Equal("Bea", TextOf("Profile1"));
		Assert.Equal("Select profile", TextOf("SelectProfileTitle"));
		Click("Profile1");
		
		Assert.Equal(GameState.MainMenu, State);
		Assert.Equal(1, ProfileManager.GetSelectedProfileNumber());
		Assert.Equal("Bea", TextOf("SelectProfileButton"));
		Restart(GameState.MainMenu, MainMenu, Profiles);
		Assert.Equal(1, ProfileManager.GetSelectedProfileNumber());
		Assert.Equal("Bea", ProfileManager.GetCurrentProfileName());
	}
	
	[Fact]
	public void CreateAProfileInAnEmptySlotByTypingItsName() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, MainMenu, Profiles);
		Click("SelectProfileButton");
		
		// An empty slot goes to name input, not the first-time variant Play uses.
		Click("Profile2");
		Assert.Equal(GameState.KeyboardInputProfileName, State);
		// The back button only appears once a name has been typed.
		Assert.False(Shown("BackToMainMenu"));
		Type("Carla");
		Assert.True(Shown("BackToMainMenu"));
		Press(KeyCode.Return);
		
		Assert.Equal(GameState.MainMenu, State);
		Assert.Equal(2, ProfileManager.GetSelectedProfileNumber());
		Assert.True(File.Exists(SaveFile("profile2.xml")));
		// Both slots survive the restart with their own names.
		Restart(GameState.MainMenu, MainMenu, Profiles);
		Assert.Equal("Carla", ProfileManager.GetProfileName(2));
		Assert.Equal("Ana", ProfileManager.GetProfileName(0));
	}
	
	[Fact]
	public void DeleteAProfileAfterConfirming() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		SaveProfile(1, "Bea", 0);
		Show(GameState.MainMenu, MainMenu, Profiles);
		Click("SelectProfileButton");
		
		// Delete mode is shown by the title changing; picking a slot then asks for confirmation.
		Click("DeleteProfileButton");
		Assert.Equal("Delete profile", TextOf("SelectProfileTitle"));
		Click("Profile1");
		Assert.Equal(GameState.DeleteProfileConfirmation, State);
		Assert.Equal("Bea", TextOf("ProfileToConfirmDelete"));
		Click("DeleteProfileYes");
		
		// Confirming removes the file, empties the slot and puts the title back to selection.
		Assert.Equal(GameState.SelectProfileMenu, State);
		Assert.False(File.Exists(SaveFile("profile1.xml")));
		Assert.True(ProfileManager.IsProfileEmpty(1));
		Assert.Equal("Select profile", TextOf("SelectProfileTitle"));
		Assert.True(File.Exists(SaveFile("profile0.xml")));
		GameFixture.NoExceptions();
		
		// The deleted profile was the selected one: after a restart, Play asks a name for its empty slot.
		Restart(GameState.MainMenu, MainMenu, Profiles);
		Click("PlayGameButton");
		Assert.Equal(GameState.KeyboardInputProfileNameFirstTime, State);
		Type("Rita");
		Press(KeyCode.Return);
		GameFixture.Frames(120);
		Assert.Equal("Ana", ProfileManager.GetProfileName(0));
		// The new name fills the emptied slot 1, which was still the selected one, and slot 0 is
		// left as it was.
		Assert.Equal("Rita", ProfileManager.GetProfileName(1));
	}
	
	[Fact]
	public void ContinueShowsTheProfileWorldThenMovesBetweenReachedWorldsAndLoadsTheChosenLevel() {
		Boot(true);
		// Level 203 is opened as World02-Level03, which is where the focus lands.
		SaveProfile(0, "Ana", 203);
		Show(GameState.MainMenu, MainMenu, Profiles, LevelSelect);
		Click("PlayGameButton");
		Assert.Equal(GameState.SelectLevelMenuWorld02, State);
		Assert.Equal("World02-Level03", Focus);
		// Only reached worlds get a link: the world 1 link is shown, the world 3 link is not, and
		// world 1's levels stay hidden until it is chosen.
		Assert.True(Shown("World02-Level07"));
		Assert.True(Shown("World02-LevelVoid"));
		Assert.True(Shown("World02-World01Levels"));
		Assert.False(Shown("World02-World03Levels"));
		Assert.False(Shown("World01-Level01"));
		
		Click("World02-World01Levels");
		// Frames for the switch between worlds.
		GameFixture.Frames(60);
		Assert.Equal(GameState.SelectLevelMenuWorld01, State);
		Assert.True(Shown("World01-World02Levels"));
		Assert.False(Shown("World02-Level01"));
		// Picking level 105 records it as the last level played, while the reached level stays
		// 203, and the profile file holds the new value.
		Click("World01-Level05");
		GameFixture.Frames(120);
		
		Assert.Equal("World01-Level05", Application.loadedLevelName);
		Assert.Equal(105, ProfileManager.GetSelectedProfileLastLevelPlayed());
		Assert.Equal(203, ProfileManager.GetSelectedProfileLevel());
		Assert.Contains("<lastlevelplayed>105</lastlevelplayed>", File.ReadAllText(SaveFile("profile0.xml")));
	}
	
	[Fact]
	public void ChallengeModeTurnsItselfOnOnceAfterUnlockingThenTheButtonTogglesIt() {
		Boot(true);
		SaveProfile(0, "Ana", 601);
		ProfileManager.SetGameEventHappened(GameEvent.GameCleared);
		ProfileManager.SetGameEventHappened(GameEvent.UnlockedChallengeMode);
		// The events are saved so the menu that Show builds reads them.
		ProfileManager.SaveGame();
		Show(GameState.MainMenu, MainMenu, Profiles, LevelSelect);
		VD_GameWorldManager gameWorldManager = Find<VD_GameWorldManager>();
		
		Click("PlayGameButton");
		Assert.Equal(GameState.SelectLevelMenuWorld01, State);
		Assert.True(Shown("ChallengeModeButton"));
		Assert.False(gameWorldManager.IsChallengeModeActivated());
		// The automatic switch happens only after input is allowed and some frames pass, and it is
		// marked done in the profile so it happens just once.
		WaitForInput();
		GameFixture.Frames(200);
		Assert.True(gameWorldManager.IsChallengeModeActivated());
		Assert.True(ProfileManager.EventHappened(GameEvent.AutoActivateChallengeModeAnimationDone));
		Assert.True(GameObject.Find("Challenge-Background").renderer.enabled);
		
		// After that, the button toggles the mode; the background needs frames to go dark.
		Click("ChallengeModeButton");
		Assert.False(gameWorldManager.IsChallengeModeActivated());
		GameFixture.Frames(120);
		Assert.False(GameObject.Find("Challenge-Background").renderer.enabled);
		GameFixture.NoExceptions();
	}
	
	[Fact]
	public void SettingsShowTheirElementsAndSaveTheProfileOnLeaving() {
		OpenWithProfile(MainMenu, Settings);
		
		Click("SettingsButton");
		Assert.Equal(GameState.SettingsMenu, State);
		foreach (string name in new string[] { "AudioLabel", "SettingsHudSlidingBarSFX", "SettingsHudSlidingBarMusic", "SettingsHudSlidingBarVoice",
		                                       "MouseSensibilityLabel", "SettingsHudSlidingBarMouseSensibility", "QualitySettingsButton",
		                                       "SelectLanguageButton", "LanguageFlag", "SettingsBackToMainMenu", "MainMenu-Background" }) {
			Assert.True(Shown(name), name);
		}
		Assert.False(Shown("NewSongs"));
		Assert.False(Shown("PlayGameButton"));
		// The focus opens on the language button.
		Assert.Equal("SelectLanguageButton", Focus);
		// The file is removed, so its reappearance proves that leaving the settings saves the
		// profile.
		File.Delete(SaveFile("profile0.xml"));
		
		Click("SettingsBackToMainMenu");
		
		Assert.Equal(GameState.MainMenu, State);
		Assert.False(Shown("AudioLabel"));
		Assert.True(Shown("PlayGameButton"));
		Assert.Contains("<name>Ana</name>", File.ReadAllText(SaveFile("profile0.xml")));
	}
	
	[Fact]
	public void SlidersSetTheVolumesAndTheMouseSpeedAndTheProfileKeepsThem() {
		OpenWithProfile(MainMenu, Settings);
		Click("SettingsButton");
		
		// The knob's range leaves a fifth of the bar at each end.
		Drag("SettingsHudSlidingBarMusic", 0.2f, 0.5f, 5);
		Drag("SettingsHudSlidingBarSFX", 0.65f, 0.65f);
		Drag("SettingsHudSlidingBarMouseSensibility", 0.9f, 0.9f);
		
		// The third argument compares to two decimal places.
		Assert.Equal(0.5f, AudioManager.GetSongVolume(), 2);
		Assert.Equal(0.75f, AudioManager.GetFXVolume(), 2);
		Assert.Equal(1f, Find<VD_InputManager>().GetMouseSpeed(), 2);
		Press(KeyCode.Escape);
		Assert.Equal(GameState.MainMenu, State);
		Restart(GameState.MainMenu, MainMenu, Settings);
		Assert.Equal(0.5f, AudioManager.GetSongVolume(), 2);
		Assert.Equal(0.75f, AudioManager.GetFXVolume(), 2);
		Assert.Equal(1f, Find<VD_InputManager>().GetMouseSpeed(), 2);
	}
	
	[Fact]
	public void SettingsFromThePauseAreSavedAndGoBackToThePause() {
		LevelScene.Level level = new LevelScene.Level();
		// The level gets both the settings screen and its pause variant, so the pause can open it.
		level.extra = () => { Settings(); PauseSettings(); };
		LevelScene.Play(level);
		VD_GameWorldManager gameWorldManager = Find<VD_GameWorldManager>();
		// Esc pauses once the level's fade has cleared.
		VD_HudLoading hudLoading = GameObject.Find("HudLoading").GetComponent<VD_HudLoading>();
		// At most 120 frames; the loop ends as soon as the fade is clear.
		for (int i = 0; i < 120 && !hudLoading.IsClear(); i++) EngineHost.RunFrame();
		
		Press(KeyCode.Escape);
		Assert.Equal(GameState.PauseMainMenu, State);
		Click("HudPauseSettingsMenu");
		Assert.Equal(GameState.PauseSettingsMenu, State);
		Assert.True(gameWorldManager.IsPaused());
		Assert.True(Shown("PauseSettingsBackToPauseMainMenu"));
		Assert.True(Shown("HudPauseBackground"));
		Assert.False(Shown("SettingsBackToMainMenu"));
		Drag("SettingsHudSlidingBarVoice", 0.35f, 0.35f);
		// (0.35 − 0.2) / 0.6 = 0.25.
		Assert.Equal(0.25f, AudioManager.GetVoiceVolume(), 2);
		
		Click("PauseSettingsBackToPauseMainMenu");
		Assert.Equal(GameState.PauseMainMenu, State);
		// Leaving the pause settings writes the voice volume to the profile.
		Assert.Contains("<voicevolume>0.25", File.ReadAllText(SaveFile("profile0.xml")));
		Click("HudPauseResumeGame");
		Assert.Equal(GameState.Playing, State);
		Assert.False(gameWorldManager.IsPaused());
		
		// The same settings from a minigame's pause go back to that pause.
		MinigameScene.Play("Shyphonith", () => { MinigameScene.Shyphonith(); Settings(); PauseSettings(); });
		Press(KeyCode.Escape);
		Click("HudPauseMinigameSettingsMenu");
		Assert.Equal(GameState.PauseMinigameSettingsMenu, State);
		Assert.True(Shown("SettingsBack") && Shown("SettingsHudSlidingBarVoice"));
		Drag("SettingsHudSlidingBarVoice", 0.65f, 0.65f);
		Assert.Equal(0.75f, AudioManager.GetVoiceVolume(), 2);
		Click("SettingsBack");
		Assert.Equal(GameState.MinigamePause, State);
		Assert.False(Shown("SettingsHudSlidingBarVoice"));
		// 0.75 is matched by the "0.7" prefix, whatever digits follow in the file.
		Assert.Contains("<voicevolume>0.7", File.ReadAllText(SaveFile("profile0.xml")));
		GameFixture.NoExceptions();
	}
	
	[Fact]
	public void QualityOptionsChangeTheResolutionAndFullscreenAndAreSaved() {
		OpenWithProfile(MainMenu, Settings, Quality);
		Click("SettingsButton");
		Click("QualitySettingsButton");
		Assert.Equal(GameState.QualityOptions, State);
		Assert.True(Shown("Fullscreen"));
		Assert.False(Shown("AudioLabel"));
		Resolution[] resolutions = VD_ConfigurationManager.GetInstance().GetResolutions();
		// The index wraps with the modulo, so from the last resolution, right goes to the first.
		int next = (VD_ConfigurationManager.GetInstance().GetCurrentIndexResolution() + 1) % resolutions.Length;
		bool fullscreen = Find<VD_GameWorldManager>().GetFullscreen();
		
		Click("SelectResolutionRight");
		// The label shows the chosen resolution before Apply; only Apply changes the screen size.
		Assert.Equal(resolutions[next].width + " x " + resolutions[next].height, TextOf("DisplayLabel"));
		Click("ApplyResolution");
		Assert.Equal(resolutions[next].width, Screen.width);
		Assert.Equal(resolutions[next].height, Screen.height);
		Click("Fullscreen");
		Assert.Equal(!fullscreen, Find<VD_GameWorldManager>().GetFullscreen());
		// Escape leads back to the settings menu, and the profile then holds the width and
		// fullscreen values.
		Press(KeyCode.Escape);
		
		Assert.Equal(GameState.SettingsMenu, State);
		string saved = File.ReadAllText(SaveFile("profile0.xml"));
		Assert.Contains("<width>" + resolutions[next].width + "</width>", saved);
		Assert.Contains("<fullscreen>" + !fullscreen + "</fullscreen>", saved);
	}
	
	[Fact]
	public void ChangeTheLanguageFromTheSettings() {
		OpenWithProfile(MainMenu, Settings, LanguageSelector);
		Click("SettingsButton");
		// The flag is checked by its mesh name, which follows the selected language.
		Assert.Equal("englishFlag", GameObject.Find("LanguageFlag").GetComponent<MeshFilter>().sharedMesh.name);
		
		Click("SelectLanguageButton");
		Assert.Equal(GameState.SelectLanguage, State);
		Assert.True(Shown("LanguageSelectorBackToSettings"));
		// The focus starts on the current language.
		Assert.Equal("LanguageButtonEnglish", Focus);
		Click("LanguageButtonFrench");
		
		Assert.Equal(GameState.SettingsMenu, State);
		Assert.Equal(Language.French, TextManager.GetSelectedLanguage());
		Assert.Equal("frenchFlag", GameObject.Find("LanguageFlag").GetComponent<MeshFilter>().sharedMesh.name);
		Click("SettingsBackToMainMenu");
		// The restart keeps French.
		Restart(GameState.MainMenu, MainMenu);
		Assert.Equal(Language.French, TextManager.GetSelectedLanguage());
	}
	
	[Fact]
	public void OldSongsOnceUnlockedReplayTheSongWithoutHD() {
		Boot(true);
		SaveProfile(0, "Ana", 601);
		// The old songs are unlocked and their entry is marked unviewed, which lights the settings
		// button's NewContent mark.
		ProfileManager.SetUnlockedOldSongs();
		ProfileManager.SetUnviewedSettings(SettingsUnviewedElements.HasViewedOldSongs);
		Show(GameState.MainMenu, MainMenu, Settings);
		Assert.True(GameObject.Find("SettingsButton").transform.FindChild("NewContent").renderer.enabled);
		// The HD song is playing before the switch.
		Assert.Equal("SongMenuHD(Clone)", Find<VD_Song>().name);
		
		Click("SettingsButton");
		Assert.True(Shown("OldSongs"));
		// Picking the old songs swaps in the non-HD song and clears the unviewed mark; NewSongs
		// swaps the HD song back.
		Click("OldSongs");
		
		Assert.False(ProfileManager.GetNewSongs());
		Assert.Equal("SongMenu(Clone)", Find<VD_Song>().name);
		Assert.False(ProfileManager.UnviewedSettingsHappened(SettingsUnviewedElements.HasViewedOldSongs));
		Click("NewSongs");
		Assert.True(ProfileManager.GetNewSongs());
		Assert.Equal("SongMenuHD(Clone)", Find<VD_Song>().name);
	}
	
	[Fact]
	public void AchievementsScreenShowsFourAPageLockedOrNotAndTurnsPages() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		// Only chapter 2 is unlocked, so slot 1 shows the locked chapter 1 icon and slot 2 the
		// unlocked icon and background.
		ProfileManager.SetGameEventHappened(GameEvent.UnlockAchievement_CHAPTER_2_NORMAL);
		Show(GameState.MainMenu, MainMenu, MenuScene.Achievements);
		
		Click("AchievementsButton");
		Assert.Equal(GameState.Achievements, State);
		Assert.Equal("Chapter 1 normal", TextOf("AchievementSlot1_Title"));
		Assert.Equal("locked_CHAPTER_1_NORMAL", GameObject.Find("AchievementSlot1_Icon").GetComponent<MeshFilter>().sharedMesh.name);
		Assert.Equal("unlocked_CHAPTER_2_NORMAL", GameObject.Find("AchievementSlot2_Icon").GetComponent<MeshFilter>().sharedMesh.name);
		Assert.Equal("unLockedAchievementBackground", GameObject.Find("AchievementSlot2_Background").GetComponent<MeshFilter>().sharedMesh.name);
		Assert.False(Shown("PreviousPageButton"));
		
		// The next page starts at chapter 5, four slots past chapter 1, and brings up the previous
		// page button.
		Click("NextPageButton");
		Assert.Equal("Chapter 5 normal", TextOf("AchievementSlot1_Title"));
		Assert.True(Shown("PreviousPageButton"));
		Press(KeyCode.Escape);
		Assert.Equal(GameState.MainMenu, State);
		Assert.False(Shown("AchievementSlot1_Title"));
	}
	
	[Fact]
	public void ArtGalleryLoadsItsSceneShowsUnlockedImagesAndGoesBack() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		// Image 01 is unlocked and not yet viewed; the gallery scene must be registered before its
		// button can load it.
		ProfileManager.SetUnlockedArtGalleryHappened(UnlockedArtGallery.HasUnlockedPage0Image01);
		ProfileManager.SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents.HasUnViewedPage0Image01);
		RegisterArtGallery();
		Show(GameState.MainMenu, MainMenu);
		
		Click("ArtgalleryButton");
		GameFixture.Frames(100);
		WaitForInput();
		Assert.Equal("ArtGallery", Application.loadedLevelName);
		Assert.Equal(GameState.ArtGallery, State);
		Assert.True(Shown("Page0Image5"));
		// A locked image's label reads Locked.
		Assert.Equal("Locked", TextOf("Page0Image5"));
		Assert.Equal("Page0Image1", Focus);
		// Opening the gallery clears the unviewed mark of the focused image.
		Assert.False(ProfileManager.UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents.HasUnViewedPage0Image01));
		Assert.Equal("Page0Image1Low", GameObject.Find("ImageLow").GetComponent<MeshFilter>().sharedMesh.name);
		// The small image opens the large one, and a click on the large one closes it.
		Click("ImageLow");
		Assert.True(Shown("ImageHigh"));
		Assert.Equal("Page0Image1High", GameObject.Find("ImageHigh").GetComponent<MeshFilter>().sharedMesh.name);
		Click("ImageHigh");
		Assert.False(Shown("ImageHigh"));
		
		Press(KeyCode.Escape);
		GameFixture.Frames(100);
		WaitForInput();
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, State);
	}
	
	[Fact]
	public void ExtrasShowTheUnlockedMinigamesTheirRecordsAndLoadOne() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		ProfileManager.SetUnlockedMinigameHappened(UnlockedMinigames.HasUnlockedMinigame1);
		ProfileManager.SetUnlockedMinigameHappened(UnlockedMinigames.HasUnlockedMinigame2);
		ProfileManager.SetUnviewedMinigame(ExtrasUnviewedMinigameEvents.HasUnViewedMinigame2);
		ProfileManager.SetMinigameTrophy("Crawlaggar", "plata");
		ProfileManager.SetMinigamePoints("Vaccumore", 12345);
		// No main menu button leads to the arcade: "Menu" loads in ExtrasMenu, as it does back from a minigame.
		Show(GameState.ExtrasMenu, MainMenu, Extras);
		
		Assert.Equal(GameState.ExtrasMenu, State);
		Assert.True(Shown("ArcadeMachine"));
		Assert.Equal("Crawlaggar", Focus);
		// Only a minigame with a trophy shows one, and only one not yet viewed shows the
		// NewContent mark.
		Assert.True(GameObject.Find("CrawlaggarTrophy").renderer.enabled);
		Assert.True(GameObject.Find("Vaccumore").transform.FindChild("NewContent").renderer.enabled);
		// A minigame not unlocked stays on the screen but cannot be touched.
		Assert.False(GameObject.Find("Klimeth").GetComponent<VD_HudElement>().isTouchable);
		Press(KeyCode.DownArrow);
		Assert.Equal("Vaccumore", Focus);
		// The record is shown with a dot between thousands: 12345 becomes 12.345.
		Assert.Equal("12.345", TextOf("RecordPoints"));
		Assert.Equal("VaccumoreMesh", GameObject.Find("ArcadeMachine").GetComponent<MeshFilter>().sharedMesh.name);
		
		// Return loads the focused minigame and clears its unviewed mark.
		Press(KeyCode.Return);
		GameFixture.Frames(120);
		Assert.Equal("Vaccumore", Application.loadedLevelName);
		Assert.False(ProfileManager.UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents.HasUnViewedMinigame2));
	}
	
	[Fact]
	public void QuitButtonQuitsTheGame() {
		OpenWithProfile(MainMenu);
		
		Click("QuitGameButton");
		
		// Quit sets the Quit state and also asks the engine host to quit.
		Assert.Equal(GameState.Quit, State);
		Assert.True(EngineHost.QuitRequested);
	}
}
