/*
 * Slider widget built on a button. While it is touched, the finger's relative X is mapped through
 * the margins to a value in 0..1, stored, and shown by moving the HudSlidingBarValue child.
 * Subclasses react by overriding OnUpdateSlidingBarValue, which runs when the value changes. The
 * left and right intro actions nudge the value by a tenth of the margin.
 */
using UnityEngine;

public class VD_HudSlidingBar : VD_HudButton {
	
	GameObject slidingBarValue;	
	protected float currentSlidingBarValue;
	/// <summary>
	/// Fraction of the bar width at each end: positions below it map to 0, and positions above 1 -
	/// margin map to 1.
	/// </summary>
	public float margin = 0.2f; /// [0, 0.5]
	
	protected bool mForceSelectedMesh = false;
	
	public override void Initialize () {
		base.Initialize();
		slidingBarValue = transform.FindChild("HudSlidingBarValue").gameObject;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		mForceSelectedMesh = false;
	}
	
	public override void ForceSelectedClickMesh(bool aForce)
	{
		mForceSelectedMesh = aForce;
		isTouched = true;
		SetTouched(false);
	}
	
	public void SetSlidingBarValue(float slidingBarValue) {
		
		float prevSlidingBarValue = currentSlidingBarValue;
		currentSlidingBarValue = slidingBarValue;
		if(currentSlidingBarValue < 0) {
			currentSlidingBarValue = 0;
		}
		if(currentSlidingBarValue > 1) {
			currentSlidingBarValue = 1;
		}
		
		UpdateSlidingBarValuePosition();
		
		// The hook runs only on an actual change after clamping, so input beyond an end does not
		// repeat it.
		if(prevSlidingBarValue != currentSlidingBarValue)
		{
			OnUpdateSlidingBarValue(currentSlidingBarValue);
		}
	}
	
	public override void OnAddedToHudManager ()
	{
		base.OnAddedToHudManager ();
		slidingBarValue.renderer.enabled = true;
		UpdateSlidingBarValuePosition();
	}
	
	public override void OnRemovedFromHudManager ()
	{
		base.OnRemovedFromHudManager ();
		slidingBarValue.renderer.enabled = false;
	}
	
	protected virtual void OnUpdateSlidingBarValue(float slidingValue)
	{
		///nothing
	}
	
	/// pos and value from 0 to 1
	float PositionToValue(float newPos)
	{
		// With margin 0.2 the live span is 0.6: position 0.5 gives 0.3/0.6 = 0.5, 0.1 gives 0 and
		// 0.85 gives 1. A margin of 0.5 leaves no span, so the division is skipped.
		float value = newPos;
		value -= margin;
		if(value < 0) {
			value = 0;
		}
		else if(value > 1 - margin * 2) {
			value = 1;
		}
		else if(1 - margin * 2 != 0) {
			value /= (1 - margin * 2);
		}
		
		return value;
	}
	
	float ValueToPosition(float slidingValue)
	{		
		float pos = slidingValue;
		float aux = 1;
		if(1 - margin*2 != 0)
		{
			aux = 1/(1 - margin*2);
		}
		// Dividing by aux multiplies by (1 - 2*margin), the inverse of PositionToValue: value 0.5
		// with margin 0.2 gives 0.5*0.6 + 0.2 = 0.5.
		pos /= aux;
		pos += margin;
		return pos;
	}
	
	protected void UpdateSlidingBarValuePosition() {
		// Position 0 puts the marker at +width/2 in local X, and position 1 puts it at -width/2.
		slidingBarValue.transform.localPosition = new Vector3(-quad.width * ValueToPosition(currentSlidingBarValue) + quad.width * 0.5f, slidingBarValue.transform.localPosition.y, slidingBarValue.transform.localPosition.z);
	}
	
	public float GetSliderValue()
	{
		return currentSlidingBarValue;
	}

	public override void ApplyHudElementEffects() {
		
		if(mForceSelectedMesh)
			meshFilter.sharedMesh = touchedMesh;
		else {
			SetTouched (isElementActivated());
		}
		
		if(isElementActivated()) {
			float pos = relativeClickPosition.x;
						
			SetSlidingBarValue(PositionToValue(pos));
		}
	}
	
	public override void DoLeftIntroAction ()
	{
		float newPos = currentSlidingBarValue - margin * 0.1f;
		if(newPos > 1)
		{
			newPos = 1;
		}
		SetSlidingBarValue(newPos);
		// Calls the hook again, even when the value was already at a limit and did not change.
		OnUpdateSlidingBarValue(currentSlidingBarValue);
	}
	
	public override void DoRightIntroAction ()
	{
		float newPos = currentSlidingBarValue + margin * 0.1f;
		if(newPos < 0)
		{
			newPos = 0;
		}
		SetSlidingBarValue(newPos);
		OnUpdateSlidingBarValue(currentSlidingBarValue);
	}
}
