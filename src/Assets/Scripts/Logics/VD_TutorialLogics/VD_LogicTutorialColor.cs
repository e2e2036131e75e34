using UnityEngine;
using System.Collections;

/// <summary>
/// This class contains the concrete logics for a tutorial color logic.
/// Must be added to a game object after a tutorial trigger with the value of "is in tutorial" set to true.
/// </summary>
public class VD_LogicTutorialColor : VD_Logic 
{
	//Managers
	private VD_HudManager hudManager;
	
	//Darkness fondo
	private VD_HudFocusPointLightSpark  hudFocusLightSpark; // De la que sale Luz
	
	private VD_HudFocusPointDarkness hudFocusDarkness; // En la que hay oscuridad
	
	private VD_BrushManager brushManager; //Manage the available brushes and the currently selected brush
	
	private VD_HudColor hudColor; //De la paleta
	
	private VD_GameCamera gameCamera;
	
	private VD_InputManager inputManager;
	
	private VD_HudPalette hudPalette;
	
	private VD_MenuManager menuManager;

	//Partículas del tutorial
	private VD_TutorialParticles tutorialParticles;

	//Flechas del tutorial
	private VD_HudTutorialArrow tutorialArrows;
	
	public Mesh TutorialMouseIdle;// This must be set manually in the editor
	public Mesh TutorialMouseClickLeft; // This must be set manually in the editor
	public Mesh TutorialMouseClickRight; // This must be set manually in the editor
	
	/// <summary>
	/// This is both the scene object name and the HUD element name used in every
	/// Add/RemoveHudElement call.
	/// </summary>
	private string mTutorialMouseClick;
	
	public float mouseDisplacementSpeed = 0.7f;
	
	private VD_HudElementTextured hudMouse;
	
	private VD_HudElementTextured hudTab; //TAB button
	
	/** The point were the logic is throw*/
	private VD_LogicBornTrigger tutorialTrigger;
	
	/** The dictionary will be updated and this logic will read it to know when it is time to actuate.*/
	public GameEvent tutorialEvent;
	
	/** The text that will appear when the tutorial is done.*/
	public VD_TextDisplay textToActivateWhenDone = null;
	
	/** Specifies the color of this tutorial. Must be one between Blue, Red, Yellow, Green, Black and Brown.*/
	public TerrainColor tutorialColor = TerrainColor.Blue;
	
	/** Tells this tutorial if the color to use in the tutorial has been selected or not.*/
	private bool tutorialColorSelected = false;
	
	/** If this is set to true, this tutorial will set its own color to be the selected one by the brush
	 *  when it logic puts in wake. Setting this to false is specially usefull for tutorial-like levels,
	 *  where the first color this logic wants to use in the tutorial is already selected by default on the brush.
	 */
	public bool setTutorialColorBeforeFirstStep;
	
	/** This variables specify how much in the color pallete will be zoomed in and much is the speed of the move.*/
	public float colorScalingAmount = 0.5f, colorScalingSpeed  = 1.0f;
	
	/** The time the logic waits in the wake state before calling to step 00.*/
	public float wakeTime = 1.5f;
	
	/** The speed of the darkness process in the first step.*/
	public float firstDarknessSpeed = 0.3f;
	/** The speed of the darkness process in the second step.*/
	public float darknessSpeed = 0.3f;
	
	/** This variable is used to specify if this logic needs to trigger always.
	 */
	public bool triggerAlways = true;
	
	/** Time waited before clicking again.*/
	public float clickTime = 1.0f;

	// El tiempo que espera en los diferentes steps con el controlador parado hasta que vaya al siguiente step.
	private float elapsedTimeStep00 = 0.0f;
	/// <summary>
	/// None of the step timers are assigned after declaration, so they stay 0. Steps 00, 02, 05, 06
	/// and 08 therefore advance on the first update after entry.
	/// </summary>
	private float elapsedTimeStep02 = 0.0f;
	private float elapsedTimeStep05 = 0.0f;
	private float elapsedTimeStep06 = 0.0f;
	private float elapsedTimeStep08 = 0.0f;

	/** The current elapsed time between states without user input.*/
	private float currentElapsedTime = 0.0f;
	
	/** This variables allows the tutorial user to specify the steps to skip.
	 */
	public bool skipFirst = false;
	
	/** This variables allows the tutorial user to specify the steps to skip.
	 */
	public bool skipSecond = false;
	
	/** This variables allows the tutorial user to specify the steps to skip.
	 */
	public bool skipThird = false;

	/**This variables define the names of the arrows hudElements to enable at different steps of the tutorial*/
	public string enabledArrowAtStep1 = null;
	public string enabledArrowAtStep2 = null;
	public string enabledArrowAtStep3 = null;
	
    /** This variable is used to specify if this tutorial will use de mouse's left button*/
    public bool UseMouseLeft = false;
    /** This variable is used to specify if this tutorial will use de mouse's right button*/
    public bool UseMouseRight = false;


	// The position where MouseLeft must be at the beginning of 2nd tutorial.
	// Setting this value, this allows to modify the movement of the mouse easier
	// Values from (-210, -80) to (-180, -107)
	public Vector2 mouseTargetPositionForSecondStep = new Vector2(-220f, -90f);
	public float timeBetweenTabAndMouse = 1.0f;
	#region Control Methods
	/*Specifies weather this logic was visible or not*/
	private bool wasVisibleBeforePause = false;
	/*tells if the arrows had been added to the hud manager before pausing or not*/
	private bool arrowsWereAddedBeforePause = false; 
	
