/*
 * Runs the same fade through a VD_GraphicsSprite instead of the renderer: alpha goes to the sprite
 * colour, and visibility goes to the sprite's Enable and Disable. The show and hide paths also
 * call SetAnimation with spriteAnimation whenever the screen is visible, and Reset does the same
 * after the base reset. Initialize must run first, because every override uses the cached sprite.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]

public class VD_CutSceneScreenWithSprite: VD_CutSceneScreen
{
	protected VD_GraphicsSprite sprite;
	public string spriteAnimation = "Idle";

	public override void Initialize()
	{
		base.Initialize();
		sprite = GetComponent<VD_GraphicsSprite>();
	}

	public override void Reset() 
	{
		base.Reset();
		sprite.SetAnimation(spriteAnimation);
	}
	
	protected override void SetCurrentAlpha(float alpha)
	{
		// The colour is always white with the given alpha, so the sprite's RGB is reset to white
		// each time the alpha changes.
		Color color = Color.white;
		sprite.SetColor(new Color(color.r, color.g, color.b, alpha));
	}
	
	public override void ForceShow()
	{
		sprite.Enable();
		sprite.SetAnimation(spriteAnimation);
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha(alphaWhenShow);
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	public override void Show()
	{
		sprite.Enable();
		sprite.SetAnimation(spriteAnimation);
		hidden = false;
		isHiding = false;
		isAnimationDone = false;
		isHidingCompletely = false;
	}
	
	/// <summary>
	/// If the screen is already hidden at zero alpha, the sprite is disabled and no fade follows,
	/// because the hide branch of UpdateLogic needs hidden to be false.
	/// </summary>
	public override void Hide()
	{
		if(!hidden)
		{
			sprite.Enable();
			sprite.SetAnimation(spriteAnimation);
		}
		else if(hidden && currentAlpha == 0.0f)
		{
			sprite.Disable();
		}
			
		isAnimationDone = false;
		isHiding = true;
		isHidingCompletely = false;
	}
	
	public override void HideCompletely()
	{
		if(!hidden)
		{
			sprite.Enable();
			sprite.SetAnimation(spriteAnimation);
		}
		else if(hidden && currentAlpha == 0.0f)
		{
			sprite.Disable();
		}
			
		isAnimationDone = false;
		isHiding = false;
		isHidingCompletely = true;
	}
	
	public override void ForceHideCompletely()
	{
		hidden = true;
		currentAlpha = 0.0f;
		SetCurrentAlpha(0.0f);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = true;
			
		if(currentAlpha == 0.0f)
		{
			sprite.Disable();
		}
	}
	
	public override void ForceHide()
	{
		hidden = true;
		currentAlpha = alphaWhenHidden;
		SetCurrentAlpha(alphaWhenHidden);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = false;
			
		if(currentAlpha == 0.0f)
		{
			sprite.Disable();
		}
	}
}
