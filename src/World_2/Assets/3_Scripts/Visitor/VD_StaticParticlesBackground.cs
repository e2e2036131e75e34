/*
 * Shifts this object sideways with the game camera on every LateUpdate, keeping y and z at their
 * starting values. The offset is camera x times this object's z times 0.1: with z = 5 and the
 * camera at x = 10 the object sits 5 units right of its start, and a negative z moves it the other
 * way.
 */
using UnityEngine;

public class VD_StaticParticlesBackground : VD_Logic 
{
	public float Speed;

	public bool debugging;

	private Vector3 initPos;

	public float MoveOffset = 1.0f;

	public Vector2 rightBounds;

	public Vector2 leftBounds;

	public bool yDisplacement;

	private VD_GameCamera gameCamera;

	public override void Initialize()
	{
		base.Initialize();

		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		// MoveBackground rebuilds the position from initPos each frame, so offsets never add up
		// over frames and z never changes.
		initPos = transform.position;
		
		SetInitDisplacement();
	}

	public override void LateUpdate()
	{
		base.LateUpdate();

		MoveBackground();
	}
	
	private void MoveBackground()
	{
		transform.position = new Vector3(initPos.x + gameCamera.transform.position.x * transform.position.z * 0.1f, initPos.y, initPos.z);
	}
	
	private void SetInitDisplacement()
	{
	}

	private float GetModifier()
	{
		if(transform.position.z > -10 && transform.position.z < -6.5f)
		{
			return 0.8f;
		}

		if(transform.position.z > -0.5f && transform.position.z < 0.5f)
		{
			return 0.0f;
		}

		if(transform.position.z >= 0.5f && transform.position.z < 1.5f)
		{
			return 0.3f;
		}

		if(transform.position.z >= 1.5f && transform.position.z < 2.5f)
		{
			return 0.5f;
		}

		if(transform.position.z >= 2.5f && transform.position.z < 3.5f)
		{
			return 0.7f;
		}

		if(transform.position.z >= 3.5f && transform.position.z < 4.5f)
		{
			return 0.8f;
		}

		if(transform.position.z >= 4.5f && transform.position.z < 5.5f)
		{
			return 0.9f;
		}
		
		if(transform.position.z >= 5.5f && transform.position.z < 6.5f)
		{
			return 1.0f;
		}

		return 0.0f;
	}
}
