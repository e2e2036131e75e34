/*
 * Animated overlay for the challenge-mode button. It is hidden after Initialize and Reset, shown
 * whenever ChangeAnimation starts a named sprite animation, and hidden again by DisableAnimation.
 * Pause and Unpause are passed on to the sprite when one is attached.
 */
using UnityEngine;

public class VD_HudButtonChallengeAnimations : VD_Logic
{
	private VD_GraphicsSprite sprite;
	private string mAnimationToPlay;
	
	public override void Initialize()
	{
		sprite = GetComponent<VD_GraphicsSprite>();	
		mAnimationToPlay = "NormalNormal";
		renderer.enabled = false;
		base.Initialize();
	}
	
	public override void Reset()
	{
		renderer.enabled = false;
		base.Reset();
	}
	
	public override void Pause()
    {
		if(sprite)
		{
			sprite.Pause();
		}
		base.Pause();
    }
	
	public override void Unpause()
    {
		if(sprite)
		{
			sprite.Unpause();
		}
        base.Unpause();
    }
	
	public void ChangeAnimation(string aAnimation)
	{
		mAnimationToPlay = aAnimation;
		sprite.SetAnimation(mAnimationToPlay, true);
		renderer.enabled = true;
	}
	
	public void DisableAnimation()
	{
		renderer.enabled = false;
	}

}
