/*
 * Animates this renderer's material every update. The threshold band swings on a sine wave, an
 * added tint pulses, and two offsets scroll the void, sky and grayscale textures in x, each
 * wrapped at zero. Reset puts both offsets back to zero.
 */
using UnityEngine;

public class VD_LogicShaderChangeThreshold : VD_Logic {

	
    public float mThresholdPoint;
    public float mThresholdDistance;
    public float mVelocity;
    public float mVelocityLava;
    private float mOffsetLavaX = 0.0f;
    public float mVelocityRoca;
    private float mOffsetRocasX = 0.0f;

    public override void Initialize()
    {
	    base.Initialize();
    }
    public override void Reset()
    {
        base.Reset();
        this.mOffsetLavaX = 0.0f;
        this.mOffsetRocasX = 0.0f;
    }

    protected override LogicState UpdateState()
    {
	    // The band centre swings between mThresholdPoint minus 1.5 times the distance and plus 0.5
	    // times it. Min and max sit half a distance on each side. Example: point 1 and distance
	    // 0.4 move the centre from 0.4 to 1.2.
	    float threshold = Mathf.Sin(Time.time*this.mVelocity)*this.mThresholdDistance  + this.mThresholdPoint - mThresholdDistance*0.5f;
	
	    float d = this.mThresholdDistance / 2.0f;
	    
	    Color cAdd = new Color(0.2f,0.1f,0.0f,0.0f);
	    // f runs from 0 to 2, so the tint's red goes from 0 to 0.4 and its green from 0 to 0.2.
	    float f = Mathf.Sin(Time.time*2.0f) + 1.0f;
	    cAdd.r *= f;
	    cAdd.g *= f;
	    this.renderer.material.SetFloat("_ThresholdMin",threshold - d);
	    this.renderer.material.SetFloat("_ThresholdMax",threshold + d);
        this.renderer.material.SetFloat("_ThresholdDif",this.mThresholdDistance);
	    this.renderer.material.SetColor("_AddColor",cAdd);
	
	    this.mOffsetLavaX -= Time.deltaTime * this.mVelocityLava;
	    if (this.mOffsetLavaX < 0)
		    this.mOffsetLavaX += 1.0f;
	    this.renderer.material.SetTextureOffset("_VoidTexture",new Vector2(this.mOffsetLavaX,0.0f));
	
	    this.mOffsetRocasX -= Time.deltaTime * this.mVelocityRoca;
	    if(this.mOffsetRocasX < 0)
		     this.mOffsetRocasX += 1.0f;
        this.renderer.material.SetTextureOffset("_SkyTexture",new Vector2(this.mOffsetRocasX,0.0f));
        this.renderer.material.SetTextureOffset("_GrayScaleTexture", new Vector2(this.mOffsetRocasX, 0.0f));
        return this.currentState;
    }
}
