/*
 * Moves the boss eye inside an ellipse around its starting point so it looks toward the Born. It
 * can also pull back to that center when asked. UpdateState follows the target while in Idle,
 * moves toward center in ReturningToCenter, and holds still in Center. The returnToCenter flag,
 * set by ReturnToCenter, ForceToCenter and SetFree, decides which state comes next. The head polls
 * IsAtCenter before acting.
 */
using UnityEngine;

public class VD_LogicCustodiesEye : VD_Logic {

	/// <summary>
	/// These are the ellipse half-axes for the eye's offset. maxEyeMovementDistanceX is the target
	/// distance at which the offset reaches the ellipse edge.
	/// </summary>
	public float elipseX = 40f;
	public float elipseY = 20f;
	private float maxEyeMovementDistanceY;
	public float maxEyeMovementDistanceX = 150f;
	public float moveSpeed = 1f;
	public float zPosition = -4.65f;
	
	private bool returnToCenter = false;
	private Vector3 center;
	
	private Transform targetTransform;
	
	
	public override void Initialize() {
		base.Initialize();
		center = new Vector3(transform.position.x, transform.position.y, zPosition);
		// Keeps the same ellipse ratio on Y. With the defaults, 150 × (20/40) gives 75.
		maxEyeMovementDistanceY = maxEyeMovementDistanceX * (elipseY / elipseX);
		targetTransform = gameWorldManager.GetBorn().GetBornPhysics().transform;
		
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
	}
	
	public override void Reset() {
		base.Reset();
		ForceToCenter();
	}
	
	/// <summary>
	/// Steps moveSpeed units per second toward the target in x and y, leaving z alone. Each axis is
	/// then clamped so the eye cannot pass the target. For example, going from x=10 to 9 with a 1.5
	/// step lands on 9, not 8.5. Unity's Vector3 equality is approximate, so arrival is detected
	/// even with small float error.
	/// </summary>
	private bool MoveToWantedPosition(Vector3 wantedPosition) //Return true if already at wanted position
	{
		if (transform.position != wantedPosition) 
		{
			
			Vector3 oldPos = transform.position;
			Vector3 movementVector = wantedPosition - transform.position;
			movementVector.z = 0f;
			movementVector.Normalize();
			transform.position = transform.position + movementVector * moveSpeed * Time.deltaTime;
			
			if (oldPos.x >= wantedPosition.x) {
				if (transform.position.x < wantedPosition.x)
					transform.position = new Vector3(wantedPosition.x, transform.position.y, transform.position.z);
			}
			if (oldPos.x <= wantedPosition.x) {
				if (transform.position.x > wantedPosition.x)
					transform.position = new Vector3(wantedPosition.x, transform.position.y, transform.position.z);
			}
			
			if (oldPos.y >= wantedPosition.y) {
				if (transform.position.y < wantedPosition.y)
					transform.position = new Vector3(transform.position.x, wantedPosition.y, transform.position.z);
			}
			if (oldPos.y <= wantedPosition.y) {
				if (transform.position.y > wantedPosition.y)
					transform.position = new Vector3(transform.position.x, wantedPosition.y, transform.position.z);
			}
			
		}	
		
		return transform.position == wantedPosition;
	}
	
	private bool UpdateReturnToCenter() {
		return MoveToWantedPosition(center);
	}
	
	private void UpdateFollow() {
		// Atan2(x, y) measures the angle from the +y axis, so Sin gives the x share and Cos the y
		// share. For a target offset of (75, 75): norm_x is 0.5 and norm_y is 1. The eye aims for
		// about (14.1, 14.1) from center. For (150, 0) it aims for (40, 0).
		Vector3 distance = targetTransform.position - center;
		float angle = Mathf.Atan2(distance.x, distance.y);
		float norm_x = Mathf.Min(1f, Mathf.Abs(distance.x) / maxEyeMovementDistanceX);
		float norm_y = Mathf.Min(1f, Mathf.Abs(distance.y) / maxEyeMovementDistanceY); 
		Vector3 eyeMovement = center + new Vector3(norm_x * elipseX * Mathf.Sin(angle), norm_y * elipseY * Mathf.Cos(angle), 0);
		MoveToWantedPosition(eyeMovement);
	}
	
	
	protected override LogicState UpdateState() {
		switch (currentState) {
	
			// Center holds until SetFree clears returnToCenter, and then the eye follows again.
			case LogicState.Center:
			if (!returnToCenter)
				return LogicState.Idle;
			break;
			
	
			case LogicState.ReturningToCenter:
				if (!returnToCenter)
					return LogicState.Idle;
				if (UpdateReturnToCenter())
					return LogicState.Center;
				break;
			
			
			case LogicState.Idle:
			UpdateFollow();
			if (returnToCenter)
				return LogicState.ReturningToCenter;
			break;
		}
		
		return currentState;
	}
	
	
	protected override void ChangeState(LogicState newState) {
		switch (newState) {
			
			
			case LogicState.Center:
				// ForceToCenter also sets returnToCenter, so the eye stays parked until something
				// frees it.
				transform.position = center;
			ForceToCenter();
			break;
			
			
			case LogicState.ReturningToCenter:
			ReturnToCenter();
			break;
			
			
			case LogicState.Idle:
				// Entering Idle clears returnToCenter, so a request made earlier does not send the
				// eye straight back.
				SetFree();
			break;
		}
		
		base.ChangeState(newState);
	}
	
	
	/// <summary>
	/// Becomes true only after the eye's own update has reached Center. A ReturnToCenter call alone
	/// does not make it true in the same frame.
	/// </summary>
	public bool IsAtCenter() {
		return currentState == LogicState.Center;
	}
	
	public void ForceToCenter() {
		transform.position = center;
		returnToCenter = true;	
	}
	
	public void ReturnToCenter() {
		returnToCenter = true;	
	}
	
	public void SetFree()
	{
		returnToCenter = false;
	}
	
	public void Hide()
	{
		renderer.enabled = false;
	}
	
	public void Show()
	{
		renderer.enabled = true;
	}
	
}
