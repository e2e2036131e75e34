using UnityEngine;

/// <summary>
/// A flying variant that takes a full input vector, turning it into acceleration scaled by
/// moveAcceleration. SetNextMovement stores the vector, derives left, right or stop from its x, and
/// CheckDirection flips facing whenever that direction differs from the last one.
/// </summary>
public class VD_PhysicsFlyingCharacter : VD_PhysicsFlying
{
    protected   MoveDirection     lastMovingDirection;
    protected MoveDirection lastInputDirection;
    protected bool hasChangedDirection;
    [System.NonSerialized]
    public      bool              isLookingRight;
    protected   Vector3           inputMovement;

    public float moveAcceleration = 1000.0f;

    #region Physics Methods

    protected override Vector3 CalculateAccelerationInput()
    {
        return inputMovement * moveAcceleration;
    }

    protected MoveDirection FloatToMovementDirection(float movementX)
    {
        if (movementX > 0)
        {
            return MoveDirection.Right;
        }
        else if (movementX < 0)
        {
            return MoveDirection.Left;
        }
        else
        {
            return MoveDirection.Stop;
        }
    }

    public override bool IsCharacter()
    {
        return true;
    }

    public void SetNextMovement(Vector3 nextMovement)
    {
        inputMovement = nextMovement;
        lastInputDirection = FloatToMovementDirection(nextMovement.x);
        CheckDirection(lastInputDirection);
    }


    public void SetNextMovement(Vector3 nextMovement, float relativeSpeed)
    {
        inputMovement = nextMovement * relativeSpeed;
        // The direction comes from the scaled vector, so a negative relativeSpeed reverses it:
        // (1,0,0) times -0.5 gives x of -0.5 and Left.
        lastInputDirection = FloatToMovementDirection(inputMovement.x);
        CheckDirection(lastInputDirection);
    }

    private void CheckDirection(MoveDirection newDirection)
    {
        // Zero x keeps the last direction and facing; isLookingRight is toggled rather than
        // assigned, so it is right only while it starts in agreement with lastMovingDirection.
        if(inputMovement.x != 0.0f)
        {            
            hasChangedDirection = !(lastMovingDirection == newDirection);
            if (hasChangedDirection == true)
            {
                isLookingRight = !isLookingRight;
            }

            lastMovingDirection = newDirection;        
        }
        else
        {
            hasChangedDirection = false;            
        }
    }

    #endregion Physics Methods

    #region Debug Methods

    public override Color GetDebugLinesColor()
    {
        return new Color(1.0f, 0.4f, 0.2f);
    }

    #endregion Debug Methods

}
