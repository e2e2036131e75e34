// Small replacement for the SpriteManager 2 package: SpriteAnimationPump, which steps every playing sprite animation once a frame.
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimationPump : MonoBehaviour
{
	// Sprites with an animation playing.
	static List<PackedSprite> playing = new List<PackedSprite>();

	internal static void Add(PackedSprite sprite)
	{
		if (!playing.Contains(sprite))
			playing.Add(sprite);
	}

	void Update()
	{
		for (int i = playing.Count - 1; i >= 0; i--)
		{
			if (playing[i] == null || !playing[i].StepAnim(Time.deltaTime))
				playing.RemoveAt(i);
		}
	}
}
