/*
 * Turns left, right and stop input into horizontal acceleration for a walking character, and
 * handles jumping, unsticking from walls and roofs, and which way the character faces.
 * UpdateControlVars clears the stored input and refreshes the jump, facing and unstick timers.
 * SetNextMovement then records a direction, and CheckDirection updates facing and reversal from
 * it. CalculateAccelerationInput reads that stored input. Initialize records the serialized
 * facing, which PreReset restores, and Reset clears per-run state before the base reset.
 */
using UnityEngine;

public class VD_PhysicsCharacter : VD_PhysicsMovable
{
    [System.NonSerialized]
    protected   float             lastSpeedOnTerrain;
    /// <summary>
    /// The last non-stop horizontal direction; CheckDirection compares against it to detect
    /// reversals, and Stop input never overwrites it.
    /// </summary>
    protected   MoveDirection     lastMovingDirection;
    protected   MoveDirection     lastInputDirection;
    /// <summary>
    /// True only on the call where input reverses from Left to Right or back; HasChangedDirection
    /// exposes it.
    /// </summary>
    protected   bool              hasChangedDirection;
    protected   float             currentSpeedModifier;
    [System.NonSerialized]
    protected   float             currentSpeedSmoothing;
    [System.NonSerialized]
    public      float             hangTime;
    public      bool              isLookingRight;    
    /// <summary>
    /// The facing captured in Initialize from the serialized isLookingRight, which PreReset
    /// restores.
    /// </summary>
    private     bool              defaultLookingRight;
    [System.NonSerialized]
    public      float             crouch;
    [System.NonSerialized]
    public      bool              crouched;
    protected   Vector3           inputMovement;
    protected   bool              disableInputMovement;

    public float jumpSpeed = 1000.0f;    
    public float unstickSpeedFromRoof = 20.0f;    
    public float unstickSpeedX = 200.0f;
    public float unstickSpeedY = 500.0f;
    public float unStickingTime = 0.5f;
    public float jumpWhileStickedModifier = 1.0f;
    public float moveAcceleration = 1000.0f;  
    public float minSpeedSmooth = 0.1f;
    [System.NonSerialized]
    public float repeatTime = 0.05f;
    [System.NonSerialized]
    public float timeout = 0.15f;   

    /// <summary>
    /// Together with timeSinceUnstick, this times how long sticking stays disabled after UnStick;
    /// UpdateControlVars re-enables sticking once unStickingTime has passed.
    /// </summary>
    private bool isUnsticking;
    private float timeSinceUnstick;

    /// <summary>
    /// The remaining horizontal-input lockout after leaving a wall; it counts down in
    /// SetNextMovement, not in UpdateControlVars.
    /// </summary>
    private float currentTimeSinceUnsticked;

    #region Physics Methods
    
    public override void Initialize()
    {
        base.Initialize();
        defaultLookingRight = isLookingRight;
    }

    public override void PreReset()
    {
        base.PreReset();
        isLookingRight = defaultLookingRight;
        hasChangedDirection = false;
        // lastMovingDirection is aligned with the restored facing, so the first input after a
        // reset counts as a reversal only if it opposes that facing.
        if(isLookingRight == true)
        {
            lastMovingDirection = MoveDirection.Right;
        }
        else
        {
            lastMovingDirection = MoveDirection.Left;
        }
    }

    public override void Reset()
    {
        lastSpeedOnTerrain = 0.0f;
        crouch = 0.0f;
        EnableInputMovement();
        // Clearing the lockout and the unstick flag means horizontal input works straight after a
        // reset.
        currentTimeSinceUnsticked = 0.0f;
        isUnsticking = false;
        base.Reset();
    }

    public void EnableInputMovement()
    {
        disableInputMovement = false;
    }

    public void DisableInputMovement()
    {
        disableInputMovement = true;
    }

    public override bool IsCharacter()
    {
        return true;
    }

    #endregion Physics Methods

    #region Debug Methods

