// Small replacement for the SpriteManager 2 package: PackedSprite, a sprite that plays named animations
// of frames packed in one atlas (the material of its renderer).
using System;
using UnityEngine;

public class PackedSprite : SpriteRoot
{
	public UVAnimation[] animations;

	[NonSerialized] UVAnimation curAnim;
	[NonSerialized] bool animating;
	[NonSerialized] bool paused;
	[NonSerialized] float timeSinceLastFrame;

	public UVAnimation GetAnim(string name)
	{
		foreach (UVAnimation anim in animations)
		{
			if (anim.name == name)
				return anim;
		}
		return null;
	}

	public UVAnimation GetCurAnim()
	{
		return curAnim;
	}

	// Plays the animation from its first frame (from its last one in reverse).
	public void PlayAnim(string name, bool inReverse)
	{
		UVAnimation anim = GetAnim(name);
		if (anim == null)
		{
			Debug.LogWarning("Animation \"" + name + "\" not found on sprite " + gameObject.name);
			return;
		}
		curAnim = new UVAnimation(anim);
		curAnim.Start(inReverse);
		timeSinceLastFrame = 0f;
		animating = true;
		SpriteAnimationPump.Add(this);
		ShowFrame();
	}

	public void StopAnim()
	{
		animating = false;
	}

	public void PauseAnim()
	{
		paused = true;
	}

	public void UnpauseAnim()
	{
		paused = false;
	}

	public bool IsAnimating()
	{
		return animating;
	}

	// Plays on from the current frame in the other direction.
	public void ReverseAnim()
	{
		curAnim.stepDir = -curAnim.stepDir;
	}

	public int GetCurPosition()
	{
		return curAnim.curFrame;
	}

	public void SetCurFrame(int index)
	{
		curAnim.SetCurFrame(index);
		timeSinceLastFrame = 0f;
		ShowFrame();
	}

	// Called by the SpriteAnimationPump; false once the animation has stopped.
	internal bool StepAnim(float time)
	{
		if (!animating)
			return false;
		if (!paused)
		{
			timeSinceLastFrame += time;
			float frameTime = 1f / curAnim.framerate;
			while (animating && timeSinceLastFrame >= frameTime)
			{
				timeSinceLastFrame -= frameTime;
				animating = curAnim.Step();
			}
		}
		ShowFrame();
		return animating;
	}

	void ShowFrame()
	{
		uvs = curAnim.GetCurrentFrame().uvs;
		UpdateQuad();
	}
}
