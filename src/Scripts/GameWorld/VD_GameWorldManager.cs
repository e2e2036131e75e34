/*
 * Runs one scene's game world: Initialize finds the other managers in the scene, sets up the
 * particle pools and the background, auto-paint and spawner helpers, and picks the quality level.
 * InitializeLevel or InitializeMenuMode then collects the level's logic objects and resets
 * everything to the starting checkpoint. Each frame, Update drives the camera, physics (held back
 * for a few frames after a reset), input, the Born, the registered logic objects and audio.
 * LateUpdate carries out a level change requested through LoadLevel: it broadcasts EndLevel,
 * destroys every non-persistent object and starts loading the scene asynchronously. Game events
 * and unlocks live in the profile manager, and SetGameEventHappened runs follow-up reactions only
 * when that manager reports the event as set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;


/// <summary>
/// Central coordinator for a scene. It relies on the inherited canStartUpdating flag to gate Update
/// and object registration. Any object whose root carries a VD_Manager counts as persistent, so
/// those hierarchies survive DestroyAllNonPersistentGameObjects between levels.
/// </summary>
public class VD_GameWorldManager:VD_Manager
{
    #region Public properties

    /// <summary>
    /// Number of spark particles InitializeLevelParticles requests and then finishes during every
    /// level setup, so the spark pool starts with entries; unlike the other pool counts, it has no
    /// default above zero.
    /// </summary>
    public int preCreatedSparkParticles;
    public UnityEngine.Object paintElectricityPrefab;
    /// <summary>
    /// Depth forced onto the Born in InitializeLevel and used as the Z of the respawn position in
    /// ResetLevel.
    /// </summary>
    public float bornZ = -6.5f;
    /// <summary>
    /// When true, InitializeLevel takes the level flag from debuggingLevelFlags and sets challenge
    /// mode to match, and UpdateChangeMode flips debuggingLevelFlags instead of toggling challenge
    /// mode directly.
    /// </summary>
    public bool debugging = true;
    public LevelFlags debuggingLevelFlags;
    public int[] levelNumbers;
    public string[] levelNames;

    /// <summary>
    /// Copied into currentPhysicsFramesToSkip by ResetLevel. Update decrements the counter before
    /// it checks it, so with 2 the first Update after a reset drops it to 1 and skips physics, and
    /// the second drops it to 0 and runs physics.
    /// </summary>
    public int skipPhysicsFramesAtReset = 2;
    public bool isBeta = true;
    /// <summary>
    /// Turns on the CheckZ diagnostic that runs at the end of InitializeGameObjects.
    /// </summary>
    public bool checkingZ = true;
    public bool allowCheats = true;
    public bool hideCursor = true;

    /// <summary>
    /// Prewarm counts for each particle pool; InitializeLevelParticles calls InitParticle this many
    /// times per type, then finishes all of the particles so they sit idle.
    /// </summary>
    public int preCreatedPaintParticles = 20;
    public int preCreatedIceParticles = 1;
    public int preCreatedStickedFloorParticles = 1;
    public int preCreatedBounceParticles = 1;
    public int preCreatedStickedParticles = 1;
    public int preCreatedFireParticles = 1;
    public int preCreatedJumpParticles = 1;
    public int preCreatedCursorParticles = 10;

    /// <summary>
    /// Returned as-is by GetFirstLevel.
    /// </summary>
    public string firstLevel = "World00-Level01";

    /// <summary>
    /// IsLastLevel compares the loaded scene name with this value.
    /// </summary>
    public string lastLevel = "World05-LevelVoid";
    public string endDemoCutSceneLevel = "EndDemoCutScene";

    public string startingLevel = "Menu";
    public string addLevel = "AddsScreen";
    /// <summary>
    /// Initialize stores the largest entry in maxDemoLevel, and IsDemoLevel checks whether a number
    /// is in the array. With an empty array maxDemoLevel stays 0.
    /// </summary>
    public int[] demoLevels;
    /// <summary>
    /// Scaled linearly by GetBurningColor; for example perc 0.5 gives (0.3, 0, 0, 0).
    /// </summary>
    public Color burnColor = new Color(0.6f, 0f, 0f, 0f);
    /// <summary>
    /// This link and fullVersionLink are the only values GetLink returns.
    /// </summary>
    public string steamGreenlightLink = "http://steamcommunity.com/sharedfiles/filedetails/?id=92974004";
    public string fullVersionLink = "http://www.game-site.example";

    /// <summary>
    /// Modulus used by GetInitialToughUpdateFrame to spread heavy updates across frames.
    /// </summary>
    public int numberOfToughUpdateFrames = 5;
    public UnityEngine.Object iceParticlePrefab;
    public UnityEngine.Object bounceParticlePrefab;
    public UnityEngine.Object stickedStartParticlePrefab;
    public UnityEngine.Object fireParticlePrefab;
    public UnityEngine.Object sparkParticlePrefab;
    public UnityEngine.Object jumpParticlePrefab;
    public UnityEngine.Object cursorParticlePrefab;
    
    /// <summary>
    /// CheckIfDemoEnded can only return true while this is set.
    /// </summary>
    public bool isDemo;
    /// <summary>
    /// When set, Update quits the application once the local clock passes maxDate, which Initialize
    /// builds from day, month and year after clamping them.
    /// </summary>
    public bool hasMaxDate;
    public int day;
    public int month;
    public int year;
    /// <summary>
    /// Interval in seconds between pulse frames, measured by UpdatePulse.
    /// </summary>
    public float pulseTime;

    #endregion Public properties

    #region Private properties

    /// <summary>
    /// Source of the respawn position and of the saved camera mode. FindStartingCheckPoint sets it
    /// at level setup and SetCurrentCheckPoint replaces it. While it is null, respawn happens at
    /// the origin and IsCurrentCheckPointStartingCheckPoint reports true.
    /// </summary>
    protected VD_LogicCheckPoint currentCheckPoint;
    /// <summary>
    /// Current player object. It may be null, and most Born-related calls check for that first.
    /// SetBorn and SetBornType replace it.
    /// </summary>
    protected VD_LogicBorn born;
    protected VD_PhysicsManager physicsManager;
    protected VD_ScreenManager screenManager;
    protected VD_MenuManager menuManager;
    protected VD_HudManager hudManager;
    protected VD_BrushManager brushManager;
    protected VD_GameCamera gameCamera;

    protected VD_HudLoading hudLoading;
    protected VD_TextManager textManager;
    protected VD_ProfileManager profileManager;
    protected VD_InputManager inputManager;
    protected VD_AudioManager audioManager;
    protected VD_InAppPurchaseManager inAppPurchaseManager;
    protected VD_HudPalette hudPalette;
    /// <summary>
    /// Created once in Initialize. It gets InitializeLevel at level setup, Reset on every
    /// ResetLevel, and Update on every unpaused frame with a positive delta time.
    /// </summary>
    AchievementChecker achievementChecker;
    /// <summary>
    /// Chosen by LoadLevel for the next scene (or taken from debuggingLevelFlags while debugging),
    /// then compared against each object's disabledLevelFlags in CheckLevelFlags.
    /// </summary>
    private LevelFlags currentLevelFlag;

    private LevelTemperature levelTemperature;

    [NonSerialized]
    public bool isMenuMode;

    /// <summary>
    /// Countdown of Updates in which physics is withheld after a reset.
    /// </summary>
    private int currentPhysicsFramesToSkip;
    private bool isPaused;
    private DateTime maxDate;
    private bool godModeActivated;
    /// <summary>
    /// Set by a fading reset request; Update calls ResetLevel once the loading overlay is opaque,
    /// and ResetLevel clears the flag.
    /// </summary>
    private bool isReturningToLastCheckPoint;
    private bool isBornEnabled;
    /// <summary>
    /// Set by ActivateChangeMode and consumed by UpdateChangeMode once the white overlay is opaque.
    /// </summary>
    private bool activateChangeMode;

    #region Particles

    /// <summary>
    /// One pool per ParticleType. FindEmptyParticleSlotOrCreateNewParticle reuses the first
    /// inactive entry or appends a new one. ClearParticles empties the lists without destroying
    /// their objects.
    /// </summary>
    private List<VD_LogicParticle> paintParticles;
    private List<VD_LogicParticle> iceParticles;
    private List<VD_LogicParticle> stickedFloorParticles;
    private List<VD_LogicParticle> bounceParticles;
    private List<VD_LogicParticle> stickedParticles;
    private List<VD_LogicParticle> fireParticles;
    private List<VD_LogicParticle> sparkParticles;
    private List<VD_LogicParticle> jumpParticles;
    private List<VD_LogicParticle> cursorParticles;

    #endregion

    #region Logic list

    /// <summary>
    /// Objects that get UpdateLogic each unpaused frame and Pause or Unpause messages.
    /// AddLogicObject keeps the entries unique.
    /// </summary>
    private List<VD_Logic> logicObjects;

    #endregion

    #region Level load

    /// <summary>
    /// Set by SetGodMode(true); the next Update adds the HudTerrainPainter HUD element once and
    /// clears the flag.
    /// </summary>
    private bool addPalette;
    /// <summary>
    /// Level-change request consumed by LateUpdate. loadLevelName and changeSongAfterLoadLevel go
    /// with it.
    /// </summary>
    private bool loadAnotherLevel;
    private bool changeSongAfterLoadLevel;
    private string loadLevelName;
    private bool challengeModeActivated;
    /// <summary>
    /// The hundreds digit selects the world for colors; for example 203 is world 2, which
    /// GetWorldColor maps to Green.
    /// </summary>
    private int currentLevelNumber;
    private bool isTutorialLevel;
    private int maxDemoLevel;

    #endregion

    #region Painting and events logic

    private bool hasPaintedOnMagenta;
    /// <summary>
    /// Set right after LoadLevelAsync starts and cleared by the level setup methods. Update does
    /// nothing while it is true.
    /// </summary>
    private bool isLoadingLevelAsync;
    /// <summary>
    /// Starting game state requested through the three-argument LoadLevel for the next scene; the
    /// two-argument LoadLevel clears the request.
    /// </summary>
    private bool setNextLevelStartingGameState;
    private GameState nextLevelStartingGameState;

    #endregion

    #region Born

    /// <summary>
    /// Max X speed the Born had when it was set, kept so that god mode scales from a fixed baseline
    /// instead of compounding.
    /// </summary>
    private float initialBornMaxSpeedX;

    #endregion

    #region Repaint

    /// <summary>
    /// Rolling index returned by GetInitialToughUpdateFrame.
    /// </summary>
    private int currentToughUpdateFrame;
    private VD_LogicBackgorundManager backGorundManager;
    private VD_LogicAutoPaintManager autoPaintManager;
    private VD_SpawnerMagentaManager spawnerMagentaManager;
    private VD_GameColors gameColors;
    /// <summary>
    /// Time accumulated toward the next pulse; isPulseFrame is true on the Update where it reaches
    /// pulseTime.
    /// </summary>
    private float currentPulseTime;
    private bool isPulseFrame;
    private VD_Profiler pro;
    private BornType currentBornType;
    /// <summary>
    /// Seconds played, accumulated only outside menu mode while unpaused and capped at 5000.
    /// </summary>
    private float currentProfileTimePlayed;
    private bool hasPromptedRateApplication;
    /// <summary>
    /// Starts as NonTraspasableNonPaintable in Initialize and is then only changed by its setter.
    /// </summary>
    private TerrainColor hasPaintedOnMagentaSpriteColor;
    public bool isSteamWorksEnabled;

    #endregion

    /// <summary>
    /// While set, CheckPaintingStuff asks checkPointPerformingRemoveAllPaintings whether a quad may
    /// be painted. The id records which checkpoint may end the effect.
    /// </summary>
    private bool checkPointIsPerformingRemovingAllPaintings;
    private int checkPointPerformingAllPaintingsId;
    private VD_LogicCheckPoint checkPointPerformingRemoveAllPaintings;

    /// <summary>
    /// Pending cleared-level animation and the level number it belongs to. While it is pending, the
    /// last-level animation is held back.
    /// </summary>
    private bool doClearedLevelInChallengeModeAnimation;

    private int clearedLevelInChallengeModeAnimationNumber;
    private bool doLastChallengeModeLevelAnimation;

    /// <summary>
    /// Previous Born object and its type, kept by SetBornType so that switching back reuses the
    /// object instead of instantiating a new one.
    /// </summary>
    private GameObject reusedBorn;
    private BornType reusedBornType;

    public bool canPause;

    /// <summary>
    /// Display option flags, all set to true in Initialize; the VSync and HD texture flags together
    /// select the quality level.
    /// </summary>
    private bool mRenderToTexturePaintingsActivated;
    private bool mVSyncActivated;
    private bool mAutoQualityActivated;
    private bool mHDTexturesActivated;
    private bool mFullscreen;

    private bool hasToDoUnclockLastLevelAnimation = false;
    /// <summary>
    /// Created at the end of Initialize with this manager and the camera, and fed the frame delta
    /// time from Update.
    /// </summary>
    private VD_AutoQualityWatchdog mAutoQualityWatchdog;
    private VD_HudAchievementUnlocked hudAchievement;
    #endregion Private properties

    #region Public methods

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public override void Initialize()
    {
        // Base initialization runs before any lookup here.
        base.Initialize();

        // Find objects
        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
        // Each FindObjectOfType lookup returns an active object of that type, or null when there
        // is none. HudLoading and HudPalette are looked up by GameObject name instead, so renaming
        // those objects makes Initialize throw.
        screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
        hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
        brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
        hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
        gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
        menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
        textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
        profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
        inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
        audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
        inAppPurchaseManager = FindObjectOfType(typeof(VD_InAppPurchaseManager)) as VD_InAppPurchaseManager;
        hudPalette = GameObject.Find("HudPalette").GetComponent(typeof(VD_HudPalette)) as VD_HudPalette;
        hudAchievement = FindObjectOfType(typeof(VD_HudAchievementUnlocked)) as VD_HudAchievementUnlocked;

        // Largest demo level; for example demoLevels {101, 102, 104} gives 104. Values that are
        // zero or negative never raise it above 0.
        maxDemoLevel = 0;
        for (int i = 0; i < this.demoLevels.Length; i++)
        {
            if (maxDemoLevel < demoLevels[i])
            {
                maxDemoLevel = demoLevels[i];
            }
        }
        // Clamps the date parts before building maxDate; for example month 14 becomes 12 and day 0
        // becomes 1.
        if (year <= 0)
        {
            year = 1;
        }
        if (month <= 0)
        {
            month = 1;
        }
        else if (month > 12)
        {
            month = 12;
        }
        if (day <= 0)
        {
            day = 1;
        }
        else if (day > 31)
        {
            day = 31;
        }
        this.maxDate = new DateTime(year, month, day);
        
        // Initialize fields
        doClearedLevelInChallengeModeAnimation = false;
        // Resets the per-run state. The helpers below receive manager references, so they must be
        // set up after the lookups above.
        doLastChallengeModeLevelAnimation = false;
        isBornEnabled = true;
        isLoadingLevelAsync = false;
        hasPaintedOnMagentaSpriteColor = TerrainColor.NonTraspasableNonPaintable;
        // Color tables used by GetBornAuraColor, GetWorldAssetColor and GetAssetColor.
        gameColors = GetComponentInChildren<VD_GameColors>();
        currentBornType = BornType.Born;

        // The checker receives this manager, so it is created only after the manager lookups.
        this.achievementChecker = new AchievementChecker();
        this.achievementChecker.Initialize(this);

        logicObjects = new List<VD_Logic>();
        logicObjects.Clear();

        // Challenge mode starts off until LoadLevel, the debug flags or UpdateChangeMode change
        // it.
        SetChallengeModeActivated(false);
        checkPointIsPerformingRemovingAllPaintings = false;
        currentProfileTimePlayed = 0f;
        hasPromptedRateApplication = false;

        setNextLevelStartingGameState = false;
        isReturningToLastCheckPoint = false;
        addPalette = false;
        isPaused = false;
        // The pools start empty and are filled per level by InitializeLevelParticles.
        iceParticles = new List<VD_LogicParticle>();
        stickedFloorParticles = new List<VD_LogicParticle>();
        bounceParticles = new List<VD_LogicParticle>();
        stickedParticles = new List<VD_LogicParticle>();
        fireParticles = new List<VD_LogicParticle>();
        sparkParticles = new List<VD_LogicParticle>();
        paintParticles = new List<VD_LogicParticle>();
        jumpParticles = new List<VD_LogicParticle>();
        cursorParticles = new List<VD_LogicParticle>();

        // Each helper receives the already-found managers, which is why this block has to follow
        // the lookups.
        backGorundManager = new VD_LogicBackgorundManager();
        backGorundManager.Initialize(brushManager, this, physicsManager, gameCamera, screenManager);
        autoPaintManager = new VD_LogicAutoPaintManager();
        autoPaintManager.Initialize(brushManager, gameCamera, this, screenManager);
        spawnerMagentaManager = new VD_SpawnerMagentaManager();
        spawnerMagentaManager.Initialize();
        currentToughUpdateFrame = 0;

        // With HD textures and VSync both on, UpdateQualityMode selects quality level 0 and
        // UpdateRTTSize picks the 2048 render texture.
        mRenderToTexturePaintingsActivated = true;
        mVSyncActivated = true;
        mAutoQualityActivated = true;
        mHDTexturesActivated = true;
        mFullscreen = true;

        UpdateQualityMode();
		UpdateRTTSize();

        // The watchdog needs gameCamera, so it is created after the lookups.
        mAutoQualityWatchdog = new VD_AutoQualityWatchdog(this, gameCamera);
        SetHasToDoUnclockLastLevelAnimation(false);
    }

    /// <summary>
    /// Maps each achievement one-to-one to its unlock event; any other value maps to
    /// GameEvent.Error, which SetAchievement then passes on to SetGameEventHappened.
    /// </summary>
    public GameEvent AchievementToEvent(Achievements achievement)
    {
        switch (achievement)
        {
            case Achievements.CHAPTER_1_NORMAL:
                return GameEvent.UnlockAchievement_CHAPTER_1_NORMAL;
            case Achievements.CHAPTER_2_NORMAL:
                return GameEvent.UnlockAchievement_CHAPTER_2_NORMAL;
            case Achievements.CHAPTER_3_NORMAL:
                return GameEvent.UnlockAchievement_CHAPTER_3_NORMAL;
            case Achievements.CHAPTER_4_NORMAL:
                return GameEvent.UnlockAchievement_CHAPTER_4_NORMAL;
            case Achievements.CHAPTER_5_NORMAL:
                return GameEvent.UnlockAchievement_CHAPTER_5_NORMAL;
            case Achievements.CHAPTER_1_VOID:
                return GameEvent.UnlockAchievement_CHAPTER_1_VOID;
            case Achievements.CHAPTER_2_VOID:
                return GameEvent.UnlockAchievement_CHAPTER_2_VOID;
            case Achievements.CHAPTER_3_VOID:
                return GameEvent.UnlockAchievement_CHAPTER_3_VOID;
            case Achievements.CHAPTER_4_VOID:
                return GameEvent.UnlockAchievement_CHAPTER_4_VOID;
            case Achievements.CHAPTER_5_VOID:
                return GameEvent.UnlockAchievement_CHAPTER_5_VOID;
            case Achievements.BEAT_STORY:
                return GameEvent.UnlockAchievement_BEAT_STORY;
            case Achievements.BEAT_VOID:
                return GameEvent.UnlockAchievement_BEAT_VOID;
            case Achievements.EASTER_EGG:
                return GameEvent.UnlockAchievement_EASTER_EGG;
            case Achievements.SECRET_LANGUAGE:
                return GameEvent.UnlockAchievement_SECRET_LANGUAGE;
            case Achievements.MASTER_OF_COLORS:
                return GameEvent.UnlockAchievement_MASTER_OF_COLORS;
            case Achievements.VOID_IS_HARD:
                return GameEvent.UnlockAchievement_VOID_IS_HARD;
            case Achievements.SNAIL_SLAYER:
                return GameEvent.UnlockAchievement_SNAIL_SLAYER;
            case Achievements.DEATH_BRINGER:
                return GameEvent.UnlockAchievement_DEATH_BRINGER;
            case Achievements.REBOUND_KING:
                return GameEvent.UnlockAchievement_REBOUND_KING;
            case Achievements.AGAINST_THE_CURRENT:
                return GameEvent.UnlockAchievement_AGAINST_THE_CURRENT;
            case Achievements.CAROM_SHOT:
                return GameEvent.UnlockAchievement_CAROM_SHOT;
            case Achievements.FEED_ME_SEYMOUR:
                return GameEvent.UnlockAchievement_FEED_ME_SEYMOUR;
            case Achievements.YOU_ARE_BORN:
                return GameEvent.UnlockAchievement_YOU_ARE_BORN;
            case Achievements.PACIFIST:
                return GameEvent.UnlockAchievement_PACIFIST;
            default:
                return GameEvent.Error;
        }
    }

    /// <summary>
    /// Records the achievement as a game event; the HUD popup is shown only when
    /// SetGameEventHappened returns true, so an event the profile manager does not report as set
    /// shows nothing.
    /// </summary>
    public bool SetAchievement(Achievements achievement)
    {
        bool res = SetGameEventHappened(AchievementToEvent(achievement));

        SetAchievement(achievement.ToString());

        if (res)
            hudAchievement.SetAchievement(achievement);

        return res;
    }
    private bool SetAchievement(string aName)
    {
        return false;
    }
    /// <summary>
    /// Linear membership test over demoLevels; an empty array gives false.
    /// </summary>
    public bool IsDemoLevel(int level)
    {
        for (int i = 0; i < demoLevels.Length; i++)
        {
            if (demoLevels[i] == level)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Any link value not handled explicitly falls back to the full-version link.
    /// </summary>
    public string GetLink(WebLinks link)
    {
        switch (link)
        {
            case WebLinks.FullVersion:
                return fullVersionLink;
            case WebLinks.SteamGreenlight:
                return steamGreenlightLink;
            default:
                return fullVersionLink;
        }
    }

    /// <summary>
    /// Releases the cursor lock after opening the page.
    /// </summary>
    public void OpenURL(WebLinks link)
    {
        Application.OpenURL(GetLink(link));
        Screen.lockCursor = false;
    }

    public bool HasToDoUnclockLastLevelAnimation()
    {
        return this.hasToDoUnclockLastLevelAnimation;
    }
    public void SetHasToDoUnclockLastLevelAnimation(bool activate)
    {
        this.hasToDoUnclockLastLevelAnimation = activate;
    }

    public Orientation GetOrientation()
    {
        return gameCamera.GetOrientation();
    }

    public bool IsWideScreen()
    {
        return true;
    }

    /// <summary>
    /// Starts the checkpoint painting restriction. CheckPaintingStuff consults the stored
    /// checkpoint until the same id ends it.
    /// </summary>
    public void StartPerformingCheckPointRemoveAllPaintings(int checkPointId, VD_LogicCheckPoint checkpoint)
    {
        this.checkPointIsPerformingRemovingAllPaintings = true;
        this.checkPointPerformingAllPaintingsId = checkPointId;
        this.checkPointPerformingRemoveAllPaintings = checkpoint;
    }

    /// <summary>
    /// Only the checkpoint id that started the effect can end it; for example after starting with
    /// id 3, a call with id 2 leaves the restriction on.
    /// </summary>
    public void EndPerformingCheckPointRemoveAllPaintings(int checkPointId)
    {
        if (checkPointId == checkPointPerformingAllPaintingsId)
        {
            this.checkPointIsPerformingRemovingAllPaintings = false;
        }
    }

    /// <summary>
    /// True only when the last-level animation is pending and no cleared-level animation is
    /// running, so the cleared-level animation plays first.
    /// </summary>
    public bool DoLastChallengeModeLevelAnimation()
    {
        return this.doLastChallengeModeLevelAnimation &&
              !this.doClearedLevelInChallengeModeAnimation;
    }

    public void SetHasDoneLastChallengeModeLevelAnimation()
    {
        this.doLastChallengeModeLevelAnimation = false;
    }

    public bool IsPerformingCheckPointRemoveAllPaintings()
    {
        return checkPointIsPerformingRemovingAllPaintings;
    }

    public void SetHasPaintedOnMagentaSpriteColor(TerrainColor spriteColor)
    {
        hasPaintedOnMagentaSpriteColor = spriteColor;
    }

    public bool IsBornEnabled()
    {
        return isBornEnabled;
    }

    public TerrainColor GetHasPaintedOnMagentaSpriteColor()
    {
        return hasPaintedOnMagentaSpriteColor;
    }

    /// <summary>
    /// The world is the hundreds digit of the level number; for example level 305 asks gameColors
    /// for world 3.
    /// </summary>
    public Color GetBornAuraColor(TerrainColor color)
    {
        int worldNumber = currentLevelNumber / 100;
        return gameColors.GetBornAuraColor(worldNumber, color);
    }

    public Color GetWorldAssetColor()
    {
        int worldNumber = currentLevelNumber / 100;
        return gameColors.GetAssetColor(worldNumber);
    }

    public Color GetAssetColor(TerrainColor color)
    {
        return gameColors.GetAssetColor(color);
    }

    public void RepaintMarkedAutoPaints(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
    {
        autoPaintManager.RepaintMarkedAutoPaints(terrain, ref totalRemovedPaintQuad);
    }

    public void OnScreenChange(VD_Screen newScreen)
    {
        backGorundManager.RemovePossiblePaintings(newScreen);
    }

    public bool CheckPaintingStuff(TerrainColor paintingColor, VD_Quad paintQuad, bool ignoreAutoPaints, ref TerrainColor spritePaintingColor, bool ignoreBackgorunds)
    {
        // Applies up to three gates in order and stops at the first refusal. Backgrounds are
        // skipped for Black or when ignoreBackgorunds is set, auto-paints are skipped when
        // ignoreAutoPaints is set, and the checkpoint gate applies only while a removal effect is
        // running.
        bool canPaint = true;
        // Check backgorunds.
        if (ignoreBackgorunds == false && paintingColor != TerrainColor.Black && backGorundManager.CheckBackgorunds(paintingColor, paintQuad))
        {
            canPaint = false;
        }

        // Check AutoPaints.
        if (canPaint && ignoreAutoPaints == false)
        {
            // Only this gate can write spritePaintingColor; when the background gate refuses, the
            // caller's value comes back unchanged.
            canPaint = autoPaintManager.CheckAutoPaints(paintingColor, paintQuad, ref spritePaintingColor);
        }

        // Check checkpoint.
        if (canPaint && checkPointIsPerformingRemovingAllPaintings)
        {
            // Last gate: while a checkpoint removes all paintings, that checkpoint decides which
            // quads may still be painted.
            canPaint = checkPointPerformingRemoveAllPaintings.CanPaintQuadWhenRemovingAllPaintings(paintQuad);
        }

        return canPaint;
    }

    public BornType GetBornType()
    {
        return currentBornType;
    }

    public void DoClearedLevelInChallengeModeAnimation(int levelNumber)
    {
        doClearedLevelInChallengeModeAnimation = true;
        clearedLevelInChallengeModeAnimationNumber = levelNumber;
    }

    public void DoneClearedLevelInChallengeModeAnimation()
    {
        doClearedLevelInChallengeModeAnimation = false;
    }

    public bool IsDoingClearedLevelInChallengeModeAnimation()
    {
        return doClearedLevelInChallengeModeAnimation;
    }

    public bool HasToDoClearedInChallengeModeAnimation(int levelNumber)
    {
        return doClearedLevelInChallengeModeAnimation && clearedLevelInChallengeModeAnimationNumber == levelNumber;
    }

    /// <summary>
    /// Sends Initialize to the new Born before reading its default max X speed, so the god mode
    /// baseline reflects the initialized physics. A null Born gives a baseline of 0.
    /// </summary>
    public void SetBorn(VD_LogicBorn b, BornType bornType)
    {
        born = b;
        currentBornType = bornType;

        if (born != null)
        {
            born.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
        }

        if (born != null)
        {
            initialBornMaxSpeedX = born.GetBornPhysics().maxVelocityDefault.x;
        }
        else
        {
            initialBornMaxSpeedX = 0;
        }
        // Reapplies the current god mode to the new Born, which also requests the palette HUD
        // again when god mode is on.
        SetGodMode(godModeActivated);
    }
    public void SetBornType(BornType bornType)
    {
        SetBornType(bornType, null);
    }
    /// <summary>
    /// Stores the Born that SetBornType may reuse the next time this type is requested.
    /// </summary>
    public void SetReusedBorn(GameObject reusedBornGameObject, BornType reusedBornTypeParam)
    {
        reusedBorn = reusedBornGameObject;
        reusedBornType = reusedBornTypeParam;
    }

    /// <summary>
    /// Swaps the Born for one of another type and moves it into the old one's place. Nothing
    /// happens when the type is unchanged, or when BabyBorn is requested after the
    /// ClearedLevelWithBabyBornTransform event. The new object is the passed one, else the reused
    /// Born when its type matches, else a fresh instance. The new Born takes over position,
    /// grounding and aura position, the old one is unregistered and disabled, and the old one is
    /// then kept for reuse.
    /// </summary>
    public void SetBornType(BornType bornType, GameObject newBornGameObject)
    {
        if (currentBornType != bornType)
        {
            // Moving to BabyBorn is blocked once the baby-born transform level has been cleared;
            // other types are unaffected.
            if (bornType != BornType.BabyBorn || !EventHappened(GameEvent.ClearedLevelWithBabyBornTransform))
            {
                VD_LogicBorn oldBorn = GetBorn();
                BornType oldBornType = GetBornType();

                // The type changes before the old Born is disabled, so GetBornType already reports
                // the new type during the swap.
                currentBornType = bornType;

                // Destroy current Born.
                if (born != null)
                {
                    SetBornEnabled(false);
                }

                // currentBorn still refers to the outgoing Born here, because born is replaced
                // only after the new object is chosen.
                VD_LogicBorn currentBorn = born;
                if (newBornGameObject == null)
                {
                    if (reusedBorn != null && reusedBornType == bornType)
                    {
                        // The reused Born is placed at the outgoing Born's transform and gets the
                        // PreReset, Reset and LateReset messages before it is used again.
                        RecycleGameObject(reusedBorn, currentBorn.transform.position, currentBorn.transform.rotation);
                        newBornGameObject = reusedBorn;
                    }
                    else
                    {
                        // The prefab is loaded from Resources by the enum name, so each BornType
                        // needs a resource with exactly that name. CreateGameObject initializes,
                        // resets and registers the new object.
                        newBornGameObject = CreateGameObject(Resources.Load(bornType.ToString()));
                    }
                }

                // The new Born is enabled and registered as a logic object, then its physics is
                // enabled explicitly, because SetBornEnabled leaves the physics disabled.
                born = newBornGameObject.GetComponent<VD_LogicBorn>();
                SetBornEnabled(true, born);
                born.GetBornPhysics().Enable();

                // Registers the new physics with the physics manager; the old Born's physics is
                // removed further down.
                physicsManager.AddPhysicsObject(born.GetBornPhysics());

                audioManager.RemoveGameObjectFx(currentBorn.gameObject);
                if (currentBorn != null)
                {
                    // The new Born is moved without collision checks, so it cannot be pushed out
                    // by terrain at the handover point.
                    born.GetBornPhysics().SetPositionWithoutDetectingCollisions(currentBorn.GetBornPhysics().GetPosition());
                    born.GetBornPhysics().SetGrounded(true);
                    born.GetAura().transform.position = currentBorn.GetAura().transform.position;
                    born.Reset();

                    // The old Born leaves the physics manager and the logic list, and its whole
                    // hierarchy is deactivated.
                    physicsManager.RemovePhysicsObjectFromManager(currentBorn.GetBornPhysics());
                    SetBornEnabled(false, currentBorn);
                }

                // The outgoing Born and its type become the reuse candidate for the next swap.
                SetReusedBorn(oldBorn.gameObject, oldBornType);
            }
        }
    }

    public void SetAllAutoPaintsFlashing(bool flashing)
    {
        autoPaintManager.SetAllAutoPaintsFlashing(flashing);
    }

    public bool HasActivatedBackGorundsLastFrame()
    {
        return backGorundManager.HasActivatedBackGorundsLastFrame();
    }

    /// <summary>
    /// Increments before the modulus, so with 5 successive calls return 1, 2, 3, 4, 0, 1, and so
    /// on.
    /// </summary>
    public int GetInitialToughUpdateFrame()
    {
        currentToughUpdateFrame++;
        currentToughUpdateFrame = currentToughUpdateFrame % numberOfToughUpdateFrames;
        return currentToughUpdateFrame;
    }

    public string GetFirstLevel()
    {
        return firstLevel;
    }
    public bool HasToSetNextLevelStartingGameState()
    {
        return this.setNextLevelStartingGameState;
    }
    public Color GetBurningColor(float perc)
    {
        return perc * burnColor;
    }
    public GameState GetNextLevelStartingGameState()
    {
        return nextLevelStartingGameState;
    }
    /// <summary>
    /// The two-argument LoadLevel clears setNextLevelStartingGameState, so it must run before the
    /// starting state is stored.
    /// </summary>
    public void LoadLevel(string level, bool changeSong, GameState startingGameState)
    {
        LoadLevel(level, changeSong);

        this.nextLevelStartingGameState = startingGameState;
        this.setNextLevelStartingGameState = true;
    }

    public CameraMode GetCameraMode()
    {
        return gameCamera.GetCameraMode();
    }

    public string GetLoadedLevelName()
    {
        return loadLevelName;
    }

    /// <summary>
    /// Returns -1 when there is no screen manager.
    /// </summary>
    public int GetCurrentScreenNumber()
    {
        if (screenManager != null)
        {
            return screenManager.GetCurrentScreenNumber();
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Only records the request; LateUpdate performs the load. The flag is chosen from the outgoing
    /// level's state: a tutorial level gives AfterTutorial, which takes priority over Challenge,
    /// and otherwise the flag is Normal.
    /// </summary>
    public void LoadLevel(string level, bool changeSong)
    {
        setNextLevelStartingGameState = false;
        loadAnotherLevel = true;
        loadLevelName = level;
        changeSongAfterLoadLevel = changeSong;

        if (IsTutorialLevel())
        {
            currentLevelFlag = LevelFlags.AfterTutorial;
        }
        else if (IsChallengeModeActivated())
        {
            currentLevelFlag = LevelFlags.Challenge;
        }
        else
        {
            currentLevelFlag = LevelFlags.Normal;
        }
    }

    /// <summary>
    /// Wraps around the screen list; for example with 4 screens, screen 3 goes to screen 0.
    /// </summary>
    public void TeleportToNextScreen()
    {
        TeleportToScreen((GetCurrentScreenNumber() + 1) % screenManager.levelScreens.Count);
    }

    /// <summary>
    /// An id without a screen is ignored. Otherwise auto-move stops and both the Born and the
    /// camera jump to the screen's camera center, the Born without collision checks.
    /// </summary>
    public void TeleportToScreen(int id)
    {
        VD_Screen screen = screenManager.GetScreen(id);
        if (screen != null)
        {
            born.SetAutoMove(false, MoveDirection.Stop);
            born.GetBornPhysics().SetPositionWithoutDetectingCollisions(screen.GetCameraCenter());

            gameCamera.ForceCameraPos(screen.GetCameraCenter());
        }
    }

    public void SetIsTutorialLevel(bool isTutorial)
    {
        isTutorialLevel = isTutorial;
    }

    public bool IsTutorialLevel()
    {
        return isTutorialLevel;
    }

    public void SetLevelTemperature(LevelTemperature temperature)
    {
        levelTemperature = temperature;
    }

    public LevelTemperature GetLevelTemperature()
    {
        return levelTemperature;
    }

    public void SetChallengeModeActivated(bool activated)
    {
        challengeModeActivated = activated;
    }

    public void SetTimePlayed(float timePlayed)
    {
        this.currentProfileTimePlayed = timePlayed;
    }

    public float GetTimePlayed()
    {
        return currentProfileTimePlayed;
    }

    public void SetHasPromptedRateApplication(bool hasPrompted)
    {
        this.hasPromptedRateApplication = hasPrompted;
    }

    public bool GetHasPromptedRateApplication()
    {
        return hasPromptedRateApplication;
    }

    public bool IsChallengeModeActivated()
    {
        return challengeModeActivated;
    }

    public bool IsLastLevel()
    {
        return Application.loadedLevelName.CompareTo(lastLevel) == 0;
    }

    /// <summary>
    /// God mode multiplies the Born's default max X speed by 3 from the stored baseline (4 becomes
    /// 12) and turns off object collisions; turning it off restores the baseline. Because the
    /// baseline is fixed, repeated calls do not compound the speed.
    /// </summary>
    public void SetGodMode(bool activated)
    {
        godModeActivated = activated;

        if (godModeActivated)
        {
            // Lets the next Update add the HudTerrainPainter element.
            addPalette = true;
            if (born != null)
            {
                born.GetBornPhysics().maxVelocityDefault.x = initialBornMaxSpeedX * 3.0f;
                born.SetIgnoreObjectCollisions(true);
            }
        }
        else
        {
            if (born != null)
            {
                born.GetBornPhysics().maxVelocityDefault.x = initialBornMaxSpeedX;
                born.SetIgnoreObjectCollisions(false);
            }
        }
    }

    public bool IsGodModeActivated()
    {
        return godModeActivated;
    }

    public bool IsFxPlaying(string fXName, GameObject gameObjectWhereFxComesFrom)
    {
        return audioManager.IsFxPlaying(fXName, gameObjectWhereFxComesFrom);
    }

    public void PreventFxFromPausing(string fxname, GameObject gameObjectWhereFxComesFrom)
    {
        audioManager.PreventFxFromPausing(fxname, gameObjectWhereFxComesFrom);
    }

    /// <summary>
    /// Positional playback by default; the other overloads pass ignorePosition and fade options
    /// through to the audio manager.
    /// </summary>
    public void PlayFx(string fXName, GameObject gameObjectWhereFxComesFrom)
    {
        audioManager.PlayFx(fXName, gameObjectWhereFxComesFrom, false);
    }

    public void PlayFx(string fXName, GameObject gameObjectWhereFxComesFrom, bool ignorePosition)
    {
        audioManager.PlayFx(fXName, gameObjectWhereFxComesFrom, ignorePosition);
    }

    public void PlayFx(string fXName, GameObject gameObjectWhereFxComesFrom, bool ignorePosition, bool fadeIn)
    {
        audioManager.PlayFx(fXName, gameObjectWhereFxComesFrom, ignorePosition, fadeIn);
    }

    public void StopFx(string fXName, GameObject gameObjectWhereFxComesFrom)
    {
        audioManager.StopFx(fXName, gameObjectWhereFxComesFrom);
    }

    public void StopFx(string fXName, GameObject gameObjectWhereFxComesFrom, bool fadeOut)
    {
        audioManager.StopFx(fXName, gameObjectWhereFxComesFrom, fadeOut);
    }

    // Level number to world color.
    public TerrainColor GetWorldColor()
    {
        // World by hundreds digit, 0 to 5 mapping to Black, Blue, Green, Brown, Red and Yellow;
        // for example 412 gives Red. Numbers outside that range give Black.
        switch (currentLevelNumber / 100)
        {
            case 0:
                return TerrainColor.Black;
            case 1:
                return TerrainColor.Blue;
            case 2:
                return TerrainColor.Green;
            case 3:
                return TerrainColor.Brown;
            case 4:
                return TerrainColor.Red;
            case 5:
                return TerrainColor.Yellow;
            default:
                return TerrainColor.Black;
        }
    }

    /// <summary>
    /// Returns the first inactive particle's GameObject, or null when the list is empty or every
    /// entry is active.
    /// </summary>
    private GameObject FindEmptySlot(ref List<VD_LogicParticle> particleList)
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            if (!particleList[i].IsActive())
            {
                return particleList[i].gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Moves the object, then resets its whole hierarchy through SendMessageReset.
    /// </summary>
    public void RecycleGameObject(GameObject go, Vector3 position, Quaternion rotation)
    {
        go.transform.position = position;
        go.transform.rotation = rotation;

        SendMessageReset(go);
    }

    /// <summary>
    /// Depth first, children before their parent. Each object gets PreReset, Reset and LateReset
    /// back to back, unlike ResetLevel, which finishes each phase for the whole scene before
    /// starting the next.
    /// </summary>
    public void SendMessageReset(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SendMessageReset(go.transform.GetChild(i).gameObject);
        }

        go.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
        go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        go.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Children receive Initialize before their parent.
    /// </summary>
    public void SendMessageInitialize(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            SendMessageInitialize(go.transform.GetChild(i).gameObject);
        }

        go.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Reuses an idle pooled particle, or creates and appends a new one, then starts it, clamps the
    /// scale, resizes its PackedSprite and shifts it for the anchor. Both paths deliver a reset
    /// object: CreateGameObject resets new instances, and RecycleGameObject resets reused ones.
    /// </summary>
    private VD_LogicParticle FindEmptyParticleSlotOrCreateNewParticle(ref List<VD_LogicParticle> particleList, UnityEngine.Object particlePrefab, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, string particleAnimation)
    {
        GameObject availableParticle = null;
        VD_LogicParticle particle = null;

        availableParticle = FindEmptySlot(ref particleList);
        if (availableParticle == null)
        {
            // Only the creation path grows the pool; recycled particles are already in the list.
            availableParticle = CreateGameObject(particlePrefab, position, rotation);
            particle = availableParticle.GetComponent<VD_LogicParticle>();
            particleList.Add(particle);
        }
        else
        {
            if (availableParticle != null)
            {
                RecycleGameObject(availableParticle, position, rotation);
                particle = availableParticle.GetComponent<VD_LogicParticle>();
                particle.transform.rotation = rotation;
            }
        }

        if (particle != null)
        {
            // An empty animation name keeps the particle's current animation.
            if (particleAnimation.CompareTo(string.Empty) != 0)
            {
                particle.particleAnimation = particleAnimation;
            }
            particle.StartParticle();

            // Scale particle and update it's position if the anchor changes

            if (particle.maxScale > 0 && scale > particle.maxScale)
            {
                // The maximum applies only when maxScale is positive; for example maxScale 2 and
                // scale 3 give 2.
                scale = particle.maxScale;
            }
            else if (scale < particle.minScale)
            {
                // Checked only when the maximum did not apply; for example minScale 0.5 and scale
                // 0 give 0.5.
                scale = particle.minScale;
            }
            {
                // Keeps the aspect ratio while scaling by height; for example 20x10 at scale 2
                // gives height 20 and width 40. A zero height gives ratio 0 and therefore width 0.
                float ratio;

                PackedSprite sprite = availableParticle.GetComponent<PackedSprite>();
                if (sprite.height != 0)
                {
                    ratio = sprite.width / sprite.height;
                }
                else
                {
                    ratio = 0;
                }

                sprite.height = sprite.height * scale;
                sprite.width = ratio * sprite.height;

                // Shifts the centered sprite by half its size toward the anchor. MiddleCenter and
                // any anchor not listed leave the position unchanged.
                switch (particleAnchor)
                {
                    case TextAnchor.LowerCenter:
                        // For example, a height of 20 moves the particle down by 10.
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x, availableParticle.transform.position.y - sprite.height * 0.5f, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.LowerLeft:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x - sprite.width * 0.5f, availableParticle.transform.position.y - sprite.height * 0.5f, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.LowerRight:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x + sprite.width * 0.5f, availableParticle.transform.position.y - sprite.height * 0.5f, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.MiddleCenter:
                        break;

                    case TextAnchor.MiddleLeft:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x - sprite.width * 0.5f, availableParticle.transform.position.y, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.MiddleRight:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x + sprite.width * 0.5f, availableParticle.transform.position.y, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.UpperCenter:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x, availableParticle.transform.position.y + sprite.height * 0.5f, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.UpperLeft:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x - sprite.width * 0.5f, availableParticle.transform.position.y + sprite.height * 0.5f, availableParticle.transform.position.z);
                        break;

                    case TextAnchor.UpperRight:
                        availableParticle.transform.position = new Vector3(availableParticle.transform.position.x + sprite.width * 0.5f, availableParticle.transform.position.y + sprite.height * 0.5f, availableParticle.transform.position.z);
                        break;

                    default:
                        break;
                }
            }
        }
        return particle;
    }

    /// <summary>
    /// Passes an empty animation name, which keeps the prefab's animation.
    /// </summary>
    public VD_LogicParticle InitParticle(ParticleType type, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale)
    {
        return InitParticle(type, particleAnchor, position, rotation, scale, string.Empty);
    }

    /// <summary>
    /// Chooses the pool and prefab for the type. Paint and StickedFloor prefabs come from the brush
    /// manager, the rest from this component's fields. An unknown type is printed and gives null.
    /// </summary>
    public VD_LogicParticle InitParticle(ParticleType type, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, string particleAnimation)
    {
        VD_LogicParticle particle = null;

        switch (type)
        {
            case ParticleType.Ice:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref iceParticles, iceParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.StickedFloor:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref stickedFloorParticles, brushManager.GetStickedFloorParticlePrefab(), particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.Bounce:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref bounceParticles, bounceParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.Paint:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref paintParticles, brushManager.GetPaintParticlePrefab(), particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.Sticked:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref stickedParticles, stickedStartParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.Fire:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref fireParticles, fireParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.Spark:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref sparkParticles, sparkParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.JumpStart:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref jumpParticles, jumpParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            case ParticleType.Cursor:
                particle = FindEmptyParticleSlotOrCreateNewParticle(ref cursorParticles, cursorParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
                break;
            default:
                print("Particle " + type + " not recognized");
                break;
        }

        return particle;
    }

    public VD_LogicCheckPoint FindStartingCheckPoint()
    {
        // Every checkpoint is first stamped with the current Born type and camera mode, so
        // whichever checkpoint saves later starts from the state at level setup.
        object[] allCheckPoints = FindObjectsOfType(typeof(VD_LogicCheckPoint));
        foreach (VD_LogicCheckPoint cp in allCheckPoints)
        {
            cp.SetBornTypeWhenSaved(currentBornType);
            cp.SetCameraModeWhenSaved(gameCamera.GetCameraMode());
        }

        foreach (VD_LogicCheckPoint cp in allCheckPoints)
        {
            // Returns the first checkpoint flagged as starting, in FindObjectsOfType order, or
            // null when none is flagged.
            if (cp.startingCheckPoint)
            {
                return cp;
            }
        }

        return null;
    }

    public void FinishAllCursorParticles()
    {
        for (int i = 0; i < cursorParticles.Count; i++)
        {
            cursorParticles[i].FinishParticle();
        }
    }

    public GameObject CreateGameObject(UnityEngine.Object prefab)
    {
        return CreateGameObject(prefab, Vector3.zero, Quaternion.identity);
    }

    public GameObject CreateGameObject(UnityEngine.Object prefab, Vector3 pos)
    {
        return CreateGameObject(prefab, pos, Quaternion.identity);
    }

    /// <summary>
    /// Registers audio voices, audio FX and VD_Logic components for the object and all its
    /// children, but only once canStartUpdating is set; before that, nothing is registered here.
    /// </summary>
    private void AddGameWorldManagerStuff(GameObject go)
    {
        if (canStartUpdating)
        {
            audioManager.AddGameObjectVoice(go);
            audioManager.AddGameObjectFx(go);

            VD_Logic logic = go.GetComponent<VD_Logic>();
            if (logic != null)
            {
                AddLogicObject(logic);
            }

            for (int i = 0; i < go.transform.childCount; i++)
            {
                AddGameWorldManagerStuff(go.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Turns off shadows on the root renderer only. Initialize and then Reset are broadcast,
    /// children first, and the object is registered last so its logic is not updated before it has
    /// been initialized.
    /// </summary>
    public GameObject CreateGameObject(UnityEngine.Object prefab, Vector3 pos, Quaternion rot)
    {
        GameObject res = Instantiate(prefab, pos, rot) as GameObject;
        if (res.renderer != null)
        {
            res.renderer.castShadows = false;
            res.renderer.receiveShadows = false;
        }

        SendMessageInitialize(res);
        SendMessageReset(res);

        AddGameWorldManagerStuff(res);

        return res;
    }

    /// <summary>
    /// Children go first, in reverse index order, so the remaining indices stay valid when
    /// DestroyImmediate removes them. Each object leaves the physics, logic and audio registries
    /// before it is destroyed. A null object is ignored.
    /// </summary>
    public void DestroyGameObject(GameObject go, bool immediate)
    {
        if (go != null)
        {
            for (int i = go.transform.childCount - 1; i >= 0; i--)
            {
                DestroyGameObject(go.transform.GetChild(i).gameObject, immediate);
            }

            physicsManager.RemovePhysicsObjectFromManager(go.GetComponent<VD_Physics>());
            RemoveLogicObject(go.GetComponent<VD_Logic>());
            audioManager.RemoveGameObjectFx(go);
            audioManager.RemoveGameObjectVoice(go);
            if (immediate)
            {
                DestroyImmediate(go);
            }
            else
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Sets every object in the hierarchy inactive, one by one, through the recursion.
    /// </summary>
    private void DisactivateGameObject(GameObject go)
    {
        go.active = false;

        for (int i = 0; i < go.transform.GetChildCount(); i++)
        {
            DisactivateGameObject(go.transform.GetChild(i).gameObject);
        }
    }

    public LevelFlags GetCurrentLevelFlags()
    {
        return currentLevelFlag;
    }

    /// <summary>
    /// An object is deactivated when any disabledLevelFlags entry equals the current flag, when any
    /// disabledUnlessEventHappened event has not happened, or when any disabledIfEventHappened
    /// event has happened. For example, flags {Challenge} in challenge mode deactivate it. Each
    /// loop stops at the first match.
    /// </summary>
    public void CheckLevelFlags()
    {
        object[] allObjects = FindObjectsOfType(typeof(VD_GameObjectLevelFlags));
        VD_GameObjectLevelFlags objFlags;
        bool disabled;
        int iterator;
        foreach (object o in allObjects)
        {
            objFlags = (VD_GameObjectLevelFlags)o;

            disabled = false;
            for (iterator = 0; iterator < objFlags.disabledLevelFlags.Length && !disabled; iterator++)
            {
                disabled = objFlags.disabledLevelFlags[iterator] == currentLevelFlag;
            }

            for (iterator = 0; iterator < objFlags.disabledUnlessEventHappened.Length && !disabled; iterator++)
            {
                disabled = !EventHappened(objFlags.disabledUnlessEventHappened[iterator]);
            }

            for (iterator = 0; iterator < objFlags.disabledIfEventHappened.Length && !disabled; iterator++)
            {
                disabled = EventHappened(objFlags.disabledIfEventHappened[iterator]);
            }

            if (disabled)
            {
                DisactivateGameObject(objFlags.gameObject);
            }
        }
    }

    /// <summary>
    /// Only empties the pool lists; the particle objects themselves are not destroyed here.
    /// </summary>
    private void ClearParticles()
    {
        iceParticles.Clear();
        stickedFloorParticles.Clear();
        bounceParticles.Clear();
        paintParticles.Clear();
        stickedParticles.Clear();
        fireParticles.Clear();
        sparkParticles.Clear();
        jumpParticles.Clear();
        cursorParticles.Clear();
    }

    /// <summary>
    /// Prewarms every pool with FX playback disabled, so creating and starting particles plays no
    /// sounds. All the created particles are finished afterwards, leaving them idle and ready for
    /// reuse.
    /// </summary>
    private void InitializeLevelParticles()
    {
        int i;
        VD_LogicParticle lastParticle;
        List<VD_LogicParticle> allParticles = new List<VD_LogicParticle>();
        audioManager.DisablePlayFX();
        ClearParticles();

        for (i = 0; i < preCreatedIceParticles; i++)
        {
            // A scale of 0 is raised to the particle's minScale by the clamp in
            // FindEmptyParticleSlotOrCreateNewParticle.
            lastParticle = InitParticle(ParticleType.Ice, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedStickedFloorParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.StickedFloor, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedBounceParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.Bounce, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedPaintParticles; i++)
        {
            // Paint particles are prewarmed with the "Black" animation instead of the prefab's
            // own.
            lastParticle = InitParticle(ParticleType.Paint, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f, "Black");
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedStickedParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.Sticked, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedFireParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.Fire, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedSparkParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.Spark, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedJumpParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.JumpStart, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        for (i = 0; i < preCreatedCursorParticles; i++)
        {
            lastParticle = InitParticle(ParticleType.Cursor, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0f);
            allParticles.Add(lastParticle);
        }

        // Finishing waits until every pool is filled, so particles started in this loop stay
        // active and are not handed out again as empty slots.
        for (i = 0; i < allParticles.Count; i++)
        {
            allParticles[i].FinishParticle();
        }
        audioManager.EnablePlayFX();
    }

    public void FinishAllParticles()
    {
        int iterator;
        for (iterator = 0; iterator < iceParticles.Count; iterator++)
        {
            iceParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < stickedFloorParticles.Count; iterator++)
        {
            stickedFloorParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < bounceParticles.Count; iterator++)
        {
            bounceParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < paintParticles.Count; iterator++)
        {
            paintParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < stickedParticles.Count; iterator++)
        {
            stickedParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < fireParticles.Count; iterator++)
        {
            fireParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < sparkParticles.Count; iterator++)
        {
            sparkParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < jumpParticles.Count; iterator++)
        {
            jumpParticles[iterator].FinishParticle();
        }

        for (iterator = 0; iterator < cursorParticles.Count; iterator++)
        {
            cursorParticles[iterator].FinishParticle();
        }
    }
    /**
    *   This method checks if the demo ended at the given level number.
    */
    public bool CheckIfDemoEnded(int levelNumber)
    {
        // For example, with maxDemoLevel 104, level 105 ends the demo only when isDemo is set.
        return levelNumber > maxDemoLevel && isDemo;
    }

    /// <summary>
    /// The order matters. The starting checkpoint is found first because the final reset respawns
    /// there, and the Born's physics is re-added after the physics manager has initialized the
    /// level. Logic objects are collected before the helpers and particles set up, the Born is
    /// hidden for story cutscenes, and the closing reset runs without a fade.
    /// </summary>
    private void InitializeGameObjects(bool isCutSceneStoryTelling)
    {
        isLoadingLevelAsync = false;

        currentCheckPoint = FindStartingCheckPoint();

        inputManager.InitializeLevel();
        menuManager.InitializeLevel();
        screenManager.InitializeLevelScreens();
        physicsManager.InitializeLevel();

        // physicsManager.InitializeLevel runs first, and the Born's physics is registered again
        // after it.
        if (born != null)
        {
            physicsManager.AddPhysicsObject(born.GetBornPhysics());
        }

        brushManager.InitializeLevel(currentLevelNumber);
        InitializeAllLogicGameObjects();

        audioManager.InitializeLevelFx();
        audioManager.InitializeLevelVoices();
        backGorundManager.InitializeLevel();
        autoPaintManager.InitializeLevel();
        spawnerMagentaManager.InitializeLevel();
        InitializeLevelParticles();

        // Cutscenes run without a visible or active Born.
        if (isCutSceneStoryTelling)
        {
            SetBornEnabled(false);
        }

        achievementChecker.InitializeLevel();
        // An immediate reset: it runs ResetLevel now instead of waiting for a fade.
        ResetAndReturnToLastCheckPoint(false);
        gameCamera.UpdateCamera();
        hudManager.InitializeLevel();

        CheckZ();
    }
    /// <summary>
    /// Diagnostic only: prints every active non-HUD object whose Z is below -9.5.
    /// </summary>
    private void CheckZ()
    {
        if (checkingZ)
        {
            object[] allObjects = FindObjectsOfType(typeof(GameObject));
            foreach (object o in allObjects)
            {
                GameObject go = (GameObject)o;
                if (go.transform.position.z < -9.5f && go.GetComponent<VD_HudElement>() == null)
                {
                    print(" POSITION < 9.5 - " + go.name + " " + go.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Resets the time scale and menu mode, then records the level in the profile. CheckLevelFlags
    /// runs before InitializeGameObjects, so objects it deactivates are missing from the
    /// FindObjectsOfType scans there, which only return active objects.
    /// </summary>
    public void InitializeLevel(int levelNumber, bool isCutSceneStoryTelling)
    {
        isLoadingLevelAsync = false;
        Time.timeScale = 1;
        isMenuMode = false;
        currentLevelNumber = levelNumber;
        this.profileManager.UpdateSelectedProfileLevel(currentLevelNumber, true);

        if (born != null)
        {
            // Only the Z changes here; the respawn position is applied later by ResetLevel.
            born.transform.position = new Vector3(born.transform.position.x, born.transform.position.y, bornZ);
        }

        if (debugging)
        {
            currentLevelFlag = debuggingLevelFlags;
            SetChallengeModeActivated(currentLevelFlag == LevelFlags.Challenge);
        }

        CheckLevelFlags();

        // Text packs are keyed by the loaded scene name; LateUpdate unloads the outgoing pack when
        // the level changes.
        textManager.LoadTextPack(Application.loadedLevelName);
        InitializeGameObjects(isCutSceneStoryTelling);


        hudManager.SetFocus(string.Empty);
    }

    /// <summary>
    /// After setup, the camera jumps to the screen that contains the checkpoint's respawn position,
    /// or the origin when there is no checkpoint.
    /// </summary>
    public void InitializeMenuMode()
    {
        isLoadingLevelAsync = false;
        isMenuMode = true;
        InitializeGameObjects(false);
        gameCamera.ForceCameraPos(screenManager.CalculateScreenByPosition(GetCurrentCheckPointRespawnPosition(), true).CalculateCamPos());

        hudManager.SetFocus(string.Empty);
    }

    public bool GetUnlockedOldSongs()
    {
        return profileManager.GetUnlockedOldSongs();
    }

    /// <summary>
    /// Follow-up reactions to a newly recorded event. They can chain, since SetGameEventHappened
    /// calls back into this method; for example GetBlueColor also records GetEraserColor.
    /// </summary>
    private void OnEventHappened(GameEvent e)
    {
        switch (e)
        {
            case GameEvent.YouAreBorn:
                SetAchievement(Achievements.YOU_ARE_BORN);
                break;
            case GameEvent.GetBlueColor:
                SetGameEventHappened(GameEvent.GetEraserColor);
                break;
            case GameEvent.GetYellowColor:
                physicsManager.SetElectricityCanBeCut(true);
                break;
            case GameEvent.GameCleared:
                // Clearing the game records level 101 and unlocks challenge mode. The old-songs
                // setting is marked unviewed only if the songs were not unlocked yet, and they are
                // unlocked and saved afterwards.
                profileManager.UpdateSelectedProfileLevel(101, true);
                SetGameEventHappened(GameEvent.UnlockedChallengeMode);
                if (!profileManager.GetUnlockedOldSongs())
                {
                    SetUnviewedSettings(SettingsUnviewedElements.HasViewedOldSongs);
                }
                SetAchievement(Achievements.BEAT_STORY);
                profileManager.SetUnlockedOldSongs();
                profileManager.SaveMetaProfileData();
                break;
            case GameEvent.GameClearedInChallengeMode:
                profileManager.UpdateSelectedProfileLevel(101, true);
                SetGameEventHappened(GameEvent.UnlockedNewBackground);
                SetAchievement(Achievements.BEAT_VOID);
                // Checked before the event is set below, so the unviewed marker is added only the
                // first time the language is unlocked.
                if (!EventHappened(GameEvent.UnlockedInternetLanguage))
                {
                    SetUnviewedSettings(SettingsUnviewedElements.HasViewedInternetLanguage);
                }
                SetGameEventHappened(GameEvent.UnlockedInternetLanguage);
                break;
            case GameEvent.ClearedAllLevelsInChallengeModeExceptLast:
                // Arms the animation that DoLastChallengeModeLevelAnimation reports once no
                // cleared-level animation is pending.
                this.doLastChallengeModeLevelAnimation = true;
                break;
            case GameEvent.AutoActivateChallengeModeAnimationDone:
                SetGameEventHappened(GameEvent.HasDoneUnlockedChallengeModeCutScene);
                SetGameEventHappened(GameEvent.HasShownUnlockedChallengeModeLabel);
                break;
            case GameEvent.AutoActivateInternetLanguageDone:
                SetGameEventHappened(GameEvent.HasDoneUnlockedInternetLanguageCutScene);
                SetGameEventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel);
                break;
            case GameEvent.UnlockedInternetLanguage:
                // When the text manager already has the language, its label is marked as shown;
                // the unlock is then stored and the meta profile saved.
                if (textManager.HasUnlockedInternetLanguage())
                {
                    SetGameEventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel);
                }
                textManager.SetHasUnlockedInternetLanguage(true);
                profileManager.SaveMetaProfileData();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The reactions in OnEventHappened run only when the profile manager returns true for the
    /// event.
    /// </summary>
    public bool SetGameEventHappened(GameEvent e)
    {
        if (profileManager.SetGameEventHappened(e))
        {
            OnEventHappened(e);
            return true;
        }

        return false;
    }
    public void SetGameEventNotHappened(GameEvent e)
    {
        profileManager.SetGameEventNotHappened(e);
    }

    public bool EventHappened(GameEvent e)
    {
        return profileManager.EventHappened(e);
    }

    public bool SetUnlockedMinigameHappened(UnlockedMinigames e)
    {
        return profileManager.SetUnlockedMinigameHappened(e);
    }

    public bool UnlockedMinigameHappened(UnlockedMinigames e)
    {
        return profileManager.UnlockedMinigameHappened(e);
    }

    public int GetUnlockedMinigameCount()
    {
        return profileManager.GetUnlockedMinigameCount();
    }

    public void RemoveUnlockedMinigameHappened(UnlockedMinigames e)
    {
        profileManager.RemoveUnlockedMinigameHappened(e);
    }

    public bool SetUnlockedArtGalleryHappened(UnlockedArtGallery e)
    {
        return profileManager.SetUnlockedArtGalleryHappened(e);
    }

    public bool UnlockedArtGalleryHappened(UnlockedArtGallery e)
    {
        return profileManager.UnlockedArtGalleryHappened(e);
    }

    public int GetUnlockedArtGalleryCount()
    {
        return profileManager.GetUnlockedArtGalleryCount();
    }

    public void RemoveUnlockedArtGalleryHappened(UnlockedArtGallery e)
    {
        profileManager.RemoveUnlockedArtGalleryHappened(e);
    }

    public bool SetUnviewedMinigame(ExtrasUnviewedMinigameEvents e)
    {
        return profileManager.SetUnviewedMinigame(e);
    }

    public bool UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
    {
        return profileManager.UnviewedMinigameHappened(e);
    }

    public void RemoveUnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
    {
        profileManager.RemoveUnviewedMinigameHappened(e);
    }

    public int GetUnviewedMinigameCount()
    {
        return profileManager.GetUnviewedMinigameCount();
    }

    public bool SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e)
    {
        return profileManager.SetUnviewedArtGallery(e);
    }

    public int GetUnviewedArtGalleryCount()
    {
        return profileManager.GetUnviewedArtGalleryCount();
    }

    public bool UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
    {
        return profileManager.UnviewedArtGalleryHappened(e);
    }
    /// <summary>
    /// Saves the game only when the profile manager reports that something was removed; the other
    /// remove wrappers here do not save.
    /// </summary>
    public void RemoveUnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
    {
        if (profileManager.RemoveUnviewedArtGalleryHappened(e))
        {
            profileManager.SaveGame();
        }
    }

    public bool SetUnviewedSettings(SettingsUnviewedElements e)
    {
        return profileManager.SetUnviewedSettings(e);
    }

    public bool UnviewedSettingsHappened(SettingsUnviewedElements e)
    {
        return profileManager.UnviewedSettingsHappened(e);
    }

    public void RemoveUnviewedSettingsHappened(SettingsUnviewedElements e)
    {
        profileManager.RemoveUnviewedSettings(e);
    }

    public int GetUnviewedSettingsCount()
    {
        return profileManager.GetUnviewedSettingsCount();
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// Contains is a linear scan, so each add costs time proportional to the list length, but
    /// duplicates never enter the list.
    /// </summary>
    public void AddLogicObject(VD_Logic logic)
    {
        if (!logicObjects.Contains(logic))
        {
            logicObjects.Add(logic);
        }
    }

    private void RemoveLogicObject(VD_Logic logic)
    {
        logicObjects.Remove(logic);
    }

    /// <summary>
    /// Rebuilds the list from every active VD_Logic. Persistent objects are registered but not sent
    /// Initialize. Other objects are initialized only when not initialized yet, and HUD elements
    /// that report isInitialized are skipped.
    /// </summary>
    private void InitializeAllLogicGameObjects()
    {
        logicObjects.Clear();

        object[] allObjects = FindObjectsOfType(typeof(VD_Logic));
        VD_HudElement hud;

        foreach (object o in allObjects)
        {
            VD_Logic l = (VD_Logic)o;
            AddLogicObject(l);

            if (!IsPersistent(l.gameObject))
            {
                hud = l.GetComponent<VD_HudElement>();
                if (!l.IsInitialized())
                {
                    if (hud == null || (hud != null && !hud.isInitialized))
                    {
                        l.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    public void SetBornEnabled(bool bornEnabled)
    {
        SetBornEnabled(bornEnabled, born);
    }

    /// <summary>
    /// Returns early whenever the born field is null, whichever object is passed. It expects
    /// children named BornPhysics and BornSprite plus an aura with
    /// VD_GraphicsSpriteWithMultipleAtlas components, so renaming them breaks every Born switch.
    /// </summary>
    public void SetBornEnabled(bool bornEnabled, VD_LogicBorn logicBorn)
    {
        if (born == null)
        {
            return;
        }

        VD_Logic logic = logicBorn.GetComponent<VD_Logic>();

        VD_Physics bornPhysics = (VD_Physics)logic.transform.FindChild("BornPhysics").GetComponent(typeof(VD_Physics));
        VD_GraphicsComponent logicSprite = logic.transform.FindChild("BornSprite").GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
        VD_GraphicsComponent logicAura = logicBorn.GetAura().GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();

        isBornEnabled = bornEnabled;

        if (bornEnabled)
        {
            logicBorn.gameObject.active = true;
            logicBorn.transform.FindChild("BornAura").gameObject.active = true;



            logicSprite.Enable();
            logicSprite.gameObject.active = true;

            logicAura.Enable();
            logicAura.gameObject.active = true;

            // The physics component is left disabled even when enabling. Callers that need
            // movement enable it afterwards, as SetBornType does.
            bornPhysics.Disable();
            bornPhysics.gameObject.active = true;



            // Born
            AddLogicObject(logicBorn);
            // Registers the Born, its physics, sprite and aura logic, and the aura itself; the
            // logic list skips duplicates, so repeated enabling is harmless.
            AddLogicObject(bornPhysics.GetComponent<VD_Logic>());
            AddLogicObject(logicSprite.GetComponent<VD_Logic>());
            AddLogicObject(logicAura.GetComponent<VD_Logic>());
            AddLogicObject(logicBorn.GetAura());

            audioManager.AddGameObjectFx(logicBorn.gameObject);
        }
        else
        {
            bornPhysics.Disable();
            logicSprite.Disable();

            logicAura.Disable();

            // Born
            RemoveLogicObject(logicBorn);
            RemoveLogicObject(bornPhysics.GetComponent<VD_Logic>());
            RemoveLogicObject(logicSprite.GetComponent<VD_Logic>());
            RemoveLogicObject(logicAura.GetComponent<VD_Logic>());
            RemoveLogicObject(logicBorn.GetAura());
            // Disabling also deactivates the whole Born hierarchy; enabling reactivates only the
            // root, the aura, sprite and physics objects named above.
            DisactivateGameObject(logicBorn.gameObject);
        }
    }

    /// <summary>
    /// The first Update after a reset counts as a pulse frame.
    /// </summary>
    private void ResetPulseTime()
    {
        currentPulseTime = 0.0f;
        isPulseFrame = true;
    }

    private bool IsPulseFrame()
    {
        return isPulseFrame;
    }

    /// <summary>
    /// For example, with pulseTime 0.5 and frames of 0.2 s, totals of 0.2 and 0.4 give no pulse and
    /// 0.6 gives one. The total then returns to 0 and the extra 0.1 is dropped.
    /// </summary>
    private void UpdatePulse()
    {
        currentPulseTime += Time.deltaTime;
        isPulseFrame = (currentPulseTime >= pulseTime);

        if (isPulseFrame)
        {
            currentPulseTime = 0;
        }
    }

    /// <summary>
    /// With fading, the reset waits until Update sees the black overlay opaque; without fading, it
    /// happens at once.
    /// </summary>
    public void ResetAndReturnToLastCheckPoint(bool fading)
    {
        if (fading)
        {
            isReturningToLastCheckPoint = true;
            hudLoading.SetColor(LoadingColor.Black);
            hudLoading.Show(true, false);
        }
        else
        {
            ResetLevel();
        }
    }

    /// <summary>
    /// Compares instance ids of the physics GameObjects; it needs a current Born.
    /// </summary>
    public bool IsBorn(VD_Physics phys)
    {
        return phys.gameObject.GetInstanceID() == GetBorn().GetBornPhysics().gameObject.GetInstanceID();
    }

    /// <summary>
    /// Clears the particles, brush and helpers, re-enables the Born and rewinds the screens and
    /// physics. It then sends PreReset, Reset and LateReset to every active object, each phase
    /// finishing across the whole scene before the next starts, and respawns the Born. HUD elements
    /// that are not initialized yet get no messages. The reset always ends with the game unpaused.
    /// </summary>
    private void ResetLevel()
    {
        currentPhysicsFramesToSkip = skipPhysicsFramesAtReset;
        FinishAllParticles();
        brushManager.Reset();
        activateChangeMode = false;

        backGorundManager.Reset();
        autoPaintManager.Reset();
        spawnerMagentaManager.Reset();
        ResetPulseTime();

        isReturningToLastCheckPoint = false;

        if (born != null)
        {
            SetBornEnabled(true);
        }

        if (currentCheckPoint != null)
        {
            screenManager.ReturnToLastCheckPoint(currentCheckPoint.GetCameraModeWhenSaved());
        }

        physicsManager.ReturnToLastCheckPoint();

        // One snapshot serves all three passes. Objects destroyed during a pass compare equal to
        // null under Unity's equality, so the null checks skip them.
        object[] allGameObjects = FindObjectsOfType(typeof(GameObject));
        foreach (object o in allGameObjects)
        {
            GameObject go = (GameObject)o;
            if (go != null)
            {
                VD_HudElement hud = go.GetComponent<VD_HudElement>();
                if (hud == null || (hud != null && hud.isInitialized))
                {
                    go.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        foreach (object o in allGameObjects)
        {
            GameObject go = (GameObject)o;
            if (go != null)
            {
                VD_HudElement hud = go.GetComponent<VD_HudElement>();
                if (hud == null || (hud != null && hud.isInitialized))
                {
                    go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        foreach (object o in allGameObjects)
        {
            GameObject go = (GameObject)o;
            if (go != null)
            {
                VD_HudElement hud = go.GetComponent<VD_HudElement>();
                if (hud == null || (hud != null && hud.isInitialized))
                {
                    go.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // The Born is placed at the respawn point at bornZ before the checkpoint's own respawn
        // logic runs.
        Vector3 respawnPosition = GetCurrentCheckPointRespawnPosition();
        if (born != null)
        {
            born.SetInitialPosition(new Vector3(respawnPosition.x, respawnPosition.y, this.bornZ));
            if (currentCheckPoint != null)
            {
                currentCheckPoint.RespawnBorn();
            }
        }

        hudLoading.Hide();
        if (currentCheckPoint != null)
        {
            screenManager.ResetCameraPosition();
        }

        achievementChecker.Reset();

        // Unpause runs unconditionally, so a reset started from a paused menu resumes play.
        Unpause();
    }

    public void SetCameraMode(CameraMode cameraMode, bool createStuffForCameraMode)
    {
        gameCamera.ChangeCameraMode(cameraMode, createStuffForCameraMode);
    }

    public void StartCheckPointEffect(int checkPointId, VD_LogicCheckPoint checkpoint)
    {
        StartPerformingCheckPointRemoveAllPaintings(checkPointId, checkpoint);
        autoPaintManager.StartCheckPointEffect();
    }

    public void UpdateCheckPointEffect()
    {
        autoPaintManager.UpdateCheckPointEffect();
    }

    public void EndCheckPointEffect(int checkPointId)
    {
        this.EndPerformingCheckPointRemoveAllPaintings(checkPointId);
        this.autoPaintManager.EndCheckPointEffect();
    }

    public VD_LogicBorn GetBorn()
    {
        return born;
    }

    public Vector3 GetBornPosition()
    {
        if (!isMenuMode && born != null)
        {
            return born.GetBornPhysics().transform.position;
        }
        else
        {
            return Vector3.zero;
        }
    }

    public bool IsCurrentCheckPointStartingCheckPoint()
    {
        if (currentCheckPoint != null)
        {
            return currentCheckPoint.startingCheckPoint;
        }
        else
        {
            return true;
        }
    }

    public Vector3 GetCurrentCheckPointRespawnPosition()
    {
        if (currentCheckPoint != null)
        {
            return currentCheckPoint.GetRespawnPosition();
        }
        return Vector3.zero;
    }

    public bool HasPermanentAutoPaints(VD_Terrain terrain)
    {
        return autoPaintManager.HasPermanentAutoPaints(terrain);
    }

    public VD_LogicCheckPoint GetCurrentCheckPoint()
    {
        return currentCheckPoint;
    }

    public VD_Terrain GetCurrentTerrain()
    {
        return born.GetCurrentTerrain();
    }

    /// <summary>
    /// Stamps the new checkpoint with the current Born type and camera mode, then sends SaveState
    /// to every active object so their state matches this checkpoint.
    /// </summary>
    public void SetCurrentCheckPoint(VD_LogicCheckPoint newCheckPoint)
    {
        currentCheckPoint = newCheckPoint;
        currentCheckPoint.SetBornTypeWhenSaved(currentBornType);
        currentCheckPoint.SetCameraModeWhenSaved(gameCamera.GetCameraMode());

        object[] allGameObjects = FindObjectsOfType(typeof(GameObject));
        foreach (object o in allGameObjects)
        {
            GameObject go = (GameObject)o;
            go.SendMessage("SaveState", SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool IsPaused()
    {
        return isPaused;
    }

    /// <summary>
    /// The camera is paused only on the transition into pause. Disabling control, pausing logic
    /// objects and pausing audio repeat on every call. Left mouse control stays enabled.
    /// </summary>
    public void Pause()
    {
        if (!isPaused)
        {
            gameCamera.Pause();
        }
        isPaused = true;

        inputManager.DisableControl();
        inputManager.SetCanControlMouseLeft(true);
        for (int i = 0; i < logicObjects.Count; i++)
        {
            logicObjects[i].SendMessage("Pause", SendMessageOptions.DontRequireReceiver);
        }
        audioManager.Pause();
    }

    /// <summary>
    /// No guard: every call unpauses all logic objects, audio and the camera.
    /// </summary>
    public void Unpause()
    {
        isPaused = false;

        inputManager.EnableControl();
        for (int i = 0; i < logicObjects.Count; i++)
        {
            logicObjects[i].SendMessage("Unpause", SendMessageOptions.DontRequireReceiver);
        }
        audioManager.Unpause();
        gameCamera.Unpause();
    }

    /// <summary>
    /// Logic objects flagged updateOnlyIfInsidePhysicsRadium update only within the physics radius
    /// of the Born; for example with a radius of 20, an object 25 units away is skipped. In menu
    /// mode the distance is measured from the origin.
    /// </summary>
    private void UpdateLogic()
    {
        for (int i = 0; i < logicObjects.Count; i++)
        {
            bool update = true;
            if (logicObjects[i].updateOnlyIfInsidePhysicsRadium)
            {
                float dist = Vector3.Distance(GetBornPosition(), logicObjects[i].GetPositionToCheckPhysicsRadium());
                update = dist <= physicsManager.physicsUpdateRadium;
            }

            if (update)
                logicObjects[i].UpdateLogic();
        }
    }

    public int GetLevelNumber()
    {
        return currentLevelNumber;
    }

    public void UpdateBackGorunds()
    {
        backGorundManager.UpdateBackgorunds();
    }

    /// <summary>
    /// Shows the white overlay and fades out FX; UpdateChangeMode finishes the switch from
    /// LateUpdate once the overlay is opaque.
    /// </summary>
    public void ActivateChangeMode()
    {
        hudLoading.Show(true, true);
        hudLoading.SetColor(LoadingColor.White);
        audioManager.FadeOutAllFxSounds();

        activateChangeMode = true;
    }

    /// <summary>
    /// Flips challenge mode (or the debug flags), then reloads the current scene without changing
    /// the song. LoadLevel then picks the level flag from the new challenge state.
    /// </summary>
    public void UpdateChangeMode()
    {
        if (activateChangeMode && hudLoading.IsOpaque())
        {
            activateChangeMode = false;

            if (!debugging)
            {
                SetChallengeModeActivated(!IsChallengeModeActivated());
            }
            else
            {
                if (debuggingLevelFlags == LevelFlags.Challenge)
                {
                    debuggingLevelFlags = LevelFlags.Normal;
                    SetChallengeModeActivated(false);
                }
                else
                {
                    debuggingLevelFlags = LevelFlags.Challenge;
                    SetChallengeModeActivated(true);
                }
            }
            LoadLevel(Application.loadedLevelName, false);
        }
    }

    public void RepaintAutoPaintsOfTerrain(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
    {
        autoPaintManager.RepaintAutoPaintsOfTerrain(terrain, ref totalRemovedPaintQuad);
    }

    public void FadeOutSong()
    {
        audioManager.FadeOutSong();
    }

    /// <summary>
    /// Per-frame driver. It exits early without a profile manager, after the max date, before
    /// canStartUpdating is set, and while a level loads asynchronously. It then updates the camera,
    /// the pulse and play time, physics, input, the Born and logic, and audio, runs any pending
    /// fading reset, and updates the quality watchdog and the profile.
    /// </summary>
    private void Update()
    {
        float dt = Time.deltaTime;
        if (profileManager == null)
            return;

        // Quitting also clears canStartUpdating, so the check below stops the rest of the frame.
        if (hasMaxDate && DateTime.Now > maxDate)
        {
            Application.Quit();
            canStartUpdating = false;
        }

        // Do not update until everything has loaded.
        if (canStartUpdating == false|| isLoadingLevelAsync)
        {
            // Nothing updates until setup is done and no scene is loading.
            return;
        }

        // The auto-paint repaint count starts from zero each frame, before anything can repaint.
        autoPaintManager.ResetNumRepaintsThisFrame();

        gameCamera.UpdateCamera();
        if (!IsPaused())
        {
            UpdatePulse();
            if (!isMenuMode)
            {
                // Play time stops growing at 5000 seconds.
                currentProfileTimePlayed += dt;
                if (currentProfileTimePlayed > 5000)
                {
                    currentProfileTimePlayed = 5000;
                }
            }
        }

        // The counter also counts down while paused, so skipped frames can elapse during a pause.
        if (currentPhysicsFramesToSkip > 0)
        {
            currentPhysicsFramesToSkip--;
        }

        if (!IsPaused() && dt > 0.0f)
        {
            // Physics runs only in the Playing or Minigame states, unpaused, with a positive delta
            // time, and after the skip counter has reached zero.
            if (menuManager.GetGameState() == GameState.Playing || menuManager.GetGameState() == GameState.Minigame)
            {
                if (currentPhysicsFramesToSkip <= 0)
                {
                    physicsManager.UpdatePhysics();
                }
            }
        }

        // Input and mouse updates run whether or not the game is paused.
        inputManager.UpdateInput();
        brushManager.UpdateMouse();

        if (!IsPaused() && dt > 0.0f)
        {
            if (born != null)
            {
                GetBorn().UpdateBornMovements();
            }

            UpdateLogic();

            achievementChecker.Update();
        }

        audioManager.UpdateAudio();

        // Finishes a fading reset once the black overlay is fully opaque.
        if (isReturningToLastCheckPoint && hudLoading.IsOpaque())
        {
            ResetLevel();
        }

        if (addPalette)
        {
            hudManager.AddHudElement("HudTerrainPainter");
            addPalette = false;
        }
        UpdateRateApp();

        mAutoQualityWatchdog.UpdateWathdog(dt);

        profileManager.Update();
    }

    /// <summary>
    /// Depth first; returns true when the object was destroyed. A persistent object is destroyed
    /// anyway when it holds a minigame controller manager. A child destroyed immediately leaves the
    /// child list, so the index steps back: with children A and B, destroying A at index 0 sends i
    /// to -1, and the next step checks B at index 0.
    /// </summary>
    private bool DestroyGameObjectAndSonsIfNotPersistent(GameObject go)
    {
        if (go != null)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                if (DestroyGameObjectAndSonsIfNotPersistent(go.transform.GetChild(i).gameObject))
                {
                    i--;
                }
            }

            if (go != null)
            {
                if (!IsPersistent(go) || IsMiniGameController(go))
                {
                    DestroyImmediate(go);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the object itself has a VD_Manager component that reports being a minigame
    /// controller.
    /// </summary>
    private bool IsMiniGameController(GameObject go)
    {
        VD_Manager managerMinigame = go.GetComponent<VD_Manager>();
        if (managerMinigame != null)
        {
            return managerMinigame.IsMinigameController();
        }
        return false;
    }

    private void UpdateRateApp()
    {
    }

    /// <summary>
    /// Drops the logic and particle references before anything is destroyed. The song object is
    /// destroyed only when the next level changes the song, since IsSong otherwise keeps it.
    /// Painting objects and the camera's void objects are removed, and then every remaining
    /// non-persistent hierarchy.
    /// </summary>
    private void DestroyAllNonPersistentGameObjects()
    {
        logicObjects.Clear();
        ClearParticles();
        brushManager.ReleaseBrushTextures();

        if (this.changeSongAfterLoadLevel == true)
        {
            audioManager.DestroySongGameObject();
        }

        physicsManager.DeleteAllPaintingObjects(true);
        gameCamera.DestroyVoidObjects();

        // Objects destroyed earlier in this loop compare equal to null under Unity's equality, so
        // the checks skip them.
        foreach (UnityEngine.Object o in FindObjectsOfType(typeof(GameObject)))
        {
            if (o != null)
            {
                GameObject go = (GameObject)o;
                if (go != null)
                {
                    DestroyGameObjectAndSonsIfNotPersistent(go);
                }
            }
        }
    }

    /// <summary>
    /// Every active object gets EndLevel before LateUpdate destroys the level.
    /// </summary>
    private void SendEndLevelMessageToAllGameObjects()
    {
        object[] allGameObjects = FindObjectsOfType(typeof(GameObject));
        foreach (object o in allGameObjects)
        {
            if (o != null)
            {
                GameObject go = (GameObject)o;
                go.SendMessage("EndLevel", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Persistent when any of the six tests holds. Every test except the sprite animation pump
    /// walks up to the root, so children of a persistent root are kept as well.
    /// </summary>
    private bool IsPersistent(GameObject go)
    {
        return BelongsToCamera(go) || BelongsToPersistentManager(go) || IsSong(go) || IsVoice(go) || IsSpriteAnimationPump(go) || IsFontResources(go);
    }

    private bool IsSpriteAnimationPump(GameObject go)
    {
        return go.GetComponent<SpriteAnimationPump>() != null;
    }

    /// <summary>
    /// Only the root is checked; for example a child anywhere under a root with a VD_Song counts as
    /// a song.
    /// </summary>
    private bool IsSong(GameObject go)
    {
        if (go.transform.parent == null)
        {
            return go.GetComponent<VD_Song>() != null;
        }
        else
        {
            return IsSong(go.transform.parent.gameObject);
        }
    }

    private bool IsFontResources(GameObject go)
    {
        if (go.transform.parent == null)
        {
            return go.GetComponent<VD_FontResources>() != null;
        }
        else
        {
            return IsFontResources(go.transform.parent.gameObject);
        }
    }

    private bool IsVoice(GameObject go)
    {
        if (go.transform.parent == null)
        {
            return go.GetComponent<VD_Voice>() != null;
        }
        else
        {
            return IsVoice(go.transform.parent.gameObject);
        }
    }

    private bool BelongsToCamera(GameObject go)
    {
        if (go.transform.parent == null)
        {
            return (go.GetComponent<VD_GameCamera>() != null || go.GetComponent<VD_PaintingsCamera>() != null);
        }
        else
        {
            return BelongsToCamera(go.transform.parent.gameObject);
        }
    }

    private bool BelongsToPersistentManager(GameObject go)
    {
        if (go.transform.parent == null)
        {
            return go.GetComponent<VD_Manager>() != null;
        }
        else
        {
            return BelongsToPersistentManager(go.transform.parent.gameObject);
        }
    }

    private bool BelongsToBorn(GameObject go)
    {
        if (go.transform.parent == null)
        {
            return go.GetComponent<VD_LogicBorn>() != null;
        }
        else
        {
            return BelongsToBorn(go.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Counts the paint particles whose state is not Disactivated.
    /// </summary>
    public int GetNumberOfPaintParticles()
    {
        int  i, count;
        count = 0;
        for (i = 0; i < paintParticles.Count; i++)
        {
            if (paintParticles[i].GetCurrentState() != LogicState.Disactivated)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// UpdateChangeMode runs first; it may call LoadLevel, and that load then happens in this same
    /// LateUpdate. The Born is re-enabled so its objects are active and found by the destroy scan.
    /// Unused assets are unloaded and garbage collected before the asynchronous load starts, and
    /// Update stays idle until level setup clears isLoadingLevelAsync.
    /// </summary>
    void LateUpdate()
    {
        UpdateChangeMode();
        if (loadAnotherLevel)
        {
            loadAnotherLevel = false;
            string prevName = Application.loadedLevelName;
            menuManager.SetGameState(GameState.LoadingNextLevel);
            SendEndLevelMessageToAllGameObjects();
            if (born != null)
            {
                SetBornEnabled(true);
            }
            DestroyAllNonPersistentGameObjects();
            Resources.UnloadUnusedAssets();
            GC.Collect();
            Application.LoadLevelAsync(loadLevelName);
            isLoadingLevelAsync = true;

            GC.Collect();
            // The asynchronous load has only started here, so loadedLevelName still names the
            // outgoing scene. Its text pack is unloaded unless that scene is Menu.
            if (Application.loadedLevelName.CompareTo("Menu") != 0)
            {
                textManager.UnLoadTextPack(prevName);
            }
        }
    }

    /// <summary>
    /// Cycles Blue, Green, Brown, Red, Yellow and back to Blue, returning to Blue at the first
    /// color not yet obtained; for example Green without GetBrownColor goes to Blue. Black returns
    /// the palette's last color, and any other color is returned unchanged.
    /// </summary>
    public TerrainColor GetNextColor()
    {
        TerrainColor currentColor = hudPalette.GetCurrentColor();
        TerrainColor nextColor = currentColor;

        switch (currentColor)
        {
            case TerrainColor.Black:
                nextColor = hudPalette.GetLastColor();
                break;
            case TerrainColor.Blue:
                if (EventHappened(GameEvent.GetGreenColor))
                {
                    nextColor = TerrainColor.Green;
                }
                else
                {
                    nextColor = TerrainColor.Blue;
                }
                break;
            case TerrainColor.Green:
                if (EventHappened(GameEvent.GetBrownColor))
                {
                    nextColor = TerrainColor.Brown;
                }
                else
                {
                    nextColor = TerrainColor.Blue;
                }
                break;
            case TerrainColor.Brown:
                if (EventHappened(GameEvent.GetRedColor))
                {
                    nextColor = TerrainColor.Red;
                }
                else
                {
                    nextColor = TerrainColor.Blue;
                }
                break;
            case TerrainColor.Red:
                if (EventHappened(GameEvent.GetYellowColor))
                {
                    nextColor = TerrainColor.Yellow;
                }
                else
                {
                    nextColor = TerrainColor.Blue;
                }
                break;
            case TerrainColor.Yellow:
                nextColor = TerrainColor.Blue;
                break;
        }
        return nextColor;
    }

    /// <summary>
    /// From Blue, jumps to the highest obtained color, checking Yellow down to Green, and stays
    /// Blue when none is obtained. The other colors step down one place without checking events.
    /// </summary>
    public TerrainColor GetPreviousColor()
    {
        TerrainColor currentColor = hudPalette.GetCurrentColor();
        TerrainColor nextColor = currentColor;

        switch (currentColor)
        {
            case TerrainColor.Black:
                nextColor = hudPalette.GetLastColor();
                break;
            case TerrainColor.Blue:
                if (EventHappened(GameEvent.GetYellowColor))
                {
                    nextColor = TerrainColor.Yellow;
                }
                else if (EventHappened(GameEvent.GetRedColor))
                {
                    nextColor = TerrainColor.Red;
                }
                else if (EventHappened(GameEvent.GetBrownColor))
                {
                    nextColor = TerrainColor.Brown;
                }
                else if (EventHappened(GameEvent.GetGreenColor))
                {
                    nextColor = TerrainColor.Green;
                }
                else
                {
                    nextColor = TerrainColor.Blue;
                }
                break;
            case TerrainColor.Green:
                nextColor = TerrainColor.Blue;
                break;
            case TerrainColor.Brown:
                nextColor = TerrainColor.Green;
                break;
            case TerrainColor.Red:
                nextColor = TerrainColor.Brown;
                break;
            case TerrainColor.Yellow:
                nextColor = TerrainColor.Red;
                break;
        }
        return nextColor;
    }

    #endregion Private methods

    public void SetMouseVisible(bool visible)
    {
        brushManager.ChangeMouseVisible(visible);
    }

    public bool GetRenderToTexturePaintingsActive()
    {
        return mRenderToTexturePaintingsActivated;
    }

    /// <summary>
    /// Hides the Paintings and PaintingsCamera children and adds the two mask values to the main
    /// camera; ActivateRenderToTexturePaintings subtracts the same values. The flag guard keeps the
    /// additions and subtractions paired, one per transition.
    /// </summary>
    public void DeactivateRenderToTexturePaintings()
    {
        if (GetRenderToTexturePaintingsActive())
        {
            mRenderToTexturePaintingsActivated = false;
            gameCamera.transform.FindChild("Paintings").gameObject.SetActive(false);
            gameCamera.transform.FindChild("PaintingsCamera").gameObject.SetActive(false);
            gameCamera.camera.cullingMask += 131072 + 262144;
        }
    }

    public void ActivateRenderToTexturePaintings()
    {
        if (!GetRenderToTexturePaintingsActive())
        {
            mRenderToTexturePaintingsActivated = true;
            gameCamera.transform.FindChild("Paintings").gameObject.SetActive(true);
            gameCamera.transform.FindChild("PaintingsCamera").gameObject.SetActive(true);
            gameCamera.camera.cullingMask -= 131072 + 262144;
        }
    }

    public int GetCurrentQuality()
    {
        return QualitySettings.GetQualityLevel();
    }

    public bool GetVSyncActive()
    {
        return mVSyncActivated;
    }

    public void DeactivateVSync()
    {
        if (GetVSyncActive())
        {
            mVSyncActivated = false;
            UpdateQualityMode();
        }
    }

    public void ActivateVSync()
    {
        if (!GetVSyncActive())
        {
            mVSyncActivated = true;
            UpdateQualityMode();
        }
    }

    public bool GetAutoQualityActive()
    {
        return mAutoQualityActivated;
    }

    public void DeactivateAutoQuality()
    {
        if (GetAutoQualityActive())
        {
            mAutoQualityActivated = false;
        }
    }

    /// <summary>
    /// The watchdog is reinitialized before auto quality turns back on, so it restarts its
    /// measurement.
    /// </summary>
    public void ActivateAutoQuality()
    {
        if (!GetAutoQualityActive())
        {

            // Reinitialize quality watchdog.
            mAutoQualityWatchdog.Initialize();
            mAutoQualityActivated = true;
        }
    }

    public bool GetHDTexturesActive()
    {
        return mHDTexturesActivated;
    }
    public bool GetFullscreen()
    {
        return mFullscreen;
    }

    public void DeactivateHDTextures()
    {
        if (mHDTexturesActivated)
        {
            mHDTexturesActivated = false;
            UpdateQualityMode();
            UpdateRTTSize();
        }
    }

    public void ActivateHDTextures()
    {
        if (!mHDTexturesActivated)
        {
            mHDTexturesActivated = true;
            UpdateQualityMode();
            UpdateRTTSize();
        }
    }

    /// <summary>
    /// The fullscreen change goes through the configuration manager singleton; only the local flag
    /// is kept here.
    /// </summary>
    public void DeactivateFullscreen()
    {
        if (mFullscreen)
        {
            mFullscreen = false;
            VD_ConfigurationManager.GetInstance().SetFullScreen(mFullscreen);
        }
    }

    public void ActivateFullscreen()
    {
        if (!mFullscreen)
        {
            mFullscreen = true;
            VD_ConfigurationManager.GetInstance().SetFullScreen(mFullscreen);
        }
    }

    /// <summary>
    /// Picks the quality level from two flags: HD textures with VSync gives 0, HD textures alone 1,
    /// VSync alone 2, and neither 3. The second argument applies expensive changes as well.
    /// </summary>
    private void UpdateQualityMode()
    {
        if (GetHDTexturesActive() && GetVSyncActive())
        {
            QualitySettings.SetQualityLevel(0, true);
        }

        else if (GetHDTexturesActive() && !GetVSyncActive())
        {
            QualitySettings.SetQualityLevel(1, true);
        }

        else if (!GetHDTexturesActive() && GetVSyncActive())
        {
            QualitySettings.SetQualityLevel(2, true);
        }

        else if (!GetHDTexturesActive() && !GetVSyncActive())
        {
            QualitySettings.SetQualityLevel(3, true);
        }
    }

    /// <summary>
    /// HD textures select the 2048 render texture size, otherwise 1024; the HD texture setters call
    /// this together with UpdateQualityMode.
    /// </summary>
    private void UpdateRTTSize()
    {
        if (GetHDTexturesActive())
            gameCamera.SetRTTat2048();
        else
            gameCamera.SetRTTat1024();
    }
}
