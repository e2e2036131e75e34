/*
 * Base controller for minigames: it tracks the score and, at the end, records the best score and
 * medal and plays the trophy animation. Initialize finds the shared managers and the trophy
 * objects by name. Reset returns to INTRO with score 0, multiplier 1 and a transparent title.
 * SpawnFinishMenu saves a new record and then calls SpawnTrophy, which starts three coroutines by
 * name. TrophyAnimation grows the bar through the bronze, silver and gold ranges and raises
 * mMakeFlash and mMakeFlashMedal. MakeFlash and MakeMedalFlash check those flags every frame.
 * HideTrophy sets mFinishMedalAnimations, which cuts the animations short.
 */
using UnityEngine;
using System.Collections;

public class VD_MiniGameController : VD_Manager
{
	protected enum TGameStates
	{
		/// <summary>
		/// Reset sets INTRO; nothing else in this class changes mGameState.
		/// </summary>
		INTRO,
		PLAY,
		END
	}
	
	#region Standard Attributes
	
	protected VD_MenuManager					menuManager;
	protected VD_HudManager						mHudManager;
	protected VD_HudPuntuationMinigame			mPuntuacion;
	protected VD_ProfileManager					mProfileManager;
	protected VD_GameWorldManager				mGameWorldManager;
	protected VD_BrushManager					mBrushManager;
	protected VD_InputManager					inputManager;
    VD_LogicTrophyAnimation				        mTrophyAnimationFlash;
    VD_LogicTrophyAnimation				        mTrophyAnimationMedal;
	
	protected bool								mInit;
	
	protected int								mPuntuation;
	protected int								mMultiplicadorPuntos;
	
	protected bool								mIntro;
	protected bool								mPlaying;
	
	/// <summary>
	/// Scores are compared against these with &gt;=. TrophyAnimation uses the differences
	/// silver-bronze and gold-silver as bar ranges.
	/// </summary>
	public float								mGoldMedalPoints	= 0;
	public float								mSilverMedalPoints	= 0;
	public float								mBronzeMedalPoints	= 0;
	
	protected string							mMinigameName;

	// TROPHY ANIMATION
	GameObject									mAnimationTrophy;
	public Mesh AnimationBronce;
	public Mesh AnimationPlata;
	public Mesh AnimationOro;
	
	GameObject									mTrophy;
	public Mesh TrophyBronce;
	public Mesh TrophyPlata;
	public Mesh TrophyOro;

	Vector3										mInitialPosTrophyAnimation;
	bool										mMakeFlash;
	bool										mMakeFlashMedal;
	
	Vector3										mFlagMedalAnimationOriginalPosition;
	
	protected VD_HudElement						mLogo;
	
	protected VD_HudLoading						mHudLoading;
	
	protected VD_HudBackgroundTextureMinigame	mHudFlash;
	
	bool										mFinishMedalAnimations;
	
	protected int								mRoundCount;

	/// <summary>
	/// The number of score units per second by which the trophy bar fills.
	/// </summary>
	public float								mSpawnTrophyVelocity;
	
	protected TGameStates		mGameState;
	
	#endregion
	
	#region Initialization Methods
	
	public override void Initialize()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		mHudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		mGameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		mPuntuacion = GameObject.Find("Puntuaciones").GetComponent<VD_HudPuntuationMinigame>();
		mProfileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		mBrushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		
		mAnimationTrophy = GameObject.Find("FlagMiddle");
		mTrophy = GameObject.Find("Trophy");
		// Kept so that Reset can return the bar to its start height.
		mInitialPosTrophyAnimation = mAnimationTrophy.transform.position;
		mTrophyAnimationFlash = GameObject.Find("FlagAnimation").GetComponent<VD_LogicTrophyAnimation>();
		mTrophyAnimationMedal = GameObject.Find("FlagMedalAnimation").GetComponent<VD_LogicTrophyAnimation>();
		mFlagMedalAnimationOriginalPosition = mTrophyAnimationMedal.transform.position;
		
