/*
 * When a physics body enters this trigger and its transform's parent carries a VD_LogicBox, the
 * box is sent KillIt with Dying.Normal. An empty boxesToBreak accepts any box; otherwise only
 * boxes listed there count.
 */
using UnityEngine;

public class VD_LogicBreakBoxTrigger : VD_LogicTrigger 
{
    public VD_LogicBox[] boxesToBreak;

	protected override void PhysicsTriggerEnter (VD_Physics col)
	{
		base.PhysicsTriggerEnter(col);
		
		//Force Break Box
		if(col.transform.parent != null)
		{
			VD_LogicBox box = col.transform.parent.GetComponent<VD_LogicBox>();
			if(box != null)
			{
                if (boxesToBreak.Length == 0 || IsBoxToBreak(box))
                {
				    box.SendMessageUpwards("KillIt",Dying.Normal, SendMessageOptions.DontRequireReceiver);
                }
			}
		}
	}

    private bool IsBoxToBreak(VD_LogicBox box)
    {
        int i = 0;
        bool found = false;
        // Linear scan that stops at the first match; instance ids compare the exact component, not
        // boxes that merely look alike.
        while (i < boxesToBreak.Length && !found)
        {
            found = boxesToBreak[i].GetInstanceID() == box.GetInstanceID();
            i++;
        }
        return found;
    }



}
