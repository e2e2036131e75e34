/*
 * Animates one fog puff that a spawner drives through Idle, FadeIn, Moving, WaitingToFadeOut,
 * FadeOut and Disactivated. The calls FadeIn, StartMoving, FadeOut and Disactivate only raise
 * flags. UpdateState turns a raised flag into the next state, and ChangeState clears the fadeIn,
 * fadeOut and disactivate flags. Only the step from Moving to WaitingToFadeOut happens on its own,
 * when the lifetime from SetLifeTime runs out. While Moving, the puff follows the spawner's
 * direction, so SetSpawner must be called first. MovingFoggyMaterial holds three separate copies
 * of one material.
 */
using System;
using UnityEngine;

[Serializable]
public struct MovingFoggyMaterial
{
	Material fadeIn;
	Material fadeOut;
	Material moving;
	
	public MovingFoggyMaterial(Material originalMaterial) {
		fadeIn = new Material(originalMaterial);
		fadeOut = new Material(originalMaterial);
		moving = new Material(originalMaterial);
	}
	
	public Material GetFadeIn() { return fadeIn; }
	public Material GetFadeOut() { return fadeOut; }
	public Material GetMoving() { return moving; }
	
}

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class VD_MovingFoggy : VD_Logic
{
	
	VD_MovingFoggySpawner spawner;
	
	public bool rotating = true;
	public bool rotatingLeft = true;
	public float rotationSpeed = 0.0f;
	float currentRotation;
	
	public bool scaling = true;
	public float scalingSpeed = 1.0f;
	float currentScaling;
	public float relativeScaling = 0.05f; // the max amount it will be scaled to
	public float minRelativeScalingAmountPerFrame = 0.05f; // the minimum amount it can be scaled per frame
	bool scalingUp = true;
	
	Vector3 initialScale;
	
	Mesh mesh;
	
	float lifeTimeLeft = 0.0f;

	bool fadeIn = false;
	bool fadeOut = false;
	bool startMoving = false;
	bool disactivate = false;

	
	public override void Initialize()
	{	
		// Scale is computed from initialScale, so it must be captured before any UpdateEffects
		// call, including the one in Reset. A zero initialScale would shrink the puff to nothing.
		initialScale = transform.localScale;
		base.Initialize();
	}
	
	public void SetLifeTime(float lifeTime) {
		lifeTimeLeft = lifeTime;
	}
	
	public void SetSpawner(VD_MovingFoggySpawner movingFoggySpawner) {
		spawner = movingFoggySpawner;
	}
	
	public override void Reset()
	{
		base.Reset();
		
		currentScaling = 0.0f;
		currentRotation = 0.0f;
		scalingUp = true;
		
		UpdateEffects();
		
		fadeIn = false;
		fadeOut = false;
		startMoving = false;
		disactivate = false;
	}
	
	bool CheckLifeTime() {
		
		lifeTimeLeft -= Time.deltaTime;
		
		// Returns false on the frame the countdown reaches zero, which moves Moving into
		// WaitingToFadeOut.
		return lifeTimeLeft > 0.0f;
	}
	
	void UpdatePosition() {
		transform.position += Time.deltaTime * spawner.GetMoveDirection(transform.position) * spawner.moveSpeed;
	}
	
	protected override LogicState UpdateState ()
	{
		
		switch (currentState) {
		case LogicState.Moving:
			
			UpdatePosition();
			UpdateEffects();
			if(!CheckLifeTime()) {
				return LogicState.WaitingToFadeOut;
			}
			break;
		case LogicState.Disactivated:
			break;
		case LogicState.Idle:
			
			if(fadeIn) {
				return LogicState.FadeIn;
			}
			break;
		case LogicState.FadeIn:
			UpdateEffects();
			// startMoving is not cleared in ChangeState, only in Reset.
			if(startMoving) {
				return LogicState.Moving;
			}
			break;
		case LogicState.WaitingToFadeOut:
			UpdateEffects();
			if(fadeOut) {
				return LogicState.FadeOut;
			}
			break;
		case LogicState.FadeOut:
			UpdateEffects();
			if(disactivate) {
				return LogicState.Disactivated;
			}
			break;
		default:
			break;
		}

		return currentState;
	}
	
	public void SetHideMaterial() {
	}
	
	public void SetShowMaterial() {
	}
	
	public void SetNormalMaterial () {
	}

	public void FadeOut() {
		fadeOut = true;
	}

	public void FadeIn() {
		fadeIn = true;
	}
	
	public void StartMoving() {
		startMoving = true;
	}

	public void Disactivate() {
		disactivate = true;
	}
	
	
	
	protected override void ChangeState(LogicState newState)
	{
		switch (newState) {
		case LogicState.Idle:
			
			renderer.enabled = false;
			
			if(rotating) {
				// Each time it becomes Idle, the puff is flipped 180 degrees about y and given a
				// random spin about z.
				Quaternion rot = Quaternion.Euler(new Vector3(0.0f, 180.0f, UnityEngine.Random.value*360.0f));
				transform.rotation = rot;
			}
			
			break;
		case LogicState.Disactivated:
			disactivate = false;
			renderer.enabled = false;
			
			break;
		case LogicState.Moving:
			
			break;
		case LogicState.FadeIn:
			
			renderer.enabled = true;
			
			fadeIn = false;
			
			break;
		case LogicState.WaitingToFadeOut:
			
			
			break;
		case LogicState.FadeOut:
			
			fadeOut = false;
			
			break;
			
		default:
			break;
		}

		base.ChangeState(newState);
	}
	
	void UpdateEffects () {
		
		if(scaling) {
				// Scale is initialScale * (1 + currentScaling * relativeScaling), so with 0.05 it
				// pulses between 100% and 105%. It is written before currentScaling advances.
				transform.localScale = currentScaling * relativeScaling * initialScale + initialScale;
				
				// The modifier is 1 at currentScaling 0.5 and 0.5 at either end, so the pulse
				// moves at half to full scalingSpeed per second. The minimum only takes effect
				// when minRelativeScalingAmountPerFrame is above 0.5.
				float scalingModifier = 1.0f - Mathf.Abs(currentScaling - 0.5f)*2.0f;
				scalingModifier = scalingModifier * 0.5f + 0.5f; // range from 0.5 to 1
				
				// scaling is slower near the ends. Also, we have a minimum speed.
				float currentScalingSpeed = Mathf.Max(Time.deltaTime * scalingSpeed * scalingModifier, Time.deltaTime * scalingSpeed * minRelativeScalingAmountPerFrame);
				if(scalingUp) {
					currentScaling += currentScalingSpeed;
					if(currentScaling >= 1.0f) {
						scalingUp = false;
						currentScaling = 1.0f;
					}
				} else {
					currentScaling -= currentScalingSpeed;
					if(currentScaling <= 0) {
						scalingUp = true;
						currentScaling = 0.0f;
					}
				}
		}
		if(rotating) {
			if(rotatingLeft) {
				// currentRotation holds this frame's angle, not a running total.
				currentRotation = Time.deltaTime*rotationSpeed;
			} else {
				currentRotation = -Time.deltaTime*rotationSpeed;
			}
			
			transform.RotateAround(new Vector3(0.0f, 0.0f, 1.0f), currentRotation);
		}
		
	}
	
}
