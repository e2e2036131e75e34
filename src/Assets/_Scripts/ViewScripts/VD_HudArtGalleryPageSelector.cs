/*
 * Art gallery page marker that swaps between a selected and a non-selected mesh. It recomputes its
 * mesh dimensions and HUD quad after each swap so its HUD area matches the mesh shown.
 */
using UnityEngine;

public class VD_HudArtGalleryPageSelector : VD_HudElementTextured
{
	public Mesh selectedMesh;
	public Mesh nonSelectedMesh;
	public int mPage;
	
	private MeshFilter mMeshFilter;
	
	// Use this for initialization
	public override void Initialize()
	{
		base.Initialize();
		mMeshFilter = GetComponent<MeshFilter>();
        mMeshFilter.sharedMesh = nonSelectedMesh;
     }
	
	public void Activate()
	{
		mMeshFilter.sharedMesh = selectedMesh;
		CalculateMeshDimensions();
		RecalculateHudQuad();
	}
	
	public void Disactivate()
	{
		mMeshFilter.sharedMesh = nonSelectedMesh;
		CalculateMeshDimensions();
		RecalculateHudQuad();
	}

}
