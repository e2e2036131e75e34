/*
 * Eases an aura sprite's colour toward a target colour that depends on the terrain colour under
 * the character, moving each channel at changeColorSpeed per second. SetColor only records the
 * target. UpdateLogic moves currentColor one step each frame and writes it to the _Color shader
 * property of this renderer and of each direct child, while ForceToTargetColor jumps there at
 * once. Pause and Unpause are passed to the required multi-atlas sprite component before the base
 * class handles them.
 */
using UnityEngine;

// RequireComponents

//Add this component to entities that can contain the born sprites

[RequireComponent (typeof (VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicBornAura : VD_Logic 
{
	#region Attributes
	/// <summary>
	/// Cached in Initialize; Pause and Unpause use it, so they must not run before Initialize.
	/// </summary>
	VD_GraphicsSpriteWithMultipleAtlas sprite;
	/// <summary>
	/// Colour last written to the materials; targetColor is the colour it is moving toward.
	/// </summary>
	Color currentColor;
	Color targetColor;
	public float changeColorSpeed = 1;
	public Vector3 auraDisplacement = Vector3.zero;
	#endregion
	
	#region Set and Get Methods
	
	/// <summary>
	/// Writes the colour into the first material of this object and of every direct child, so all
	/// aura pieces show the same tint; GetChild does not reach grandchildren.
	/// </summary>
	private void SetAuraColor(Color c)
	{
		renderer.materials[0].SetColor("_Color", c);
		
		for (int i = 0; i < this.transform.GetChildCount(); i++) 
		{			
			this.transform.GetChild(i).renderer.materials[0].SetColor("_Color", c);	
		}
	}
	
	public Color GetAuraColor()
	{
		return this.currentColor;	
	}
	
	/// <summary>
	/// Unlike the aura colour, the burning colour has no transition and is not stored, so
	/// GetAuraColor never reports it.
	/// </summary>
	public void  SetAuraBurningColor(Color c)
	{
		renderer.materials[0].SetColor("_BurningColor", c);
		
		for (int i = 0; i < this.transform.GetChildCount(); i++) 
		{		
			this.transform.GetChild(i).renderer.materials[0].SetColor("_BurningColor", c);	
		}
	}

	#endregion
	
	#region Interface Methods

	public override void Initialize ()
	{
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		
		base.Initialize();
	}
	
	public override void Pause ()
	{
		sprite.Pause();
		base.Pause();
	}
	
	public override void Unpause ()
	{
		sprite.Unpause();
		base.Unpause();	
	}
	
	//Change the aura color depending on the colored plane above born
	//If we don't set this instantly then the aura will change its color gradually slowly
	public void SetColor(TerrainColor color)
	{
		this.targetColor = this.gameWorldManager.GetBornAuraColor(color);
	}
	
	//Use this method to set instantly the color of the aura without any kind of transition
	public void  ForceToTargetColor()
	{
		currentColor = targetColor;
		SetAuraColor(currentColor);
	}
		
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		#region Aura Color
	
		// Kept so the materials are written only when some channel actually moved this frame.
		Color lastColor = currentColor;
			
		//Update colors
		if (currentColor.r > targetColor.r) 
		{
			// Each channel steps by deltaTime times changeColorSpeed and is clamped to the target
			// so it cannot overshoot: with r 0.2, target 1, speed 1 and deltaTime 0.5, r becomes
			// 0.7, then 1.2 clamped to 1, after which neither branch runs.
			currentColor = new Color (currentColor.r - Time.deltaTime * this.changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			
			if (currentColor.r < targetColor.r) 
			{
				currentColor.r = targetColor.r;	
			}
		}
		else if (currentColor.r < targetColor.r) 
		{
			currentColor = new Color (currentColor.r + Time.deltaTime * this.changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			
			if (currentColor.r > targetColor.r) 
			{
				currentColor.r = targetColor.r;	
			}
		}
		
		if (currentColor.g > targetColor.g) 
		{
			currentColor = new Color (currentColor.r, currentColor.g - Time.deltaTime * this.changeColorSpeed, currentColor.b, currentColor.a);
			
			if (currentColor.g < targetColor.g) 
			{
				currentColor.g = targetColor.g;	
			}
		}
		else if (currentColor.g < targetColor.g) 
		{
			currentColor = new Color (currentColor.r, currentColor.g + Time.deltaTime * this.changeColorSpeed, currentColor.b, currentColor.a);
			
			if (currentColor.g > targetColor.g) 
			{
				currentColor.g = targetColor.g;	
			}
		}
		
		if (currentColor.b > targetColor.b) 
		{
			currentColor = new Color (currentColor.r, currentColor.g, currentColor.b - Time.deltaTime * this.changeColorSpeed, currentColor.a);
			
			if (currentColor.b < targetColor.b) 
			{
				currentColor.b = targetColor.b;	
			}
		}
		else if (currentColor.b < targetColor.b) 
		{
			currentColor = new Color (currentColor.r, currentColor.g, currentColor.b + Time.deltaTime * this.changeColorSpeed, currentColor.a);
			
			if (currentColor.b > targetColor.b) 
			{
				currentColor.b = targetColor.b;	
			}
		}
		
		if (currentColor.a > targetColor.a) 
		{
			currentColor = new Color (currentColor.r, currentColor.g, currentColor.b, currentColor.a - Time.deltaTime * this.changeColorSpeed);
			
			if (currentColor.a < targetColor.a) 
			{
				currentColor.a = targetColor.a;	
			}
		}
		else if (currentColor.a < targetColor.a) 
		{
			currentColor = new Color (currentColor.r, currentColor.g, currentColor.b, currentColor.a + Time.deltaTime * this.changeColorSpeed);
			
			if (currentColor.a > targetColor.a) 
			{
				currentColor.a = targetColor.a;	
			}
		}
		
		//Update visual values aura
		if (currentColor != lastColor) 
		{
			SetAuraColor(currentColor);
		}
		
		#endregion
	}
	
	#endregion
}
