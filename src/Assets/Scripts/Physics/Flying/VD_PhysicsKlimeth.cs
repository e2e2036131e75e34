/*
 * A character whose landings on red, blue, yellow, brown or green terrain are treated as black.
 */
using UnityEngine;

public class VD_PhysicsKlimeth : VD_PhysicsCharacter
{
    #region Effect Methods

    protected override void ApplyColorEffect(VD_Collision collision)
    {        
        if (collision.direction == Direction.Down)
        {
            // Both the incoming collision and the stored floor collision are recolored before
            // base.ApplyColorEffect runs, so the base handling sees black.
            if (collision.collisionColor == TerrainColor.Red || collision.collisionColor == TerrainColor.Blue || collision.collisionColor == TerrainColor.Yellow || collision.collisionColor == TerrainColor.Brown || collision.collisionColor == TerrainColor.Green)
            {                
                collision.collisionColor = TerrainColor.Black;
                collisionInfo.Floor.collisionWithTerrain.collisionColor = TerrainColor.Black;
            }
        }

        base.ApplyColorEffect(collision);
    }

    #endregion Effect Methods
}
