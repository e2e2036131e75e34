/*
 * Pulls nearby objects toward the magnet while its energy receiver is connected. Objects staying
 * in the physics trigger get an acceleration modifier, stored under an id taken from the physics
 * manager, whose strength falls linearly with distance. Leaving the trigger, losing power or being
 * stuck sets that modifier to zero. UpdateState only drives the wave sprite: it shows it while
 * powered, plays a sound when power comes on, and spins it each frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(VD_PhysicsTrigger))]

public class VD_Magnet : VD_Logic
{
	private VD_PhysicsTrigger physicsTrigger;
	private VD_EnergyReciever energyReciever;
	
	public float magnetPower = 1.0f;
	
	private int accelerationModifierId;
	
	private float maxDistance;
	
	// ANIM
	public float rotationSpeed = 1.0f;
	
	private VD_GraphicsSprite magnetWaveSprite;
	public float magnetWavesDisplacement = -0.05f;
	
	private Quaternion initRotation;
	
	public override void Initialize ()
	{
		physicsTrigger = GetComponent<VD_PhysicsTrigger>();
		
		energyReciever = GetComponentInChildren<VD_EnergyReciever>();
		
		magnetWaveSprite = transform.FindChild ("MagnetWaves").GetComponent<VD_GraphicsSprite>();
		
		magnetWaveSprite.transform.position = new Vector3(magnetWaveSprite.transform.position.x, magnetWaveSprite.transform.position.y, transform.position.z + magnetWavesDisplacement);
		
		base.Initialize();
		
		VD_PhysicsManager physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		
		accelerationModifierId = physicsManager.GetAccelerationModifierId();
		
		// The trigger's diagonal serves as the distance at which the pull reaches zero.
		maxDistance = Vector3.Distance(physicsTrigger.GetTopLeftPosition(), physicsTrigger.GetBottomRightPosition());
		
		initRotation = magnetWaveSprite.transform.rotation;
	}
	
	public override void Reset ()
	{
		base.Reset();
		
		magnetWaveSprite.SetAnimation("Idle");
		magnetWaveSprite.transform.rotation = initRotation;
	}
	
	protected override LogicState UpdateState ()
	{
		
		// The sprite is still hidden on the first powered frame, so the sound plays once on the
		// off-to-on change, before the renderer is enabled below.
		if(energyReciever.IsConnected() && !magnetWaveSprite.renderer.enabled)
		{
			gameWorldManager.PlayFx("Magnet_encenderse", GetFxGameObject());
		}
		
		if(energyReciever.IsConnected())
		{
			magnetWaveSprite.renderer.enabled = true;
		}
		else
		{
			magnetWaveSprite.renderer.enabled = false;
		}
		
		magnetWaveSprite.transform.RotateAround(new Vector3(0.0f, 0.0f, 1.0f),Time.deltaTime*rotationSpeed);
		
		return base.UpdateState ();
	}
	
	private Vector3 CalculateCurrentAcceleration(Vector3 objectPosition) 
	{
		// With maxDistance 10 and magnetPower 1, an object 4 away gets (1 - 0.4) * 1 = 0.6 toward
		// the magnet's center.
		float aceleratonValue = (1-(Vector3.Distance(transform.position, objectPosition)/maxDistance)) * magnetPower;
		
		Vector3 directionVector = transform.position - objectPosition;
		directionVector.Normalize ();
		
		return aceleratonValue * directionVector;
	}
	
	protected bool IsAffectedByMagnets (VD_Physics p)
	{
		// Objects stuck to a floor or to anything else are not pulled.
		return (p.affectedByMagnets && !p.IsStickedNotFloor() && !p.isStickedFloor);
	}
	
	protected void PhysicsTriggerExit (VD_Physics col)
	{
		if (IsAffectedByMagnets (col)) {
			col.SetAccelerationModifier (accelerationModifierId, Vector3.zero);
		}
	}
	
	protected void PhysicsTriggerStay (VD_Physics col)
	{
		if (IsAffectedByMagnets (col)) {
			if(energyReciever.IsConnected())
			{
				col.SetAccelerationModifier (accelerationModifierId, CalculateCurrentAcceleration (col.transform.position));
			}
			else
			{
				col.SetAccelerationModifier (accelerationModifierId, Vector3.zero);
			}
		}
		else
		{
			col.SetAccelerationModifier (accelerationModifierId, Vector3.zero);
		}
	}
}
