/*
 * A trigger volume that tracks which physics bodies overlap it. It reports enter, stay and exit by
 * SendMessage, both to the overlapping body and to this object's parent GameObject.
 * NotifyOverlaping adds new bodies and marks known ones as still inside. LateUpdate then sends
 * exits for bodies not marked since its previous pass and clears the marks for the next one.
 * insideTriggerObjects and stillInsideTrigger are parallel lists that must stay the same length
 * and index-aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_PhysicsTriggerCustodiss : VD_PhysicsSolidMovable
{
	[System.NonSerialized]
	public List<VD_Physics> insideTriggerObjects;	// VD_Physics list of currently inside objects
	private List<bool> stillInsideTrigger;
	public bool coverCompletelyToTrigger = false;   // If true, the collider will only activate if it entirely overlaps the trigger
	
	/// <summary>
	/// While set, LateUpdate neither prunes nor sends exits, so bodies stay listed until unpaused.
	/// </summary>
	private bool isPaused;

	public override void Initialize()
	{
		canActivateTriggers = false;
		insideTriggerObjects = new List<VD_Physics>();
		stillInsideTrigger = new List<bool>();
        base.Initialize();
	}
	
	public override bool HasToCheckCollisions() {
		return true;
	}
	
	public override bool IsTrigger()
	{
		return true;
	}

	public void Pause()
	{
		isPaused = true;
	}
	public void Unpause()
	{
		isPaused = false;
	}
	

    public override void Reset()
    {
        base.Reset();
        insideTriggerObjects.Clear();
        stillInsideTrigger.Clear();
    }

	/// <summary>
	/// Returns the tracked list itself, not a copy; changing it breaks alignment with
	/// stillInsideTrigger.
	/// </summary>
	public List<VD_Physics> GetInsideTriggerObjects()
	{
		return insideTriggerObjects;
	}
	
	public override Color GetDebugLinesColor()
	{
		return new Color(0.2f, 0.6f, 0.8f);
	}

    /// <summary>
    /// Sends an exit for every tracked body before forgetting them, so each receiver gets a
    /// matching exit.
    /// </summary>
    public override void Disable()
    {
        base.Disable();
        for (int j = 0; j < stillInsideTrigger.Count; j++)
        {
            insideTriggerObjects[j].SendMessage("PhysicsTriggerExit", this, SendMessageOptions.DontRequireReceiver);
            transform.parent.gameObject.SendMessage("PhysicsTriggerExit", insideTriggerObjects[j], SendMessageOptions.DontRequireReceiver);
        }

        insideTriggerObjects.Clear();
        stillInsideTrigger.Clear();
    }
    public override void Enable()
    {
        base.Enable();
    }

	public override void LateUpdate()
	{
		if (!isPaused)
		{
			int i = 0;
			
			/* Handle objects that we're still inside the trigger but with a destroyed VD_Physics */
			for(i=0; i<insideTriggerObjects.Count; i++) {
				// A destroyed body compares equal to null in Unity. Its entry is dropped without
				// an exit message, and i-- rechecks the index the next entry shifted into.
				if(insideTriggerObjects[i]==null) {
					insideTriggerObjects.RemoveAt(i);
					stillInsideTrigger.RemoveAt(i);
					i--;
				}
			}
			
			/* See which object is no longer inside the trigger, send exit message */
			for(i=0; i<stillInsideTrigger.Count; i++) {
				// Not marked by NotifyOverlaping since the last pass, so the body has left.
				if(!stillInsideTrigger[i]) {
					insideTriggerObjects[i].SendMessage("PhysicsTriggerExit", this, SendMessageOptions.DontRequireReceiver);
					transform.parent.gameObject.SendMessage("PhysicsTriggerExit", insideTriggerObjects[i], SendMessageOptions.DontRequireReceiver);
					stillInsideTrigger.RemoveAt(i);
					insideTriggerObjects.RemoveAt(i);
					i--;
				}
				else {
					// Clears the mark; the body must be reported again before the next LateUpdate
					// to stay listed.
					stillInsideTrigger[i] = false;
				}
			}
		}
		
		base.LateUpdate();
	}

	public override void NotifyOverlaping(VD_Physics overlappingObject) {
		int overlapIndex = -1, i=0;
		
		// With coverCompletelyToTrigger, a partial overlap is ignored and not marked, so a listed
		// body that now only partly overlaps gets an exit at the next LateUpdate.
		if(coverCompletelyToTrigger && !quad.CompleteOverlaps(overlappingObject.quad, transform.position, overlappingObject.transform.position))
			return;
		
		/* Get index if it is in the list */
		for(i=0; i<insideTriggerObjects.Count && overlapIndex==-1; i++) {
			// Matched by instance ID; the loop stops at the first match.
			if(insideTriggerObjects[i].GetInstanceID()==overlappingObject.GetInstanceID()) {
				overlapIndex = i;
			}
		}
		
		/* If the physics was already in the list, send trigger stay message, else trigger enter and trigger stay */
		if(overlapIndex!=-1){
			overlappingObject.SendMessage("PhysicsTriggerStay", this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerStay", overlappingObject, SendMessageOptions.DontRequireReceiver);
			stillInsideTrigger[overlapIndex] = true;
		}
		else {
			// Both lists grow together to keep their indexes aligned; a new body gets enter and
			// then stay in the same call.
			insideTriggerObjects.Add(overlappingObject);
			stillInsideTrigger.Add(true);
			
			overlappingObject.SendMessage("PhysicsTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerEnter", overlappingObject, SendMessageOptions.DontRequireReceiver);
			
			overlappingObject.SendMessage("PhysicsTriggerStay", this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerStay", overlappingObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public bool IsInsideTrigger(VD_Physics p)
	{
		return insideTriggerObjects.Contains(p);
	}
}
