/*
 * Runs the Klimeth minigame through INTRO, PLAY and END states. Initialize finds the player, the
 * object manager and the intro graphic, hands the spawn timers to the manager and looks up two
 * tutorial objects; Reset rearms the intro flags and sets mInit. During INTRO, Update advances a
 * timer that spawns the first boxes and fades the intro graphic in and out; after six seconds the
 * tutorials fade in and play begins. In PLAY, keyboard and mouse input steer the player while the
 * manager updates, and once mPlaying is false the finish menu starts and the state becomes END.
 */
using UnityEngine;

public class VD_MiniGameKlimethLogic : VD_MiniGameController
{
	private VD_MiniGameKlimethObjectManager mKlimethMinigame;
	private VD_LogicPlayerKlimeth mPlayerKlimeth;
	
	private VD_LogicIntroKlimeth introBorn;
	private float mTimerIntro;
    public float introBoxTime1 = 1f;
    public float introBoxTime2 = 1.3f;
    public float introBoxTime3 = 1.2f;
    public float introBornTime1 = 2f;
    public float introBornTime2 = 2f;

    public float TimerSpawnVariation;
	public float TimerChangeSpawn;
	public float TimerSpawn;
	
	/// <summary>
	/// One-shot flags, so each intro event fires once even though IntroGameState runs every frame
	/// after its time.
	/// </summary>
	private bool spawnedBox1;
    private bool spawnedBox2;
    private bool spawnedBox3;
    private bool activatedBorn1;
    private bool activatedBorn2;

    VD_LogicTutorialCrawlaggar tutorial1;
    VD_LogicTutorialCrawlaggar tutorial2;

    #region StartUp Functions *******************************************
    
    public override void Initialize()
    {
        base.Initialize();

       mPlayerKlimeth = FindObjectOfType(typeof(VD_LogicPlayerKlimeth)) as VD_LogicPlayerKlimeth;
		mKlimethMinigame = FindObjectOfType(typeof(VD_MiniGameKlimethObjectManager)) as VD_MiniGameKlimethObjectManager;

		introBorn = FindObjectOfType(typeof(VD_LogicIntroKlimeth)) as VD_LogicIntroKlimeth;

		mKlimethMinigame.Initialize();
        mKlimethMinigame.InitializeValues(TimerSpawn, TimerChangeSpawn, TimerSpawnVariation);

        // Obtener referencias de los tutoriales de crawlaggar
        tutorial1 = GameObject.Find("TutorialMinigameLeft").GetComponent<VD_LogicTutorialCrawlaggar>();
        tutorial2 = GameObject.Find("TutorialMinigameRight").GetComponent<VD_LogicTutorialCrawlaggar>();
	}

    public override void Reset()
    {
        base.Reset();

        mTimerIntro = 0.0f;
        mMinigameName = "Klimeth";
        mBrushManager.ChangeMouseVisible(false);
        mInit = true;
        this.spawnedBox1 = false;
        this.spawnedBox2 = false;
        this.spawnedBox3 = false;
        this.activatedBorn1 = false;
        this.activatedBorn2 = false;

        inputManager.ResetMousePosition();
    }

	public void LateReset()
	{
		// Player control stays off through the intro and play, and is switched back on when the
		// game reaches END.
		inputManager.DisableControl();
	}

	#endregion

	#region Gameplay Functions ******************************************

	public override void ProcessKeyboardInput()
	{
		bool movement = false;
		
		switch (mGameState)
		{	
			#region INTRO STATE
            case TGameStates.INTRO:
			{
				// ESCAPE KEY.
				if(Input.GetKeyDown (KeyCode.Escape))
				{
					// ESC KEY PRESSED
					mBrushManager.ChangeMouseVisible(true);
					menuManager.OnESCAction();
				}	
			}break;
			#endregion
			#region PLAY STATE
            case TGameStates.PLAY:
			{
				// LEFT MOVEMENT.
				if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
				{
					// Holding both directions moves neither way, so the stop below applies unless
					// the mouse is held.
					if(!Input.GetKey(KeyCode.D) && !Input.GetKey(KeyCode.RightArrow))
					{
						mPlayerKlimeth.DoWalkMovement(MoveDirection.Left, 10.0f);
						movement = true;
                        this.tutorial1.FadeOut();
                        this.tutorial2.FadeOut();
					}
				}
	
				// RIGHT MOVEMENT.
				if(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
				{
					if(!Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.LeftArrow))
					{
						movement = true;
                        this.tutorial1.FadeOut();
                        this.tutorial2.FadeOut();
						mPlayerKlimeth.DoWalkMovement(MoveDirection.Right, 10.0f);
					}
				}
				
				// WE ARE NOT MOVING, THEN WE STOP THE MOVEMENT.
				if(!movement && !Input.GetMouseButton(0))
				{
					// Skipped while the left mouse button is down, so keyboard idleness does not
					// cancel the walking driven by ProcessMouseInput.
					mPlayerKlimeth.DoWalkMovement(MoveDirection.Stop, 0.0f);
				}
	
				// ESCAPE KEY.
				if(Input.GetKeyDown (KeyCode.Escape))
				{
					// ESC KEY PRESSED
					mBrushManager.ChangeMouseVisible(true);
					menuManager.OnESCAction();
				}
			}break;
			#endregion
            #region END STATE
            case TGameStates.END:
			{
				
			}break;
			#endregion
		}
	}

