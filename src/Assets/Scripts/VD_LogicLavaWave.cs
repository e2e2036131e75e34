/*
 * A lava surface that moves up and down between its starting height and moveDistance below it,
 * pausing for a set time at each end. It slows near the ends and scrolls two texture layers the
 * whole time. While moving it erases paintings under its trigger quad on every
 * numberOfToughUpdateFrames-th frame. It sends KillIt to any body that stays in its trigger,
 * except during the first skipKillFramesAtReset updates after Reset.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(MeshFilter))]
public class VD_LogicLavaWave : VD_Logic {
	
	public float moveDistance = 100;
	public float moveSpeed = 1;
	public float bouncyFactor = 0.05f;
	public float timeStoppedAtMaxY = 1;
	public float timeStoppedAtMinY = 1;
	private float currentTimeStopped = 0;

	public float graphicsMoveSpeedBackground = 0.5F;
	public float graphicsMoveSpeedMain = 0.3F;

	public int skipKillFramesAtReset = 2;

	private float minY;
	private float maxY;
	private float totalMovement;
	private float centerY;

	private Vector2 currentOffsetMain = new Vector2(0,0);
	private Vector2 currentOffsetBackground = new Vector2(0,0);
	/// <summary>
	/// Counts down once per update from skipKillFramesAtReset and is clamped at 0; kills are
	/// blocked until it reaches 0.
	/// </summary>
	protected int currentKillFramesAtReset = 0;
	

	private bool movingUp;
	private VD_PhysicsManager physicsManager;
	private VD_PhysicsTrigger physicsComponent;
	private int removPaintsFrame = 0;
	
	private void UpdateTextureOffset() {
		 renderer.material.SetTextureOffset("_MainTex",currentOffsetMain);
		 // Applies the current offset first and then advances it, wrapping by 1 once it passes 1.
		 currentOffsetMain = new Vector2(currentOffsetMain.x + graphicsMoveSpeedMain*Time.deltaTime, currentOffsetMain.y);
		 if (currentOffsetMain.x>1) {
			 currentOffsetMain = new Vector2(currentOffsetMain.x-1, currentOffsetMain.y);
		 }

		 renderer.material.SetTextureOffset("_BackgroundTex", currentOffsetBackground);
		 currentOffsetBackground = new Vector2(currentOffsetBackground.x+graphicsMoveSpeedBackground*Time.deltaTime, currentOffsetBackground.y);
		 if (currentOffsetBackground.x>1) {
			 currentOffsetBackground = new Vector2(currentOffsetBackground.x-1, currentOffsetBackground.y);
		 }
	}

	public override void Initialize() {
		base.Initialize();
		// For example, a start y of 0 and moveDistance 100 give minY -100, maxY 0, centerY -50 and
		// totalMovement 100.
		minY = transform.position.y-moveDistance;
		maxY = transform.position.y;
		totalMovement = maxY-minY;
		centerY = (maxY + minY)*0.5F;

		physicsComponent = GetComponent<VD_PhysicsTrigger>();
		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		removPaintsFrame = gameWorldManager.GetInitialToughUpdateFrame();
	}	

	public override void Reset() {
		base.Reset();
		currentKillFramesAtReset = skipKillFramesAtReset;
	}
	
	private void SetPosition(float y) {
		physicsComponent.MoveToPosition(new Vector3(transform.position.x, y, transform.position.z));
	}

	protected override LogicState UpdateState() {

		currentKillFramesAtReset --;

		if (currentKillFramesAtReset  <0) {
			currentKillFramesAtReset  = 0;
		}


		UpdateToughUpdateFrame();
		switch (currentState) {
		case LogicState.Idle:
			UpdateTextureOffset();
			MoveWave();
			
			if (movingUp) {
				// This exact float comparison works because MoveWave clamps the position to maxY
				// or minY when it overshoots.
				if (transform.position.y == maxY) {
					return LogicState.StoppedAtMaxY;
				}
			}
			if (!movingUp) {
				if (transform.position.y == minY) {
					return LogicState.StoppedAtMinY;
				}
			}
			break;

		case LogicState.StoppedAtMaxY:
			UpdateTextureOffset();
			currentTimeStopped +=Time.deltaTime;

			if (currentTimeStopped>timeStoppedAtMaxY) {
				// Direction flips only after the pause, so the next Idle frame moves away from the
				// end.
				movingUp = false;
				return LogicState.Idle;
			}
			break;

		case LogicState.StoppedAtMinY:
			UpdateTextureOffset();
			currentTimeStopped +=Time.deltaTime;
			
			if (currentTimeStopped>timeStoppedAtMinY) {
				movingUp = true;
				return LogicState.Idle;
			}
			break;

		case LogicState.Disactivated:
			break;
    }
		return currentState;
	}

	protected override void ChangeState(LogicState newState) {
		switch (newState) {
			case LogicState.Idle:
				break;
			case LogicState.StoppedAtMaxY:
				currentTimeStopped = 0;
				break;

			case LogicState.StoppedAtMinY:
				currentTimeStopped = 0;
				break;

			case LogicState.Disactivated:
				break;
			}

		base.ChangeState(newState);
	}

	private void EraseCoveredPaintings() {
			// Uses the trigger quad moved to world space, so exactly the covered area is cleared.
			physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics,
		                                                new VD_Quad(physicsComponent.quad.center+transform.position,
		                                  physicsComponent.quad.width, physicsComponent.quad.height), true, false, -1, this, false);
	}

	private void MoveWave() {
		float percentageOfSpeed;
		// A zero moveDistance leaves the wave still and avoids dividing by zero.
		if (totalMovement==0) {
			percentageOfSpeed = 0;
		} else {
			// The factor is 1 at the centre and 0 at the ends, then lifted to at least
			// bouncyFactor so the wave never stops. For example, at y -75 with centre -50 and
			// total 100 it gives 1 - 25/50 = 0.5, then 0.5*0.95 + 0.05 = 0.525.
			percentageOfSpeed = 1-Mathf.Abs(centerY-transform.position.y)/(totalMovement*0.5F);
			percentageOfSpeed = percentageOfSpeed*(1-bouncyFactor) + bouncyFactor;
		}

		
		if (movingUp) {
			SetPosition(transform.position.y+Time.deltaTime*moveSpeed*percentageOfSpeed);
			if (transform.position.y>=maxY) {
				SetPosition(maxY);
			}
		} else {
			SetPosition(transform.position.y-Time.deltaTime*moveSpeed*percentageOfSpeed);
			if (transform.position.y<=minY) {
				SetPosition(minY);
			}
		}
		// Erasing only runs while moving, never during the end pauses.
		if (removPaintsFrame==0) {
			EraseCoveredPaintings();
		}
	}

	private void UpdateToughUpdateFrame() {
		removPaintsFrame++;
		removPaintsFrame = removPaintsFrame %gameWorldManager.numberOfToughUpdateFrames;
	}
	

    protected void PhysicsTriggerStay(VD_Physics col)
    {
        // Frames longer than the physics manager's maximum update time never kill.
        if (Time.deltaTime <= physicsManager.maximumTimeToUpdatePhysics)
        {
            if (currentKillFramesAtReset <= 0)
            {
                col.SendMessageUpwards("KillIt", Dying.Normal);
            }
        }
    }
}
