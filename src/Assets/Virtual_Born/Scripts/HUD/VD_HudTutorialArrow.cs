/*
 * Tutorial pointer made of child arrow meshes. SetFocusPoint places it on the HUD and enables only
 * the child named by enabledArrowName. LateUpdate fades it in or out and pulses the arrows between
 * minScale and maxScale. Hide and Show only set a target and let LateUpdate do the fade, whereas
 * ForceHide and ForceShow jump straight to the end alpha. Every arrow shares arrows[0]'s material,
 * so a single color change fades the whole group.
 */
using UnityEngine;

public class VD_HudTutorialArrow : VD_HudElement {	
	float currentScale;
	/// <summary>
	/// Fade level, where alphaWhenShow means fully shown; the shader color receives 1 minus this
	/// value.
	/// </summary>
	protected float currentAlpha;
	private bool scalingUp;
	public float alphaWhenHidden;
	bool isHiding;
	MeshRenderer[] arrows;
	/// <summary>
	/// Arrow local positions at scale 1, multiplied by currentScale each frame to make the pulse.
	/// </summary>
	Vector3[] initialArrowPosition;
	Material shared;
	public float arrowsRotation = 0;
	string enabledArrow;
	
	public float minScale = 0.8f;
	public float maxScale = 1.2f;
	public float scalingSpeed = 1;
	
	public float alphaWhenShow = 1f;
	public float hideSpeed = 1.5f;
	public float showSpeed = 3.5f;
	public float arrowsPositionScale = 1;
	public float arrowsScale = 1;
	
	public override void Initialize () {
		InitArrows();
		base.Initialize ();
	}
	
	public override void OnInitializeLevel ()
	{
		ForceHide();
	}
	
	protected override void SetRotation()
	{
		base.SetRotation();
		// Adds arrowsRotation degrees about the Z axis after the base rotation.
		transform.RotateAround(new Vector3(0, 0, 1), arrowsRotation);
	}
	
	/// <summary>
	/// Empty, so this element's transform scale is not set here.
	/// </summary>
	protected override void SetScale()
	{
	}
	
	void InitArrows() {
		arrows = new MeshRenderer[transform.childCount];
		initialArrowPosition = new Vector3[arrows.Length];
        for(int i = 0; i < transform.childCount; ++i) {
            arrows[i] = transform.GetChild(i).GetComponent<MeshRenderer>();
			// Positions are scaled once here and stored, so the later pulse and SetFocusPoint
			// rescaling start from these values.
			arrows[i].transform.localPosition *= arrowsPositionScale;
			initialArrowPosition[i] = arrows[i].transform.localPosition;
        }
		Color c = new Color(0, 0, 0, 0);
		
		arrows[0].renderer.material.SetColor("_Color", c);
		
		for(int i = 1; i < arrows.Length; ++i) {
			// Each later arrow uses arrows[0]'s material, so SetCurrentAlpha only needs to change
			// one material.
			arrows[i].renderer.material = arrows[0].renderer.sharedMaterial;
		}
	}
	
	public void SetFocusPoint(Vector2 relativePosition, float zDisplacement, HudAlignment a, float arrowsRotation, float arrowsPositionScale, float arrowsScale, string enabledArrowName) {
		alignment = a;
		zOrder = zDisplacement;
		CalculateTransforms(Vector3.one, new Vector3(relativePosition.x, relativePosition.y, 0));
		
		enabledArrow = enabledArrowName;
		
		for (int i = 0; i < transform.childCount; i++) {
			// Dividing by the old scale and multiplying by the new one rescales without
			// compounding: going from old scale 1 to new scale 2 doubles each position. This is
			// why the fields are updated only after the loop.
			arrows[i].transform.localPosition = initialArrowPosition[i] / this.arrowsPositionScale * arrowsPositionScale;
			initialArrowPosition[i] = arrows[i].transform.localPosition;
			
			arrows[i].renderer.enabled = arrows[i].name.CompareTo(enabledArrow) == 0;
        }
		this.arrowsPositionScale = arrowsPositionScale;
		this.arrowsRotation = arrowsRotation;
		this.arrowsScale = arrowsScale;
	}
	
