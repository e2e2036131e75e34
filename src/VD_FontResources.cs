/*
 * Holds inspector-set font, material and texture for the normal font.
 */
using UnityEngine;

public class VD_FontResources : MonoBehaviour {
	
	//Normal Font
	public Font NormalFont;
	public Material NormalMaterial;
	public Texture NormalTexture;
	
}
