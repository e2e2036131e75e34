/*
 * Kills, with Dying.Void, every physics object that stays in this trigger, and on every logic
 * update also kills the object returned by GetBorn once GetBornPosition is left of the trigger's
 * left edge, even when it is not inside the trigger.
 */
using UnityEngine;
using System;

[RequireComponent (typeof(VD_PhysicsTrigger))]
public class VD_LogicVoidKillTrigger : VD_Logic {

	private VD_PhysicsTrigger physicsTrigger;

	#region Initialization

	public override void Initialize()
	{
		base.Initialize ();
		physicsTrigger= GetComponentInChildren<VD_PhysicsTrigger>();
		physicsTrigger.Enable ();
	}

	#endregion

	#region Logic
	
	protected void PhysicsTriggerStay(VD_Physics col)
	{
		col.SendMessageUpwards("KillIt", Dying.Void, SendMessageOptions.DontRequireReceiver);
	}

	public override void UpdateLogic(){
		base.UpdateLogic ();

		// Only the x axis is compared, so the height of the born object makes no difference.
		if (gameWorldManager.GetBornPosition ().x < physicsTrigger.GetCenterLeftPosition ().x) {
			gameWorldManager.GetBorn ().SendMessageUpwards ("KillIt", Dying.Void, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	#endregion

}
