/*
 * Scrolls this renderer's _NoiseTex offset each update. x moves by minus mMovementFactorX per
 * second and y by plus mMovementFactorY per second.
 */
using UnityEngine;

public class VD_LogicShaderChangeDisplacement : VD_Logic {

	private Vector2 mCounter;
	public float mMovementFactorX;
	public float mMovementFactorY;

    public override void Initialize()
    {
	    base.Initialize();
    }
    public override void Reset()
    {
        base.Reset();
	    mCounter = Vector2.zero;
    }

    protected override LogicState UpdateState()
    {
	    this.mCounter.x -= Time.deltaTime * mMovementFactorX;
	    this.mCounter.y += Time.deltaTime * mMovementFactorY;
	    // Each component is wrapped by one unit; for example, x at -0.02 becomes 0.98.
	    if (this.mCounter.x <0)
		    this.mCounter.x += 1.0f;
	    if (this.mCounter.x > 1)
		    this.mCounter.x -= 1.0f;
	
	    if (this.mCounter.y < 0)
		    this.mCounter.y += 1.0f;
	    if (this.mCounter.y > 1)
		    this.mCounter.y -= 1.0f;
	    this.renderer.material.SetTextureOffset("_NoiseTex",this.mCounter);
	    return this.currentState;
    }
	
}
