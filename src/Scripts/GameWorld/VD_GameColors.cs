using UnityEngine;

// Colours of the game (child of the game world manager): the colour of the assets of each world and of each
// paint colour, and the colour of the Born aura for each paint colour in each world (worlds 0 to 5).
public class VD_GameColors : MonoBehaviour
{
	[System.Serializable]
	public class ColorsByTerrainColor
	{
		public Color white = Color.white;
		public Color black = new Color(0.1f, 0.1f, 0.1f);
		public Color blue = new Color(0.2f, 0.55f, 1.0f);
		public Color red = new Color(1.0f, 0.25f, 0.15f);
		public Color yellow = new Color(1.0f, 0.9f, 0.2f);
		public Color green = new Color(0.35f, 0.85f, 0.3f);
		public Color brown = new Color(0.6f, 0.4f, 0.2f);
		
		public Color GetColor(TerrainColor color)
		{
			switch (color)
			{
				case TerrainColor.Black:
					return black;
				case TerrainColor.Blue:
					return blue;
				case TerrainColor.Red:
					return red;
				case TerrainColor.Yellow:
					return yellow;
				case TerrainColor.Green:
					return green;
				case TerrainColor.Brown:
					return brown;
				default:
					return white;
			}
		}
	}
	
	// World00 (Black), World01 (Blue), World02 (Green), World03 (Brown), World04 (Red), World05 (Yellow)
	public Color[] worldAssetColors = new Color[] {
		new Color(0.1f, 0.1f, 0.1f),
		new Color(0.2f, 0.55f, 1.0f),
		new Color(0.35f, 0.85f, 0.3f),
		new Color(0.6f, 0.4f, 0.2f),
		new Color(1.0f, 0.25f, 0.15f),
		new Color(1.0f, 0.9f, 0.2f)
	};
	
	public ColorsByTerrainColor assetColors = new ColorsByTerrainColor();
	
	public ColorsByTerrainColor[] worldBornAuraColors = new ColorsByTerrainColor[] {
		new ColorsByTerrainColor(),
		new ColorsByTerrainColor(),
		new ColorsByTerrainColor(),
		new ColorsByTerrainColor(),
		new ColorsByTerrainColor(),
		new ColorsByTerrainColor()
	};
	
	public Color GetBornAuraColor(int worldNumber, TerrainColor color)
	{
		return worldBornAuraColors[worldNumber].GetColor(color);
	}
	
	public Color GetAssetColor(int worldNumber)
	{
		return worldAssetColors[worldNumber];
	}
	
	public Color GetAssetColor(TerrainColor color)
	{
		return assetColors.GetColor(color);
	}
}
