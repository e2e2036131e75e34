/*
 * Plays a scripted end-game cut scene as a linear chain of numbered steps, then loads the next
 * level. UpdateState runs every update and decides when the current step is over, either when a
 * timer reaches its limit, when the camera or loading overlay reports a finished transition, or
 * when a skip is requested. ChangeState runs the entry actions of the step being entered: it shows
 * and hides screen packs and text displays, moves the void sprites, plays sounds and resets the
 * shared timer and skip flag. Both methods share currentElapsedTime, skip and
 * currentTextInTextPack, so each step's entry actions must run before its exit test is evaluated.
 */
using UnityEngine;

public class VD_CutSceneEndGame : VD_CutScene
{
	private TerrainColor			oldAuraColor;

	private VD_TextManager			textManager;
	private VD_HudLoading			hudLoading;
	private	VD_GameCamera			gameCamera;
	private VD_ScreenManager		screenManager;
	private VD_AudioManager			audioManager;
	private VD_HudFocusPointLightSpark	lightSpark;
	private VD_StoryTellingTextDisplay	textDisplay1;
	private VD_StoryTellingTextDisplay	textDisplay2;
	private VD_StoryTellingTextDisplay	textDisplay3;
	private VD_StoryTellingTextDisplay	textDisplay4;
	private VD_StoryTellingTextDisplay	textDisplay5;
	private VD_StoryTellingTextDisplay	textDisplay6;

	/// <summary>
	/// Text pack id handed to the text manager; it is loaded on entering Idle and then read entry
	/// by entry through SetNextText.
	/// </summary>
	public string					storyTellingTextPackId;
	/// <summary>
	/// Level name passed to the world manager in the final step.
	/// </summary>
	public string					nextLevel;
	
	/// <summary>
	/// Forwarded with nextLevel to LoadLevel, so a subclass or scene setup can decide whether the
	/// song changes during the load.
	/// </summary>
	public bool						changeSongBeforeLoadingNextLevel = true;
	

	// Elapsed times
			   float				elapsedTimeStep00		= 2f;
			   /// <summary>
			   /// Step limits are in seconds and are compared with currentElapsedTime, which
			   /// restarts at 0 on entry to each step; steps with no limit of their own wait on
			   /// camera or loading-overlay conditions instead.
			   /// </summary>
			   float				elapsedTimeStep01		= .8f;
			   float				elapsedTimeStep04		= 2f;
			   float				elapsedTimeStep05		= .8f;
			   float				elapsedTimeStep08		= 2f;
			   float				elapsedTimeStep09		= .8f;
			   float				elapsedTimeStep12		= 2f;
			   float				elapsedTimeStep13		= .8f;
			   float				elapsedTimeStep16		= 2f;
			   float				elapsedTimeStep17		= .8f;
			   float				elapsedTimeStep18		= 5f;
			   float				elapsedTimeStep19		= 3f;
			   float				elapsedTimeStep20		= 4f;
			   float				elapsedTimeStep21		= 4f;
			   float				elapsedTimeStep22		= 2f;
			   float				elapsedTimeStep23		= 8f;
			   float				elapsedTimeStep24		= 9f;
			   float				elapsedTimeStep25		= 1f;
			   float				elapsedTimeStep26		= 3f;
			   float				elapsedTimeStep27		= 4f;
			   float				elapsedTimeStep28		= .1f;
			   /// <summary>
			   /// Never assigned, so it keeps the float default of 0 and Step29 ends on its first
			   /// update because 0 &gt;= 0 is true.
			   /// </summary>
			   float				elapsedTimeStep29;
			   float				elapsedTimeStep30		= 3f;
			   float				elapsedTimeStep31		= 3.7f;
			   float				elapsedTimeStep33		= 4.7f;
			   float				elapsedTimeStep34		= 1.5f;
			   float				elapsedTimeStep35		= 6f;
			   float				elapsedTimeStep37		= 5f;
			   float				elapsedTimeStep38		= 1f;
			   float				elapsedTimeStep39		= 4f;
			   float				elapsedTimeStep40		= 1f;
			   float				elapsedTimeStep41		= 5f;
			   float				elapsedTimeStep42		= 2f;
			   float				elapsedTimeStep43		= 12f;
			   float				elapsedTimeStep44		= 1f;
			   float				elapsedTimeStep45;
	/// <summary>
	/// Fade speeds handed to the text displays; the Normal pair is applied before every text is
	/// shown.
	/// </summary>
	public float				hideSpeedSkip;
	public float				showSpeedSkip;
	public float				hideSpeedNormal;
	public float				showSpeedNormal;
	/// <summary>
	/// Distance per second that screen pack 8 slides left during Step21, scaled by Time.deltaTime.
	/// </summary>
	public float				moveBornToCenterVoidSpeed		= 1f;
	/// <summary>
	/// World x where the Step21 slide stops; the pack is clamped to this value and never moves past
	/// it.
	/// </summary>
	public float				centerX = 10f;
	private VD_HudSkipCutScene	skipCutSceneButton;

