/*
 * Pulses groups of spikes and pistons on a fixed cycle. Initialize marks each non-null member as
 * managed, and LateUpdate counts currentTime down. On reaching zero it restarts the cycle and
 * pulses a group only if that group reports itself ready.
 */
using UnityEngine;

public class VD_LogicTimerManager : VD_Logic {

	public VD_Spikes[] spikes;
	public VD_Piston[] piston;
	
	public float cycleTime;
	public float currentTime;
	
	public override void Initialize ()
	{
		for (int i = 0; i < spikes.Length; i++) {
			if (spikes [i] != null)
				spikes [i].isManaged = true;
		}
		
		for (int i = 0; i < piston.Length; i++) {
			if (piston[i] != null)
				piston [i].isManaged = true;
		}
		
		base.Initialize();
	}
	
	public override void Reset ()
	{
		base.Reset();
		currentTime = cycleTime;
	}
	
	public override void LateUpdate ()
	{
		base.LateUpdate ();
		currentTime -= Time.deltaTime;
		
		if (currentTime <= 0) {
			currentTime = cycleTime;
			MakeAPulse();
		}
	}
	
	protected void MakeAPulse ()
	{
		if (PreparedToSpikePulse()) {
			for (int i = 0; i < spikes.Length; i++) {
				if (spikes[i] != null) {
					spikes[i].Pulse(); 
				}
			}
		}
		
		if (PreparedToPistonPulse()) {
			for (int i = 0; i < piston.Length; i++) {
				if (piston[i] != null) {
					piston[i].Pulse(); 
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false as soon as one moving spike is neither at its top while moving up nor at maxY
	/// or below while moving down. It also returns false when no spike has movingSpikes set, so
	/// such a group never pulses.
	/// </summary>
	protected bool PreparedToSpikePulse ()
	{
		bool avalaible = false;
		
		for (int i = 0; i < spikes.Length; i++) {
			if (spikes [i] != null) {
				if (spikes [i].movingSpikes) { 
					if ( (spikes [i].transform.position.y >= spikes [i].maxY) && spikes [i].movingUp && !spikes[i].returning) { // MAX UP
						avalaible = true;
					}
					else if ( (spikes [i].transform.position.y <= spikes [i].maxY) && !spikes [i].movingUp && !spikes[i].returning){ // MAX DOWN
						avalaible = true;
					}
					else {
						return false;	
					}
				}
			}
		}
		
		return avalaible;
	}
	
	protected bool PreparedToPistonPulse () 
	{
		bool avalaible = false;
		
		for (int i = 0; i < piston.Length; i++) {
			if (piston[i] != null) {
				if ( piston[i].stoppedTop ) {
					avalaible = true;
				}
				else {
					return false;
				}
			}
		}
		return avalaible;
	}
}