    public override Color GetDebugLinesColor()
    {
        return new Color(1.0f, 0.4f, 0.2f);
    }

    #endregion Debug Methods

    #region Effect Methods

    protected override void ApplyNonTraspassableTerrainEffectRoof(VD_Collision collision)
    {
        base.ApplyNonTraspassableTerrainEffectRoof(collision);

        //Avoid pogo effect when jumping and hitting a rounded roof.
        isJumping = false;       
    }

    protected override void ApplyObjectEffectRoof(VD_Collision collision)
    {       
        base.ApplyObjectEffectRoof(collision);

        //Avoid pogo effect when jumping and hitting a rounded roof.
        if (!isGrounded)
        {           
            // isJumping is cleared only while airborne and still rising since lastPosition, so a
            // roof touch while falling keeps the flag.
            if (transform.position.y > lastPosition.y)
            {                
                isJumping = false;
            }           

        }

    }

    #endregion Effect Methods

    public override bool CanStackObjectsOnTop()
    {       
        return false;
    }

    public virtual void Jump()
    {
        // A jump is allowed on the ground or while justStartedFalling, and is blocked while
        // sliding, already jumping or bouncing.
        if (isGrounded == true || justStartedFalling == true)
        {
            if (isSlidingLeft == false && isSlidingRight == false && isJumping == false && isBouncing == false)
            {
                isJumping = true;
                SetOnAir();
                
                if(isStickedFloor == true)
                {
                    // jumpSpeed is added to the current vertical velocity, so leaving an edge at y
                    // -50 gives 950 with the default 1000; jumpWhileStickedModifier at its default
                    // 1.0 changes nothing.
                    SetVelocity(new Vector3(velocity.x, velocity.y + jumpSpeed * jumpWhileStickedModifier, velocity.z));
                }
                else
                {
                    SetVelocity(new Vector3(velocity.x, velocity.y + jumpSpeed, velocity.z));
                }
            }
        }
    }

    public void UnStick()
    {
        // Only one surface is released per call, checked as roof, then left wall, then right wall;
        // with none stuck, nothing happens.
        if (isStickedToTop == true)
        {
            isStickedToTop = false;
            // Leaving the roof drops straight down with zero horizontal velocity and sets no input
            // lockout.
            SetVelocity(new Vector3(0, -unstickSpeedFromRoof, 0));

            isUnsticking = true;
            SetEnableSticking(false);
            timeSinceUnstick = 0;
        }
        else if (isStickedToLeft == true)
        {           
            // This starts the lockout that SetNextMovement counts down, then launches right and up
            // at unstickSpeedX and unstickSpeedY (200 and 500 by default).
            currentTimeSinceUnsticked = physicsManager.timeUntilCanControlAfterUnsticked;
            isStickedToLeft = false;
            isJumping = true;
            SetOnAir();
            SetVelocity(new Vector3(unstickSpeedX, unstickSpeedY, velocity.z));
            isUnsticking = true;
            SetEnableSticking(false);
            timeSinceUnstick = 0;
        }
        else if (isStickedToRight == true)
        {            
            // This mirrors the left-wall case, pushing left.
            currentTimeSinceUnsticked = physicsManager.timeUntilCanControlAfterUnsticked;
            isStickedToRight = false;
            isJumping = true;
            SetOnAir();
            SetVelocity(new Vector3(-unstickSpeedX, unstickSpeedY, velocity.z));
            isUnsticking = true;
            SetEnableSticking(false);
            timeSinceUnstick = 0;
        }
    }