	/// <summary>
	/// Seconds spent in the current step; every step entry except Idle resets it to 0, and each
	/// update that does not leave the step adds Time.deltaTime.
	/// </summary>
	private float				currentElapsedTime;
	/// <summary>
	/// Index of the next entry to read from the text pack; reset to 0 in Idle and increased by one
	/// per SetNextText call, so one full run reads entries 0 to 13.
	/// </summary>
	private int					currentTextInTextPack = 0;

	/// <summary>
	/// Indexed directly from 0 to 15 by the steps below, so the array must hold at least 16 packs
	/// for the full run.
	/// </summary>
	public VD_CutSceneScreenPack[] cutSceneScreenPacks;

	public VD_CutSceneEndGame()
	{
	}

	/// <summary>
	/// Looks up every collaborator once; all later steps use these references without null checks,
	/// so each manager, the object named HudLoading and each named child must exist when this runs
	/// or a NullReferenceException is thrown here.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize();
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		textManager = FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		// Found by object name rather than by type, so the loading overlay must be a scene object
		// called HudLoading.
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		lightSpark = FindObjectOfType(typeof(VD_HudFocusPointLightSpark)) as VD_HudFocusPointLightSpark;
		// The six text displays are children of the cut-scene object and are chosen per section: 1
		// for the five opening screens, 2 for the void scene, 3 and 4 for the light scene, 5 and 6
		// for the closing texts.
		textDisplay1 = transform.FindChild("StoryTellingTextDisplay1").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay2 = transform.FindChild("StoryTellingTextDisplay2").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay3 = transform.FindChild("StoryTellingTextDisplay3").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay4 = transform.FindChild("StoryTellingTextDisplay4").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay5 = transform.FindChild("StoryTellingTextDisplay5").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay6 = transform.FindChild("StoryTellingTextDisplay6").GetComponent<VD_StoryTellingTextDisplay>();
		skipCutSceneButton = transform.FindChild("HudSkipCutScene").GetComponent<VD_HudSkipCutScene>();
		// Cancels the cut scene's own local offset so that, with unit scale and no rotation, the
		// button sits at (0.1, 0.1) in the parent's space; for a cut scene at local (5, 3) the
		// button gets local (-4.9, -2.9, 0).
		skipCutSceneButton.transform.localPosition = new Vector3(-transform.localPosition.x + 0.1f,-transform.localPosition.y + 0.1f,0);
	}

	/// <summary>
	/// Applies the skip fade speeds to a single display; it changes only hide and show speed, not
	/// the text.
	/// </summary>
	private void SetSkipSpeed(VD_StoryTellingTextDisplay textDisplay)
	{
		textDisplay.SetHideSpeed(hideSpeedSkip);
		textDisplay.SetShowSpeed(showSpeedSkip);
	}

	/// <summary>
	/// Applies the normal fade speeds; every step that shows a new text calls this right after
	/// SetNextText.
	/// </summary>
	private void SetNormalSpeed(VD_StoryTellingTextDisplay textDisplay)
	{
		textDisplay.SetHideSpeed(hideSpeedNormal);
		textDisplay.SetShowSpeed(showSpeedNormal);
	}

	/// <summary>
	/// Returns the step that should be active next, or currentState to stay in the current step.
	/// Most steps leave once their timer limit is reached or skip is set. Because ChangeState
	/// clears skip on every entry, one skip request moves the sequence forward by a single step,
	/// not straight to the end.
	/// </summary>
	protected override LogicState UpdateState ()
	{
		switch(currentState)
		{
		// Nothing advances until the base class reports that the cut scene has started.
		case LogicState.Idle:
			if(CutSceneStarted())
				return LogicState.Step00;
			break;
		// Steps 00 to 18 repeat one pattern for screen packs 0 to 4: wait, reset the void, show a
		// text, wait for the camera void to cover the screen, show the loading overlay, and once
		// it is opaque swap to the next screen pack.
		case LogicState.Step00:
			if(currentElapsedTime >= elapsedTimeStep00 || skip)
				return LogicState.Step01;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step01:
			if(currentElapsedTime >= elapsedTimeStep01 || skip)
				return LogicState.Step02;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step02:
			// Waits on the camera, not on time, so this step lasts exactly as long as the void
			// transition started by ResetVoid takes.
			if(gameCamera.VoidFinishedEatScreen() || skip)
				return LogicState.Step03;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step03:
			// Waits for the overlay shown on entry to Step03 to become fully opaque, so the
			// screen-pack swap in Step04 happens while it is covered.
			if(hudLoading.IsOpaque() || skip)
				return LogicState.Step04;
			currentElapsedTime += Time.deltaTime;
			break;
		// Waiting for transition of the loading is finished
		case LogicState.Step04:
			if(currentElapsedTime >= elapsedTimeStep04 || skip)
				return LogicState.Step05;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step05:
			if(currentElapsedTime >= elapsedTimeStep05 || skip)
				return LogicState.Step06;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step06:
			if(gameCamera.VoidFinishedEatScreen() || skip)
				return LogicState.Step07;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step07:
			if(hudLoading.IsOpaque() || skip)
				return LogicState.Step08;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step08:
			if(currentElapsedTime >= elapsedTimeStep08 || skip)
				return LogicState.Step09;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step09:
			if(currentElapsedTime >= elapsedTimeStep09 || skip)
				return LogicState.Step10;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step10:
			if(gameCamera.VoidFinishedEatScreen() || skip)
				return LogicState.Step11;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step11:
			if(hudLoading.IsOpaque() || skip)
				return LogicState.Step12;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step12:
			if(currentElapsedTime >= elapsedTimeStep12 || skip)
				return LogicState.Step13;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step13:
			if(currentElapsedTime >= elapsedTimeStep13 || skip)
				return LogicState.Step14;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step14:
			if(gameCamera.VoidFinishedEatScreen() || skip)
				return LogicState.Step15;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step15:
			if(hudLoading.IsOpaque() || skip)
				return LogicState.Step16;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step16:
			if(currentElapsedTime >= elapsedTimeStep16 || skip)
				return LogicState.Step17;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step17:
			if(currentElapsedTime >= elapsedTimeStep17 || skip)
				return LogicState.Step18;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step18:
			// Needs both the camera transition and at least 5 seconds; a fast transition still
			// holds the last opening text for the full time.
			if((gameCamera.VoidFinishedEatScreen() && currentElapsedTime >= elapsedTimeStep18)  || skip)
				return LogicState.Step19;
			currentElapsedTime += Time.deltaTime;
			break;
		// Waiting for transition of the loading is finished
		case LogicState.Step19:
			// Same double test, with the overlay fully opaque and at least 3 seconds passed,
			// before the void scene is built in Step20.
			if((hudLoading.IsOpaque() && currentElapsedTime >= elapsedTimeStep19) || skip)
				return LogicState.Step20;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step20:
			if(currentElapsedTime >= elapsedTimeStep20 || skip)
				return LogicState.Step21;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step21:
			// Slides screen pack 8 left by deltaTime times moveBornToCenterVoidSpeed each update;
			// at speed 1 and 0.02 s per frame, x goes from 14 to 13.98.
			Vector3 pos = new Vector3(cutSceneScreenPacks[8].transform.position.x - Time.deltaTime * moveBornToCenterVoidSpeed,
			                          cutSceneScreenPacks[8].transform.position.y,
			                          cutSceneScreenPacks[8].transform.position.z);
			// Clamps the slide at centerX; a pack that starts left of centerX is snapped right to
			// centerX on the first update.
			if(pos.x < centerX)
			{
				pos = new Vector3(centerX,
				                  pos.y,
				                  pos.z);
			}
			cutSceneScreenPacks[8].transform.position = pos;
			
			// Needs both 4 seconds and the pack having reached centerX, so a slow slide extends
			// this step past its limit.
			if((currentElapsedTime >= elapsedTimeStep21 &&
			   cutSceneScreenPacks[8].transform.position.x <= centerX) || skip)
			{
				// On skip the pack may still be mid-slide, so it is placed at centerX to leave
				// Step22 with the same layout either way.
				cutSceneScreenPacks[8].transform.position = new Vector3(centerX,
				                                                        cutSceneScreenPacks[8].transform.position.y,
				                                                        cutSceneScreenPacks[8].transform.position.z);
				return LogicState.Step22;
			}
			currentElapsedTime += Time.deltaTime;
			break;
		// Stop the void (the void is on the light)
		case LogicState.Step22:
			if(currentElapsedTime >= elapsedTimeStep22 || skip)
				return LogicState.Step23;
			currentElapsedTime += Time.deltaTime;
			break;
		// Waiting for the void show the light
		case LogicState.Step23:
			if(currentElapsedTime >= elapsedTimeStep23 || skip)
				return LogicState.Step24;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step24:
			// From 20 percent of the limit on, so after 1.8 of 9 seconds, each update calls the
			// song fade-out and the wind-loop stop again until the step ends.
			if(currentElapsedTime >= elapsedTimeStep24*0.2f)
			{
				audioManager.FadeOutSong();
				audioManager.StopFx("Viento_continuo", gameObject, true);
			}
			if(currentElapsedTime >= elapsedTimeStep24 || skip)
				return LogicState.Step25;
			currentElapsedTime += Time.deltaTime;
			break;
		// Show born under the void
		case LogicState.Step25:
			if(currentElapsedTime >= elapsedTimeStep25 || skip)
				return LogicState.Step26;
			currentElapsedTime += Time.deltaTime;
			break;
		// Start the void rescue animation
		case LogicState.Step26:
			if(currentElapsedTime >= elapsedTimeStep26 || skip)
				return LogicState.Step27;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step27:
			if(currentElapsedTime >= elapsedTimeStep27 || skip)
				return LogicState.Step28;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step28:
			if(currentElapsedTime >= elapsedTimeStep28 || skip)
				return LogicState.Step29;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step29:
			// With elapsedTimeStep29 at 0 this step passes on its first update, so it adds only a
			// single frame between Step28 and Step30.
			if(currentElapsedTime >= elapsedTimeStep29 || skip)
				return LogicState.Step30;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step30:
			// Waits for the white overlay shown in Step30 to be opaque and for at least 3 seconds
			// before the light scene replaces everything.
			if((hudLoading.IsOpaque() && currentElapsedTime >= elapsedTimeStep30) || skip)
				return LogicState.Step31;
			currentElapsedTime += Time.deltaTime;
			break;
		// Wait until text is ended
		case LogicState.Step31:
			if(currentElapsedTime >= elapsedTimeStep31 || skip)
				return LogicState.Step32;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step32:
			if(currentElapsedTime >= elapsedTimeStep33 || skip)
				return LogicState.Step33;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step33:
			if(currentElapsedTime >= elapsedTimeStep33 || skip)
				return LogicState.Step34;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step34:
			if(currentElapsedTime >= elapsedTimeStep34 || skip)
				return LogicState.Step35;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step35:
			if(currentElapsedTime >= elapsedTimeStep35 || skip)
				return LogicState.Step36;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step36:
			if(hudLoading.IsOpaque() || skip)
				return LogicState.Step37;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step37:
			if(currentElapsedTime >= elapsedTimeStep37 || skip)
				return LogicState.Step38;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step38:
			if(currentElapsedTime >= elapsedTimeStep38 || skip)
				return LogicState.Step39;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step39:
			if(currentElapsedTime >= elapsedTimeStep39 || skip)
				return LogicState.Step40;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step40:
			if(currentElapsedTime >= elapsedTimeStep40 || skip)
				return LogicState.Step41;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step41:
			if(currentElapsedTime >= elapsedTimeStep41 || skip)
				return LogicState.Step42;
			currentElapsedTime += Time.deltaTime;
			break;
		// Wait for text
		case LogicState.Step42:
			if(currentElapsedTime >= elapsedTimeStep42 || skip)
				return LogicState.Step43;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step43:
			if(currentElapsedTime >= elapsedTimeStep43 || skip)
				return LogicState.Step44;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step44:
			if(currentElapsedTime >= elapsedTimeStep44 || skip)
				return LogicState.Step45;
			currentElapsedTime += Time.deltaTime;
			break;
		case LogicState.Step45:
			// Final step has no exit test and ignores skip; it stays here after the level load has
			// been requested on entry.
			currentElapsedTime += Time.deltaTime;
			break;
		}
		return currentState;
	}

	/// <summary>
	/// Reads the next text-pack entry into the display and advances the index, so the order of
	/// SetNextText calls across steps fixes which text each display shows.
	/// </summary>
	private void SetNextText(VD_StoryTellingTextDisplay textDisplay)
	{
		textDisplay.SetText(textManager.GetText(storyTellingTextPackId, currentTextInTextPack));
		currentTextInTextPack++;
	}

	/// <summary>
	/// Calls ForceHide on every pack in the array, including ones never shown, so it can be used as
	/// a full reset before a new scene layout.
	/// </summary>
	private void HideAllScreenPacks()
	{
		for(int i = 0; i < cutSceneScreenPacks.Length; i++)
		{
			cutSceneScreenPacks[i].ForceHide();
		}
	}

	/// <summary>
	/// Sets the camera to normal mode and then to void mode, then places the void sprite at the
	/// camera x of the screen that holds the born position, so each opening screen's void
	/// transition starts from that screen.
	/// </summary>
	private void ResetVoid()
	{
		gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
		gameWorldManager.SetCameraMode(CameraMode.CameraVoid, true);
		gameCamera.ResetVoidSpriteToPositionX(screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(), true).CalculateCamPos().x);
	}
 
	/// <summary>
	/// Entry actions for each step, run when the state changes; after the switch the new state is
	/// passed on to base.ChangeState.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		// Prepares the opening: hides every pack, rewinds the text index, loads the text pack,
		// disables player input and shows packs 0 and 5 as the first backdrop.
		case LogicState.Idle:
			HideAllScreenPacks();
			currentTextInTextPack = 0;
			textManager.LoadTextPack(storyTellingTextPackId);
			// The born is optional here; when present it is disabled and its aura set to black for
			// the cut scene.
			if(gameWorldManager.GetBorn() != null)
			{
				gameWorldManager.SetBornEnabled(false);
				gameWorldManager.GetBorn().GetAura().SetColor(TerrainColor.Black);
			}
			inputManager.DisableControl();
			cutSceneScreenPacks[0].ForceShow();
			cutSceneScreenPacks[5].ForceShow();
			skip = false;
			lightSpark.ForceHide();
			break;
		// Each step entry restarts the timer and clears skip so the next step's exit test starts
		// from zero.
		case LogicState.Step00:
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step01:
			currentElapsedTime = 0;
			skip = false;
			ResetVoid();
			break;
		// First text of the pack, index 0, goes to display 1.
		case LogicState.Step02:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay1);
			SetNormalSpeed(textDisplay1);
			textDisplay1.Show();
			break;
		// Show loading
		case LogicState.Step03:
			currentElapsedTime = 0;
			skip = false;
			// Started here but checked in Step03, which waits until the overlay is opaque before
			// swapping screens.
			hudLoading.Show(false, false);
			break;
		// Swaps screen pack 0 for pack 1 under the opaque overlay, restores the normal camera and
		// then fades the overlay and the text out; Steps 08, 12 and 16 do the same for packs 1 to
		// 4.
		case LogicState.Step04:
			currentElapsedTime = 0;
			skip = false;
			cutSceneScreenPacks[0].ForceHide();
			cutSceneScreenPacks[1].ForceShow();
			gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
			hudLoading.Hide();
			textDisplay1.Hide();
			break;
		// Reset void
		case LogicState.Step05:
			currentElapsedTime = 0;
			skip = false;
			ResetVoid();
			break;
		// Launch first set of text
		case LogicState.Step06:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay1);
			SetNormalSpeed(textDisplay1);
			textDisplay1.Show();
			break;
		case LogicState.Step07:
			currentElapsedTime = 0;
			skip = false;
			hudLoading.Show(false, false);
			break;
		case LogicState.Step08:
			currentElapsedTime = 0;
			skip = false;
			cutSceneScreenPacks[1].ForceHide();
			cutSceneScreenPacks[2].ForceShow();
			gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
			hudLoading.Hide();
			textDisplay1.Hide();
			break;
		case LogicState.Step09:
			currentElapsedTime = 0;
			skip = false;
			ResetVoid();
			break;
		case LogicState.Step10:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay1);
			SetNormalSpeed(textDisplay1);
			textDisplay1.Show();
			break;
		case LogicState.Step11:
			currentElapsedTime = 0;
			skip = false;
			hudLoading.Show(false, false);
			break;
		case LogicState.Step12:
			currentElapsedTime = 0;
			skip = false;
			cutSceneScreenPacks[2].ForceHide();
			cutSceneScreenPacks[3].ForceShow();
			gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
			hudLoading.Hide();
			textDisplay1.Hide();
			break;
		case LogicState.Step13:
			currentElapsedTime = 0;
			skip = false;
			ResetVoid();
			break;
		case LogicState.Step14:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay1);
			SetNormalSpeed(textDisplay1);
			textDisplay1.Show();
			break;
		case LogicState.Step15:
			currentElapsedTime = 0;
			skip = false;
			hudLoading.Show(false, false);
			break;
		case LogicState.Step16:
			currentElapsedTime = 0;
			skip = false;
			cutSceneScreenPacks[3].ForceHide();
			cutSceneScreenPacks[4].ForceShow();
			gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
			hudLoading.Hide();
			textDisplay1.Hide();
			break;
		case LogicState.Step17:
			currentElapsedTime = 0;
			skip = false;
			ResetVoid();
			break;
		case LogicState.Step18:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay1);
			SetNormalSpeed(textDisplay1);
			textDisplay1.Show();
			break;
		case LogicState.Step19:
			// The chapter achievement is granted only outside challenge mode, once per run when
			// this step is entered.
			if(!gameWorldManager.IsChallengeModeActivated())
			{
				Achievements endGameAchievement = Achievements.CHAPTER_5_NORMAL;
				gameWorldManager.SetAchievement(endGameAchievement);
			}
			currentElapsedTime = 0;
			skip = false;
			audioManager.FadeOutSong();
			hudLoading.Show(false, false);
			cutSceneScreenPacks[5].Hide();
			textDisplay1.Hide();
			break;
		// Builds the void scene from packs 6, 7 and 8 under the overlay and starts the looping
		// wind sound, which Step24 and Step44 stop.
		case LogicState.Step20:
			textDisplay1.Hide();
			HideAllScreenPacks();
			currentElapsedTime = 0;
			skip = false;
			gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
			cutSceneScreenPacks[7].ForceShow();
			cutSceneScreenPacks[8].ForceShow();
			cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Idle", true);
			cutSceneScreenPacks[6].ForceShow();
			audioManager.PlayFx("Viento_continuo", gameObject, true, true);
			hudLoading.Hide();

			// The left void pieces get a target of 0.8 and the force call is made while that
			// target is set, before the targets change below.
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.8f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().ForceToTargetDistance();
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.8f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().ForceToTargetDistance();

			// New targets after the force call: left pieces 0.65 and right pieces 1, so the four
			// void pieces no longer share one distance.
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.65f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.65f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1f);
			break;
		// Launch first set of text
		case LogicState.Step21:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay2);
			SetNormalSpeed(textDisplay2);
			textDisplay2.Show();
			break;
		case LogicState.Step22:
			currentElapsedTime = 0;
			skip = false;
			// Brings the right pieces in to 0.6, near the 0.65 of the left ones.
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.6f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.6f);
			break;
		// Stop the void (the void is on the light)
		case LogicState.Step23:
			currentElapsedTime = 0;
			skip = false;
			// Starts the Void song from 58.7 seconds into the track; later steps jump to other
			// positions in the same song.
			audioManager.PlaySong("Void",false);
			audioManager.SetSongPosition(58.7f);
			audioManager.UnpauseSong(true);
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.235f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.235f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.235f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.235f);
			textDisplay2.Hide();
			break;
		// Waiting for the void show the light
		case LogicState.Step24:
			currentElapsedTime = 0;
			skip = false;
			audioManager.PlayFx("Viento_rafaga", gameObject);
			cutSceneScreenPacks[7].ForceHide();
			// Pack 7 is replaced by pack 15 while the wind gust sound plays.
			cutSceneScreenPacks[15].ForceShow();
			break;
		case LogicState.Step25:
			audioManager.PlayFx("Born_Salto", gameObject, true);
			currentElapsedTime = 0;
			skip = false;
			// Moves pack 8 to the world origin, keeping its depth, for the born-under-the-void
			// shot.
			cutSceneScreenPacks[8].transform.position = new Vector3(0, 0, cutSceneScreenPacks[8].transform.position.z);
			// The LightStart animation is set and paused at once; Step26 unpauses it together with
			// the next text.
			cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("LightStart", true);
			cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().Pause();
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.35f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.35f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.35f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.35f);
			break;
		// Show born under the void
		case LogicState.Step26:
			currentElapsedTime = 0;
			skip = false;
			cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().Unpause();
			SetNextText(textDisplay2);
			SetNormalSpeed(textDisplay2);
			textDisplay2.Show();
			break;
		// Start the void rescue animation
		case LogicState.Step27:
			audioManager.PlayFx("Born_Salto", gameObject, true);
			currentElapsedTime = 0;
			skip = false;
			cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Light", true);
			// Slows the four void pieces to 0.15 of their speed before setting the 0.39 targets;
			// Step28 sets the factor back to 1.
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(.15f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(.15f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(.15f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(.15f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.39f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.39f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.39f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(.39f);
			break;
		case LogicState.Step28:
			currentElapsedTime = 0;
			skip = false;
			textDisplay2.Hide();
			// The spark is configured and shown twice: first with base scale 10, then with the
			// same parameters and base scale 3000.
			VD_HudLightSparkElementParameters parameters = new VD_HudLightSparkElementParameters();
			parameters.rotationSpeed = 10;
			parameters.baseScale = 10;
			parameters.scalingTransitionSpeedShow = 2000;
			parameters.scalingTransitionSpeedHide = 2000;
			parameters.autoScalingSpeed = 25;
			parameters.autoScalingAmount = .1f;
			lightSpark.SetFocusPoint(Vector2.zero, 0, HudAlignment.Center, parameters);
			lightSpark.Show();
			parameters.baseScale = 3000;
			lightSpark.SetFocusPoint(Vector2.zero, 0, HudAlignment.Center, parameters);
			lightSpark.Show();
			audioManager.PlayFx("Teleport", gameObject, true);
			audioManager.PlayFx("Flower_grab", gameObject, true);
			// Restores full void speed and sends all four pieces out to a distance of 1.
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1);
			cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1f);
			cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1f);
			cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1f);
			break;
		case LogicState.Step29:
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step30:
			currentElapsedTime = 0;
			skip = false;
			// The overlay becomes white for the light scene; Step36 switches it back to black
			// before the closing part.
			hudLoading.SetColor(LoadingColor.White);
			hudLoading.Show(false, false);
			audioManager.SetSongPosition(32.4f);
			audioManager.UnpauseSong(true);
			break;
		// Launch first set of text
		case LogicState.Step31:
			currentElapsedTime = 0;
			skip = false;
			// Replaces the void scene with packs 10 and 11 under the white overlay, stops the
			// flower sound started in Step28 and clears the spark.
			HideAllScreenPacks();
			audioManager.StopFx("Flower_grab", gameObject, true);
			hudLoading.Hide();
			lightSpark.ForceHide();
			cutSceneScreenPacks[10].ForceShow();
			cutSceneScreenPacks[11].ForceShow();
			cutSceneScreenPacks[11].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Light", true);
			SetNextText(textDisplay3);
			SetNormalSpeed(textDisplay3);
			textDisplay3.Show();
			break;
		case LogicState.Step32:
			currentElapsedTime = 0;
			skip = false;
			textDisplay3.Hide();
			SetNextText(textDisplay4);
			SetNormalSpeed(textDisplay4);
			textDisplay4.Show();
			break;
		case LogicState.Step33:
			audioManager.PlayFx("Flower_grab2", gameObject, true);
			cutSceneScreenPacks[12].Show();
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step34:
			currentElapsedTime = 0;
			skip = false;
			textDisplay4.Hide();
			break;
		case LogicState.Step35:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay4);
			SetNormalSpeed(textDisplay4);
			textDisplay4.Show();
			break;
		case LogicState.Step36:
			currentElapsedTime = 0;
			skip = false;
			textDisplay4.Hide();
			// Black overlay is shown here and Step36 waits for it to be opaque before Step37
			// rebuilds the screen.
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show();
			break;
		case LogicState.Step37:
			currentElapsedTime = 0;
			skip = false;
			HideAllScreenPacks();
			// Pack 9 backs the first two display-5 texts and is hidden again in Step40.
			cutSceneScreenPacks[9].Show();
			SetNextText(textDisplay5);
			SetNormalSpeed(textDisplay5);
			textDisplay5.Show();
			break;
		case LogicState.Step38:
			currentElapsedTime = 0;
			skip = false;
			textDisplay5.Hide();
			break;
		case LogicState.Step39:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay5);
			SetNormalSpeed(textDisplay5);
			textDisplay5.Show();
			break;
		case LogicState.Step40:
			currentElapsedTime = 0;
			skip = false;
			textDisplay5.Hide();
			cutSceneScreenPacks[9].Hide();
			break;
		// Launch first set of text
		case LogicState.Step41:
			currentElapsedTime = 0;
			skip = false;
			// The song fades out while the last display-5 text plays, before the closing wind and
			// final animation in Step43.
			audioManager.FadeOutSong();
			SetNextText(textDisplay5);
			SetNormalSpeed(textDisplay5);
			textDisplay5.Show();
			break;
		case LogicState.Step42:
			currentElapsedTime = 0;
			skip = false;
			textDisplay5.Hide();
			break;
		case LogicState.Step43:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay6);
			SetNormalSpeed(textDisplay6);
			textDisplay6.Show();
			audioManager.PlayFx("Viento_continuo", gameObject, true, true);
			cutSceneScreenPacks[13].Show();
			cutSceneScreenPacks[13].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Final", true);
			cutSceneScreenPacks[14].Show();
			break;
		case LogicState.Step44:
			currentElapsedTime = 0;
			skip = false;
			textDisplay6.Hide();
			cutSceneScreenPacks[13].Hide();
			// Restarts the song from 4.6 seconds with a fade-in and stops the wind loop from
			// Step43.
			audioManager.SetSongPosition(4.6f);
			audioManager.FadeInSong();
			audioManager.StopFx("Viento_continuo", gameObject, true);
			break;
		// Gives control back to the player before asking for the next level to load.
		case LogicState.Step45:
			currentElapsedTime = 0;
			skip = false;
			inputManager.EnableControl();
			LoadLevelAfterStoryTelling();
			break;
		}
		base.ChangeState(newState);
	}

	/// <summary>
	/// Virtual so a subclass can replace what happens at the end of the cut scene; this version
	/// loads nextLevel with the song-change flag.
	/// </summary>
	protected virtual void LoadLevelAfterStoryTelling	()
	{
		gameWorldManager.LoadLevel(nextLevel, changeSongBeforeLoadingNextLevel);
	}
}