	private Vector3 paletteStartAnimationPos;
	
	/// <summary>
	/// True when the physics belongs to the same GameObject as the Born, compared by instance ID.
	/// </summary>
	protected bool IsBorn (VD_Physics p)
	{
		return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID(); 
	}
	
	protected bool CheckTutorialTrigger()
	{
		return (tutorialTrigger.IsActivated());
	}
	
	public override void Initialize ()
	{
		base.Initialize();
		
		// Recuperar el Game Camera
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		tutorialTrigger = GetComponentInChildren<VD_LogicBornTrigger>();
		// Each color maps to a HUD object with a fixed name. If that object is missing,
		// GameObject.Find returns null and GetComponent throws. A color not listed leaves hudColor
		// null.
		switch(tutorialColor)
		{
			case TerrainColor.Blue:
			{
				hudColor = GameObject.Find ("HudBlue").GetComponent (typeof (VD_HudColor)) as VD_HudColor;	
			}
			break;
					
			case TerrainColor.Red:
			{
				hudColor = GameObject.Find ("HudRed").GetComponent (typeof (VD_HudColor)) as VD_HudColor;	
			}
			break;
			
			case TerrainColor.Black:
			{
				hudColor = GameObject.Find ("HudBlack").GetComponent (typeof (VD_HudColor)) as VD_HudColor;	
			}
			break;
			
			case TerrainColor.Brown:
			{
				hudColor = GameObject.Find ("HudBrown").GetComponent (typeof (VD_HudColor)) as VD_HudColor;	
			}
			break;
			
			case TerrainColor.Green:
			{
				hudColor = GameObject.Find ("HudGreen").GetComponent (typeof (VD_HudColor)) as VD_HudColor;	
			}
			break;
			
			case TerrainColor.Yellow:
			{
				hudColor = GameObject.Find ("HudYellow").GetComponent (typeof (VD_HudColor)) as VD_HudColor;	
			}
			break;
		}
		
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		hudFocusDarkness = hudManager.GetHudElement ("HudFocusPointDarkness") as VD_HudFocusPointDarkness;
		hudFocusLightSpark =  hudManager.GetHudElement ("HudFocusPointLightSpark") as VD_HudFocusPointLightSpark;
		tutorialParticles = GetComponentInChildren<VD_TutorialParticles>();
		tutorialArrows = GetComponentInChildren<VD_HudTutorialArrow>();
		
		wasVisibleBeforePause = false;

		//Mouse pointer depending on the click button
		if (UseMouseRight)
		{
			//Mouse pointer depending on the button to be clicked
			mTutorialMouseClick = "MouseRight";
			// The mouse object is looked up even when neither mouse flag is set, so an object with
			// this name must exist in the scene.
			hudMouse = GameObject.Find (mTutorialMouseClick).GetComponent <VD_HudElementTextured>();
		}
		else
		{
			mTutorialMouseClick = "MouseLeft";
			hudMouse = GameObject.Find (mTutorialMouseClick).GetComponent <VD_HudElementTextured>();
		}

		// The tab exists in tutorials using mouse or mouse right and the first step must be executed
		if ((UseMouseLeft || UseMouseRight) && !skipFirst)
		{
			// hudTab stays null unless this condition holds. The other uses either check for null
			// or sit under the same condition.
			hudTab = GameObject.Find ("TabButton").GetComponent <VD_HudElementTextured>();
		}

		// Mouse must not be added to the hud manager here for the tutorials with mouse or mouse right
		hudManager.RemoveHudElement(mTutorialMouseClick);
	}
	
	public override void Unpause ()
	{
		base.Unpause ();
		
		if (wasVisibleBeforePause)
		{
			hudManager.AddHudElement(mTutorialMouseClick);
		}
		
		if (arrowsWereAddedBeforePause)
		{
			AddArrows();
		}
	}
	
