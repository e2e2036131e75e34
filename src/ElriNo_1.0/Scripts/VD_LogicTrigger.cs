using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class has the logic trigger logic.
/// </summary>
[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_LogicTrigger: VD_Logic 
{
    #region protected atributes

    /// <summary>
    /// The list of objects that have activated this trigger.
    /// </summary>
    protected List<VD_Physics> objectsThatActivatedTrigger;

    #endregion protected atributes

    #region public methods

    /// <summary>
    /// Init this instance.
    /// </summary>
    public override void Initialize ()
	{
		base.Initialize ();

        // Created here, so every enter, stay or exit callback must come after Initialize. Reset
        // clears this same list instead of replacing it.
        this.objectsThatActivatedTrigger = new List<VD_Physics>();
	}
	/// <summary>
	/// Determines whether this instance is activated.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is activated; <c>false</c> otherwise.
	/// </returns>
	public virtual bool IsActivated ()
	{
		// The trigger counts as activated while at least one qualifying object is inside. The null
		// check covers calls made before Initialize.
		return (objectsThatActivatedTrigger != null &&  objectsThatActivatedTrigger.Count > 0);
	}
	
	public override void Pause ()
	{
	}
	
	public override void Unpause ()
	{
	}

    public override void Reset()
    {
        base.Reset();
        objectsThatActivatedTrigger.Clear();
    }

    /// <summary>
    /// Raises the activated event.
    /// </summary>
    public virtual void OnActivated()
    {

    }
    /// <summary>
    /// Raises the disactivated event.
    /// </summary>
    public virtual void OnDisactivated()
    {

    }
    /// <summary>
    /// Raises the update activated event.
    /// </summary>
    public virtual void OnUpdateActivated()
    {

    }
    /// <summary>
    /// Raises the update disactivated event.
    /// </summary>
    public virtual void OnUpdateDisactivated()
    {

    }
#endregion public methods

    #region protected methods

    /// <summary>
    /// Updates the state and change depending of the operation performed.
    /// </summary>
    /// <returns>The state.</returns>
    protected override LogicState UpdateState()
    {
        // On the frame the set becomes empty or non-empty, a new state is returned, so the
        // per-frame hook runs only on frames where the state holds. Any state other than these two
        // comes back unchanged.
        switch (this.currentState)
        {
            case LogicState.Activated:
                if (!this.IsActivated())
                    return LogicState.Disactivated;
                else
                    this.OnUpdateActivated();
                break;
            case LogicState.Disactivated:
                if (this.IsActivated())
                    return LogicState.Activated;
                else
                    this.OnUpdateDisactivated();
                break;
        }
        return this.currentState;
    }

    /// <summary>
    /// Changes the state.
    /// </summary>
    /// <param name="newState">New state.</param>
    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Activated:
                // The hooks fire before base.ChangeState, so an override still sees the previous
                // currentState.
                this.OnActivated();
                break;
            case LogicState.Disactivated:
                this.OnDisactivated();
                break;
        }

        base.ChangeState(newState);
    }

 	/// <summary>
    /// Determines whether this instance [can activate trigger] the specified p.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance [can activate trigger] the specified p; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='p'>
    /// The physics object.
    /// </param>
    protected virtual bool CanActivateTrigger(VD_Physics p)
    {
        return p.canActivateTriggers;
    }
 	/// <summary>
    /// Raises the exit physics trigger event.
    /// </summary>
    /// <param name='col'>
    /// Col.
    /// </param>
	protected virtual void PhysicsTriggerExit(VD_Physics col)
	{
        // Removing an object that was never added leaves the list unchanged.
        this.objectsThatActivatedTrigger.Remove(col);
	}
 	/// <summary>
    /// Raises the stay physics trigger event.
    /// </summary>
    /// <param name='col'>
    /// Col.
    /// </param>
	protected virtual void PhysicsTriggerStay(VD_Physics col)
	{
        // The Contains check keeps each object in the list at most once, so a single exit removes
        // it. Stay also adds, so an object refused on enter is taken in later once
        // CanActivateTrigger allows it.
        if (!this.objectsThatActivatedTrigger.Contains(col) && this.CanActivateTrigger(col))
        {
            this.objectsThatActivatedTrigger.Add(col);       
        }
	}
	/// <summary>
    /// Raises the enter physics trigger event.
    /// </summary>
    /// <param name='col'>
    /// Col.
    /// </param>
	protected virtual void PhysicsTriggerEnter(VD_Physics col)
	{
        if (!this.objectsThatActivatedTrigger.Contains(col) && this.CanActivateTrigger(col))
        {
            this.objectsThatActivatedTrigger.Add(col);       
        }

	}
    /// <summary>
    /// Gets the objects inside trigger.
    /// </summary>
    /// <returns>
    /// The objects inside trigger.
    /// </returns>
    public List<VD_Physics> GetObjectsInsideTrigger()
    {
        // This is the live list itself, so a caller that changes it changes IsActivated.
        return this.objectsThatActivatedTrigger;
    }
#endregion protected methods
}
