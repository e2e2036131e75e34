/*
 * Shakes the game camera when a physics trigger reports an entering object. A coroutine saves the
 * camera position, waits, then moves x and y along a sine around that position with an amplitude
 * that shrinks in steps, and finally puts the camera back. ShakeCamera starts the coroutine; if a
 * shake is already running, it first puts the camera back and then restarts. With mOnlyOneTrigger
 * set, it reacts only once until Reset. An exit message stops the shake and restores the position
 * unless the camera is transitioning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Para un Shake de la camara...
/// </summary>
public class VD_ShakeCamera : VD_GraphicsComponent {
	
	private VD_GameCamera gameCamera;
	private Vector3 mOriginalCameraPosition;
	
	/// <summary>
	/// Sine span per axis; it also sets how many amplitude steps there are and how often they
	/// happen, every mDurationSeconds divided by this value.
	/// </summary>
	public float mShakeCiclesX = 4;
	public float mShakeCiclesY = 4;
	
	public float mWaitSecondsBeforeShakes; //segundos hasta que empieza el temblor
	public float mDurationSeconds; //duracion del terminal sacudidon
	
	public float mShakeIntensityX; //Intensidad del shake
	public float mShakeIntensityY; //Intensidad del shake
		
	public bool mOnlyOneTrigger; 
	private bool mHasTriggered; //solo puede ser activado una sola vez!
	
	public float mVelocity;
	
	private bool mShaking;
	
	
	public override void Initialize () 
	{
		base.Initialize ();
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		mHasTriggered = false;
		mShaking = false;
	}
	
	public void ShakeCamera ()
	{
		if (mOnlyOneTrigger)
		{
			if (!mHasTriggered) //IF NO SE HA ACTIVADO SE VUELVE TRUEEE
			{
				mHasTriggered = true;
				if (!mShaking)
				{
					mShaking = true;
					
					StartCoroutine("ShakeDaCam");
				}
				else
				{
					// Stopping and restoring the camera first lets the restarted coroutine save
					// the rest position and not a shaken one.
					StopCoroutine("ShakeDaCam");
					gameCamera.transform.position = mOriginalCameraPosition;
					StartCoroutine("ShakeDaCam");
				}
			}
		}
		else
		{
			if (!mShaking)
			{
				mShaking = true;
				
				StartCoroutine("ShakeDaCam");
			}
			else
			{
				StopCoroutine("ShakeDaCam");
				gameCamera.transform.position = mOriginalCameraPosition;
				StartCoroutine("ShakeDaCam");
			}
		}
		
	}
	
	private IEnumerator ShakeDaCam()
	{
		// Saved before the delay; ShakeCamera and PhysicsTriggerExit restore the camera to this
		// value.
		mOriginalCameraPosition = gameCamera.transform.position;
		
		yield return new WaitForSeconds(mWaitSecondsBeforeShakes); 
		
		float lTime = 0;
		float lTimeCicleX = 0;
		float lTimeCicleY = 0;
		float lNewX;
		float lNewY;
		
		int currentCicleX = 0;
		int currentCicleY = 0;
		while(lTime < mDurationSeconds)
		{	
			
			lTime += Time.deltaTime;
			lTimeCicleX += Time.deltaTime;
			lTimeCicleY += Time.deltaTime;
			
			// With zero cycles or zero intensity, that axis keeps the camera's current value; the
			// check also prevents a division by zero cycles below.
			if (mShakeCiclesX != 0 && mShakeIntensityX != 0)
			{
			// The sine argument runs from -cycles to +cycles as lTime goes from 0 to the duration.
			// The amplitude is intensity times (cycles - steps)/cycles; for example, 4 cycles at
			// intensity 2 give 2, then 1.5, 1 and 0.5.
			lNewX = mOriginalCameraPosition.x + Mathf.Sin( (2*(lTime / mDurationSeconds) - 1) * mShakeCiclesX) * (mShakeIntensityX* (mShakeCiclesX-currentCicleX)/ mShakeCiclesX);
				
				// For example, 2 seconds over 4 cycles lowers the amplitude one step every 0.5
				// seconds.
				if (lTimeCicleX > mDurationSeconds /mShakeCiclesX)
				{
					currentCicleX++;
					lTimeCicleX = 0;
				}
			}
			else
				lNewX =gameCamera.transform.position.x;
			
			if (mShakeCiclesY != 0 && mShakeIntensityY != 0)
			{	
				lNewY = mOriginalCameraPosition.y + Mathf.Sin( (2*(lTime / mDurationSeconds) - 1) * mShakeCiclesY) * (mShakeIntensityY* (mShakeCiclesY-currentCicleY)/ mShakeCiclesY);
				
				if (lTimeCicleY > mDurationSeconds /mShakeCiclesY)
				{
					currentCicleY++;
					lTimeCicleY = 0;
				}
			}
			else
				lNewY =gameCamera.transform.position.y;
			
			gameCamera.transform.position = new Vector3( lNewX , lNewY, gameCamera.transform.position.z );
			
			
			yield return null;
		}
		
		// Returns the camera exactly to the saved position and clears mShaking, so the next
		// ShakeCamera starts a fresh shake.
		gameCamera.transform.position = mOriginalCameraPosition;
		
		mShaking = false;
		
		yield return null;
	}
	
	
	struct CoroutineStruct
	{
		public float mSeconds;
		public float mIntensity;
		public CoroutineStruct(float aSeconds, float aIntensity)
		{
			mSeconds = aSeconds;
			mIntensity = aIntensity;
		}
	}
	
	protected void PhysicsTriggerEnter(VD_Physics aCol)
	{
		ShakeCamera ();
	}
	
	protected void PhysicsTriggerStay(VD_Physics aCol)
	{
	}
	
	protected void PhysicsTriggerExit(VD_Physics aCol)
	{
		// Only a running shake is interrupted; if no shake is running, the camera is left where it
		// is.
		if (mShaking)
		{
			StopCoroutine("ShakeDaCam");
			mShaking = false;
			
			// During a camera transition, the saved position is not written back onto the camera.
			if (!gameCamera.isTransitioning)
			{
				gameCamera.transform.position = mOriginalCameraPosition;
			}
		}
	}
}
