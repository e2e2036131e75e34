using UnityEngine;

public class VD_PaintHintDisableTrigger : VD_LogicBornTrigger {
	
	// Two options on Reset: re-enable the PaintHint or let the PaintHint disable state changed
	// by their respectives signals
	public bool resetDisablingWhenDie;
	public VD_PaintHintTrigger[] paintHintsToDisable;
	
	public override void Reset ()
	{
		base.Reset();
		
		// When this is false, hints disabled by activation stay disabled after reset.
		if(resetDisablingWhenDie)
		{
			for (int i = 0; i < paintHintsToDisable.Length; i++)
			{
				paintHintsToDisable[i].SetDisabled(false);
			}
		}
	}
	
	public override void OnActivated()
	{
		base.OnActivated();
		
		// Every entry must be non-null, because there is no null check here.
		for (int i = 0; i < paintHintsToDisable.Length; i++)
		{
			paintHintsToDisable[i].SetDisabled(true);
		}
	}
}
