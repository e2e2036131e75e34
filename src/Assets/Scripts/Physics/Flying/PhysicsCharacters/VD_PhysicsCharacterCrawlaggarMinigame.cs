/*
 * A character whose collisions with roof objects do nothing, skipping the base roof handling.
 */
using UnityEngine;

public class VD_PhysicsCharacterCrawlaggarMinigame : VD_PhysicsCharacter
{
    #region Effect Methods

    protected override void ApplyObjectEffectRoof(VD_Collision collision)
    {      
        
    }

    #endregion Effect Methods
}
