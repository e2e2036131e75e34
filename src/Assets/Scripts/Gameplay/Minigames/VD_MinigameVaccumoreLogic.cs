/*
 * Runs one session of the minigame. Initialize looks up the HUD, the object manager, the three
 * vaccumores, the cursor and the Fillior object, and Reset then restores lives, speed timers and
 * spawn settings and sets mInit. Update does nothing until mInit is set and the menu is not
 * paused, then steps INTRO, PLAY and END. PLAY drives the object manager and the speed-ups each
 * frame, and once mPlaying turns false it removes the counters and starts the finish menu. SetLife
 * adds or removes life icons, and at zero lives it kills all three vaccumores and ends play; Reset
 * depends on references that only Initialize fills, so it must come after it.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_MinigameVaccumoreLogic : VD_MiniGameController 
{	
	/// <summary>
	/// Lives restored by Reset. Initialize adds exactly five icons to mLifeObjects, and Reset and
	/// SetLife index that list by life count, so this must stay between 0 and 5.
	/// </summary>
	public int mMaxLifes = 5;

	private const int mAlimentoMaxCount = 7;
	
	private VD_MinigameVaccumoreObjectManager		mVaccumoreMinigame = null;
	
	//FILLIOR STUFF
	private VD_LogicFilliorVaccumore mFillior = null;
	
	//HUD STUFF
	private int						mLife = 0;
	/// <summary>
	/// Icons in the order MinigameLife1 to MinigameLife5. Icon i is visible when more than i lives
	/// remain, so mLife is also the index of the next icon to show.
	/// </summary>
	private List<VD_HudElement>		mLifeObjects = null;
	private VD_HudMenuCounterMinigame mMenuCounter = null;
	
	
	//VACCUMORES
	private VD_LogicPlayerVaccumore mVaccumoreA = null;
	private VD_LogicPlayerVaccumore mVaccumoreB = null;
	private VD_LogicPlayerVaccumore mVaccumoreC = null;
	
	
	public float TimerChangeMenuVaccumore;
	public float TimerChangeMenuAddPerRound;
	private int mDifferentMenuElements;
				
	public float TimerAddAliment;
	
	/// <summary>
	/// Seconds between speed-ups for each vaccumore. Each has its own accumulator below, so the
	/// three can speed up at different rates.
	/// </summary>
	public float TimerAddSuckPowerVaccumoreA;
	public float TimerAddSuckPowerVaccumoreB;
	public float TimerAddSuckPowerVaccumoreC;
	
	/// <summary>
	/// Amount passed to AddSuckingVelocityModifier on every speed-up of any vaccumore.
	/// </summary>
	public float VelocitySuckingModifier;
	public float TimerSpawnAlimentsInitial = 2f;
	
	private float mCurrentTimeSuckPowerVaccumoreA;
	private float mCurrentTimeSuckPowerVaccumoreB;
	private float mCurrentTimeSuckPowerVaccumoreC;
	
	/// <summary>
	/// Seconds spent in INTRO. Update leaves INTRO once this reaches 5.
	/// </summary>
	private float mTimerIntro = 0;
	/// <summary>
	/// Counts toward TimerAddAliment. Reaching it widens the set of foods that can appear.
	/// </summary>
	private float mTimerAddMoreAliments = 0;
	
	public GameObject 				mMinigameCursor;
	private VD_HudRoundsCounter		mRoundsCounter = null;
	
	private Vector3					mInitialScaleMenu;
	
	// spawning
	private float mTimerChangeSpawnAliments = 0;
	public float TimerChangeSpawnAliments = 0;
	public float SpawnAlimentsFactorChange = 0;
	public float MinSpawnAlimentsValue = 0;
	
	public float TimerSpawnBonusMin;
	public float TimerSpawnBonusVariation;
	
	
	/// <summary>
	/// Both values are passed once to every vaccumore in Initialize. Changing them later has no
	/// effect until Initialize runs again.
	/// </summary>
	public float TimerIronStomach;
	
	public int MultiplicadorOnFire = 0;
	
	//Fillior 
	public int			PenalizacionFillior = 0;
	
	public Mesh UnholdMouse;
	public Mesh HoldMouse;
	public float VelocitySuckingInitial;
	
	#region MINIGAME_CORE

	/// <summary>
	/// Must run once before Reset. It fills every reference and list that Reset, Update and SetLife
	/// use.
	/// </summary>
	public override void Initialize()
	{	
		base.Initialize();
		
		// The scale is stored so Reset can put the menu counter back to it.
		mMenuCounter = GameObject.Find("MenuCounter").GetComponent<VD_HudMenuCounterMinigame>();
		mInitialScaleMenu = mMenuCounter.transform.localScale;
		
		// Hud that covers all the screen and show that the minigame is correctly loading
		mHudLoading = GameObject.Find("HudLoading").GetComponent<VD_HudLoading>();		
		
		//Levantar el Controlador de la lógica del minijuego
		mVaccumoreMinigame = FindObjectOfType(typeof(VD_MinigameVaccumoreObjectManager)) as VD_MinigameVaccumoreObjectManager;
		// Creates the food and bonus pools. Reset's InitializeValues call relies on them.
		mVaccumoreMinigame.Initialize();
		
		mLifeObjects = new List<VD_HudElement>();
		
		//LIFE + BASE
		mHudManager.AddHudElement("MinigameLifeBase");
		
		//LIFE_01
		VD_HudElement element = null;
		// The icons must be added in ascending order, because a list index stands for a life
		// count.
		mHudManager.AddHudElement("MinigameLife1");
		element = mHudManager.GetHudElement("MinigameLife1");
		mLifeObjects.Add(element);	
		
		//LIFE_02
		mHudManager.AddHudElement("MinigameLife2");
		element = mHudManager.GetHudElement("MinigameLife2");
		mLifeObjects.Add(element);
		
		//LIFE_03
		mHudManager.AddHudElement("MinigameLife3");
		element = mHudManager.GetHudElement("MinigameLife3");
		mLifeObjects.Add(element);
		
		//LIFE_04
		mHudManager.AddHudElement("MinigameLife4");
		element = mHudManager.GetHudElement("MinigameLife4");
		mLifeObjects.Add(element);
		
		//LIFE_05
		mHudManager.AddHudElement("MinigameLife5");
		element = mHudManager.GetHudElement("MinigameLife5");
		mLifeObjects.Add(element);
		
		// Up, Center and Down map to A, B and C. The object manager looks up the same three
		// objects.
		mVaccumoreA = GameObject.Find("VaccumoreMinigameUp").GetComponent<VD_LogicPlayerVaccumore>();
		mVaccumoreB = GameObject.Find("VaccumoreMinigameCenter").GetComponent<VD_LogicPlayerVaccumore>();
		mVaccumoreC = GameObject.Find("VaccumoreMinigameDown").GetComponent<VD_LogicPlayerVaccumore>();
		
		mVaccumoreA.InitializeVaccumore(TimerIronStomach, MultiplicadorOnFire);
		mVaccumoreB.InitializeVaccumore(TimerIronStomach, MultiplicadorOnFire);
		mVaccumoreC.InitializeVaccumore(TimerIronStomach, MultiplicadorOnFire);		
		
		// The prefab field is overwritten with the spawned instance. Reset and Unpause pass that
		// instance to ChangeMouseCursor.
		mMinigameCursor = Instantiate(mMinigameCursor, new Vector3(0.0f,0.0f,-10.0f), Quaternion.Euler(0.0f,180.0f,0.0f)) as GameObject;
		
		mRoundsCounter 	= GameObject.Find("RoundsCounter").GetComponent<VD_HudRoundsCounter>();
		
		mFillior = FindObjectOfType(typeof(VD_LogicFilliorVaccumore)) as VD_LogicFilliorVaccumore;		
		mFillior.SetPenalizacion(PenalizacionFillior);
	}
		
	/// <summary>
	/// Starts a new round. It hides all five icons, shows the first mMaxLifes, clears the speed-up
	/// accumulators and returns each vaccumore to VelocitySuckingInitial.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		
		//HUD Stuff
		mLife = mMaxLifes;
		for(int i = 0;i < mLifeObjects.Count;i++)
		{
			mLifeObjects[i].renderer.enabled = false;
		}
		
		for(int i = 0;i < mLife;i++)
		{
			mLifeObjects[i].renderer.enabled = true;
		}
		
		mCurrentTimeSuckPowerVaccumoreA = 0.0f;
		mCurrentTimeSuckPowerVaccumoreB = 0.0f;
		mCurrentTimeSuckPowerVaccumoreC = 0.0f;

		mVaccumoreA.SetVelocityModifier(VelocitySuckingInitial);
		mVaccumoreB.SetVelocityModifier(VelocitySuckingInitial);
		mVaccumoreC.SetVelocityModifier(VelocitySuckingInitial);
		
		// The manager draws the first bonus delay from these values as min plus a random fraction
		// of the variation.
		mVaccumoreMinigame.InitializeValues(TimerSpawnAlimentsInitial, TimerSpawnBonusMin, TimerSpawnBonusVariation);
		
		mTimerIntro = 0;
		mTimerAddMoreAliments = 0;
		mMinigameName = "Vaccumore";
		
		// The counters stay hidden during the intro. Update adds them back when INTRO ends.
		mHudManager.RemoveHudElement("RoundsCounter");
		mHudManager.RemoveHudElement("MenuCounter");
		
		mHudLoading.Hide();
		
		mBrushManager.ChangeMouseCursor(mMinigameCursor, true, UnholdMouse, HoldMouse);
		
		mMenuCounter.transform.localScale = mInitialScaleMenu;
		
		StopCoroutine("MenuCounterAnimation");
		
		mTimerChangeSpawnAliments = 0;
		
		// Update stays idle until this flag is set.
		mInit = true;		
	}
	
	#endregion
	#region INPUT

	public override void ProcessKeyboardInput()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{	
			mBrushManager.ResetMouseCursor();
            menuManager.OnESCAction();  
		}					
	}
	
	public override void ProcessMouseInput()
	{
	}	
	#endregion
	
	#region LOGIC
	void Update()
	{
		// that way we prevent weird behaviours from occurring when interacting with HUDs
		if(mInit && !menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			switch(mGameState)
			{
			case TGameStates.INTRO:
				{
					// With 60 frames per second, about 300 frames of logo animation run before the
					// switch.
					if(mTimerIntro < 5)
					{
						IntroGameState();
					}
					else
					{
						// Every step of the switch to PLAY happens in a single frame, and the
						// state then moves on so it does not repeat.
						mHudManager.AddHudElement("RoundsCounter");
						mRoundsCounter.SetPreText("Round: ");
						mHudManager.AddHudElement("MenuCounter");
						mHudManager.AddHudElement("Puntuaciones");
						
						StartCoroutine(DisappearLogo());
						
						mVaccumoreA.UpdateVaccumoreMenuGraphics();
						mVaccumoreB.UpdateVaccumoreMenuGraphics();
						mVaccumoreC.UpdateVaccumoreMenuGraphics();
						
						mGameState = TGameStates.PLAY;
					}
				}
				break;
			case TGameStates.PLAY:
					// mPlaying goes false when SetLife reaches zero lives. The teardown below then
					// runs once because the state moves to END.
					if(mPlaying)
					{
						PlayGameState();
					}
					else
					{
						mHudManager.RemoveHudElement("RoundsCounter");
						mHudManager.RemoveHudElement("MenuCounter");
		
						mBrushManager.ResetMouseCursor();
						
						mBrushManager.ChangeMouseVisible(false);
						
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

	/// <summary>
	/// Puts the minigame cursor back. The Escape handler resets it before opening the menu.
	/// </summary>
	public void Unpause()
	{
		mBrushManager.ChangeMouseCursor(mMinigameCursor, true, UnholdMouse, HoldMouse);
	}

	public void IntroGameState()
	{
		mTimerIntro += Time.deltaTime;
		
		AppearLogo();
		
	}
	
	
	/// <summary>
	/// One delta feeds every timer. A timer that passes its threshold goes back to zero instead of
	/// subtracting, so any overshoot is dropped. With TimerAddSuckPowerVaccumoreA at 10, vaccumore
	/// A gets one modifier about every 10 seconds.
	/// </summary>
	public void PlayGameState()
	{			
		float currentTime = Time.deltaTime;
		mCurrentTimeSuckPowerVaccumoreA += currentTime;
		mCurrentTimeSuckPowerVaccumoreB += currentTime;
		mCurrentTimeSuckPowerVaccumoreC += currentTime;
		
		mTimerAddMoreAliments += currentTime;
		mTimerChangeSpawnAliments += currentTime;

		mVaccumoreMinigame.UpdateManager();			
		
		//CAMBIAR LA LISTA DE VIANDAS POSIBLES
		if(mTimerAddMoreAliments > TimerAddAliment)
		{
			// Adds one more allowed food type, with the manager capping the total at all seven.
			// The vaccumores then refill their menus without a full reset.
			mVaccumoreMinigame.IncreaseDifferentMenuElements();
			mVaccumoreMinigame.GenerateRandomMenuForVaccumore(false);
						
			mTimerAddMoreAliments = 0.0f;
		}
		
		//ACELERAR LOS VACCUMORES
		if(mCurrentTimeSuckPowerVaccumoreA > TimerAddSuckPowerVaccumoreA)
		{
			mVaccumoreA.AddSuckingVelocityModifier(VelocitySuckingModifier);
			mCurrentTimeSuckPowerVaccumoreA = 0.0f;
		}
		
		if(mCurrentTimeSuckPowerVaccumoreB > TimerAddSuckPowerVaccumoreB)
		{
			mVaccumoreB.AddSuckingVelocityModifier(VelocitySuckingModifier);
			mCurrentTimeSuckPowerVaccumoreB = 0.0f;
		}
		
		if(mCurrentTimeSuckPowerVaccumoreC > TimerAddSuckPowerVaccumoreC)
		{
			mVaccumoreC.AddSuckingVelocityModifier(VelocitySuckingModifier);
			mCurrentTimeSuckPowerVaccumoreC = 0.0f;
		}		
		
		// Lo hago aca para evitar comportamientos extraños en el update con el HUD. 
		// Lo hago por haber detectado comportamientos erráticos en un caso que ya no me acuerdo
		mMenuCounter.UpdateText();
		mRoundsCounter.UpdateText();		
	}
	
	public void EndGameState()
	{

	}

	/// <summary>
	/// Only acts while mPlaying, so hits that arrive after death are ignored. With aSuma true it
	/// shows icon mLife and increments, stopping at mMaxLifes. With false it decrements and hides
	/// that icon, so 3 lives become 2 and icon 2 is hidden.
	/// </summary>
	public void SetLife(bool aSuma)
	{
		if(mPlaying)
		{
			if(aSuma)
			{
				if(mLife < mMaxLifes)
				{
					mLifeObjects[mLife].renderer.enabled = true;
					mLife++;	
				}
			}
			else
			{
				mLife--;
				mLifeObjects[mLife].renderer.enabled = false;
				
				//I AM DEAD, I AM DEAD!!!
				if(mLife <= 0)
				{
					// DontRequireReceiver lets this go through even when an object has no KillIt
					// handler.
					GameObject.Find("VaccumoreMinigameCenter").SendMessage("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
					GameObject.Find("VaccumoreMinigameDown").SendMessage("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
					GameObject.Find("VaccumoreMinigameUp").SendMessage("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
				
					// Foods that fall off the bottom are no longer wrapped back to the top.
					mVaccumoreMinigame.NotRespawnTop();
				
				mHudManager.RemoveHudElement("MenuCounter");
				
				mPlaying = false;	
				}
				else
				{
					mGameWorldManager.PlayFx("Crawlaggar_crashes", gameObject);
				}
			}
		}
	}
	#endregion
	
	#region HELPER
	/// <summary>
	/// Unity's Random.value can return 1.0, so the product can equal range and is clamped. With
	/// range 3, a value of 1.0 gives 3, which becomes 2.
	/// </summary>
	private int GetRandomNumber(int range)
	{
		int value = (int)(Random.value * range);
			
		if(value == range) 
		{
		 	value = range - 1;
		}
			
		return value;
	}
	
	#endregion
    
   	#region ABANDON_LEVEL
    /// <summary>
    /// Removes every HUD element this class added in Initialize and Update, then gives the normal
    /// cursor back.
    /// </summary>
    public override void EndLevel()
    {
    	base.EndLevel();
    	   	
    	mHudManager.RemoveHudElement("MenuCounter");
    	
    	mHudManager.RemoveHudElement("MinigameLife1");
    	mHudManager.RemoveHudElement("MinigameLife2");
    	mHudManager.RemoveHudElement("MinigameLife3");
    	mHudManager.RemoveHudElement("MinigameLife4");
    	mHudManager.RemoveHudElement("MinigameLife5");
    	
    	mHudManager.RemoveHudElement("MinigameLifeBase");
    	
    	mHudManager.RemoveHudElement("RoundsCounter");
    	    	
		StopCoroutine("MenuCounterAnimation");
		
		mBrushManager.ResetMouseCursor();
    }
    
    #endregion
}
