/*
 * Moves an object up and down between initialPos.y - unitsUp and initialPos.y + unitsUp. Each step
 * is proportional to the distance from the end just left while in that half, and to the distance
 * from the end ahead while in the other half. A fixed 0.01 is added per frame regardless of
 * deltaTime.
 */
using UnityEngine;

public class VD_World00MoveTide : MonoBehaviour {

	Vector3 initialPos;
	bool upping=false;
	public int unitsUp = 10;
	public float spd = 5;
	void Start () {
		// The centre is captured once here, so later moves of the object do not shift the range.
		initialPos = transform.position;
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (upping)
		{
						Vector3 aux = transform.position;
			if (transform.position.y<initialPos.y)
			{
					// For example, with unitsUp 10, spd 5 and y at the centre, the step is
					// 25*dt+0.01, which is 0.51 at dt=0.02.
					aux.y += Time.deltaTime*spd*Mathf.Abs(initialPos.y-unitsUp-aux.y)*0.5f +0.01f;
			}
			else
			{
					aux.y += Time.deltaTime*spd*Mathf.Abs(initialPos.y+unitsUp-aux.y)*0.5f +0.01f;
			}
			transform.position = aux;
			
			// On passing the top, direction flips and y is pulled back by deltaTime*spd; the
			// bottom mirrors this.
			if ((initialPos.y + unitsUp) < transform.position.y) {
				upping = false;
						aux.y -= Time.deltaTime*spd;
						transform.position = aux;
			}
		}
		else
		{	

			Vector3 aux = transform.position;

			if (transform.position.y>initialPos.y)
			{
					aux.y -= Time.deltaTime*spd*Mathf.Abs(initialPos.y+unitsUp-aux.y)*0.5f + 0.01f;
			}
			else
			{
					aux.y -= Time.deltaTime*spd*Mathf.Abs(initialPos.y-unitsUp-aux.y)*0.5f + 0.01f;
			}
			transform.position = aux;
			
			if ((initialPos.y - unitsUp) > transform.position.y) {
				upping = true;
						aux.y += Time.deltaTime*spd;
						transform.position = aux;
			}
		}
	
	}
}
