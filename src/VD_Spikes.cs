/*
 * Kills any physics object that enters the trigger. When movingSpikes is set, it runs a motion
 * cycle while in Disactivated. The cycle waits timeStopped, shoots 60 units/s toward maxY (20
 * units from the start), and holds there for timeStoppedTop. It then returns at 20 units/s and
 * snaps to initPos to wait again. With isManaged set, the hold never ends on its own, and Pulse
 * starts the return instead.
 */
using UnityEngine;

public class VD_Spikes : VD_LogicTrigger
{
	VD_PhysicsTrigger trig;
	public bool movingUp = true;
	public bool movingSpikes  = false;
	
	public float timeStopped = 2.0f;
	private float timeStoppedAct= 0.0f;
	/// <summary>
	/// Countdown for the hold at the far end. It is refilled from timeStoppedTop each time the
	/// return starts.
	/// </summary>
	private float timeStoppedTotTop = 0.0f;
	public float timeStoppedTop = 2.0f;
	
	public float zPosition = -4.9f;
	
	public Vector3 initPos;
	
	private bool moving;
	
	[System.NonSerialized] public bool returning=false;
	/// <summary>
	/// Set in Initialize to 20 units above initPos for upward spikes, or 20 below for downward
	/// ones.
	/// </summary>
	[System.NonSerialized] public float maxY = 0;
	
	public bool isManaged = false;
	
	public override void Initialize ()
	{
		// Every direct child is moved to zPosition, keeping its x and y.
		foreach(Transform t in this.transform)
		{
			GameObject go = t.gameObject;
			go.transform.position = new Vector3(go.transform.position.x,go.transform.position.y,zPosition);	
		}
		
		trig = this.GetComponent<VD_PhysicsTrigger>();
		initPos = transform.position;
		
		timeStoppedAct = timeStopped;
		
		timeStoppedTotTop = timeStoppedTop;
		
		if(movingUp)
			maxY = initPos.y+20f;
		else
			maxY = initPos.y-20f;
		
		
	    base.Initialize ();
	} 
	
	public override void OnActivated () {
	}
	
	public float GetMaxY()
	{
		return maxY;
	}
	
	protected override void PhysicsTriggerEnter (VD_Physics col)
	{
	    // KillIt is sent up the entering object's hierarchy; objects without a handler are
	    // ignored.
	    col.SendMessageUpwards("KillIt", Dying.Normal,SendMessageOptions.DontRequireReceiver);	
		base.PhysicsTriggerEnter (col);
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Disactivated:
			if(movingSpikes)
				NextMove();
		    break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{		
		switch(newState)
		{
		case LogicState.Disactivated:

			break;
			
		}
		
		base.ChangeState(newState);
	}
	
	public void NextMove()
	{
		// The move starts when the wait has run out. While moving, the same counter increases, so
		// it won't go back down until the cycle ends.
		if(timeStoppedAct<=0)
		{
			moving = true;
			gameWorldManager.PlayFx("Spikes",GetFxGameObject());
		}
		
		if(moving==true)
		{
			Vector3 nextPosV3 = new Vector3();
			
			nextPosV3.x = transform.position.x;
			nextPosV3.z = transform.position.z;
			
			if(movingUp==true)
			{
				if(returning==true)
				{
					nextPosV3.y = transform.position.y - (Time.deltaTime * 20f);
				}
				else
				{
					nextPosV3.y = transform.position.y + (Time.deltaTime * 60f );
				}
			}
			else
			{
				if(returning==true)
					nextPosV3.y = transform.position.y + (Time.deltaTime * 20f);
				else
					nextPosV3.y = transform.position.y - (Time.deltaTime * 60f );
			}
			
			trig.MoveToPosition(nextPosV3);
			
			timeStoppedAct+=Time.deltaTime;
			
			// Example with upward spikes at y 0: maxY is 20. The spikes reach it after about a
			// third of a second and are held at 21 for 2 s, then return at 20 units/s.
			if(nextPosV3.y>(maxY) && movingUp==true && returning==false)
			{
				nextPosV3.y = maxY+1f;
				
				trig.MoveToPosition(nextPosV3);
				
				timeStoppedTotTop-=Time.deltaTime;
				
				if(timeStoppedTotTop<=0 && isManaged==false)
				{
					timeStoppedTotTop = timeStoppedTop;
					returning=true;
				}
			}
			else if(nextPosV3.y<(maxY) && movingUp==false && returning==false)
			{
				nextPosV3.y = maxY-1f;
				
				trig.MoveToPosition(nextPosV3);
				
				timeStoppedTotTop-=Time.deltaTime;
				
				if(timeStoppedTotTop<=0 && isManaged==false)
				{
					timeStoppedTotTop = timeStoppedTop;
					returning=true;
				}
			}
			
			// Once back at or past the start height, the spikes snap to initPos, the return flag
			// clears and the wait restarts from timeStopped.
			if(nextPosV3.y<=(initPos.y) && movingUp==true)
			{
				moving = false;
				timeStoppedAct=timeStopped;
				returning = false;
				trig.MoveToPosition(initPos);
			}
			else if(nextPosV3.y>=(initPos.y) && movingUp==false)
			{
				moving = false;
				timeStoppedAct=timeStopped;
				returning = false;
				trig.MoveToPosition(initPos);
			}
			
		}
		else
			timeStoppedAct-=Time.deltaTime;
		
	}
	
	public void Pulse()
	{
		// Only acts while the spikes sit at or beyond maxY and are not already returning. It
		// starts the return that isManaged blocks in NextMove.
		if(transform.position.y>=maxY && movingUp==true && returning==false)
		{
			returning=true;
		}
		else if(transform.position.y<=maxY && movingUp==false && returning==false)
		{
			returning=true;
		}
	}
}
