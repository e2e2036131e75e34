/*
 * Lays a grid of numXPartitions by numYPartitions particles over a quadWidth by quadHeight area
 * centred on the transform. Each particle is jittered and given a random angle, scale and spin
 * speed. Initialize only sizes the array; particles exist after ActivateAllParticles, and Reset
 * finishes them all. A slot stays null when InitParticle returns null, and the bulk methods skip
 * such slots.
 */
using System;
using UnityEngine;

//This class distributes particles all along the gameworld with VD_Void as background

public class VD_ChallengeWorldWithVoid : VD_Logic
{
	//Particle effects
	public float rotationSpeedForParticles = 1.0f;
	public float rotationVariation = 0.2f;
	public float particlesScale = 20.0f;
	public float particlesScaleVariation = 5.0f;
	
	/// <summary>
	/// The particle array holds numXPartitions times numYPartitions slots.
	/// </summary>
	public int numXPartitions = 5, numYPartitions = 5; //Number of partitions on the world
	public float positionVariation = 5.0f;
	protected VD_LogicParticle[] voidParticles; 
	
	public float quadWidth = 50.0f;
	public float quadHeight = 50.0f;
	
	[NonSerialized]
	public VD_Quad quad;

	#region Initialization	
	
	public override void Initialize() {
		voidParticles = new VD_LogicParticle[numXPartitions * numYPartitions];
		
		base.Initialize();
	}
	
	public override void Reset() {
		base.Reset();
		DisactivateAllParticles();
	}
	
	#endregion
	#region Spawn
	
	/// <summary>
	/// Index to cell centre, column by column: with a 5 by 5 grid over 50 by 50, index 7 gives
	/// column 1 and row 2, so the offset is (-10, 0) from the transform, with z set to 0.
	/// </summary>
	private Vector3 GetQuadDistributedPosition(int particleVectorPosition) {
		float xJump = quadWidth / numXPartitions;
		float yJump = quadHeight / numYPartitions;
		
		int xPos = particleVectorPosition / numYPartitions;
		int yPos = particleVectorPosition % numYPartitions;
		
		Vector3 pos = new Vector3(xJump * 0.5f + xJump * xPos - quadWidth * 0.5f, yJump * 0.5f + yJump * yPos - quadHeight * 0.5f, 0.0f) + transform.position;
		pos.z = 0.0f;
		return pos;
	}
	
	private void SpawnOneParticle(int particleVectorPosition, string particleAnimation)  {
		Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360));
		Vector3 position = GetQuadDistributedPosition(particleVectorPosition);
		// Jitter is up to half of positionVariation either way; z sits 0.01 in front of the
		// transform.
		position = new Vector3(position.x + positionVariation * (0.5f - UnityEngine.Random.value), position.y + positionVariation * (0.5f - UnityEngine.Random.value), transform.position.z - 0.01f);
		
		// Scale lies between particlesScale minus the variation and particlesScale, which is 15 to
		// 20 with the defaults.
		float scale = particlesScale - UnityEngine.Random.value * particlesScaleVariation;
		
		voidParticles[particleVectorPosition] = 
			gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, 
				position, rotation, scale, particleAnimation);
		
		if(voidParticles[particleVectorPosition] != null) {
			//Some particles may spawn with some idle frame already advanced (not for all, only with the idle state)
			if(particleAnimation.CompareTo("BlackIdle") == 0 || particleAnimation.CompareTo("EraseWhiteIdle") == 0) {
				voidParticles[particleVectorPosition].SetRandomFrame();
			}
			// Spin lies between rotationSpeedForParticles minus rotationVariation and
			// rotationSpeedForParticles, and is negated for even indices.
			float rotationSpeed = rotationSpeedForParticles - rotationVariation * UnityEngine.Random.value;
			
			//Alternate rotation sense for paints
			if(particleVectorPosition % 2 == 0) {
				rotationSpeed = -rotationSpeed;
			}
			
			voidParticles[particleVectorPosition].AutoRotate(rotationSpeed);
		}
	
		quad = new VD_Quad(new Vector3(quadWidth * 0.5f, quadHeight * 0.5f, 0.0f) + transform.position, quadWidth, quadHeight);
	}
	
	#endregion Spawn
	#region Public methods
	
	public void SetAnimation(int particleVectorPosition, string particleAnimation) {
		voidParticles[particleVectorPosition].SetAnimation(particleAnimation);
	}
	
	public void SetAnimationToAllParticles(string particleAnimation) {
		for(int i = 0; i < voidParticles.Length; i++) {
			if(voidParticles[i] != null) {
				voidParticles[i].SetAnimation(particleAnimation);
			}
		}
	}
	
	public int GetNumParticles() {
		return voidParticles.Length;
	}
	
	/// <summary>
	/// Finishes up to numParticles particles that exist and are not already Disactivated, lowest
	/// indices first; a count of zero or less does nothing.
	/// </summary>
	public void DisactivateParticles(int numParticles) {
		int count = 0;
		for(int i = 0; i < voidParticles.Length && count < numParticles; i++) {
			if(voidParticles[i] != null && voidParticles[i].GetCurrentState() != LogicState.Disactivated) {
				voidParticles[i].FinishParticle();
				count++;
			}
		}
	}
	
	public void DisactivateAllParticles() {
		for(int i = 0; i < voidParticles.Length; i++) {
			if(voidParticles[i] != null) {
				voidParticles[i].FinishParticle();
			}
		}
	}
	
	/// <summary>
	/// Spawns a fresh particle into every slot, replacing whatever reference the slot held.
	/// </summary>
	public void ActivateAllParticles(string particleAnimation) {
		for(int i = 0; i < voidParticles.Length; i++) {
			SpawnOneParticle(i, particleAnimation);
		}
	}
	
	#endregion Public methods
}
