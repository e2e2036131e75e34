/*
 * A HUD button that, when released, asks the Custodiss game logic for the next round, which ends
 * its between-round summary wait.
 */
using UnityEngine;

public class VD_HudButtonNextRound : VD_HudButton
{
	
	private VD_MiniGameCustodissLogic mGameLogic;
	
	public override void Initialize ()
	{
		base.Initialize ();
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
	}
	
	public override void ApplyHudElementEffects()
	{
    	base.ApplyHudElementEffects();
		
		if(isElementPressUpAndFingerReleased())
		{
			mGameLogic.StartNewRound();
		}
	}
}
