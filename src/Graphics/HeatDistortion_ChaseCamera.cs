/*
 * Stretches a distortion renderer over the configured game area and keeps it centred on the game
 * camera, hiding it while paused.
 */
using UnityEngine;

public class HeatDistortion_ChaseCamera : VD_GraphicsComponent 
{
	private VD_GameCamera gameCamera;
	
	public override void Initialize () 
	{
		base.Initialize ();
		// Update uses this every frame, so Initialize must run first.
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
	}
	
	public override void Pause ()
	{
		base.Pause ();
		renderer.enabled = false;
	}

	public override void Unpause ()
	{
		base.Unpause ();
		renderer.enabled = true;
	}
	
	public void Update () 
	{
		transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x,VD_ConfigurationManager.GetInstance().GetGameSize().y,1); 
		
		Vector3 gameCamPos = gameCamera.transform.position;
		// Keeps its own depth; only x and y follow the camera.
		gameCamPos.z = transform.position.z;
		transform.position = gameCamPos;
	}
}
