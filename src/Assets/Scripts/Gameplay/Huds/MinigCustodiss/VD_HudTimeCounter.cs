/*
 * Shows the time elapsed since the current round was set up, truncated to whole seconds.
 */
using UnityEngine;

public class VD_HudTimeCounter : VD_HudText
{
	private VD_MiniGameCustodissLogic mGameLogic;
	
	public override void Initialize ()
	{
		base.Initialize ();
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
	}
	
	public override void UpdateText()
	{
		if(!doNotLoadText)
		{
			SetText(((int)mGameLogic.GetTimerCount()).ToString());
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
