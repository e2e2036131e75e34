/*
 * Switches a textured HUD element between two meshes to show its selected state. It then measures
 * the size and click area again so input matches the new mesh.
 */
using UnityEngine;

public class VD_HudWorldSelector : VD_HudElementTextured
{
    public Mesh selectedMesh;
    public Mesh nonSelectedMesh;
    
    MeshFilter meshFilter;
    
    public int world;
    
    public override void Initialize ()
    {
        base.Initialize();
        this.meshFilter = this.GetComponent<MeshFilter>();    
    }
    
    public void SetSelected(bool selected)
    {
        if(selected)
        {
            meshFilter.sharedMesh = this.selectedMesh;
        }
        else
        {
            this.meshFilter.sharedMesh = this.nonSelectedMesh;
        }
        this.CalculateMeshDimensions();
        this.RecalculateHudQuad();
    }
}
