/*
 * Runs the same fade through a VD_GraphicsSpriteWithMultipleAtlas: alpha goes to the sprite
 * colour, and visibility goes to Enable and Disable. Unlike the single-atlas variant, the show and
 * hide paths replay whatever animation the sprite currently reports. spriteAnimation is applied
 * only in Reset, which sets it before the base reset runs.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]

public class VD_CutSceneScreenWithSpriteWithMultipleAtlas : VD_CutSceneScreen
{	
	VD_GraphicsSpriteWithMultipleAtlas sprite;
	public string spriteAnimation = "Idle";
	
	public override void Initialize()
	{
		base.Initialize();
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
	}

	public override void Reset() 
	{
		sprite.SetAnimation(spriteAnimation);
		base.Reset();
	}

	protected override void SetCurrentAlpha(float alpha)
	{
		// The sprite colour is set to white, and only the alpha varies.
		Color color = Color.white;
		sprite.SetColor(new Color(color.r, color.g, color.b, alpha));
	}
	
	public override void ForceShow()
	{
		sprite.Enable();
		
		string stringSpriteAnimation = sprite.GetCurrentAnimation();
		
		// An empty current animation name means no SetAnimation call here. Show, Hide and
		// HideCompletely pass the name through without this check.
		if (stringSpriteAnimation.CompareTo(string.Empty) != 0)
		{
			sprite.SetAnimation(stringSpriteAnimation);
		}
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha(alphaWhenShow);
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	public override void Show()
	{
		sprite.Enable();
		sprite.SetAnimation(sprite.GetCurrentAnimation());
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
			sprite.SetAnimation(sprite.GetCurrentAnimation());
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
			sprite.SetAnimation(sprite.GetCurrentAnimation());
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
