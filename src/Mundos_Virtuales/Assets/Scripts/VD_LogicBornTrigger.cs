using UnityEngine;

/// <summary>
/// This class has the borns trigger logic.
/// </summary>
public class VD_LogicBornTrigger: VD_LogicTrigger 
{
	/// <summary>
	///  Determines if you have to be inside the screen of this trigger or not to be activated.
	/// </summary>
	public bool activateOnlyWhenBorn = false;
	
 	/// <summary>
    /// The screen manager.
    /// </summary>
    protected VD_ScreenManager screenManager;
	
	/// <summary>
    /// The game camera.
    /// </summary>
    protected VD_GameCamera gameCamera;
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		// Both managers are looked up once. BornInsideScreen needs them to exist.
		this.screenManager = (VD_ScreenManager) FindObjectOfType(typeof(VD_ScreenManager));
		this.gameCamera = (VD_GameCamera) FindObjectOfType(typeof(VD_GameCamera));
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
    protected override bool CanActivateTrigger(VD_Physics p)
    {
       // Only the born's own physics object can activate, matched by GameObject instance id. The
       // base canActivateTriggers flag is not consulted here.
       return p.gameObject.GetInstanceID() == this.gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
    }
 	/// <summary>
    /// Determines whether this instance [is born inside screen].
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance [is born inside screen]; otherwise, <c>false</c>.
    /// </returns>
    protected bool BornInsideScreen()
    {
        // In CameraVoid mode the born always counts as on screen. Otherwise the camera position
        // must lie inside the screen quad computed from this trigger's position.
        return this.gameCamera.GetCameraMode() == CameraMode.CameraVoid ||
                this.screenManager.CalculateScreenByPosition(this.transform.position, true).quad.IsPointInsideQuad(this.gameCamera.transform.position);
    }
	/// <summary>
	/// Determines whether this instance is activated.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is activated; <c>false</c> otherwise.
	/// </returns>
	public override bool IsActivated ()
	{
		// The screen test runs whenever the list is non-empty, even when activateOnlyWhenBorn is
		// false and the result is then ignored.
		return (objectsThatActivatedTrigger != null &&  objectsThatActivatedTrigger.Count > 0
            && (this.BornInsideScreen() || !this.activateOnlyWhenBorn));
	}
}
