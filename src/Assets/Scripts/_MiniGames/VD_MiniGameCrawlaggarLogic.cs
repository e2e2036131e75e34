/*
 * Drives the Crawlaggar minigame: Initialize links the player physics and the screens manager and
 * hands over the public tuning values, Reset arms Update, and Update then runs INTRO, PLAY and END
 * in turn while the menu is not paused. Jumps are taken only in PLAY, while Escape shows the mouse
 * and goes to the menu in any state.
 */
using UnityEngine;

public class VD_MiniGameCrawlaggarLogic : VD_MiniGameController
{
	private VD_MiniGameCrawLaggarScreensManager mScreensManager;
	private VD_PhysicsCharacterCrawlaggarMinigame mPlayerPhysics;
	private float mTimerIntro;

	// Valores para el VD_MiniGameCrawLaggarScreensManager
	public float Velocity;
	public float TimerChangeDifficulty;
	public int CoinSequenceFrequency;

	public override void Initialize()
	{
		base.Initialize();

		mPlayerPhysics = GameObject.Find("CrawlaggarMinigame").GetComponentInChildren<VD_PhysicsCharacterCrawlaggarMinigame>();
		mPlayerPhysics.Initialize();

		mScreensManager = FindObjectOfType(typeof(VD_MiniGameCrawLaggarScreensManager)) as VD_MiniGameCrawLaggarScreensManager;
		mScreensManager.Initialize();
		mScreensManager.InitializeValues(Velocity, TimerChangeDifficulty, CoinSequenceFrequency);
	}

	public override void Reset()
	{
		base.Reset();
		mTimerIntro = 0.0f;
		mMinigameName = "Crawlaggar";
		mBrushManager.ChangeMouseVisible(false);
		// Update does nothing until this is set, so Reset has to run before the minigame advances.
		mInit = true;
	}

	public override void ProcessKeyboardInput()
	{
		if(mGameState == TGameStates.PLAY)
		{
			if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
			{
				mPlayerPhysics.Jump();
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			mBrushManager.ChangeMouseVisible(true);
			menuManager.OnESCAction();
		}
	}

	public override void ProcessMouseInput()
	{
		if(mGameState == TGameStates.PLAY && Input.GetMouseButtonDown(0))
		{
			mPlayerPhysics.Jump();
		}
	}

	void Update()
	{
		if(mInit && !menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			switch(mGameState)
			{
			case TGameStates.INTRO:
				// The timer only grows on unpaused frames, so the intro lasts 5 seconds of
				// unpaused time.
				if(mTimerIntro < 5)
				{
					IntroGameState();
				}
				else
				{
					// These run once, since the state moves to PLAY in the same frame.
					mHudManager.AddHudElement("Puntuaciones");
					StartCoroutine(DisappearLogo());
					mScreensManager.SetSpawnObstacles(true);
					mGameState = TGameStates.PLAY;
				}
				break;
			case TGameStates.PLAY:
				if(mPlaying)
				{
					PlayGameState();
				}
				else
				{
					// Switching to END right away starts the coroutine only once.
					StartCoroutine(SpawnFinishMenu());
					mGameState = TGameStates.END;
				}
				break;
			case TGameStates.END:
				break;
			}
		}
	}

	public void Unpause()
	{
		// Hides the mouse again after Escape showed it.
		mBrushManager.ChangeMouseVisible(false);
	}

	public void IntroGameState()
	{
		mTimerIntro += Time.deltaTime;
		AppearLogo();
	}

	public void PlayGameState()
	{
		mScreensManager.UpdateScreenManager();

		// Se acaba al chocar de frente con una caja o al caerse del terreno
		if(mPlayerPhysics.collisionInfo.Right.collisionsWithObjects.Count > 0 || mPlayerPhysics.IsOverOutOfTerrainElapsedTime())
		{
			mGameWorldManager.PlayFx("Crawlaggar_dies", gameObject);
			FinishMinigame();
		}
	}

	public override void EndLevel()
	{
		base.EndLevel();
		mBrushManager.ChangeMouseVisible(true);
	}
}
