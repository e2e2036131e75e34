/*
 * Runs the first level's opening cut scene as a chain of timed steps: UpdateState moves on once
 * currentElapsedTime reaches the step's threshold, and ChangeState resets the timer and drives the
 * HUD effects. A light spark at the born's screen position is shown and hidden three times at
 * shrinking scales, then force-shown at a huge scale while the black quad is removed and a
 * darkness focus opens. After that, the start-game text is enabled and control passes to the born
 * and the movement tutorial. The born's screen position is captured once in Step00 and reused by
 * all later steps.
 */
using UnityEngine;

public class VD_CutSceneW00L01GameStart : VD_CutScene
{
	private VD_HudFocusPointDarkness hudFocusDarkness;
	private VD_HudFocusPointLightSpark hudFocusLightSpark;
	private VD_GameCamera gameCamera;
	private VD_HudManager hudManager;
	private VD_AudioManager audioManager;
	
	private VD_LogicTutorialMove tutorialMove;
	
	private MeshRenderer blackQuad;
	
	private VD_TextDisplay textSystemStartGame;
	
	/// <summary>
	/// Seconds per step. Step00 to Step09 add up to 11.5 s, and because a step ends on the first
	/// update where the timer reaches its threshold, each step can run up to one frame longer.
	/// </summary>
	private float elapsedTimeStep00 = 1f;
	private float elapsedTimeStep01 = 1.5f;
	private float elapsedTimeStep02 = 0.1f;
	private float elapsedTimeStep03 = 1.3f;
	private float elapsedTimeStep04 = 0.1f;
	private float elapsedTimeStep05 = 1.5f;
	private float elapsedTimeStep06 = 0.3f;
	private float elapsedTimeStep07 = 1f;
	private float elapsedTimeStep08 = 1f;
	private float elapsedTimeStep09 = 3.7f;
	
	private float currentElapsedTime;
	
	private Vector2 screenBornPosition;
	
	public override void Initialize()
	{
		base.Initialize();
		
		hudManager = UnityEngine.Object.FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		gameCamera = UnityEngine.Object.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		audioManager = UnityEngine.Object.FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		
		hudFocusDarkness = hudManager.GetHudElement("HudFocusPointDarkness") as VD_HudFocusPointDarkness;
		hudFocusLightSpark = hudManager.GetHudElement("HudFocusPointLightSpark") as VD_HudFocusPointLightSpark;
		blackQuad = GameObject.Find("BlackQuad").GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		textSystemStartGame = GameObject.Find("TextSystemStartGameText").GetComponent(typeof(VD_TextDisplay)) as VD_TextDisplay;
		tutorialMove = UnityEngine.Object.FindObjectOfType(typeof(VD_LogicTutorialMove)) as VD_LogicTutorialMove;
	}
	
	public override void Reset()
	{
		base.Reset();
		audioManager.RestartSong();
	}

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
			if(currentElapsedTime >= elapsedTimeStep01)
			{
				return LogicState.Step02;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
			
		case LogicState.Step02:
			if(currentElapsedTime >= elapsedTimeStep02)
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
			if(currentElapsedTime >= elapsedTimeStep05)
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
	
	/// <summary>
	/// Converts a world point to coordinates normalised to the screen area inside the black
	/// borders, with the origin at bottom left to match HudAlignment.BottomLeft. Example: screen x
	/// 1000 with a border of 80 and an inner width of 1760 gives (1000 - 80) / 1760 ≈ 0.52.
	/// </summary>
	Vector2 CalculateScreenPos(Vector3 worldPos)
	{
		worldPos = gameCamera.camera.WorldToScreenPoint(worldPos);
		return new Vector2((worldPos.x - VD_ConfigurationManager.GetInstance().GetBlackBorderX()) / VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(), (worldPos.y - VD_ConfigurationManager.GetInstance().GetBlackBorderY()) / VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight());
	}

	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			
			// The black quad is on from Idle, so the scene stays covered until Step07 turns it
			// off.
			blackQuad.enabled = true;
			break;
			
		case LogicState.Step00:
			currentElapsedTime = 0f;
			blackQuad.enabled = true;
			// Computed only here, so if the born moves later, the spark and the darkness stay at
			// its starting point.
			screenBornPosition = CalculateScreenPos(gameWorldManager.GetBornPosition());
			break;
			
		case LogicState.Step01:
			
			currentElapsedTime = 0f;
			// This struct local is in scope for the whole switch; Step03, Step05 and Step06 each
			// set the same six fields again before passing it.
			VD_HudLightSparkElementParameters parameters;
			parameters.rotationSpeed = 50;
			parameters.baseScale = 100;
			parameters.scalingTransitionSpeedShow = 700;
			parameters.scalingTransitionSpeedHide = 800;
			parameters.autoScalingSpeed = 25;
			parameters.autoScalingAmount = 0.1f;
			
			hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, parameters);
			// ForceHide is called before Show, as in Step03 and Step05, so each pulse starts from
			// hidden.
			hudFocusLightSpark.ForceHide();
			hudFocusLightSpark.Show();
			// finishedCutscene stays false from here until Step08 sets it true.
			hudFocusLightSpark.finishedCutscene = false;
			
