/*
 * Holds two terrains and matches them as an unordered pair by instance ID, so (A, B) also matches
 * (B, A).
 */
using UnityEngine;

public struct TerrainPair
{
    public VD_Terrain terrainPairA;
    public VD_Terrain terrainPairB;

    public bool IsTerrainPair(VD_Terrain terrainToTestA, VD_Terrain terrainToTestB)
    {
        return ((terrainToTestA.GetInstanceID() == terrainPairA.GetInstanceID()) && (terrainToTestB.GetInstanceID() == terrainPairB.GetInstanceID()))
            || ((terrainToTestA.GetInstanceID() == terrainPairB.GetInstanceID()) && (terrainToTestB.GetInstanceID() == terrainPairA.GetInstanceID()));
    }
};
