/*
 * Runs the front end as one state machine: SetGameState moves currentGameState between menu,
 * pause, loading, play and minigame states. Along the way it pauses or unpauses the world, tears
 * the old screen down with EndGameState and builds the new one with StartGameState. Each screen is
 * a set of named HUD elements that a Start handler adds, links for focus navigation and focuses,
 * and that its End handler removes. Update polls the few states that need per-frame work, plus a
 * pending first-level load. Initialize must run before Reset or any state change, and
 * InitializeLevel before main-menu transitions, because both cache the collaborators the handlers
 * use.
 */
using UnityEngine;

/// <summary>
/// Every screen change goes through SetGameState, so a new state needs a case in StartGameState and
/// in EndGameState. If its HUD should hide the world or count as a pause, it also needs an entry in
/// IsPauseGameState or IsMenuMode.
/// </summary>
public class VD_MenuManager : VD_Manager 
{
	/// <summary>
	/// The state whose HUD is currently shown. It is only assigned inside SetGameState, and it
	/// starts as NotInitialized after Initialize.
	/// </summary>
	protected GameState    currentGameState;
    /// <summary>
    /// Recorded only when SetGameState enters a pause state while the world is not yet paused.
    /// Moving from one pause screen to another therefore keeps the state that was active before the
    /// first pause, so resuming returns there.
    /// </summary>
    protected GameState    gameStateBeforePause;
	/// <summary>
	/// Set by SetGameState before EndGameState runs, so End handlers can see where the change is
	/// heading. EndSelectLevelMenuGameState relies on this to decide whether to keep
	/// mLastLevelSelector.
	/// </summary>
	protected GameState    nextGameState;

	/// <summary>
	/// Found by InitializeLevel or by the ForceMainMenu methods. UpdateVoidTransition dereferences
	/// it without a check, so any void transition needs it set first.
	/// </summary>
	private VD_HudMenuBackgroundControllerMainMenu   mainMenuVoidController;

	private VD_HudManager                 hudManager;
	private VD_GameWorldManager           gameWorldManager;
	private VD_InputManager               inputManager;
	private VD_ProfileManager             profileManager;
	private VD_TextManager                textManager;
	private VD_AudioManager               audioManager;
	private VD_HudLoading                 hudLoading;
	private VD_BrushManager               brushManager;
	private VD_AddsManager                addsManager;

    /// <summary>
    /// Created and initialized in Initialize. StartMainMenuGameState asks it, through
    /// CheckPromptRateApplication, whether to prompt every time the main menu opens.
    /// </summary>
    public RateApp                    rateApp;

	/// <summary>
	/// Seconds counted by Update during the first-time main menu. Only frames shorter than
	/// mTimeToWait add to it, and it is reset to zero each time the main menu starts.
	/// </summary>
	private float                                elapsedTimeSinceMainMenuStart;
	/// <summary>
	/// While true, the main menu keeps the loading overlay up and input disabled until
	/// startingMenuForFirstTimeDelay seconds have been counted. StartingMenuForFirstTime sets it;
	/// Update, EndMainMenuGameState and Reset clear it.
	/// </summary>
	private bool                                 sartingMenuForFirstTime;

	/// <summary>
	/// The state a void transition should end in. SetGameState stores the requested state here
	/// while currentGameState holds the transition state.
	/// </summary>
	private GameState    stateAfterVoidTransition;

	/// <summary>
	/// Seconds of counted frame time the first-time main menu waits before it hides the loading
	/// overlay and enables control.
	/// </summary>
	public float   startingMenuForFirstTimeDelay = 2f;

	public float   appearingBackgroundsZ = 301f;
	public float   currentBackgroundsZ = 300f;

	/// <summary>
	/// Name of the sound effect played through the audio manager when a confirmation screen (delete
	/// profile, back to main menu, reset level) starts.
	/// </summary>
	public string  alertSound = "FxAlert";

	/// <summary>
	/// Set by DoFadeOutAndLoadFirstLevel and polled by UpdateDoLoadingFirstLevel every Update. It
	/// is cleared as soon as the first level load is issued, so the load happens once per request.
	/// </summary>
	private bool   doLoadingFirstLevel;
	
	/// <summary>
	/// Level handed to gameWorldManager.InitializeLevel when LoadingPlayMode or
	/// LoadingCutSceneStoryTelling starts. It must be set with SetCurrentLevelNumber before
	/// switching to those states.
	/// </summary>
	private int    currentLevelNumber;
	
	/// <summary>
	/// Created in Initialize. Reset, GetKeyboardInput and the profile-name states all dereference
	/// it, so none of them may run before Initialize.
	/// </summary>
	private VD_KeyboardInput               keyboardInput;

	/// <summary>
	/// Profile slot the name-entry screen writes to. StartKeyboardInputProfileNameState copies it
	/// onto the on-screen profile button, and EndKeyboardInputProfileNameState creates, loads and
	/// selects the profile in this slot.
	/// </summary>
	private int    currentProfileSlot;
	/// <summary>
	/// Slot shown on the delete confirmation screen. It must be set with SetProfileSlotToDelete
	/// before entering DeleteProfileConfirmation.
	/// </summary>
	private int    profileSlotToDelete;
    
    /// <summary>
    /// One-shot request to refresh the level buttons. It is consumed by the next Update in a
    /// level-select state and cleared when a level-select screen ends, so a request never carries
    /// into a later visit.
    /// </summary>
    private bool   activateUpdateChallengeModeLevels;

	/// <summary>
	/// When true, StartPlayingGameState skips adding the terrain-painter HUD even if a color has
	/// been collected. Reset clears it.
	/// </summary>
	private bool   doNotAddPalette;
	/// <summary>
	/// Marks that the ad screen has already raised the loading overlay. UpdateAddsScreen only loads
	/// the starting level after this is set and the overlay is opaque; StartAddsScreenMenuState
	/// clears it.
	/// </summary>
	private bool   addLoadingScreenDone;

	/// <summary>
	/// Optional; set only by InitializeMinigameController. The minigame finish screen uses Unity's
	/// implicit bool check on it, so a missing controller just skips the trophy and finish effects.
	/// </summary>
	private VD_MiniGameController                 mMinigameController;

	/// <summary>
	/// World base (100, 200, ... 500) of the last level-select page shown, or 0 when level select
	/// was entered from elsewhere. StartSelectLevelMenuGameState uses it to choose the initial
	/// focus.
	/// </summary>
	private int    mLastLevelSelector;

	/// <summary>
	/// Scene objects found by name in InitializeLevel. SetGameState only touches them when
	/// quadMainMenu exists, and the two side objects are shown only on the main menu.
	/// </summary>
	private GameObject    quadMainMenu;
	private GameObject    costatsR;
	private GameObject    costatsL;



    public VD_MenuManager()
    {
    }

	/// <summary>
	/// Returns per-session menu values to their defaults, including the first-time delay counters.
	/// It calls keyboardInput.Reset, so it must follow Initialize.
	/// </summary>
	public void  Reset()
	{
		keyboardInput.Reset();
		currentProfileSlot = 0;
		SetDoNotAddPalette( false );
		mLastLevelSelector = 0;
		sartingMenuForFirstTime = false;
		mCurrentFrame = 0f;
		mTimeToWait = 0.2f;
	}

	/// <summary>
	/// The setters below are the handoff points for the profile and palette screens. They must be
	/// called before SetGameState enters the screen that reads the value.
	/// </summary>
	public void    SetCurrentInputProfileSlot( int slot ) { currentProfileSlot = slot; }
	public void    SetProfileSlotToDelete( int slot ) { profileSlotToDelete = slot; }
	public int     GetProfileSlotToDelete(){ return profileSlotToDelete; }

	public void    SetDoNotAddPalette( bool dontAdd ) { doNotAddPalette = dontAdd; }
	public bool    GetDoNotAddPalette() { return doNotAddPalette; }
    
	/// <summary>
	/// Caches the managers found in the scene, registers the loading, focus-point and achievement
	/// HUD elements, and loads the menu text pack. The order matters: base.Initialize comes first,
	/// and the HUD manager must be found before any AddHudElement call.
	/// </summary>
	public override void  Initialize()
    {
        // get some of the managers
		base.Initialize();

		// FindObjectOfType returns null when no such component is active in the scene. Every later
		// use of these fields assumes they were found.
		hudManager = (VD_HudManager) (FindObjectOfType( typeof( VD_HudManager ) ) );
		gameWorldManager = (VD_GameWorldManager) (FindObjectOfType( typeof( VD_GameWorldManager ) ) );
		inputManager = (VD_InputManager) (FindObjectOfType( typeof( VD_InputManager ) ) );
		profileManager = (VD_ProfileManager) (FindObjectOfType( typeof( VD_ProfileManager ) ) );
		textManager = (VD_TextManager) (FindObjectOfType( typeof( VD_TextManager ) ) );
		audioManager = (VD_AudioManager) (FindObjectOfType( typeof( VD_AudioManager ) ) );
		addsManager = (VD_AddsManager) (FindObjectOfType( typeof( VD_AddsManager ) ) );
		brushManager = (VD_BrushManager) (FindObjectOfType( typeof( VD_BrushManager ) ) );
        // RateApp receives the world and profile managers, so it must be created after both have
        // been located.
        rateApp = new RateApp();
		rateApp.Initialize( gameWorldManager, profileManager );

		// GameObject.Find returns null when no object named HudLoading exists, and the
		// GetComponent call then throws. The scene must contain this object before Initialize
		// runs.
		hudLoading = (VD_HudLoading)(GameObject.Find( "HudLoading" ).GetComponent( typeof( VD_HudLoading) ) );

		doLoadingFirstLevel = false;
		
		// NotInitialized differs from every real state, so the first SetGameState call always
		// passes the inequality guard and runs the full End/Start sequence.
		currentGameState = GameState.NotInitialized;
		
		// The loading overlays are registered once here and never removed by a state's End
		// handler, so they survive every screen change.
		hudManager.AddHudElement( "HudLoading" );
		hudManager.AddHudElement( "HudLoadingBall" );
		hudManager.AddHudElement( "HudLoadingStars" );

		hudManager.AddHudElement( "HudFocusPointLightSpark" );
		hudManager.AddHudElement( "HudFocusPointDarkness" );
		// The spark and achievement elements start force-hidden, so registering them does not make
		// them appear until other code shows them.
		hudManager.GetHudElement( "HudFocusPointLightSpark" ).ForceHide();

		hudManager.AddHudElement( "HudAchievement" );
		hudManager.GetHudElement( "HudAchievement" ).ForceHide();

		sartingMenuForFirstTime = false;

		activateUpdateChallengeModeLevels = false;

		// The keyboard reader is bound to the input manager here, so input-name screens only work
		// once Initialize has finished.
		keyboardInput = new VD_KeyboardInput();
		keyboardInput.Initialize( inputManager );
        
        // load used text packs
        // only global text pack
		textManager.LoadTextPack( "Menu" );
		
		// Beta builds also get a debug HUD element, registered once and kept for the session.
		if( gameWorldManager.isBeta )
		{
			hudManager.AddHudElement( "HudBetaDebug" );
		}
    }

	/// <summary>
	/// Looked up separately from Initialize, so callers must invoke it after the minigame scene's
	/// controller exists. Without it, mMinigameController stays null and the minigame finish screen
	/// skips its trophy calls.
	/// </summary>
	public void    InitializeMinigameController()
	{
		mMinigameController = (VD_MiniGameController) (FindObjectOfType( typeof( VD_MiniGameController ) ) );
	}

	/// <summary>
	/// Passes true as the third argument to PlayFx on this manager's own game object;
	/// StartGameState calls it before the confirmation screens.
	/// </summary>
	private void   PlayAlertSound()
	{
		audioManager.PlayFx( alertSound, gameObject, true );
	}

	public string  GetKeyboardInput()
	{
		return keyboardInput.GetInput();
	}
	
	/// <summary>
	/// Only stored here; the value takes effect when LoadingPlayMode or LoadingCutSceneStoryTelling
	/// starts and passes it to InitializeLevel.
	/// </summary>
	public void    SetCurrentLevelNumber( int levelNumber )
	{
		currentLevelNumber = levelNumber;
	}

    /// <summary>
    /// Per-frame handler for naming a profile from the profile menu. When reading finishes,
    /// non-empty text goes to MainMenu and empty text returns to SelectProfileMenu; otherwise the
    /// on-screen text is refreshed. The profile itself is created by
    /// EndKeyboardInputProfileNameState during that state change, not here.
    /// </summary>
    private void   UpdateKeyboardInputProfileName()
    {
        if( keyboardInput.FinishedReadingInput() )
        {
            // CompareTo returns 0 only for an equal string, so this branch is taken for any
            // non-empty name.
            if( keyboardInput.GetInput().CompareTo( string.Empty ) != 0 )
            {
                SetGameState( GameState.MainMenu );
            }
            else
            {
                SetGameState( GameState.SelectProfileMenu );
            }
        }
        else
        {
            UpdateKeyBoardInput();
        }
    }
    
	/// <summary>
	/// First-time variant: a finished, non-empty name starts the fade into the first level. A
	/// finished empty name does nothing, and the text stops updating because the else branch is
	/// skipped.
	/// </summary>
	private void   UpdateKeyboardInputProfileNameFirstTime()
	{
		if( keyboardInput.FinishedReadingInput() )
		{
			if( keyboardInput.GetInput().CompareTo( string.Empty ) != 0 )
			{
				DoFadeOutAndLoadFirstLevel();
			}
		}
		else
		{
			UpdateKeyBoardInput();
		}
	}

    /// <summary>
    /// Runs for every level-select world page and consumes the one-shot refresh request set by
    /// ActivateUpdateChallengeModeLevels. The flag is cleared before the refresh so the work
    /// happens once per request.
    /// </summary>
    private void UpdateSelectLevel()
    {
        if( activateUpdateChallengeModeLevels )
        {
            activateUpdateChallengeModeLevels = false;

			UpdateChallengeModeLevels();
        }
    }

	/// <summary>
	/// Two-phase ad exit. While the overlay is clear and the ad has been skipped, the overlay is
	/// shown and the step is marked. Once the overlay is opaque, the starting level is loaded, so
	/// the load always happens behind a fully covered screen.
	/// </summary>
	private void   UpdateAddsScreen()
	{
		if( hudLoading.IsClear() && addsManager.IsAddSkipped() )
		{
			hudLoading.Show();
			addLoadingScreenDone = true;
		}
		else if( addLoadingScreenDone
		     && hudLoading.IsOpaque() && addsManager.IsAddSkipped() )
		{
			// The second argument passed here is true, the same value used for the first-level
			// load.
			gameWorldManager.LoadLevel( gameWorldManager.startingLevel, true );
		}
	}

	/// <summary>
	/// Frame-time threshold for the first-time main menu delay. Frames shorter than this count
	/// toward the delay; Reset sets it to 0.2 and Update raises it by 0.1 when frames keep
	/// exceeding it.
	/// </summary>
	private float    mTimeToWait;
	/// <summary>
	/// Count of frames that were too slow to count toward the delay since the threshold was last
	/// raised.
	/// </summary>
	private float    mCurrentFrame;

    /// <summary>
    /// Skips everything until the base manager's canStartUpdating flag allows it. After that, it
    /// checks for a pending first-level load before running the handler for the current state.
    /// </summary>
    void Update ()
    {
		if( canStartUpdating == false )
		{
			return;
		}

		// This runs before the state switch and in every state, so a fade started from any screen
		// still issues its load when the overlay turns opaque.
		UpdateDoLoadingFirstLevel();
        
        // States without a case here need no per-frame work; their behaviour comes from Start/End
        // handlers and input callbacks.
        switch( currentGameState )
        {
        case GameState.KeyboardInputProfileName:
			{
	            UpdateKeyboardInputProfileName();

				break;
			}
		case GameState.KeyboardInputProfileNameFirstTime:
			{
				UpdateKeyboardInputProfileNameFirstTime();

				break;
			}
		case GameState.AddsScreen:
			{
				UpdateAddsScreen();

				break;
			}
        // All five world pages share the same per-frame work, which is only the deferred
        // challenge-mode refresh.
        case GameState.SelectLevelMenuWorld01:
			{
                UpdateSelectLevel();

				break;
			}
        case GameState.SelectLevelMenuWorld02:
			{
                UpdateSelectLevel();

				break;
			}
        case GameState.SelectLevelMenuWorld03:
			{
                UpdateSelectLevel();

				break;
			}
        case GameState.SelectLevelMenuWorld04:
			{
                UpdateSelectLevel();

				break;
			}
        case GameState.SelectLevelMenuWorld05:
			{
                UpdateSelectLevel();

				break;
			}
        // The transition states do nothing per frame here. SetGameState resolves them immediately
        // through UpdateVoidTransition.
        case GameState.VoidTransitionInside:
			{
				break;
			}
        case GameState.VoidTransitionOutside:
			{
				break;
			}
		case GameState.MainMenu:
			{
				// Holds the loading overlay until enough frame time has been counted. For example,
				// with the threshold at 0.2 and a delay of 2, a steady 60 fps (about 0.0167 s per
				// frame) counts every frame and releases after about 120 frames.
				if( sartingMenuForFirstTime )
				{
					hudLoading.ForceShow();

					// Frames slower than the threshold are not added, so a single long frame after
					// a load cannot end the delay early.
					if( Time.deltaTime < mTimeToWait )
					{
						elapsedTimeSinceMainMenuStart += Time.deltaTime;
					}
					else
					{
						// After more than 20 slow frames (mFramesToChangeTime), the threshold
						// rises by 0.1 so a slow device still progresses. For example, at a steady
						// 0.25 s per frame, 21 frames lift the threshold from 0.2 to 0.3, and then
						// about 8 counted frames reach 2 seconds. If Reset was never called, the
						// threshold starts at 0, so nothing counts until it has been raised.
						mCurrentFrame++;
						
						if( mCurrentFrame > mFramesToChangeTime )
						{
							mTimeToWait += 0.1f;
							mCurrentFrame = 0f;
						}
					}

					// Ends the first-time hold once: clearing the flag stops this block, the
					// overlay is hidden, and the control disabled by StartMainMenuGameState is
					// enabled again.
					if( elapsedTimeSinceMainMenuStart >= startingMenuForFirstTimeDelay )
					{
						sartingMenuForFirstTime = false;
						hudLoading.Hide();

						inputManager.EnableControl();
					}
				}

				break;
			}
        default:
            break;
        }
    }
    
