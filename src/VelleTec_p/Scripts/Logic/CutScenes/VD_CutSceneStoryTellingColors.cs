/*
 * Runs a voiced story-telling cutscene with scrolling backgrounds, moving clouds and particles, as
 * a state machine in which UpdateState returns the next LogicState and ChangeState does each
 * state's entry work. While idle, it keeps the palette and mouse hidden and holds the born's aura
 * at cutSceneColor. After a start delay, texts from currentTextPackId cycle over three displays.
 * Each step waits for a minimum time and for any voice to finish, unless skipped. When the pack
 * runs out, control is handed back with the born set to crash on its next landing, and Step06
 * waits for the born to collide before timed steps lead to Step10.
 */
using UnityEngine;

public class VD_CutSceneStoryTellingColors : VD_CutScene 
{
	private VD_TextManager textManager;
	
	private VD_HudManager hudManager;
	
	private VD_BrushManager brushManager;
	
	private VD_StoryTellingTextDisplay textDisplay1;
	private VD_StoryTellingTextDisplay textDisplay2;
	private VD_StoryTellingTextDisplay textDisplay3;
	private VD_HudPalette hudPalette;
	/// <summary>
	/// Loaded on entering Idle and unloaded in Step06.
	/// </summary>
	public string currentTextPackId = "storytellingblue";
	
	private float elapsedTimeStep00 = 5.0f;
	private float elapsedTimeStep01 = 1.0f;
	private float elapsedTimeStep02 = 1.0f;
	private float elapsedTimeStep03 = 1.0f;
	/// <summary>
	/// Public, unlike the other step times, so the pause after the last text can be set per scene.
	/// </summary>
	public float elapsedTimeStep04 = 2.5f;
		
	private float elapsedTimeStep07 = 0.5f;
	private float elapsedTimeStep08 = 0.5f;
	private float elapsedTimeStep09 = 0.5f;
	
	/// <summary>
	/// Extra seconds on the text-step minimum: Step01 always adds it, while Step02 and Step03 add
	/// it only for Language.Internet.
	/// </summary>
	private float extraTimeForInternet = 3.5f;
	
	private float currentElapsedTime;
	private int currentTextInTextPack;

	public float hideSpeedSkip;
	public float showSpeedSkip;
	
	public float hideSpeedNormal;
	public float showSpeedNormal;

	/// <summary>
	/// When set, the born ignores terrain collisions once Step06 is entered.
	/// </summary>
	public bool disableBornTerrainCollisionsWhenEnded;
	
	VD_StoryTellingCloudSpawner cloudsSpawnerL;
	VD_StoryTellingCloudSpawner cloudsSpawnerC;
	VD_StoryTellingCloudSpawner cloudsSpawnerR;
	
	VD_CutSceneTutorialParticles particles;
	VD_AudioManager audioManager;
	
	VD_HudSkipCutScene skipCutSceneButton;
	
	public float lightAlphaAmount = 0.3f;
	public float lightAlphaSpeed = 0.3f;
	
	public float moveBackgroundSpeed = 1.0f;
	
	public TerrainColor cutSceneColor;
	
	Color initColor;
	
	public MeshRenderer[] backgroundRenderers;
	
	/// <summary>
	/// Snapshot of each background's AnimatedUV.ROTATINGX taken in Initialize, so rotation can be
	/// stopped and later restored only where it was on; false where a renderer has no AnimatedUV.
	/// </summary>
	bool[] backgroundWasRotatingX;
	
	public VD_CutSceneStoryTellingColors()
	{
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		inputManager = Object.FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		audioManager = Object.FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		textManager = Object.FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		hudManager = Object.FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		brushManager = Object.FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		
		// backgroundRenderers must be assigned before Initialize, as its length sizes this array.
		backgroundWasRotatingX = new bool[backgroundRenderers.Length];
		for(int i = 0; i < backgroundRenderers.Length; i++)
		{
			AnimatedUV uv = backgroundRenderers[i].GetComponent<AnimatedUV>();
			if(uv != null)
			{
				backgroundWasRotatingX[i] = uv.ROTATINGX;
			}
			else
			{
				backgroundWasRotatingX[i] = false;
			}
		}
		
		skipCutSceneButton = transform.FindChild("HudSkipCutScene").GetComponent<VD_HudSkipCutScene>( );
		// Same placement as the other story-telling cutscene: cancels this object's local x and y
		// and adds 0.1 to each.
		skipCutSceneButton.transform.localPosition = new Vector3(-transform.localPosition.x + 0.1f, -transform.localPosition.y + 0.1f, 0);
		
		textDisplay1 = transform.FindChild("StoryTellingTextDisplay1").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay2 = transform.FindChild("StoryTellingTextDisplay2").GetComponent<VD_StoryTellingTextDisplay>();
		textDisplay3 = transform.FindChild("StoryTellingTextDisplay3").GetComponent<VD_StoryTellingTextDisplay>();
		
		// Each child must exist under exactly this name, or FindChild yields null and GetComponent
		// throws.
		cloudsSpawnerL = transform.FindChild("StoryTellingCloudSpawnerL").GetComponent<VD_StoryTellingCloudSpawner>();
		cloudsSpawnerR = transform.FindChild("StoryTellingCloudSpawnerR").GetComponent<VD_StoryTellingCloudSpawner>();
		cloudsSpawnerC = transform.FindChild("StoryTellingCloudSpawnerC").GetComponent<VD_StoryTellingCloudSpawner>();
		
		particles = GetComponentInChildren<VD_CutSceneTutorialParticles>();
	}

