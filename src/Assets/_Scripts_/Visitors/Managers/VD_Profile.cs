/*
 * Stores one player's save slot: name, preferences, progress, per-creature points and trophy
 * letters, and seven lists used as sets of flags (happened events, challenge levels cleared,
 * unlocked minigames and gallery items, unviewed extras and settings). Initialize must run first,
 * because it creates the lists that Reset, every Set/Remove/query method and SaveProfileStuff
 * dereference. Each Set method adds only when the value is absent and returns whether it added, so
 * no list holds duplicates. SaveProfileStuff writes everything as flat XML elements into a writer
 * the caller has already opened, with one repeated element per list entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class VD_Profile {

    /// <summary>
    /// Reset sets this back to true, and nothing in this class sets it to false.
    /// </summary>
    public bool isEmpty = true;

    /// <summary>
    /// Reset replaces this default with string.Empty, so "EMPTY" only shows on a profile that was
    /// never reset.
    /// </summary>
    public string name = "EMPTY";

    public bool isCorrupted;

    /*GAME PREFERENCES*/
    public Language selectedLanguage;

	/// <summary>
	/// SaveProfileStuff writes this and lastLevelPlayed as separate elements, and Reset sets both
	/// to 0.
	/// </summary>
	public int level;
    public int lastLevelPlayed;
    public HudMode hudMode;
    public float fxVolume;
    public float songVolume;
	public float voiceVolume;
    public float mouseSensibility;
    public bool challengeModeActivated;
    public float timePlayed;

    /// <summary>
    /// Reset sets this from the defaultBrush argument, and SaveProfileStuff writes it by its enum
    /// name.
    /// </summary>
    public TerrainColor selectedBrushManagerColor;

    public int CrawlaggarPoints;
    /// <summary>
    /// Reset sets each trophy letter to "A" and each points counter to 0, and the letters are saved
    /// as raw strings.
    /// </summary>
    public string CrawlaggarTrophy;

    public int VaccumorePoints;
    public string VaccumoreTrophy;

    public int ShyphonithPoints;
    public string ShyphonithTrophy;

    public int KlimethPoints;
    public string KlimethTrophy;

    public int CustodissPoints;
    public string CustodissTrophy;

    public bool newSongs = true;

    /// <summary>
    /// Kept in insertion order with no duplicates, and saved in that order as repeated "event"
    /// elements.
    /// </summary>
    private List<GameEvent> happenedEvents;
    private List<int> clearedLevelsInChallengeMode;
    private List<UnlockedArtGallery> mUnlockedArtGallery;
    private List<UnlockedMinigames> mUnlockedMinigames;
    private List<ExtrasUnviewedMinigameEvents> mExtrasUnviewedMinigame;
    private List<ExtrasUnviewedArtGalleryEvents> mExtrasUnviewedArtGallery;
    private List<SettingsUnviewedElements> mSettingsUnviewedElements;

    /// <summary>
    /// Reset copies the current Screen size into these, but SaveProfileStuff takes the saved width
    /// and height from VD_ConfigurationManager instead.
    /// </summary>
    public float lWidth;
    public float lHeight;
	public bool postprocessing;
	public bool autoquality;
	public bool vsync;
	public bool hdtextures;
	public bool fullscreen;

    //--------------------------------------------------
    public void Initialize()
    {
        // Every list starts empty here, and calling Initialize again drops any flags already set.
        happenedEvents = new List<GameEvent>();
        clearedLevelsInChallengeMode = new List<int>();
        mUnlockedArtGallery = new List<UnlockedArtGallery>();
        mUnlockedMinigames = new List<UnlockedMinigames>();
        mExtrasUnviewedMinigame = new List<ExtrasUnviewedMinigameEvents>();
        mExtrasUnviewedArtGallery = new List<ExtrasUnviewedArtGalleryEvents>();
        mSettingsUnviewedElements = new List<SettingsUnviewedElements>();
    }
    //--------------------------------------------------
    public void Reset(TerrainColor defaultBrush, bool hasSeenInternetLanguage)  {

        // This throws a NullReferenceException if Initialize has not run, because the lists are
        // still null.
        happenedEvents.Clear();
        clearedLevelsInChallengeMode.Clear();
        mUnlockedArtGallery.Clear();
        mUnlockedMinigames.Clear();
        mExtrasUnviewedMinigame.Clear();
        mExtrasUnviewedArtGallery.Clear();
        mSettingsUnviewedElements.Clear();

        name = string.Empty;

        level = 0;

        lastLevelPlayed = 0;

        timePlayed = 0.0f;

		newSongs = true;

		isEmpty = true;

		// 0.5 is the reset value for mouse sensitivity, and Reset sets no volume default.
		mouseSensibility = 0.5f;

        isCorrupted = false;
        
        selectedBrushManagerColor = defaultBrush;

        CrawlaggarPoints = 0;
        CrawlaggarTrophy = "A";

        VaccumorePoints = 0;
        VaccumoreTrophy = "A";

        ShyphonithPoints = 0;
        ShyphonithTrophy = "A";

        KlimethPoints = 0;
        KlimethTrophy = "A";

        CustodissPoints = 0;
        CustodissTrophy = "A";

        lWidth = Screen.width;
        lHeight = Screen.height;

        challengeModeActivated = false;

        // This runs after the lists are cleared, so with the flag true the event list ends holding
        // exactly TriedInternetLanguage.
        if (hasSeenInternetLanguage) {
            SetGameEventHappened(GameEvent.TriedInternetLanguage);
        }
    }
    //--------------------------------------------------
    public bool SetClearedLevelInChallengeMode(int level)
    {
        // The Contains check makes this a set insert: calling with 3 twice returns true then false
        // and stores 3 once. The check scans the list, so its cost grows with the number of
        // cleared levels.
        if (!clearedLevelsInChallengeMode.Contains(level))
        {
            clearedLevelsInChallengeMode.Add(level);
            return true;
        }
        return false;
	}
    //--------------------------------------------------
	public bool SetGameEventHappened(GameEvent e)	{
		// The return value tells callers whether this was the first time the event was recorded,
		// so one-time reactions can hinge on it.
		if (!happenedEvents.Contains(e)) {
			happenedEvents.Add(e);
			return true;
		}
		return false;
	}
    //--------------------------------------------------
	public bool RemoveEventHappened(GameEvent e)	{
		// If the event is absent the list is left unchanged and false is returned.
		if (happenedEvents.Contains(e)) {
			happenedEvents.Remove(e);
			return true;
		}
		return false;
	}
    //--------------------------------------------------
	public bool EventHappened(GameEvent e)	{
		// Every query method below follows this pattern, a linear Contains over its list.
		return happenedEvents.Contains(e);
	}
    //--------------------------------------------------
    public bool SetUnlockedMinigameHappened (UnlockedMinigames e)	{
        if (!mUnlockedMinigames.Contains(e)) {
            mUnlockedMinigames.Add(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool RemoveUnlockedMinigameHappened (UnlockedMinigames e)	{
        if (mUnlockedMinigames.Contains(e)) {
            mUnlockedMinigames.Remove(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool UnlockedMinigameHappened (UnlockedMinigames e)	{
        return mUnlockedMinigames.Contains(e);
    }
    //--------------------------------------------------
    public int GetUnlockedMinigameCount () {
        return mUnlockedMinigames.Count;
	}
    //--------------------------------------------------
    public bool SetUnlockedArtGalleryHappened (UnlockedArtGallery e) {
        if (!mUnlockedArtGallery.Contains(e)) {
            mUnlockedArtGallery.Add(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool RemoveUnlockedArtGalleryHappened (UnlockedArtGallery e) {
        if (mUnlockedArtGallery.Contains(e)) {
            mUnlockedArtGallery.Remove(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool UnlockedArtGalleryHappened (UnlockedArtGallery e) {
        return mUnlockedArtGallery.Contains(e);
    }
    //--------------------------------------------------
    public int GetUnlockedArtGalleryCount () {
        return mUnlockedArtGallery.Count;
    }
    //--------------------------------------------------
    public bool SetUnviewedMinigame(ExtrasUnviewedMinigameEvents e) {
        if (!mExtrasUnviewedMinigame.Contains(e)) {
            mExtrasUnviewedMinigame.Add(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool RemoveUnviewedMinigame(ExtrasUnviewedMinigameEvents e) {
        if (mExtrasUnviewedMinigame.Contains(e)) {
            mExtrasUnviewedMinigame.Remove(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e) {
        return mExtrasUnviewedMinigame.Contains(e);
    }
    //--------------------------------------------------
    public int GetUnviewedMinigameCount() {
        return mExtrasUnviewedMinigame.Count;
    }
    //--------------------------------------------------
    public bool SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e) {
        if (!mExtrasUnviewedArtGallery.Contains(e)) {
            mExtrasUnviewedArtGallery.Add(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool RemoveUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e) {
        if (mExtrasUnviewedArtGallery.Contains(e)) {
            mExtrasUnviewedArtGallery.Remove(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e) {
        return mExtrasUnviewedArtGallery.Contains(e);
    }
    //--------------------------------------------------
    public int GetUnviewedArtGalleryCount() {
        return mExtrasUnviewedArtGallery.Count;
    }
    //--------------------------------------------------
    public bool SetUnviewedSettings(SettingsUnviewedElements e) {
        if (!mSettingsUnviewedElements.Contains(e)) {
            mSettingsUnviewedElements.Add(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool RemoveUnviewedSettings(SettingsUnviewedElements e) {
        if (mSettingsUnviewedElements.Contains(e)) {
            mSettingsUnviewedElements.Remove(e);
            return true;
        }
        return false;
    }
    //--------------------------------------------------
    public bool UnviewedSettingsHappened(SettingsUnviewedElements e) {
        return mSettingsUnviewedElements.Contains(e);
    }
    //--------------------------------------------------
    public int GetUnviewedSettingsCount() {
        return mSettingsUnviewedElements.Count;
    }
    //--------------------------------------------------
    public bool HasClearedLevelInChallengeMode(int level)
    {
        return clearedLevelsInChallengeMode.Contains(level);
    }
    //--------------------------------------------------
    public void SaveProfileStuff(XmlTextWriter xmlWriter, VD_GameWorldManager gameWorldManager)
    {
        // WriteElementString escapes XML special characters, so a name containing '<' or '&' is
        // written safely as text.
        xmlWriter.WriteElementString("name", name);
        xmlWriter.WriteElementString("language", selectedLanguage.ToString());
		xmlWriter.WriteElementString("newsongs", newSongs.ToString());
		xmlWriter.WriteElementString("hudmode", hudMode.ToString());
		// float.ToString uses the current culture, so 0.5 may be written as "0,5", and a loader
		// has to parse it with the same culture.
		xmlWriter.WriteElementString("songvolume", songVolume.ToString());
        xmlWriter.WriteElementString("mouse_sensibility", mouseSensibility.ToString());
		xmlWriter.WriteElementString("fxvolume", fxVolume.ToString());
		xmlWriter.WriteElementString("voicevolume", voiceVolume.ToString());
        xmlWriter.WriteElementString("level", level.ToString());
        xmlWriter.WriteElementString("lastlevelplayed", lastLevelPlayed.ToString());
        xmlWriter.WriteElementString("challengemodeactivated", challengeModeActivated.ToString());
        xmlWriter.WriteElementString("timeplayed", timePlayed.ToString());
        xmlWriter.WriteElementString("selectedbrushmanagercolor", selectedBrushManagerColor.ToString());
        // Screen width, height and fullscreen come from the configuration singleton, not from
        // lWidth, lHeight or fullscreen on this profile.
        VD_ConfigurationManager _cManager = VD_ConfigurationManager.GetInstance();
		xmlWriter.WriteElementString("width", _cManager.GetScreenWidth().ToString());
		xmlWriter.WriteElementString("height", _cManager.GetScreenHeight().ToString());
		xmlWriter.WriteElementString("fullscreen", _cManager.GetFullscreen().ToString());
		// These graphics values are read live from gameWorldManager. The postprocessing element
		// carries the render-to-texture paintings flag.
		xmlWriter.WriteElementString("autoquality", gameWorldManager.GetAutoQualityActive().ToString());
		xmlWriter.WriteElementString("postprocessing", gameWorldManager.GetRenderToTexturePaintingsActive().ToString());
		xmlWriter.WriteElementString("hdtextures", gameWorldManager.GetHDTexturesActive().ToString());
		xmlWriter.WriteElementString("vsync", gameWorldManager.GetVSyncActive().ToString());
		xmlWriter.WriteElementString("fullscreen", gameWorldManager.GetFullscreen().ToString());

		// SAVE HAPPENED EVENTS
		for (int i = 0; i < happenedEvents.Count; ++i) {
			xmlWriter.WriteElementString("event", happenedEvents[i].ToString());
		}

        // Challenge levels are written as decimal integers, one "challengelevelcleared" element
        // per distinct level.
        for (int icl = 0; icl < clearedLevelsInChallengeMode.Count; ++icl) {
            xmlWriter.WriteElementString("challengelevelcleared", clearedLevelsInChallengeMode[icl].ToString());
        }

		for (int i = 0; i < mUnlockedMinigames.Count; ++i) {
			xmlWriter.WriteElementString("unlocked_minigame", mUnlockedMinigames[i].ToString());
		}

		for (int i = 0; i < mUnlockedArtGallery.Count; ++i) {
			xmlWriter.WriteElementString("unlocked_artgallery", mUnlockedArtGallery[i].ToString());
		}

		for (int i = 0; i < mExtrasUnviewedMinigame.Count; ++i) {
			xmlWriter.WriteElementString("unviewed_minigame", mExtrasUnviewedMinigame[i].ToString());
		}

		for (int i = 0; i < mExtrasUnviewedArtGallery.Count; ++i) {
			xmlWriter.WriteElementString("unviewed_artgallery", mExtrasUnviewedArtGallery[i].ToString());
		}

		for (int i = 0; i < mSettingsUnviewedElements.Count; ++i) {
			xmlWriter.WriteElementString("unviewed_settings", mSettingsUnviewedElements[i].ToString());
		}

        // Each creature writes its points and then its trophy letter, and the creatures follow a
        // fixed order.
        xmlWriter.WriteElementString("crawlaggar", CrawlaggarPoints.ToString());
        xmlWriter.WriteElementString("crawlaggarTrophy", CrawlaggarTrophy);

        xmlWriter.WriteElementString("vaccumore", VaccumorePoints.ToString());
        xmlWriter.WriteElementString("vaccumoreTrophy", VaccumoreTrophy);

        xmlWriter.WriteElementString("shyphonith", ShyphonithPoints.ToString());
        xmlWriter.WriteElementString("shyphonithTrophy", ShyphonithTrophy);

        xmlWriter.WriteElementString("klimeth", KlimethPoints.ToString());
        xmlWriter.WriteElementString("klimethTrophy", KlimethTrophy);

        xmlWriter.WriteElementString("custodiss", CustodissPoints.ToString());
        xmlWriter.WriteElementString("custodissTrophy", CustodissTrophy);

    }

}
