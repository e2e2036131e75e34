// Small replacement for the SpriteManager 2 package: UVAnimation, a named list of atlas frames played at a frame rate.
using UnityEngine;

[System.Serializable]
public class UVAnimation
{
	public string name;
	public CSpriteFrame[] frames;
	public float framerate = 15f;
	public bool loop;

	// Playing state: kept in the copy a sprite makes when it plays the animation.
	internal int curFrame;
	internal int stepDir = 1;
	int framesDisplayed;

	public UVAnimation()
	{
	}

	public UVAnimation(UVAnimation source)
	{
		name = source.name;
		frames = source.frames;
		framerate = source.framerate;
		loop = source.loop;
	}

	public int GetFramesDisplayed()
	{
		return framesDisplayed;
	}

	public CSpriteFrame GetCurrentFrame()
	{
		return frames[curFrame];
	}

	internal void Start(bool inReverse)
	{
		stepDir = inReverse ? -1 : 1;
		curFrame = inReverse ? frames.Length - 1 : 0;
		framesDisplayed = 1;
	}

	internal void SetCurFrame(int index)
	{
		curFrame = index;
		framesDisplayed++;
	}

	// Moves to the next frame; false when a non-looping animation has no more frames (it stays on its last one).
	internal bool Step()
	{
		int next = curFrame + stepDir;
		if (next < 0 || next >= frames.Length)
		{
			if (!loop)
				return false;
			next = stepDir > 0 ? 0 : frames.Length - 1;
		}
		SetCurFrame(next);
		return true;
	}
}
