/*
 * Lets only a grounded, moving body that is not touching brown terrain underfoot set the trigger
 * off, then leaves the final decision to the base check.
 */
using UnityEngine;

public class VD_LogicSleepingTrigger : VD_LogicBornTrigger {

    protected override bool CanActivateTrigger(VD_Physics p) {
        if (p.IsGrounded() && p.isMoving) {
            // No terrain contact underfoot, or a non-Brown floor colour, passes on.
            if (!p.collisionInfo.Floor.collisionWithTerrain.hasCollided || 
                 p.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Brown) {
                return base.CanActivateTrigger(p);
            }
        }

        return false;
    }
}