	/// <summary>
	/// Number of slow frames tolerated before Update raises mTimeToWait.
	/// </summary>
	private float   mFramesToChangeTime                 = 20f;
	
	/// <summary>
	/// Polled every Update. The load waits until the overlay started by DoFadeOutAndLoadFirstLevel
	/// reports opaque, and the flag is cleared before loading so the level is requested only once.
	/// </summary>
	private void   UpdateDoLoadingFirstLevel()
	{
		if( doLoadingFirstLevel && hudLoading.IsOpaque() )
		{
			doLoadingFirstLevel = false;

			gameWorldManager.LoadLevel( gameWorldManager.firstLevel, true );
		}
	}
    
	private VD_LogicBornMainMenu         bornMainMenu;
	
	/// <summary>
	/// Starts the transition into the first level. It shows a black loading overlay, arms
	/// doLoadingFirstLevel for Update to finish, and fades the song out. The actual load is
	/// deferred until the overlay is opaque.
	/// </summary>
	public void    DoFadeOutAndLoadFirstLevel()
	{
		// The color is set before Show so the overlay fades in black.
		hudLoading.SetColor( LoadingColor.Black );

		hudLoading.Show( true, true );

		doLoadingFirstLevel = true;
		
		gameWorldManager.FadeOutSong();
	}
    
	/// <summary>
	/// Finishes a void transition by moving to the stored target state once the background
	/// controller reports no animation running. SetGameState calls it right after entering the
	/// transition state, so with no animation the target state starts in the same call.
	/// </summary>
	private void   UpdateVoidTransition()
	{
		if( mainMenuVoidController.IsDoingAnimation() == false )
		{
			SetGameState( stateAfterVoidTransition );
		}
	}
	
	/// <summary>
	/// Picks the world page to open from the selected profile's progress. Levels are numbered world
	/// base plus index, for example 305 is world 3, and the hundreds digit chooses the page.
	/// </summary>
	public GameState  GetDefaultSelectLevelState()
	{
		int lastLevelPlayed;

		// True once the game was cleared or challenge mode is active. In those cases the profile's
		// level may be above 500, and the last level played is used instead.
		bool   checkForLastWorldCleared = profileManager.EventHappened( GameEvent.GameCleared )
			                           || gameWorldManager.IsChallengeModeActivated();
		
		// Until the auto-activate challenge animation event has happened, the profile level is
		// updated with 101 (with true) before it is read below, which steers the page choice
		// toward world 1.
		if( checkForLastWorldCleared
	    			&& profileManager.EventHappened( GameEvent.AutoActivateChallengeModeAnimationDone ) == false )
    	{
    		profileManager.UpdateSelectedProfileLevel( 101, true );
    	}
		
		// When everything but the last level is cleared in challenge mode, the game is not yet
		// cleared in challenge mode, and no cleared animation is pending for the last played
		// level, the page comes from the final entry of levelNumbers.
		if( gameWorldManager.HasToDoClearedInChallengeModeAnimation(profileManager.GetSelectedProfileLastLevelPlayed())
		    == false && profileManager.EventHappened( GameEvent.ClearedAllLevelsInChallengeModeExceptLast )
		    	&& profileManager.EventHappened( GameEvent.GameClearedInChallengeMode ) == false )
		{
			// Takes the last element of levelNumbers. This assumes the array is non-empty; an
			// empty array would throw here.
			lastLevelPlayed = gameWorldManager.levelNumbers[ gameWorldManager.levelNumbers.Length - 1];
		}
		else if( checkForLastWorldCleared
		    	&& profileManager.GetSelectedProfileLevel() > 500 )
		{
			// A profile level above 500 after clearing says nothing about where the player is, so
			// the last level actually played decides the page. For example, a last played level of
			// 203 opens world 2.
			lastLevelPlayed = profileManager.GetSelectedProfileLastLevelPlayed();
		}
		else
		{
			lastLevelPlayed = profileManager.GetSelectedProfileLevel();
		}

		// Thresholds are checked from the top down, so 500 or more opens world 5, 400 to 499 world
		// 4, and so on. For example, 317 falls through the 500 and 400 checks and returns
		// SelectLevelMenuWorld03.
		if( lastLevelPlayed >= 500 )
		{
			return GameState.SelectLevelMenuWorld05;
		}
		else if( lastLevelPlayed >= 400 )
		{
			return GameState.SelectLevelMenuWorld04;
		}
		else if( lastLevelPlayed >= 300 )
		{
			return GameState.SelectLevelMenuWorld03;
		}
		else if( lastLevelPlayed >= 200 )
		{
			return GameState.SelectLevelMenuWorld02;
		}
		else if( lastLevelPlayed >= 100 )
		{
			return GameState.SelectLevelMenuWorld01;
		}
		
		// Values below 100, such as 0 for a profile with no progress, open no level page and
		// return to the main menu.
		return GameState.MainMenu;
	}
	
	/// <summary>
	/// Advances the keyboard reader and mirrors its text into the name-entry label each frame. It
	/// also shows the BackToMainMenu element only while the text is non-empty.
	/// </summary>
	private void   UpdateKeyBoardInput()
	{
		keyboardInput.UpdateKeyboardInput();
		
		// Found by name every frame. A ProfileToInputName object with an AssociatedText child
		// holding a TextMesh must exist during name entry, or this line throws.
		TextMesh   profileToInputName = GameObject.Find( "ProfileToInputName" ).transform.FindChild( "AssociatedText" ).GetComponent<TextMesh>();
		
		profileToInputName.text = keyboardInput.GetInput();

		// The element is removed again as soon as the text becomes empty, so clearing the name
		// hides it.
		if( profileToInputName.text.CompareTo( string.Empty ) == 0 )
		{
			hudManager.RemoveHudElement( "BackToMainMenu" );
		}
		else
		{
			hudManager.AddHudElement( "BackToMainMenu" );
		}
	}
	
    /// <summary>
    /// Cutscene storytelling counts as playing alongside Playing, so callers treat both as in-game.
    /// </summary>
    public bool    IsPlayingGameState()
    {
		return currentGameState == GameState.Playing || currentGameState == GameState.CutSceneStoryTelling;
    }
    
    /// <summary>
    /// States that SetGameState treats as pausing the world. Entering one of them from an unpaused
    /// world pauses it and records gameStateBeforePause, and leaving for any state not listed
    /// unpauses. The minigame finish and confirmation screens are included, so the world stays
    /// paused on them.
    /// </summary>
    public bool    IsPauseGameState( GameState gameState )
    {
    	return gameState == GameState.PauseMainMenu
			|| gameState == GameState.SelectLanguagePause
            || gameState == GameState.PauseSettingsMenu
			|| gameState == GameState.PauseMinigameSettingsMenu
			|| gameState == GameState.PauseConfirmResetLevel
			|| gameState == GameState.PauseHudPaletteConfirmResetLevel
            || gameState == GameState.PauseConfirmBackToMainMenu
            || gameState == GameState.MinigameFinish
			|| gameState == GameState.ConfirmMinigameBackToMainMenu
			|| gameState == GameState.ConfirmMinigameResetLevel
			|| gameState == GameState.MinigamePause
			|| gameState == GameState.ConfirmPauseMinigameBackToMainMenu
			|| gameState == GameState.ConfirmPauseMinigameResetLevel
			|| gameState == GameState.PauseQualityOptions;
    }
    
	/// <summary>
	/// Delegates to the loading overlay, which Initialize found by name.
	/// </summary>
	public bool    IsLoadingScreenActive()
	{
		return hudLoading.IsActive();
	}
	
    public GameState    GetGameState()
    {
        return currentGameState;
    }
	
    public GameState    GetNextGameState()
	{
		return nextGameState;
	}
	
    /// <summary>
    /// Returns to the state recorded when the world was first paused. Because it goes through
    /// SetGameState, the world is unpaused unless the recorded state is itself a pause state.
    /// </summary>
    public void    SetGameStateBeforePause()
	{
		SetGameState( gameStateBeforePause );
	}
	
    public GameState    GetGameStateBeforePause()
    {
		return gameStateBeforePause;
    }
	
	/// <summary>
	/// True for any state that is not gameplay, loading into gameplay, or one of the listed pause
	/// and minigame screens. The list is not the same as IsPauseGameState:
	/// PauseHudPaletteConfirmResetLevel and PauseMinigameSettingsMenu are pause states that still
	/// count as menu mode here.
	/// </summary>
	public bool    IsMenuMode( GameState state )
	{
		bool ret = state != GameState.CutSceneStoryTelling 
		        && state != GameState.LoadingCutSceneStoryTelling
				&& state != GameState.LoadingPlayMode
		        && state != GameState.PauseMainMenu
				&& state != GameState.PauseSettingsMenu
		        && state != GameState.SelectLanguagePause
		        && state != GameState.PauseConfirmResetLevel
		        && state != GameState.PauseConfirmBackToMainMenu
		        && state != GameState.Minigame
		        && state != GameState.Playing
		        && state != GameState.MinigameFinish
				&& state != GameState.ConfirmMinigameBackToMainMenu
				&& state != GameState.ConfirmMinigameResetLevel
				&& state != GameState.MinigamePause
				&& state != GameState.ConfirmPauseMinigameBackToMainMenu
				&& state != GameState.ConfirmPauseMinigameResetLevel
				&& state != GameState.PauseQualityOptions;

		return ret;
	}

    /// <summary>
    /// The single way to change screens. It runs scene toggles, pause bookkeeping, EndGameState for
    /// the old state and StartGameState for the new one, with an optional void-transition detour.
    /// Requesting the state already current does nothing, so use ReloadState to rebuild the current
    /// screen.
    /// </summary>
    public void    SetGameState( GameState newGameState )
    {
        // Without this guard, re-entering the same state would remove and re-add the same HUD
        // elements and move focus.
        if( currentGameState != newGameState )
        {
			// Unity's implicit bool check is false for a missing or destroyed object, so scenes
			// without the black quad skip all of these renderer toggles.
			if( quadMainMenu )
			{
				if( newGameState == GameState.SettingsMenu || newGameState == GameState.KeyboardInputProfileName 
				   || newGameState == GameState.KeyboardInputProfileNameFirstTime || newGameState == GameState.SelectProfileMenu
				   || newGameState == GameState.DeleteProfileConfirmation || newGameState == GameState.SelectLanguageFirstTime
				   || newGameState == GameState.SelectControlsFirstTime || newGameState == GameState.SelectLanguage
				   || newGameState == GameState.QualityOptions )
				{
					quadMainMenu.renderer.enabled = false;
				}
				else
				{
					quadMainMenu.renderer.enabled = false;
				}
				
				// The two side objects are visible only on the main menu. Because the block is
				// guarded by quadMainMenu, they must also exist whenever the quad does.
				if( newGameState == GameState.MainMenu )
				{
					costatsL.renderer.enabled = true;
					costatsR.renderer.enabled = true;
				}
				else
				{
					costatsL.renderer.enabled = false;
					costatsR.renderer.enabled = false;
				}
			}

            // Pause bookkeeping happens before any End handler, so EndPlayingGameState already
            // sees the world paused when it decides whether to stop sounds.
            if( IsPauseGameState( newGameState )
			   && gameWorldManager.IsPaused() == false )
            {
                gameWorldManager.Pause();

                // This assignment happens only on the unpaused-to-paused step. Going from
                // PauseMainMenu to PauseSettingsMenu leaves it pointing at Playing.
                gameStateBeforePause = currentGameState;
            }
            else if( IsPauseGameState( newGameState ) == false
			   && gameWorldManager.IsPaused() )
            {
                // Any move to a state outside IsPauseGameState resumes the world, including moves
                // to menus such as LoadingMenuMode.
                gameWorldManager.Unpause();
            }

			// Stored before EndGameState so End handlers can inspect the destination through
			// GetNextGameState.
			nextGameState = newGameState;
			
            // The old screen is always ended with the real target state, even when a void
            // transition is inserted below.
            EndGameState( currentGameState, newGameState );

            // Main-menu-to-submenu changes go through VoidTransitionInside first. The matching
            // submenu-to-main-menu changes use VoidTransitionOutside.
            if( StateNeedsInsideVoidTransition( currentGameState, newGameState ) )
            {
				// The transition state is started, not the requested one; the requested state is
				// deferred.
				StartGameState( currentGameState, GameState.VoidTransitionInside );

                // Remembered so UpdateVoidTransition can finish the change. It is written before
                // currentGameState changes, so the recursive SetGameState sees the transition
                // state as current.
                stateAfterVoidTransition = newGameState;
                
                newGameState = GameState.VoidTransitionInside;

				// currentGameState becomes the transition state, so the nested SetGameState passes
				// the inequality guard and ends the transition state before starting the target.
				currentGameState = newGameState;

				// If no animation is running, this immediately calls SetGameState with the stored
				// target. That makes the whole change complete within this call, and
				// bornMainMenu.UpdateLogic then runs in both the inner and the outer call.
				UpdateVoidTransition();
            }
            else if( StateNeedsOutsideVoidTransition( currentGameState, newGameState ) )
            {
				StartGameState( currentGameState, GameState.VoidTransitionOutside );

                stateAfterVoidTransition = newGameState;
                
                newGameState = GameState.VoidTransitionOutside;

				currentGameState = newGameState;

				UpdateVoidTransition();
            }
            else
            {
				// The normal path: start the new screen, then record it as current. Start handlers
				// therefore still see the previous state in currentGameState.
				StartGameState( currentGameState, newGameState );
			
				currentGameState = newGameState;
            }

			// The main-menu logic object is refreshed after every real state change, but only in
			// scenes where InitializeLevel found one.
			if( bornMainMenu != null )
			{
				bornMainMenu.UpdateLogic();
			}
        }
    }

    /// <summary>
    /// Lists the main-menu exits that are routed through VoidTransitionInside. Any pair not listed
    /// changes directly.
    /// </summary>
    private bool    StateNeedsInsideVoidTransition( GameState oldGameState, GameState newState )
    {
		return oldGameState == GameState.MainMenu && newState == GameState.ExtrasMenu
            || oldGameState == GameState.MainMenu && newState == GameState.SettingsMenu
            || oldGameState == GameState.MainMenu && newState == GameState.SelectProfileMenu
			|| oldGameState == GameState.MainMenu && newState == GameState.KeyboardInputProfileNameFirstTime
			|| oldGameState == GameState.MainMenu && newState == GameState.SelectLanguage
			|| oldGameState == GameState.MainMenu && newState == GameState.SelectControlsFirstTime;
    }
    
    /// <summary>
    /// Lists the returns to the main menu that are routed through VoidTransitionOutside.
    /// KeyboardInputProfileName and the first-time language screen are included here, although they
    /// are not entered through the inside list.
    /// </summary>
    private bool    StateNeedsOutsideVoidTransition( GameState oldGameState, GameState newState )
    {
		return oldGameState == GameState.SettingsMenu && newState == GameState.MainMenu
			|| oldGameState == GameState.ExtrasMenu && newState == GameState.MainMenu
			|| oldGameState == GameState.SelectProfileMenu && newState == GameState.MainMenu
            || oldGameState == GameState.KeyboardInputProfileName && newState == GameState.MainMenu
			|| oldGameState == GameState.KeyboardInputProfileNameFirstTime && newState == GameState.MainMenu
			|| oldGameState == GameState.SelectLanguage && newState == GameState.MainMenu
			|| oldGameState == GameState.SelectLanguageFirstTime && newState == GameState.MainMenu;
    }
    
    /// <summary>
    /// Rebuilds the current screen by ending and starting it in place. Passing false keeps focus
    /// and navigation as they are. Pause bookkeeping, nextGameState and void transitions are
    /// skipped because SetGameState is bypassed.
    /// </summary>
    public void    ReloadState()
    {
		EndGameState( currentGameState, currentGameState, false );
        StartGameState( currentGameState, currentGameState, false );
    }

	/// <summary>
	/// Caches the scene objects that exist only in the loaded level. It must run after each scene
	/// load before main-menu states change, because EndMainMenuGameState calls bornMainMenu.Hide
	/// without a check.
	/// </summary>
	public void    InitializeLevel()
	{
		mainMenuVoidController = (VD_HudMenuBackgroundControllerMainMenu)(FindObjectOfType( typeof( VD_HudMenuBackgroundControllerMainMenu ) ) );
		bornMainMenu = (VD_LogicBornMainMenu)(FindObjectOfType( typeof( VD_LogicBornMainMenu ) ) );

		// GameObject.Find only returns active objects; any of these may be null in scenes that
		// lack them.
		quadMainMenu = GameObject.Find( "BlackQuadMainMenu" );
		costatsL = GameObject.Find( "CostatsA" );
		costatsR = GameObject.Find( "CostatsB" );
	}





	//////////////////////////////////////////////
	// CHANGE STATE METHODS

