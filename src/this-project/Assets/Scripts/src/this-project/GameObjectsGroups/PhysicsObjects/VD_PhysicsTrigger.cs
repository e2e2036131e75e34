/*
 * Turns a movable physics body into a trigger that tracks overlapping objects and sends Enter,
 * Stay and Exit messages both to each object and to itself. NotifyOverlaping registers a new
 * overlap with Enter then Stay, or marks a known one with Stay. LateUpdate drops destroyed
 * entries, sends Exit for any entry not marked since its previous pass, and clears the marks of
 * the rest. insideTriggerObjects and stillInsideTrigger are parallel lists kept at equal length
 * and matching index. Disable sends Exit for everything still registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VD_PhysicsTrigger : VD_PhysicsSolidMovable
{
	[NonSerialized] public List<VD_Physics> insideTriggerObjects;
	
	/// <summary>
	/// The flag at each index tells whether the object at the same index in insideTriggerObjects
	/// reported an overlap since the last LateUpdate.
	/// </summary>
	private List<bool> stillInsideTrigger; //IMPORTANT: this is necessary to know what objects are still inside or not, DO NOT DELETE
	/// <summary>
	/// When true, an overlap counts only if quad.CompleteOverlaps holds for the two quads at their
	/// current positions.
	/// </summary>
	public bool coverCompletelyToTrigger = false;
	
	/// <summary>
	/// While true, LateUpdate skips every exit check, so registered objects stay inside until
	/// unpaused.
	/// </summary>
	private bool isPaused = false;
	
	public override void Initialize()
	{
		canActivateTriggers = false;

		insideTriggerObjects = new List<VD_Physics>();
		// Both lists are created here, so Reset, Disable and LateUpdate depend on Initialize
		// running first.
		stillInsideTrigger = new List<bool>();
		
		base.Initialize();
	}
	
	public override bool HasToCheckCollisions()
	{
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
	
	public override void Reset ()
	{
		base.Reset ();
		insideTriggerObjects.Clear();
		stillInsideTrigger.Clear();
	}
	
	public List<VD_Physics> GetInsideTriggerObjects()
	{
		return insideTriggerObjects;
	}
	
	public override Color GetDebugLinesColor()
	{
		return new Color(0.2f, 0.6f,0.8f);
	}
	
	public override void Disable()
	{
		//poner que ningun objeto de los que tenia dentro het salido	
		
		base.Disable ();
		
		// Counts with stillInsideTrigger but indexes insideTriggerObjects, so it relies on both
		// lists having the same length.
		for(int i=0;i<stillInsideTrigger.Count;i++)
		{
			insideTriggerObjects[i].SendMessage("PhysicsTriggerExit",this,SendMessageOptions.DontRequireReceiver);	
			this.SendMessage("PhysicsTriggerExit",insideTriggerObjects[i],SendMessageOptions.DontRequireReceiver);	
		}
		
		insideTriggerObjects.Clear();
		stillInsideTrigger.Clear();
		
	}
	
	public override void Enable()
	{	
		base.Enable ();
	}
	
	public override void LateUpdate()
	{
		if(!isPaused)
		{
			int i=0;
			// Destroyed objects compare equal to null in Unity; they are removed from both lists,
			// and i is stepped back so the entry shifted into slot i is still checked.
			for(i=0;i<insideTriggerObjects.Count;i++)
			{
				if (insideTriggerObjects[i] == null)
				{
					insideTriggerObjects.RemoveAt(i);	
					stillInsideTrigger.RemoveAt(i);
					i--;
				}
			}
			
			//check remaining objects
			i=0;
			
			for(i=0;i<stillInsideTrigger.Count;i++)
			{
				//objects that have left the trigger
				if (!stillInsideTrigger[i])
				{
					insideTriggerObjects[i].SendMessage("PhysicsTriggerExit",this,SendMessageOptions.DontRequireReceiver);	
					this.SendMessage("PhysicsTriggerExit",insideTriggerObjects[i],SendMessageOptions.DontRequireReceiver);	
					stillInsideTrigger.RemoveAt(i);
					insideTriggerObjects.RemoveAt(i);
					i--;
				}
				//objects inside the box
				else
				{			
					// Cleared so the next NotifyOverlaping has to set it again; if no overlap is
					// reported before the next pass, the object exits then.
					stillInsideTrigger[i] = false;
				}
			}
		}
		
		base.LateUpdate ();
	}
	
	public override void NotifyOverlaping(VD_Physics overlappingObject)
	{
		int indexInTriggerObj = -1;
		
		// A partial overlap returns before any marking, so an already registered object that only
		// partly overlaps has its flag left false and exits on the next LateUpdate.
		if (coverCompletelyToTrigger && !quad.CompleteOverlaps(overlappingObject.quad,transform.position,overlappingObject.transform.position))
			return;

		// Linear search by instance ID that stops at the first match.
		for(int i=0; i<insideTriggerObjects.Count && indexInTriggerObj == -1; i++)
		{	
			if (insideTriggerObjects[i].GetInstanceID() == overlappingObject.GetInstanceID())
			{
				indexInTriggerObj = i;
			}
		}
		if(indexInTriggerObj != -1) //if it's one of the objects that was registered...
		{
			overlappingObject.SendMessage("PhysicsTriggerStay",this,SendMessageOptions.DontRequireReceiver);			
			this.SendMessage("PhysicsTriggerStay",overlappingObject,SendMessageOptions.DontRequireReceiver);
			stillInsideTrigger[indexInTriggerObj] = true;
			
		}
		else
		{
			// Both lists grow together to keep their indexes aligned; a new object gets Enter and
			// then Stay within this same call.
			insideTriggerObjects.Add(overlappingObject); //if not, register it
			stillInsideTrigger.Add(true);
			
			overlappingObject.SendMessage("PhysicsTriggerEnter",this,SendMessageOptions.DontRequireReceiver);			
			this.SendMessage("PhysicsTriggerEnter",overlappingObject,SendMessageOptions.DontRequireReceiver);
			
			overlappingObject.SendMessage("PhysicsTriggerStay",this,SendMessageOptions.DontRequireReceiver);			
			this.SendMessage("PhysicsTriggerStay",overlappingObject,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public bool IsInsideTrigger(VD_Physics p)
	{
		// Objects whose Exit will only be sent on the next LateUpdate still count as inside here.
		return (insideTriggerObjects.Contains(p));
	}
}
