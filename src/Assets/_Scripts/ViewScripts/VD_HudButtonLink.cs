/*
 * Menu button that asks the game world manager to open the web link chosen by its link field on a
 * completed press.
 */
using UnityEngine;

public class VD_HudButtonLink : VD_HudMenuButton
{
	public WebLinks link;
	private VD_GameWorldManager gameWorldManager;
	
	public override void Initialize()
	{
		base.Initialize();
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
	}
	
	public override void Reset()
	{
		base.Reset();
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressUpAndFingerReleased())
		{
			gameWorldManager.OpenURL(link);
		}
	}
}