		menuManager.InitializeMinigameController();
	}
	
	public string GetMiniGameName()
	{
		return mMinigameName;
	}
	
	public virtual void Reset()
	{
		// HideTrophy sets mFinishMedalAnimations, but it is cleared again further down, so the
		// next trophy animation plays in full.
		HideTrophy();
		// Stopping by name works because SpawnTrophy starts TrophyAnimation with the string
		// overload.
		StopCoroutine("TrophyAnimation");
		
		mPuntuation = 0;
		mMultiplicadorPuntos = 1;

		mGameState = TGameStates.INTRO;
		
		mAnimationTrophy.transform.position = mInitialPosTrophyAnimation;
		
		mIntro = true;
		mPlaying = true;
		
		mMakeFlash = false;
		mMakeFlashMedal = false;
		
		mHudManager.RemoveHudElement("Puntuaciones");
		
		mHudManager.AddHudElement("MinigameTitle");
		
		mLogo = mHudManager.GetHudElement("MinigameTitle");
		
		Color col = mLogo.renderer.material.color;
		col.a = 0.0f;
		// Alpha 0 lets AppearLogo fade the title in from fully transparent.
		mLogo.GetComponent<Renderer>().material.color = col;
		
		mFinishMedalAnimations = false;
		
		mRoundCount = 0;
		
		mInit = false;
    }

    public virtual void ProcessKeyboardInput()
    {
    }

    public virtual void ProcessMouseInput()
    {
    }

	public override bool IsMinigameController()
	{
		return true;
	}
	
	#endregion
	
	#region Standard Methods
	public void FinishMinigame()
	{
		mPlaying = false;
	}
	
	/// <summary>
	/// Adds the amount as it is, without mMultiplicadorPuntos.
	/// </summary>
	public void SetPuntuationWithoutMultiplier(int aAmount)
	{
		mPuntuation += aAmount;
		mPuntuacion.UpdateText();
	}
	
	public void SetPuntuation()
	{
		// Adds one unit scaled by the multiplier; with multiplier 2 each call adds 2.
		mPuntuation += mMultiplicadorPuntos;
		mPuntuacion.UpdateText();
	}
	
	public void SetPuntuation(int aAmount)
	{
		// With multiplier 2, SetPuntuation(5) adds 10.
		mPuntuation += aAmount*mMultiplicadorPuntos;
		mPuntuacion.UpdateText();
	}
	
	/// <summary>
	/// Does nothing after FinishMinigame. The score stops at zero: with score 3, a penalty of 5
	/// leaves 0.
	/// </summary>
	public void SetPenalization(int aAmount)
	{
		if(mPlaying)
		{
			if(mPuntuation-aAmount<0)
			{
				mPuntuation = 0;
			}
			else
			{
				mPuntuation -= aAmount;
			}
			mPuntuacion.UpdateText();
		}
	}
	
	public void ForcePuntuation(int aPoints)
	{
		mPuntuation = aPoints;
		mPuntuacion.UpdateText();
	}
	
	public float GetPuntuation()
	{
		return mPuntuation;
	}
	
	#endregion

	#region SpawnFinish
	
	protected virtual void FinishMenuStart()
	{
	}

	/// <summary>
	/// Waits 2.5 s, then runs the subclass hook and saves only if the score beats the stored best.
	/// It stores the highest medal reached. For example, with thresholds gold 100, silver 60 and
	/// bronze 30, a score of 70 stores "plata", and a score below 30 stores "A".
	/// </summary>
	protected IEnumerator SpawnFinishMenu()
	{
		yield return new WaitForSeconds(2.5f);

		FinishMenuStart();

		if (mPuntuation > mProfileManager.GetMinigamePoints(mMinigameName))
		{
			mProfileManager.SetMinigamePoints(mMinigameName, mPuntuation);
			if (mPuntuation >= mGoldMedalPoints)
			{
				mProfileManager.SetMinigameTrophy(mMinigameName, "oro");
			}
			else if (mPuntuation >= mSilverMedalPoints)
			{
				mProfileManager.SetMinigameTrophy(mMinigameName, "plata");
			}
			else if (mPuntuation >= mBronzeMedalPoints)
			{
				mProfileManager.SetMinigameTrophy(mMinigameName, "bronce");
			}
			else
			{
				mProfileManager.SetMinigameTrophy(mMinigameName, "A");
			}
			mProfileManager.SaveGame();
		}

		SpawnTrophy();

		menuManager.SetGameState(GameState.MinigameFinish);
	}

	/// <summary>
	/// Started by string name so that StopCoroutine can end them by name later.
	/// </summary>
	public void SpawnTrophy()
	{
		StartCoroutine("MakeFlash");
		StartCoroutine("MakeMedalFlash");
		
		StartCoroutine("TrophyAnimation");
	}
	
	/// <summary>
	/// Loops until TrophyAnimation stops it. Each time mMakeFlash is raised it plays one flash and
	/// a sound, and it ticks the flash logic every frame.
	/// </summary>
	protected IEnumerator MakeFlash()
	{
		while(true)
		{
			if(mMakeFlash)
			{
				mTrophyAnimationFlash.Flash();
				mMakeFlash = false;
				mGameWorldManager.PlayFx("Flower_grab2", gameObject);
			}
			mTrophyAnimationFlash.UpdateOutside();
			yield return null;
		}
	}
	
	protected IEnumerator MakeMedalFlash()
	{
		// Puts the medal flash back in place before it is used.
		mTrophyAnimationMedal.transform.position = mFlagMedalAnimationOriginalPosition;
		while(true)
		{
			if(mMakeFlashMedal)
			{
				mTrophyAnimationMedal.Flash();
				// Stops this loop 3 s after the medal flash starts.
				StartCoroutine(StopMedalFlash(3f));
				mGameWorldManager.PlayFx("Thunder", gameObject);
				mMakeFlashMedal = false;
			}
			// Once mFinishMedalAnimations is set, the loop stops updating the medal and asks for
			// its own stop.
			if(mFinishMedalAnimations)
			{
				StartCoroutine(StopMedalFlash(0f));
			}
			else
			{
				mTrophyAnimationMedal.UpdateOutside();
			}
			yield return null;
		}
	}
	
	protected IEnumerator StopMedalFlash(float aTime)
	{
		yield return new WaitForSeconds(aTime);
		StopCoroutine("MakeMedalFlash");
	}
	
	/// <summary>
	/// Three stages grow the bar: 0 to bronze, then over the bronze-to-silver range, then over the
	/// silver-to-gold range. The height scale is the fraction of the current range. Example with
	/// bronze 30, silver 60, gold 100 and score 45: stage one fills to 30 and flashes, then the
	/// bronze trophy is set. Stage two stops when the running total passes 45, at 15/30, so the
	/// scale is 0.5. No gold stage runs, and the medal flashes.
	/// </summary>
	protected IEnumerator TrophyAnimation()
	{
		mAnimationTrophy.GetComponent<MeshFilter>().mesh = AnimationBronce;
		Vector3 lScale = mAnimationTrophy.transform.localScale;
		lScale.y = 0f;
		mAnimationTrophy.transform.localScale = lScale;
		mAnimationTrophy.renderer.enabled = true;
		
		// A range of zero forces the scale to 0 below, which avoids dividing by zero.
		float lPuntuacionRangoB = mSilverMedalPoints-mBronzeMedalPoints;
		float lPuntuacionRangoC = mGoldMedalPoints-mSilverMedalPoints;
		float lPuntuacionActual = 0;
		
		bool lFinish = false;
		bool lTrophy = false;
		bool lAnimation = false;
		
		Vector3 lCurrentPos = mAnimationTrophy.transform.position;
		while (!lFinish)
		{
			if (lPuntuacionActual < mBronzeMedalPoints)
			{
				lPuntuacionActual += mSpawnTrophyVelocity*Time.deltaTime;
			}
			
			// A score under bronze ends the animation early, with no trophy. For example, score 20
			// against bronze 30 leaves the bar at scale 0.667.
			if(lPuntuacionActual > mPuntuation)
			{
				lPuntuacionActual = mPuntuation;
				lFinish = true;
			}
			if (lPuntuacionActual >= mBronzeMedalPoints)
			{
				lPuntuacionActual = mBronzeMedalPoints;
				lAnimation = true;
			}
			
			if (mBronzeMedalPoints == 0)
			{
				lScale.y = 0;
			}
			else
			{	
				lScale.y = lPuntuacionActual/mBronzeMedalPoints;
			}
			mAnimationTrophy.transform.localScale = lScale;
			// Moves the bar up by 42.5 units times its scale, in step with its growth.
			lCurrentPos.y = mInitialPosTrophyAnimation.y + 42.5f*lScale.y;
			mAnimationTrophy.transform.position = lCurrentPos;
			
			if(lAnimation)
			{
				// Once HideTrophy has set the flag, the flash, the one-second pause and the
				// per-frame yield are all skipped. The loop then finishes without yielding.
				if(!mFinishMedalAnimations)
				{
					mMakeFlash = true;
					yield return new WaitForSeconds(1f);
				}
				mAnimationTrophy.GetComponent<MeshFilter>().mesh = AnimationPlata;
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyBronce;
				lTrophy = true;
				lFinish = true;
			}
			if(!mFinishMedalAnimations)
				yield return null;
		}
		
		if (mPuntuation >= mBronzeMedalPoints)
		{
			// lPuntuation counts only within this range, while lPuntuacionActual keeps the running
			// total that is compared with the score.
			float lPuntuation = 0f;
			lFinish = false;
			lAnimation = false;
			lScale.y = 0f;
			mAnimationTrophy.transform.localScale = lScale;
			while (!lFinish)
			{
				if(lPuntuation < lPuntuacionRangoB)
				{
					lPuntuacionActual += mSpawnTrophyVelocity*Time.deltaTime;
					lPuntuation += mSpawnTrophyVelocity*Time.deltaTime;
				}
				
				if(lPuntuacionActual > mPuntuation)
				{
					lPuntuacionActual = mPuntuation;
					lFinish = true;
				}
				if(lPuntuation >= lPuntuacionRangoB)
				{
					lPuntuation = lPuntuacionRangoB;
					lAnimation = true;
				}
				
				if (lPuntuacionRangoB == 0)
				{
					lScale.y = 0;
				}
				else
				{	
					lScale.y = lPuntuation/lPuntuacionRangoB;
				}
				mAnimationTrophy.transform.localScale = lScale;
				lCurrentPos.y = mInitialPosTrophyAnimation.y + 42.5f*lScale.y;
				mAnimationTrophy.transform.position = lCurrentPos;
				
				if(lAnimation)
				{
					if(!mFinishMedalAnimations)
					{
						mMakeFlash = true;
						yield return new WaitForSeconds(1f);
					}
					mAnimationTrophy.GetComponent<MeshFilter>().mesh = AnimationOro;
					mTrophy.GetComponent<MeshFilter>().mesh = TrophyPlata;
					lTrophy = true;
					lFinish = true;
				}
				if(!mFinishMedalAnimations)
					yield return null;
			}
			
			if (mPuntuation >= mSilverMedalPoints)
			{
				lPuntuation = 0f;
				lFinish = false;
				lAnimation = false;
				lScale.y = 0f;
				mAnimationTrophy.transform.localScale = lScale;
				while (!lFinish)
				{
					if(lPuntuation < lPuntuacionRangoC)
					{
						lPuntuacionActual += mSpawnTrophyVelocity*Time.deltaTime;
						lPuntuation += mSpawnTrophyVelocity*Time.deltaTime;
					}
					
					if(lPuntuacionActual > mPuntuation)
					{
						lPuntuacionActual = mPuntuation;
						lFinish = true;
					}
					if(lPuntuation >= lPuntuacionRangoC)
					{
						lPuntuation = lPuntuacionRangoC;
						lAnimation = true;
					}
					
					if (lPuntuacionRangoC == 0)
					{
						lScale.y = 0;
					}
					else
					{	
						lScale.y = lPuntuation/lPuntuacionRangoC;
					}
					mAnimationTrophy.transform.localScale = lScale;
					lCurrentPos.y = mInitialPosTrophyAnimation.y + 42.5f*lScale.y;
					mAnimationTrophy.transform.position = lCurrentPos;
					
					if(lAnimation)
					{
						if(!mFinishMedalAnimations)
						{
							mMakeFlash = true;
							yield return new WaitForSeconds(1f);
						}
						mTrophy.GetComponent<MeshFilter>().mesh = TrophyOro;
						lTrophy = true;
						lFinish = true;
					}
					if(!mFinishMedalAnimations)
						yield return null;
				}
			}
		}
		
		// The medal flash and the trophy appear only if at least one medal stage finished and the
		// animation was not cut short.
		if(!mFinishMedalAnimations && lTrophy)
		{
			mMakeFlashMedal = true;
			mTrophy.renderer.enabled = true;
		}
		// Ends the endless MakeFlash loop that SpawnTrophy started.
		StopCoroutine("MakeFlash");
		yield return null;
	}
	
	public void ShowTrophy()
	{
		// Only shows the trophy after HideTrophy has set mFinishMedalAnimations.
		if(mFinishMedalAnimations)
		{
			mAnimationTrophy.renderer.enabled = true;
			mTrophy.renderer.enabled = true;
		}
	}

	public void HideTrophy()
	{
		mTrophyAnimationMedal.CancelFlash();
		mTrophyAnimationFlash.CancelFlash();
		// Tells TrophyAnimation and MakeMedalFlash to cut short.
		mFinishMedalAnimations = true;
		
		mAnimationTrophy.renderer.enabled = false;
		mTrophy.renderer.enabled = false;
	}
	
	public void SpawnFinish()
	{
		if(!mPlaying)
		{
			mBrushManager.ChangeMouseVisible(true);
			
			mHudManager.RemoveHudElement("Puntuaciones");
			
			// Shows the record label if the score meets any medal threshold, or else if it beats
			// the stored best.
			if(mPuntuation>=mGoldMedalPoints || mPuntuation>=mSilverMedalPoints || mPuntuation>=mBronzeMedalPoints)
			{
				mHudManager.AddHudElement("NewRecordLabel");
			}
			else if(mPuntuation>mProfileManager.GetMinigamePoints(mMinigameName))
			{
				mHudManager.AddHudElement("NewRecordLabel");
			}
		}
	}
	
	/// <summary>
	/// Meant to run once per frame; at 0.3 alpha per second, a title at 0 becomes opaque in about
	/// 3.3 s.
	/// </summary>
	protected void AppearLogo()
	{
		Color col = mLogo.renderer.material.color;		
		if(col.a < 1.0f)
		{
			col.a += 0.3f * Time.deltaTime;
			mLogo.GetComponent<Renderer>().material.color = col;
		}
	}

	protected IEnumerator DisappearLogo()
	{
		Color col = mLogo.renderer.material.color;	
		// The colour is read once and then changed locally, so the fade runs from the starting
		// alpha down to 0 or below. The title is removed afterwards.
		while(col.a > 0.0f)
		{
			col.a -= 0.3f * Time.deltaTime;
			mLogo.renderer.material.color = col;
			yield return null;
		}
		mHudManager.RemoveHudElement("MinigameTitle");
	}
	
	protected IEnumerator HideHudLoading(float aTime)
	{
		yield return new WaitForSeconds(aTime);
		mHudLoading.Hide();
	}
	
	protected IEnumerator HideHudFlash(float aTime)
	{
		yield return new WaitForSeconds(aTime);
		mHudFlash.Hide();
	}
	
	#endregion
	
	#region Getters
	
	public int GetRoundCount()
	{
		return mRoundCount;
	}
	
	#endregion
    public virtual void EndLevel()
    {
		mHudManager.RemoveHudElement("Puntuaciones");
		mHudManager.RemoveHudElement("MinigameTitle");
    }
}
