/*
 * Base state machine for logic objects. Initialize is called once and Reset enters initialState
 * and unpauses; UpdateLogic then steps the machine. Each UpdateLogic first applies the state that
 * UpdateState returned on the previous call, then asks for the next one, so a transition takes
 * effect one call later. Pause and Unpause gate stepping, and StartUpdating and StopUpdating fire
 * once on each edge of that gate.
 */
using UnityEngine;

public class VD_Logic : MonoBehaviour {
	
	protected LogicState currentState = LogicState.Idle;
	public LogicState initialState = LogicState.Idle;
	/// <summary>
	/// Holds the state requested by the last UpdateState, which is applied at the start of the next
	/// UpdateLogic.
	/// </summary>
	protected LogicState newState;

	Dying mWayToDie;
	
	protected VD_GameWorldManager gameWorldManager;
	protected bool canUpdate = false;
	private bool couldUpdateLastFrame = true;
	private bool isInitialized = false;
	
	public bool updateOnlyIfInsidePhysicsRadium = false;
	
	public bool IsInitialized()
	{
		return isInitialized;	
	}
	
	public LogicState GetCurrentState()
	{
		return currentState;	
	}
	
	public virtual GameObject GetFxGameObject()
	{
		return gameObject;
	}
	
	public virtual Vector3 GetPositionToCheckPhysicsRadium()
	{
		return transform.position;
	}
	
	public virtual void Initialize()
	{
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		SaveState();
		isInitialized = true;
		mWayToDie = Dying.Normal;
	}
	
	void SetInitialState()
	{
		ChangeState(initialState);
		// The base ChangeState already sets this; setting it here keeps newState matched even if
		// an override skips the base call.
		newState = initialState;
	}
	
	public virtual void SaveState()
	{
	}
	
	public virtual void Reset()
	{
		// Set to true so the first update after a reset does not fire StartUpdating.
		couldUpdateLastFrame = true;
		SetInitialState();
		Unpause();
		canUpdate = true;
	}
	
	public virtual float GetGraphicsDisplacement()
	{
		return 0f;
	}
	
	public virtual void Update()
	{
	}
	
	protected virtual bool CanUpdate()
	{
		return canUpdate;	
	}
	
	protected virtual void StartUpdating()
	{
	}
	
	protected virtual void StopUpdating()
	{
	}
	
	public virtual void Pause()
	{
		canUpdate = false;
	}
	
	public virtual void Unpause()
	{
		canUpdate = true;
	}
	
	public virtual void UpdateLogic()
	{
		if(CanUpdate())
		{
			if(newState != currentState)
			{
				ChangeState(newState);
			}
			newState = UpdateState();
			
			// For example, after Pause the next call runs StopUpdating once; after Unpause the
			// next call steps the state and then runs StartUpdating once.
			if(!couldUpdateLastFrame)
			{
				StartUpdating();
				couldUpdateLastFrame = true;
			}
		}
		else if(couldUpdateLastFrame)
		{
			StopUpdating();
			couldUpdateLastFrame = false;
		}
	}
	
	protected virtual LogicState UpdateState ()
	{
		return LogicState.Idle;
	}
	
	protected virtual void ChangeState (LogicState  newState)
	{
		this.newState = newState;
		currentState = newState;
	}
	
	public virtual void LateUpdate()
	{

	}
	
	public virtual void KillIt(Dying wayToDie)
	{

		// Only records the mode for GetWayToDie; Initialize sets it back to Normal.
		mWayToDie = wayToDie;
	}
	
	public Dying GetWayToDie()
	{
		return mWayToDie;
	}
	
	public virtual void AddRemovingQuad(Vector2 position, TerrainColor removingQuadColor)
	{
		
	}
}
