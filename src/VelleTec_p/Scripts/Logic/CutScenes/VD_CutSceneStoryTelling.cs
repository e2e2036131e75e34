/*
 * Runs a timed story-telling cutscene as a state machine: UpdateState advances timers by
 * Time.deltaTime and returns the next LogicState, and ChangeState does each state's entry work
 * before calling the base cutscene. After a short start delay, texts from one text pack are shown
 * in turn on three displays in the cycle Step01, Step02, Step03, Step01, and each step waits for
 * its timer or a skip, until the pack runs out. A loading HUD is then shown. Once it is opaque,
 * control is restored, the pack is unloaded and the next level is loaded, followed by three short
 * timed steps to the final Step10.
 */
using UnityEngine;

public class VD_CutSceneStoryTelling : VD_CutScene 
{
	protected TerrainColor oldAuraColor;
	protected VD_TextManager textManager;
	protected VD_HudLoading hudLoading;
	protected VD_HudManager hudManager;

	protected VD_StoryTellingTextDisplay textDisplay1;
	protected VD_StoryTellingTextDisplay textDisplay2;
	protected VD_StoryTellingTextDisplay textDisplay3;
	public string storyTellingTextPackId;

	public bool changeSongBeforeLoadingNextLevel = true;
	public string nextLevel;
	
	/// <summary>
	/// Seconds each step waits before advancing; Step05 advances when the loading HUD becomes
	/// opaque, not on a timer.
	/// </summary>
	protected float elapsedTimeStep00 = 1.0f;
	protected float elapsedTimeStep01 = 5.0f;
	protected float elapsedTimeStep02 = 5.0f;
	protected float elapsedTimeStep03 = 5.0f;
	protected float elapsedTimeStep04 = 5.0f;
	protected float elapsedTimeStep05;
	protected float elapsedTimeStep06 = 1.0f;
	protected float elapsedTimeStep07 = 1.0f;
	protected float elapsedTimeStep08 = 1.0f;
	protected float elapsedTimeStep09 = 1.0f;
	
	/// <summary>
	/// Seconds spent in the current step; reset to zero on entering each step and only increased
	/// while still below that step's limit.
	/// </summary>
	protected float currentElapsedTime;
	/// <summary>
	/// Index of the next text to show from the pack; reset in Idle and advanced by SetNextText, so
	/// it also counts the texts already shown.
	/// </summary>
	protected int currentTextInTextPack;

	/// <summary>
	/// Hide and show speeds given to a display when its step is skipped, replacing the normal
	/// speeds set when it was shown.
	/// </summary>
	public float hideSpeedSkip;
	public float showSpeedSkip;
	
	public float hideSpeedNormal;
	public float showSpeedNormal;

	protected VD_HudSkipCutScene skipCutSceneButton;

	public VD_CutSceneScreenPack[] cutSceneScreenPacks;

	public VD_CutSceneStoryTelling()
	{
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		// Scene managers are looked up by type; hudLoading needs a GameObject named HudLoading,
		// otherwise GameObject.Find returns null and the GetComponent call throws.
		inputManager = Object.FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		hudManager = Object.FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		textManager = Object.FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		
		// The three displays and the skip button must be children with exactly these names.
		textDisplay1 = transform.FindChild("StoryTellingTextDisplay1").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay2 = transform.FindChild("StoryTellingTextDisplay2").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay3 = transform.FindChild("StoryTellingTextDisplay3").GetComponent<VD_StoryTellingTextDisplay>();
		
		skipCutSceneButton = transform.FindChild("HudSkipCutScene").GetComponent<VD_HudSkipCutScene>( );
		// Negates this object's local x and y and adds 0.1, so with no rotation or scale here the
		// button sits 0.1 units from the parent's origin on each axis.
		skipCutSceneButton.transform.localPosition = new Vector3(-transform.localPosition.x + 0.1f, -transform.localPosition.y + 0.1f, 0);
	}
	
	void SetSkipSpeed(VD_StoryTellingTextDisplay textDisplay)
	{
		textDisplay.SetHideSpeed(hideSpeedSkip);
		textDisplay.SetShowSpeed(showSpeedSkip);
	}
	
	void SetNormalSpeed(VD_StoryTellingTextDisplay textDisplay)
	{
		textDisplay.SetHideSpeed(hideSpeedNormal);
		textDisplay.SetShowSpeed(showSpeedNormal);
	}
	
	/// <summary>
	/// Hooks for subclasses, called on every UpdateState while in Step00, Step01 and Step02
	/// respectively; they do nothing here.
	/// </summary>
	protected virtual void UpdateText01()
	{		
	}
	
	protected virtual void UpdateText02()
	{		
	}
	
	protected virtual void UpdateText03()
	{		
	}
	
	/// <summary>
	/// Returning currentState keeps the current step. Each timed step checks its limit before
	/// adding Time.deltaTime, so a 5 s limit at 60 frames per second advances on about the 301st
	/// frame.
	/// </summary>
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Idle:
			if(CutSceneStarted())
			{
				return LogicState.Step00;
			}
			break;
		case LogicState.Step00:
			UpdateText01();
			if(currentElapsedTime >= elapsedTimeStep00 || skip)
			{
				// An empty pack goes straight to Step04 and no text step runs.
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(storyTellingTextPackId))
				{
					return LogicState.Step01;
				}
				else
				{
					return LogicState.Step04;
				}
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step01:
			UpdateText02();
			if(currentElapsedTime >= elapsedTimeStep01 || skip)
			{
				// Hide is called on leaving the step; when the step was skipped, the skip speeds
				// are set right after it.
				textDisplay1.Hide();
				if(skip)
				{
					SetSkipSpeed(textDisplay1);
				}
				
				// For a pack of 4 texts: Step01 shows text 0, Step02 text 1, Step03 text 2, Step01
				// text 3; the index is then 4, not below 4, so Step04 follows.
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(storyTellingTextPackId))
				{
					return LogicState.Step02;
				}
				else
				{
					return LogicState.Step04;
				}
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step02:
			UpdateText03();
			if(currentElapsedTime >= elapsedTimeStep02 || skip)
			{
				textDisplay2.Hide();
				if(skip)
				{
					SetSkipSpeed(textDisplay2);
				}
				
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(storyTellingTextPackId))
				{
					return LogicState.Step03;
				}
				else
				{
					return LogicState.Step04;
				}
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step03:
			
