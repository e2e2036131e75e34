/*
 * Once a press on this button ends with the finger released, asks the achievements manager, found
 * in Initialize, to go to pageToSet.
 */
using UnityEngine;

// NextPageButton and PreviousPageButton of the achievements screen
public class VD_HudAchievementsChangePage : VD_HudButton
{
	public int pageToSet;
	
	private VD_HudAchievementsManager achievementsManager = null;
	
	public override void Initialize ()
	{
		base.Initialize ();
		achievementsManager = FindObjectOfType(typeof(VD_HudAchievementsManager)) as VD_HudAchievementsManager;
	}
	
	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();
		
		if (isElementPressUpAndFingerReleased())
		{
			achievementsManager.SetPage(pageToSet);
		}
	}
}
