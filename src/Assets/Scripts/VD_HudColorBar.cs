/*
 * Shows a color bar that the base class hides by moving. It spins while the Black brush is
 * selected and can pulse its size. SetRotation picks one of three cases from the brush manager:
 * any other color holds the angle at zero, and Black spins unless paintings are being removed.
 * While paintings are being removed, a spin already under way finishes its turn and then stops.
 * Enable and Disable toggle the renderer together with the base state. Reset keeps the bar enabled
 * only if it was enabled and is still in the hud manager.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))] [RequireComponent (typeof (MeshRenderer))]
public class VD_HudColorBar : VD_HudHideByMoving {
	
	protected VD_BrushManager brushManager;
	protected VD_HudPalette hudPalette;
	
	public float rotationSpeed = 4.5f;
	
	/// <summary>
	/// Accumulated angle in radians, kept below 2π by the wrap checks.
	/// </summary>
	private float currentRotation = 0;
	private float targetAutoScalingScale=0;
	private float currentAutoScalingScale=0;
	
	private bool autoScaling = false;
	private float autoScalingFactor;
	private float autoScalingSpeed;
	
	private float scaleBeforeAutoScaling;
	
	public override void Initialize() {
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		Enable();
		base.Initialize();
	}
	
	/// <summary>
	/// The bar adopts a new mesh: dimensions and the HUD quad are rebuilt from it, and the relative
	/// position goes back to zero.
	/// </summary>
	public virtual void SetTextureMesh(Mesh textureMesh) {
		GetComponent<MeshFilter>().sharedMesh = textureMesh;
		meshDimensions = CalculateMeshDimensions();
		relativeElementPosition = Vector3.zero;
		RecalculateHudQuad();
	}
	
	public void ResetRotation() {
		currentRotation = 0;
		transform.RotateAround(new Vector3(0,0,1), currentRotation);
	}
	
	protected override void SetRotation() {
		base.SetRotation();
		// Any color except Black keeps the bar unrotated.
		if(brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black) {
			currentRotation = 0;
			transform.RotateAround(new Vector3(0,0,1), currentRotation);
		}
		else if(!brushManager.IsRemovingPaintings()) {
			// The wrap at 2π means rotationSpeed is in radians per second; at 4.5 one turn takes
			// about 1.4 s.
			currentRotation += Time.deltaTime * rotationSpeed;
			if(currentRotation >= 360*Mathf.Deg2Rad)
				currentRotation -= 360*Mathf.Deg2Rad;
			transform.RotateAround(new Vector3(0,0,1), currentRotation);
		}
		else if(currentRotation != 0) {
			currentRotation += Time.deltaTime * rotationSpeed;
			if(currentRotation >= 360*Mathf.Deg2Rad) {
				currentRotation = 0;
				transform.RotateAround(new Vector3(0,0,1), currentRotation);
			}
			transform.RotateAround(new Vector3(0,0,1), currentRotation);
		}	
	}
	
	/// <summary>
	/// Same rule as in VD_HudColor: a call while pulsing keeps the current phase.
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
		// The scale is restored only if pulsing was on, because otherwise UpdateScale never
		// changed it.
		if(autoScaling){
			this.transform.localScale = hudPalette.normalScale * Vector3.one;
		}
		autoScaling=false;
	}
	
	public override void Update() {
		if(isAddedToHudManager) {
			UpdateScale();
		}
		base.Update();
	}
	
	private void UpdateScale(){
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
			// There is no per-ball scale factor here: normalScale 1 and factor 0.2 swing the scale
			// between 1 and 1.2.
			this.transform.localScale = hudPalette.normalScale * Vector3.one + currentAutoScalingScale *Vector3.one * autoScalingFactor;
		}
	}
	
	public override void Reset() {
		bool wasEnabled = false;
		autoScaling = false;
		if(isAddedToHudManager) {
			// The enabled state is read before base.Reset so it can be restored afterward.
			wasEnabled = IsEnabled();
			currentRotation = 0;
			transform.RotateAround(new Vector3(0,0,1), currentRotation);
		}
		base.Reset();
		if(wasEnabled && isAddedToHudManager){
			Enable();
		}
		else {
			// Any element not in the hud manager ends up disabled and hidden.
			Disable();
		}
		
	}
	
	public override void OnRemovedFromHudManager() {
		// The renderer is hidden as soon as the bar leaves the hud manager.
		renderer.enabled = false;
		base.OnRemovedFromHudManager();
	}
	
	public override void Enable() {
		renderer.enabled = true;
		base.Enable();
	}
	
	public override void Disable() {
		renderer.enabled = false;
		base.Disable();
	}
	
}