	private void    StartGameState( GameState oldGameState, GameState newState, bool aChangeHudElement = true )
	{
		// Dispatches on the new state to its Start handler. aChangeHudElement is false only from
		// ReloadState and tells handlers not to move focus. oldGameState is passed on where a
		// screen depends on where it came from, such as the level-select focus.
		switch( newState )
		{
        // Both loading states hand currentLevelNumber to the world manager, and the second
        // argument selects cutscene (true) or play (false) loading.
        case GameState.LoadingPlayMode:
            {
				gameWorldManager.InitializeLevel( currentLevelNumber, false );

                break;
            }
        case GameState.LoadingCutSceneStoryTelling:
            {
				gameWorldManager.InitializeLevel( currentLevelNumber, true );

                break;
            }
		// Menu mode loading goes through a separate world-manager entry that takes no level
		// number.
		case GameState.LoadingMenuMode:
			{
				gameWorldManager.InitializeMenuMode();
				
				break;
			}
		case GameState.SettingsMenu:
		{
			StartSettingsMenuGameState( aChangeHudElement );
			
			break;
		}
        case GameState.PauseSettingsMenu:
                {
                    StartPauseSettingsMenuGameState( aChangeHudElement );

                    break;
                }
		case GameState.PauseMinigameSettingsMenu:
		{
			StartPauseMinigameSettingsMenu( aChangeHudElement );
			
			break;
		}
		case GameState.SelectProfileMenu:
			{
				StartSelectProfileMenuGameState( aChangeHudElement );
				
				break;
			}
		// The alert plays before the confirmation HUD is built, for this state and the two pause
		// confirmations below.
		case GameState.DeleteProfileConfirmation:
			{
				PlayAlertSound();

				StartDeleteProfileConfirmationGameState( aChangeHudElement );
				
				break;
			}
		// Each world page passes its level-number base (100 to 500), which
		// StartSelectLevelMenuGameState uses to pick the elements and remembers in
		// mLastLevelSelector.
		case GameState.SelectLevelMenuWorld01:
			{
				StartSelectLevelMenuGameState( 100, oldGameState, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld02:
			{
				StartSelectLevelMenuGameState( 200, oldGameState, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld03:
			{
				StartSelectLevelMenuGameState( 300, oldGameState, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld04:
			{
				StartSelectLevelMenuGameState( 400, oldGameState, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld05:
			{
				StartSelectLevelMenuGameState( 500, oldGameState, aChangeHudElement );
				
				break;
			}
		case GameState.MainMenu:
			{
				StartMainMenuGameState( aChangeHudElement );
                
				break;
			}
		case GameState.Playing:
			{
                StartPlayingGameState( aChangeHudElement );
			
				break;
			}
		case GameState.PauseMainMenu:
			{
                StartPauseGameState( aChangeHudElement );
			
				break;
			}
		case GameState.EndDemoScreen:
			{
				StartEndDemoScreenGameState( aChangeHudElement );
				
				break;
			}
		case GameState.Achievements:
			{
				StartAchievementsGameState( aChangeHudElement, oldGameState );
				
				break;
			}
		case GameState.Quit:
			{
				StartQuitState( aChangeHudElement );
				
				break;
			}
		
		// Both name-entry states build the same screen. They differ only in their Update handler,
		// their ESC target and, at the end, the StartedGame event.
		case GameState.KeyboardInputProfileName:
			{
				StartKeyboardInputProfileNameState( aChangeHudElement );
			
				break;
			}
			
		case GameState.KeyboardInputProfileNameFirstTime:
			{
				StartKeyboardInputProfileNameState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectControlsFirstTime:
			{
				StartSelectControlsFirstTimeState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLanguageFirstTime:
			{
				StartSelectLanguageFirstTimeState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLanguage:
			{
				StartSelectLanguageState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLanguagePause:
			{
				StartSelectLanguagePauseState( aChangeHudElement );
				
				break;
			}
		case GameState.PauseHudPaletteConfirmResetLevel:
			{
				StartPauseHudPaletteConfirmResetLevelState( aChangeHudElement );
				
				break;
			}
        case GameState.CutSceneStoryTelling:
            {
		        StartCutSceneStoryTellingState( aChangeHudElement );
			
				break;
            }
        case GameState.ExtrasMenu:
            {
			    StartExtrasMenuState( aChangeHudElement );
			
				break;
            }
        case GameState.PauseConfirmBackToMainMenu:
            {
				PlayAlertSound();

                StartPauseConfirmBackToMainMenuState( aChangeHudElement );
                
				break;
            }
        case GameState.PauseConfirmResetLevel:
            {
				PlayAlertSound();

                StartPauseConfirmResetLevelState( aChangeHudElement );
                
				break;
            }
		case GameState.PurchaseFullMenu:
		{
			StartPurchaseFullMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.PurchaseWaiting:
		{
			StartPurchaseWaitingMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.AddsScreen:
		{
			StartAddsScreenMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.LoadingNextLevel:
		{
			StartLoadingNextLevelMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.VoidTransitionInside:
		{
			StartVoidTransitionInsideMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.VoidTransitionOutside:
		{
			StartVoidTransitionOutsideMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.Minigame:
		{
			StartMinigameState( aChangeHudElement );
			
			break;
		}
		case GameState.MinigameFinish:
		{
			StartMinigameFinishState( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmMinigameBackToMainMenu:
		{
			StartConfirmMinigameBackToMainMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmMinigameResetLevel:
		{
			StartConfirmMinigameResetLevel( aChangeHudElement );
			
			break;
		}
		case GameState.MinigamePause:
		{
			StartMinigamePause( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmPauseMinigameBackToMainMenu:
		{
			StartConfirmPauseMinigameBackToMainMenu( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmPauseMinigameResetLevel:
		{
			StartConfirmPauseMinigameResetLevel( aChangeHudElement );
			
			break;
		}
		case GameState.ArtGallery:
		{
			StartArtGalleryMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.QualityOptions:
		{
			StartQualityOptions( aChangeHudElement );
			
			break;
		}
		case GameState.PauseQualityOptions:
		{
			StartPauseQualityOptions( aChangeHudElement );
			
			break;
		}
		default:
			break;
		}
	}

	/// <summary>
	/// Dispatches on the old state to its End handler, before the new state starts. When
	/// aChangeHudElement is true, focus is cleared up front so no removed element keeps it.
	/// </summary>
	private void    EndGameState( GameState oldGameState, GameState newState, bool aChangeHudElement = true )
	{
        if( aChangeHudElement )
        {
            hudManager.SetFocus( string.Empty );
        }

		// States with no case here have nothing to tear down, such as the void transition states,
		// which have empty handlers.
		switch( oldGameState )
		{
		// Each loading state ends by forcing the overlay fully shown and then hiding it, so the
		// overlay fades out from opaque, and it passes 2 to SkipFrames.
		case GameState.LoadingPlayMode:
			{
				hudLoading.ForceShow();
				hudLoading.Hide();
				hudLoading.SkipFrames( 2 );

				break;
			}
		case GameState.LoadingMenuMode:
			{
				hudLoading.ForceShow();
				hudLoading.Hide();
				hudLoading.SkipFrames(2);

				break;
			}
		case GameState.LoadingCutSceneStoryTelling:
			{
				hudLoading.ForceShow();
				hudLoading.Hide();
				hudLoading.SkipFrames(2);

				break;
			}
		case GameState.SettingsMenu:
		{
			EndSettingsMenuGameState( aChangeHudElement );
			
			break;
		}
		case GameState.SelectProfileMenu:
			{
				EndSelectProfileMenuGameState( aChangeHudElement );
				
				break;
			}
		case GameState.DeleteProfileConfirmation:
			{
				EndDeleteProfileConfirmationGameState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld01:
			{
				EndSelectLevelMenuGameState( 100, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld02:
			{
				EndSelectLevelMenuGameState( 200, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld03:
			{
				EndSelectLevelMenuGameState( 300, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld04:
			{
				EndSelectLevelMenuGameState( 400, aChangeHudElement );
				
				break;
			}
		case GameState.SelectLevelMenuWorld05:
			{
				EndSelectLevelMenuGameState( 500, aChangeHudElement );
				
				break;
			}
		case GameState.MainMenu:
			{
				EndMainMenuGameState( aChangeHudElement );

				break;
			}
		// The target state is passed along so that pausing can keep sound effects running.
		case GameState.Playing:
			{
				EndPlayingGameState( newState, aChangeHudElement );

				break;
			}
		case GameState.PauseMainMenu:
			{
				EndPauseGameState( aChangeHudElement );
				
				break;
			}
		case GameState.EndDemoScreen:
			{
				EndEndDemoScreenGameState( aChangeHudElement );
				
				break;
			}
		case GameState.Achievements:
			{
				EndAchievementsGameState( aChangeHudElement );
				
				break;
			}
		case GameState.PauseSettingsMenu:
                {
			        EndPauseSettingsMenuGameState( aChangeHudElement );

				    break;
                }
        case GameState.PauseMinigameSettingsMenu:
        {
            EndPauseMinigameSettingsGameState( aChangeHudElement );
            
            break;
        }
		case GameState.Quit:
			{
				EndQuitState( aChangeHudElement );
				
				break;
			}
			
		case GameState.KeyboardInputProfileName:
			{
				EndKeyboardInputProfileNameState( aChangeHudElement );
			
				break;
			}
			
		// Shares teardown with the regular name entry. When a name was typed, the profile is
		// created inside EndKeyboardInputProfileNameState first, and then the StartedGame event is
		// recorded.
		case GameState.KeyboardInputProfileNameFirstTime:
			{
				EndKeyboardInputProfileNameState( aChangeHudElement );

				// GetInput is read after the End handler has hidden the keyboard, so the typed
				// text must still be available at that point.
				if( keyboardInput.GetInput().CompareTo( string.Empty ) != 0 )
				{
					gameWorldManager.SetGameEventHappened( GameEvent.StartedGame );
				}

				break;
			}
		case GameState.SelectControlsFirstTime:
			{
				EndSelectControlsFirstTimeState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLanguageFirstTime:
			{
				EndSelectLanguageFirstTimeState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLanguage:
			{
				EndSelectLanguageState( aChangeHudElement );
				
				break;
			}
		case GameState.SelectLanguagePause:
			{
				EndSelectLanguagePauseState( aChangeHudElement );
				
				break;
			}
		case GameState.PauseHudPaletteConfirmResetLevel:
			{
				EndPauseHudPaletteConfirmResetLevelState( aChangeHudElement );
				
				break;
			}
        case GameState.CutSceneStoryTelling:
            {
		        EndCutSceneStoryTellingState( aChangeHudElement );
			
				break;
            }
        case GameState.ExtrasMenu:
            {
			    EndExtrasMenuState( aChangeHudElement );
			
				break;
            }
        case GameState.PauseConfirmBackToMainMenu:
            {
                EndPauseConfirmBackToMainMenuState( newState, aChangeHudElement );

				break;
            }
        case GameState.PauseConfirmResetLevel:
            {
                EndPauseConfirmResetLevelState( aChangeHudElement );

				break;
            }
		case GameState.PurchaseFullMenu:
		{
			EndPurchaseFullMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.PurchaseWaiting:
		{
			EndPurchaseWaitingMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.AddsScreen:
		{
			EndAddsScreenMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.LoadingNextLevel:
		{
			EndLoadingNextLevelMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.VoidTransitionInside:
		{
			EndVoidTransitionInsideMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.VoidTransitionOutside:
		{
			EndVoidTransitionOutsideMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.Minigame:
		{
			EndMinigameState( aChangeHudElement );
			
			break;
		}
		case GameState.MinigameFinish:
		{
			EndMinigameFinishState( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmMinigameBackToMainMenu:
		{
			EndConfirmMinigameBackToMainMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmMinigameResetLevel:
		{
			EndConfirmMinigameResetLevel( aChangeHudElement );
			
			break;
		}
		case GameState.MinigamePause:
		{
			EndMinigamePause( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmPauseMinigameBackToMainMenu:
		{
			EndConfirmPauseMinigameBackToMainMenu( aChangeHudElement );
			
			break;
		}
		case GameState.ConfirmPauseMinigameResetLevel:
		{
			EndConfirmPauseMinigameResetLevel( aChangeHudElement );
			
			break;
		}
		case GameState.ArtGallery:
		{
			EndArtGalleryMenuState( aChangeHudElement );
			
			break;
		}
		case GameState.QualityOptions:
		{
			EndQualityOptions( aChangeHudElement );

			break;
		}
		case GameState.PauseQualityOptions:
		{
			EndPauseQualityOptions( aChangeHudElement );

			break;
		}
		default:
			break;
		}
	}

    /// <summary>
    /// Quality options opened from settings: the shared quality elements plus a back button and the
    /// main-menu background, with focus on the display label.
    /// </summary>
    private void StartQualityOptions( bool aChangeHudElement )
    {
		hudManager.AddHudElement( "QualitySettingsBackToSettings" );
		hudManager.AddHudElement( "MainMenu-Background" );
		AddQualityOptionsElements( aChangeHudElement );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "DisplayLabel" );
		}
	}

	/// <summary>
	/// Leaving quality options saves both the game and the meta profile data, so changes persist
	/// even when ESC is used.
	/// </summary>
	private void    EndQualityOptions( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "QualitySettingsBackToSettings" );
		hudManager.RemoveHudElement( "MainMenu-Background" );
		RemoveQualityOptionsElements( aChangeHudElement );

		// Saved after the elements are removed; the same pair of saves follows every settings-type
		// screen.
		profileManager.SaveGame();
		profileManager.SaveMetaProfileData();
	}

    /// <summary>
    /// Pause-menu variant of quality options. It uses the pause background and a back button to
    /// pause settings; the shared elements and focus are the same.
    /// </summary>
    private void StartPauseQualityOptions( bool aChangeHudElement )
    {
		hudManager.AddHudElement( "PauseQualityOptionsBackToPauseSettings" );
		hudManager.AddHudElement( "HudPauseBackground" );
		AddQualityOptionsElements( aChangeHudElement );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "DisplayLabel" );
		}
	}

	private void    EndPauseQualityOptions( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "PauseQualityOptionsBackToPauseSettings" );
		hudManager.RemoveHudElement( "HudPauseBackground" );
		RemoveQualityOptionsElements( aChangeHudElement );

		profileManager.SaveGame();
		profileManager.SaveMetaProfileData();
	}

    /// <summary>
    /// Minigame pause confirmation for going back to the main menu; focus starts on Yes.
    /// </summary>
    private void StartConfirmPauseMinigameBackToMainMenu( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "ConfirmPauseMinigameBackToMainMenuIcon" );
        hudManager.AddHudElement( "ConfirmPauseMinigameBackToMainMenuLabel" );
        hudManager.AddHudElement( "ConfirmPauseMinigameBackToMainMenuNo" );
        hudManager.AddHudElement( "ConfirmPauseMinigameBackToMainMenuYes" );
		hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "ConfirmPauseMinigameBackToMainMenuYes" );
        }
    }
    
	/// <summary>
	/// The element names removed here must match those added in the Start handler exactly, because
	/// removal is by name.
	/// </summary>
	private void    EndConfirmPauseMinigameBackToMainMenu( bool aChangeHudElement )
	{
        hudManager.RemoveHudElement( "ConfirmPauseMinigameBackToMainMenuIcon" );
        hudManager.RemoveHudElement( "ConfirmPauseMinigameBackToMainMenuLabel" );
        hudManager.RemoveHudElement( "ConfirmPauseMinigameBackToMainMenuNo" );
        hudManager.RemoveHudElement( "ConfirmPauseMinigameBackToMainMenuYes" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	private void StartConfirmPauseMinigameResetLevel( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "ConfirmPauseMinigameResetLevelIcon" );
        hudManager.AddHudElement( "ConfirmPauseMinigameResetLevelLabel" );
        hudManager.AddHudElement( "ConfirmPauseMinigameResetLevelNo" );
        hudManager.AddHudElement( "ConfirmPauseMinigameResetLevelYes" );
		hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "ConfirmPauseMinigameResetLevelYes" );
        }
	}
    
	private void    EndConfirmPauseMinigameResetLevel( bool aChangeHudElement )
	{
        hudManager.RemoveHudElement( "ConfirmPauseMinigameResetLevelIcon" );
        hudManager.RemoveHudElement( "ConfirmPauseMinigameResetLevelLabel" );
        hudManager.RemoveHudElement( "ConfirmPauseMinigameResetLevelNo" );
        hudManager.RemoveHudElement( "ConfirmPauseMinigameResetLevelYes" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Builds the minigame pause menu with focus on Resume. Entering it pauses the world through
	/// SetGameState, since MinigamePause is a pause state.
	/// </summary>
	private void StartMinigamePause( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "HudPauseMinigameBackToMainMenu" );
        hudManager.AddHudElement( "HudPauseMinigameResetLevel" );
        hudManager.AddHudElement( "HudPauseMinigameResumeGame" );
		hudManager.AddHudElement( "HudPauseMinigameSettingsMenu" );
        hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "HudPauseMinigameResumeGame" );
        }
	}
    
	private void    EndMinigamePause( bool aChangeHudElement )
	{
        hudManager.RemoveHudElement( "HudPauseMinigameBackToMainMenu" );
        hudManager.RemoveHudElement( "HudPauseMinigameResetLevel" );
        hudManager.RemoveHudElement( "HudPauseMinigameResumeGame" );
		hudManager.RemoveHudElement( "HudPauseMinigameSettingsMenu" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

    /// <summary>
    /// The minigame needs no menu HUD. Its End handler only clears focus and navigation.
    /// </summary>
    private void StartMinigameState( bool aChangeHudElement )
    {
	}
    
	private void    EndMinigameState( bool aChangeHudElement )
	{
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Loads the art gallery text pack before adding elements, so their text can resolve. It adds
	/// pages 0 to 8 and initializes the low-resolution image button.
	/// </summary>
	private void StartArtGalleryMenuState( bool aChangeHudElement )
	{
		textManager.LoadTextPack( "ArtGallery" );

		hudManager.AddHudElement( "ExtrasBackToMainMenu" );
		hudManager.AddHudElement( "MainMenu-Background" );
		hudManager.AddHudElement( "ArtGalleryBackground" );
		hudManager.AddHudElement( "ExtrasLabel" );
		hudManager.AddHudElement( "NextPageButton" );

		// ImageLow is fetched but not added here; its Init runs each time the gallery opens.
		// GetHudElement must find it, or this line throws.
		hudManager.GetHudElement( "ImageLow" ).GetComponent<VD_HudButtonArtGalleryLowResolution>().Init();

		hudManager.AddHudElement( "Page0" );
		hudManager.AddHudElement( "Page1" );
		hudManager.AddHudElement( "Page2" );
		hudManager.AddHudElement( "Page3" );
		hudManager.AddHudElement( "Page4" );
		hudManager.AddHudElement( "Page5" );
		hudManager.AddHudElement( "Page6" );
		hudManager.AddHudElement( "Page7" );
		hudManager.AddHudElement( "Page8" );
	}
	
	/// <summary>
	/// Unloads the gallery text pack and removes the gallery elements, including
	/// PreviousPageButton, which other gallery code may have added.
	/// </summary>
	private void EndArtGalleryMenuState( bool aChangeHudElement )
	{
		textManager.UnLoadTextPack( "ArtGallery" );

		hudManager.RemoveHudElement( "MainMenu-Background" );
		hudManager.RemoveHudElement( "ArtGalleryBackground" );
		hudManager.RemoveHudElement( "ExtrasLabel" );
		hudManager.RemoveHudElement( "NextPageButton" );
		hudManager.RemoveHudElement( "PreviousPageButton" );
		hudManager.RemoveHudElement( "ExtrasBackToMainMenu" );
		
		// The low-resolution image button clears the HUD elements it added itself; it is looked up
		// in the scene because it is not cached.
		VD_HudButtonArtGalleryLowResolution   buttonArtGallery = (VD_HudButtonArtGalleryLowResolution)(FindObjectOfType( typeof( VD_HudButtonArtGalleryLowResolution ) ) );
		buttonArtGallery.RemoveAllHudElements();

		hudManager.RemoveHudElement( "Page0" );
		hudManager.RemoveHudElement( "Page1" );
		hudManager.RemoveHudElement( "Page2" );
		hudManager.RemoveHudElement( "Page3" );
		hudManager.RemoveHudElement( "Page4" );
		hudManager.RemoveHudElement( "Page5" );
		hudManager.RemoveHudElement( "Page6" );
		hudManager.RemoveHudElement( "Page7" );
		hudManager.RemoveHudElement( "Page8" );
	}
	
	
	/// <summary>
	/// Adds the game-over score screen with focus on Reset Level, then shows the trophy and spawns
	/// the finish effect when a minigame controller was found.
	/// </summary>
	private void StartMinigameFinishState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "BackgroundFinish" );
		hudManager.AddHudElement( "BackToMainMenu" );
		hudManager.AddHudElement( "ResetLevel" );
		hudManager.AddHudElement( "GameOverLabel" );
		hudManager.AddHudElement( "FinalScore" );
		hudManager.AddHudElement( "ScoreLabel" );
		hudManager.AddHudElement( "BackgroundEndMinigame" );
		hudManager.AddHudElement( "FlagBack" );
		hudManager.AddHudElement( "FlagTop" );
        
		if( aChangeHudElement )
		{
			hudManager.SetFocus( "ResetLevel" );
		}

		// The controller is null unless InitializeMinigameController ran in this scene, in which
		// case the finish effects are skipped.
		if( mMinigameController )
		{
			mMinigameController.ShowTrophy();
			mMinigameController.SpawnFinish();
		}
	}
	
	/// <summary>
	/// Also removes the new-record and try-more labels, which are not added in the Start handler
	/// and may have been added by score code.
	/// </summary>
	private void EndMinigameFinishState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "BackgroundFinish" );
		hudManager.RemoveHudElement( "BackToMainMenu" );
		hudManager.RemoveHudElement( "ResetLevel" );
		hudManager.RemoveHudElement( "GameOverLabel" );
		hudManager.RemoveHudElement( "FinalScore" );
		hudManager.RemoveHudElement( "NewRecordLabel" );
		hudManager.RemoveHudElement( "TryMoreLabel" );
		hudManager.RemoveHudElement( "ScoreLabel" );
		hudManager.RemoveHudElement( "BackgroundEndMinigame" );
		hudManager.RemoveHudElement( "FlagBack" );
		hudManager.RemoveHudElement( "FlagTop" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation(); 
		}

		// Hides the trophy only if a controller exists, matching the check in the Start handler.
		if( mMinigameController )
		{
			mMinigameController.HideTrophy();
		}
	}

	
	private void StartVoidTransitionInsideMenuState( bool aChangeHudElement )
	{
	}
	
	private void EndVoidTransitionInsideMenuState( bool aChangeHudElement )
	{
	}
	
	
	private void StartVoidTransitionOutsideMenuState( bool aChangeHudElement )
	{
	}
	
	private void EndVoidTransitionOutsideMenuState( bool aChangeHudElement )
	{
	}


	private void StartLoadingNextLevelMenuState( bool aChangeHudElement )
	{
	}
	
	private void EndLoadingNextLevelMenuState( bool aChangeHudElement )
	{
	}



    /// <summary>
    /// Entering play turns god mode off outside debugging builds, adds the terrain painter once any
    /// color has been collected, and unpauses the world.
    /// </summary>
    private void    StartPlayingGameState( bool aChangeHudElement )
    {
		if( gameWorldManager.debugging )
        {
		}
		else
        {
			gameWorldManager.SetGodMode( false );
        }

        // Any one of the six color events is enough to show the painter.
        if( gameWorldManager.EventHappened( GameEvent.GetBlueColor )
			|| gameWorldManager.EventHappened( GameEvent.GetEraserColor )
			|| gameWorldManager.EventHappened( GameEvent.GetBrownColor )
			|| gameWorldManager.EventHappened( GameEvent.GetGreenColor )
			|| gameWorldManager.EventHappened( GameEvent.GetRedColor )
			|| gameWorldManager.EventHappened( GameEvent.GetYellowColor ) )
		{
			// SetDoNotAddPalette(true) suppresses the painter for this entry into Playing; Reset
			// clears it.
			if( GetDoNotAddPalette() == false )
			{
				hudManager.AddHudElement( "HudTerrainPainter" );
			}
		}

		// Unpauses again here, which covers entry from loading states that SetGameState did not
		// have to unpause.
		gameWorldManager.Unpause();
    }

    /// <summary>
    /// Removes the in-game HUD, and stops sound effects unless the game is only being paused, so
    /// pausing keeps them running.
    /// </summary>
    private void    EndPlayingGameState( GameState newState, bool aChangeHudElement )
	{
		RemoveAllPlayingHudStuff();

		if( IsPauseGameState( newState ) == false )
		{
			audioManager.StopAllFxSounds();
		}
	}

	/// <summary>
	/// Removes the terrain painter HUD. It is shared by leaving Playing and by confirming a return
	/// to the main menu from pause.
	/// </summary>
	private void    RemoveAllPlayingHudStuff()
	{
		if( gameWorldManager.debugging == false
		    	&& profileManager.GetCurrentProfileName().CompareTo( profileManager.unlockAllLevelsCode ) == 0 )
		{
		}
		
		hudManager.RemoveHudElement( "HudTerrainPainter" );
	}

    /// <summary>
    /// Builds the main menu. It resets the first-time timer, may switch to the Internet language,
    /// unloads other profiles, prompts the rate check, adds the buttons and wires their navigation
    /// by demo status and unlocks, and focuses Play.
    /// </summary>
    private void    StartMainMenuGameState( bool aChangeHudElement )
	{
		// Reset on every entry, so each first-time hold counts from zero.
		elapsedTimeSinceMainMenuStart = 0f;

		// One-time automatic switch to the Internet language after clearing the game in challenge
		// mode. The AutoActivateInternetLanguageDone event stops it from happening again on later
		// visits.
		if( gameWorldManager.EventHappened( GameEvent.GameClearedInChallengeMode )
		        && textManager.HasUnlockedInternetLanguage() && gameWorldManager.EventHappened( GameEvent.AutoActivateInternetLanguageDone ) == false )
		{
			textManager.SetSelectedLanguage( Language.Internet );
			gameWorldManager.SetGameEventHappened( GameEvent.AutoActivateInternetLanguageDone );
		}

		// Only the selected profile stays loaded while the main menu is shown.
		profileManager.UnloadAllProfilesExceptSelected();

        CheckPromptRateApplication();

		hudManager.AddHudElement( "MainMenu-Background" );
		hudManager.AddHudElement( "PlayGameButton" );
		hudManager.AddHudElement( "QuitGameButton" );

		// Demo builds get the two extra side buttons that the navigation below links to.
		if( gameWorldManager.isDemo )
		{
			hudManager.AddHudElement( "FullVersionButton" );
			hudManager.AddHudElement( "SteamGreenlightButton" );
		}

		hudManager.AddHudElement( "SettingsButton" );
		hudManager.AddHudElement( "NihilumbraTitle" );
		hudManager.AddHudElement( "SelectProfileButton" );
		hudManager.AddHudElement( "AchievementsButton" );
        hudManager.AddHudElement( "ArtgalleryButton" );

		// The gallery button is always added; these flags decide only where it sits in the up/down
		// chain. Both stay false in demo builds.
		bool   showArtGallery = false;
		bool   showMinigames = false;

		// For example, one unlocked gallery item in a full build sets showArtGallery to true,
		// while the same unlock in a demo leaves it false.
		if( gameWorldManager.GetUnlockedArtGalleryCount() > 0 )
		{
			showArtGallery = true && gameWorldManager.isDemo == false;
		}

		if( gameWorldManager.GetUnlockedMinigameCount() > 0 )
		{
			showMinigames = true && gameWorldManager.isDemo == false;
		}

		// With nothing unlocked, Settings links straight down to Achievements, so the gallery
		// button is skipped in navigation.
		if( showArtGallery == false && showMinigames == false )
		{
			hudManager.GetHudElement( "SettingsButton" ).mDownHudElement = hudManager.GetHudElement( "AchievementsButton" );
			hudManager.GetHudElement( "AchievementsButton" ).mUpHudElement = hudManager.GetHudElement( "SettingsButton" );
		}
		else if( showArtGallery == true && showMinigames == false )
		{
			// Whenever either the gallery or a minigame is unlocked, the chain runs Settings, Art
			// gallery, Achievements. All three remaining branches wire the same links.
			hudManager.GetHudElement( "SettingsButton" ).mDownHudElement = hudManager.GetHudElement( "ArtgalleryButton" );
			hudManager.GetHudElement( "ArtgalleryButton" ).mUpHudElement = hudManager.GetHudElement( "SettingsButton" );

			hudManager.GetHudElement( "ArtgalleryButton" ).mDownHudElement = hudManager.GetHudElement( "AchievementsButton" );
			hudManager.GetHudElement( "AchievementsButton" ).mUpHudElement = hudManager.GetHudElement( "ArtgalleryButton" );
		}
		else if( showArtGallery == false && showMinigames == true )
		{
			hudManager.GetHudElement( "SettingsButton" ).mDownHudElement = hudManager.GetHudElement( "ArtgalleryButton" );
			hudManager.GetHudElement( "ArtgalleryButton" ).mUpHudElement = hudManager.GetHudElement( "SettingsButton" );

			hudManager.GetHudElement( "ArtgalleryButton" ).mDownHudElement = hudManager.GetHudElement( "AchievementsButton" );
			hudManager.GetHudElement( "AchievementsButton" ).mUpHudElement = hudManager.GetHudElement( "ArtgalleryButton" );
		}
		else if( showArtGallery == true && showMinigames == true )
		{
			hudManager.GetHudElement( "SettingsButton" ).mDownHudElement = hudManager.GetHudElement( "ArtgalleryButton" );
			hudManager.GetHudElement( "ArtgalleryButton" ).mUpHudElement = hudManager.GetHudElement( "SettingsButton" );
			
			hudManager.GetHudElement( "ArtgalleryButton" ).mDownHudElement = hudManager.GetHudElement( "AchievementsButton" );
			hudManager.GetHudElement( "AchievementsButton" ).mUpHudElement = hudManager.GetHudElement( "ArtgalleryButton" );
		}

		// In demo builds, every column button moves right to the right-hand side button and left
		// to the left-hand one. Quit and Select Profile are linked vertically through the
		// right-hand side button.
		if( gameWorldManager.isDemo )
		{
			hudManager.GetHudElement( "PlayGameButton" ).mRightHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
			hudManager.GetHudElement( "SettingsButton" ).mRightHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
			hudManager.GetHudElement( "ArtgalleryButton" ).mRightHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
			hudManager.GetHudElement( "AchievementsButton" ).mRightHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
            hudManager.GetHudElement( "QuitGameButton" ).mRightHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
			hudManager.GetHudElement( "PlayGameButton" ).mLeftHudElement = hudManager.GetHudElement( "FullVersionButton" );
			hudManager.GetHudElement( "SettingsButton" ).mLeftHudElement = hudManager.GetHudElement( "FullVersionButton" );
			hudManager.GetHudElement( "ArtgalleryButton" ).mLeftHudElement = hudManager.GetHudElement( "FullVersionButton" );
			hudManager.GetHudElement( "AchievementsButton" ).mLeftHudElement = hudManager.GetHudElement( "FullVersionButton" );
			hudManager.GetHudElement( "QuitGameButton" ).mLeftHudElement = hudManager.GetHudElement( "FullVersionButton" );
			hudManager.GetHudElement( "QuitGameButton" ).mDownHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
			hudManager.GetHudElement( "SelectProfileButton" ).mUpHudElement = hudManager.GetHudElement( "SteamGreenlightButton" );
		}
		else
		{
			// Moving right reaches Select Profile only when at least one profile is usable.
			// Otherwise the right links are cleared so focus cannot land there.
			if( profileManager.AllProfilesAreEmptyOrCorrupted() == false )
		    {
				hudManager.GetHudElement( "PlayGameButton" ).mRightHudElement = hudManager.GetHudElement( "SelectProfileButton" );
				hudManager.GetHudElement( "SettingsButton" ).mRightHudElement = hudManager.GetHudElement( "SelectProfileButton" );
				hudManager.GetHudElement( "AchievementsButton" ).mRightHudElement = hudManager.GetHudElement( "SelectProfileButton" );
				hudManager.GetHudElement( "ArtgalleryButton" ).mRightHudElement = hudManager.GetHudElement( "SelectProfileButton" );
				hudManager.GetHudElement( "QuitGameButton" ).mRightHudElement = hudManager.GetHudElement( "SelectProfileButton" );
			}
			else
			{
				hudManager.GetHudElement( "PlayGameButton" ).mRightHudElement = null;
				hudManager.GetHudElement( "SettingsButton" ).mRightHudElement = null;
				hudManager.GetHudElement( "AchievementsButton" ).mRightHudElement = null;
				hudManager.GetHudElement( "ArtgalleryButton" ).mRightHudElement = null;
				hudManager.GetHudElement( "QuitGameButton" ).mRightHudElement = null;
			}

			// Left links are cleared outside demo builds, so links left over from a demo layout do
			// not remain.
			hudManager.GetHudElement( "PlayGameButton" ).mLeftHudElement = null;
			hudManager.GetHudElement( "SettingsButton" ).mLeftHudElement = null;
			hudManager.GetHudElement( "ArtgalleryButton" ).mLeftHudElement = null;
			hudManager.GetHudElement( "AchievementsButton" ).mLeftHudElement = null;
			hudManager.GetHudElement( "QuitGameButton" ).mLeftHudElement = null;
			hudManager.GetHudElement( "QuitGameButton" ).mDownHudElement = hudManager.GetHudElement( "SelectProfileButton" );
			hudManager.GetHudElement( "SelectProfileButton" ).mUpHudElement = hudManager.GetHudElement( "QuitGameButton" );
		}

		// Initial focus goes to Play unless the screen is being rebuilt by ReloadState.
		if( aChangeHudElement )
		{
			hudManager.SetFocus( "PlayGameButton" );
		}

		// The first-time menu starts covered and without control; Update releases both after the
		// counted delay.
		if( sartingMenuForFirstTime )
		{
			hudLoading.ForceShow();
			
			inputManager.DisableControl();
		}
	}
	
	/// <summary>
	/// Leaving the main menu cancels any pending first-time hold and removes the main-menu
	/// elements, including several that other code may have added. It then hides the main-menu
	/// logic object.
	/// </summary>
	private void    EndMainMenuGameState( bool aChangeHudElement )
	{
		// Cleared first so that the first-time hold cannot resume if the main menu is entered
		// again.
		sartingMenuForFirstTime = false;

		hudManager.RemoveHudElement( "MainMenu-Background" );
		hudManager.RemoveHudElement( "PlayGameButton" );
		hudManager.RemoveHudElement( "QuitGameButton" );
		hudManager.RemoveHudElement( "AchievementsButton" );
        hudManager.RemoveHudElement( "FullVersionVersionMenuButton" );
		hudManager.RemoveHudElement( "RateApplicationButton" );
        hudManager.RemoveHudElement( "FacebookButton" );
        hudManager.RemoveHudElement( "TwitterButton" );
        hudManager.RemoveHudElement( "SettingsButton" );
		hudManager.RemoveHudElement( "ShareButton" );
		hudManager.RemoveHudElement( "NihilumbraTitle" );
		hudManager.RemoveHudElement( "SelectProfileButton" );
        
		if( gameWorldManager.isDemo )
		{
			hudManager.RemoveHudElement( "FullVersionButton" );
			hudManager.RemoveHudElement( "SteamGreenlightButton" );
		}

		hudManager.RemoveHudElement( "ArtgalleryButton" );

		// bornMainMenu is not null-checked here, so leaving MainMenu requires InitializeLevel to
		// have found it.
		bornMainMenu.Hide();

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Adds the shared language buttons. The Internet button is added only once it is unlocked, and
	/// the calling screens wire the bottom-row navigation according to the same check.
	/// </summary>
	private void    AddLanguageSelector( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "LanguagesLabel" );
		hudManager.AddHudElement( "LanguageButtonEnglish" );
		hudManager.AddHudElement( "LanguageButtonGerman" );
		hudManager.AddHudElement( "LanguageButtonFrench" );
		hudManager.AddHudElement( "LanguageButtonItalian" );
		hudManager.AddHudElement( "LanguageButtonSpanish" );
		hudManager.AddHudElement( "LanguageButtonCatalan" );
		hudManager.AddHudElement( "LanguageButtonRussian" );

		// The Internet button sits between Russian and Chinese in add order; callers link the
		// bottom row down to it only when it exists.
		if( textManager.HasUnlockedInternetLanguage() )
		{
			hudManager.AddHudElement( "LanguageButtonInternet" );
		}
        
		hudManager.AddHudElement( "LanguageButtonChinese" );
		hudManager.AddHudElement( "LanguageButtonKorean" );
		hudManager.AddHudElement( "LanguageButtonJapanese" );
		hudManager.AddHudElement( "LanguageButtonPolish" );
	}

	/// <summary>
	/// Removes every language button, including Internet, whether or not it was added.
	/// </summary>
	private void    RemoveLanguageSelector( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "LanguagesLabel" );
		hudManager.RemoveHudElement( "LanguageButtonEnglish" );
		hudManager.RemoveHudElement( "LanguageButtonGerman" );
		hudManager.RemoveHudElement( "LanguageButtonFrench" );
		hudManager.RemoveHudElement( "LanguageButtonItalian" );
		hudManager.RemoveHudElement( "LanguageButtonSpanish" );
		hudManager.RemoveHudElement( "LanguageButtonCatalan" );
		hudManager.RemoveHudElement( "LanguageButtonRussian" );
		hudManager.RemoveHudElement( "LanguageButtonInternet" );
		hudManager.RemoveHudElement( "LanguageButtonChinese" );
		hudManager.RemoveHudElement( "LanguageButtonKorean" );
		hudManager.RemoveHudElement( "LanguageButtonJapanese" );
		hudManager.RemoveHudElement( "LanguageButtonPolish" );
	}

	/// <summary>
	/// Adds the shared audio, mouse, quality and language settings used by the main and pause
	/// settings screens. The old/new song choice appears only after old songs are unlocked.
	/// </summary>
	private void    AddSettingsElements( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "AudioLabel" );
        hudManager.AddHudElement( "SettingsHudSlidingBarSFX" );
        hudManager.AddHudElement( "SettingsHudSlidingBarMusic" );
        hudManager.AddHudElement( "SettingsHudSlidingBarVoice" );
        hudManager.AddHudElement( "MouseSensibilityLabel" );
        hudManager.AddHudElement( "SettingsHudSlidingBarMouseSensibility" );
        hudManager.AddHudElement( "QualitySettingsButton" );
        hudManager.AddHudElement( "SelectLanguageButton" );

		// Without old songs unlocked, the song buttons are never added and none of the links below
		// are set.
		if( profileManager.GetUnlockedOldSongs() )
		{
			hudManager.AddHudElement( "NewSongs" );
			hudManager.AddHudElement( "OldSongs" );

			// NEW SONGS/OLD SONGS
			
			hudManager.GetHudElement( "OldSongs" ).mLeftHudElement = hudManager.GetHudElement( "SettingsHudSlidingBarSFX" );
			hudManager.GetHudElement( "SettingsHudSlidingBarSFX" ).mRightHudElement = hudManager.GetHudElement( "OldSongs" );

			hudManager.GetHudElement( "OldSongs" ).mLeftHudElement = hudManager.GetHudElement( "SettingsHudSlidingBarMusic" );
			hudManager.GetHudElement( "SettingsHudSlidingBarMusic" ).mRightHudElement = hudManager.GetHudElement( "OldSongs" );
			
			hudManager.GetHudElement( "OldSongs" ).mLeftHudElement = hudManager.GetHudElement( "SettingsHudSlidingBarVoice" );
			hudManager.GetHudElement( "SettingsHudSlidingBarVoice" ).mRightHudElement = hudManager.GetHudElement( "OldSongs" );

            // Both song buttons move up to the language button and down to the mouse sensitivity
            // bar.
            hudManager.GetHudElement( "OldSongs" ).mUpHudElement = hudManager.GetHudElement( "SelectLanguageButton" );
            hudManager.GetHudElement( "NewSongs" ).mUpHudElement = hudManager.GetHudElement( "SelectLanguageButton" );

            hudManager.GetHudElement( "OldSongs" ).mDownHudElement = hudManager.GetHudElement( "SettingsHudSlidingBarMouseSensibility" );
            hudManager.GetHudElement( "NewSongs" ).mDownHudElement = hudManager.GetHudElement( "SettingsHudSlidingBarMouseSensibility" );
		}
	}

	/// <summary>
	/// Removes the song buttons even when they were not added, so the Start handler's unlock check
	/// need not be repeated.
	/// </summary>
	private void    RemoveSettingsElements( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "AudioLabel" );
        hudManager.RemoveHudElement( "SettingsHudSlidingBarSFX" );
        hudManager.RemoveHudElement( "SettingsHudSlidingBarMusic" );
        hudManager.RemoveHudElement( "SettingsHudSlidingBarVoice" );
        hudManager.RemoveHudElement( "MouseSensibilityLabel" );
        hudManager.RemoveHudElement( "SettingsHudSlidingBarMouseSensibility" );
		hudManager.RemoveHudElement( "NewSongs" );
		hudManager.RemoveHudElement( "OldSongs" );
        hudManager.RemoveHudElement( "QualitySettingsButton" );
        hudManager.RemoveHudElement( "SelectLanguageButton" );
	}

	/// <summary>
	/// Adds the shared display and quality toggles used by both quality options screens.
	/// </summary>
	private void    AddQualityOptionsElements( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "QualitySettingsLabel" );
		hudManager.AddHudElement( "DisplayLabel" );
		hudManager.AddHudElement( "SelectResolutionLeft" );
		hudManager.AddHudElement( "SelectResolutionRight" );
		hudManager.AddHudElement( "ApplyResolution" );
		hudManager.AddHudElement( "ScreenResolutionLabel" );
		hudManager.AddHudElement( "RenderToTexturePaintings" );
		hudManager.AddHudElement( "HDTextures" );
		hudManager.AddHudElement( "VSync" );
		hudManager.AddHudElement( "AutoQuality" );
		hudManager.AddHudElement( "Fullscreen" );
	}

	/// <summary>
	/// Removes the shared quality elements and always invalidates navigation, whatever
	/// aChangeHudElement says.
	/// </summary>
	private void    RemoveQualityOptionsElements( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "QualitySettingsLabel" );
		hudManager.RemoveHudElement( "DisplayLabel" );
		hudManager.RemoveHudElement( "SelectResolutionLeft" );
		hudManager.RemoveHudElement( "SelectResolutionRight" );
		hudManager.RemoveHudElement( "ApplyResolution" );
		hudManager.RemoveHudElement( "ScreenResolutionLabel" );
		hudManager.RemoveHudElement( "RenderToTexturePaintings" );
		hudManager.RemoveHudElement( "HDTextures" );
		hudManager.RemoveHudElement( "VSync" );
		hudManager.RemoveHudElement( "AutoQuality" );
		hudManager.RemoveHudElement( "Fullscreen" );

		hudManager.InvalidateDeactivateNavigation();
	}

	/// <summary>
	/// Main-menu settings: a back button, the background and the shared settings elements. Focus
	/// goes to the language button, and Back moves up to the quality button.
	/// </summary>
	private void    StartSettingsMenuGameState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "SettingsBackToMainMenu" );
		hudManager.AddHudElement( "MainMenu-Background" );
        
		AddSettingsElements( aChangeHudElement );
		
		if( aChangeHudElement )
		{
			hudManager.SetFocus( "SelectLanguageButton" );
		}

		// The link is set after AddSettingsElements, because the quality button must already exist
		// for GetHudElement to return it.
		hudManager.GetHudElement( "SettingsBackToMainMenu" ).mUpHudElement = hudManager.GetHudElement( "QualitySettingsButton" );
	}

	/// <summary>
	/// Saving happens before the elements are removed, the same as in the pause variants.
	/// </summary>
	private void    EndSettingsMenuGameState( bool aChangeHudElement )
	{
		profileManager.SaveGame();
		profileManager.SaveMetaProfileData();

		hudManager.RemoveHudElement( "SettingsBackToMainMenu" );
		hudManager.RemoveHudElement( "MainMenu-Background" );

		RemoveSettingsElements( aChangeHudElement );
		
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

    /// <summary>
    /// Pause variant of settings with a back button to the pause menu. Entered from PauseMainMenu,
    /// the world stays paused because both are pause states.
    /// </summary>
    private void    StartPauseSettingsMenuGameState( bool aChangeHudElement )
    {
		hudManager.AddHudElement( "PauseSettingsBackToPauseMainMenu" );
		hudManager.AddHudElement( "HudPauseBackground" );
        
		AddSettingsElements( aChangeHudElement );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "SelectLanguageButton" );
		}

		hudManager.GetHudElement( "PauseSettingsBackToPauseMainMenu" ).mUpHudElement = hudManager.GetHudElement( "QualitySettingsButton" );
	}

	/// <summary>
	/// Minigame pause variant of settings. Unlike the other two settings screens, it sets no up
	/// link on its back button.
	/// </summary>
	private void    StartPauseMinigameSettingsMenu( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "SettingsBack" );
		hudManager.AddHudElement( "HudPauseBackground" );
		
		AddSettingsElements( aChangeHudElement );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "SelectLanguageButton" );
		}
	}

	

	/// <summary>
	/// Must be called before entering MainMenu for the hold to apply, because
	/// StartMainMenuGameState reads the flag when the menu is built.
	/// </summary>
	public void    StartingMenuForFirstTime()
	{
		sartingMenuForFirstTime = true;
	}

	/// <summary>
	/// Both Force methods only find the background controller if it is not cached yet. That lets
	/// void transitions work before InitializeLevel has run.
	/// </summary>
	public void    ForceMainMenuOutSideVoid()
	{
		if( mainMenuVoidController == null )
		{
			mainMenuVoidController = (VD_HudMenuBackgroundControllerMainMenu)(FindObjectOfType( typeof( VD_HudMenuBackgroundControllerMainMenu ) ) );
		}
	}

	public void    ForceMainMenuInsideVoid()
	{
		if( mainMenuVoidController == null )
		{
			mainMenuVoidController = (VD_HudMenuBackgroundControllerMainMenu)(FindObjectOfType( typeof( VD_HudMenuBackgroundControllerMainMenu ) ) );
		}
	}

	/// <summary>
	/// Saves and removes the pause settings; the ESC path back to the pause menu goes through here.
	/// </summary>
	private void    EndPauseSettingsMenuGameState( bool aChangeHudElement )
	{
		profileManager.SaveGame();
		profileManager.SaveMetaProfileData();

		hudManager.RemoveHudElement( "PauseSettingsBackToPauseMainMenu" );
		hudManager.RemoveHudElement( "HudPauseBackground" );

		RemoveSettingsElements( aChangeHudElement );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	private void    EndPauseMinigameSettingsGameState( bool aChangeHudElement )
	{
		profileManager.SaveGame();
		profileManager.SaveMetaProfileData();

		hudManager.RemoveHudElement( "SettingsBack" );
		hudManager.RemoveHudElement( "HudPauseBackground" );

		RemoveSettingsElements( aChangeHudElement );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Builds the extras screen. The arcade part and the minigame navigation chain exist only for a
	/// usable selected profile that has unlocked the first minigame. Minigames are chained in
	/// unlock order, and the last unlocked one links down to Back.
	/// </summary>
	private void    StartExtrasMenuState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "ExtrasLabel" );
		hudManager.AddHudElement( "ExtrasBackToMainMenu" );
		hudManager.AddHudElement( "Crawlaggar" );
		hudManager.AddHudElement( "Vaccumore" );
		hudManager.AddHudElement( "Shyphonith" );
		hudManager.AddHudElement( "Klimeth" );
		hudManager.AddHudElement( "Custodiss" );
		hudManager.AddHudElement( "MainMenu-Background" );
		hudManager.AddHudElement( "ArcadeBackground" );

		// The profile must be neither empty nor corrupted and must have unlocked the first
		// minigame. Otherwise focus goes straight to Back.
		if( profileManager.IsProfileEmpty( profileManager.GetSelectedProfileNumber() ) == false
		    && profileManager.IsProfileCorrupted( profileManager.GetSelectedProfileNumber() ) == false
		    && gameWorldManager.UnlockedMinigameHappened( UnlockedMinigames.HasUnlockedMinigame1 ) )
		{
			hudManager.AddHudElement( "ArcadeMachine" );
			hudManager.AddHudElement( "RecordBackground" );
			hudManager.AddHudElement( "RecordPoints" );
			hudManager.AddHudElement( "RecordLabel" );

			// Each nested check extends the chain by one. For example, with minigames 1 to 3
			// unlocked but not 4, the chain is Crawlaggar, Vaccumore, Shyphonith, Back, each
			// linked both ways.
			if( gameWorldManager.UnlockedMinigameHappened( UnlockedMinigames.HasUnlockedMinigame2 ) )
			{
				hudManager.GetHudElement( "Crawlaggar" ).mDownHudElement = hudManager.GetHudElement( "Vaccumore" );
				hudManager.GetHudElement( "Vaccumore" ).mUpHudElement = hudManager.GetHudElement( "Crawlaggar" );

				if( gameWorldManager.UnlockedMinigameHappened( UnlockedMinigames.HasUnlockedMinigame3 ) )
				{
					hudManager.GetHudElement( "Vaccumore" ).mDownHudElement = hudManager.GetHudElement( "Shyphonith" );
					hudManager.GetHudElement( "Shyphonith" ).mUpHudElement = hudManager.GetHudElement( "Vaccumore" );

					if( gameWorldManager.UnlockedMinigameHappened( UnlockedMinigames.HasUnlockedMinigame4 ) )
					{
						hudManager.GetHudElement( "Shyphonith" ).mDownHudElement = hudManager.GetHudElement( "Klimeth" );
						hudManager.GetHudElement( "Klimeth" ).mUpHudElement = hudManager.GetHudElement( "Shyphonith" );

						if( gameWorldManager.UnlockedMinigameHappened( UnlockedMinigames.HasUnlockedMinigame5 ) )
						{
							hudManager.GetHudElement( "Klimeth" ).mDownHudElement = hudManager.GetHudElement( "Custodiss" );
							hudManager.GetHudElement( "Custodiss" ).mUpHudElement = hudManager.GetHudElement( "Klimeth" );
							hudManager.GetHudElement( "Custodiss" ).mDownHudElement = hudManager.GetHudElement( "ExtrasBackToMainMenu" );
							hudManager.GetHudElement( "ExtrasBackToMainMenu" ).mUpHudElement = hudManager.GetHudElement( "Custodiss" );
						}
						else
						{
							hudManager.GetHudElement( "Klimeth" ).mDownHudElement = hudManager.GetHudElement( "ExtrasBackToMainMenu" );
							hudManager.GetHudElement( "ExtrasBackToMainMenu" ).mUpHudElement = hudManager.GetHudElement( "Klimeth" );
						}
					}
					else
					{
						hudManager.GetHudElement( "Shyphonith" ).mDownHudElement = hudManager.GetHudElement( "ExtrasBackToMainMenu" );
						hudManager.GetHudElement( "ExtrasBackToMainMenu" ).mUpHudElement = hudManager.GetHudElement( "Shyphonith" );
					}
				}
				else
				{
					hudManager.GetHudElement( "Vaccumore" ).mDownHudElement = hudManager.GetHudElement( "ExtrasBackToMainMenu" );
					hudManager.GetHudElement( "ExtrasBackToMainMenu" ).mUpHudElement = hudManager.GetHudElement( "Vaccumore" );
				}
			}
			else
			{
				hudManager.GetHudElement( "Crawlaggar" ).mDownHudElement = hudManager.GetHudElement( "ExtrasBackToMainMenu" );
				hudManager.GetHudElement( "ExtrasBackToMainMenu" ).mUpHudElement = hudManager.GetHudElement( "Crawlaggar" );
			}

			// With the arcade shown, focus starts on the first minigame entry.
			if( aChangeHudElement )
			{
				hudManager.SetFocus( "Crawlaggar" );
			}
		}
		else if( aChangeHudElement )
		{
			// Without the arcade, Back is the only useful target, so it takes focus.
			hudManager.SetFocus( "ExtrasBackToMainMenu" );
		}
	}

	/// <summary>
	/// Removes all extras elements, including the arcade ones that may not have been added.
	/// </summary>
	private void    EndExtrasMenuState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "ExtrasLabel" );
		hudManager.RemoveHudElement( "ExtrasBackToMainMenu" );
		hudManager.RemoveHudElement( "Crawlaggar" );
		hudManager.RemoveHudElement( "Vaccumore" );
		hudManager.RemoveHudElement( "Shyphonith" );
		hudManager.RemoveHudElement( "Klimeth" );
		hudManager.RemoveHudElement( "Custodiss" );
		hudManager.RemoveHudElement( "MainMenu-Background" );
		hudManager.RemoveHudElement( "ArcadeBackground" );
		hudManager.RemoveHudElement( "ArcadeMachine" );
		hudManager.RemoveHudElement( "RecordBackground" );
		hudManager.RemoveHudElement( "RecordPoints" );
		hudManager.RemoveHudElement( "RecordLabel" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// The waiting screen adds only a label and background and sets empty focus, so nothing is
	/// selectable.
	/// </summary>
	private void    StartPurchaseWaitingMenuState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "PurchaseWaitingLabel" );
		hudManager.AddHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
		}
	}

	private void    EndPurchaseWaitingMenuState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "PurchaseWaitingLabel" );
		hudManager.RemoveHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// The ad screen clears the two-phase flag so UpdateAddsScreen starts from its first phase on
	/// every visit.
	/// </summary>
	private void    StartAddsScreenMenuState( bool aChangeHudElement )
	{
		addLoadingScreenDone = false;

		hudManager.AddHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
		}
	}

	private void    EndAddsScreenMenuState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Purchase screen with buttons to go back, buy and check; focus is left empty.
	/// </summary>
	private void    StartPurchaseFullMenuState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "PurchaseFullBackToMainMenu" );
		hudManager.AddHudElement( "PurchaseFullButton" );
		hudManager.AddHudElement( "PurchaseCheckButton" );
		hudManager.AddHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
		}
	}

	private void    EndPurchaseFullMenuState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "PurchaseFullBackToMainMenu" );
		hudManager.RemoveHudElement( "PurchaseFullButton" );
		hudManager.RemoveHudElement( "PurchaseCheckButton" );
		hudManager.RemoveHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Shows the three profile slots, a back button and a delete button, with focus on the first
	/// slot.
	/// </summary>
	private void    StartSelectProfileMenuGameState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "Profile0" );
		hudManager.AddHudElement( "Profile1" );
		hudManager.AddHudElement( "Profile2" );
		hudManager.AddHudElement( "SelectProfileBackToMainMenu" );
		hudManager.AddHudElement( "DeleteProfileButton" );
		hudManager.AddHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "Profile0" );
		}
	}

	private void    EndSelectProfileMenuGameState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "Profile0" );
		hudManager.RemoveHudElement( "Profile1" );
		hudManager.RemoveHudElement( "Profile2" );
		hudManager.RemoveHudElement( "SelectProfileBackToMainMenu" );
		hudManager.RemoveHudElement( "DeleteProfileButton" );
		hudManager.RemoveHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Re-runs an element's OnAddedToHudManager so it refreshes its state, but only if it is
	/// currently registered, so absent elements are skipped.
	/// </summary>
	public void    UpdateHudElement( string hudElementName )
	{
		if( hudManager.HasHudElement( hudElementName ) == true )
		{
			hudManager.GetHudElement( hudElementName ).OnAddedToHudManager();
		}
	}

    /// <summary>
    /// Only sets the flag; the refresh happens on the next Update while a level-select page is
    /// current.
    /// </summary>
    public void    ActivateUpdateChallengeModeLevels()
    {
        activateUpdateChallengeModeLevels = true;
    }

    /// <summary>
    /// Refreshes every level and background element of all five worlds. Elements belonging to other
    /// pages are not registered and are skipped by UpdateHudElement.
    /// </summary>
    private void    UpdateChallengeModeLevels()
    {
        UpdateHudElement( "World01-Level01" );
        UpdateHudElement( "World01-Level02" );
        UpdateHudElement( "World01-Level03" );
        UpdateHudElement( "World01-Level04" );
        UpdateHudElement( "World01-Level05" );
        UpdateHudElement( "World01-Level06" );
        UpdateHudElement( "World01-Level07" );
        UpdateHudElement( "World01-Level08" );
        UpdateHudElement( "World01-LevelVOID" );
		UpdateHudElement( "World01-Background" );

        UpdateHudElement( "World02-Level01" );
        UpdateHudElement( "World02-Level02" );
        UpdateHudElement( "World02-Level03" );
        UpdateHudElement( "World02-Level04" );
        UpdateHudElement( "World02-Level05" );
        UpdateHudElement( "World02-Level06" );
        UpdateHudElement( "World02-Level07" );
        UpdateHudElement( "World02-LevelVoid" );
		UpdateHudElement( "World02-Background" );

        UpdateHudElement( "World03-Level01" );
        UpdateHudElement( "World03-Level02" );
        UpdateHudElement( "World03-Level03" );
        UpdateHudElement( "World03-Level04" );
        UpdateHudElement( "World03-Level05" );
        UpdateHudElement( "World03-Level06" );
        UpdateHudElement( "World03-Level07" );
        UpdateHudElement( "World03-LevelVoid" );
		UpdateHudElement( "World03-Background" );

        UpdateHudElement( "World04-Level01" );
        UpdateHudElement( "World04-Level02" );
        UpdateHudElement( "World04-Level03" );
        UpdateHudElement( "World04-Level04" );
        UpdateHudElement( "World04-Level05" );
        UpdateHudElement( "World04-Level06" );
        UpdateHudElement( "World04-Level07" );
        UpdateHudElement( "World04-LevelVoid" );
		UpdateHudElement( "World04-Background" );

        UpdateHudElement( "World05-Level01" );
        UpdateHudElement( "World05-Level02" );
        UpdateHudElement( "World05-Level03" );
        UpdateHudElement( "World05-Level04" );
        UpdateHudElement( "World05-Level05" );
        UpdateHudElement( "World05-Level06" );
        UpdateHudElement( "World05-Level07" );
        UpdateHudElement( "World05-LevelVoid" );
		UpdateHudElement( "World05-Background" );
    }

	/// <summary>
	/// Builds one world's level page from its base (100 to 500). It adds the level buttons, adds
	/// arrows to the neighbouring worlds that are reachable, and sets focus. At the end it records
	/// the world in mLastLevelSelector, which EndSelectLevelMenuGameState keeps while paging
	/// between worlds.
	/// </summary>
	private void    StartSelectLevelMenuGameState( int world, GameState   oldGameState, bool aChangeHudElement )
	{
		// Becomes true only when the last-played-level lookup found a button to focus.
		bool   hasFocus = false;

		// Used to decide whether the arrow to the next world appears. For example, a profile level
		// of 250 on the world 1 page shows the World02 arrow.
		int    lastLevel = profileManager.GetSelectedProfileLevel();

		// Updates color and clear events on the profile before any level button is added, so the
		// buttons can reflect the results.
		profileManager.CheckColorEventsClearedLevelsAndGetColors();

		hudManager.AddHudElement( "Challenge-Background" );
		hudManager.AddHudElement( "ChallengeModeButton" );
		hudManager.AddHudElement( "LineAlpha" );

		// Focus is set inside each case whatever aChangeHudElement says, so even ReloadState moves
		// focus on these pages.
		switch( world )
		{
		case 100 :
			
			hudManager.AddHudElement( "World01-Background" );
			hudManager.AddHudElement( "World01-Label" );
			
			hudManager.AddHudElement( "World01-Level01" );
			hudManager.AddHudElement( "World01-Level02" );
			hudManager.AddHudElement( "World01-Level03" );
			hudManager.AddHudElement( "World01-Level04" );
			hudManager.AddHudElement( "World01-Level05" );
			hudManager.AddHudElement( "World01-Level06" );
			hudManager.AddHudElement( "World01-Level07" );
			hudManager.AddHudElement( "World01-Level08" );
			hudManager.AddHudElement( "World01-LevelVOID" );

			// The arrow to world 2 appears only once the profile has reached level 200 or higher.
			// It is linked both ways with the VOID level button.
			if( lastLevel >= 200 )
			{
				hudManager.AddHudElement( "World01-World02Levels" );
				hudManager.GetHudElement( "World01-LevelVOID" ).mRightHudElement = hudManager.GetHudElement( "World01-World02Levels" );
				hudManager.GetHudElement( "World01-World02Levels" ).mLeftHudElement = hudManager.GetHudElement( "World01-LevelVOID" );
			}

			// 0 means level select was entered from outside, so focus goes to the last level
			// played in this world, if any.
			if( mLastLevelSelector == 0 )
			{
				string   hudFocusToSet = GetLastLevelPlayed( 1 );

				if( hudFocusToSet != string.Empty )
				{
					hudManager.SetFocus( hudFocusToSet );

					hasFocus = true;
				}
			}
			
			// Arriving from world 2 or later (mLastLevelSelector 200 or more) focuses the
			// right-most VOID button next to the arrow just used. For example, paging back from
			// world 2 sets 200, and focus lands on World01-LevelVOID.
			if( hasFocus == false )
			{
				if( mLastLevelSelector >= 200 )
				{
					hudManager.SetFocus( "World01-LevelVOID" );
				}
				else
				{
					hudManager.SetFocus( "World01-Level01" );
				}
			}

			// Back is added after focus is set, and its left link is reset to null before the
			// optional challenge-mode link below.
			hudManager.AddHudElement( "SelectLevelBackToMainMenu1" );
			hudManager.GetHudElement( "SelectLevelBackToMainMenu1" ).mLeftHudElement = null;

			// When the challenge button is registered, it sits left of Back, and moving up from it
			// reaches the first level.
			if( hudManager.HasHudElement( "ChallengeModeButton" ) )
			{
				hudManager.GetHudElement( "SelectLevelBackToMainMenu1" ).mLeftHudElement = hudManager.GetHudElement( "ChallengeModeButton" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mRightHudElement = hudManager.GetHudElement( "SelectLevelBackToMainMenu1" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mUpHudElement = hudManager.GetHudElement( "World01-Level01" );
			}
			
			break;
		// World 2 always has an arrow back to world 1, and has an arrow to world 3 once level 300
		// is reached.
		case 200 :
			
			hudManager.AddHudElement( "World02-Background" );
			hudManager.AddHudElement( "World02-Label" );
			hudManager.AddHudElement( "World02-Level01" );
			hudManager.AddHudElement( "World02-Level02" );
			hudManager.AddHudElement( "World02-Level03" );
			hudManager.AddHudElement( "World02-Level04" );
			hudManager.AddHudElement( "World02-Level05" );
			hudManager.AddHudElement( "World02-Level06" );
			hudManager.AddHudElement( "World02-Level07" );
			hudManager.AddHudElement( "World02-LevelVoid" );

			if( lastLevel >= 300 )
			{
				hudManager.AddHudElement( "World02-World03Levels" );
				hudManager.GetHudElement( "World02-LevelVoid" ).mRightHudElement = hudManager.GetHudElement( "World02-World03Levels" );
				hudManager.GetHudElement( "World02-World03Levels" ).mLeftHudElement = hudManager.GetHudElement( "World02-LevelVoid" );
			}
			
			// The back arrow is linked both ways with the first level button.
			hudManager.AddHudElement( "World02-World01Levels" );
			hudManager.GetHudElement( "World02-Level01" ).mLeftHudElement = hudManager.GetHudElement( "World02-World01Levels" );
			hudManager.GetHudElement( "World02-World01Levels" ).mRightHudElement = hudManager.GetHudElement( "World02-Level01" );
			
			if( mLastLevelSelector == 0 )
			{
				string   hudFocusToSet = GetLastLevelPlayed( 2 );

				if( hudFocusToSet != string.Empty )
				{
					hudManager.SetFocus( hudFocusToSet );

					hasFocus = true;
				}
			}
			
			// Arriving from world 3 or later focuses the VOID button. Coming from world 1 (100)
			// lands on the first level.
			if( hasFocus == false )
			{
				if( mLastLevelSelector >= 300 )
				{
					hudManager.SetFocus( "World02-LevelVoid" );
				}
				else
				{
					hudManager.SetFocus( "World02-Level01" );
				}
			}

			hudManager.AddHudElement( "SelectLevelBackToMainMenu2" );
			hudManager.GetHudElement( "SelectLevelBackToMainMenu2" ).mLeftHudElement = null;

			if( hudManager.HasHudElement( "ChallengeModeButton" ) )
			{
				hudManager.GetHudElement( "SelectLevelBackToMainMenu2" ).mLeftHudElement = hudManager.GetHudElement( "ChallengeModeButton" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mRightHudElement = hudManager.GetHudElement( "SelectLevelBackToMainMenu2" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mUpHudElement = hudManager.GetHudElement( "World02-Level01" );
			}
			
			break;
		case 300 :
			
			hudManager.AddHudElement( "World03-Background" );
			hudManager.AddHudElement( "World03-Label" );
			hudManager.AddHudElement( "World03-Level01" );
			hudManager.AddHudElement( "World03-Level02" );
			hudManager.AddHudElement( "World03-Level03" );
			hudManager.AddHudElement( "World03-Level04" );
			hudManager.AddHudElement( "World03-Level05" );
			hudManager.AddHudElement( "World03-Level06" );
			hudManager.AddHudElement( "World03-Level07" );
			hudManager.AddHudElement( "World03-LevelVoid" );
			
			// World 3 always links back to world 2; the world 4 arrow needs profile level 400 or
			// more.
			hudManager.AddHudElement( "World03-World02Levels" );
			hudManager.GetHudElement( "World03-Level01" ).mLeftHudElement = hudManager.GetHudElement( "World03-World02Levels" );
			hudManager.GetHudElement( "World03-World02Levels" ).mRightHudElement = hudManager.GetHudElement( "World03-Level01" );

			if( lastLevel >= 400 )
			{
				hudManager.AddHudElement( "World03-World04Levels" );
				hudManager.GetHudElement( "World03-LevelVoid" ).mRightHudElement = hudManager.GetHudElement( "World03-World04Levels" );
				hudManager.GetHudElement( "World03-World04Levels" ).mLeftHudElement = hudManager.GetHudElement( "World03-LevelVoid" );
			}
			
			if( mLastLevelSelector == 0 )
			{
				string   hudFocusToSet = GetLastLevelPlayed( 3 );

				if( hudFocusToSet != string.Empty )
				{
					hudManager.SetFocus( hudFocusToSet );

					hasFocus = true;
				}
			}
			
			// This page compares with 300, its own base. Paging from world 4 (400) or from world 3
			// itself (300) focuses the VOID button, and coming from world 2 (200) focuses the
			// first level.
			if( hasFocus == false )
			{
				if( mLastLevelSelector >= 300 )
				{
					hudManager.SetFocus( "World03-LevelVoid" );
				}
				else
				{
					hudManager.SetFocus( "World03-Level01" );
				}
			}
			
			hudManager.AddHudElement( "SelectLevelBackToMainMenu3" );
			hudManager.GetHudElement( "SelectLevelBackToMainMenu3" ).mLeftHudElement = null;

			if( hudManager.HasHudElement( "ChallengeModeButton" ) )
			{
				hudManager.GetHudElement( "SelectLevelBackToMainMenu3" ).mLeftHudElement = hudManager.GetHudElement( "ChallengeModeButton" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mRightHudElement = hudManager.GetHudElement( "SelectLevelBackToMainMenu3" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mUpHudElement = hudManager.GetHudElement( "World03-Level01" );
			}
			
			break;
		case 400 :
			
			hudManager.AddHudElement( "World04-Background" );
			hudManager.AddHudElement( "World04-Label" );
			hudManager.AddHudElement( "World04-Level01" );
			hudManager.AddHudElement( "World04-Level02" );
			hudManager.AddHudElement( "World04-Level03" );
			hudManager.AddHudElement( "World04-Level04" );
			hudManager.AddHudElement( "World04-Level05" );
			hudManager.AddHudElement( "World04-Level06" );
			hudManager.AddHudElement( "World04-Level07" );
			hudManager.AddHudElement( "World04-LevelVoid" );
			
			hudManager.AddHudElement( "World04-World03Levels" );
			hudManager.GetHudElement( "World04-Level01" ).mLeftHudElement = hudManager.GetHudElement( "World04-World03Levels" );
			hudManager.GetHudElement( "World04-World03Levels" ).mRightHudElement = hudManager.GetHudElement( "World04-Level01" );

			// The world 5 arrow appears once profile level 500 is reached.
			if( lastLevel >= 500 )
			{
				hudManager.AddHudElement( "World04-World05Levels" );
				hudManager.GetHudElement( "World04-LevelVoid" ).mRightHudElement = hudManager.GetHudElement( "World04-World05Levels" );
				hudManager.GetHudElement( "World04-World05Levels" ).mLeftHudElement = hudManager.GetHudElement( "World04-LevelVoid" );
			}
			
			if( mLastLevelSelector == 0 )
			{
				string   hudFocusToSet = GetLastLevelPlayed( 4 );

				if( hudFocusToSet != string.Empty )
				{
					hudManager.SetFocus( hudFocusToSet );

					hasFocus = true;
				}
			}
			
			if( hasFocus == false )
			{
				if( mLastLevelSelector >= 400 )
				{
					hudManager.SetFocus( "World04-LevelVoid" );
				}
				else
				{
					hudManager.SetFocus( "World04-Level01" );
				}
			}
			
			hudManager.AddHudElement( "SelectLevelBackToMainMenu4" );
			hudManager.GetHudElement( "SelectLevelBackToMainMenu4" ).mLeftHudElement = null;

			if( hudManager.HasHudElement( "ChallengeModeButton" ) )
			{
				hudManager.GetHudElement( "ChallengeModeButton" ).mRightHudElement = hudManager.GetHudElement( "SelectLevelBackToMainMenu4" );
				hudManager.GetHudElement( "SelectLevelBackToMainMenu4" ).mLeftHudElement = hudManager.GetHudElement( "ChallengeModeButton" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mUpHudElement = hudManager.GetHudElement( "World04-Level01" );
			}
			
			break;
		// World 5 has only a back arrow to world 4, and focus falls back to its first level.
		case 500 :
			
			hudManager.AddHudElement( "World05-Label" );
			hudManager.AddHudElement( "World05-Level01" );
			hudManager.AddHudElement( "World05-Level02" );
			hudManager.AddHudElement( "World05-Level03" );
			hudManager.AddHudElement( "World05-Level04" );
			hudManager.AddHudElement( "World05-Level05" );
			hudManager.AddHudElement( "World05-Level06" );
			hudManager.AddHudElement( "World05-Level07" );
			hudManager.AddHudElement( "World05-LevelVoid" );
			hudManager.AddHudElement( "World05-Background" );

			// The link to the first level is set both ways right after adding the arrow.
			hudManager.AddHudElement( "World05-World04Levels" );
			hudManager.GetHudElement( "World05-World04Levels" ).mRightHudElement = hudManager.GetHudElement( "World05-Level01" );
			hudManager.GetHudElement( "World05-Level01" ).mLeftHudElement = hudManager.GetHudElement( "World05-World04Levels" );
			
			if( mLastLevelSelector == 0 )
			{
				string   hudFocusToSet = GetLastLevelPlayed( 5 );

				if( hudFocusToSet != string.Empty )
				{
					hudManager.SetFocus( hudFocusToSet );

					hasFocus = true;
				}
			}
			
			// World 5 has no later page, so without a last-played match the first level takes
			// focus.
			if( hasFocus == false )
			{
				hudManager.SetFocus( "World05-Level01" );
			}
			
			hudManager.AddHudElement( "SelectLevelBackToMainMenu5" );
			hudManager.GetHudElement( "SelectLevelBackToMainMenu5" ).mLeftHudElement = null;
			
			if( hudManager.HasHudElement( "ChallengeModeButton" ) )
			{
				hudManager.GetHudElement( "SelectLevelBackToMainMenu5" ).mLeftHudElement = hudManager.GetHudElement( "ChallengeModeButton" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mRightHudElement = hudManager.GetHudElement( "SelectLevelBackToMainMenu5" );
				hudManager.GetHudElement( "ChallengeModeButton" ).mUpHudElement = hudManager.GetHudElement( "World05-Level01" );
			}
			
			break;
		default :
			
			break;
		}
		
		// Stored after the page is built, so the next page's Start handler sees where the player
		// came from.
		mLastLevelSelector = world;
	}

	/// <summary>
	/// Removes the shared level-select elements and the given world's buttons and arrows. It drops
	/// any pending refresh request, and resets mLastLevelSelector unless the change is heading to
	/// another world page.
	/// </summary>
	private void    EndSelectLevelMenuGameState( int world, bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "Challenge-Background" );
		hudManager.RemoveHudElement( "SelectLevelBackToMainMenu" );
		hudManager.RemoveHudElement( "ChallengeModeButton" );
		hudManager.RemoveHudElement( "LineAlpha" );

		// Arrow elements are removed whether or not their unlock condition added them.
		switch( world )
		{
		case 100 :
			
			hudManager.RemoveHudElement( "World01-Background" );
			hudManager.RemoveHudElement( "World01-World02Levels" );
			hudManager.RemoveHudElement( "World01-Label" );
			
			hudManager.RemoveHudElement( "World01-Level01" );
			hudManager.RemoveHudElement( "World01-Level02" );
			hudManager.RemoveHudElement( "World01-Level03" );
			hudManager.RemoveHudElement( "World01-Level04" );
			hudManager.RemoveHudElement( "World01-Level05" );
			hudManager.RemoveHudElement( "World01-Level06" );
			hudManager.RemoveHudElement( "World01-Level07" );
			hudManager.RemoveHudElement( "World01-Level08" );
			hudManager.RemoveHudElement( "World01-LevelVOID" );
			hudManager.RemoveHudElement( "SelectLevelBackToMainMenu1" );
			
			break;
		case 200 :
			
			hudManager.RemoveHudElement( "World02-Background" );
			hudManager.RemoveHudElement( "World02-Label" );
			
			hudManager.RemoveHudElement( "World02-World01Levels" );
			hudManager.RemoveHudElement( "World02-World03Levels" );
			
			hudManager.RemoveHudElement( "World02-Level01" );
			hudManager.RemoveHudElement( "World02-Level02" );
			hudManager.RemoveHudElement( "World02-Level03" );
			hudManager.RemoveHudElement( "World02-Level04" );
			hudManager.RemoveHudElement( "World02-Level05" );
			hudManager.RemoveHudElement( "World02-Level06" );
			hudManager.RemoveHudElement( "World02-Level07" );
			hudManager.RemoveHudElement( "World02-LevelVoid" );
			hudManager.RemoveHudElement( "SelectLevelBackToMainMenu2" );
			
			break;
		case 300 :
			
			hudManager.RemoveHudElement( "World03-Background" );
			hudManager.RemoveHudElement( "World03-Label" );
			
			hudManager.RemoveHudElement( "World03-World02Levels" );
			hudManager.RemoveHudElement( "World03-World04Levels" );
			
			hudManager.RemoveHudElement( "World03-Level01" );
			hudManager.RemoveHudElement( "World03-Level02" );
			hudManager.RemoveHudElement( "World03-Level03" );
			hudManager.RemoveHudElement( "World03-Level04" );
			hudManager.RemoveHudElement( "World03-Level05" );
			hudManager.RemoveHudElement( "World03-Level06" );
			hudManager.RemoveHudElement( "World03-Level07" );
			hudManager.RemoveHudElement( "World03-LevelVoid" );
			hudManager.RemoveHudElement( "SelectLevelBackToMainMenu3" );
			
			break;
		case 400 :
			
			hudManager.RemoveHudElement( "World04-Background" );
			hudManager.RemoveHudElement( "World04-Label" );
			
			hudManager.RemoveHudElement( "World04-World03Levels" );
			hudManager.RemoveHudElement( "World04-World05Levels" );
			
			hudManager.RemoveHudElement( "World04-Level01" );
			hudManager.RemoveHudElement( "World04-Level02" );
			hudManager.RemoveHudElement( "World04-Level03" );
			hudManager.RemoveHudElement( "World04-Level04" );
			hudManager.RemoveHudElement( "World04-Level05" );
			hudManager.RemoveHudElement( "World04-Level06" );
			hudManager.RemoveHudElement( "World04-Level07" );
			hudManager.RemoveHudElement( "World04-LevelVoid" );
			hudManager.RemoveHudElement( "SelectLevelBackToMainMenu4" );
			
			break;
		case 500 :
			
			hudManager.RemoveHudElement( "World05-Background" );
			hudManager.RemoveHudElement( "World05-Label" );
			
			hudManager.RemoveHudElement( "World05-World04Levels" );
			
			hudManager.RemoveHudElement( "World05-Level01" );
			hudManager.RemoveHudElement( "World05-Level02" );
			hudManager.RemoveHudElement( "World05-Level03" );
			hudManager.RemoveHudElement( "World05-Level04" );
			hudManager.RemoveHudElement( "World05-Level05" );
			hudManager.RemoveHudElement( "World05-Level06" );
			hudManager.RemoveHudElement( "World05-Level07" );
			hudManager.RemoveHudElement( "World05-LevelVoid" );
			hudManager.RemoveHudElement( "SelectLevelBackToMainMenu5" );
			
			break;
		default :
			
			break;
		}

		// A refresh requested on one page must not run on the next page.
		activateUpdateChallengeModeLevels = false;
		
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}

		// Reads the destination that SetGameState stored before calling EndGameState; this local
		// shadows the field of the same name.
		GameState   nextGameState = GetNextGameState();

		// Leaving level select entirely resets the selector to 0, so the next entry focuses the
		// last level played. Paging between worlds keeps it.
		if( nextGameState != GameState.SelectLevelMenuWorld01 && nextGameState != GameState.SelectLevelMenuWorld02 
		    && nextGameState != GameState.SelectLevelMenuWorld03 && nextGameState != GameState.SelectLevelMenuWorld04
		    && nextGameState != GameState.SelectLevelMenuWorld05 )
		{
			mLastLevelSelector = 0;
		}
	}
	
    /// <summary>
    /// Reset-level confirmation reached from the terrain painter. Yes moves right to the
    /// painter-specific No, and focus starts on Yes. ESC from here returns to Playing.
    /// </summary>
    private void    StartPauseHudPaletteConfirmResetLevelState( bool aChangeHudElement )
    {
		hudManager.AddHudElement( "ConfirmResetLevelNoFromHudPalette" );
		hudManager.AddHudElement( "ConfirmResetLevelYes" );
		hudManager.GetHudElement( "ConfirmResetLevelYes" ).mRightHudElement = hudManager.GetHudElement( "ConfirmResetLevelNoFromHudPalette" );
		hudManager.AddHudElement( "ConfirmResetLevelIcon" );
		hudManager.AddHudElement( "ConfirmResetLevelLabelFromHudPalette" );
		hudManager.AddHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "ConfirmResetLevelYes" );
		}

	}
    
    private void    EndPauseHudPaletteConfirmResetLevelState( bool aChangeHudElement )
    {
        hudManager.RemoveHudElement( "ConfirmResetLevelNoFromHudPalette" );
		hudManager.RemoveHudElement( "ConfirmResetLevelYes" );
		hudManager.RemoveHudElement( "ConfirmResetLevelIcon" );
		hudManager.RemoveHudElement( "ConfirmResetLevelLabelFromHudPalette" );
		hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
    }

	
	/// <summary>
	/// Builds the achievements screen; it sets no focus, even when aChangeHudElement is true.
	/// </summary>
	private void StartAchievementsGameState( bool aChangeHudElement, GameState oldState )
	{
		if( oldState == GameState.MainMenu )
		{
		}

		hudManager.AddHudElement( "MainMenu-Background" );
		hudManager.AddHudElement( "AchievementsBackToMainMenu" );
		hudManager.AddHudElement( "AchievementsLabel" );
		hudManager.AddHudElement( "AchievementsBackground" );
		hudManager.AddHudElement( "AchievementsManager" );
	}
	
	private void    EndAchievementsGameState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "MainMenu-Background" );
		hudManager.RemoveHudElement( "AchievementsBackToMainMenu" );
		hudManager.RemoveHudElement( "AchievementsLabel" );
		hudManager.RemoveHudElement( "AchievementsBackground" );
		hudManager.RemoveHudElement( "AchievementsManager" );
	}

	/// <summary>
	/// End-of-demo screen with purchase-related buttons and a dismiss button; focus starts on the
	/// full version button.
	/// </summary>
	private void    StartEndDemoScreenGameState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "MainMenu-Background" );

		hudManager.AddHudElement( "FullVersionButton" );
		hudManager.AddHudElement( "SteamGreenlightButton" );
		hudManager.AddHudElement( "NoThanksButton" );
		hudManager.AddHudElement( "Title" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "FullVersionButton" );
		}
	}
	
	private void    EndEndDemoScreenGameState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "MainMenu-Background" );
		hudManager.RemoveHudElement( "FullVersionButton" );
		hudManager.RemoveHudElement( "SteamGreenlightButton" );
		hudManager.RemoveHudElement( "NoThanksButton" );
		hudManager.RemoveHudElement( "Title" );
		
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation(); 
		}
	}
	
	
	/// <summary>
	/// Builds the pause menu with focus on Resume. In demo builds it adds the extra buttons and
	/// lets Resume move up to the full version button; otherwise the up link is cleared.
	/// </summary>
	private void    StartPauseGameState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "HudPauseSettingsMenu" );
		hudManager.AddHudElement( "HudPauseBackToMainMenu" );
		hudManager.AddHudElement( "HudPauseResetLevel" );
		hudManager.AddHudElement( "HudPauseResumeGame" );
		hudManager.AddHudElement( "HudPauseBackground" );

		// The up link is reset in the else branch, so a demo layout from an earlier build of the
		// menu does not leave a stale link.
		if( gameWorldManager.isDemo )
		{
			hudManager.AddHudElement( "HudPauseDemoBackground" );
			hudManager.AddHudElement( "HudPauseSteamGreenlightButton" );
			hudManager.AddHudElement( "HudPauseFullVersionButton" );
			hudManager.GetHudElement( "HudPauseResumeGame" ).mUpHudElement = hudManager.GetHudElement( "HudPauseFullVersionButton" );
		}
		else
		{
			hudManager.GetHudElement( "HudPauseResumeGame" ).mUpHudElement = null;
		}
		
		if( aChangeHudElement )
		{
			hudManager.SetFocus( "HudPauseResumeGame" );
		}
	}

	/// <summary>
	/// Removes the pause menu, including the demo buttons only in demo builds, matching what the
	/// Start handler added.
	/// </summary>
	private void    EndPauseGameState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "HudPauseSettingsMenu" );
		hudManager.RemoveHudElement( "HudPauseBackToMainMenu" );
		hudManager.RemoveHudElement( "HudPauseResetLevel" );
		hudManager.RemoveHudElement( "HudPauseResumeGame" );
		hudManager.RemoveHudElement( "HudPauseBackground" );

		if( gameWorldManager.isDemo )
		{
			hudManager.RemoveHudElement( "HudPauseDemoBackground" );
			hudManager.RemoveHudElement( "HudPauseSteamGreenlightButton" );
			hudManager.RemoveHudElement( "HudPauseFullVersionButton" );
		}

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation(); 
		}
	}