			if(currentElapsedTime >= elapsedTimeStep03 || skip)
			{
				textDisplay3.Hide();
				if(skip)
				{
					SetSkipSpeed(textDisplay3);
				}
				// Looping back to Step01 reuses the three displays in rotation for packs longer
				// than three texts.
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(storyTellingTextPackId))
				{
					return LogicState.Step01;
				}
				else
				{
					return LogicState.Step04;
				}
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step04:
			if(currentElapsedTime >= elapsedTimeStep04 || skip)
			{
				return LogicState.Step05;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step05:
			// Step05 ignores skip and waits for the loading HUD shown on entry to become opaque.
			if(hudLoading.IsOpaque())
			{
				return LogicState.Step06;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		// Steps 06 to 09 ignore skip and only wait their timers; Step10 stays as it is.
		case LogicState.Step06:
			if(currentElapsedTime >= elapsedTimeStep06)
			{
				return LogicState.Step07;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step07:
			if(currentElapsedTime >= elapsedTimeStep07)
			{
				return LogicState.Step08;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step08:
			if(currentElapsedTime >= elapsedTimeStep08)
			{
				return LogicState.Step09;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step09:
			if(currentElapsedTime >= elapsedTimeStep09)
			{
				return LogicState.Step10;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step10:
			break;
		}
		return currentState;
	}
	
	void SetNextText(VD_StoryTellingTextDisplay textDisplay)
	{
		// Reads the text at the current index, then advances the index, so each call uses up one
		// text.
		textDisplay.SetText(textManager.GetText(storyTellingTextPackId, currentTextInTextPack));
		currentTextInTextPack++;
	}
	
	/// <summary>
	/// Entry work for a text step: resets timer and skip, loads the next text, restores normal
	/// speeds that an earlier skip may have replaced, and shows the display.
	/// </summary>
	protected virtual void StartStep01()
	{
		currentElapsedTime = 0;
		skip = false;
		SetNextText(textDisplay1);
		SetNormalSpeed(textDisplay1);
		textDisplay1.Show();
	}
	
	protected virtual void StartStep02()
	{
		currentElapsedTime = 0;
		skip = false;
		SetNextText(textDisplay2);
		SetNormalSpeed(textDisplay2);
		textDisplay2.Show();
	}
	
	protected virtual void StartStep03()
	{
		currentElapsedTime = 0;
		skip = false;
		SetNextText(textDisplay3);
		SetNormalSpeed(textDisplay3);
		textDisplay3.Show();
	}
	
	/// <summary>
	/// Every branch resets skip, so one skip request advances a single step; the entry work runs
	/// before base.ChangeState.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			
			// Entering Idle restarts the pack from its first text; the aura is turned black only
			// when a born exists and is enabled.
			currentTextInTextPack = 0;
			textManager.LoadTextPack(storyTellingTextPackId);
			if(gameWorldManager.GetBorn() != null && gameWorldManager.IsBornEnabled())
			{
				gameWorldManager.GetBorn().GetAura().SetColor(TerrainColor.Black);
			}
			skip = false;
			break;
		case LogicState.Step00:
			currentElapsedTime = 0;
			skip = false;
			if(gameWorldManager.GetBorn() != null && gameWorldManager.IsBornEnabled())
			{
				gameWorldManager.GetBorn().SetStoryTellingState(true, true);
			}
			// Player input stays disabled for the whole text sequence and is re-enabled in Step06.
			inputManager.DisableControl();
			break;
		case LogicState.Step01:
			
			StartStep01();
			break;
		case LogicState.Step02:
			
			StartStep02();
			break;
		case LogicState.Step03:
			
			StartStep03();
			break;
		case LogicState.Step04:
			
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step05:

			ShowHudLoading();
			// The same flag is passed to LoadLevel in Step06.
			if(changeSongBeforeLoadingNextLevel)
			{
				gameWorldManager.FadeOutSong();
			}
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step06:

			inputManager.EnableControl();
			if(gameWorldManager.GetBorn() != null && gameWorldManager.IsBornEnabled())
			{
				gameWorldManager.GetBorn().SetStoryTellingState(false, true);
			}
			// The pack is unloaded before the level load starts; LoadLevelAfterStoryTelling is
			// virtual so subclasses choose the destination.
			textManager.UnLoadTextPack(storyTellingTextPackId);
			LoadLevelAfterStoryTelling();

			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step07:
			
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step08:
			
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step09:
			
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step10:
			
			currentElapsedTime = 0;
			skip = false;
			break;
		}
		base.ChangeState(newState);
	}
	
	/// <summary>
	/// Virtual so subclasses can change how loading is shown; Step05 still waits for hudLoading to
	/// report opaque.
	/// </summary>
	protected virtual void ShowHudLoading()
	{
		hudLoading.Show();
	}

	protected virtual void LoadLevelAfterStoryTelling()
	{
		gameWorldManager.LoadLevel(nextLevel, changeSongBeforeLoadingNextLevel);
	}

}
