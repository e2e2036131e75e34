/*
 * Drifts the object right at spd units per second; past x 3200 it restarts at x -440 with a random
 * height between 100 and -320 and a new speed.
 */
using UnityEngine;

public class VD_World00AmbientMovingRocks : VD_Logic {
	public float spd = 10;
	private float up =-320;
	private float down = 100;
	private float maxX = 3200;
	private float initX = -440;
	
	public override void Reset() {
		base.Reset();
	}
	
	public override void Initialize() {
		SetInitialParameters();
		base.Initialize();
	}
	

	public override void Update () {
		transform.position = new Vector3(transform.position.x + spd *Time.deltaTime,transform.position.y,transform.position.z);
		if(transform.position.x > maxX){
			SetInitialParameters();
			transform.position = new Vector3(initX, Random.Range(down,up), transform.position.z);
		}
		base.Update();
	}
	
	
	public void SetInitialParameters() {
		// Integer overload of Random.Range, so the speed is a whole number from 20 to 39.
		spd = Random.Range(20, 40);
		transform.position = new Vector3(initX, Random.Range(down,up), transform.position.z);
	}
	
}
