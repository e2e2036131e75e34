/*
 * Runs a collectible color flower's scripted pickup. Touching it as the born character takes
 * control away, plays grab effects, fades to a white loading screen and loads tutorialLevel. Reset
 * marks the flower Taken if the game event for its color already happened. UpdateState goes Idle
 * to Step00 on touch, Step00 to Step02 after elapsedTimeStep00, Step02 to Step03 after
 * elapsedTimeStep02, and Step03 to Step04 once the loading HUD is opaque. ChangeState applies each
 * step's effects on entry. UpdateLogic scrolls the light points texture every frame.
 */
using UnityEngine;

public class VD_Flower : VD_Logic 
{
    private VD_LogicBornTrigger soundTrigger;
	public TerrainColor flowerColor = TerrainColor.Blue;
    public Mesh flowerMesh = null;
    public Mesh takenFlowerMesh = null;
    public string tutorialLevel;
	
	private VD_HudPalette hudPalette;
	private VD_InputManager inputManager;
	private VD_AudioManager audioManager;

    private VD_HudLoading hudLoading;

	private GameObject flowerLight;
	private GameObject flowerLightPoints;
	private GameObject flowerGlow;
	public float lightPointsMoveSpeed = 0.1f;
	
	private float elapsedTimeStep00 = 0.0f;
	private float elapsedTimeStep02 = 5f;
	
	private bool hasBeenActivated = false;
	
	private bool loadTutorialLevel = false;
    private float currentElapsedTime = 0.0f;

    public override void Initialize()
    {
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;

        // Requires a scene object named exactly HudLoading; otherwise g is null and the next line
        // throws.
        GameObject g = GameObject.Find("HudLoading");
        hudLoading = g.GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
        soundTrigger = GetComponentInChildren<VD_LogicBornTrigger>();
        base.Initialize();
		
		flowerLight = this.transform.FindChild("FlowerLight").gameObject;
		AnimatedUV animatedUVFlowerLight= this.transform.GetComponentInChildren<AnimatedUV>();
		animatedUVFlowerLight.SETCOLOR=true;
		
		flowerGlow = this.transform.FindChild("FlowerGlow").gameObject;
		AnimatedUV animatedUVFlowerGlow= this.transform.GetComponentInChildren<AnimatedUV>();
		animatedUVFlowerGlow.SETCOLOR=true;
		
		flowerLightPoints = this.transform.FindChild("FlowerLightPoints").gameObject;
    }
	
    public override void Reset()
    {
		
		audioManager.StopFx("Flower_ambient", this.gameObject);

		// This switch only ever sets initialState to Taken and never clears it; for example, once
		// GetRedColor has happened, a red flower starts Taken on this and later resets.
		switch(flowerColor)
		{
			case TerrainColor.Blue:
				if(gameWorldManager.EventHappened(GameEvent.GetBlueColor))
				{
					initialState = LogicState.Taken;
				}
			break;
			case TerrainColor.Red:
				if(gameWorldManager.EventHappened(GameEvent.GetRedColor))
				{
					initialState = LogicState.Taken;
				}
			break;
			case TerrainColor.Black:
				if(gameWorldManager.EventHappened(GameEvent.GetEraserColor))
				{
					initialState = LogicState.Taken;
				}
			break;
			case TerrainColor.Brown:
				if(gameWorldManager.EventHappened(GameEvent.GetBrownColor))
				{
					initialState = LogicState.Taken;
				}
			break;
			case TerrainColor.Green:
				if(gameWorldManager.EventHappened(GameEvent.GetGreenColor))
				{
					initialState = LogicState.Taken;
				}
			break;
			case TerrainColor.Yellow:
				if(gameWorldManager.EventHappened(GameEvent.GetYellowColor))
				{
					initialState = LogicState.Taken;
				}
			break;
		}
		
		
        // initialState is decided before base.Reset, so whatever the base does with it sees the
        // taken check; the touch flag is then cleared.
        base.Reset();	
		hasBeenActivated = false;	
    }
	
	protected bool IsBorn(VD_Physics p)
	{
		// Compares game object instance ids, so only the born character's own physics object
		// counts as a touch.
		return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
	} 
	
	protected void PhysicsTriggerEnter(VD_Physics col)
	{
		// Only sets a flag; the state change happens on the next UpdateState while in Idle.
		if(IsBorn(col))
		{
			hasBeenActivated = true;
		}
	}
	
