/*
 * Acts as the receiving end of an electricity link. Initialize spawns a VD_PaintElectricity beam
 * from the world manager's prefab, registers it as a logic object, then runs the base setup. A
 * generator calls ConnectToGenerator with a terrain path, which stores the generator id, draws the
 * beam and marks the receiver connected. When quads are removed, the two
 * CheckIfElectricityPathHasBeenCut methods ask the beam whether its path broke and disconnect if
 * so. Disconnect asks the physics manager to refresh for the stored generator and clears the beam
 * geometry.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(VD_PaintElectricity))]
public class VD_EnergyReciever : VD_EnergyPoint
{
    private VD_PaintElectricity paintElectricity;
    
    private int currentConnectedGeneratorId;
    
    public int widthQuadReciever = 30;
    
    public int heightQuadReciever = 30;
        
    public bool lightManaged = false;
    
    public override void Initialize()
    {        
        VD_GameWorldManager gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        
        GameObject electricityBeam = (GameObject)Instantiate(gameWorldManager.paintElectricityPrefab, Vector3.zero, Quaternion.identity);
        electricityBeam.SendMessage("Initialize",SendMessageOptions.DontRequireReceiver);
        
        paintElectricity = electricityBeam.GetComponent<VD_PaintElectricity>();
        gameWorldManager.AddLogicObject(paintElectricity.GetComponent<VD_Logic>());       
        
        // Runs after paintElectricity is assigned, so the base setup, and any Disconnect it leads
        // to, can use the beam.
        base.Initialize();      
    }
    
    public void CheckIfElectricityPathHasBeenCut(VD_Quad electricityRemoved)
    {
        if(IsConnected() && paintElectricity.CheckIfPathHasBeenDisconnected(electricityRemoved))
            Disconnect();
    }
    
    public void CheckIfElectricityPathHasBeenCutOutside(VD_Quad electricityRemoved)
    {
        if(IsConnected() && paintElectricity.CheckIfPathHasBeenDisconnectedOutside(electricityRemoved))
            Disconnect();
    }
    
    public override void Reset()
    {
        base.Reset();
        // base.Reset runs Disconnect first, so a connected receiver still reports its old
        // generator id to ActivateRefreshYellow before the id is cleared to -1.
        currentConnectedGeneratorId = -1;   
    }
    
    public void ConnectToGenerator(int generatorId, ref List<TerrainPosition> path, Vector3 generatorPos)
    {    
        currentConnectedGeneratorId = generatorId;        
        
        // The beam is placed just in front of the generator in depth: a generator at z 5 gives a
        // beam at 4.99.
        paintElectricity.SetElectricityPath(ref path, transform.position, generatorPos, generatorPos.z-0.01f);       
        
        isConnected = true;
    }   
    
    public bool IsConnected(int generatorId)
    {
        // A receiver linked to one generator answers false for every other id.
        return isConnected && generatorId == currentConnectedGeneratorId;
    }
    
    public void SetSignalLight(bool on)
    {        
    }
    
    public override void Disconnect()
    {
        // Only a link that was live triggers the refresh; the beam geometry is cleared either way.
        if(isConnected)
            physicsManager.ActivateRefreshYellow(currentConnectedGeneratorId);
        
        isConnected = false;        
        
        paintElectricity.ClearGeometry();       
    }
    
    public override void UpdateLogic()
    {    
        base.UpdateLogic();
    }
}
