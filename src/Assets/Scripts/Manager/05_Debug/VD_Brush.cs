/*
 * Holds a brush material whose texture is chosen from the level's brushes by this brush's paint
 * color, and passes alpha-mask lookups on to the scene's brush manager. Initialize has to run
 * before the other methods, since it finds the manager and creates the material they use.
 */
using System;
using UnityEngine;

public class VD_Brush : MonoBehaviour {
	
	
   	private VD_BrushManager brushManager;

    private Material brushMaterial;

   	public TerrainColor paintColor;
	private Color currentBrushColorMask;

   	public char GetAlphaMaskValue(float u, float v){
   		return brushManager.GetAlphaMaskValue(u, v);
   	}
   
    public void SetLevelBrushTexture(VD_LevelBrushes levelBrushes){
		this.brushMaterial.mainTexture = levelBrushes.GetBrushTexture(this.paintColor);
    }

    public void ReleaseBrushMaterial(){
		this.brushMaterial.mainTexture = null;
    }

    public Material GetMaterial () {
    	return brushMaterial;
    }

    public void Initialize(){
   		brushManager = UnityEngine.Object.FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;	
    
   		brushMaterial =  new Material(Shader.Find("Unlit/Transparent"));
    }
}
