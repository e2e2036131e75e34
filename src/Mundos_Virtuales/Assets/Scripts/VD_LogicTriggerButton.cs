using UnityEngine;

/// <summary>
/// This class has the button trigger logic.
/// </summary>
public class VD_LogicTriggerButton: VD_LogicTrigger
{
	/// <summary>
	/// The mesh filter activated.
	/// </summary>
	public Mesh mfilterActivated;
	/// <summary>
	/// The mesh filter disactivated.
	/// </summary>
	public Mesh mfilterDisactivated;
	/// <summary>
	/// This mesh filter.
	/// </summary>
	public MeshFilter thisMFilter;

	/// <summary>
	/// Raises the activated event.
	/// </summary>
	public override void OnActivated ()
	{
		// The pressed mesh and the sound come before the base hook.
		this.thisMFilter.mesh = this.mfilterActivated;
        this.gameWorldManager.PlayFx("Pisar boton", this.GetFxGameObject());
		base.OnActivated ();
	}

	/// <summary>
	/// Raises the disactivated event.
	/// </summary>
	public override void OnDisactivated ()
	{
		this.thisMFilter.mesh = this.mfilterDisactivated;
		base.OnDisactivated ();
	}
}
