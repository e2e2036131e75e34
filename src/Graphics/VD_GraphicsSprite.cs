using UnityEngine;

/// <summary>
/// Plays the named animations of the object's PackedSprite (its frames, frame rate and loop come from the Inspector)
/// on the object's mesh.
/// </summary>
[RequireComponent(typeof(PackedSprite))]
public class VD_GraphicsSprite : VD_GraphicsComponent
{
	public bool pauseSpriteOnPause = true;
	
	private PackedSprite sprite;
	private float defaultWidth;
	private float defaultHeight;
	
	// The level reset reaches sprites that were never initialized (the brush manager's)
	void Awake()
	{
		sprite = GetComponent<PackedSprite>();
	}
	
	public override void Initialize()
	{
		base.Initialize();
		defaultWidth = sprite.width;
		defaultHeight = sprite.height;
	}
	
	public override void Pause()
	{
		base.Pause();
		if(pauseSpriteOnPause)
		{
			sprite.PauseAnim();
		}
	}
	
	public override void Unpause()
	{
		base.Unpause();
		sprite.UnpauseAnim();
	}
	
	public bool IsEnabled()
	{
		return renderer.enabled;
	}
	
	public PackedSprite GetSprite()
	{
		return sprite;
	}
	
	public void SetAnimation(string animation)
	{
		SetAnimation(animation, true, false);
	}
	
	public void SetAnimation(string animation, bool isLookingRight)
	{
		SetAnimation(animation, isLookingRight, false);
	}
	
	public void SetAnimation(string animation, bool isLookingRight, bool reverseAnimation)
	{
		sprite.mirrored = !isLookingRight;
		sprite.PlayAnim(animation, reverseAnimation);
	}
	
	/// <summary>
	/// Plays the next animation of the sprite (the first one after the last).
	/// </summary>
	public void SetNextAnimation()
	{
		int next = 0;
		for(int i = 0; i < sprite.animations.Length; i++)
		{
			if(sprite.animations[i].name == GetCurrentAnimation())
			{
				next = (i + 1) % sprite.animations.Length;
			}
		}
		SetAnimation(sprite.animations[next].name);
	}
	
	public string GetCurrentAnimation()
	{
		if(sprite.GetCurAnim() == null)
		{
			return string.Empty;
		}
		return sprite.GetCurAnim().name;
	}
	
	public bool IsAnimationDone()
	{
		return !sprite.IsAnimating();
	}
	
	public void StopAnimation()
	{
		sprite.StopAnim();
	}
	
	public void SetRandomFrame()
	{
		sprite.SetCurFrame(Random.Range(0, sprite.GetCurAnim().frames.Length));
	}
	
	/// <summary>
	/// Shows the last frame of the current animation and ends it.
	/// </summary>
	public void SetLastFrame()
	{
		sprite.SetCurFrame(sprite.GetCurAnim().frames.Length - 1);
		sprite.StopAnim();
	}
	
	public void SetColor(Color color)
	{
		renderer.material.color = color;
	}
	
	public float GetWidth()
	{
		return sprite.width;
	}
	
	public float GetHeight()
	{
		return sprite.height;
	}
	
	public void SetWidth(float width)
	{
		sprite.SetSize(width, sprite.height);
	}
	
	public void SetHeight(float height)
	{
		sprite.SetSize(sprite.width, height);
	}
	
	public void ResetToDefaultDimensions()
	{
		sprite.SetSize(defaultWidth, defaultHeight);
	}
}
