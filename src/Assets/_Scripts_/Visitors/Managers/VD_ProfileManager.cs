/*
 * Keeps three player profiles and a small metadata record as XML files in the persistent data
 * folder. Profiles are read from disk the first time a slot is asked for and cached in the
 * profiles array until deleted or unloaded; the selected profile's settings are handed to the
 * text, audio, input, HUD, brush and game world managers, and taken back from them before each
 * save. The metadata holds what is shared by all profiles (selected slot, language, unlocks, rate
 * prompt) and is written to two files in turn; at start both are read and the one with the higher
 * save count wins. Initialize must run first, since it finds the managers and creates the array.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Xml;

public class VD_ProfileManager : VD_Manager {

	/// <summary>
	/// Saved in the metadata rather than in a profile, so it is shared by every profile.
	/// </summary>
	public bool hasSelectedDefaultLanguage;

	public int maxProfileNameCharacters = 10;

	// A profile with this name sees the challenge mode without having unlocked it
	public string unlockAllLevelsCode = "LEscum";

	/// <summary>
	/// Size of profiles and the range of slot numbers, 0 to 2; the files are named from the slot,
	/// profile0.xml to profile2.xml.
	/// </summary>
	private const int numberOfProfiles = 3;

	// A slot is null while its profile is not loaded
	private VD_Profile[] profiles;
	/// <summary>
	/// Index of the active slot in profiles; every method without a slot argument works on this
	/// one.
	/// </summary>
	private int selectedProfile;
	/// <summary>
	/// Kept only in the metadata, not in a profile.
	/// </summary>
	private bool unlockedOldSongs;

	// The meta data is written in turns to two files, so a whole copy is always left
	private int metaSaveCount;
	/// <summary>
	/// Slot the next argument-less SaveMetaProfileData writes to: the file other than the one last
	/// written or the newest one read. Example: if metadata1.xml was the newest at start, this is
	/// 0, so the older copy is overwritten first.
	/// </summary>
	private int nextMetaSlot;

	private VD_GameWorldManager gameWorldManager;
	private VD_TextManager textManager;
	private VD_AudioManager audioManager;
	private VD_InputManager inputManager;
	private VD_HudManager hudManager;
	private VD_BrushManager brushManager;

	//--------------------------------------------------
	public override void Initialize()
	{
		base.Initialize();

		// Each manager is looked up by type in the scene; the metadata and profile loads below
		// call into them, so they are needed before those lines run.
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;

		// Every slot starts null, meaning not read from disk yet.
		profiles = new VD_Profile[numberOfProfiles];
		selectedProfile = 0;
		hasSelectedDefaultLanguage = false;
		unlockedOldSongs = false;
		// -1 lets the first readable copy win even if it was saved with count 0; with no copy at
		// all, the defaults set here stay and the first save writes metadata0.xml with count 0.
		metaSaveCount = -1;
		nextMetaSlot = 0;

		// Both copies are read and LoadMetaProfileData keeps the one with the higher count.
		// Example: counts 7 in slot 0 and 8 in slot 1 keep slot 1's values and set nextMetaSlot to
		// 0.
		LoadMetaProfileData(0);
		LoadMetaProfileData(1);

		// selectedProfile may have just been changed by the metadata; its settings reach the
		// managers only if that profile is neither empty nor corrupted.
		LoadProfile(selectedProfile, true);
		// Gives the profile's play time and challenge mode to the game world manager without
		// writing the metadata back.
		SetSelectedProfile(selectedProfile, false);
	}
	//--------------------------------------------------
	public void Update()
	{
		if (!canStartUpdating)
		{
			return;
		}

		// Copies the game clock into the selected profile every frame, so the cached value stays
		// current; it reaches disk only when a profile write happens.
		GetSelectedProfile().timePlayed = gameWorldManager.GetTimePlayed();
	}

	/*FILES*/
	//--------------------------------------------------
	private string GetDocumentPath(string filename)
	{
		// Every file sits directly in Unity's persistent data folder, e.g. profile1.xml or
		// metadata0.xml.
		return Application.persistentDataPath + "/" + filename;
	}
	//--------------------------------------------------
	private string GetProfileDocumentPath(int profileSlotNumber)
	{
		return GetDocumentPath("profile" + profileSlotNumber + ".xml");
	}
	//--------------------------------------------------
	private string GetMetaDocumentPath(int metaSlot)
	{
		return GetDocumentPath("metadata" + metaSlot + ".xml");
	}
	//--------------------------------------------------
	private XmlTextWriter StartXmlDocument(string path, string rootElement)
	{
		// Creating the writer opens the file at path and replaces whatever was there; the writer
		// must be finished with EndXmlDocument to close it.
		XmlTextWriter xmlWriter = new XmlTextWriter(path, Encoding.UTF8);
		xmlWriter.Formatting = Formatting.Indented;
		xmlWriter.WriteStartDocument();
		xmlWriter.WriteStartElement(rootElement);
		return xmlWriter;
	}
	//--------------------------------------------------
	private void EndXmlDocument(XmlTextWriter xmlWriter)
	{
		// Closes the root element opened by StartXmlDocument, then the writer, so the file is
		// flushed and released.
		xmlWriter.WriteEndElement();
		xmlWriter.WriteEndDocument();
		xmlWriter.Close();
	}

	/*META DATA*/
	//--------------------------------------------------
	public void SaveMetaProfileData()
	{
		// Writes to nextMetaSlot, which the overload below flips, so plain calls go 0, 1, 0, ...
		// from wherever the last load or save left off.
		SaveMetaProfileData(nextMetaSlot);
	}
	//--------------------------------------------------
	public void SaveMetaProfileData(int metaSlot)
	{
		// The count goes up before writing, so the file written now holds a higher count than the
		// other copy and wins at the next start. Example: slot 0 holds 4 and slot 1 holds 5; the
		// next save writes 6 to slot 0.
		metaSaveCount++;
		// Flipped from the slot actually written, so a call with an explicit slot also sends the
		// next plain call to the other file.
		nextMetaSlot = 1 - metaSlot;

		// Each value is written with ToString and read back with Parse in LoadMetaProfileData, so
		// element names and formats must stay matched between the two.
		XmlTextWriter xmlWriter = StartXmlDocument(GetMetaDocumentPath(metaSlot), "metadata");
		xmlWriter.WriteElementString("savecount", metaSaveCount.ToString());
		xmlWriter.WriteElementString("selectedprofile", selectedProfile.ToString());
		xmlWriter.WriteElementString("hasselecteddefaultlanguage", hasSelectedDefaultLanguage.ToString());
		xmlWriter.WriteElementString("language", textManager.GetSelectedLanguage().ToString());
		xmlWriter.WriteElementString("unlockedoldsongs", unlockedOldSongs.ToString());
		xmlWriter.WriteElementString("unlockedinternetlanguage", textManager.HasUnlockedInternetLanguage().ToString());
		xmlWriter.WriteElementString("promptedrateapplication", gameWorldManager.GetHasPromptedRateApplication().ToString());
		EndXmlDocument(xmlWriter);
	}
	//--------------------------------------------------
	// Keeps the newest copy; a missing or unreadable copy is left aside
	private void LoadMetaProfileData(int metaSlot)
	{
		string path = GetMetaDocumentPath(metaSlot);
		if (!File.Exists(path))
		{
			return;
		}

		int saveCount, profile;
		bool selectedLanguage, oldSongs, internetLanguage, promptedRateApplication;
		Language language;
		// Every field is parsed into locals first, so a copy that fails partway changes nothing
		// here.
		try
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(path);
			XmlElement meta = xmlDocument.DocumentElement;
			// meta[...] returns null for a missing element, so InnerText throws and ends in the
			// catch just like a bad value.
			saveCount = int.Parse(meta["savecount"].InnerText);
			profile = int.Parse(meta["selectedprofile"].InnerText);
			selectedLanguage = bool.Parse(meta["hasselecteddefaultlanguage"].InnerText);
			language = (Language)Enum.Parse(typeof(Language), meta["language"].InnerText);
			oldSongs = bool.Parse(meta["unlockedoldsongs"].InnerText);
			internetLanguage = bool.Parse(meta["unlockedinternetlanguage"].InnerText);
			promptedRateApplication = bool.Parse(meta["promptedrateapplication"].InnerText);
		}
		catch (Exception)
		{
			return;
		}

		// Strictly greater, so on equal counts the copy read first, slot 0, is kept.
		if (saveCount > metaSaveCount)
		{
			metaSaveCount = saveCount;
			// The next save goes to the other file, overwriting the older copy and leaving this
			// newest one intact.
			nextMetaSlot = 1 - metaSlot;
			selectedProfile = profile;
			hasSelectedDefaultLanguage = selectedLanguage;
			unlockedOldSongs = oldSongs;
			// Language and rate-prompt state go straight to their managers instead of being kept
			// in this class.
			textManager.SetHasUnlockedInternetLanguage(internetLanguage);
			textManager.SetSelectedLanguage(language);
			gameWorldManager.SetHasPromptedRateApplication(promptedRateApplication);
		}
	}

	/*PROFILES*/
	//--------------------------------------------------
	private VD_Profile NewProfile(bool hasSeenInternetLanguage)
	{
		// A profile with default values and the brush manager's default color;
		// hasSeenInternetLanguage is passed on to VD_Profile.Reset.
		VD_Profile profile = new VD_Profile();
		profile.Initialize();
		profile.Reset(brushManager.defaultBrushColor, hasSeenInternetLanguage);
		return profile;
	}
	//--------------------------------------------------
	// No file: empty profile. A file that cannot be read: corrupted profile
	private VD_Profile ReadProfile(int profileSlotNumber)
	{
		// Defaults are set first, so any element missing from the file keeps its default value.
		VD_Profile profile = NewProfile(false);
		string path = GetProfileDocumentPath(profileSlotNumber);
		if (File.Exists(path))
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(path);
				// Each child of the root is handled by its name; names ReadProfileElement does not
				// know are skipped, and repeated names such as event are passed in one call each.
				foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
				{
					ReadProfileElement(profile, node.Name, node.InnerText);
				}
				// Reached only if every element parsed.
				profile.isEmpty = false;
			}
			catch (Exception)
			{
				// Starts again from defaults so no half-read values remain; with isCorrupted set,
				// SaveGame will not write this slot and LoadProfile will not apply its settings,
				// so the unreadable file is left on disk as it was.
				profile = NewProfile(false);
				profile.isEmpty = false;
				profile.isCorrupted = true;
			}
		}
		return profile;
	}
	//--------------------------------------------------
	// Reads back what VD_Profile.SaveProfileStuff writes
	private void ReadProfileElement(VD_Profile profile, string element, string value)
	{
		// Any Parse failure throws out to the catch in ReadProfile and the whole profile is
		// treated as corrupted.
		switch (element)
		{
		case "name": profile.name = value; break;
		// Enum values are matched by the names ToString wrote, so a renamed enum member makes an
		// older file unreadable.
		case "language": profile.selectedLanguage = (Language)Enum.Parse(typeof(Language), value); break;
		case "newsongs": profile.newSongs = bool.Parse(value); break;
		case "hudmode": profile.hudMode = (HudMode)Enum.Parse(typeof(HudMode), value); break;
		case "songvolume": profile.songVolume = float.Parse(value); break;
		case "mouse_sensibility": profile.mouseSensibility = float.Parse(value); break;
		case "fxvolume": profile.fxVolume = float.Parse(value); break;
		case "voicevolume": profile.voiceVolume = float.Parse(value); break;
		case "level": profile.level = int.Parse(value); break;
		case "lastlevelplayed": profile.lastLevelPlayed = int.Parse(value); break;
		case "challengemodeactivated": profile.challengeModeActivated = bool.Parse(value); break;
		case "timeplayed": profile.timePlayed = float.Parse(value); break;
		case "selectedbrushmanagercolor": profile.selectedBrushManagerColor = (TerrainColor)Enum.Parse(typeof(TerrainColor), value); break;
		// Stored as float and truncated to int when handed to the configuration manager in
		// SetLiveSettings.
		case "width": profile.lWidth = float.Parse(value); break;
		case "height": profile.lHeight = float.Parse(value); break;
		case "fullscreen": profile.fullscreen = bool.Parse(value); break;
		case "autoquality": profile.autoquality = bool.Parse(value); break;
		case "postprocessing": profile.postprocessing = bool.Parse(value); break;
		case "hdtextures": profile.hdtextures = bool.Parse(value); break;
		case "vsync": profile.vsync = bool.Parse(value); break;
		// This and the elements below may appear many times in one file; each element records one
		// value in the profile.
		case "event": profile.SetGameEventHappened((GameEvent)Enum.Parse(typeof(GameEvent), value)); break;
		case "challengelevelcleared": profile.SetClearedLevelInChallengeMode(int.Parse(value)); break;
		case "unlocked_minigame": profile.SetUnlockedMinigameHappened((UnlockedMinigames)Enum.Parse(typeof(UnlockedMinigames), value)); break;
		case "unlocked_artgallery": profile.SetUnlockedArtGalleryHappened((UnlockedArtGallery)Enum.Parse(typeof(UnlockedArtGallery), value)); break;
		case "unviewed_minigame": profile.SetUnviewedMinigame((ExtrasUnviewedMinigameEvents)Enum.Parse(typeof(ExtrasUnviewedMinigameEvents), value)); break;
		case "unviewed_artgallery": profile.SetUnviewedArtGallery((ExtrasUnviewedArtGalleryEvents)Enum.Parse(typeof(ExtrasUnviewedArtGalleryEvents), value)); break;
		case "unviewed_settings": profile.SetUnviewedSettings((SettingsUnviewedElements)Enum.Parse(typeof(SettingsUnviewedElements), value)); break;
		// Points are parsed as int; trophies are kept as the raw string from the file.
		case "crawlaggar": profile.CrawlaggarPoints = int.Parse(value); break;
		case "crawlaggarTrophy": profile.CrawlaggarTrophy = value; break;
		case "vaccumore": profile.VaccumorePoints = int.Parse(value); break;
		case "vaccumoreTrophy": profile.VaccumoreTrophy = value; break;
		case "shyphonith": profile.ShyphonithPoints = int.Parse(value); break;
		case "shyphonithTrophy": profile.ShyphonithTrophy = value; break;
		case "klimeth": profile.KlimethPoints = int.Parse(value); break;
		case "klimethTrophy": profile.KlimethTrophy = value; break;
		case "custodiss": profile.CustodissPoints = int.Parse(value); break;
		case "custodissTrophy": profile.CustodissTrophy = value; break;
		}
	}
	//--------------------------------------------------
	private void WriteProfile(int profileSlotNumber)
	{
		// Overwrites the slot's file with what the profile writes; the profile must already be in
		// profiles, which SaveGame and CreateProfile ensure before calling.
		XmlTextWriter xmlWriter = StartXmlDocument(GetProfileDocumentPath(profileSlotNumber), "profile");
		profiles[profileSlotNumber].SaveProfileStuff(xmlWriter, gameWorldManager);
		EndXmlDocument(xmlWriter);
	}
	//--------------------------------------------------
	// Takes the settings the player is using now
	private void GetLiveSettings(VD_Profile profile)
	{
		VD_ConfigurationManager _cManager = VD_ConfigurationManager.GetInstance();

		// Takes each setting's current value from its manager; the reverse of SetLiveSettings,
		// except newSongs, which is kept only on the profile.
		profile.selectedLanguage = textManager.GetSelectedLanguage();
		profile.hudMode = hudManager.GetHudMode();
		profile.songVolume = audioManager.GetSongVolume();
		profile.fxVolume = audioManager.GetFXVolume();
		profile.voiceVolume = audioManager.GetVoiceVolume();
		profile.mouseSensibility = inputManager.GetMouseSpeed();
		profile.selectedBrushManagerColor = brushManager.GetSelectedBrushTerrainColor();
		profile.lWidth = _cManager.GetScreenWidth();
		profile.lHeight = _cManager.GetScreenHeight();
		profile.fullscreen = gameWorldManager.GetFullscreen();
		profile.autoquality = gameWorldManager.GetAutoQualityActive();
		profile.postprocessing = gameWorldManager.GetRenderToTexturePaintingsActive();
		profile.hdtextures = gameWorldManager.GetHDTexturesActive();
		profile.vsync = gameWorldManager.GetVSyncActive();
	}
	//--------------------------------------------------
	// Gives the profile settings to the managers that use them
	private void SetLiveSettings(VD_Profile profile)
	{
		textManager.SetSelectedLanguage(profile.selectedLanguage);
		hudManager.SetHudMode(profile.hudMode);
		audioManager.SetSongVolume(profile.songVolume);
		audioManager.SetFXVolume(profile.fxVolume);
		audioManager.SetVoiceVolume(profile.voiceVolume);
		audioManager.SetNewSongs(profile.newSongs);
		inputManager.SetMouseSpeed(profile.mouseSensibility);
		brushManager.SetSelectedBrushColor(profile.selectedBrushManagerColor);

		// Width and height are truncated to int; fullscreen is passed both here and to the game
		// world manager on the next line.
		VD_ConfigurationManager.GetInstance().Initialize((int)profile.lWidth, (int)profile.lHeight, profile.fullscreen);
		// Each option is switched explicitly one way or the other, so nothing from the profile
		// applied before carries over.
		if (profile.fullscreen) gameWorldManager.ActivateFullscreen(); else gameWorldManager.DeactivateFullscreen();
		if (profile.autoquality) gameWorldManager.ActivateAutoQuality(); else gameWorldManager.DeactivateAutoQuality();
		if (profile.postprocessing) gameWorldManager.ActivateRenderToTexturePaintings(); else gameWorldManager.DeactivateRenderToTexturePaintings();
		if (profile.hdtextures) gameWorldManager.ActivateHDTextures(); else gameWorldManager.DeactivateHDTextures();
		if (profile.vsync) gameWorldManager.ActivateVSync(); else gameWorldManager.DeactivateVSync();
	}
	//--------------------------------------------------
	private VD_Profile GetProfile(int profileSlotNumber)
	{
		// The first access to a slot reads its file; later ones reuse the cached object until
		// DeleteProfile or UnloadAllProfilesExceptSelected clears it. A slot outside 0 to 2 throws
		// from the array index.
		if (profiles[profileSlotNumber] == null)
		{
			profiles[profileSlotNumber] = ReadProfile(profileSlotNumber);
		}
		return profiles[profileSlotNumber];
	}
	//--------------------------------------------------
	private VD_Profile GetSelectedProfile()
	{
		return GetProfile(selectedProfile);
	}
	//--------------------------------------------------
	public void SaveGame()
	{
		// Empty and corrupted profiles are never written, so a corrupted file stays on disk
		// unchanged.
		VD_Profile profile = GetSelectedProfile();
		if (!profile.isEmpty && !profile.isCorrupted)
		{
			// Settings, challenge mode and play time are taken right before writing, so the file
			// matches what the player has now.
			GetLiveSettings(profile);
			profile.challengeModeActivated = gameWorldManager.IsChallengeModeActivated();
			profile.timePlayed = gameWorldManager.GetTimePlayed();
			WriteProfile(selectedProfile);
		}
	}
	//--------------------------------------------------
	// The new profile starts with the settings in use
	public void CreateProfile(string profileName, int profileSlotNumber)
	{
		VD_Profile profile = NewProfile(textManager.HasUnlockedInternetLanguage());
		profile.name = profileName;
		profile.isEmpty = false;
		GetLiveSettings(profile);
		// Replaces any cached profile in the slot and writes its file at once; the slot is not
		// selected by this call.
		profiles[profileSlotNumber] = profile;
		WriteProfile(profileSlotNumber);
	}
	//--------------------------------------------------
	// setSettings: the managers take the settings of the profile
	public void LoadProfile(int profileSlotNumber, bool setSettings)
	{
		VD_Profile profile = GetProfile(profileSlotNumber);
		// With setSettings false the profile is only read into the cache.
		if (setSettings && !profile.isEmpty && !profile.isCorrupted)
		{
			SetLiveSettings(profile);
		}
	}
	//--------------------------------------------------
	public void DeleteProfile(int profileSlotNumber)
	{
		// Removes the file and the cached object; the next access finds no file and gets an empty
		// profile.
		File.Delete(GetProfileDocumentPath(profileSlotNumber));
		profiles[profileSlotNumber] = null;
	}
	//--------------------------------------------------
	public void UnloadAllProfilesExceptSelected()
	{
		// The selected slot stays cached; the others are read again on next access.
		for (int i = 0; i < numberOfProfiles; ++i)
		{
			if (i != selectedProfile)
			{
				profiles[i] = null;
			}
		}
	}
	//--------------------------------------------------
	public void SetSelectedProfile(int profileSlotNumber, bool saveMetaData)
	{
		// The slot is not checked here; the profile is read on demand by GetSelectedProfile.
		selectedProfile = profileSlotNumber;

		VD_Profile profile = GetSelectedProfile();
		// The game clock and challenge mode switch to the new profile's values, so play time
		// counts on from what it saved.
		gameWorldManager.SetTimePlayed(profile.timePlayed);
		gameWorldManager.SetChallengeModeActivated(profile.challengeModeActivated);

		// Passed as false from Initialize, where the slot has just come from the metadata.
		if (saveMetaData)
		{
			SaveMetaProfileData();
		}
	}
	//--------------------------------------------------
	public int GetSelectedProfileNumber()
	{
		return selectedProfile;
	}
	//--------------------------------------------------
	public bool IsProfileEmpty(int profileSlotNumber)
	{
		return GetProfile(profileSlotNumber).isEmpty;
	}
	//--------------------------------------------------
	public bool IsProfileCorrupted(int profileSlotNumber)
	{
		return GetProfile(profileSlotNumber).isCorrupted;
	}
	//--------------------------------------------------
	public bool SelectedProfileIsEmptyOrCorrupted()
	{
		// Either check reads the slot from disk if it is not cached yet.
		return IsProfileEmpty(selectedProfile) || IsProfileCorrupted(selectedProfile);
	}
	//--------------------------------------------------
	public bool AllProfilesAreEmptyOrCorrupted()
	{
		// Reads every slot to check it; also returns true when none of the three files exists.
		for (int i = 0; i < numberOfProfiles; ++i)
		{
			if (!IsProfileEmpty(i) && !IsProfileCorrupted(i))
			{
				return false;
			}
		}
		return true;
	}
	//--------------------------------------------------
	public string GetProfileName(int profileSlotNumber)
	{
		return GetProfile(profileSlotNumber).name;
	}
	//--------------------------------------------------
	public string GetCurrentProfileName()
	{
		return GetSelectedProfile().name;
	}
	//--------------------------------------------------
	public bool IsLEscum()
	{
		// CompareTo returns 0 only when the name equals unlockAllLevelsCode under the current
		// culture's comparison.
		return GetCurrentProfileName().CompareTo(unlockAllLevelsCode) == 0;
	}
	//--------------------------------------------------
	public int GetProfileLevel(int profileSlotNumber)
	{
		return GetProfile(profileSlotNumber).level;
	}
	//--------------------------------------------------
	public int GetSelectedProfileLevel()
	{
		return GetSelectedProfile().level;
	}
	//--------------------------------------------------
	public int GetSelectedProfileLastLevelPlayed()
	{
		return GetSelectedProfile().lastLevelPlayed;
	}
	//--------------------------------------------------
	// The profile keeps the highest level reached; setLastLevelPlayed is false when a level is cleared
	// in challenge mode, so the level select goes back to the level that was played
	public void UpdateSelectedProfileLevel(int level, bool setLastLevelPlayed)
	{
		VD_Profile profile = GetSelectedProfile();
		// Example: with profile.level 5, a call with level 3 and setLastLevelPlayed true keeps
		// level 5 and sets lastLevelPlayed to 3.
		if (level > profile.level)
		{
			profile.level = level;
		}
		if (setLastLevelPlayed)
		{
			profile.lastLevelPlayed = level;
		}
		// Saved at once; nothing is written if the profile is empty or corrupted.
		SaveGame();
	}
	//--------------------------------------------------
	// A color taken in a level that was left before clearing it is given back to its flower;
	// the color of every cleared color tutorial is kept
	public void CheckColorEventsClearedLevelsAndGetColors()
	{
		VD_Profile profile = GetSelectedProfile();

		// Each get-color event is set when its tutorial level was cleared and removed otherwise,
		// so the flags are rebuilt from the cleared-level events. Blue comes first because the
		// eraser line below reads GetBlueColor as just rebuilt.
		CheckColorEvent(profile, profile.EventHappened(GameEvent.ClearedLevelWithBlueTutorial), GameEvent.GetBlueColor);
		CheckColorEvent(profile, profile.EventHappened(GameEvent.ClearedLevelWithGreenTutorial), GameEvent.GetGreenColor);
		CheckColorEvent(profile, profile.EventHappened(GameEvent.ClearedLevelWithYellowTutorial), GameEvent.GetYellowColor);
		CheckColorEvent(profile, profile.EventHappened(GameEvent.ClearedLevelWithRedTutorial), GameEvent.GetRedColor);
		CheckColorEvent(profile, profile.EventHappened(GameEvent.ClearedLevelWithBrownTutorial), GameEvent.GetBrownColor);
		// The eraser comes with the blue color
		CheckColorEvent(profile, profile.EventHappened(GameEvent.ClearedLevelWithEraserTutorial) || profile.EventHappened(GameEvent.GetBlueColor), GameEvent.GetEraserColor);
	}
	//--------------------------------------------------
	private void CheckColorEvent(VD_Profile profile, bool clearedLevel, GameEvent getColorEvent)
	{
		if (clearedLevel)
		{
			profile.SetGameEventHappened(getColorEvent);
		}
		else
		{
			profile.RemoveEventHappened(getColorEvent);
		}
	}

	/*EVENTS*/
	//--------------------------------------------------
	public bool EventHappened(GameEvent e)
	{
		return GetSelectedProfile().EventHappened(e);
	}
	//--------------------------------------------------
	public bool EventHappened(int profileSlotNumber, GameEvent e)
	{
		// Reads any slot, loading it if needed, without changing the selection.
		return GetProfile(profileSlotNumber).EventHappened(e);
	}
	//--------------------------------------------------
	public bool SetGameEventHappened(GameEvent e)
	{
		// This and the event, unlock and unviewed calls below change only the cached selected
		// profile; the changes reach disk with the next SaveGame.
		return GetSelectedProfile().SetGameEventHappened(e);
	}
	//--------------------------------------------------
	public void SetGameEventNotHappened(GameEvent e)
	{
		GetSelectedProfile().RemoveEventHappened(e);
	}
	//--------------------------------------------------
	public bool HasClearedLevelInChallengeMode(int level)
	{
		return GetSelectedProfile().HasClearedLevelInChallengeMode(level);
	}
	//--------------------------------------------------
	public bool SetClearedLevelInChallengeMode(int level)
	{
		return GetSelectedProfile().SetClearedLevelInChallengeMode(level);
	}

	/*UNLOCKS*/
	//--------------------------------------------------
	public bool SetUnlockedMinigameHappened(UnlockedMinigames e)
	{
		return GetSelectedProfile().SetUnlockedMinigameHappened(e);
	}
	//--------------------------------------------------
	public bool UnlockedMinigameHappened(UnlockedMinigames e)
	{
		return GetSelectedProfile().UnlockedMinigameHappened(e);
	}
	//--------------------------------------------------
	public void RemoveUnlockedMinigameHappened(UnlockedMinigames e)
	{
		GetSelectedProfile().RemoveUnlockedMinigameHappened(e);
	}
	//--------------------------------------------------
	public int GetUnlockedMinigameCount()
	{
		return GetSelectedProfile().GetUnlockedMinigameCount();
	}
	//--------------------------------------------------
	public bool SetUnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		return GetSelectedProfile().SetUnlockedArtGalleryHappened(e);
	}
	//--------------------------------------------------
	public bool UnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		return GetSelectedProfile().UnlockedArtGalleryHappened(e);
	}
	//--------------------------------------------------
	public void RemoveUnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		GetSelectedProfile().RemoveUnlockedArtGalleryHappened(e);
	}
	//--------------------------------------------------
	public int GetUnlockedArtGalleryCount()
	{
		return GetSelectedProfile().GetUnlockedArtGalleryCount();
	}

	/*UNVIEWED*/
	//--------------------------------------------------
	public bool SetUnviewedMinigame(ExtrasUnviewedMinigameEvents e)
	{
		return GetSelectedProfile().SetUnviewedMinigame(e);
	}
	//--------------------------------------------------
	public bool UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
	{
		return GetSelectedProfile().UnviewedMinigameHappened(e);
	}
	//--------------------------------------------------
	public void RemoveUnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
	{
		GetSelectedProfile().RemoveUnviewedMinigame(e);
	}
	//--------------------------------------------------
	public int GetUnviewedMinigameCount()
	{
		return GetSelectedProfile().GetUnviewedMinigameCount();
	}
	//--------------------------------------------------
	public bool SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e)
	{
		return GetSelectedProfile().SetUnviewedArtGallery(e);
	}
	//--------------------------------------------------
	public bool UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
	{
		return GetSelectedProfile().UnviewedArtGalleryHappened(e);
	}
	//--------------------------------------------------
	public bool RemoveUnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
	{
		return GetSelectedProfile().RemoveUnviewedArtGallery(e);
	}
	//--------------------------------------------------
	public int GetUnviewedArtGalleryCount()
	{
		return GetSelectedProfile().GetUnviewedArtGalleryCount();
	}
	//--------------------------------------------------
	public bool SetUnviewedSettings(SettingsUnviewedElements e)
	{
		return GetSelectedProfile().SetUnviewedSettings(e);
	}
	//--------------------------------------------------
	public bool UnviewedSettingsHappened(SettingsUnviewedElements e)
	{
		return GetSelectedProfile().UnviewedSettingsHappened(e);
	}
	//--------------------------------------------------
	public void RemoveUnviewedSettings(SettingsUnviewedElements e)
	{
		GetSelectedProfile().RemoveUnviewedSettings(e);
	}
	//--------------------------------------------------
	public int GetUnviewedSettingsCount()
	{
		return GetSelectedProfile().GetUnviewedSettingsCount();
	}

	/*MINIGAMES*/
	//--------------------------------------------------
	public int GetMinigamePoints(string minigameName)
	{
		VD_Profile profile = GetSelectedProfile();
		// Names are matched exactly and case-sensitively; any other name gives 0 points.
		switch (minigameName)
		{
		case "Crawlaggar": return profile.CrawlaggarPoints;
		case "Vaccumore": return profile.VaccumorePoints;
		case "Shyphonith": return profile.ShyphonithPoints;
		case "Klimeth": return profile.KlimethPoints;
		case "Custodiss": return profile.CustodissPoints;
		}
		return 0;
	}
	//--------------------------------------------------
	public void SetMinigamePoints(string minigameName, int points)
	{
		VD_Profile profile = GetSelectedProfile();
		// An unknown name leaves the profile unchanged; a new value is kept only in memory until
		// SaveGame.
		switch (minigameName)
		{
		case "Crawlaggar": profile.CrawlaggarPoints = points; break;
		case "Vaccumore": profile.VaccumorePoints = points; break;
		case "Shyphonith": profile.ShyphonithPoints = points; break;
		case "Klimeth": profile.KlimethPoints = points; break;
		case "Custodiss": profile.CustodissPoints = points; break;
		}
	}
	//--------------------------------------------------
	public string GetMinigameTrophy(string minigameName)
	{
		VD_Profile profile = GetSelectedProfile();
		switch (minigameName)
		{
		case "Crawlaggar": return profile.CrawlaggarTrophy;
		case "Vaccumore": return profile.VaccumoreTrophy;
		case "Shyphonith": return profile.ShyphonithTrophy;
		case "Klimeth": return profile.KlimethTrophy;
		case "Custodiss": return profile.CustodissTrophy;
		}
		// Any other name returns this fixed fallback string.
		return "A";
	}
	//--------------------------------------------------
	public void SetMinigameTrophy(string minigameName, string trophy)
	{
		VD_Profile profile = GetSelectedProfile();
		switch (minigameName)
		{
		case "Crawlaggar": profile.CrawlaggarTrophy = trophy; break;
		case "Vaccumore": profile.VaccumoreTrophy = trophy; break;
		case "Shyphonith": profile.ShyphonithTrophy = trophy; break;
		case "Klimeth": profile.KlimethTrophy = trophy; break;
		case "Custodiss": profile.CustodissTrophy = trophy; break;
		}
	}

	/*SONGS*/
	//--------------------------------------------------
	public bool GetNewSongs()
	{
		return GetSelectedProfile().newSongs;
	}
	//--------------------------------------------------
	public void SetNewSongs(bool newSongs)
	{
		// Only in memory; the audio manager gets it when the profile's settings are applied by
		// LoadProfile.
		GetSelectedProfile().newSongs = newSongs;
	}
	//--------------------------------------------------
	public bool GetUnlockedOldSongs()
	{
		return unlockedOldSongs;
	}
	//--------------------------------------------------
	public void SetUnlockedOldSongs()
	{
		// Kept in memory; it reaches disk only with the next SaveMetaProfileData.
		unlockedOldSongs = true;
	}

}