    protected override LogicState UpdateState()
    {	
		switch(currentState)
		{
			case LogicState.Idle:
				// While waiting, the ambient loop follows soundTrigger, playing when it is
				// activated and stopping otherwise.
				UpdateAmbientSound();

				if(hasBeenActivated)
				{
					audioManager.StopFx("Flower_ambient", GetFxGameObject());
					return LogicState.Step00;
				}

			break;
			case LogicState.Step00:

				// With elapsedTimeStep00 at 0, Step00 lasts one update: ChangeState zeroed the
				// timer on entry, so 0 >= 0 passes at once.
				if(currentElapsedTime >= elapsedTimeStep00)
				{
					return LogicState.Step02;
				}
				
				currentElapsedTime += Time.deltaTime;
			break;
			case LogicState.Step01:
					// Step00 jumps straight to Step02, so Step01 is reached only if set from
					// elsewhere, and then it passes on immediately.
					return LogicState.Step02;
			case LogicState.Step02:
				
				// Default 5 s hold: the timer is zeroed on entering Step02 and grows by deltaTime
				// each update until it reaches elapsedTimeStep02.
				if(currentElapsedTime >= elapsedTimeStep02)
				{
					return LogicState.Step03;
				}
				
				currentElapsedTime += Time.deltaTime;
			break;
			case LogicState.Step03:

                // Waits for the loading overlay shown on entering Step03 to become fully opaque
                // before the level load.
                if (hudLoading.IsOpaque())
                {
                    return LogicState.Step04;
                }
                break;
			case LogicState.Step04:
			// Step04 stays put; the level load was started when it was entered.
			break;
			default:
				
				break;
		}

        return currentState;
    }

    private void UpdateAmbientSound()
    {
        if (soundTrigger.IsActivated())
            audioManager.PlayFx("Flower_ambient", this.GetFxGameObject(), false, true);
        else
            audioManager.StopFx("Flower_ambient", this.GetFxGameObject(), true);
    }
	
    protected override void ChangeState(LogicState newState)
    {
		
		switch(newState)
		{
			case LogicState.Idle:
				// Idle shows the untaken mesh and all three light renderers again.
				GetComponent<MeshFilter>().sharedMesh = flowerMesh;
				flowerLight.renderer.enabled=true;
				flowerGlow.renderer.enabled=true;
				flowerLightPoints.renderer.enabled=true;
			break;
			case LogicState.Taken:	
				GetComponent<MeshFilter>().sharedMesh = takenFlowerMesh;
				this.GetComponent<VD_Physics>().Disable();
				flowerLight.renderer.enabled=false;
				flowerGlow.renderer.enabled=false;
				flowerLightPoints.renderer.enabled=false;
			break;
            // Entering Step00 is the pickup moment: the timer is zeroed, the taken mesh is shown,
            // control is disabled, the palette folds, music fades, grab sounds play and the aura
            // takes flowerColor. Only the glow is hidden here; FlowerLight and FlowerLightPoints
            // stay on.
            case LogicState.Step00:
                currentElapsedTime = 0.0f;
                GetComponent<MeshFilter>().sharedMesh = takenFlowerMesh;
                flowerGlow.renderer.enabled = false;
                inputManager.DisableControl();
                gameWorldManager.GetBorn().SetGetColorState(true);
                hudPalette.AutoFoldPalette();
                audioManager.FadeOutSong();
                audioManager.PlayFx("Flower_grab", this.GetFxGameObject(), true);
                audioManager.PlayFx("Flower_grab2", this.GetFxGameObject(), true);
			    gameWorldManager.GetBorn().GetAura().SetColor(flowerColor);
			break;
			case LogicState.Step01:
			break;
			case LogicState.Step02:
				currentElapsedTime = 0.0f;
			break;
			case LogicState.Step03:
                // Shows the white loading overlay that Step03 polls through IsOpaque, and fades
                // the song.
                currentElapsedTime = 0.0f;
                hudLoading.SetColor(LoadingColor.White);
				hudLoading.Show(true, true);
                gameWorldManager.FadeOutSong();
				break;
			case LogicState.Step04:
				currentElapsedTime = 0.0f;
                
				// Hands back the control disabled in Step00 before the tutorial level loads.
				inputManager.EnableControl();
				
				//Load TutorialLevel
				gameWorldManager.LoadLevel(tutorialLevel, true);
				
			break;

			default:
				
				break;
		}
		
        base.ChangeState(newState);
    }
	
    public override void UpdateLogic()
    {
        base.UpdateLogic();

		UpdateLightPoints();

	}
	
	private void UpdateLightPoints()
	{
		// Scrolls the _AlphaBlendTex offset upward and wraps y past 1; at speed 0.1 after 0.5 s,
		// 0.98 becomes 1.03 and wraps to 0.03.
		Vector2 uvOffset = flowerLightPoints.renderer.material.GetTextureOffset("_AlphaBlendTex");
		
		uvOffset.y += lightPointsMoveSpeed*Time.deltaTime;
		
		if(uvOffset.y > 1) uvOffset.y -= 1;
		flowerLightPoints.renderer.material.SetTextureOffset("_AlphaBlendTex", uvOffset);
	}
}