    public override void UpdateControlVars()
    {       
        // Input set before this call is discarded; movement counts only if SetNextMovement stores
        // it afterwards.
        inputMovement = Vector3.zero;
        // A jump ends once vertical velocity stops being positive, which lets Jump fire again.
        if (velocity.y <= 0)
        {          
            isJumping = false;
        }

        if (isSlidingLeft == true)
        {
            isLookingRight = false;
            lastMovingDirection = MoveDirection.Left;
        }

        if (isSlidingRight == true)
        {
            isLookingRight = true;
            lastMovingDirection = MoveDirection.Right;
        }

        // Sticking is checked after sliding, so a wall stick wins; the character faces away from
        // the wall it clings to.
        if (isStickedToLeft == true)
        {
            isLookingRight = true;
            lastMovingDirection = MoveDirection.Right;
        }
        else if (isStickedToRight == true)
        {
            isLookingRight = false;
            lastMovingDirection = MoveDirection.Left;           
        }

        if (isUnsticking == true)
        {
            // Sticking stays disabled until this deltaTime sum reaches unStickingTime, 0.5 s by
            // default.
            timeSinceUnstick += Time.deltaTime;
            if (timeSinceUnstick >= unStickingTime)
            {
                SetEnableSticking(true);
                isUnsticking = false;
            }
        }

        base.UpdateControlVars();
    }

    protected override Vector3 CalculateAccelerationInput()
    {
        if(disableInputMovement == false)
        {
            // There is no input acceleration while input is disabled, while sliding, or while
            // stuck to anything but the floor; otherwise, e.g., relativeSpeed 0.5 gives 500 with
            // the default moveAcceleration.
            if (isSlidingLeft == false && isSlidingRight == false && IsStickedNotFloor() == false)
            {
                return inputMovement * moveAcceleration;
            }
        }
        return Vector3.zero;
    }

    protected float MovementDirectionToFloat(MoveDirection direction)
    {
        switch (direction)
        {
            case MoveDirection.Right:
                {
                    return 1.0f;
                }

            case MoveDirection.Left:
                {
                    return -1.0f;
                }

            case MoveDirection.Stop:
                {
                    return 0.0f;
                }
        }

        // Unlisted enum values also map to 0.
        return 0.0f;
    }

    protected MoveDirection FloatToMovementDirection(float movementX)
    {        
        // Zero and NaN both fall through to Stop, because both comparisons are false.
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

    public void SetNextMovement(MoveDirection newDirection)
    {        
        SetNextMovement(newDirection, 1.0f);
    }

    public void SetNextMovement(MoveDirection newDirection, float relativeSpeed) 
    {
        lastInputDirection = newDirection;

        // These flags keep the requested direction even when the lockout below turns it into Stop.
        hasTriedToMoveLeft = newDirection == MoveDirection.Left;
        hasTriedToMoveRight = newDirection == MoveDirection.Right;
        
        // The decrement comes first: from 0.25 with deltaTime 0.1, the calls leave 0.15, then
        // 0.05, and the third sees -0.05 and moves.
        if(currentTimeSinceUnsticked > 0.0f)
        {
            currentTimeSinceUnsticked -= Time.deltaTime;
        }
        
        if(IsStickedNotFloor() == true || currentTimeSinceUnsticked > 0)
        {
            newDirection = MoveDirection.Stop;
        }

        // Only x is replaced; y and z keep the values that UpdateControlVars zeroes.
        inputMovement = new Vector3(MovementDirectionToFloat(newDirection) * relativeSpeed, inputMovement.y, inputMovement.z);
        CheckDirection(newDirection);
    }

    private void CheckDirection(MoveDirection newDirection)
    {        
        // Stop keeps lastMovingDirection and facing, so later input in the same direction is not a
        // change.
        if (newDirection == MoveDirection.Left)
        {            
            hasChangedDirection = (lastMovingDirection == MoveDirection.Right);
            lastMovingDirection = newDirection;
            isLookingRight = false;
        }
        else if (newDirection == MoveDirection.Right)
        {
            hasChangedDirection = (lastMovingDirection == MoveDirection.Left);
            lastMovingDirection = newDirection;
            isLookingRight = true;
        }
        else if (newDirection == MoveDirection.Stop)
        {
            hasChangedDirection = false;            
        }
    }

    public bool HasChangedDirection()
    {
        return hasChangedDirection;
    }
}
