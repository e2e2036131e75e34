/*
 * Tracks how long the born has been inside this trigger as a value kept between 0 and 5 seconds,
 * rising while inside and falling at the same rate while outside. Enter and exit events for the
 * born set insideZone, and Reset starts the value at 5 when the current checkpoint respawn point
 * lies inside the trigger's quad. VD_WindForce multiplies timeInside by 0.2 for its fog alpha, so
 * 5 gives alpha 1 and 0 gives alpha 0.
 */
using UnityEngine;

public class VD_WindControl : VD_LogicTrigger
{
    VD_PhysicsTrigger physicsTrigger;
    public bool insideZone = false;
    public float timeInside;

    public override void Initialize()
    {
        physicsTrigger = GetComponent<VD_PhysicsTrigger>();

        base.Initialize();
    }

    public override void Reset()
    {
        insideZone = false;
        timeInside = 0;
        // When respawning inside the zone, the value starts at its maximum instead of climbing
        // from 0.
        if (physicsTrigger.quad.IsPointInsideQuad(gameWorldManager.GetCurrentCheckPointRespawnPosition(), transform.position))
        {
            insideZone = true;
            timeInside = 5;
        }

        base.Reset();
    }

    protected override LogicState UpdateState()
    {
        if (insideZone)
        {
            // Example: at 4.99 with a 0.02 frame the value becomes 5.01 and is clamped to 5.
            if ((timeInside += Time.deltaTime) > 5)
            {
                timeInside = 5;
            }
        }
        else
        {
            if ((timeInside -= Time.deltaTime) < 0)
            {
                timeInside = 0;
            }
        }
        

        return currentState;
    }


    protected override void PhysicsTriggerExit(VD_Physics col)
    {
        base.PhysicsTriggerExit(col);
        if (gameWorldManager.IsBorn(col))
        {
            insideZone = false;
        }
    }

    protected override void PhysicsTriggerEnter(VD_Physics col)
    {
        base.PhysicsTriggerEnter(col);

        if (gameWorldManager.IsBorn(col))
        {
            insideZone = true;
        }
    }
}