	public override void ProcessMouseInput()
	{
		if (mGameState == TGameStates.PLAY)
		{
			if (Input.GetMouseButton(0))
			{
				// A 10-unit dead zone around the player. With the player at x=0, a cursor at world
				// x=-15 gives -5 < 0 and walks left, and x=15 gives 5 > 0 and walks right. From
				// -10 to 10 no move is issued.
				if((Camera.mainCamera.ScreenToWorldPoint(inputManager.GetScreenMousePosition()).x + 10) < mPlayerKlimeth.GetPosition().x)
				{
					mPlayerKlimeth.DoWalkMovement(MoveDirection.Left, 10.0f);	
				}
				else if((Camera.mainCamera.ScreenToWorldPoint(inputManager.GetScreenMousePosition()).x - 10) > mPlayerKlimeth.GetPosition().x)
				{
					mPlayerKlimeth.DoWalkMovement(MoveDirection.Right, 10.0f);	
				}
			}
		}
	}

	private void Update ()
	{
		// Nothing advances before Reset has set mInit, or while the menu is in a pause state.
		if(mInit && !menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			switch (mGameState)
			{
                #region INTRO STATE
                case TGameStates.INTRO:
                {
					// The intro always ends after 6 seconds of mTimerIntro, so any intro event
					// time set above 6 never fires.
					if(mTimerIntro < 6.0f)
					{
						IntroGameState();
					}
					else
					{
                        // Mostrar los tutoriales en este momento
                        tutorial1.FadeIn();
                        tutorial2.FadeIn();
                        mGameState = TGameStates.PLAY;
					}
				
				}break;
				#endregion
                #region PLAY STATE
                case TGameStates.PLAY:
                {
					// Mientras haya vidas seguimos jugando.
                    if (mPlaying)
                    {
                        PlayGameState();
                    }
                    else
                    {
						// Si no quedan vidas mostramos menu final.
						StartCoroutine(SpawnFinishMenu());
                        mGameState = TGameStates.END;
                        inputManager.EnableControl();

				    }
				
                }break;
				#endregion
                #region END STATE
                case TGameStates.END:
                {
                    EndGameState();
                }break;
				#endregion
			}
		}
	}
	
	protected override void FinishMenuStart()
	{
		base.FinishMenuStart();
		
		mKlimethMinigame.FinishAllBoxes();
	}

    public void Unpause() 
    {
        // Hides the cursor again after a pause, reversing the show done on Escape.
        mBrushManager.ChangeMouseVisible(false);
    }

	#endregion
	
	#region OwnFunctions ******************************************

	public void IntroGameState()
	{
		// Solo actualizamos si el deltatime es inferior a una quinta parte de segundo. (Evitar que al inicio coja ya el primer movimiento).
		if(Time.deltaTime < 0.2f)
		{
			// For example, a 0.5 s loading frame adds nothing, while a 0.016 s frame is counted.
			mTimerIntro += Time.deltaTime;
		}

		if(mTimerIntro >= introBoxTime1 && !this.spawnedBox1)
		{
			this.spawnedBox1 = true;
			// The first event spawns two boxes, at 110 and 200; the third event spawns one at
			// -130.
			this.mKlimethMinigame.ForceSpawnBox(110.0f);
            this.mKlimethMinigame.ForceSpawnBox(200.0f);
		}
        if (mTimerIntro >= introBoxTime2 && !this.spawnedBox2)
        {
            this.spawnedBox2 = true;
        }
        if (mTimerIntro >= introBoxTime3 && !this.spawnedBox3)
        {
            this.spawnedBox3 = true;
            this.mKlimethMinigame.ForceSpawnBox(-130.0f);
        }
		// With the defaults, both born times are 2 s, so FadeIn and then FadeOut are requested in
		// the same frame.
		if(mTimerIntro >= introBornTime1 && !this.activatedBorn1)
		{
			this.activatedBorn1 = true;
			introBorn.FadeIn();
		}
        if (mTimerIntro >= introBornTime2 && !this.activatedBorn2)
        {
            this.activatedBorn2 = true;
            introBorn.FadeOut();
            mHudManager.AddHudElement("Puntuaciones");
            StartCoroutine(DisappearLogo());
        }
		AppearLogo();
	}
	
	public void PlayGameState()
	{
        // Each PLAY frame is handed to the object manager while mPlaying stays true.
        mKlimethMinigame.UpdateManager();
	}
	
	public void EndGameState()
	{
	}
	
	public override void EndLevel()
	{
		base.EndLevel();
		// Shows the cursor again when the level ends, reversing the hide done in Reset.
		mBrushManager.ChangeMouseVisible(true);
	}

	#endregion
}
