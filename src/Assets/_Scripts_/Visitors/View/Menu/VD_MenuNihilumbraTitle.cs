/*
 * Animates a menu title each frame. It ping-pongs a shader blend value between minAlpha and
 * maxAlpha, scrolls the "_AlphaBlendTex" offset horizontally with wrap-around at 1, and, when
 * scaling is on, pulses localScale between initialScale and (1 + relativeScaling) × initialScale.
 * Initialize records the starting scale that every later scale is computed from. Reset rewinds the
 * alpha and scale phases and applies one update immediately.
 */
using UnityEngine;

public class VD_MenuNihilumbraTitle : VD_HudElementTexturedWOScale{
	//---------------------------------------------------------------------------
	//------------------------------ PRIVATE INFO -------------------------------
	//---------------------------------------------------------------------------

	private float currentScaling;
	/// <summary>
	/// Direction of the scale phase, flipped when currentScaling reaches 0 or 1.
	/// </summary>
	private bool  scalingUp;
	private bool  isAlphaUp;
	private float currentA;

	//---------------------------------------------------------------------------
	//-------------------------------- PUBLIC INFO ------------------------------
	//---------------------------------------------------------------------------

	public bool scaling = true;
	public float scalingSpeed = 1.0f;
	public float relativeScaling = 0.05f;
	/// <summary>
	/// A floor on the per-frame phase step, as a fraction of deltaTime × scalingSpeed. With the
	/// defaults it never takes effect, because progressFactor is always at least 0.5.
	/// </summary>
	public float minRelativeScalingAmountPerFrame = 0.05f;

	/// <summary>
	/// Defaults to 0, which leaves currentA at minAlpha forever, since it never exceeds maxAlpha.
	/// </summary>
	public float alphaSpeed;

	public float minAlpha = 0.6f;
	public float maxAlpha = 0.8f;

	/// <summary>
	/// Reset does not rewind this, so the texture scroll carries on across resets.
	/// </summary>
	private float currentOffset;
	public float offsetDisplacementSpeed = 1.0f;

	//---------------------------------------------------------------------------
	//---------------------------------- UNITY ----------------------------------
	//---------------------------------------------------------------------------

	public override void Update (){
		base.Update ();
		UpdateEffects();
	}

	//---------------------------------------------------------------------------
	//---------------------------------- PUBLIC ---------------------------------
	//---------------------------------------------------------------------------

	public override void Initialize(){
		base.Initialize ();
		// Captured before any pulse is applied, so it stays the base for every later scale.
		initialScale = this.transform.localScale;
	}

	public override void Reset(){
		base.Reset ();
		
		currentScaling = 0.0f;
		currentA = minAlpha;
		isAlphaUp   = true;
		scalingUp   = true;

		// Applies the first frame at once, so the title shows minAlpha and base scale without
		// waiting for Update.
		UpdateEffects ();
	}
	
	//---------------------------------------------------------------------------
	//---------------------------------- PROTECTED ------------------------------
	//---------------------------------------------------------------------------

	protected void UpdateEffects(){

		// UPDATE ALPHA

		if (!isAlphaUp)
		{
			// Alpha moves linearly and clamps at each bound before reversing, e.g. alphaSpeed 1
			// with a frame time of 0.1 moves it 0.1 per frame.
			currentA -= Time.deltaTime * alphaSpeed;
			if (currentA < minAlpha){
				currentA = minAlpha;
				isAlphaUp = true;
			}
		}
		else
		{
			currentA += Time.deltaTime * alphaSpeed;
			if (currentA > maxAlpha){
				currentA = maxAlpha;
				isAlphaUp = false;
			}
		}

		// The offset is sent before it is advanced, so each frame shows the previous frame's
		// value.
		renderer.material.SetTextureOffset("_AlphaBlendTex", new Vector2(currentOffset, 0.0f));
		renderer.material.SetFloat("_BlendPercentage", currentA);

		currentOffset += Time.deltaTime * offsetDisplacementSpeed;

		if (currentOffset >= 1.0f) {
			currentOffset -= 1.0f;
		}

		// UPDATE SCALE

		if (scaling) {

			// The scale is applied from the current phase before stepping, e.g. relativeScaling
			// 0.05 at phase 1 gives 1.05 × initialScale.
			transform.localScale = (currentScaling * relativeScaling) * initialScale + initialScale;

			// The step speed eases toward the ends. At phase 0.5, progressFactor is 1, and at
			// phase 0 or 1 it is 0 and then remapped to 0.5. So with scalingSpeed 1 and a frame
			// time of 0.02 the step is 0.02 mid-pulse and 0.01 at the ends.
			float progressFactor = 1.0f - Mathf.Abs (0.5f - currentScaling) * 2.0f;
			progressFactor = progressFactor * 0.5f + 0.5f;

			float relativeScalingAmount = Mathf.Max (Time.deltaTime * scalingSpeed * progressFactor,
		                                        Time.deltaTime * scalingSpeed * minRelativeScalingAmountPerFrame);

			if (scalingUp)
			{
				currentScaling += relativeScalingAmount;
				if (currentScaling >= 1.0f)
				{	
					scalingUp  = false;
					currentScaling = 1.0f;
				}
			}
			else
			{
				currentScaling -= relativeScalingAmount;
				if (currentScaling <= 0.0f){
					scalingUp  = true;
					currentScaling = 0.0f;
				}
			}
		}


		
	}
}
