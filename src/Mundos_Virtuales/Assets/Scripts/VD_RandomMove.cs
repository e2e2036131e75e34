/*
 * Computes a wandering step around a home position but does not move the object; GetMoveDirection
 * returns the step from the last active, unpaused Update. Start and Activate set the home position
 * and pick a random target. Update picks a new target when the object crosses the current one on
 * either axis or strays more than maxHeightDifference from home, then recomputes the step.
 */
using UnityEngine;

public class VD_RandomMove : MonoBehaviour {

	public int maxHeightDifference;
	public int maxLateralDifference;
	public int Spd;
	public bool activated = false;
	
	private Vector3 initPos;
	private Vector3 antPos;
	private Vector3 targetPos;
	private Vector3 vecDir;
    private bool paused = false;
    private Vector3 currentMoveDirection;
	// Use this for initialization
	void Start () 
	{
        this.initPos = this.transform.position;
        this.TakeNewDir();
        this.paused = false;
	}
    public void Reset()
    {
        this.paused = false;
    }

    public void Pause()
    {
        this.paused = true;
    }

    public void Unpause()
    {
        this.paused = false;
    }
	
	void Update () 
	{
		if (activated && !paused)
		{
			// Comparing the previous and current positions with the target catches a crossing on
			// either axis, even when no frame lands exactly on it.
			if((antPos.x > targetPos.x && transform.position.x <= targetPos.x) || (antPos.y > targetPos.y && transform.position.y <= targetPos.y) ||
			   (antPos.x < targetPos.x && transform.position.x >= targetPos.x) || (antPos.y < targetPos.y && transform.position.y >= targetPos.y))
			{
				
				this.TakeNewDir();
				
			}
			if(transform.position.x > (initPos.x + maxHeightDifference) || transform.position.x < (initPos.x - maxHeightDifference) ||
			   transform.position.y > (initPos.y + maxHeightDifference) || transform.position.y < (initPos.y - maxHeightDifference))
			{
				
				TakeNewDir();
				
			}
    

            CalculateMoveDirection();
			
			
			antPos = transform.position;
		}
	}
    private void CalculateMoveDirection()
    {
        // The step shrinks as the Manhattan distance from home grows, and the +1 keeps the divisor
        // at least 1. Example: Spd 10, a 0.1 s frame and 4 units from home give a step of length
        // 0.2.
        this.currentMoveDirection = (Spd * vecDir * Time.deltaTime)/(Mathf.Abs(initPos.x - this.transform.position.x) + Mathf.Abs(this.initPos.y - this.transform.position.y) + 1.0f);
    }
	
	public void TakeNewDir()
	{
		// The target's x uses maxHeightDifference and its y uses maxLateralDifference. Both use
		// the int overload of Random.Range, which excludes the upper bound.
		targetPos.x = initPos.x + Random.Range (-(maxHeightDifference),maxHeightDifference);
		targetPos.y = initPos.y + Random.Range(-(maxLateralDifference),maxLateralDifference);
		
		
		Vector3 comp;
		float distance = Mathf.Sqrt((targetPos.x - transform.position.x)*(targetPos.x - transform.position.x) + (targetPos.y - transform.position.y)*(targetPos.y - transform.position.y));
		
		// A target on the current position gives a zero direction instead of a division by zero.
		if( distance < 0.001f && distance > -0.001f)
		{
			
			distance = 0.0f;
			comp.x = 0.0f;
			comp.y = 0.0f;
			
		}
		else
		{
			comp.x =( targetPos.x - transform.position.x)/distance;
			comp.y = (targetPos.y - transform.position.y)/distance;
		}
		
		comp.z = 0.0f;
		
		vecDir.x = comp.x;
		vecDir.y = comp.y;
	}
	public Vector3 GetMoveDirection()
	{
		return this.currentMoveDirection;
	}
	
	public void Activate()
	{
		initPos = transform.position;
		TakeNewDir();
		activated=true;
	}
}
