/*
 * Plays the end-of-world story cut scene as a state machine: UpdateState decides each frame
 * whether the current step is over, and ChangeState runs the entry actions of the step it returns.
 * The full path lets the camera void swallow the screen, brings the loading HUD up to opaque,
 * shows and hides the story text found by textId, and then loads nextLevel. With showOnlyText set,
 * it forces the loading HUD up at once and jumps to Step03. Both methods share currentElapsedTime
 * and skip, and input control stays off from Idle entry until Step10.
 */
using UnityEngine;

public class VD_CutSceneStoryTellingEndWorld : VD_CutScene
{
	private TerrainColor oldAuraColor;
	private VD_TextManager textManager;
	private VD_HudLoading hudLoading;
	private VD_GameCamera gameCamera;
	private VD_ScreenManager screenManager;
	private VD_AudioManager audioManager;
	
	private VD_StoryTellingTextDisplay textDisplay1;
	public string textId;
	public string nextLevel;
	
	/// <summary>
	/// Thresholds are in seconds. The timer is reset to 0 on each step entry, so a 0 threshold such
	/// as Step03's passes on the first update and that step lasts one frame; Step00 waits 3 s,
	/// Step06 6 s and Step07 1 s.
	/// </summary>
	private float elapsedTimeStep00 = 3f;
	private float elapsedTimeStep03 = 0f;
	private float elapsedTimeStep04 = 0f;
	private float elapsedTimeStep05 = 3f;
	private float elapsedTimeStep06 = 6f;
	private float elapsedTimeStep07 = 1f;
	private float elapsedTimeStep08 = 0f;
	private float elapsedTimeStep09 = 0f;
	
	/// <summary>
	/// Seconds spent in the current step; it grows only while the step's condition is unmet, and
	/// Step01 and Step02 add to it without reading it.
	/// </summary>
	private float currentElapsedTime;
	public float hideSpeedSkip;
	public float showSpeedSkip;
	public float hideSpeedNormal;
	public float showSpeedNormal;
	public bool showOnlyText = false;
	public string songToPlayWhenStartingNewWorld;
	
	public bool UnlocksAchievement = false;
	public Achievements achievementsNormalModeToUnlock;
	
	public override void Initialize()
	{
		base.Initialize();
		
		inputManager = UnityEngine.Object.FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		textManager = UnityEngine.Object.FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		gameCamera = UnityEngine.Object.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenManager = UnityEngine.Object.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		audioManager = UnityEngine.Object.FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		
		// GameObject.Find returns null when no object is named HudLoading, so the GetComponent
		// call on it throws during Initialize.
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		
		textDisplay1 = transform.FindChild("StoryTellingTextDisplay1").GetComponent<VD_StoryTellingTextDisplay>();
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
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Idle:
			if(CutSceneStarted())
			{
				if(!showOnlyText)
				{
					return LogicState.Step00;
				}
				else
				{
					// Text-only path: the loading HUD is forced up at once, and the timer,
					// camera-void and fade steps Step00 to Step02 are skipped.
					hudLoading.Show(true, false);
					hudLoading.ForceShow();
					return LogicState.Step03;
				}
			}
			break;
		
		case LogicState.Step00:
			if(currentElapsedTime >= elapsedTimeStep00)
			{
				return LogicState.Step01;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		
		case LogicState.Step01:
			// This step has no time limit: without skip it waits for as long as the camera reports
			// that the void has not finished.
			if(gameCamera.VoidFinishedEatScreen() || skip)
			{
				return LogicState.Step02;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
			
		case LogicState.Step02:
			if(hudLoading.IsOpaque() || skip)
			{
				return LogicState.Step03;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		
		case LogicState.Step03:
			if(currentElapsedTime >= elapsedTimeStep03)
			{
				return LogicState.Step04;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		
		case LogicState.Step04:
			if(currentElapsedTime >= elapsedTimeStep04)
			{
				return LogicState.Step05;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
			
		case LogicState.Step05:
			// Both conditions must hold, so with the HUD already opaque the step still lasts 3 s,
			// and past 3 s it keeps waiting for opacity.
			if(hudLoading.IsOpaque() && currentElapsedTime >= elapsedTimeStep05)
			{
				return LogicState.Step06;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		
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
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			
			// The born is optional here; when it exists, it is disabled and its aura turned black.
			if(gameWorldManager.GetBorn() != null)
			{
				gameWorldManager.SetBornEnabled(false);
				gameWorldManager.GetBorn().GetAura().SetColor(TerrainColor.Black);
			}
			
			inputManager.DisableControl();
			textDisplay1.SetText(textManager.GetText("Menu", textId));
			SetNormalSpeed(textDisplay1);
			
			// Keeps the text's x and y but sets its z 0.05 below the loading HUD's z, so the two
			// keep a fixed depth order.
			textDisplay1.transform.position = new Vector3(textDisplay1.transform.position.x, textDisplay1.transform.position.y, hudLoading.transform.position.z - 0.05f);
			
			// skip is cleared on every entry, so a skip that ended one step does not also end the
			// next step that tests it.
			skip = false;
			break;
			
		case LogicState.Step00:
			currentElapsedTime = 0f;
			skip = false;
			break;
			
		case LogicState.Step01:
			currentElapsedTime = 0f;
			skip = false;
			gameWorldManager.SetCameraMode(CameraMode.CameraVoid, true);
			// Places the void sprite at the x of the camera position for the screen that contains
			// the world origin.
			gameCamera.ResetVoidSpriteToPositionX(screenManager.CalculateScreenByPosition(Vector3.zero, true).CalculateCamPos().x);
			audioManager.FadeOutSong();
			audioManager.PlayFx("Viento_rafaga", gameObject, true, true);
			break;
		
		case LogicState.Step02:
			audioManager.StopFx("Viento_rafaga", gameObject, true);
			
			// The achievement is set only outside challenge mode.
			if(UnlocksAchievement && !gameWorldManager.IsChallengeModeActivated())
			{
				gameWorldManager.SetAchievement(achievementsNormalModeToUnlock);
			}
		
			currentElapsedTime = 0f;
			skip = false;
			hudLoading.Show(true, false);
			break;
			
		case LogicState.Step03:
			currentElapsedTime = 0f;
			skip = false;
			break;
			
		case LogicState.Step04:
			currentElapsedTime = 0f;
			skip = false;
			break;
		
		case LogicState.Step05:
			hudLoading.Show();
			currentElapsedTime = 0f;
			skip = false;
			break;
			
		case LogicState.Step06:
			// The text appears only after Step05 has seen the loading HUD opaque, and it stays for
			// 6 s.
			textDisplay1.Show();
			currentElapsedTime = 0f;
			skip = false;
			break;
			
		case LogicState.Step07:
			currentElapsedTime = 0f;
			skip = false;
			// The next world's song starts while the text hides, about one second plus two
			// one-frame steps before the level load.
			audioManager.PlaySong(songToPlayWhenStartingNewWorld, true);
			textDisplay1.Hide();
			break;
			
		case LogicState.Step08:
			currentElapsedTime = 0f;
			skip = false;
			break;
			
		case LogicState.Step09:
			currentElapsedTime = 0f;
			skip = false;
			break;
			
		case LogicState.Step10:
			currentElapsedTime = 0f;
			skip = false;
			inputManager.EnableControl();
			gameWorldManager.LoadLevel(nextLevel, false);
			hudLoading.Show(true, true);
			break;
		}
		
		base.ChangeState(newState);
	}

}
