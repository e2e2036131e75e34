/*
 * Plays the "Take 001" clip forward on activation and backward on deactivation, keeping the
 * collider solid meanwhile, and lets Update turn it into a trigger once an activated clip stops.
 */
using UnityEngine;

public class VD_AnimatedDoor : VD_Logic
{
	
	bool Activated = false;
	
	public override void Update ()
	{
	   if (this.animation.isPlaying == false && Activated == true)
	   {
		  this.collider.isTrigger = true;
		   
	   }
	}
	
	public void HeyActivated()
	{
		Activated = true;
		
		this.animation.Play("Take 001");
		this.animation["Take 001"].speed = 1f;
		
		this.collider.isTrigger = false;
	}
	
	public void HeyDisactivated()
	{
		Activated = false;
		
		Debug.Log("Hey Listen!");
		this.collider.isTrigger = false;
		this.animation["Take 001"].speed = -1f;
		
		if (this.animation.isPlaying == false)
		{
			this.animation.Play("Take 001");
			this.animation["Take 001"].time = 3.9f;
		}
	}
}
