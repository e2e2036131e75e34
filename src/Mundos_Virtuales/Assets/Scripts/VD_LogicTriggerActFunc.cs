using UnityEngine;

/// <summary>
/// The Logic trigger that activate a function in the reciever when it is activated and 
/// other function when it is disactivated.
/// </summary>
public class VD_LogicTriggerActFunc : VD_LogicTrigger
{
	/// <summary>
	/// The reciever.
	/// </summary>
	public VD_LogicSkeltogoth reciever;
	/// <summary>
	/// The func to activate.
	/// </summary>
	public string funcToActivate;
	/// <summary>
	/// The func to disactivate.
	/// </summary>
	public string funcToDisactivate;
	/// <summary>
	/// If set to <c>true</c> the skeltogoth can eat.
	/// </summary>
	public bool canEat;
	/// <summary>
	/// Raises the activated event.
	/// </summary>
	public override void OnActivated ()
	{
		// Calls the receiver by method name. With DontRequireReceiver, a missing method is
		// ignored.
		this.reciever.SendMessage(this.funcToActivate,SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Raises the disactivated event.
	/// </summary>
	public override void OnDisactivated ()
	{
		this.reciever.SendMessage(this.funcToDisactivate,SendMessageOptions.DontRequireReceiver);
	}

 	/// <summary>
    /// Raises the stay physics trigger event.
    /// </summary>
    /// <param name='col'>
    /// Col.
    /// </param>
	protected override void PhysicsTriggerStay(VD_Physics col)
	{
       // While canEat is set, every object staying inside is sent KillIt, whether or not it can
       // activate the trigger.
       if (this.canEat)
       {
            Debug.Log ("KILLING ANYTHING INSIDE");
            col.SendMessageUpwards("KillIt",Dying.Sucked,SendMessageOptions.DontRequireReceiver);
       }
           base.PhysicsTriggerStay(col);
	}

	/// <summary>
	/// Eats all.
	/// </summary>
	public virtual void EatAll()
	{
		// EatAll and UnEatAll are the names funcToActivate and funcToDisactivate can point at to
		// switch eating on and off.
		this.canEat = true;
	}
	/// <summary>
	/// Uns the eat all.
	/// </summary>
	public virtual void UnEatAll()
	{
		this.canEat = false;
	}
}
