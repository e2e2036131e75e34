/*
 * Slides an object sideways in and out as a timed intro. SetAlpha treats a value from 0 to 1 as a
 * fraction of displacement, added to the starting x. FadeIn enters Activated. After
 * activationDelay seconds the object fades in over about 1/fadeSpeed seconds. Entering Idle shows
 * it fully and puts the Klimeth player logic into its alert state. After idleTime seconds it fades
 * out and rests in Disactivated. ForceFadeIn jumps straight to the fully shown Idle state.
 */
using UnityEngine;

public class VD_LogicIntroKlimeth : VD_Logic {

    /// <summary>
    /// Alpha change per second; at 1.0 a full fade takes about one second.
    /// </summary>
    public float fadeSpeed = 1.0f;
    public float idleTime = 4.0f;
    public float activationDelay = 3.0f;
    public float displacement = 100;

    private float currentAlpha = 0.0f;
    private float currentIdleTime = 0.0f;
    /// <summary>
    /// Starting x, captured in Initialize; SetAlpha offsets the position from this value.
    /// </summary>
    private float initDisplacement = 0;
    private VD_GraphicsSprite sprite;
    private VD_LogicPlayerKlimeth klimeth;
    
    public override void Initialize()
    {
        base.Initialize();
        this.klimeth = (VD_LogicPlayerKlimeth)FindObjectOfType(typeof(VD_LogicPlayerKlimeth));
        this.initDisplacement = base.transform.position.x;
        this.sprite = this.GetComponent<VD_GraphicsSprite>();
	    this.sprite.SetAnimation("Idle",false,true);
    }
    /// <summary>
    /// Go to fade out
    /// </summary>
    public void FadeOut()
    {
        // The fade starts from the current alpha, so calling this during a fade-in slides back
        // from wherever the object is.
        this.ChangeState(LogicState.FadeOut);
    }
    /// <summary>
    /// Go to fade in
    /// </summary>
    public void FadeIn()
    {
        // Enters the delay state, not the fade itself. ChangeState zeroes the idle timer, so the
        // delay counts from this call.
        this.ChangeState(LogicState.Activated);
    }

    /// <summary>
    /// Set fade in.
    /// </summary>
    public void ForceFadeIn()
    {
        // Skips both the delay and the fade: entering Idle sets alpha to 1 at once and raises the
        // alert.
        this.ChangeState(LogicState.Idle);
    }
    /// <summary>
    /// Sets the alpha of this instance.
    /// </summary>
    /// <param name="alpha">Alpha.</param>
    public void SetAlpha(float alpha)
    {
        // Example: with displacement 100 and alpha 0.5, the object sits 50 units from
        // initDisplacement along x.
        this.transform.position = new Vector3(this.initDisplacement + (alpha*displacement),this.transform.position.y,this.transform.position.z);
    }

    /// <summary>
    /// Updates the state.
    /// </summary>
    /// <returns>The state.</returns>
    protected override LogicState UpdateState()
    {
        switch (this.currentState)
        {
            case LogicState.FadeIn:
               // Alpha can pass 1 for one frame before it is clamped. Example: 0.98 plus a 0.05
               // step gives 1.03, which is then set back to 1.0 and the state returns Idle.
               this.currentAlpha += Time.deltaTime * fadeSpeed;
               this.SetAlpha(this.currentAlpha);
               if (this.currentAlpha > 1.0f)
               {
                   this.currentAlpha = 1.0f;
                   this.SetAlpha(1.0f); 
                   return LogicState.Idle;
               }
               break;
            case LogicState.FadeOut:
               this.currentAlpha -= Time.deltaTime * fadeSpeed;
               this.SetAlpha(this.currentAlpha);
               if (this.currentAlpha < 0)
               {
                   this.currentAlpha = 0;
                   this.SetAlpha(0);
                   return LogicState.Disactivated; 
               }
                break;
            case LogicState.Idle:
                // currentIdleTime is shared by Idle and Activated. ChangeState zeroes it on
                // entering either state, so each wait is measured from its own start.
                this.currentIdleTime += Time.deltaTime;
                if (this.currentIdleTime > this.idleTime)
                {
                    return LogicState.FadeOut;
                }
                break;
            case LogicState.Activated:
                this.currentIdleTime += Time.deltaTime;
                if (this.currentIdleTime > this.activationDelay)
                {
                    return LogicState.FadeIn;
                }
                break;
            // Resting state with no exit of its own; only an outside call moves it on.
            case LogicState.Disactivated:
                break;
        }
 
        return this.currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.FadeIn:
                break;
            case LogicState.FadeOut:
                break;
    		case LogicState.Activated:
    			this.currentIdleTime = 0.0f;
    			break;
            case LogicState.Idle:
                this.currentAlpha = 1.0f;
                this.currentIdleTime = 0;
                this.SetAlpha(this.currentAlpha);
               // Uses the Klimeth logic found in Initialize. Both ForceFadeIn and a completed
               // fade-in reach this alert call.
               this.klimeth.ActivateAlertState();
                
                break;
            case LogicState.Disactivated:
                this.currentAlpha = 0.0f;
                this.SetAlpha(this.currentAlpha);
                break;
        }
        base.ChangeState(newState);
    }

}
