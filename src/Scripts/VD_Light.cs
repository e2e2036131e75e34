/*
 * Makes a light flicker between two "on" meshes or two "off" meshes every timeBetweenChanges
 * seconds, with the public on field choosing the pair. UpdateState switches between Activated and
 * Disactivated whenever on disagrees with the current state. ChangeState shows the first mesh of
 * the new pair.
 */
using UnityEngine;

public class VD_Light : VD_Logic {

	public Mesh lightOn1 = null;
	public Mesh lightOn2 = null;
	public Mesh lightOff1 = null;
	public Mesh lightOff2 = null;
	
	private MeshFilter meshFilter;

	public float timeBetweenChanges = 0.5f;
	private bool pass1 = true;
	private float currentTime;

	public bool on = false;

	public override void Initialize()
	{
		meshFilter = GetComponent<MeshFilter>();
        
		base.Initialize();
	}

	public override void Reset()
	{
		// Integer Random.Range excludes its max, so r is 0 to 49 and the first swap waits 0 to
		// 0.49 s, staggering lights that reset together.
		float r = Random.Range(0, 50);

		r *= 0.01f;
		currentTime = r;

		on = false;

		base.Reset();
	}

	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Activated:

			if(on){
				currentTime -= Time.deltaTime;
				if(currentTime <= 0.0f){
					currentTime = timeBetweenChanges;
					
					// pass1 picks the next mesh and is not touched by Reset, so a light keeps its
					// alternation phase across resets.
					if(pass1){
						pass1 = false;
						meshFilter.mesh = lightOn2;
					}else{
						pass1 = true;
						meshFilter.mesh = lightOn1;
					}
				}	
			}else{
				// Turning on off during Activated does no swap this frame; ChangeState shows
				// lightOff1 and the off timer continues from its current value.
				return LogicState.Disactivated;
			}

		    break;
		case LogicState.Disactivated:
			
			if(on){
				return LogicState.Activated;
			}else{
				currentTime -= Time.deltaTime;
				if(currentTime <= 0.0f){
					currentTime = timeBetweenChanges;

					if(pass1){
						pass1 = false;
						meshFilter.mesh = lightOff2;
					}else{
						pass1 = true;
						meshFilter.mesh = lightOff1;
					}
				}	
			}
			
			break;
		}
		return currentState;
	}

	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Activated:
			meshFilter.mesh = lightOn1;
			break;
		case LogicState.Disactivated:
			meshFilter.mesh = lightOff1;
			break;
		default:
			break;
		}

		base.ChangeState(newState);
	}
}
