/*
 * An arrow button that, on release, steps the resolution index held by the scene's
 * VD_HudScreenResolutionApply. It steps forward, or backward when Left is set, and wraps at both
 * ends.
 */
using UnityEngine;

public class VD_HudScreenResolutionButton : VD_HudButton
{
	public bool Left;
	
	private VD_HudScreenResolutionApply applyButton;
	
	#region Constructor
	public VD_HudScreenResolutionButton() { }
	#endregion
	
	#region Initialization
	public override void Initialize ()
	{
		base.Initialize ();
		applyButton = FindObjectOfType(typeof(VD_HudScreenResolutionApply)) as VD_HudScreenResolutionApply;
	}
	
	public override void Reset()
	{
		base.Reset();
	}
	#endregion
	
	#region Behaviour
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		if(isElementPressUpAndFingerReleased()) 
		{
			if(Left) SetPreResolution();
			else SetNextResolution();
		}
		
	}
	#endregion
	
	#region Overridden SetTouched
	public override void SetTouched(bool touched)
	{
		base.SetTouched(touched);
	}
	#endregion
	
	#region Private Methods
	private void SetNextResolution()
	{
		// The modulo wraps past the end: with 4 resolutions, index 3 becomes (3+1)%4 = 0.
		int nextResolutionIndex = (applyButton.GetCurrentIndexResolution() + 1)%VD_ConfigurationManager.GetInstance().GetResolutions().Length;
		applyButton.SetCurrentIndexResolution(nextResolutionIndex);
	}
	
	private void SetPreResolution()
	{
		// C# % keeps the sign of a negative value, so stepping back uses an explicit check
		// instead: index 0 gives -1, which becomes Length-1, for example 3 when there are 4
		// entries.
		int preResolutionIndex = (applyButton.GetCurrentIndexResolution() - 1);
		if(preResolutionIndex < 0)
		{
			preResolutionIndex = VD_ConfigurationManager.GetInstance().GetResolutions().Length-1;
		}
	
		applyButton.SetCurrentIndexResolution(preResolutionIndex);
	}
	#endregion
}
