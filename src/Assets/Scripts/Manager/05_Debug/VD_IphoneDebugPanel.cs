/*
 * Draws an on-screen debug readout into the attached GUIText, with frame rate, terrain info from
 * the physics manager and the current touches, over a HUD background element. Initialize registers
 * the background and starts hidden. SetVisible switches the text and background together. Update
 * rebuilds the whole text each frame while the panel is visible.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class VD_IphoneDebugPanel : VD_Manager {
	
	public int numSamples = 20;
	
	// fps counters
	private double timeStart;
	private double fps;
	private double fpsMin;
	
	// touch input
	private int numTouch;
	private Vector2 inputPosition;
	
	// managers
	private VD_HudManager hudManager;
	private VD_PhysicsManager physicsManager;

	private bool isVisible;
	
	
	
	/**
	 * Initializes the object
	 */
	public override void Initialize () {
		base.Initialize();
		timeStart = Time.time;
		this.useGUILayout = false;
		// Starts at infinity so that the first measured FPS always becomes the minimum.
		fpsMin = double.PositiveInfinity;
		hudManager = UnityEngine.Object.FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager; 
		physicsManager = UnityEngine.Object.FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager; 
		
		hudManager.AddHudElement("DebugPanelBackground");
		
		this.SetVisible(false);
	}
  
	public void Reset()
	{
		hudManager.GetHudElement("DebugPanelBackground").renderer.enabled = false;
		hudManager.GetHudElement("DebugPanelBackground").ForceHide();
	}
	/**
	 * Set visibility
	 */
	public void SetVisible (bool visible) {
		this.isVisible = visible;
		this.guiText.enabled = isVisible;
		
		if(visible)
		{
			hudManager.GetHudElement("DebugPanelBackground").Show();
		}
		else
		{
			hudManager.GetHudElement("DebugPanelBackground").Hide();
		}
	}
	
	public bool IsVisible()
	{
		return this.isVisible;
	}
	
	/**
	 * Clear GUIText
	 */
	private void Clear () {
		this.guiText.text = string.Empty;
	}
    
	/**
	 * Print Separator
	 */
	private void PrintSeparator () {
	    this.guiText.text += "-----------------------------------------------------\n";
	}

	/**
	 * Update
	 */
	private void Update () {	
		// Nothing is drawn until canStartUpdating is set.
		if(!this.canStartUpdating)
			return;
		
		if(this.isVisible) {
			// Clearing first stops the appends below from piling up across frames.
			Clear();
			// fps
			UpdateFPSLabel();
			
			PrintSeparator();
			
			UpdateTerrainsInfo();
			
			PrintSeparator();
			
			UpdateInputInfo();
		}
	}

	private void UpdateTerrainsInfo()
	{
		this.guiText.text += this.physicsManager.GetTerrainInfo();
	}

	private void UpdateInputInfo()
	{
		// touch input
		int touchCount = Input.touchCount;
      	this.guiText.text += "TOUCH INPUT, "  + touchCount + " touches:\n";
       	for (int i = 0; i < touchCount; i++) {
         	Touch touch = Input.GetTouch(i);
          	// Touch positions are converted from screen pixels into HUD coordinates before
          	// printing, one line per finger id.
          	this.guiText.text += touch.fingerId + ": (" + this.hudManager.ScreenToHudClickX(touch.position.x) + "," + this.hudManager.ScreenToHudClickY(touch.position.y) + ")" + "\n";
       	}
	}

	private void UpdateFPSLabel()
	{
		// update fps
		if(Time.frameCount % this.numSamples == 0) {
		    this.fps = this.numSamples / (Time.time - this.timeStart);
		    if(this.fps < fpsMin)
				this.fpsMin = fps;
		    this.timeStart = Time.time;
		}
		this.guiText.text += this.fps + " FPS\n";
		this.guiText.text += "MINFPS: " + fpsMin + "\n";
		
		
	}

}