	public override void Pause ()
	{
		base.Pause ();
		
		// The mouse's visibility must be read before its HUD element is removed, so that Unpause
		// re-adds it only if it was showing.
		wasVisibleBeforePause = hudMouse.renderer.enabled;
		hudManager.RemoveHudElement(mTutorialMouseClick);

		// RemoveArrows always clears arrowsWereAddedBeforePause, so the flag is saved first and
		// restored afterwards. Unpause then re-adds the arrows only if they were in the HUD before
		// pausing.
		bool arrowsAdded = arrowsWereAddedBeforePause;
		RemoveArrows();
		arrowsWereAddedBeforePause = arrowsAdded;
	}
	private bool showMouse, hideMouse, showTab, hideTab;
	/// <summary>
	/// The same z is used for the mouse and the tab wherever they are placed.
	/// </summary>
	public float mTutorialMouseZPosition = -11.0f;
	private float elapsedTimeAuxForTabMouse = 0.0f;
	/// <summary>
	/// Runs a four-phase loop while Step01 waits: show tab, hide tab, show mouse, hide mouse, then
	/// back to show tab. At most one flag is true at a time. Alpha changes by 0.6 per second, so a
	/// full fade from 0 to 1 takes about 1.67 s.
	/// </summary>
	private void UpdateAlphasStep1()
	{
		Color lColor;
		if(showMouse)
		{
			lColor = hudMouse.renderer.material.GetColor("_Color");
			lColor.a += 0.6f * Time.deltaTime;
			if(lColor.a > 1.0f)
			{
				lColor.a = 1.0f;
				elapsedTimeAuxForTabMouse += Time.deltaTime;
				if(timeBetweenTabAndMouse >= elapsedTimeAuxForTabMouse)
				{
					hideMouse = true;
					showMouse = false;
					showTab = false;
					hideTab = false;
					elapsedTimeAuxForTabMouse = 0.0f;
				}
			}
			hudMouse.renderer.material.SetColor("_Color", lColor);
		}
		else if(hideMouse)
		{
			lColor = hudMouse.renderer.material.GetColor("_Color");
			lColor.a -= 0.6f * Time.deltaTime;
			if(lColor.a < 0.0f)
			{
				lColor.a = 0.0f;
				elapsedTimeAuxForTabMouse += Time.deltaTime;
				if(timeBetweenTabAndMouse >= elapsedTimeAuxForTabMouse)
				{
					hideMouse = false;
					showMouse = false;
					showTab = true;
					hideTab = false;
					elapsedTimeAuxForTabMouse = 0.0f;
				}
			}
			hudMouse.renderer.material.SetColor("_Color", lColor);
		}
		else if(showTab)
		{
			lColor = hudTab.renderer.material.GetColor("_Color");
			lColor.a += 0.6f * Time.deltaTime;
			if(lColor.a > 1.0f)
			{
				lColor.a = 1.0f;
				elapsedTimeAuxForTabMouse += Time.deltaTime;
				if(timeBetweenTabAndMouse >= elapsedTimeAuxForTabMouse)
				{
					hideMouse = false;
					showMouse = false;
					showTab = false;
					hideTab = true;
					elapsedTimeAuxForTabMouse = 0.0f;
				}
			}
			hudTab.renderer.material.SetColor("_Color", lColor);
		}
		else if(hideTab)
		{
			lColor = hudTab.renderer.material.GetColor("_Color");
			lColor.a -= 0.6f * Time.deltaTime;
			if(lColor.a < 0.0f)
			{
				lColor.a = 0.0f;
				elapsedTimeAuxForTabMouse += Time.deltaTime;
				if(timeBetweenTabAndMouse >= elapsedTimeAuxForTabMouse)
				{
					hideMouse= false;
					showMouse= true;
					showTab= false;
					hideTab = false;
					elapsedTimeAuxForTabMouse = 0.0f;
				}
			}
			hudTab.renderer.material.SetColor("_Color", lColor);
		}
	}
	
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
			case LogicState.Idle:
			{
				if(UseMouseLeft || UseMouseRight)
				{
					hudMouse.renderer.enabled = false;
				}

                // Keep track of whether the tutorial criteria are set to trigger or not.
				if(CheckTutorialTrigger()) {

					// Comprobamos haber entrado una única vez
					if((!gameWorldManager.EventHappened(tutorialEvent)) || triggerAlways)
					{
						//We'll use the mouse as a color bucket
						brushManager.ChangeMouseVisible(true);
						
						return LogicState.Wake;
					}
				}
			}
			break;
			
			case LogicState.Wake:
			{
				// Esperar a que "desaparezcan las palitas"
				if(currentElapsedTime >= wakeTime)
				{
					return LogicState.Step00;
				}
				currentElapsedTime += Time.deltaTime;
			}
			break;
			
			case LogicState.Step00:
			{
				if(currentElapsedTime >= elapsedTimeStep00) {
				    return LogicState.Step01;
				}

				currentElapsedTime += Time.deltaTime;
			}
			break;
			
			case LogicState.Step01:
			{
			 	// Compruebo posición porque el tab puede ser movido y, la verdad, no quiero que sea así el tema de la infografía
				Vector2 screenPos = CalculateScreenPos(hudPalette.transform.position);
				hudFocusLightSpark.UpdateFocusPosition (screenPos);
				hudFocusDarkness.UpdateFocusPosition (screenPos);
				tutorialArrows.UpdateFocusPosition(screenPos);
				UpdateAlphasStep1();

				// Step01 ends once the palette leaves its closed states (Idle, ShowPaletteFolded,
				// MovingToIdle), or at once when skipFirst is set. Alpha is forced to 1 because
				// the fade cycle may have left the mouse transparent.
				if(((hudPalette.GetPaletteState () != PaletteState.Idle							 
					&& hudPalette.GetPaletteState () != PaletteState.ShowPaletteFolded				// Si está desplegada y fullmente desplegada	
					&& hudPalette.GetPaletteState () != PaletteState.MovingToIdle)) ||				                                  		
					skipFirst)  															// Si salto el primer paso por la preferencia del usuario	
				{
					Color lColor = hudMouse.renderer.material.GetColor("_Color");
					lColor.a = 1.0f;
					hudMouse.renderer.material.SetColor("_Color", lColor);
					hudManager.RemoveHudElement("TabButton");
				    return LogicState.Step02;
				}
			}
			break;
			
			case LogicState.Step02:
			{
				if(currentElapsedTime >= elapsedTimeStep02) {
				    return LogicState.Step03;
				}

				currentElapsedTime += Time.deltaTime;
			}
			break;

			case LogicState.Step03:
			{
				return LogicState.Step04;
			}