	public void UpdateFocusPosition(Vector2 relativePosition) {
		CalculateTransforms(Vector3.one, new Vector3(relativePosition.x, relativePosition.y, 0));
	}
	
	public override void Reset () {
		if(isAddedToHudManager)
		{
			currentScale = minScale;
			scalingUp = true;
		}

		base.Reset ();

		ForceHide();
	}
	
	public override void LateUpdate () {
		
		base.LateUpdate ();

		if(isAddedToHudManager)
		{
			// Example: with hideSpeed 1.5, a fade from alpha 1 to 0 takes about 0.67 seconds;
			// ForceHide then sets hidden and disables the renderers.
			if(isHiding && !hidden && currentAlpha != alphaWhenHidden) {
				currentAlpha -= hideSpeed * Time.deltaTime;
				if(currentAlpha < alphaWhenHidden) {
					ForceHide();
				}
				SetCurrentAlpha(currentAlpha);
			}
			else if(!isHiding && !hidden && currentAlpha != alphaWhenShow) {
				currentAlpha += showSpeed * Time.deltaTime;
				if(currentAlpha > alphaWhenShow) {
					ForceShow();
				}
				SetCurrentAlpha(currentAlpha);
			}

			// Ping-pongs between minScale and maxScale; with the defaults and speed 1, one sweep
			// from 0.8 to 1.2 takes 0.4 seconds.
			if(scalingUp && currentScale != maxScale) {
				currentScale += Time.deltaTime * scalingSpeed;
				if(currentScale >= maxScale) {
					currentScale = maxScale;
					scalingUp = false;
				}
			}
			else if(!scalingUp && currentScale != minScale) {
				currentScale -= Time.deltaTime * scalingSpeed;
				if(currentScale <= minScale) {
					currentScale = minScale;
					scalingUp = true;
				}
			}
			for (int i = 0; i < transform.childCount; i++) {
				arrows[i].transform.localPosition = initialArrowPosition[i] * currentScale;  			
			}
		}
	}
	
	public virtual void ForceShow()
	{
		hidden = false;
		currentAlpha = alphaWhenShow;
		for (int i = 0; i < arrows.Length; i++) {
			arrows[i].renderer.enabled = arrows[i].name.CompareTo(enabledArrow) == 0;
		}
		
		SetCurrentAlpha(alphaWhenShow);
	}
	
	public override void Show() {
		hidden = false;
		isHiding = false;
		for (int i = 0; i < arrows.Length; i++) {
			arrows[i].renderer.enabled = arrows[i].name.CompareTo(enabledArrow) == 0;
		}
	}
	
	public override void Hide() {
		isHiding = true;
		for (int i = 0; i < arrows.Length; i++) {
			arrows[i].renderer.enabled = arrows[i].name.CompareTo(enabledArrow) == 0;
		}
	}
	
	public override void ForceHide()
	{
		hidden = true;
		currentAlpha = alphaWhenHidden;
		// Checks arrows, so this works even before InitArrows has run.
		if(arrows != null)
		{
			SetCurrentAlpha(alphaWhenHidden);
			for (int i = 0; i < arrows.Length; i++) {
				if(arrows[i] != null) {
					arrows[i].renderer.enabled = false;
				}
			}
		}
	}
	
	void SetCurrentAlpha(float alpha)
	{
		if(isAddedToHudManager && arrows[0] != null)
		{
			arrows[0].renderer.sharedMaterial.SetColor("_Color", new Color(0, 0, 0, 1-alpha));
		}
	}
	
	public void EndLevel()
	{
		hudManager.RemoveHudElement(name);
	}

}
