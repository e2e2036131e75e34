/*
 * Moves one energy ray in a straight line between two points and sends a Normal death to anything
 * its trigger touches. RestartAntenaParameters aims the ray and sets isMoving. The next update
 * sees that flag in Disactivated and switches to Activated, which shows the ray and enables its
 * trigger. The ray travels until it passes the target on any axis or its physics stops, then hides
 * and returns to Disactivated for reuse. DesactivateRay only clears isMoving, so the ray stops on
 * its own next update.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_EnergyAntenaRay : VD_Logic
{
    private VD_PhysicsTrigger physicsComponent;
    private VD_GraphicsSprite sprite;

    public float moveSpeed = 1.0f;
    private Vector3 moveDirection;
    private Vector3 toPosition;

    private bool isMoving = false;

    //consts
    public float zPosition = -6.9f;

    public override void Initialize()
    {
        physicsComponent = GetComponent<VD_PhysicsTrigger>();
        sprite = GetComponent<VD_GraphicsSprite>();

        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);

        base.Initialize();
    }

    public override void Reset()
    {
        base.Reset();
        isMoving = false;
        sprite.SetAnimation("Idle");
    }

    public void RestartAntenaParameters(Vector3 fromAntenaPosition, Vector3 toAntenaPosition)
    {
        this.isMoving = true;
        // z is dropped before normalizing, so speed is measured in the xy plane only. Going from
        // (0,0) to (10,0) gives the direction (1,0,0).
        moveDirection = toAntenaPosition - fromAntenaPosition;
        moveDirection.z = 0.0f;
        moveDirection.Normalize();
        toPosition = toAntenaPosition;
        physicsComponent.SetPositionWithoutDetectingCollisions(fromAntenaPosition);
    }

    private bool CheckIfHasArrived()
    {
        // A disabled or sleeping body, one on unread terrain, or one out of terrain too long ends
        // the trip as if it had arrived.
        if (!physicsComponent.IsEnabled() || physicsComponent.IsSleeping() || physicsComponent.IsOnNotReadedTerrain() || physicsComponent.IsOverOutOfTerrainElapsedTime())
        {
            return true;
        }
        // Only axes with a non-zero direction are compared, and passing the target on any one of
        // them ends the trip. From (0,0) to (10,0), the ray stops on the first update where x
        // exceeds 10. If start and end coincide, none of these axis tests applies.
        if (moveDirection.x > 0)
        {
            if (transform.position.x > toPosition.x)
            {
                return true;
            }
        }
        if (moveDirection.x < 0)
        {
            if (transform.position.x < toPosition.x)
            {
                return true;
            }
        }
        if (moveDirection.y > 0)
        {
            if (transform.position.y > toPosition.y)
            {
                return true;
            }
        }
        if (moveDirection.y < 0)
        {
            if (transform.position.y < toPosition.y)
            {
                return true;
            }
        }
        return false;
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Activated:
                {
                    // Moves moveSpeed units per second along the unit direction.
                    if (this.isMoving) this.physicsComponent.MoveToPosition(transform.position + moveDirection * moveSpeed * Time.deltaTime);
                    // Once isMoving is false it stays false until RestartAntenaParameters runs, so
                    // CheckIfHasArrived is not called again.
                    this.isMoving = this.isMoving && !CheckIfHasArrived();
                    if (!this.isMoving)
                    {
                        renderer.enabled = false;
                        physicsComponent.Disable();
                        return LogicState.Disactivated;
                    }
                    break;
                }
            case LogicState.Disactivated:
                {
                    if (this.isMoving)
                    {
                        return LogicState.Activated;
                    }
                    break;
                }
        }
        return currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Activated:
                {
                    renderer.enabled = true;
                    physicsComponent.Enable();
                    break;
                }
            case LogicState.Disactivated:
                {
                    isMoving = false;
                    renderer.enabled = false;
                    physicsComponent.Disable();
                    break;
                }
        }
        base.ChangeState(newState);
    }

    public void DesactivateRay()
    {
        this.isMoving = false;
    }

    protected void PhysicsTriggerEnter(VD_Physics col)
    {
        // Sent to the object that entered the trigger and to its parents.
        col.SendMessageUpwards("KillIt", Dying.Normal);
    }
}
