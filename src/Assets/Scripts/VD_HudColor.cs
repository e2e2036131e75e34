/*
 * Drives one color ball on the HUD. SetTargetScale picks a new target size and a random delay, and
 * Update eases the uniform scale toward that target at the palette's grow speed once the delay has
 * passed. An optional pulse can be laid on top of the eased scale. The pulse moves a phase back
 * and forth between 0 and 1, and while it runs it sets the final localScale each frame. Initialize
 * must run before any scaling, since the palette is looked up there through the GameObject named
 * "HudPalette".
 */
using UnityEngine;

public class VD_HudColor : VD_HudElementTextured {
	
	public TerrainColor color;
	
	/// <summary>
	/// Random delay before easing starts; elapsedTime counts up toward it and is zeroed by each
	/// SetTargetScale.
	/// </summary>
	private float waitTime;
	float elapsedTime=0;
	
	private float targetScale=0;
	private float currentScale=0;
	/// <summary>
	/// Pulse phase: current moves toward target, and the target flips between 1 and 0 each time it
	/// is reached.
	/// </summary>
	private float targetAutoScalingScale=0;
	private float currentAutoScalingScale=0;
	
	private bool autoScaling = false;
	private float autoScalingFactor;
	private float autoScalingSpeed;
	
	private float scaleBeforeAutoScaling;
	
	private VD_BrushManager brushManager;
	
	protected VD_HudPalette hudPalette;
	
	
	public VD_HudColor() : base(){
	}
	
	public override void Initialize(){
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		hudPalette = GameObject.Find("HudPalette").GetComponent(typeof(VD_HudPalette)) as VD_HudPalette;
		base.Initialize();
	}
	
	/// <summary>
	/// The phase is reset only when the pulse turns on, so calling this while it runs changes
	/// factor and speed without restarting it.
	/// </summary>
	public void SetAutoScaling(float autoScalingFactor, float autoScalingSpeed){
		if(!autoScaling)
		{
			targetAutoScalingScale=1;
			currentAutoScalingScale=0;
		}
		autoScaling=true;
		this.autoScalingFactor = autoScalingFactor;
		this.autoScalingSpeed = autoScalingSpeed;
	}
	public void DisableAutoScaling(){
		// The transform keeps its last pulsed scale until the easing branch of UpdateScale writes
		// it again.
		autoScaling=false;
	}
	public void SetTargetScale(float scale){
		targetScale = scale;
		// Random.Range with floats can return both ends, so a zero wait is possible.
		waitTime = Random.Range(0, hudPalette.maxBallRandomWaitTime);
		elapsedTime = 0;
	}
	
	/// <summary>
	/// Skips the delay and easing, so HasFinishedChangingScale is true right away.
	/// </summary>
	public void ForceScale(float scale){
		this.transform.localScale=Vector3.one*scale;
		currentScale = scale;
		targetScale = scale;
	} 
	
	//Public methods
	public VD_BrushManager GetBrushManager (){
		return brushManager;
	}
	
	// Reset
	public override void Reset()
	{
		base.Reset();
		
		autoScaling = false;
		currentAutoScalingScale = 0;
		Disable();
		Hide();
	}
	
	public override void Enable() {
		Show();
		base.Enable();
	}
	
	public override void Disable() {
		Hide();
		base.Disable();
	}
	
	public override void Update() {
		if(isAddedToHudManager) UpdateScale();
		base.Update();
	}
	public bool HasFinishedChangingScale(){
		// Exact float equality holds because UpdateScale snaps currentScale to targetScale on
		// overshoot.
		return (currentScale==targetScale);
	}
	private void UpdateScale(){
		if(elapsedTime>waitTime)
		{
			if(currentScale < targetScale){
				// Example: grow speed 2 and deltaTime 0.1 give 0.2 per frame, so from 0 toward 0.5
				// the scale goes 0.2, 0.4, then 0.6 snapped to 0.5.
				currentScale += hudPalette.GetCurrentGrowSpeed() * Time.deltaTime;
				if(currentScale >= targetScale){
					currentScale=targetScale;		
				}
			}else if(currentScale > targetScale){
				currentScale -= hudPalette.GetCurrentGrowSpeed() * Time.deltaTime;
				if(currentScale <= targetScale){
					currentScale=targetScale;
				}
			}
			this.transform.localScale = Vector3.one * currentScale;
		}
		else{
			elapsedTime+=Time.deltaTime;
		}
		// When pulsing, this assignment replaces the scale written above in the same frame.
		if(autoScaling)
		{
			
			if(targetAutoScalingScale >= currentAutoScalingScale)
			{
				currentAutoScalingScale+= Time.deltaTime * autoScalingSpeed; 
				if(currentAutoScalingScale >= targetAutoScalingScale)
				{
					currentAutoScalingScale = 1;
					targetAutoScalingScale = 0;
				}
			}
			else if(targetAutoScalingScale <= currentAutoScalingScale)
			{
				currentAutoScalingScale-= Time.deltaTime * autoScalingSpeed; 
				if(currentAutoScalingScale <= targetAutoScalingScale)
				{
					currentAutoScalingScale = 0;
					targetAutoScalingScale = 1;
				}
			}
			// Example: normalScale 1, phase 0.5, currentScale 0.8 and factor 0.25 give 1 +
			// 0.5*0.8*0.25 = 1.1.
			this.transform.localScale = hudPalette.normalScale * Vector3.one + currentAutoScalingScale *Vector3.one * currentScale* autoScalingFactor;
		}
	}
}
