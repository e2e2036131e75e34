using UnityEngine;

/// <summary>
/// Plays five void world layers fading out one after another, then cross-fades to the normal
/// worlds. It then shows the loading HUD and loads the next level.
/// </summary>
public class VD_CutSceneEndGameChallenge : VD_CutSceneStoryTelling 
{
	public VD_MenuBackground worldsWithVoidGeneral;
	public VD_MenuBackground worldsWithVoidOnlyNormal;
	public VD_MenuBackground worldsWithVoid01;
	public VD_MenuBackground worldsWithVoid02;
	public VD_MenuBackground worldsWithVoid03;
	public VD_MenuBackground worldsWithVoid04;
	public VD_MenuBackground worldsWithVoid05;
	public VD_MenuBackground challengeBackground;

	private float currentBackgroundAlpha;

	private VD_AudioManager audioManager;
	
	public override void Initialize() 
	{
		// Step01 and Step07 play effects through this, so the scene must contain a
		// VD_AudioManager.
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		
		base.Initialize();
		
		// These are set after base.Initialize so they replace whatever the base assigns. The times
		// are 3 s of wait, five 1 s fades, a 2 s cross-fade and an 8 s hold, which is 18 s before
		// loading. A zero duration passes on the first frame.
		elapsedTimeStep00 = 3.0f;
		elapsedTimeStep01 = 1.0f;
		elapsedTimeStep02 = 1.0f;
		elapsedTimeStep03 = 1.0f;
		elapsedTimeStep04 = 1.0f;
		elapsedTimeStep05 = 1.0f;
		elapsedTimeStep06 = 2.0f;
		elapsedTimeStep07 = 8.0f;
		elapsedTimeStep08 = 0.0f;
		elapsedTimeStep09 = 0.0f;
	}
	
	public override void Reset()
	{
		base.Reset();	
		gameWorldManager.SetBornEnabled(false);
		StartCutScene();
	}

	/// <summary>
	/// Returns the state for the next frame. Returning currentState keeps the step running. Setting
	/// skip ends the current step on its next update, and every ChangeState clears skip again.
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
			if(currentElapsedTime >= elapsedTimeStep00 || skip)
			{
				return LogicState.Step01;
			}
			else
				currentElapsedTime += Time.deltaTime;
			break;

