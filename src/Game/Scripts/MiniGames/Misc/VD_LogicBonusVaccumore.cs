/*
 * A bonus item with the same lifecycle as VD_LogicAlimentVaccumore. Activate registers a uniquely
 * named draggable HUD element and turns physics on. ComerAlimento flags a crash, which UpdateState
 * turns into Crash and then Die. Die hides it and removes the element. Enabling the renderer again
 * while in Die brings it back to Activated.
 */
using UnityEngine;

public class VD_LogicBonusVaccumore : VD_Logic
{
	#region Standard Attributes
	
	VD_PhysicsMovable			physics;
	VD_HudManager				hudManager;
	VD_HudElementDragable		hudElement;
	bool						doCrash;
	
	#endregion
	
	#region Initialization Methods
	
	public override void Initialize()
	{
		hudElement = transform.GetComponentInChildren<VD_HudElementDragable>();
		// The instance-ID suffix keeps the HUD names of several bonus copies apart.
		hudElement.name += "-" + GetInstanceID().ToString();
		physics = GetComponent<VD_PhysicsMovable>();
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		
		base.Initialize();
		renderer.enabled = false;
	}
	
	public override void Reset()
	{
		physics.affectedByGravity = true;
		doCrash = false;
		base.Reset();
	}

	#endregion
	
	#region Standard Methods
	public override void Pause()
	{
		base.Pause();
	}
	
	public override void Unpause()
	{
		base.Unpause();
	}
	
	public void ComerAlimento()
	{
		// Only acts when the item is visible and not already in Crash.
		if(currentState!=LogicState.Crash && renderer.enabled)
		{
			physics.Disable();
			doCrash = true;
		}
	}
	#endregion
	
	#region Update Methods
	
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
		case LogicState.Idle:
			break;
		case LogicState.Activated:
			if(doCrash)
			{
				return LogicState.Crash;
			}
			break;
		case LogicState.Crash:
			return LogicState.Die;
		case LogicState.Die:
			// Showing the item again is what brings it back from Die.
			if(renderer.enabled)
			{
				physics.Enable();
				return LogicState.Activated;
			}
			break;
		}
		
		return currentState;
	}
	
	public void Activate()
	{
		ChangeState(LogicState.Activated);
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Idle:
			physics.Enable();
			doCrash = false;
			break;
		case LogicState.Activated:
			hudManager.AddHudElement(hudElement.name);
			physics.Enable();
			doCrash = false;
			break;
		case LogicState.Crash:
			break;
		case LogicState.Die:
			renderer.enabled = false;
			hudManager.RemoveHudElement(hudElement.name);
			break;
		}
		
		base.ChangeState(newState);
	}
	
	#endregion
	
	public void LevelEnd()
	{
		hudManager.RemoveHudElement(hudElement.name);
	}
}
