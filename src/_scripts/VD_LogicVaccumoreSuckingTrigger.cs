/*
 * Applies the vaccumore's push to physics objects in its trigger and draws the wind. An object
 * that enters while sucking is on has velocityModifier added to its own modifier and may have
 * gravity turned off; the push is subtracted again on exit or when sucking is switched off for all
 * objects still inside, so each object gets back the modifier it had before. SetWindDimensions
 * scales the sprite and tiles its texture along the push axis.
 */
using UnityEngine;

[RequireComponent (typeof(VD_PhysicsTrigger))]
public class VD_LogicVaccumoreSuckingTrigger : VD_Logic {

	private float maxDistance;
	/// <summary>
	/// Trigger length that one texture repeat covers; a length of 350 gives 350/175 = 2 repeats.
	/// </summary>
	public float windTilingFactor= 175;
	private bool isSuckingActive;

	private bool disableGravityInside;

	private VD_PhysicsTrigger physicsTrigger;

	private Vector3 velocityModifier;

	#region Initialization

	public override void Initialize()
	{
		base.Initialize ();
		physicsTrigger = GetComponent<VD_PhysicsTrigger>();
	}

	#endregion


	#region Logic
	
	public void SetWindDimensions(Direction suckingDirection, float margin){
		float repeatSize= 0;
		switch (suckingDirection) {
		case Direction.Floor:
			repeatSize= physicsTrigger.GetHeight();
			// The sprite is 1.65 times the trigger's cross size wide and margin longer than the
			// trigger along the push axis.
			transform.localScale= new Vector3( physicsTrigger.GetWidth() *1.65f, physicsTrigger.GetHeight() + margin, 1);
			break;
		case Direction.Roof:
			repeatSize= physicsTrigger.GetHeight();
			transform.localScale= new Vector3( physicsTrigger.GetWidth() *1.65f, physicsTrigger.GetHeight() + margin, 1);
			break;
		case Direction.Left:
			repeatSize= physicsTrigger.GetWidth();
			transform.localScale= new Vector3(physicsTrigger.GetHeight()*1.65f, physicsTrigger.GetWidth() + margin,1);
			break;
		case Direction.Right:
			repeatSize= physicsTrigger.GetWidth();
			transform.localScale= new Vector3(physicsTrigger.GetHeight()*1.65f, physicsTrigger.GetWidth() + margin,1);
			break;
		default:
			break;
		}

		// Writes renderer.material, so only this trigger's material instance is tiled.
		renderer.material.SetTextureScale("_MainTex", new Vector2(1, repeatSize / windTilingFactor));
	}

	public void SetDisableGravityInside(bool disabled){
		disableGravityInside= disabled;
	}

	protected void PhysicsTriggerExit(VD_Physics col)
	{
		if (IsSuckingActive ()) {
			// Skipped while inactive, since SetSuckingActive(false) has already taken the push off
			// every object inside.
			col.SetVelocityModifier(col.GetVelocityModifier()-velocityModifier);
			col.SetGravityTemporarilyDisactivated(false);

		}
	}

	protected void PhysicsTriggerStay(VD_Physics col)
	{
		if (IsSuckingActive ()) {
			// ORed with the current flag so that gravity turned off by another source is not
			// turned back on here.
			col.SetGravityTemporarilyDisactivated(disableGravityInside || col.IsGravityTemporarilyDisactivated());
		}
	}

	protected void PhysicsTriggerEnter(VD_Physics col)
	{
		if (IsSuckingActive ()) {
			col.SetVelocityModifier(col.GetVelocityModifier()+velocityModifier);
			col.SetGravityTemporarilyDisactivated(disableGravityInside || col.IsGravityTemporarilyDisactivated());
		}
	}


	#endregion

	#region Getters and Setters

	public void SetSuckingActive(bool active){
		// Only the change from on to off undoes the effect, so repeated calls with false do not
		// subtract twice.
		if (isSuckingActive && !active) {
			for(int i = 0; i < physicsTrigger.insideTriggerObjects.Count; i++){
				physicsTrigger.insideTriggerObjects[i].SetVelocityModifier(physicsTrigger.insideTriggerObjects[i].GetVelocityModifier()-velocityModifier);
				physicsTrigger.insideTriggerObjects[i].SetGravityTemporarilyDisactivated(false);
			}
		}
		isSuckingActive = active;
	}
	
	public bool IsSuckingActive(){
		return isSuckingActive;
	}

	public void SetVelocityModifier(Vector3 v){
		velocityModifier= v;
	}

	#endregion

}