		case LogicState.Step01:
			// A zero duration would divide by zero, so alpha then keeps its previous value. At
			// 0.25 s of a 1 s step the alpha is 0.75. The layer is set before the time check, so
			// on the exiting frame it gets 0 or less.
			if (elapsedTimeStep01 != 0)
			{
				currentBackgroundAlpha = 1.0f - currentElapsedTime / elapsedTimeStep01;
			}
			worldsWithVoid01.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep01 || skip)
			{
				return LogicState.Step02;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step02:
			if (elapsedTimeStep02 != 0)
			{
				currentBackgroundAlpha = 1.0f - currentElapsedTime / elapsedTimeStep02;
			}
			worldsWithVoid02.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep02 || skip)
			{
				return LogicState.Step03;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step03:
			if (elapsedTimeStep03 != 0)
			{
				currentBackgroundAlpha = 1.0f - currentElapsedTime / elapsedTimeStep03;
			}
			worldsWithVoid03.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep03 || skip)
			{
				return LogicState.Step04;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step04:
			if (elapsedTimeStep04 != 0)
			{
				currentBackgroundAlpha = 1.0f - currentElapsedTime / elapsedTimeStep04;
			}
			worldsWithVoid04.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep04 || skip)
			{
				return LogicState.Step05;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step05:
			if (elapsedTimeStep05 != 0)
			{
				currentBackgroundAlpha = 1.0f - currentElapsedTime / elapsedTimeStep05;
			}
			worldsWithVoid05.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep05 || skip)
			{
				return LogicState.Step06;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step06:
			if (elapsedTimeStep06 != 0)
			{
				// This step runs the other way. At 1 s of 2 s the normal worlds and the challenge
				// background are both at 0.5.
				currentBackgroundAlpha = currentElapsedTime / elapsedTimeStep06;
			}
			worldsWithVoidOnlyNormal.SetAllAlphaPerc(currentBackgroundAlpha);
			challengeBackground.SetAllAlphaPerc(1.0f - currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep06 || skip)
			{
				return LogicState.Step07;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

			case LogicState.Step07:
			if(currentElapsedTime >= elapsedTimeStep07 || skip)
			{
				return LogicState.Step08;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step08:
			if(currentElapsedTime >= elapsedTimeStep08 || skip)
			{
				return LogicState.Step09;
			}
			else
				currentElapsedTime += Time.deltaTime;			
			break;

		case LogicState.Step09:
			// Waits for the loading HUD to turn opaque instead of for a timer. The elapsed time
			// grows but is not checked.
			if(hudLoading.IsOpaque() || skip)
			{
				return LogicState.Step10;
			}
			else
				currentElapsedTime += Time.deltaTime;

			break;
						
		// This is the final state. The level load is triggered once, when the state is entered.
		case LogicState.Step10:
			break;
			
		default:
			break;
		}
		
		return(currentState);
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			// Every void layer and the challenge background start fully visible. The normal worlds
			// stay invisible at alpha 0 until Step06.
			currentTextInTextPack = 0;
			currentElapsedTime = 0.0f;
			skip = false;
			gameWorldManager.SetBornEnabled(false);
			inputManager.DisableControl();
            worldsWithVoidGeneral.SetVisible();
            worldsWithVoidGeneral.SetAllAlphaPerc(1.0f);
            worldsWithVoidOnlyNormal.SetInvisible();
            worldsWithVoidOnlyNormal.SetAllAlphaPerc(0.0f);
            worldsWithVoid01.SetVisible();
            worldsWithVoid01.SetAllAlphaPerc(1.0f);
            worldsWithVoid02.SetVisible();
            worldsWithVoid02.SetAllAlphaPerc(1.0f);
            worldsWithVoid03.SetVisible();
            worldsWithVoid03.SetAllAlphaPerc(1.0f);
            worldsWithVoid04.SetVisible();
            worldsWithVoid04.SetAllAlphaPerc(1.0f);
            worldsWithVoid05.SetVisible();
            worldsWithVoid05.SetAllAlphaPerc(1.0f);
            challengeBackground.SetVisible();
            challengeBackground.SetAllAlphaPerc(1.0f);
			break;

		case LogicState.Step00:
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step01:
			currentElapsedTime = 0.0f;
			skip = false;
			audioManager.PlayFx("Viento_rafaga", worldsWithVoid01.GetFxGameObject(), true);
			break;

		case LogicState.Step02:
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step03:
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step04:
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step05:
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step06:	
			// Made visible only now, at alpha 0, so the cross-fade starts from transparent.
			worldsWithVoidOnlyNormal.SetVisible();
			worldsWithVoidOnlyNormal.SetAllAlphaPerc(0.0f);
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step07:
			audioManager.PlayFx("Flower_grab2", worldsWithVoidOnlyNormal.GetFxGameObject(), true);
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step08:
			currentElapsedTime = 0.0f;
			skip = false;
			break;

		case LogicState.Step09:
			currentElapsedTime = 0.0f;
			skip = false;
			hudLoading.SetColor(LoadingColor.White);
			hudLoading.Show();			
			// The song is faded only when this flag is set.
			if (changeSongBeforeLoadingNextLevel)
			{
				gameWorldManager.FadeOutSong();
			}
			break;

		case LogicState.Step10:
			currentElapsedTime = 0.0f;
			skip = false;
			// Control is given back before the level load starts.
			inputManager.EnableControl();
			LoadLevelAfterStoryTelling();
			break;

		default:
			break;
		}
		
		// Both fields are kept equal to the state just entered.
		this.newState = newState;
		
		currentState = newState;
		
	}
}