			break;
			
		case LogicState.Step02:
			
			currentElapsedTime = 0f;
			hudFocusLightSpark.Hide();
			break;
			
		case LogicState.Step03:
			
			currentElapsedTime = 0f;
			
			// The second pulse uses a smaller base scale (60 against 100) and a larger
			// auto-scaling amount (0.2 against 0.1).
			parameters.rotationSpeed = 40;
			parameters.baseScale = 60;
			parameters.scalingTransitionSpeedShow = 500;
			parameters.scalingTransitionSpeedHide = 600;
			parameters.autoScalingSpeed = 25;
			parameters.autoScalingAmount = 0.2f;
			
			hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, parameters);
			hudFocusLightSpark.ForceHide();
			hudFocusLightSpark.Show();
			
			break;
			
		case LogicState.Step04:
			
			currentElapsedTime = 0f;
			hudFocusLightSpark.Hide();
			break;
			
		case LogicState.Step05:
			
			currentElapsedTime = 0f;
			
			// The third pulse shrinks the base scale again, to 35.
			parameters.rotationSpeed = 35;
			parameters.baseScale = 35;
			parameters.scalingTransitionSpeedShow = 500;
			parameters.scalingTransitionSpeedHide = 700;
			parameters.autoScalingSpeed = 25;
			parameters.autoScalingAmount = 0.2f;
			
			hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, parameters);
			hudFocusLightSpark.ForceHide();
			hudFocusLightSpark.Show();
			
			break;
			
		case LogicState.Step06:
			
			currentElapsedTime = 0f;
			
			parameters.rotationSpeed = 35;
			// A base scale of 6000 with transition speeds of 15000, force-shown at once rather
			// than shown like the three earlier pulses.
			parameters.baseScale = 6000;
			parameters.scalingTransitionSpeedShow = 15000;
			parameters.scalingTransitionSpeedHide = 15000;
			parameters.autoScalingSpeed = 25;
			parameters.autoScalingAmount = 0.2f;
			
			hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, parameters);
			hudFocusLightSpark.ForceShow();
			hudFocusLightSpark.supressAlpha = true;
			
			gameWorldManager.PlayFx("Checkpoint", gameObject, true);
			
			break;
			
		case LogicState.Step07:
			
			currentElapsedTime = 0f;
			
			// The black quad goes off only after the oversized spark has been force-shown with
			// supressAlpha set.
			blackQuad.enabled = false;
			
			hudFocusLightSpark.supressAlpha = true;
			hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, screenBornPosition, 0.2f, HudAlignment.BottomLeft, 1f, false, new Vector3(800f, 800f, 1f), new Vector3(20000f, 20000f, 1f), 1f, false);
			hudFocusDarkness.Show();
			
			break;
			
		case LogicState.Step08:
			
			currentElapsedTime = 0f;
			hudFocusLightSpark.supressAlpha = false;
			
			hudFocusLightSpark.finishedCutscene = true;
			hudFocusLightSpark.ForceHide();
			
			break;
			
		case LogicState.Step09:
			
			currentElapsedTime = 0f;
			
			// The spark is reset, the darkness hidden and the start text enabled; Step09 then
			// lasts 3.7 s, the longest step.
			hudFocusLightSpark.Reset();
			hudFocusDarkness.Hide();
			
			textSystemStartGame.ActivateTextEnabler();
			
			break;
			
		case LogicState.Step10:

			// Control is handed over only here: the cut scene ends, the movement tutorial is
			// enabled and the born may be controlled.
			EndCutScene();
			tutorialMove.Enable();
			
			gameWorldManager.GetBorn().SetCanControl(true);
			
			break;
		}
		
		base.ChangeState(newState);
	}
}
