/*
 * Holds an energy endpoint's link to the terrain. Initialize finds the scene's physics manager and
 * asks which terrain and pixel lie under this object's position, caching both for the getters.
 * Reset calls the virtual Disconnect, which is empty here and overridden by VD_EnergyReciever, the
 * class that also sets isConnected.
 */
using UnityEngine;

public class VD_EnergyPoint : VD_Logic 
{
    protected VD_PhysicsManager physicsManager = null;
    
    private Vector2 connectionPixel;
    private VD_Terrain connectionTerrain;
    
    protected bool isConnected = false;
    
    public override void Initialize()
    {
        base.Initialize();
        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
        connectionPixel = CalculateConnectionPixelAndTerrain(out connectionTerrain);                    
    }
    
    public override void Reset()
    {
        base.Reset();
        Disconnect();
    }
    
    private Vector2 CalculateConnectionPixelAndTerrain(out VD_Terrain pixelTerrain)
    {
        Vector2 pixel = Vector2.zero;
        // The pixel comes back through ref and the terrain as the return value; both are taken
        // once at Initialize, so they describe the position at that moment.
        pixelTerrain = physicsManager.CalculateCurrentTerrain(transform.position, null, ref pixel);
                
        return pixel;        
    }
    
    public Vector2 GetEnergyConnectionPixel()
    {
        return connectionPixel;
    }
        
    public VD_Terrain GetEnergyConnectionTerrain()
    {
        return connectionTerrain;
    }
    
    public bool IsConnected()
    {
        return isConnected;   
    }
    
    public virtual void Disconnect()
    {
    }
}
