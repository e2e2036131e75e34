using UnityEngine;

/// <summary>
/// Performs the logic of the give eliminate alpha trigger
/// </summary>
public class VD_LogicGiveEliminateAlphaTrigger : VD_LogicBornTrigger {

    public AnimatedUV aUV;
    private bool oneTimeTrigger = false;
    public Material accelerometerMat;
    public Material normalMat;


    /// <summary>
    /// Performs the exit physics trigger
    /// </summary>
    /// <param name="col">exiting object</param>
    protected override void PhysicsTriggerExit(VD_Physics col)
    {
        // Fade time is 5 minus timeToReach, except exactly 5 gives 5. For example, timeToReach 2
        // gives timeToFade 3.
        if (this.aUV.timeToReach == 5.0f) { this.aUV.timeToFade = 5.0f; }
        else { this.aUV.timeToFade = 5.0f - this.aUV.timeToReach; }
        
        // This switches to removing alpha on every exit, whether or not the leaving object was
        // counted.
        this.aUV.GIVEALPHA = false;
        this.aUV.ELIMINATEALPHA = true;
        this.aUV.SETCOLOR = false;
        base.PhysicsTriggerExit(col);
    }

    /// <summary>
    /// Peforms the entering physics trigger
    /// </summary>
    /// <param name="col">entering objects</param>
    protected override void PhysicsTriggerEnter(VD_Physics col)
    {

        // Giving alpha happens on the first enter only. Reset here does not clear oneTimeTrigger.
        if (!oneTimeTrigger)
        {
            this.aUV.GIVEALPHA = true;
            this.aUV.ELIMINATEALPHA = false;
            this.aUV.SETCOLOR = false;
            this.aUV.timeToFade = 5.0f - this.aUV.timeToReach;
            oneTimeTrigger = true;
        }
        base.PhysicsTriggerEnter(col);
    }
    /// <summary>
    /// Initialize the object
    /// </summary>
    public override void Initialize()
    {
        VD_HudManager hudManager = (VD_HudManager)FindObjectOfType(typeof(VD_HudManager));
        // The material is picked once, from the HUD mode at Initialize.
        if (hudManager.GetHudMode() == HudMode.Accelerometer)
        {
            this.renderer.material = this.accelerometerMat;
        }
        else
        {
            this.renderer.material = normalMat;
        }
        base.Initialize(); ;
    }
    /// <summary>
    /// Reset the object info
    /// </summary>
    public override void Reset()
    {
        base.Reset();
    }
	
}
