/*
 * Player-level xUnit tests of the menu's start, profile, language, level select and settings
 * rules, each run against a fresh engine. Each test boots with MenuScene helpers, saves any
 * profiles it needs, and only then loads "Menu" with the screens it uses. From there it acts
 * through clicks, key presses and typed text, and checks the menu state, the save files and the
 * managers' answers. Restart boots again on the same save folder, so files written or damaged
 * earlier are what the new run reads.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static MenuScene;

/// <summary>
/// The rules and error paths that the start, profile, language, menu and settings jobs rest on.
/// </summary>
public class MenuRuleTests {
	
	/// <summary>
	/// The manager is looked up on every access, so after a Boot or Restart these properties return
	/// the new run's managers.
	/// </summary>
	static VD_ProfileManager ProfileManager { get { return Find<VD_ProfileManager>(); } }
	static VD_GameWorldManager GameWorldManager { get { return Find<VD_GameWorldManager>(); } }
	
	[Fact]
	public void ProfileNameEntryRefusesAnEmptyNameCutsALongOneAndEscCancels() {
		Boot(true);
		// Slot 0 becomes the selected profile, which leaves slot 1 empty, so clicking Profile1
		// opens the name entry.
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, MainMenu, Profiles);
		Click("SelectProfileButton");
		Click("Profile1");
		Assert.Equal(GameState.KeyboardInputProfileName, State);
		
		// Return with nothing typed keeps the name entry open, because an empty name is refused.
		Press(KeyCode.Return);
		Assert.Equal(GameState.KeyboardInputProfileName, State);
		// Of the thirteen characters typed, only the first ten, "Bartolomeu", are shown.
		Type("Bartolomeu123");
		Assert.Equal("Bartolomeu", TextOf("ProfileToInputName"));
		Press(KeyCode.Backspace);
		// One more frame lets the shortened name reach the shown text.
		GameFixture.Frames(1);
		Assert.Equal("Bartolome", TextOf("ProfileToInputName"));
		Press(KeyCode.Escape);
		
		// Esc drops the typed name: no file is written for slot 1, it stays empty, and slot 0 is
		// still selected.
		Assert.Equal(GameState.SelectProfileMenu, State);
		Assert.False(File.Exists(SaveFile("profile1.xml")));
		Assert.True(ProfileManager.IsProfileEmpty(1));
		Assert.Equal(0, ProfileManager.GetSelectedProfileNumber());
	}
	
	[Fact]
	public void ACorruptedProfileCannotBeLoadedOrPlayedButCanBeDeleted() {
		Boot(true);
		SaveProfile(1, "Bea", 0);
		SaveProfile(0, "Ana", 0);
		// The cut-off XML makes profile1 unreadable when the profile screen reads it.
		File.WriteAllText(SaveFile("profile1.xml"), "<?xml version=\"1.0\"?><profile><name>Be");
		Show(GameState.MainMenu, MainMenu, Profiles);
		Click("SelectProfileButton");
		
		Assert.Equal("ERROR: CORRUPTED FILE", TextOf("Profile1"));
		Click("Profile1");
		// A corrupted slot can't be selected, so the state and the selected slot stay unchanged.
		Assert.Equal(GameState.SelectProfileMenu, State);
		Assert.Equal(0, ProfileManager.GetSelectedProfileNumber());
		Click("DeleteProfileButton");
		Click("Profile1");
		Assert.Equal(GameState.DeleteProfileConfirmation, State);
		Click("DeleteProfileYes");
		Assert.False(File.Exists(SaveFile("profile1.xml")));
		Assert.False(ProfileManager.IsProfileCorrupted(1));
		
		// The selected profile corrupted: playing asks a name first, and its file is not written over.
		File.WriteAllText(SaveFile("profile0.xml"), "not a profile");
		// The restart makes the manager read the broken profile0 at start, so the selected profile
		// counts as corrupted.
		Restart(GameState.MainMenu, MainMenu, Profiles);
		Assert.True(ProfileManager.SelectedProfileIsEmptyOrCorrupted());
		// Saving over an unreadable profile leaves its text unchanged.
		ProfileManager.SaveGame();
		Assert.Equal("not a profile", File.ReadAllText(SaveFile("profile0.xml")));
		Click("PlayGameButton");
		Assert.Equal(GameState.KeyboardInputProfileNameFirstTime, State);
	}
	
	[Fact]
	public void PlayingAProfileThatHasNotStartedLoadsTheFirstLevelWithoutAskingAName() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, MainMenu, Profiles);
		
		// At level 0, Play stays on the main menu and records StartedGame, and after 120 frames
		// the first level has loaded.
		Click("PlayGameButton");
		Assert.Equal(GameState.MainMenu, State);
		Assert.True(ProfileManager.EventHappened(GameEvent.StartedGame));
		GameFixture.Frames(120);
		
		Assert.Equal("World00-Level01", Application.loadedLevelName);
	}
	
	[Fact]
	public void LevelsAndWorldsBeyondTheProfileLevelAreLocked() {
		Boot(true);
		// Level 103 is world 1, level 3, since each level button's number is world * 100 + its
		// place.
		SaveProfile(0, "Ana", 103);
		Show(GameState.MainMenu, MainMenu, LevelSelect);
		Click("PlayGameButton");
		Assert.Equal(GameState.SelectLevelMenuWorld01, State);
		// Focus opens on the level reached.
		Assert.Equal("World01-Level03", Focus);
		
		Assert.False(GameObject.Find("World01-Level04").GetComponent<VD_HudElement>().isTouchable);
		Assert.False(Shown("World01-World02Levels"));
		// Right can't move focus onto the locked level 4.
		Press(KeyCode.RightArrow);
		Assert.Equal("World01-Level03", Focus);
		// Clicking the locked level loads nothing: the menu, its state and the last level played
		// all stay the same.
		Click("World01-Level04");
		GameFixture.Frames(120);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld01, State);
		Assert.Equal(103, ProfileManager.GetSelectedProfileLastLevelPlayed());
		
		Press(KeyCode.Escape);
		Assert.Equal(GameState.MainMenu, State);
	}
	
	[Fact]
	public void TheMetaDataSurvivesAnUnreadableCopyButNotTheLossOfBoth() {
		// No language has been chosen yet, so picking German stores the choice in the metadata.
		Open(GameState.MainMenu, false, LanguageSelector, MainMenu);
		Click("LanguageButtonGerman");
		
		// With metadata1 unreadable, German is still loaded at restart, so the other copy is
		// enough.
		File.WriteAllText(SaveFile("metadata1.xml"), "<metadata><savecount>");
		Restart(GameState.MainMenu, LanguageSelector, MainMenu);
		Assert.Equal(GameState.MainMenu, State);
		Assert.Equal(Language.German, Find<VD_TextManager>().GetSelectedLanguage());
		
		// With both copies gone, the first-run language screen comes back.
		File.Delete(SaveFile("metadata0.xml"));
		File.Delete(SaveFile("metadata1.xml"));
		Restart(GameState.MainMenu, LanguageSelector, MainMenu);
		Assert.Equal(GameState.SelectLanguageFirstTime, State);
	}
	
	[Fact]
	public void EscGoesBackOneScreenAndQuitsFromTheMainMenu() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, MainMenu, Settings, Quality, LanguageSelector,
		               Profiles, MenuScene.Achievements);
		
		// Esc from the quality screen goes back to the settings and not to the main menu.
		Click("SettingsButton");
		Click("QualitySettingsButton");
		Press(KeyCode.Escape);
		Assert.Equal(GameState.SettingsMenu, State);
		Click("SelectLanguageButton");
		Press(KeyCode.Escape);
		Assert.Equal(GameState.SettingsMenu, State);
		Press(KeyCode.Escape);
		Assert.Equal(GameState.MainMenu, State);
		Click("SelectProfileButton");
		// Profile2 is empty, so clicking it opens the name entry, and Esc returns to profile
		// select.
		Click("Profile2");
		Press(KeyCode.Escape);
		Assert.Equal(GameState.SelectProfileMenu, State);
		Press(KeyCode.Escape);
		Assert.Equal(GameState.MainMenu, State);
		Click("AchievementsButton");
		Press(KeyCode.Escape);
		Assert.Equal(GameState.MainMenu, State);
		Assert.False(EngineHost.QuitRequested);
		
		// Only Esc on the main menu quits, and QuitRequested records that request.
		Press(KeyCode.Escape);
		Assert.Equal(GameState.Quit, State);
		Assert.True(EngineHost.QuitRequested);
	}
	
	[Fact]
	public void ASliderTakesTheArrowKeysOnceEnterIsPressedOnIt() {
		Open(GameState.MainMenu, true, MainMenu, Settings);
		Click("SettingsButton");
		VD_AudioManager audioManager = Find<VD_AudioManager>();
		float volume = audioManager.GetSongVolume();
		// Two Down presses move focus down the settings column to the music bar.
		Press(KeyCode.DownArrow, KeyCode.DownArrow);
		Assert.Equal("SettingsHudSlidingBarMusic", Focus);
		
		// Enter hands the arrows to the bar: two Rights add 0.04, so each step is 0.02, checked to
		// three decimals.
		Press(KeyCode.Return, KeyCode.RightArrow, KeyCode.RightArrow);
		Assert.Equal(volume + 0.04f, audioManager.GetSongVolume(), 3);
		Assert.Equal("SettingsHudSlidingBarMusic", Focus);
		Press(KeyCode.LeftArrow);
		Assert.Equal(volume + 0.02f, audioManager.GetSongVolume(), 3);
		// A second Enter gives the arrows back, so Down moves focus to the voice bar.
		Press(KeyCode.Return, KeyCode.DownArrow);
		Assert.Equal("SettingsHudSlidingBarVoice", Focus);
	}
	
	[Fact]
	public void AutoQualityTurnsTheOtherQualityTogglesOffUntilItIsTurnedOff() {
		Open(GameState.MainMenu, true, MainMenu, Settings, Quality);
		GameWorldManager.ActivateAutoQuality();
		
		// Too few frames a second: each five seconds it turns one more off, the painting textures, then HD, then VSync.
		GameFixture.Find<VD_GameCamera>().mFPSToChangeQuality = 1000;
		GameFixture.Frames(60 * 16);
		Assert.False(GameWorldManager.GetRenderToTexturePaintingsActive() || GameWorldManager.GetHDTexturesActive() || GameWorldManager.GetVSyncActive());
		// The HD value is kept so the clicks below can be compared with it.
		bool hd = GameWorldManager.GetHDTexturesActive();
		Click("SettingsButton");
		Click("QualitySettingsButton");
		VD_HDSettings hdToggle = GameObject.Find("HDTextures").GetComponent<VD_HDSettings>();
		
		// While auto quality is on, the HD and VSync toggles are disabled, and clicking HD changes
		// nothing.
		Assert.True(hdToggle.IsDisabled());
		Assert.True(GameObject.Find("VSync").GetComponent<VD_VSyncSettings>().IsDisabled());
		Click("HDTextures");
		Assert.Equal(hd, GameWorldManager.GetHDTexturesActive());
		
		// Turning auto quality off enables the toggles again, so the next click flips HD.
		Click("AutoQuality");
		Assert.False(GameWorldManager.GetAutoQualityActive());
		Assert.False(hdToggle.IsDisabled());
		Click("HDTextures");
		Assert.Equal(!hd, GameWorldManager.GetHDTexturesActive());
	}
	
	[Fact]
	public void TheChallengeModeButtonIsHiddenUntilUnlockedExceptForTheCheatName() {
		Boot(true);
		// At level 105 with this name, the challenge button and its background stay hidden.
		SaveProfile(0, "Ana", 105);
		Show(GameState.MainMenu, MainMenu, LevelSelect);
		Click("PlayGameButton");
		Assert.Equal(GameState.SelectLevelMenuWorld01, State);
		Assert.False(Shown("ChallengeModeButton"));
		Assert.False(GameObject.Find("Challenge-Background").renderer.enabled);
		
		Boot(true);
		SaveProfile(0, "LEscum", 105);
		ProfileManager.SetGameEventHappened(GameEvent.AutoActivateChallengeModeAnimationDone);
		// The event is saved so that the Menu load that follows sees it.
		ProfileManager.SaveGame();
		Show(GameState.MainMenu, MainMenu, LevelSelect);
		Click("PlayGameButton");
		Assert.True(Shown("ChallengeModeButton"));
		Click("ChallengeModeButton");
		Assert.True(GameWorldManager.IsChallengeModeActivated());
	}
	
	[Fact]
	public void TheInternetLanguageIsOfferedOnlyOnceUnlockedAndMarkedNewUntilTried() {
		Boot(true);
		SaveProfile(0, "Ana", 0);
		Show(GameState.MainMenu, MainMenu, Settings, LanguageSelector);
		Click("SettingsButton");
		Click("SelectLanguageButton");
		// Without the unlock, Russian is offered and the Internet language is not.
		Assert.True(Shown("LanguageButtonRussian"));
		Assert.False(Shown("LanguageButtonInternet"));
		
		Boot(true);
		SaveProfile(0, "Ana", 0);
		// The unlock is set both in the text manager and as a profile event, and the settings
		// button then shows its new-content mark.
		Find<VD_TextManager>().SetHasUnlockedInternetLanguage(true);
		ProfileManager.SetGameEventHappened(GameEvent.UnlockedInternetLanguage);
		Show(GameState.MainMenu, MainMenu, Settings, LanguageSelector);
		Assert.True(GameObject.Find("SettingsButton").transform.FindChild("NewContent").renderer.enabled);
		Click("SettingsButton");
		Click("SelectLanguageButton");
		Assert.True(Shown("LanguageButtonInternet"));
		Assert.True(GameObject.Find("LanguageButtonInternet").transform.FindChild("NewContent").renderer.enabled);
		// Choosing it selects the language and records TriedInternetLanguage, which clears the
		// mark once back on the main menu.
		Click("LanguageButtonInternet");
		
		Assert.Equal(Language.Internet, Find<VD_TextManager>().GetSelectedLanguage());
		Assert.True(ProfileManager.EventHappened(GameEvent.TriedInternetLanguage));
		Click("SettingsBackToMainMenu");
		Assert.False(GameObject.Find("SettingsButton").transform.FindChild("NewContent").renderer.enabled);
	}
}
