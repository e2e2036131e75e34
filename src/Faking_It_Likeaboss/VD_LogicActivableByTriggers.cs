/*
 * Logic object that is Activated while every entry in triggers reports activated, and Disactivated
 * otherwise. Reset forces the initial state to Disactivated. Each update runs the per-state hook
 * and then re-checks the triggers. A mismatch switches state on the following call, and
 * ChangeState calls OnActivated or OnDisactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_LogicActivableByTriggers : VD_Logic {
	
	public List<VD_LogicTrigger> triggers;
	protected bool open = false;
	
	public override void Reset ()
	{
		open = false;
		initialState = LogicState.Disactivated;
		base.Reset ();
	}

	protected void CheckOpeners()
	{
		// open starts true and the loop stops at the first inactive trigger, so an empty list
		// counts as open.
		open = true;
		for(int i = 0; i < triggers.Count && open; i++)
		{
			if(triggers != null)
			{
				open = triggers[i].IsActivated();
			}
		}
	}
	
	protected override LogicState UpdateState ()
	{
		switch (currentState)
		{
		case LogicState.Activated:
			if (!open)
			{
				return LogicState.Disactivated;
			}
			OnUpdateActivated();
			CheckOpeners();
			break;
		case LogicState.Disactivated:
			if (open)
			{
				return LogicState.Activated;
			}
			OnUpdateDisactivated();
			CheckOpeners();
			break;
		}
		
		return currentState;
	}
	
	public virtual void OnActivated()
	{
		
	}
	
	public virtual void OnDisactivated()
	{

	}
	
	public virtual void OnUpdateActivated()
	{

	}
	
	public virtual void OnUpdateDisactivated()
	{
		
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Activated:
			OnActivated();
			break;
		case LogicState.Disactivated:
			OnDisactivated();
			break;
		default:
			// Any other state, such as Idle, is logged but still applied by the base call.
			Debug.Log("ERROR " + name + " State not recognized! " + newState);
			break;
		}
		base.ChangeState(newState);
	}
}