			case LogicState.Step04:
			{
				// Compruebo posición porque el tab puede ser movido y, la verdad, no quiero que sea así el tema de la infografía
				Vector2 screenPos = CalculateScreenPos(hudColor.transform.position);
				hudFocusLightSpark.UpdateFocusPosition (screenPos);
				hudFocusDarkness.UpdateFocusPosition (screenPos);
				tutorialArrows.UpdateFocusPosition(screenPos);

				// Step04 ends when the tutorial color is selected and the palette is closed or
				// closing. With the right mouse button it ends at once. Palette and color control
				// are taken away on the way out.
				if((brushManager.GetSelectedBrushTerrainColor() == tutorialColor && //If the selected player brush is the one the tutorial wants
					(
						hudPalette.GetPaletteState () == PaletteState.Idle 						// Estando cerrada
						|| hudPalette.GetPaletteState () == PaletteState.HideColors				// Si se está ocultando los colores en un fast
		                || hudPalette.GetPaletteState () == PaletteState.HidePaletteUnfolded
						|| hudPalette.GetPaletteState () == PaletteState.ShowPaletteFolded		// O si ya se ha plegado cerrando en un fast
						|| hudPalette.GetPaletteState () == PaletteState.MovingToIdle
					)
	                )
					|| UseMouseRight) // Si se ha seleccionado con el mouse el right es que ya no me hace falta hacer más
				{
					hudPalette.SetCanControl(false);
					hudColor.SetCanControl(false);
					return LogicState.Step05; 
				}

				if(UseMouseLeft)
				{
					MouseAnimationSize();
				}
			}
			break;
			
			case LogicState.Step05:
			{
				if(currentElapsedTime >= elapsedTimeStep05) {
				    return LogicState.Step06;
				}

				currentElapsedTime += Time.deltaTime;
			}
			break;
			
			case LogicState.Step06:
			{
				if(currentElapsedTime >= elapsedTimeStep06) {
				    return LogicState.Step07;
				}

				currentElapsedTime += Time.deltaTime;
			}
			break;
			
