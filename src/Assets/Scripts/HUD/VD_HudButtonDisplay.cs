/*
 * A text button whose touched look follows navigation. While navigation is deactivated the button
 * is held in the touched state. Once navigation is reactivated, the button follows the element's
 * activated state again and plays the click sound on each press.
 */
using UnityEngine;

public class VD_HudButtonDisplay : VD_HudButtonWithText
{
	#region fields
	bool navigationActivated = false;
	#endregion

	#region initialize
	public override void Reset()
	{
		base.Reset();
		OnActivateNavigation();
	}
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		OnActivateNavigation();
	}
	
	public override void OnActivateNavigation()
	{
		base.OnActivateNavigation();
		SetTouched(false);
		navigationActivated = true;
	}
	
	public override void OnDeactivateNavigation()
	{
		base.OnDeactivateNavigation();
		SetTouched(true);
		navigationActivated = false;
	}
	#endregion

	#region update
	public override void ApplyHudElementEffects()
	{
		if(navigationActivated)
		{
			SetTouched(isElementActivated());
		}
		
		if(isElementPressDown())
		{
			PlaySound();
		}
	}
	#endregion
}