    /// <summary>
    /// Confirmation for leaving a finished minigame for the main menu. ESC returns to
    /// MinigameFinish.
    /// </summary>
    private void    StartConfirmMinigameBackToMainMenuState( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "ConfirmMinigameBackToMainMenuNo" );
        hudManager.AddHudElement( "ConfirmMinigameBackToMainMenuYes" );
		hudManager.AddHudElement( "ConfirmMinigameBackToMainMenuIcon" );
		hudManager.AddHudElement( "ConfirmMinigameBackToMainMenuLabel" );
		hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "ConfirmMinigameBackToMainMenuYes" );
        }
    }

    private void    EndConfirmMinigameBackToMainMenuState( bool aChangeHudElement )
    {
        hudManager.RemoveHudElement( "ConfirmMinigameBackToMainMenuNo" );
        hudManager.RemoveHudElement( "ConfirmMinigameBackToMainMenuYes" );
        hudManager.RemoveHudElement( "ConfirmMinigameBackToMainMenuIcon" );
        hudManager.RemoveHudElement( "ConfirmMinigameBackToMainMenuLabel" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
    }

    private void StartConfirmMinigameResetLevel( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "ConfirmMinigameResetLevelYes" );
        hudManager.AddHudElement( "ConfirmMinigameResetLevelIcon" );
        hudManager.AddHudElement( "ConfirmMinigameResetLevelNo" );
        hudManager.AddHudElement( "ConfirmMinigameResetLevelLabel" );
		hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "ConfirmMinigameResetLevelYes" );
        }
	}
    
	private void    EndConfirmMinigameResetLevel( bool aChangeHudElement )
	{
        hudManager.RemoveHudElement( "ConfirmMinigameResetLevelYes" );
        hudManager.RemoveHudElement( "ConfirmMinigameResetLevelIcon" );
        hudManager.RemoveHudElement( "ConfirmMinigameResetLevelNo" );
        hudManager.RemoveHudElement( "ConfirmMinigameResetLevelLabel" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

    /// <summary>
    /// Confirmation for leaving play for the main menu, with focus on Yes. ESC returns to the pause
    /// menu.
    /// </summary>
    private void    StartPauseConfirmBackToMainMenuState( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "ConfirmBackToMainMenuNo" );
        hudManager.AddHudElement( "ConfirmBackToMainMenuYes" );
		hudManager.AddHudElement( "ConfirmBackToMainMenuIcon" );
		hudManager.AddHudElement( "ConfirmBackToMainMenuLabel" );
		hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "ConfirmBackToMainMenuYes" );
        }
    }

    /// <summary>
    /// Takes the target state so it can also clear the in-game HUD when the player confirmed and
    /// the game is heading to LoadingMenuMode.
    /// </summary>
    private void    EndPauseConfirmBackToMainMenuState( GameState   newState, bool aChangeHudElement )
    {
        hudManager.RemoveHudElement( "ConfirmBackToMainMenuNo" );
        hudManager.RemoveHudElement( "ConfirmBackToMainMenuYes" );
        hudManager.RemoveHudElement( "ConfirmBackToMainMenuIcon" );
        hudManager.RemoveHudElement( "ConfirmBackToMainMenuLabel" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		// Only the menu-loading path removes the playing HUD here; declining goes back to
		// PauseMainMenu with the HUD intact.
		if( newState == GameState.LoadingMenuMode )
		{
			RemoveAllPlayingHudStuff();
		}

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
    }

    /// <summary>
    /// Reset-level confirmation from the pause menu; Yes moves right to No, and focus starts on
    /// Yes.
    /// </summary>
    private void StartPauseConfirmResetLevelState( bool aChangeHudElement )
    {
        hudManager.AddHudElement( "ConfirmResetLevelNo" );
        hudManager.AddHudElement( "ConfirmResetLevelYes" );
        hudManager.GetHudElement( "ConfirmResetLevelYes" ).mRightHudElement = hudManager.GetHudElement( "ConfirmResetLevelNo" );
		hudManager.AddHudElement( "ConfirmResetLevelIcon" );
		hudManager.AddHudElement( "ConfirmResetLevelLabel" );
		hudManager.AddHudElement( "HudPauseBackground" );

        if( aChangeHudElement )
        {
            hudManager.SetFocus( "ConfirmResetLevelYes" );
        }

	}
    
	private void    EndPauseConfirmResetLevelState( bool aChangeHudElement )
	{
        hudManager.RemoveHudElement( "ConfirmResetLevelNo" );
        hudManager.RemoveHudElement( "ConfirmResetLevelYes" );
        hudManager.RemoveHudElement( "ConfirmResetLevelIcon" );
        hudManager.RemoveHudElement( "ConfirmResetLevelLabel" );
        hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}


	/// <summary>
	/// Clears focus and asks Unity to quit. Application.Quit is ignored in the editor, so there the
	/// state is entered but the program keeps running.
	/// </summary>
	private void    StartQuitState( bool aChangeHudElement )
	{
        if( aChangeHudElement )
        {
            hudManager.SetFocus( string.Empty );
            hudManager.InvalidateDeactivateNavigation();
        }

		Application.Quit();
	}

	private void    EndQuitState( bool aChangeHudElement )
	{
        if( aChangeHudElement )
        {
            hudManager.SetFocus( string.Empty );
            hudManager.InvalidateDeactivateNavigation();
        }
	}
	
	/// <summary>
	/// Prepares name entry for currentProfileSlot. It points the profile button at the slot, clears
	/// its text to white, disables the button so it is not selectable, and opens the keyboard
	/// reader limited to the profile manager's maximum name length.
	/// </summary>
	private void    StartKeyboardInputProfileNameState( bool aChangeHudElement )
	{
		// The object is found by name, so it must exist in the scene when the state starts.
		VD_HudButtonProfile   profileToInputName = (VD_HudButtonProfile)(GameObject.Find( "ProfileToInputName" ).GetComponent( typeof( VD_HudButtonProfile ) ) );
		profileToInputName.profileSlotNumber = currentProfileSlot;
		
		hudManager.AddHudElement( "ProfileToInputName" );
		hudManager.AddHudElement( "MainMenu-Background" );
		hudManager.AddHudElement( "InputProfileNameLabel" );
		profileToInputName.Disable();
		
		// The text is cleared here so an earlier name does not show before the first
		// UpdateKeyBoardInput call.
		TextMesh   textMesh = GameObject.Find( "ProfileToInputName" ).transform.FindChild( "AssociatedText" ).GetComponent<TextMesh>();

		textMesh.text = string.Empty;
		textMesh.renderer.material.color = Color.white;
		
		// The character limit comes from the profile manager, so names longer than
		// maxProfileNameCharacters cannot be entered.
		keyboardInput.Show( true, profileManager.maxProfileNameCharacters );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
		}
	}

	/// <summary>
	/// Commits the typed name. A non-empty name creates, loads and selects a profile in
	/// currentProfileSlot before the name-entry HUD is removed and the keyboard is hidden. An empty
	/// name leaves profiles untouched.
	/// </summary>
	private void    EndKeyboardInputProfileNameState( bool aChangeHudElement )
	{
		// The profile is created only here, on leaving the state. Both name-entry Update handlers
		// and ESC lead to this code.
		if( keyboardInput.GetInput().CompareTo( string.Empty ) != 0 )
		{
			profileManager.CreateProfile( keyboardInput.GetInput(), currentProfileSlot );
			profileManager.LoadProfile( currentProfileSlot, false );
			
			profileManager.SetSelectedProfile( currentProfileSlot, true );
		}

		// BackToMainMenu is removed whether or not UpdateKeyBoardInput had added it.
		hudManager.RemoveHudElement( "BackToMainMenu" );
		hudManager.RemoveHudElement( "ProfileToInputName" );
		hudManager.RemoveHudElement( "MainMenu-Background" );
		hudManager.RemoveHudElement( "InputProfileNameLabel" );
        
		// The reader is hidden after the profile is created, so GetInput still holds the typed
		// name during creation.
		keyboardInput.Hide();

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}
    
    /// <summary>
    /// Cutscenes show no menu HUD; entering and leaving only clear focus and navigation.
    /// </summary>
    private void StartCutSceneStoryTellingState( bool aChangeHudElement )
    {
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	private void    EndCutSceneStoryTellingState( bool aChangeHudElement )
	{
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	
	/// <summary>
	/// First-time control choice screen with two control options and a confirm button; focus is
	/// left empty.
	/// </summary>
	private void    StartSelectControlsFirstTimeState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "ControlsButtonAccelerometerFirstTime" );
		hudManager.AddHudElement( "ControlsButtonTwoFingersFirstTime" );
		hudManager.AddHudElement( "ControlsLabelFirstTime" );
		hudManager.AddHudElement( "ConfirmSelectControlsFirstTime" );
		hudManager.AddHudElement( "MainMenu-Background" );
        
        if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
        }
	}
    
	private void    EndSelectControlsFirstTimeState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "ControlsButtonAccelerometerFirstTime" );
		hudManager.RemoveHudElement( "ControlsButtonTwoFingersFirstTime" );
		hudManager.RemoveHudElement( "ControlsLabelFirstTime" );
		hudManager.RemoveHudElement( "ConfirmSelectControlsFirstTime" );
		hudManager.RemoveHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
        }
	}

	/// <summary>
	/// First-time language choice. It has no back button, so the bottom row's down links are
	/// cleared. Audio stays paused until a language is confirmed, and focus starts on the current
	/// language.
	/// </summary>
	private void    StartSelectLanguageFirstTimeState( bool aChangeHudElement )
	{
		AddLanguageSelector( aChangeHudElement );

		// These five buttons form the bottom row; other language screens link them down to a back
		// or Internet button.
		hudManager.GetHudElement( "LanguageButtonRussian" ).mDownHudElement = null;
		hudManager.GetHudElement( "LanguageButtonChinese" ).mDownHudElement = null;
		hudManager.GetHudElement( "LanguageButtonKorean" ).mDownHudElement = null;
		hudManager.GetHudElement( "LanguageButtonJapanese" ).mDownHudElement = null;
		hudManager.GetHudElement( "LanguageButtonPolish" ).mDownHudElement = null;

		hudManager.AddHudElement( "MainMenu-Background" );

		// Audio is paused here and resumed in EndSelectLanguageFirstTimeState, so the two must
		// stay paired.
		audioManager.Pause();

		if( aChangeHudElement )
		{
			FocusSelectedLanguage();
		}
	}

	/// <summary>
	/// Focuses the button for the selected language. Any language without a case leaves focus
	/// unchanged.
	/// </summary>
	private void    FocusSelectedLanguage()
	{
		switch( textManager.GetSelectedLanguage() )
		{
		case Language.Catalan:
		{
			hudManager.SetFocus( "LanguageButtonCatalan" );
			
			break;
		}
		case Language.Chinese:
		{
			hudManager.SetFocus( "LanguageButtonChinese" );
			
			break;
		}
		case Language.English:
		{
			hudManager.SetFocus( "LanguageButtonEnglish" );
			
			break;
		}
		case Language.French:
		{
			hudManager.SetFocus( "LanguageButtonFrench" );
			
			break;
		}
		case Language.German:
		{
			hudManager.SetFocus( "LanguageButtonGerman" );
			
			break;
		}
		case Language.Internet:
		{
			hudManager.SetFocus( "LanguageButtonInternet" );
			
			break;
		}
		case Language.Italian:
		{
			hudManager.SetFocus( "LanguageButtonItalian" );
			
			break;
		}
		case Language.Japanese:
		{
			hudManager.SetFocus( "LanguageButtonJapanese" );
			
			break;
		}
		case Language.Korean:
		{
			hudManager.SetFocus( "LanguageButtonKorean" );
			
			break;
		}
		case Language.Polish:
		{
			hudManager.SetFocus( "LanguageButtonPolish" );
			
			break;
		}
		case Language.Russian:
		{
			hudManager.SetFocus( "LanguageButtonRussian" );
			
			break;
		}
		case Language.Spanish:
		{
			hudManager.SetFocus( "LanguageButtonSpanish" );
			
			break;
		}
		default:
			break;
		}
	}

	/// <summary>
	/// Confirms the first-time language: it records that a default language was chosen, saves meta
	/// data for slots 0 and 1, and resumes audio.
	/// </summary>
	private void    EndSelectLanguageFirstTimeState( bool aChangeHudElement )
	{
		RemoveLanguageSelector( aChangeHudElement );

		hudManager.RemoveHudElement( "MainMenu-Background" );

		// Marks the choice before saving, so both meta data saves store it.
		profileManager.hasSelectedDefaultLanguage = true;
		profileManager.SaveMetaProfileData( 0 );
		profileManager.SaveMetaProfileData( 1 );

		audioManager.Unpause();

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	/// <summary>
	/// Pause-menu language choice. The bottom row links down to the Internet button when it is
	/// unlocked, and that button links on to Back. Otherwise the bottom row goes straight to Back.
	/// </summary>
	private void    StartSelectLanguagePauseState( bool aChangeHudElement )
	{
		AddLanguageSelector( aChangeHudElement );
		
		hudManager.AddHudElement( "LanguageSelectorBackToPauseSettings" );
		hudManager.AddHudElement( "HudPauseBackground" );

		// The check matches AddLanguageSelector, so every link target here has been added.
		if( textManager.HasUnlockedInternetLanguage() )
		{
			hudManager.GetHudElement( "LanguageButtonRussian" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonChinese" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonKorean" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonJapanese" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonPolish" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );

			hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" ).mUpHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonInternet" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" );
		}
		else
		{
			hudManager.GetHudElement( "LanguageButtonRussian" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" );
			hudManager.GetHudElement( "LanguageButtonChinese" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" );
			hudManager.GetHudElement( "LanguageButtonKorean" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" );
			hudManager.GetHudElement( "LanguageButtonJapanese" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" );
			hudManager.GetHudElement( "LanguageButtonPolish" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" );
			
			hudManager.GetHudElement( "LanguageSelectorBackToPauseSettings" ).mUpHudElement = hudManager.GetHudElement( "LanguageButtonRussian" );
		}
		
		if( aChangeHudElement )
		{
			FocusSelectedLanguage();			
		}
	}

	/// <summary>
	/// Removes the pause language screen; ESC from it returns to PauseSettingsMenu.
	/// </summary>
	private void    EndSelectLanguagePauseState( bool aChangeHudElement )
	{
		RemoveLanguageSelector( aChangeHudElement );
		hudManager.RemoveHudElement( "LanguageSelectorBackToPauseSettings" );
		hudManager.RemoveHudElement( "HudPauseBackground" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}
	
	/// <summary>
	/// Settings-menu language choice, with the same bottom-row wiring as the pause variant but with
	/// a back button to settings.
	/// </summary>
	private void    StartSelectLanguageState( bool aChangeHudElement )
	{
		hudManager.AddHudElement( "LanguageSelectorBackToSettings" );
		AddLanguageSelector( aChangeHudElement );

		// The back button is added before AddLanguageSelector, so both ends of every link exist
		// when they are wired.
		if( textManager.HasUnlockedInternetLanguage() )
		{
			hudManager.GetHudElement( "LanguageButtonRussian" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonChinese" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonKorean" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonJapanese" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonPolish" ).mDownHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			
			hudManager.GetHudElement( "LanguageSelectorBackToSettings" ).mUpHudElement = hudManager.GetHudElement( "LanguageButtonInternet" );
			hudManager.GetHudElement( "LanguageButtonInternet" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToSettings" );
		}
		else 
		{
			hudManager.GetHudElement( "LanguageButtonRussian" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToSettings" );
			hudManager.GetHudElement( "LanguageButtonChinese" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToSettings" );
			hudManager.GetHudElement( "LanguageButtonKorean" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToSettings" );
			hudManager.GetHudElement( "LanguageButtonJapanese" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToSettings" );
			hudManager.GetHudElement( "LanguageButtonPolish" ).mDownHudElement = hudManager.GetHudElement( "LanguageSelectorBackToSettings" );
			
			hudManager.GetHudElement( "LanguageSelectorBackToSettings" ).mUpHudElement = hudManager.GetHudElement( "LanguageButtonRussian" );
		}
		
		hudManager.AddHudElement( "MainMenu-Background" );
        
		if( aChangeHudElement )
		{
			FocusSelectedLanguage();
		}
	}
    
	/// <summary>
	/// Removes the settings language screen; ESC from it returns to SettingsMenu.
	/// </summary>
	private void    EndSelectLanguageState( bool aChangeHudElement )
	{
		RemoveLanguageSelector( aChangeHudElement );

		hudManager.RemoveHudElement( "MainMenu-Background" );
        hudManager.RemoveHudElement( "LanguageSelectorBackToSettings" );
        
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

	
	/// <summary>
	/// Shows the profile chosen through SetProfileSlotToDelete in a disabled profile button, with
	/// Yes and No and focus on Yes. StartGameState has already played the alert.
	/// </summary>
	private void    StartDeleteProfileConfirmationGameState( bool aChangeHudElement )
	{
		// Found by name, so ProfileToConfirmDelete must exist in the scene.
		VD_HudButtonProfile   profileToConfirmDelete = (VD_HudButtonProfile)(GameObject.Find( "ProfileToConfirmDelete" ).GetComponent( typeof( VD_HudButtonProfile ) ) );
		profileToConfirmDelete.profileSlotNumber = profileSlotToDelete;

		hudManager.AddHudElement( "ProfileToConfirmDelete" );
		profileToConfirmDelete.Disable();

		hudManager.AddHudElement( "DeleteProfileNo" );
		hudManager.AddHudElement( "DeleteProfileYes" );
		hudManager.AddHudElement( "ConfirmEraseProfileIcon" );
		hudManager.AddHudElement( "ConfirmEraseProfileLabel" );
		hudManager.AddHudElement( "MainMenu-Background" );

		if( aChangeHudElement )
		{
			hudManager.SetFocus( "DeleteProfileYes" );
		}
	}
	
	private void    EndDeleteProfileConfirmationGameState( bool aChangeHudElement )
	{
		hudManager.RemoveHudElement( "ProfileToConfirmDelete" );
		hudManager.RemoveHudElement( "DeleteProfileNo" );
		hudManager.RemoveHudElement( "DeleteProfileYes" );
		hudManager.RemoveHudElement( "ConfirmEraseProfileIcon" );
		hudManager.RemoveHudElement( "ConfirmEraseProfileLabel" );
		hudManager.RemoveHudElement( "MainMenu-Background" );
		
		if( aChangeHudElement )
		{
			hudManager.SetFocus( string.Empty );
			hudManager.InvalidateDeactivateNavigation();
		}
	}

    /// <summary>
    /// Called on every main-menu start; RateApp decides whether a prompt is due.
    /// </summary>
    private void    CheckPromptRateApplication()
    {
		rateApp.RateAppPetition();
    }
    
    /// <summary>
    /// Maps the back key onto the screen one level up. For example, SelectLanguagePause goes to
    /// PauseSettingsMenu and MainMenu goes to Quit. A click sound plays unless the branch could not
    /// act.
    /// </summary>
    public void OnESCAction()
    {
		// Stays true for states without a case, so the click plays even when ESC does nothing.
		bool    playSoundOnEsc = true;

        switch( currentGameState )
        {
        case GameState.SettingsMenu:
			{
				SetGameState( GameState.MainMenu );

				break;
			}
        case GameState.SelectLanguage:
			{
				SetGameState( GameState.SettingsMenu );

				break;
			}
        case GameState.SelectLanguagePause:
			{
				SetGameState( GameState.PauseSettingsMenu );
                
				break;
			}
        case GameState.Achievements:
			{
				SetGameState( GameState.MainMenu );
                
				break;
			}
        case GameState.PauseSettingsMenu:
			{
				SetGameState( GameState.PauseMainMenu );
                
				break;
			}
		case GameState.EndDemoScreen:
			{
				break;
			}
		case GameState.SelectProfileMenu:
			{
				SetGameState( GameState.MainMenu );
				
				break;
			}
		case GameState.DeleteProfileConfirmation:
			{
				SetGameState( GameState.SelectProfileMenu );
				
				break;
			}
		// Level-select pages only go back to the main menu while the brush manager reports the
		// mouse as visible; otherwise ESC is ignored but the click still plays.
		case GameState.SelectLevelMenuWorld01:
			{
				if( brushManager.IsMouseVisisble() )
				{
					SetGameState( GameState.MainMenu );
				}
				
				break;
			}
		case GameState.SelectLevelMenuWorld02:
			{
				if( brushManager.IsMouseVisisble() )
				{
					SetGameState( GameState.MainMenu );
				}
				
				break;
			}
		case GameState.SelectLevelMenuWorld03:
			{
				if( brushManager.IsMouseVisisble() )
				{
					SetGameState( GameState.MainMenu );
				}
				
				break;
			}
		case GameState.SelectLevelMenuWorld04:
			{
				if( brushManager.IsMouseVisisble() )
				{
					SetGameState( GameState.MainMenu );
				}
				
				break;
			}
		case GameState.SelectLevelMenuWorld05:
			{
				if( brushManager.IsMouseVisisble() )
				{
					SetGameState( GameState.MainMenu );
				}
				
				break;
			}
		case GameState.MainMenu:
			{
				SetGameState( GameState.Quit );
                
				break;
			}
		// Pausing requires a clear loading overlay and active control. Otherwise the key is
		// ignored silently, for example during a fade or the first-time hold.
		case GameState.Playing:
			{
                if( hudLoading.IsClear() && inputManager.CanControl() )
                {
				    SetGameState( GameState.PauseMainMenu );
                }
                else
                {
                    playSoundOnEsc = false;
                }
                
				break;
			}
		// Resumes the recorded state through SetGameState, which unpauses the world because
		// Playing is not a pause state.
		case GameState.PauseMainMenu:
			{
				SetGameState( gameStateBeforePause );
				
				break;
			}
			
		case GameState.KeyboardInputProfileName:
			{
				SetGameState( GameState.SelectProfileMenu );
                
				break;
			}
		case GameState.KeyboardInputProfileNameFirstTime:
			{
				SetGameState( GameState.MainMenu );
				
				break;
			}
        case GameState.PauseHudPaletteConfirmResetLevel:
            {
                SetGameState( GameState.Playing );

				break;
            }
        case GameState.ExtrasMenu:
            {
                SetGameState( GameState.MainMenu );

				break;
            }
        case GameState.PauseConfirmBackToMainMenu:
            {
                SetGameState( GameState.PauseMainMenu );

				break;
            }
        case GameState.PauseConfirmResetLevel:
            {
                SetGameState( GameState.PauseMainMenu );

				break;
            }
        // A minigame pauses only when the loading overlay is clear; otherwise the key is ignored
        // without a sound.
        case GameState.Minigame:
        {
		    if( hudLoading.IsClear() )
            {
                SetGameState( GameState.MinigamePause );
            }
            else
            {
                playSoundOnEsc = false;
            }
            
            break;
        }
        case GameState.MinigamePause:
        {
            SetGameState( GameState.Minigame );
            break;
        }
        case GameState.ConfirmMinigameResetLevel:
        {
            SetGameState( GameState.MinigameFinish );
            break;
        }
        case GameState.ConfirmMinigameBackToMainMenu:
        {
            SetGameState( GameState.MinigameFinish );
            break;
        }
        case GameState.ConfirmPauseMinigameResetLevel:
        {
            SetGameState( GameState.MinigamePause );
            break;
        }
        case GameState.ConfirmPauseMinigameBackToMainMenu:
        {
            SetGameState( GameState.MinigamePause );
            break;
        }
        case GameState.PauseMinigameSettingsMenu:
        {
			SetGameState( GameState.MinigamePause );
            break;
        }
		// The gallery goes back by simulating a click on its back button (DoClick with 2), so the
		// button's own handler decides the next state.
		case GameState.ArtGallery:
		{
			if( hudManager.HasHudElement( "ExtrasBackToMainMenu" ) )
			{
				// Only reached when the back element is registered; without it, no click happens
				// and the sound is suppressed.
				hudManager.GetHudElement( "ExtrasBackToMainMenu" ).DoClick( 2 );
			}
            else
            {
                playSoundOnEsc = false;
            }
            
            break;
		}
		case GameState.QualityOptions:
		{
			SetGameState( GameState.SettingsMenu );

			break;
		}
		case GameState.PauseQualityOptions:
		{
			SetGameState( GameState.PauseSettingsMenu );

			break;
		}
		// Unlisted states, including loading and transition states, ignore ESC apart from the
		// click.
		default:
            break;
        }

        // The click is played on this manager's game object after any state change has run.
        if( playSoundOnEsc )
        {
            audioManager.PlayFx( "FxClick", gameObject, true );
        }
    }

	/// <summary>
	/// Maps the selected profile's last played level to the focus element name on the given world
	/// page, or returns an empty string. World 1 has eight levels with VOID at 109; worlds 2 to 5
	/// have seven levels with the void button at x08. For example, world 2 and 204 give
	/// World02-Level04, while world 2 and 109 give an empty string.
	/// </summary>
	private string    GetLastLevelPlayed( int aWorld )
	{
		// Read once and matched against the requested world only, so a last level in another world
		// always gives an empty string.
		int   last = profileManager.GetSelectedProfileLastLevelPlayed();

		// Each world is matched only against its own level numbers; a world number outside 1 to 5
		// falls through to the empty result.
		switch( aWorld )
		{
		case 1 :
		{
			switch( last )
			{
			case 101 : return "World01-Level01";
			case 102 : return "World01-Level02";
			case 103 : return "World01-Level03";
			case 104 : return "World01-Level04";
			case 105 : return "World01-Level05";
			case 106 : return "World01-Level06";
			case 107 : return "World01-Level07";
			case 108 : return "World01-Level08";
			case 109 : return "World01-LevelVOID";
			default : return string.Empty;
			}
		}
		case 2 :
		{
			switch( last )
			{
			case 201 : return "World02-Level01";
			case 202 : return "World02-Level02";
			case 203 : return "World02-Level03";
			case 204 : return "World02-Level04";
			case 205 : return "World02-Level05";
			case 206 : return "World02-Level06";
			case 207 : return "World02-Level07";
			case 208 : return "World02-LevelVoid";
			default : return string.Empty;
			}
		}
		case 3 :
		{
			switch( last )
			{
			case 301 : return "World03-Level01";
			case 302 : return "World03-Level02";
			case 303 : return "World03-Level03";
			case 304 : return "World03-Level04";
			case 305 : return "World03-Level05";
			case 306 : return "World03-Level06";
			case 307 : return "World03-Level07";
			case 308 : return "World03-LevelVoid";
			default : return string.Empty;
			}
		}
		case 4 :
		{
			switch( last )
			{
			case 401 : return "World04-Level01";
			case 402 : return "World04-Level02";
			case 403 : return "World04-Level03";
			case 404 : return "World04-Level04";
			case 405 : return "World04-Level05";
			case 406 : return "World04-Level06";
			case 407 : return "World04-Level07";
			case 408 : return "World04-LevelVoid";
			default : return string.Empty;
			}
		}
		case 5 :
		{
			switch( last )
			{
			case 501 : return "World05-Level01";
			case 502 : return "World05-Level02";
			case 503 : return "World05-Level03";
			case 504 : return "World05-Level04";
			case 505 : return "World05-Level05";
			case 506 : return "World05-Level06";
			case 507 : return "World05-Level07";
			case 508 : return "World05-LevelVoid";
			default : return string.Empty;
			}
		}
		default :
			break;
		}

		// Reached only for an unknown world number; callers treat an empty string as no match and
		// use their fallback focus.
		return string.Empty;
	}
}