	/// <summary>
	/// Re-adds the skip button HUD element that Step06 removes, so it is present again after a
	/// reset.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		hudManager.AddHudElement("HudSkipCutScene");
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
	/// Removes the palette, keeps the menu manager from adding it back and hides the mouse;
	/// UpdateState calls this on every Idle update.
	/// </summary>
	void ForceHideCompletelyHud()
	{
		hudManager.RemoveHudElement("HudPalette");
		menuManager.SetDoNotAddPalette(true);
		brushManager.ChangeMouseVisible(false);
	}
	
	/// <summary>
	/// Scrolls each texture's y offset down by moveBackgroundSpeed per second, e.g. speed 1 at 0.02
	/// s per frame takes 0.50 to 0.48. The subtraction of 1 only fires once y reaches 1, which a
	/// negative speed causes: 0.99 plus 0.02 gives 1.01, reduced to 0.01. Using material gives each
	/// renderer its own material instance.
	/// </summary>
	void MoveBackgroundMaterial()
	{
		for(int i = 0; i < backgroundRenderers.Length; i++)
		{
			backgroundRenderers[i].renderer.material.mainTextureOffset = new Vector2(
															backgroundRenderers[i].renderer.material.mainTextureOffset.x,
															backgroundRenderers[i].renderer.material.mainTextureOffset.y - Time.deltaTime * moveBackgroundSpeed);
			if(backgroundRenderers[i].renderer.material.mainTextureOffset.y >= 1)
			{
				backgroundRenderers[i].renderer.material.mainTextureOffset = new Vector2(
															backgroundRenderers[i].renderer.material.mainTextureOffset.x,
															backgroundRenderers[i].renderer.material.mainTextureOffset.y - 1);
			}
		}
	}
	
