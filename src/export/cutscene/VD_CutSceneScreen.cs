/*
 * Fades one renderer's material alpha over several frames toward alphaWhenShow, alphaWhenHidden or
 * zero. Show, Hide and HideCompletely only set the mode flags. UpdateLogic then steps currentAlpha
 * each frame, and on overshoot it hands off to ForceShow, ForceHide or ForceHideCompletely, which
 * snap the alpha, set hidden and mark the animation done. The fade-in runs only after Show or
 * ForceShow has cleared hidden.
 */
using UnityEngine;

public class VD_CutSceneScreen : VD_Logic
{
	public float alphaWhenShow = 1.0f;
	public float alphaWhenHidden = 0.0f;
	public float hideSpeed = 1.5f;
	public float showSpeed = 2.5f;
	public bool useSharedMaterial = true;
	
	protected float currentAlpha;
	protected bool isAnimationDone;
	protected bool isHiding;
	protected bool isHidingCompletely;
	protected bool hidden;
	
	public bool IsAnimationDone()
	{
		return(isAnimationDone);
	}
	
	public void PreReset()
	{
		ForceHide();
	}
	
	/// <summary>
	/// Keeps the material's RGB and replaces only the alpha. With useSharedMaterial the change
	/// reaches every renderer sharing that material; otherwise Unity gives this renderer its own
	/// copy.
	/// </summary>
	protected virtual void SetCurrentAlpha(float alpha)
	{
		if (useSharedMaterial)
		{
			renderer.sharedMaterial.SetColor("_Color", new Color(renderer.sharedMaterial.GetColor("_Color").r, renderer.sharedMaterial.GetColor("_Color").g, renderer.sharedMaterial.GetColor("_Color").b, alpha));
		}
		else
		{
			renderer.material.SetColor("_Color", new Color(renderer.material.GetColor("_Color").r, renderer.material.GetColor("_Color").g, renderer.material.GetColor("_Color").b, alpha));
		}
	}

	public virtual void ForceShow()
	{
		renderer.enabled = true;
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha(alphaWhenShow);
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	public virtual void Show()
	{
		renderer.enabled = true;
		hidden = false;
		isHiding = false;
		isAnimationDone = false;
		isHidingCompletely = false;	
	}
		
	/// <summary>
	/// Keeps the renderer on while the screen is visible so the fade can be seen. If the screen is
	/// already hidden at zero alpha it turns the renderer off, and no fade follows, because the
	/// hide branch of UpdateLogic needs hidden to be false.
	/// </summary>
	public virtual void Hide()
	{
		if(!hidden)
		{
			renderer.enabled = true;
		}
		else if(hidden && currentAlpha == 0.0f)
		{
			renderer.enabled = false;
		}
			
		isAnimationDone = false;
		isHiding = true;
		isHidingCompletely = false;	
	}
	
	public virtual void HideCompletely()
	{
		if(!hidden)
		{
			renderer.enabled = true;
		}
		else if(hidden && currentAlpha == 0.0f)
		{
			renderer.enabled = false;
		}
			
		isAnimationDone = false;
		isHiding = false;
		isHidingCompletely = true;	
	}
	
	public virtual void ForceHideCompletely()
	{
		hidden = true;
		currentAlpha = 0.0f;
		SetCurrentAlpha(0.0f);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = true;
			
		if(currentAlpha == 0.0f)
		{
			renderer.enabled = false;
		}
	}
		
	public virtual void ForceHide()
	{
		hidden = true;
		currentAlpha = alphaWhenHidden;
		SetCurrentAlpha(alphaWhenHidden);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = false;
			
		if(currentAlpha == 0.0f)
		{
			renderer.enabled = false;
		}
	}
	
	public bool IsHidingCompletely()
	{
		return(isHidingCompletely);
	}
	
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		// ForceHide snaps currentAlpha exactly to alphaWhenHidden, which ends this branch. For
		// example, alpha 0.05 with hideSpeed 1.5 and deltaTime 0.1 gives -0.1, which is snapped to
		// 0, and the renderer is disabled.
		if(isHiding && !hidden && currentAlpha != alphaWhenHidden)
		{
			currentAlpha-= hideSpeed * Time.deltaTime;
			if(currentAlpha < alphaWhenHidden)
			{
				ForceHide();
			}
			SetCurrentAlpha(currentAlpha);
		}
		else if(!isHiding && !isHidingCompletely && !hidden && currentAlpha != alphaWhenShow)
		{
			currentAlpha+= showSpeed * Time.deltaTime;
			if(currentAlpha > alphaWhenShow)
			{
				ForceShow();
			}
			SetCurrentAlpha(currentAlpha);
		}
		else if(isHidingCompletely && currentAlpha != 0.0f)
		{
			currentAlpha-= hideSpeed * Time.deltaTime;
			if(currentAlpha < 0.0f)
			{
				ForceHideCompletely();
			}
			SetCurrentAlpha(currentAlpha);
		}
	}
}
