/*
 * Shared base of the two song-list buttons. It finds the profile and game world managers and the
 * "NewContent" marker child, and hides that marker whenever the button leaves the HUD.
 * ForceNormalMesh lets either button reset its partner's look through OtherSongButton.
 */
using UnityEngine;

public class VD_HudButtonSongs : VD_HudButton
{
	public Mesh SelectedTouchedMesh ;
	protected VD_ProfileManager mProfileManager ;
	public VD_HudButtonSongs OtherSongButton ;
	protected GameObject mNewContent ;
	protected VD_GameWorldManager mGameWorldManager;
	public SettingsUnviewedElements UnviewedEvent; 
	
	public override void Initialize()
	{
		base.Initialize ();
		
		mProfileManager = (VD_ProfileManager)FindObjectOfType(typeof(VD_ProfileManager));
		// A child named NewContent is required; if it is missing, reading gameObject from the null
		// result throws here.
		mNewContent = transform.FindChild("NewContent").gameObject ;
		mGameWorldManager = (VD_GameWorldManager)FindObjectOfType( typeof(VD_GameWorldManager) ) ;
	}
	
	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();
		mNewContent.renderer.enabled = false ;
	}

	public void ForceNormalMesh()
	{
		meshFilter.sharedMesh = normalMesh;
	
		if(meshFilter.sharedMesh != null)
		{
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
