using UnityEngine;

/// <summary>
/// A sprite whose animations are packed in several atlases: one PackedSprite per atlas (on this object or its children,
/// each with the atlas material on its renderer), set in the Inspector. The atlas that holds the animation asked for
/// plays it and is the one shown; the others are hidden.
/// </summary>
public class VD_GraphicsSpriteWithMultipleAtlas : VD_GraphicsComponent
{
	public PackedSprite[] atlases;
	
	private int currentAtlas = 0;
	private bool isEnabled = true;
	
	public override void Initialize()
	{
		base.Initialize();
		for(int i = 0; i < atlases.Length; i++)
		{
			if(i != currentAtlas)
			{
				atlases[i].renderer.enabled = false;
			}
		}
	}
	
	public override void Pause()
	{
		base.Pause();
		foreach(PackedSprite atlas in atlases)
		{
			atlas.PauseAnim();
		}
	}
	
	public override void Unpause()
	{
		base.Unpause();
		foreach(PackedSprite atlas in atlases)
		{
			atlas.UnpauseAnim();
		}
	}
	
	public override void Enable()
	{
		isEnabled = true;
		ShowCurrentAtlas();
	}
	
	public override void Disable()
	{
		isEnabled = false;
		ShowCurrentAtlas();
	}
	
	private void ShowCurrentAtlas()
	{
		for(int i = 0; i < atlases.Length; i++)
		{
			atlases[i].renderer.enabled = isEnabled && i == currentAtlas;
		}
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
		for(int i = 0; i < atlases.Length; i++)
		{
			if(atlases[i].GetAnim(animation) != null)
			{
				if(i != currentAtlas)
				{
					atlases[currentAtlas].StopAnim();
					currentAtlas = i;
					ShowCurrentAtlas();
				}
				break;
			}
		}
		atlases[currentAtlas].mirrored = !isLookingRight;
		atlases[currentAtlas].PlayAnim(animation, reverseAnimation);
	}
	
	/// <summary>
	/// Plays the current animation backwards from the frame shown, looking to the side given.
	/// </summary>
	public void ReverseAnimation(bool isLookingRight)
	{
		atlases[currentAtlas].mirrored = !isLookingRight;
		atlases[currentAtlas].ReverseAnim();
	}
	
	public string GetCurrentAnimation()
	{
		if(atlases[currentAtlas].GetCurAnim() == null)
		{
			return string.Empty;
		}
		return atlases[currentAtlas].GetCurAnim().name;
	}
	
	public int GetCurrentFrame()
	{
		return atlases[currentAtlas].GetCurPosition();
	}
	
	public bool IsAnimationDone()
	{
		return !atlases[currentAtlas].IsAnimating();
	}
	
	public void SetRandomFrame()
	{
		atlases[currentAtlas].SetCurFrame(Random.Range(0, atlases[currentAtlas].GetCurAnim().frames.Length));
	}
	
	public void SetColor(Color color)
	{
		foreach(PackedSprite atlas in atlases)
		{
			atlas.renderer.material.color = color;
		}
	}
	
	public float GetWidth()
	{
		return atlases[currentAtlas].width;
	}
	
	public float GetHeight()
	{
		return atlases[currentAtlas].height;
	}
}
