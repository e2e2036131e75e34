/*
 * Runs the Custodiss minigame as a state machine in Update that moves from INTRO to PLAY to END.
 * In PLAY, key presses fire the two arms or the head and count attempts, while SetKillTarget
 * counts down the round's targets. When they run out, FinishRound scores the round and
 * AppearNewRoundTimer closes the steel blinds and reveals the summary HUD. It then waits for Enter
 * or the next-round button, which set mGenerateNewRound so the next PlayGameState call sets up a
 * fresh round. The HUD counters read round state through the getters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VD_MiniGameCustodissLogic : VD_MiniGameController
{
	// The game objects
	private VD_LogicCustodissHeadCustodiss mPlayer;
	private VD_LogicCustodissArmCustodiss mCustodiesArm1;
	private VD_LogicCustodissArmCustodiss mCustodiesArm2;
	private VD_MiniGameCustodissObjectManager mObjectManager;
	
	// The game variables
	private bool mGenerateNewRound;
	/// <summary>
	/// Set by StartNewRound; together with mGenerateNewRound it ends the summary wait loop in
	/// AppearNewRoundTimer.
	/// </summary>
	private bool mNextRoundRequested;
	/// <summary>
	/// Targets still to kill this round, loaded from the object manager at round setup and lowered
	/// by SetKillTarget.
	/// </summary>
	private int mTargetCount;
	/// <summary>
	/// Debounce for SetPicarEnSuelo; while true, further ground hits skip the object jump until
	/// ResetJump clears it 0.5 s later.
	/// </summary>
	private bool mJump;
	/// <summary>
	/// Scoring tuning read by FinishRound: points per target, flat points per round, points per
	/// whole second left, and a multiplier for accuracy.
	/// </summary>
	public int mPuntuacionPorTarget;
	public int mPuntuacionPorRonda;
	public int mPuntuacionPorTimer;
	public float mPuntuacionPorAccuracy;
	/// <summary>
	/// Time elapsed since the round was set up, shown by the time counter; distinct from the
	/// countdown in mTimerRound.
	/// </summary>
	private float mTotalTimeRound;
	private float mTimerIntro;
	/// <summary>
	/// Round countdown in seconds, starting at 31.0 and lowered each PLAY frame until it drops
	/// below zero.
	/// </summary>
	private float mTimerRound;
	private VD_HudRoundCounter mRoundCounter;
	private VD_HudRoundsCounter mRoundsCounter;
	/// <summary>
	/// Cleared when the last target dies; this freezes the countdown and also blocks attack input
	/// until the next round is set up.
	/// </summary>
	private bool mUpdateRoundTimer;
	private int mPuntuacionRonda;
	private float mAccuracy;
	/// <summary>
	/// Key presses that fired an attack and successful kills; their ratio becomes mAccuracy in
	/// FinishRound.
	/// </summary>
	private int mTryKill;
	private int mSuccessKill;
	private GameObject mRecountQuad;
	private GameObject mUpSteelBlind;
	private GameObject mDownSteelBlind;
	private VD_HudRoundsCounter mRecountBetween;
	private GameObject mTotalCounterLogo;
	private GameObject mTotalCounter;
	private bool mFirstTime;
	private VD_ShakeCamera mShakeCamera;
	/// <summary>
	/// Passed to the object manager in Initialize along with mSumRandomVelocity.
	/// </summary>
	public float mMinVelocity;
	public float mSumRandomVelocity;
	
	//tutoriales
	private VD_LogicTutorialCrawlaggar tutorial1;
	private VD_LogicTutorialCrawlaggar tutorial2;
	private VD_LogicTutorialCrawlaggar tutorial3;
	
	/// <summary>
	/// Every named scene object must exist, since each lookup is dereferenced without a null check.
	/// Reset touches the blinds and quad found here, so Initialize must run first.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		mPlayer = GameObject.Find("CustodissMinigame").GetComponent<VD_LogicCustodissHeadCustodiss>();
		mCustodiesArm1 = 
			GameObject.Find("CustodissMinigame").transform.FindChild("Arm Left").transform.FindChild("Arm Left Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		mCustodiesArm2 =
			GameObject.Find("CustodissMinigame").transform.FindChild("Arm Right").transform.FindChild("Arm Right Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		mRoundCounter = GameObject.Find("RoundCounter").GetComponent<VD_HudRoundCounter>();
		mRoundsCounter = GameObject.Find("RoundsCounter").GetComponent<VD_HudRoundsCounter>();
		
		mUpSteelBlind = GameObject.Find("SteelBlindUp");
		mUpSteelBlind.renderer.enabled = false;
		mDownSteelBlind = GameObject.Find("SteelBlindDown");
		mDownSteelBlind.renderer.enabled = false;
		mRecountQuad = GameObject.Find("RecountQuad");
		mRecountQuad.renderer.enabled = false;
		
		//Tutoriales
		tutorial1 = GameObject.Find("TutorialMinigameDown").GetComponent<VD_LogicTutorialCrawlaggar>();
		tutorial2 = GameObject.Find("TutorialMinigameLeft").GetComponent<VD_LogicTutorialCrawlaggar>();
		tutorial3 = GameObject.Find("TutorialMinigameRight").GetComponent<VD_LogicTutorialCrawlaggar>();
		
		mRecountBetween = GameObject.Find("RoundsBetweenRoundCounter").GetComponent<VD_HudRoundsCounter>();
		mTotalCounterLogo = GameObject.Find("TotalCounterLogo");
		mTotalCounter = GameObject.Find("TotalCounter");
		
		mObjectManager = FindObjectOfType(typeof(VD_MiniGameCustodissObjectManager)) as VD_MiniGameCustodissObjectManager;
		mObjectManager.Initialize(mMinVelocity, mSumRandomVelocity);
		
		mShakeCamera = FindObjectOfType(typeof(VD_ShakeCamera)) as VD_ShakeCamera;
	}
	
	/// <summary>
	/// Prepares a fresh session. mGenerateNewRound = true makes the first PLAY frame set up round
	/// one, and mInit = true lets Update start running.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		mTimerIntro = 0.0f;
		mJump = false;
		mGenerateNewRound = true;
		mTargetCount = 0;
		mTimerRound = 31.0f;
		mUpdateRoundTimer = true;
		mMinigameName = "Custodiss";
		mPuntuacionRonda = 0;
		mSuccessKill = 0;
		mTryKill = 0;
		mAccuracy = 0.0f;
		mFirstTime = true;
		// RemoveHudElements hides the blinds, so InitSteelDoors must come after it to show them
		// closed for the intro.
		RemoveHudElements();
		InitSteelDoors();
		mBrushManager.ChangeMouseVisible(false);
		mInit = true;
	}
	
	/// <summary>
	/// Attacks are read only in PLAY, while Escape is handled in every state.
	/// </summary>
	public override void ProcessKeyboardInput()
	{
		switch(mGameState)
		{
		case TGameStates.INTRO:
			break;
		case TGameStates.PLAY:
			// No attempts are counted between rounds, because mUpdateRoundTimer is false from the
			// last kill until the next round is set up.
			if(mUpdateRoundTimer)
			{
				if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
				{
					// Every press counts as an attempt even if the arm ignores it, which lowers
					// accuracy.
					mTryKill++;
					mCustodiesArm1.Attack();
				}
				if(Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
				{
					mTryKill++;
					mCustodiesArm2.Attack();
				}
				if(Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Space))
				{
					mTryKill++;
					mPlayer.Attack();
				}
			}
			break;
		case TGameStates.END:
			break;
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			mBrushManager.ChangeMouseVisible(true);
			menuManager.OnESCAction();
		}
	}
	
	public override void ProcessMouseInput()
	{
	}
		
	/// <summary>
	/// Called once per killed target. Reaching zero or below freezes the round and starts
	/// FinishRound, which runs after a 1 s delay.
	/// </summary>
	public void SetKillTarget()
	{
		mTargetCount --;
		mSuccessKill ++;
		
		if(mTargetCount <= 0)
		{
			mUpdateRoundTimer = false;
			StartCoroutine(FinishRound());
		}
	}
	
	/// <summary>
	/// For example, with 5 targets, 10 per target, 50 per round, 2 per second, 100 for accuracy,
	/// 12.7 s left and 5 hits in 8 tries: 50 + 50 + 24 = 124, and 100 × 0.625 = 62.5 truncates to
	/// 62, giving 186.
	/// </summary>
	IEnumerator FinishRound()
	{
		yield return new WaitForSeconds(1);
		
		// If SetKillFriend cleared mPlaying during the delay, the round is neither scored nor
		// summarised.
		if(mPlaying)
		{
			// Uses the manager's target count for the round, not mTargetCount, which is now zero
			// or below.
			mPuntuacionRonda = mPuntuacionRonda + (mObjectManager.GetTargetCount() * mPuntuacionPorTarget);
			mPuntuacionRonda = mPuntuacionRonda + mPuntuacionPorRonda;
			// Only whole seconds count, so 0.9 s left gives no timer bonus.
			if(mTimerRound >= 1.0f)
			{
				mPuntuacionRonda = mPuntuacionRonda + (mPuntuacionPorTimer * (int)mTimerRound);
			}
			mAccuracy = (float)((float)mSuccessKill / (float)mTryKill);
			mPuntuacionRonda = mPuntuacionRonda + (int)(mPuntuacionPorAccuracy*mAccuracy);
			StartCoroutine(AppearNewRoundTimer());
		}
	}
	
	/// <summary>
	/// Plays the between-round summary. The blinds slide shut, the next round is prepared while
	/// they are closed, and the stats appear one by one. It then waits for the player before
	/// reopening.
	/// </summary>
	IEnumerator AppearNewRoundTimer()
	{
		yield return new WaitForSeconds(1);
		
		mRecountQuad.renderer.enabled = true;
		mHudManager.AddHudElement("RoundsBetweenRoundCounter");
		mRecountBetween.SetPreText("Round: ");
		mRecountBetween.UpdateText();
		mUpSteelBlind.transform.position = new Vector3(0, 275, -8);
		mUpSteelBlind.renderer.enabled = true;
		mDownSteelBlind.transform.position = new Vector3(0, -275, -8);
		mDownSteelBlind.renderer.enabled = true;
		Vector3 lPosUp = mUpSteelBlind.transform.position;
		Vector3 lPosDown = mDownSteelBlind.transform.position;
		// The blinds start at y ±275 and move 200 units/s toward each other until the top one
		// reaches 95, taking about 0.9 s. They are then snapped to exactly ±95.
		while(mUpSteelBlind.transform.position.y > 95)
		{
			lPosUp.y = lPosUp.y - 200 * Time.deltaTime;
			lPosDown.y = lPosDown.y + 200 * Time.deltaTime;
			mUpSteelBlind.transform.position = lPosUp;
			mDownSteelBlind.transform.position = lPosDown;
			mRecountBetween.UpdateText();
			yield return null;
		}
		mGameWorldManager.PlayFx("Piston", gameObject);
		lPosUp.y = 95.0f;
		lPosDown.y = -95.0f;
		mUpSteelBlind.transform.position = lPosUp;
		mDownSteelBlind.transform.position = lPosDown;
		
		// Resets the object manager's round while the blinds are closed.
		mObjectManager.ResetRound();
		
		yield return new WaitForSeconds(0.5f);
		
		mHudManager.AddHudElement("KillsLogo");
		mHudManager.AddHudElement("KillsCounter");
		mGameWorldManager.PlayFx("Flower_grab2", gameObject);
		
		yield return new WaitForSeconds(0.5f);
		
		mHudManager.AddHudElement("TimeCounterLogo");
		mHudManager.AddHudElement("TimeCounter");
		mGameWorldManager.PlayFx("Flower_grab2", gameObject);
		
		yield return new WaitForSeconds(0.5f);
		
		mHudManager.AddHudElement("AccuracyLogo");
		mHudManager.AddHudElement("AccuracyCounter");
		mGameWorldManager.PlayFx("Flower_grab2", gameObject);
		
		yield return new WaitForSeconds(0.5f);
		
		// The totals grow from zero scale at 2.5 per second, reaching 1 in about 0.4 s, then are
		// snapped to exactly 1.
		mTotalCounterLogo.transform.localScale = Vector3.zero;
		mTotalCounter.transform.localScale = Vector3.zero;
		Vector3 lNewScale = Vector3.zero;
		mHudManager.AddHudElement("TotalCounterLogo");
		mHudManager.AddHudElement("TotalCounter");
		
		while(mTotalCounter.transform.localScale.x < 1.0f)
		{
			float lConst = 2.5f*Time.deltaTime;
			
			lNewScale.x = lNewScale.x + lConst;
			lNewScale.y = lNewScale.y + lConst;
			lNewScale.z = lNewScale.z + lConst;
			mTotalCounterLogo.transform.localScale = lNewScale;
			mTotalCounter.transform.localScale = lNewScale;
			yield return null;	
		}
		
		mTotalCounterLogo.transform.localScale = new Vector3(1, 1, 1);
		mTotalCounter.transform.localScale = new Vector3(1, 1, 1);
		
		mGameWorldManager.PlayFx("Thunder", gameObject);
		
		// Clears any request left from the previous round's button; otherwise the wait loop below
		// would exit at once.
		mNextRoundRequested = false;
		mHudManager.AddHudElement("ButtonNextRound");
		
		bool lAumenta = true;
		// Pulses the total between about 0.8 and 1.2 scale at 0.5 per second. The loop continues
		// until Enter is pressed or StartNewRound sets a flag.
		while(!mGenerateNewRound && !mNextRoundRequested)
		{
			float lConst = 0.5f*Time.deltaTime;
			
			if(lAumenta)
			{
				if(lNewScale.x > 1.2f)
				{
					lAumenta = false;
				}
				else
				{
					lNewScale.x = lNewScale.x + lConst;
					lNewScale.y = lNewScale.y + lConst;
					lNewScale.z = lNewScale.z + lConst;
				}
			}
			else
			{
				if(lNewScale.x < 0.8f)
				{
					lAumenta = true;
				}
				else
				{
					lNewScale.x = lNewScale.x - lConst;
					lNewScale.y = lNewScale.y - lConst;
					lNewScale.z = lNewScale.z - lConst;
				}
			}
			mTotalCounter.transform.localScale = lNewScale;
			// Enter does what the button does apart from setting mNextRoundRequested: it asks for
			// the next round and hands the round's points to SetPuntuation.
			if(Input.GetKeyDown(KeyCode.Return))
			{
				mGenerateNewRound = true;
				SetPuntuation(mPuntuacionRonda);
				break;
			}
			yield return null;
		}
		
		// Clears the summary HUD and reopens the blinds, while PlayGameState sets up the new round
		// on its next call.
		mTotalCounterLogo.transform.localScale = new Vector3(1, 1, 1);
		mTotalCounter.transform.localScale = new Vector3(1, 1, 1);
		
		mHudManager.RemoveHudElement("RoundsBetweenRoundCounter");
		mHudManager.RemoveHudElement("KillsLogo");
		mHudManager.RemoveHudElement("KillsCounter");
		mHudManager.RemoveHudElement("AccuracyLogo");
		mHudManager.RemoveHudElement("AccuracyCounter");
		mHudManager.RemoveHudElement("TimeCounterLogo");
		mHudManager.RemoveHudElement("TimeCounter");
		mHudManager.RemoveHudElement("TotalCounterLogo");
		mHudManager.RemoveHudElement("TotalCounter");
		mHudManager.RemoveHudElement("ButtonNextRound");
		
		mRecountQuad.renderer.enabled = false;
		StartCoroutine(DisappearNewRoundTimer());
	}
	
	/// <summary>
	/// Opens the blinds from their closed positions (97 and -90) at 200 units/s until the top one
	/// reaches 275, about 0.9 s, then hides them.
	/// </summary>
	IEnumerator DisappearNewRoundTimer()
	{
		mUpSteelBlind.transform.position = new Vector3(0, 97, -8);
		mUpSteelBlind.renderer.enabled = true;
		mDownSteelBlind.transform.position = new Vector3(0, -90, -8);
		mDownSteelBlind.renderer.enabled = true;
		Vector3 lPosUp = mUpSteelBlind.transform.position;
		Vector3 lPosDown = mDownSteelBlind.transform.position;
		while(mUpSteelBlind.transform.position.y < 275)
		{
			lPosUp.y = lPosUp.y + 200 * Time.deltaTime;
			lPosDown.y = lPosDown.y - 200 * Time.deltaTime;
			mUpSteelBlind.transform.position = lPosUp;
			mDownSteelBlind.transform.position = lPosDown;
			yield return null;
		}
		mUpSteelBlind.renderer.enabled = false;
		mDownSteelBlind.renderer.enabled = false;
	}
	
	/// <summary>
	/// Shows the blinds at the same closed positions DisappearNewRoundTimer starts from, so the
	/// intro can open them.
	/// </summary>
	void InitSteelDoors()
	{
		mUpSteelBlind.transform.position = new Vector3(0, 97, -8);
		mUpSteelBlind.renderer.enabled = true;
		mDownSteelBlind.transform.position = new Vector3(0, -90, -8);
		mDownSteelBlind.renderer.enabled = true;
	}
	
	/// <summary>
	/// Called by the next-round HUD button; both flags end the summary wait loop, and
	/// mGenerateNewRound also triggers round setup.
	/// </summary>
	public void StartNewRound()
	{
		mNextRoundRequested = true;
		mGenerateNewRound = true;
		SetPuntuation(mPuntuacionRonda);
	}
	
	/// <summary>
	/// Ends the game: on its next PLAY frame, Update removes the round HUD, spawns the finish menu
	/// and switches to END.
	/// </summary>
	public void SetKillFriend()
	{
		mPlaying = false;
	}
	
	/// <summary>
	/// Called by the head on its ground-hit frame, possibly several updates in a row. Objects jump
	/// at most once per 0.5 s window, but the camera shakes on every call.
	/// </summary>
	public void SetPicarEnSuelo()
	{	
		if(!mJump)
		{
			mJump = true;
			StartCoroutine(ResetJump());
			mObjectManager.HacerSaltarObjetos();
		}
		
		mShakeCamera.ShakeCamera();
	}
	
	IEnumerator ResetJump()
	{
			yield return new WaitForSeconds(0.5f);
			mJump = false;
	}
	
	public int GetKillsInRound()
	{
		return mSuccessKill;
	}
	
	/// <summary>
	/// Returns elapsed round time, not the countdown; GetRoundTimer gives the countdown.
	/// </summary>
	public float GetTimerCount()
	{
		return mTotalTimeRound;
	}
	
	/// <summary>
	/// Ratio of kills to attempts, zero until FinishRound computes it and reset at each round
	/// setup.
	/// </summary>
	public float GetAccuracyRound()
	{
		return (mAccuracy);
	}
	
	public float GetRoundTimer()
	{
		return mTimerRound;
	}
	
	public int GetPointsInRound()
	{
		return mPuntuacionRonda;
	}
		
	/// <summary>
	/// Runs only after Reset has set mInit and while the menu is not in a pause state.
	/// </summary>
	void Update()
	{
		if(mInit && !menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			switch(mGameState)
			{
			case TGameStates.INTRO:
				
				// The intro lasts 5 s; IntroGameState opens the blinds once, after 3 s.
				if(mTimerIntro < 5)
				{
					IntroGameState();
				}
				else
				{
					// At the end of the intro this branch shows the round HUD, fades in the three
					// tutorials and starts PLAY.
					mTotalTimeRound = 0.0f;
					mHudManager.AddHudElement("Puntuaciones");
					mHudManager.AddHudElement("RoundCounter");
					mHudManager.AddHudElement("RoundsCounter");
					mHudManager.AddHudElement("TimeRoundLogo");
					mRoundsCounter.SetPreText("Round: ");
					mRoundCounter.UpdateText();
					StartCoroutine(DisappearLogo());
					
					tutorial1.FadeIn();
					tutorial2.FadeIn();
					tutorial3.FadeIn();
					
					mGameState = TGameStates.PLAY;
				}
				break;
			case TGameStates.PLAY:
				// mPlaying false in PLAY means the game is over, so the round HUD is removed and
				// the finish menu is spawned once before switching to END.
				if(mPlaying)
				{
					PlayGameState();
				}
				else
				{
					mHudManager.RemoveHudElement("RoundCounter");
					mHudManager.RemoveHudElement("RoundsCounter");
					mHudManager.RemoveHudElement("TimeRoundLogo");
					StartCoroutine(SpawnFinishMenu());
					mGameState = TGameStates.END;
				}
				break;
			case TGameStates.END:
				EndGameState();
				break;
			}
		}
	}
	
	public void Unpause()
	{
		mBrushManager.ChangeMouseVisible(false);
	}
	
	public void IntroGameState()
	{
		mTimerIntro += Time.deltaTime;
		if(mFirstTime && mTimerIntro > 3)
		{
			StartCoroutine(DisappearNewRoundTimer());
			mFirstTime = false;
		}
		AppearLogo();
	}
	
	
	/// <summary>
	/// On a setup frame this starts a round; on other frames it advances the countdown and the
	/// objects. The round display is refreshed either way.
	/// </summary>
	public void PlayGameState()
	{	
		mTotalTimeRound += Time.deltaTime;
		
		// Runs on the first PLAY frame and after each summary. It loads the targets, resets the
		// per-round stats and timers, and adds one to mRoundCount.
		if(mGenerateNewRound)
		{
			mTimerRound = 31.0f;
			mObjectManager.UpdateRound();
			mTargetCount = mObjectManager.GetTargetCount();
			mGenerateNewRound = false;
			mUpdateRoundTimer = true;
			mRoundCount = mRoundCount + 1;
			mPuntuacionRonda = 0;
			mSuccessKill = 0;
			mTryKill = 0;
			mAccuracy = 0f;
			mTotalTimeRound = 0;
		}
		else
		{
			// The countdown stops once it drops below zero, and freezes when mUpdateRoundTimer is
			// cleared by the last kill.
			if(mUpdateRoundTimer && mTimerRound >= 0)
			{
				mTimerRound = mTimerRound - Time.deltaTime;
				mRoundsCounter.UpdateText();
			}
			// Objects keep updating on every non-setup frame, including while the summary is
			// shown.
			mObjectManager.UpdateManager();
		}
		mRoundCounter.UpdateText();
	}
	
	public void EndGameState()
	{
	}
	
	/// <summary>
	/// Clears the minigame HUD and makes the mouse visible again after the base level end.
	/// </summary>
	public override void EndLevel()
	{
		base.EndLevel();
		RemoveHudElements();
		mBrushManager.ChangeMouseVisible(true);
	}
	
	/// <summary>
	/// Removes every HUD element this minigame adds, and hides the blinds and the recount quad.
	/// </summary>
	void RemoveHudElements()
	{
		mHudManager.RemoveHudElement("RoundCounter");
		mHudManager.RemoveHudElement("RoundsCounter");
		mHudManager.RemoveHudElement("TimeRoundLogo");
		mHudManager.RemoveHudElement("RoundsBetweenRoundCounter");
		mHudManager.RemoveHudElement("KillsLogo");
		mHudManager.RemoveHudElement("KillsCounter");
		mHudManager.RemoveHudElement("AccuracyLogo");
		mHudManager.RemoveHudElement("AccuracyCounter");
		mHudManager.RemoveHudElement("TimeCounterLogo");
		mHudManager.RemoveHudElement("TimeCounter");
		mHudManager.RemoveHudElement("TotalCounterLogo");
		mHudManager.RemoveHudElement("TotalCounter");
		mHudManager.RemoveHudElement("ButtonNextRound");
		mUpSteelBlind.renderer.enabled = false;
		mDownSteelBlind.renderer.enabled = false;
		mRecountQuad.renderer.enabled = false;
	}
}