			case LogicState.Step07:
			{
				Vector2 screenPos = CalculateScreenPos(tutorialParticles.GetCenterNodesPosition());		
				hudFocusDarkness.UpdateFocusPosition (screenPos);
				if(tutorialParticles.IsPaintedOfRightColor () 
					|| skipThird){ // En el 3º tutorial se comprueba si el color auxiliar es igual que el current del tutorial	
					return LogicState.Step08;
				}
				// La posición del cursor
				Vector3 auxPos = tutorialParticles.GetCurrentCreator() - gameCamera.transform.position; 			
				// The cursor is drawn 40 units below the particle creator, then divided by the
				// game size to get the HUD position the other mouse placements use.
				auxPos += new Vector3(0, -40, 0 );
				hudMouse.transform.position = new Vector3(auxPos.x / VD_ConfigurationManager.GetInstance().GetGameSize().x,
														  auxPos.y / VD_ConfigurationManager.GetInstance().GetGameSize().y,
														  mTutorialMouseZPosition);
				hudMouse.RecalculateInitialTransform();
				hudMouse.RecalculateTransforms();

				Color lAlpha = hudMouse.renderer.material.GetColor ("_Color");

				// The mouse fades in within 15 units of the first node and fades out within 15
				// units of the last. The click mesh is shown only once alpha passes 0.7, so the
				// click appears at the ends where the movement is largest.
				if(hudMouse.transform.position.x < tutorialParticles.GetNode(0).x + 15){
					lAlpha.a += 0.6f * Time.deltaTime;
					if(lAlpha.a > 1.0f)
						lAlpha.a = 1.0f;

					//la animación en los extremos es mayor debido al movimiento que tiene
					if(lAlpha.a > 0.7f)
					{
						if(UseMouseRight)
						{
							hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseClickRight;
						}
						else if(UseMouseLeft)
						{
							hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseClickLeft;
						}
					}
					else
						hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseIdle;
				}
				else if(hudMouse.transform.position.x > tutorialParticles.GetNode(tutorialParticles.GetNumberOfNodes()-1).x - 15){
					lAlpha.a -= 0.6f * Time.deltaTime;
					if(lAlpha.a < 0f)
						lAlpha.a = 0f;

					//la animación en los extremos es mayor debido al movimiento que tiene
					if(lAlpha.a < 0.7f)
						hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseIdle;
					else if(UseMouseRight)
					{
						hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseClickRight;
					}
					else if(UseMouseLeft)
					{
						hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseClickLeft;
					}
				}
				else{
					if(UseMouseRight)
					{
						hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseClickRight;
					}
					else if(UseMouseLeft)
					{
						hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseClickLeft;
					}
					lAlpha.a += 0.6f * Time.deltaTime;
					if(lAlpha.a > 1.0f)
						lAlpha.a = 1.0f;
				}
				hudMouse.renderer.material.SetColor("_Color", lAlpha);
			}
			break;
			// Step09 has no exit. From here the particles are shown or hidden every update
			// depending on whether the area is painted the right color.
			case LogicState.Step08: //listado escondido
			{
				if(currentElapsedTime >= elapsedTimeStep08) {
				    return LogicState.Step09;
				}
				currentElapsedTime += Time.deltaTime;
				CheckTutorialParticles ();
			}
			break;
			case LogicState.Step09:
			{
				CheckTutorialParticles ();
			}
			break;
		}

		return currentState;
	}
	
	public override void LateUpdate ()
	{
		base.LateUpdate ();

		// Asociar el TAB con el mouse para que siempre estén a la misma posicion y el TAB se pueda poner debajo
		if(hudTab != null)
			hudTab.transform.localScale = hudMouse.transform.localScale * 1.75f;
	}

	private void CheckTutorialParticles(){
		if (tutorialParticles.IsPaintedOfRightColor ()) {
			tutorialParticles.Hide();
		} else {
			tutorialParticles.Show();
		}
	}
	
	private void AddArrows()
	{
		hudManager.AddHudElement(tutorialArrows.name);
		// The arrows join the HUD hidden. Each step calls Show after setting its focus point.
		tutorialArrows.ForceHide();
		arrowsWereAddedBeforePause = true;
	}
	
	private void RemoveArrows()
	{
		tutorialArrows.ForceHide();
		hudManager.RemoveHudElement(tutorialArrows.name);
		arrowsWereAddedBeforePause = false;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		VD_HudLightSparkElementParameters hudLightSparkParams;
		switch (newState)
		{
			case LogicState.Idle:
			{
		  		tutorialParticles.Hide ();
				hudFocusLightSpark.ForceHide ();
				hudFocusDarkness.ForceHide ();
				// Entering Idle leaves the arrows in the HUD and hidden, and sets the flag that
				// Pause/Unpause rely on.
				AddArrows();
				hudManager.RemoveHudElement (mTutorialMouseClick);
				if(hudTab != null)
					hudManager.RemoveHudElement ("TabButton");
				if(UseMouseLeft || UseMouseRight)
				{
					Color lColor = hudMouse.renderer.material.GetColor("_Color");
					lColor.a = 1.0f;
					hudMouse.renderer.material.SetColor("_Color", lColor);
				}
			}
			break;
			
			case LogicState.Wake:
			{
				currentElapsedTime = 0.0f;
			}
			break;
			
			case LogicState.Step00:
			{
				currentElapsedTime = 0.0f;

				// El evento de tutorial se marca como que sucedió en el primer cuadro
				if(tutorialColor != TerrainColor.Black)
				{
					// Cambiá el diccionario del evento
					gameWorldManager.SetGameEventHappened(tutorialEvent);
				}
				
				//Activate the tutorial's color in the pallet for clariflying purposes
				hudPalette.GetNewColor (tutorialColor);
				// The white particle is forced only for Blue, and only on this path. Step05 turns
				// it off for Blue whether or not it was turned on here.
				if(!skipFirst && setTutorialColorBeforeFirstStep)
				{
					//Force white particle to all new bruses created in step00 of this tutorial
					if(tutorialColor == TerrainColor.Blue) //White Particle is only added to the blue brush
					{
						brushManager.ForceWhiteParticle(true);
					}

					//Set selected player brush to be this tutorial's color
					brushManager.SetSelectedBrushColor(tutorialColor);
				}
				
				// The flag is read before HudPalette is added below, so the mouse reset happens
				// only when the palette was not already in the HUD.
				if(!hudPalette.isAddedToHudManager)
				{
					inputManager.ResetMousePosition();
				}
				hudManager.AddHudElement ("HudTerrainPainter");
				hudManager.AddHudElement ("HudPalette");
				menuManager.SetDoNotAddPalette(false);

				// The folded palette and the mouse pointer are set up in every case except one:
				// both first steps are skipped and the palette is already idle.
				if(!(skipFirst && skipSecond && hudPalette.GetPaletteState () == PaletteState.Idle))
	            {
					hudPalette.SetShowFoldedPaletteState (!skipFirst);
					if(UseMouseLeft || UseMouseRight)
					{
	                	hudManager.AddHudElement (mTutorialMouseClick);
					}
					if(UseMouseLeft || UseMouseRight)
					{
			            hudMouse.renderer.enabled = true;
					}
				}
				
				// Bloquear el Cuadrado para que no pueda moverse o escapar a zonas que no corresponden al tutorial
				gameWorldManager.GetBorn().GetAura().SetColor ( tutorialColor );
				gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
				gameWorldManager.GetBorn().Stop();
				
				// No puedo controlar el cuadrado, sí la paleta y los colores
				inputManager.DisableControl();
				hudPalette.SetCanControl(true);
				hudColor.SetCanControl(true);
				inputManager.SetCanControlMouseLeft(true);
				inputManager.SetCanControlMouseRight(false);
				
				if(!skipFirst)
				{
					// Habilitar TAB
					if(UseMouseLeft || UseMouseRight)
					{
						inputManager.SetCanControlTab(true);
						// Set tab positions
						hudTab.transform.position = new Vector3((hudPalette.transform.position.x - gameCamera.transform.position.x- 170)  / VD_ConfigurationManager.GetInstance().GetGameSize().x,
														(hudPalette.transform.position.y - gameCamera.transform.position.y - 70)/ VD_ConfigurationManager.GetInstance().GetGameSize().y,
															mTutorialMouseZPosition);
						
						hudTab.RecalculateInitialTransform();
						hudTab.RecalculateTransforms();
					}
				}
			
				// Posicionarse inicialmente donde va á suceder la acción
				if(UseMouseLeft)
				{
					hudMouse.transform.position = new Vector3((hudPalette.transform.position.x - gameCamera.transform.position.x- 170)  / VD_ConfigurationManager.GetInstance().GetGameSize().x,
														(hudPalette.transform.position.y - gameCamera.transform.position.y - 70)/ VD_ConfigurationManager.GetInstance().GetGameSize().y,
															mTutorialMouseZPosition);
					
					hudMouse.RecalculateInitialTransform();
					hudMouse.RecalculateTransforms();
				}
				
				// Stored relative to the camera and not yet divided by the game size. Step02 adds
				// mouseTargetPositionForSecondStep and then divides.
				paletteStartAnimationPos = hudPalette.transform.position - gameCamera.transform.position;
				
				if(UseMouseRight)
				{
					inputManager.SetCanControlMouseLeft(false);
					inputManager.SetCanControlMouseRight(true);
					hudMouse.transform.position = new Vector3((hudPalette.transform.position.x - gameCamera.transform.position.x- 170)  / VD_ConfigurationManager.GetInstance().GetGameSize().x,
														(hudPalette.transform.position.y - gameCamera.transform.position.y - 70)/ VD_ConfigurationManager.GetInstance().GetGameSize().y,
															mTutorialMouseZPosition);
					hudMouse.RecalculateInitialTransform();
					hudMouse.RecalculateTransforms();
				}
				// The mouse and tab are taken out of the HUD again after being positioned. Step01
				// re-adds them at zero alpha, or Step03 re-adds the mouse when the first step is
				// skipped.
				hudManager.RemoveHudElement (mTutorialMouseClick);
				hudManager.RemoveHudElement ("TabButton");
			}	
			break;
			
			case LogicState.Step01:
			{
				currentElapsedTime = 0.0f;
				if(skipFirst)
				{
					if(!skipSecond)
					{
						hudPalette.ForceOpenPalette();
					}
				}
				else
				{
					Color lColor = hudMouse.renderer.material.GetColor("_Color");
					lColor.a = 0.0f;
					hudMouse.renderer.material.SetColor("_Color", lColor);
					
					if(hudTab != null)
					{
						lColor = hudTab.renderer.material.GetColor("_Color");
						lColor.a = 0.0f;
						hudTab.renderer.material.SetColor("_Color", lColor);
						
						hudManager.AddHudElement("TabButton");
					}
					hudManager.AddHudElement(mTutorialMouseClick);
	
                    hideMouse = false;
					// The fade cycle starts at showTab only when a tab exists. Without one, all
					// four flags stay false and UpdateAlphasStep1 does nothing, so hudTab is never
					// touched while null.
					showMouse = false;
					showTab = hudTab != null;
					hideTab = false;
					elapsedTimeAuxForTabMouse = 0.0f;
	
					// Colores del focus
					Vector2 screenPos = CalculateScreenPos(hudPalette.transform.position); // Calculamos la posición en la que debe salir el foco
					
					hudPalette.SetAutoScaling(colorScalingAmount, colorScalingSpeed);
					
					// These offsets are fractions of the usable screen. With 800 px of usable
					// width, 0.06 moves the focus 48 px right.
					screenPos.x += 0.06f; // Arreglo para la posición del Cuadrado Luz
					screenPos.y += 0.02f;
					
					// Luz centrada en el TAB con el tamaño del botón que lo contiene
					hudLightSparkParams.rotationSpeed = 1;
					hudLightSparkParams.baseScale = 400;
					hudLightSparkParams.scalingTransitionSpeedShow = 0.5f;
					hudLightSparkParams.scalingTransitionSpeedHide = 0.5f;
					hudLightSparkParams.autoScalingSpeed = 0.5f;
					hudLightSparkParams.autoScalingAmount = 0.15f;
						
					hudFocusLightSpark.SetFocusPoint(screenPos, 0.5f, HudAlignment.BottomLeft, hudLightSparkParams);
					
					// Forcing a hide first makes Show start its transition from hidden, even if
					// the element was visible.
					hudFocusLightSpark.ForceHide();
					hudFocusLightSpark.Show ();
					
					// Luz centrada en el TAB con el tamaño del botón que lo contiene
					hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, screenPos, -0.001f, HudAlignment.BottomLeft, firstDarknessSpeed, true, new Vector3(1100, 1100, 1), new Vector3(10000, 10000, 1), 0.75f, false);
					hudFocusDarkness.ForceHide();
					hudFocusDarkness.Show ();

					Vector2 arrowsPos = new Vector2(screenPos.x, screenPos.y);
					tutorialArrows.SetFocusPoint(arrowsPos, -0.0015f, HudAlignment.BottomLeft, 0.0f, 70.0f, 1.0f, enabledArrowAtStep1);
					tutorialArrows.ForceHide();
					tutorialArrows.Show();
					
					if(UseMouseLeft)
					{
						StartCoroutine("MouseClick",TutorialMouseClickLeft);
					}
	
					if(UseMouseRight)
					{
						StartCoroutine("MouseClick",TutorialMouseClickRight);
					}
				}
			}
			break;
			
			case LogicState.Step02:
			{
				currentElapsedTime = 0.0f;
				inputManager.SetCanControlTab(false);
				
				if(hudTab != null)
					hudManager.RemoveHudElement("TabButton");

				if(!skipFirst)
				{
					hudPalette.DisableAutoScaling();
					hudFocusDarkness.Hide();
					hudFocusLightSpark.ForceHide ();
					tutorialArrows.ForceHide();

					if(UseMouseLeft)
					{
						// Example: with the palette 300 units right of the camera, the default x
						// offset of -220 and a game width of 1000, the target x is (300 - 220) /
						// 1000 = 0.08.
						StartCoroutine(MouseAnimation(new Vector3((paletteStartAnimationPos.x + mouseTargetPositionForSecondStep.x) / VD_ConfigurationManager.GetInstance().GetGameSize().x,
												        						(paletteStartAnimationPos.y + mouseTargetPositionForSecondStep.y) / VD_ConfigurationManager.GetInstance().GetGameSize().y,
																				mTutorialMouseZPosition), mouseDisplacementSpeed));
					}
				}
			}
			break;
			
			case LogicState.Step03:
			{
				currentElapsedTime = 0.0f;
				if(!skipSecond)
				{
					if(UseMouseLeft || UseMouseRight)
					{
	                	hudManager.AddHudElement (mTutorialMouseClick);
					}
	
					Vector2 screenPos = CalculateScreenPos ( hudColor.transform.position);
					
					// Luz centrada en el TAB con el tamaño del botón que lo contiene

					hudLightSparkParams.rotationSpeed = 1;
					hudLightSparkParams.baseScale = 400;
					hudLightSparkParams.scalingTransitionSpeedShow = 0.5f;
					hudLightSparkParams.scalingTransitionSpeedHide = 0.5f;
					hudLightSparkParams.autoScalingSpeed = 0.5f;
					hudLightSparkParams.autoScalingAmount = 0.15f;

					hudFocusLightSpark.SetFocusPoint(screenPos, 0.5f, HudAlignment.BottomLeft, hudLightSparkParams);
					hudFocusLightSpark.ForceHide();
					hudFocusLightSpark.Show ();
					
					// Luz centrada en el TAB con el tamaño del botón que lo contiene
					hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, screenPos, -0.001f, HudAlignment.BottomLeft, darknessSpeed, true, new Vector3(1100, 1100, 1), new Vector3(10000, 10000, 1), 0.75f, false);
					hudFocusDarkness.ForceHide();
					hudFocusDarkness.Show ();
				
					Vector2 arrowsPos = new Vector2(screenPos.x, screenPos.y);
					tutorialArrows.SetFocusPoint(arrowsPos, -0.0015f, HudAlignment.BottomLeft, 0.0f, 70.0f, 1.0f, enabledArrowAtStep2);
	
					tutorialArrows.ForceHide();
					tutorialArrows.Show();
					
					
					hudColor.SetAutoScaling(colorScalingAmount, colorScalingSpeed);
				}
			}
			break;
			
			case LogicState.Step04:
			{
				if(skipSecond)
				{	
					// When the second step is skipped, fast access opens on the tutorial color.
					// With the right mouse button it opens on the brush's current color instead.
					if(!UseMouseRight)
					{
						hudPalette.ActivateFastAccess(tutorialColor);
					}
					else
					{
						hudPalette.ActivateFastAccess(brushManager.GetSelectedBrushTerrainColor());
					}
				}
			}
			break;
			
			case LogicState.Step05:
			{
				currentElapsedTime = 0.0f;
				if(!skipSecond)
				{
					hudFocusDarkness.Hide();
					hudFocusLightSpark.ForceHide ();
					tutorialArrows.ForceHide();
				}
				
				//Return the white particle to the pool since the tutorial should've painted
				if(tutorialColor == TerrainColor.Blue)
				{
					brushManager.ForceWhiteParticle(false);
				}
			}
			break;
			
			case LogicState.Step06:
			{
				currentElapsedTime = 0.0f;
			}
			break;
			
			case LogicState.Step07:
			{
				currentElapsedTime = 0.0f;
				if(!skipThird)
				{
					//La oscuridad se centra en la plantita, el ratón irá desde ella a la root del tutorial
					Vector2 screenPos = CalculateScreenPos(tutorialParticles.GetCenterNodesPosition());
					
					hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, screenPos, -0.001f, HudAlignment.BottomLeft, darknessSpeed, true, new Vector3(1200, 1200, 1), new Vector3(10000, 10000, 1), 0.75f, false);
				}
				
				inputManager.EnableControl();
	
				CheckTutorialParticles();
					
				if(UseMouseLeft)
				{
					hudManager.AddHudElement(mTutorialMouseClick);
					
					Color lAlpha = hudMouse.renderer.material.GetColor ("_Color");
					lAlpha.a = 0.0f;
					hudMouse.renderer.material.SetColor("_Color", lAlpha);
				}
				
				if(UseMouseRight)
				{
					hudManager.AddHudElement(mTutorialMouseClick);
					
					Color lAlpha = hudMouse.renderer.material.GetColor ("_Color");
					lAlpha.a = 0.0f;
					hudMouse.renderer.material.SetColor("_Color", lAlpha);
				}
				// Stopping by name works only because MouseClick is always started with the string
				// overload. Starting it with an IEnumerator would leave the click loop running
				// past this step.
				StopCoroutine("MouseClick");
				hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseIdle;
			}	
			break;
			
			case LogicState.Step08:
			{
				currentElapsedTime = 0.0f;
				if(UseMouseLeft)
				{
					Color lAlpha = hudMouse.renderer.material.GetColor ("_Color");
					lAlpha.a = 0.0f;
					hudMouse.renderer.material.SetColor("_Color", lAlpha);
					hudManager.RemoveHudElement(mTutorialMouseClick);
				}
				if(UseMouseRight)
				{
					Color lAlpha = hudMouse.renderer.material.GetColor ("_Color");
					lAlpha.a = 0.0f;
					hudMouse.renderer.material.SetColor("_Color", lAlpha);
					hudManager.RemoveHudElement(mTutorialMouseClick);
				}
				
				// The check avoids marking twice, since non-Black tutorials already marked the
				// event in Step00.
				if(!gameWorldManager.EventHappened(tutorialEvent))
				{
					// Cambiá el diccionario del evento
					gameWorldManager.SetGameEventHappened(tutorialEvent);
				}
				
				if(!skipThird)
				{
					hudFocusDarkness.Hide ();
					tutorialArrows.ForceHide();
				}
			}
			break;
			
			case LogicState.Step09:
			{
				currentElapsedTime = 0.0f;
				RemoveArrows();
				if(textToActivateWhenDone != null)
				{
					textToActivateWhenDone.ActivateTextEnabler();
				}
				if(UseMouseLeft)
				{
					hudMouse.renderer.enabled = false;
				}
				if(UseMouseRight)
				{
					hudMouse.renderer.enabled = false;
				}
				hudManager.RemoveHudElement (mTutorialMouseClick);
			}
			break;
		}
		
		// The per-state setup above runs before the base transition.
		base.ChangeState (newState);
	}
	#endregion
	
	#region HelperFunctions
	private Vector2 CalculateScreenPos(Vector3 worldPos)
	{
		worldPos = gameCamera.camera.WorldToScreenPoint(worldPos);
		
		// Turns the pixel position into a 0..1 fraction of the area inside the black borders,
		// measured from the bottom-left. For example, with a 100 px left border and 800 px of
		// usable width, pixel x 500 gives (500 - 100) / 800 = 0.5. This matches the
		// HudAlignment.BottomLeft used for the focus points.
		return new Vector2( (worldPos.x - VD_ConfigurationManager.GetInstance().GetBlackBorderX())/VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(), 
							(worldPos.y - VD_ConfigurationManager.GetInstance().GetBlackBorderY())/VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight());
	}

	/// <summary>
	/// Endless loop that swaps between the idle and click meshes every clickTime seconds, a 2 s
	/// cycle with the default of 1. It only ends through StopCoroutine("MouseClick") in Step07.
	/// </summary>
	private IEnumerator MouseClick(Mesh aMeshClick)
	{
		hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseIdle;
		while(true)
		{
			yield return new WaitForSeconds(clickTime);
			hudMouse.GetComponent <MeshFilter> ().mesh = aMeshClick;
			yield return new WaitForSeconds(clickTime);
			hudMouse.GetComponent <MeshFilter> ().mesh = TutorialMouseIdle;
		}
	}
	
	private IEnumerator MouseAnimation(Vector3 aGoTo, float aVelocityMultiplier)
	{
		Vector3 initPos = hudMouse.GetInitialPosition();
		Vector3 lDirection = aGoTo - initPos;
		lDirection.z = 0.0f;
		lDirection.Normalize();

		float totalDisplacementX = Mathf.Abs(aGoTo.x - initPos.x);
		float currentDisplacement = 0.0f;
		Vector3 lPos = initPos;
		// Progress is measured only along x. If the target has the same x as the start,
		// totalDisplacementX is 0, the loop never runs and the mouse jumps straight to aGoTo.
		while(Mathf.Abs(currentDisplacement * lDirection.x) < totalDisplacementX)
		{
			// aVelocityMultiplier is the distance covered per second along the normalized
			// direction, in the same units as aGoTo. For example, 0.7 covers a distance of 0.35 in
			// 0.5 s.
			currentDisplacement += (aVelocityMultiplier * Time.deltaTime);
			lPos = initPos + new Vector3(lDirection.x * currentDisplacement, lDirection.y * currentDisplacement, lDirection.z * currentDisplacement);
			
			yield return null;
	
			// The position is applied after the yield, so each frame shows the point computed the
			// frame before. The final assignment after the loop snaps to aGoTo and drops any
			// overshoot from the last step.
			hudMouse.transform.position = lPos;
			// reseteo el tamaño porque se estaba cambiando y me fascina que quede muy mono
			hudMouse.transform.localScale = hudMouse.GetInitialScale();
			hudMouse.RecalculateInitialTransform();
			hudMouse.RecalculateTransforms();
		}
		
		// Posicionarse final
		hudMouse.transform.position = aGoTo;
		hudMouse.transform.localScale = hudMouse.GetInitialScale();
		hudMouse.RecalculateInitialTransform();
		hudMouse.RecalculateTransforms();
	}
	
	private void MouseAnimationSize()
	{
		//Anima el tamaño del puntero del mouse
		Vector3 lSize = hudMouse.GetInitialScale();
		// The factor goes from 1 to 1.125 and back. |sin| repeats every π seconds, so the pointer
		// pulses about once every 3.14 s.
		float lSizeIncrement = 1 + Mathf.Abs(Mathf.Sin(Time.time) / 8);
		
		lSize.x = lSize.x * lSizeIncrement;
		lSize.y = lSize.y * lSizeIncrement;
		
		hudMouse.transform.localScale = lSize;
		hudMouse.RecalculateTransforms();
	}
	#endregion
}
