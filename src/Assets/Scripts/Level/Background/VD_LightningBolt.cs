/*
 * Places a bolt at a random spot near the camera and a flash object at the camera, then plays a
 * thunder effect. UpdateState fades both out, then counts down timeBetweenRays before the next
 * strike, but only while isActive is set. Enable and Disable toggle that flag. Reset restarts the
 * rain effect and re-enables strikes.
 */
using UnityEngine;


public class VD_LightningBolt : VD_Logic
{
	public float timeBetweenRays = 10.0f;
	
	float timeBetweenRaysTot;
	bool disapearing = false, 
		disapeared = true;
	
	Color proofColor, flashColor;
	
	public GameObject flash;
	
	public float rayZ = 7.0f, flashZ = -8.0f;
	
	VD_GameCamera gameCamera;
	
	bool isActive = false;
	
	public override void Initialize ()
	{
		base.Initialize();
		proofColor = renderer.material.GetColor("_Color");
		flashColor = flash.renderer.material.GetColor("_Color");
		timeBetweenRaysTot = timeBetweenRays;
		
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		// The first strike fires at once, so gameCamera has to be found before this call.
		ActivateLightning();
	}
	
	public void Enable()
	{
		isActive = true;
	}
	
	public void Disable()
	{
		if (isActive) {
			gameWorldManager.StopFx ("Rain", GetFxGameObject (), true);
		}
		isActive = false;
		
	}
	
	public override void Reset() {
		
		renderer.enabled = false;
		flash.renderer.enabled = false;
		
		gameWorldManager.StopFx("Rain", GetFxGameObject(), false);
		gameWorldManager.PlayFx("Rain", GetFxGameObject(), true, true);
		
		Enable();
		
		base.Reset ();
	}
	
	protected override LogicState UpdateState()
	{
		if(disapearing)
		{
			// Bolt alpha drops 0.5 per second, so a strike lasts two seconds. Colours are only
			// written, and the flash only starts fading, once the bolt alpha falls below 0.9,
			// about 0.2 s in.
			proofColor.a-= Time.deltaTime*0.5f;
			if(proofColor.a < 0.9f)
			{
				flashColor.a-= Time.deltaTime;
				renderer.material.SetColor("_Color", proofColor);
				flash.renderer.material.SetColor("_Color", flashColor);
				renderer.enabled = true;
				flash.renderer.enabled = true;
			}
			if(proofColor.a <= 0.0f)
			{
				disapearing = false;
				disapeared = true;
				renderer.enabled = false;
				flash.renderer.enabled = false;
				return currentState;
			}
		}
		if(disapeared && isActive)
		{
			// The countdown runs only after a strike has fully faded and while enabled, so strikes
			// are spaced by the fade time plus timeBetweenRays.
			timeBetweenRaysTot-=Time.deltaTime;
			if(timeBetweenRaysTot < 0.0f) 
			{
				timeBetweenRaysTot = timeBetweenRays;
				ActivateLightning();
			}
		}
		return currentState;
	}
	
	public void ActivateLightning()
	{
		Vector3 pos = transform.position;
		pos.z = rayZ;
		// Integer Random.Range excludes its maximum, so the offset is -240 to 239 units across and
		// -10 to 9 units up.
		pos.x = gameCamera.transform.position.x + Random.Range(-240,240);
		pos.y = gameCamera.transform.position.y + Random.Range(-10, 10);
		transform.position = pos;
		disapeared = false;
		disapearing = true;
		
		proofColor.a = 1.0f;
		flashColor.a = 1.0f;
		renderer.material.SetColor("_Color", proofColor);
		
		pos.z = flashZ;
		pos.x = gameCamera.transform.position.x;
		pos.y = gameCamera.transform.position.y;
		flash.transform.position = pos;
		
		gameWorldManager.PlayFx("Thunder", GetFxGameObject(), true);
		renderer.enabled = true;
		flash.renderer.enabled = true;
	}
}
