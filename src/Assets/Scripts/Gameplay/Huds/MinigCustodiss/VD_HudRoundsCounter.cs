/*
 * Shows the controller's round count with an optional prefix, and shows nothing while the count is
 * zero or less.
 */
using UnityEngine;

public class VD_HudRoundsCounter : VD_HudText
{
	private VD_MiniGameController mGameLogic;
	private string mPreText;
	public override void Initialize ()
	{
		base.Initialize ();
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameController)) as VD_MiniGameController;
		mPreText = string.Empty;
	}
	
	public override void UpdateText()
	{
		if(!doNotLoadText)
		{
			int puntuacion = mGameLogic.GetRoundCount();
			
			if(puntuacion > 0)
			{
				// For example, prefix "Round: " with a count of 3 shows "Round: 3".
				SetText(mPreText + puntuacion.ToString());
			}
			else
			{
				SetText(string.Empty);
			}
			
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
	
	public void SetPreText(string aText)
	{
		mPreText = aText;
	}
}
