/*
 * Maps a terrain color to one of five brush textures set in the inspector, using a plain switch
 * with no state.
 */
using UnityEngine;

public class VD_LevelBrushes : MonoBehaviour {
	public Texture2D textureBlue;
	public Texture2D textureGreen;
	public Texture2D textureRed;
	public Texture2D textureBrown;
	public Texture2D textureYellow;
	

	public Texture2D GetBrushTexture(TerrainColor color)
	{
		
		switch (color)
		{
			case TerrainColor.Blue: {
				return textureBlue;
			}
			case TerrainColor.Red: {
				return textureRed;
				}
			case TerrainColor.Brown: {
				return textureBrown;
			}
			case TerrainColor.Green: {
				return textureGreen;
			}
			case TerrainColor.Yellow: {
				return textureYellow;
			}
			// Any other color, Black included, yields null, so callers must handle a missing
			// texture.
			default: return null;
		}
	}
}
