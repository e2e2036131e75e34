/*
 * Moves a background piece in one of two modes, chosen by YMovement. In horizontal mode it drifts
 * left at Speed per second. Once it passes a left border that is recomputed every LateUpdate, it
 * jumps back to its starting position at a random height. In vertical mode it bounces between YMin
 * and YMax and waits two seconds at each end, using a coroutine that clears and then restores
 * mReactivado.
 */
using UnityEngine;
using System.Collections;


public class BackgroundTranslateAndReappear : VD_Logic
{
	
	private float mInitialSpeed;
	public float Speed;
	
	//voy a hacer que las bandas vuelvan a aparecer
	protected float ScreenBorderLeft;
	public float xMinDisplacementMargin = -10f;
	
	public bool YMovement = false;
	public float YMax;
	public float YMin;
	private bool mSubiendo = false;
	private bool mReactivado = false;
	
	private Vector3 mRespawnPos;
	

	public override void Initialize ()
	{
		base.Initialize ();
		
		mInitialSpeed = Speed;
		
		if(YMovement)
		{
			Vector3 pPos = transform.position;
			pPos.y = ((YMax+YMin)/2f);
			transform.position = pPos;
			
			mSubiendo = true;
			mReactivado = true;
		}
		//asumimos que componentoen en horizontal, no tiene sentido que nada más
		else
		{
			//como vamos a hacerlo respawnear de vez en cuando vale la pena empezar donde empezó.
			mRespawnPos = transform.position;
		}
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		if(!YMovement)
		{
			Vector3 pPos = mRespawnPos;
			// Adds a random vertical offset between -10 and 70 to the respawn height.
			pPos.y += Random.value * 80 - 10;
			// Puts x at a random point between the respawn x and ScreenBorderLeft. Before the
			// first LateUpdate the border is still 0.
			pPos.x = mRespawnPos.x + (ScreenBorderLeft - mRespawnPos.x)*Random.value;
			transform.position = pPos;
		}
		else
		{
			transform.position = new Vector3(transform.position.x, YMin + (YMax-YMin)*Random.value, transform.position.z);
		}
	}
	
	public override void LateUpdate ()
	{
		base.LateUpdate ();
		
		// With a game width of 100 and the default margin of -10, the border is -100 + 10 = -90.
		ScreenBorderLeft = -VD_ConfigurationManager.GetInstance().GetGameSize().x - xMinDisplacementMargin;
		
		if(!YMovement)
		{
			if(transform.position.x < ScreenBorderLeft)
			{
				Vector3 pPos = mRespawnPos;
				pPos.y += Random.value * 80 - 10;
				transform.position = pPos;
			}
			else
			{
				Vector3 pPos = transform.position;
				pPos.x -= Speed*Time.deltaTime;
				transform.position = pPos;
			}
		}
		else 
		{
			if(mReactivado)
			{
				if(mSubiendo)
				{
					Vector3 pPos = transform.position;
					pPos.y += Speed*Time.deltaTime;
					transform.position = pPos;
					
					if(transform.position.y > YMax)
					{
						mSubiendo = false;
						// Speed goes back to its Initialize value at every turn, so any change
						// made to it lasts only until the next bounce.
						Speed = mInitialSpeed;
						StartCoroutine(ReactivateYMovement());
					}
				}
				else
				{
					Vector3 pPos = transform.position;
					pPos.y -= Speed*Time.deltaTime;
					transform.position = pPos;
					
					if(transform.position.y < YMin)
					{
						mSubiendo = true;
						Speed = mInitialSpeed;
						StartCoroutine(ReactivateYMovement());
					}
				}
			}
		}
	}
	
	IEnumerator ReactivateYMovement()
	{
		mReactivado = false;
		
		yield return new WaitForSeconds(2);
		
		mReactivado = true;
	}
	
}
