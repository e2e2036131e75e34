using UnityEngine;

// Caja del minijuego de Crawlaggar: el VD_MiniGameCrawLaggarScreensManager la mueve y
// le activa la fisica al spawnearla y se la quita al salir de pantalla.
public class VD_LogicBoxCrawlaggar : VD_Logic
{
	private VD_PhysicsSolidMovable physics;

	public override void Initialize()
	{
		physics = GetComponent<VD_PhysicsSolidMovable>();
		base.Initialize();
	}

	public void EnablePhysics()
	{
		physics.Enable();
	}

	public void DisablePhysics()
	{
		physics.Disable();
	}
}
