/*
 * Draws the text with an inspector-supplied material that is given the language font texture
 * instead of the font's own material. Each UpdateEffects call also scrolls an alpha-blend texture,
 * sets a blend percentage from the alpha, and pulses the scale back and forth between the initial
 * size and relativeScaling larger. While it scales, the position is shifted so that the growth
 * stays centred whatever the anchor. SetText measures the rendered mesh bounds that this shift
 * uses.
 */
using UnityEngine;

public class VD_TextDisplayWithEffects : VD_TextDisplay 
{
	/// <summary>
	/// Scroll speed of the alpha-blend texture per second, blended from the appearing value to the
	/// idle value as alpha rises.
	/// </summary>
	public float offsetDisplacementSpeedIdle = 0.5f, offsetDisplacementSpeedAppearing = 0.5f;
	public bool scaling = true;
	public float scalingSpeed = 1.0f, relativeScaling = 0.05f;
	public float minRelativeScalingAmountPerFrame = 0.05f;
	public Material textMaterial;
	public float maxBlendingFactor = 0.8f;
	public float textDisplayZ = -5.6f;
	
	private float currentOffset, currentOffsetDisplacementSpeed;
	private float currentScaling;
	private bool scalingUp;
	private Vector3 initialScale, initialPosition;
	private Vector2 meshDimensions;
	
	/// <summary>
	/// textManager and textMesh are found before base.Initialize, because the overridden
	/// UpdateFontMaterial needs both. initialPosition is taken after z is forced to textDisplayZ.
	/// </summary>
	public override void Initialize() {
		this.textManager = GameObject.FindObjectOfType(typeof(VD_TextManager)) as VD_TextManager;
		this.textMesh = transform.FindChild("Text").GetComponent(typeof(TextMesh)) as TextMesh;
		
		UpdateFontMaterial();
		
		this.textMesh.transform.position = new Vector3(this.textMesh.transform.position.x, this.textMesh.transform.position.y, this.textDisplayZ);
		
		initialScale = textMesh.transform.localScale;
		initialPosition = textMesh.transform.position;
		
		base.Initialize();
	}
	
	protected override void UpdateFontMaterial() {
		textMesh.renderer.material = this.textMaterial;
		textMesh.renderer.material.SetTexture("_MainTex", this.textManager.GetSelectedLanguageFontTexture());
	}
	
	public override void Reset() {
		base.Reset();
		currentOffset = 0.0f;
		currentScaling = 0.0f;
		scalingUp = true;
		UpdateEffects();
	}
	
	protected override void UpdateEffects() {
		col.a = currentA;
		textMesh.renderer.material.SetColor("_Color", col);
		// Blend is alpha squared, capped: alpha 0.5 gives 0.25, and alpha 1 gives 0.8 with the
		// default cap.
		textMesh.renderer.material.SetFloat("_BlendPercentage", Mathf.Min(maxBlendingFactor, currentA * currentA));
		
		if(currentA <= 1.0f) {
			currentOffsetDisplacementSpeed = Mathf.Lerp(offsetDisplacementSpeedAppearing, offsetDisplacementSpeedIdle, currentA);
		}
		
		// The offset in use is the one from the previous call; it then advances and wraps back
		// into the range 0 to 1.
		textMesh.renderer.material.SetTextureOffset("_AlphaBlendTex", new Vector2(currentOffset, 0.0f));
		currentOffset += Time.deltaTime * currentOffsetDisplacementSpeed;
		
		if(currentOffset >= 1.0f) {
			currentOffset--;
		}
	
		if(scaling) {
			// A currentScaling of 1 with relativeScaling 0.05 makes the mesh 5 percent larger than
			// initialScale.
			textMesh.transform.localScale = currentScaling * relativeScaling * initialScale + initialScale;
			
			// Speed factor is 0.5 at either end and 1 at currentScaling 0.5, so the pulse eases at
			// its limits. The floor below only applies when minRelativeScalingAmountPerFrame is
			// above 0.5.
			float scaledSpeed = 1.0f - Mathf.Abs(0.5f - currentScaling) * 2.0f;
			scaledSpeed = scaledSpeed * 0.5f + 0.5f;
			
			//Scaling on one frame should not be smaller than the minRelativeScalingAmountPerFrame;
			float scalingAmount = Mathf.Max(Time.deltaTime * scalingSpeed * scaledSpeed,
				Time.deltaTime * scalingSpeed * minRelativeScalingAmountPerFrame);
			
			// Ping-pongs between 0 and 1, clamping at each end and reversing direction.
			if(scalingUp) {
				currentScaling += scalingAmount;
				if(currentScaling >= 1.0f) {
					scalingUp = false;
					currentScaling = 1.0f;
				}
			} else {
				this.currentScaling -= scalingAmount;
				if(currentScaling <= 0.0f) {
					scalingUp = true;
					currentScaling = 0.0f;
				}
			}
			
			UpdatePositionDueToAnchorScaling(currentScaling);
		}
	}
	
	/// <summary>
	/// Moves the pivot by half the size gained: a 10-wide mesh at full scaling with relativeScaling
	/// 0.05 shifts 0.25 toward the anchor side. MiddleCenter needs no shift.
	/// </summary>
	private void UpdatePositionDueToAnchorScaling(float percScaling) {
		Vector2 offset = new Vector2(percScaling * relativeScaling * meshDimensions.x * 0.5f, percScaling * relativeScaling * meshDimensions.y * 0.5f);
		
		switch(this.textMesh.anchor) {
			case TextAnchor.LowerCenter:
				textMesh.transform.position = new Vector3(initialPosition.x, initialPosition.y - offset.y, initialPosition.z);
			break;	
			case TextAnchor.LowerLeft:
				textMesh.transform.position = new Vector3(initialPosition.x - offset.x, initialPosition.y - offset.y, initialPosition.z);
			break;	
			case TextAnchor.LowerRight:
				textMesh.transform.position = new Vector3(initialPosition.x + offset.x, initialPosition.y - offset.y, initialPosition.z);
			break;
			case TextAnchor.MiddleCenter:
			break;	
			case TextAnchor.MiddleLeft:
				textMesh.transform.position = new Vector3(initialPosition.x - offset.x, initialPosition.y, initialPosition.z);
			break;	
			case TextAnchor.MiddleRight:
				textMesh.transform.position = new Vector3(initialPosition.x + offset.x, initialPosition.y, initialPosition.z);
			break;	
			case TextAnchor.UpperCenter:
				textMesh.transform.position = new Vector3(initialPosition.x, initialPosition.y + offset.y, initialPosition.z);
			break;	
			case TextAnchor.UpperLeft:
				textMesh.transform.position = new Vector3(initialPosition.x - offset.x, initialPosition.y + offset.y, initialPosition.z);
			break;	
			case TextAnchor.UpperRight:
				textMesh.transform.position = new Vector3(initialPosition.x + offset.x, initialPosition.y + offset.y, initialPosition.z);
			break;	
			default :
			break;
		}
	} 
	
	/// <summary>
	/// Bounds are measured after the new text is on the mesh, so the anchor shift matches the
	/// current string.
	/// </summary>
	public override string SetText() {
		string val = base.SetText();
		UpdateFontMaterial();
		
		meshDimensions = Vector2.zero;
		meshDimensions.x = Mathf.Abs(textMesh.renderer.bounds.min.x - textMesh.renderer.bounds.max.x);
		meshDimensions.y = Mathf.Abs(textMesh.renderer.bounds.min.y - textMesh.renderer.bounds.max.y);
		
		UpdateEffects();
		
		return val;
	}
}
