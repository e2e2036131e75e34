/*
 * Places magenta fogs only where the terrain reports NonTraspasableNonPaintable. Up to
 * maxFindIterations random points in the spawn rectangle are tried, and the fog falls back to the
 * target node's position when none qualifies. Initialize looks up the physics manager and the
 * terrain under the spawner, which later lookups reuse.
 */
using UnityEngine;

public class VD_SpawnerMagentaEffect : VD_MovingFoggySpawner 
{
    /////////////////////////////////////////////////////////////////
    public float maxFindIterations = 40.0f;

    private VD_Terrain terrain = null;
    private VD_PhysicsManager physicsManager = null;

    /////////////////////////////////////////////////////////////////
    public override void Initialize()
    {
        base.Initialize();

        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;

        Vector2 texturePos = Vector2.zero;
        // Stores the terrain under the spawner; each search lookup passes it back in.
        terrain = physicsManager.CalculateCurrentTerrain(transform.position, null, ref texturePos);
    }

    // Returns a random position within the spawn range
    private Vector3 GetNextSearchPosition(Vector3 currentPosition)
    {
        // Draws a new point in the same rectangle as the base class, without using the previous
        // point.
        float randX = (Random.value - 0.5f);
        float randY = (Random.value - 0.5f);
        float extendedPosX = transform.position.x + (randX * spawnRangeWidth);
        float extendedPosY = transform.position.y + (randY * spawnRangeHeight);
        return new Vector3(extendedPosX, extendedPosY, transform.position.z + zDisplacement);
    }

    // Spawns a fog in the next void space in the level. 
    // If there are no more void spaces, we do not spawn.
    protected override Vector3 CalculateSpawnPosition()
    {
        Vector2 texturePosition = Vector2.zero;

        bool foundVoidPosition = false;
        int numIterations = 0;

        Vector3 currentPosition = base.CalculateSpawnPosition();

        while (foundVoidPosition == false && numIterations < maxFindIterations)
        {
            physicsManager.CalculateCurrentTerrain(currentPosition, terrain, ref texturePosition);

            // Texture coordinates are truncated to whole pixels before the colour lookup.
            if (terrain.GetColor((int)texturePosition.x, (int)texturePosition.y) == TerrainColor.NonTraspasableNonPaintable)
            {
                foundVoidPosition = true;
            }
            else
            {
                currentPosition = GetNextSearchPosition(currentPosition);
            }

            numIterations++;
        }

        if (foundVoidPosition)
        {
            return currentPosition;
        }
        else
        {
            // When every sample misses, the fog is still placed, at the node's position with no z
            // offset.
            return movingToNode.transform.position;
        }
    }
}