	protected override LogicState UpdateState()
	{
		// Read once per update for the Step02 and Step03 conditions.
		Language language = textManager.GetSelectedLanguage();
		
		switch(currentState)
		{
		case LogicState.Idle:
			ForceHideCompletelyHud();
			
			// update color to cutscne initial color
			gameWorldManager.GetBorn().GetAura().SetColor(cutSceneColor);
			// Applies the color at once; entering Idle set the aura to black, and this replaces it
			// on every Idle update.
			gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
			
			if(CutSceneStarted())
			{
				return LogicState.Step00;
			}
			break;
		case LogicState.Step00:
			MoveBackgroundMaterial();
			
			if(currentElapsedTime >= elapsedTimeStep00 || skip)
			{
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(currentTextPackId))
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
			MoveBackgroundMaterial();
			
			// Step01 needs the minimum plus extraTimeForInternet in every language (1 + 3.5 = 4.5
			// s by default) and no voice playing; skip alone is enough.
			if((currentElapsedTime >= elapsedTimeStep01 + extraTimeForInternet && !audioManager.IsVoicePlaying()) || skip)
			{
				textDisplay1.Hide();
				if(skip)
				{
					// On a skip the voice is cut before the skip speeds are set.
					textDisplay1.StopVoice();
					SetSkipSpeed(textDisplay1);
				}
				
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(currentTextPackId))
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
			MoveBackgroundMaterial();
			
			// Because && binds tighter than ||, this reads ((not Internet and t >= 1) or t >= 4.5)
			// and no voice playing, or skip: other languages wait 1 s, Internet waits 4.5 s, and
			// both wait for the voice.
			if(((language != Language.Internet && currentElapsedTime >= elapsedTimeStep02) || (currentElapsedTime >= elapsedTimeStep02 + extraTimeForInternet)) && !audioManager.IsVoicePlaying() || skip)
			{
				textDisplay2.StopVoice();
				textDisplay2.Hide();
				if(skip)
				{
					SetSkipSpeed(textDisplay2);
				}
				
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(currentTextPackId))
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
			MoveBackgroundMaterial();
			
			if(((language != Language.Internet && currentElapsedTime >= elapsedTimeStep03) || (currentElapsedTime >= elapsedTimeStep03  + extraTimeForInternet)) && !audioManager.IsVoicePlaying() || skip)
			{
				textDisplay3.StopVoice();
				textDisplay3.Hide();
				if(skip)
				{
					SetSkipSpeed(textDisplay3);
				}
				if(currentTextInTextPack < textManager.GetNumberOfTextInPack(currentTextPackId))
				{
					// Looping back to Step01 reuses the three displays until the pack is used up.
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
			MoveBackgroundMaterial();
			
			if(currentElapsedTime >= elapsedTimeStep04 || skip)
			{
				return LogicState.Step05;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		// Step05 lasts a single update: its entry hid the particles and this moves straight on to
		// Step06.
		case LogicState.Step05:

			currentElapsedTime += Time.deltaTime;
			MoveBackgroundMaterial();
			return LogicState.Step06;
		case LogicState.Step06:
			
			// Ignores skip and waits until the born's physics reports any collision.
			if(gameWorldManager.GetBorn().GetBornPhysics().collisionInfo.HasAnyCollision())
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
		// Reads the text at the current index, then advances it; the count checks before Step01 to
		// Step03 keep the index inside the pack.
		textDisplay.SetText(textManager.GetText(currentTextPackId, currentTextInTextPack));
		currentTextInTextPack++;
	}
	
	/// <summary>
	/// False stops every AnimatedUV; true restores only those recorded as rotating in Initialize.
	/// </summary>
	void SetBackgroundsRotating(bool rotating)
	{
		for(int i = 0; i < backgroundRenderers.Length; i++)
		{
			AnimatedUV uv = backgroundRenderers[i].GetComponent<AnimatedUV>();
			if(uv != null)
			{
				uv.ROTATINGX = rotating && backgroundWasRotatingX[i];
			}
		}
	}
	
	/// <summary>
	/// Every branch resets skip, so one skip request advances one step; the entry work runs before
	/// base.ChangeState.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			currentTextInTextPack = 0;
			textManager.LoadTextPack(currentTextPackId);
			// This class calls GetBorn() without a null check, so a born must exist.
			gameWorldManager.GetBorn().GetAura().SetColor(TerrainColor.Black);
			
			// Clouds move and spawn from Idle on; spawning stops in Step06 and movement in Step07.
			cloudsSpawnerL.SetCloudsMoving(true);
			cloudsSpawnerR.SetCloudsMoving(true);
			cloudsSpawnerC.SetCloudsMoving(true);
			
			cloudsSpawnerL.SetSpawningClouds(true);
			cloudsSpawnerR.SetSpawningClouds(true);
			cloudsSpawnerC.SetSpawningClouds(true);
			
			// Background rotation stays off during the cutscene and is restored in Step06.
			SetBackgroundsRotating(false);
			
			skip = false;
			break;
		case LogicState.Step00:
			currentElapsedTime = 0;
			skip = false;
			
			gameWorldManager.GetBorn().SetStoryTellingState(true, true);
			inputManager.DisableControl();
			
			// Particles show for the text sequence and are hidden on entering Step05.
			particles.Show();
			break;
		case LogicState.Step01:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay1);
			SetNormalSpeed(textDisplay1);
			textDisplay1.Show();
			break;
		case LogicState.Step02:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay2);
			SetNormalSpeed(textDisplay2);
			textDisplay2.Show();
			break;
		case LogicState.Step03:
			currentElapsedTime = 0;
			skip = false;
			SetNextText(textDisplay3);
			SetNormalSpeed(textDisplay3);
			textDisplay3.Show();
			break;
		case LogicState.Step04:
			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step05:

			particles.Hide();

			currentElapsedTime = 0;
			skip = false;
			break;
		case LogicState.Step06:

			// Hands control back: skip button removed, input enabled and story-telling state
			// cleared, then the born is set to crash on its next landing and its own control is
			// turned off.
			hudManager.RemoveHudElement("HudSkipCutScene");
			inputManager.EnableControl();
			gameWorldManager.GetBorn().SetStoryTellingState(false, true);
			
			gameWorldManager.GetBorn().NextLandIsCrash();
			
			gameWorldManager.GetBorn().SetCanControl(false);
			gameWorldManager.GetBorn().SetIgnoreTerrainCollisions(disableBornTerrainCollisionsWhenEnded);

			
			textManager.UnLoadTextPack(currentTextPackId);
			
			currentElapsedTime = 0;
			skip = false;
			
			SetBackgroundsRotating(true);

			cloudsSpawnerL.SetSpawningClouds(false);
			cloudsSpawnerR.SetSpawningClouds(false);
			cloudsSpawnerC.SetSpawningClouds(false);

			break;
		case LogicState.Step07:
			
			cloudsSpawnerL.SetCloudsMoving(false);
			cloudsSpawnerR.SetCloudsMoving(false);
			cloudsSpawnerC.SetCloudsMoving(false);
			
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
}
