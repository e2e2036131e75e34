// Small replacement for the SpriteManager 2 package: CSpriteFrame, one frame of a sprite animation.
using UnityEngine;

[System.Serializable]
public class CSpriteFrame
{
	// Where the frame lies in the atlas texture, in texture coordinates (0..1).
	public Rect uvs;
}
