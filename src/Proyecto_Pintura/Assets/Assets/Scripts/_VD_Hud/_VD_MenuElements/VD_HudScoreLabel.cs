/*
 * A text label whose text ID is chosen when it is added to the hud: congratulations if the
 * minigame score reaches the bronze medal points, otherwise trymore.
 */
using UnityEngine;

public class VD_HudScoreLabel : VD_HudText
{
	private VD_MiniGameController miniGameController;
	
	public VD_HudScoreLabel() { }

	public override void Initialize ()
	{
		base.Initialize ();
		miniGameController = FindObjectOfType(typeof(VD_MiniGameController)) as VD_MiniGameController;
	}
	
	public override void OnAddedToHudManager ( )
	{
		if(miniGameController.GetPuntuation() >= miniGameController.mBronzeMedalPoints)
		{
			textID = "congratulations";
		}
		else 
		{
			textID = "trymore";
		}
		
		base.OnAddedToHudManager ();
		
	}
}
