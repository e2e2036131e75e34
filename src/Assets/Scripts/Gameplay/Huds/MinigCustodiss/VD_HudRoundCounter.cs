/*
 * Shows the round countdown in whole seconds, or nothing when it falls outside 0 to 30.
 */
using UnityEngine;

public class VD_HudRoundCounter : VD_HudText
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
			int preText = (int)mGameLogic.GetRoundTimer();
			
			// The timer starts at 31.0, which truncates to 31 and shows blank for an instant.
			// Truncation toward zero turns -0.4 into 0, so "0" can still show just past expiry.
			if(preText <= 30 && preText >= 0)
			{
			SetText(preText.ToString());
			}
			else
			{
				SetText(string.Empty);
			}
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
