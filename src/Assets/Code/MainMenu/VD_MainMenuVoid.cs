/*
 * Animates an object's scale. GoInsideVoid grows it to maxScale and GoOutsideVoid shrinks it to
 * normalScale at per-second speeds; each animation stops at its limit. LateUpdate adds a sine
 * pulse on top.
 */
using UnityEngine;

public class VD_MainMenuVoid : VD_Logic
{	
	Vector3 initialScale;
	
	float currentScale;
	public float scaleVariationPerc = 0.2f;
	public float scalingSpeed = 0.1f;
	
	public float goInsideSpeed = 1;
	public float goOutsideSpeed = 1;
	
	public float maxScale = 2;
	public float normalScale = 1;
	
	bool goingInsideVoid;
	bool goingOutsideVoid;
	bool moveNormal;
	
	public override void Reset ()
	{
		base.Reset ();
		
		this.currentScale = 1;
		
		this.goingInsideVoid = false;
		this.goingOutsideVoid = false;
	}

	// Use this for initialization
	public override void Initialize ()
	{
		base.Initialize ();
		this.initialScale = this.transform.localScale;
	}
	
	// Update is called once per frame
	public override void LateUpdate ()
	{	
		base.LateUpdate ();
		
		if (this.goingInsideVoid) {
			this.currentScale += this.goInsideSpeed * Time.deltaTime;
			if (this.currentScale > this.maxScale) {
				this.currentScale = this.maxScale;
				this.goingInsideVoid = false;
			}
			this.transform.localScale = this.initialScale * this.currentScale;
		} else if (this.goingOutsideVoid) {
			
			this.currentScale -= this.goOutsideSpeed * Time.deltaTime;
			
			if (this.currentScale < this.normalScale) {
				this.currentScale = this.normalScale;
				this.goingOutsideVoid = false;
			}
			this.transform.localScale = this.initialScale * this.currentScale;
		} 
		
		// Replaces the value set above with a pulse around currentScale: with 0.2 the scale swings
		// between 0.8 and 1.2 times currentScale.
		this.transform.localScale = this.initialScale * this.currentScale + this.initialScale * this.currentScale * this.scaleVariationPerc * Mathf.Sin (Time.time * this.scalingSpeed);
	}
	
	/// <summary>
	/// Jumps to the end of the running animation, so IsDoingAnimation returns false afterwards.
	/// </summary>
	public void Force ()
	{
		if (this.goingInsideVoid) {
			this.currentScale = this.maxScale;
			this.goingInsideVoid = false;
		} else if (this.goingOutsideVoid) {
			this.currentScale = this.normalScale;
			this.goingOutsideVoid = false;
		} 
	}
	
	public bool IsDoingAnimation ()
	{
		return this.goingInsideVoid || this.goingOutsideVoid;
	}
	
	public void GoInsideVoid ()
	{
		this.goingInsideVoid = true;
		this.goingOutsideVoid = false;
	}
	
	public void GoOutsideVoid ()
	{
		this.goingOutsideVoid = true;
		this.goingInsideVoid = false;
	}
}
