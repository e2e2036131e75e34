/*
 * Moves an object without gravity: input acceleration, with x scaled by currentAccelerationFactor,
 * is integrated, then friction and the speed cap are applied.
 */
using UnityEngine;

public class VD_PhysicsFlying : VD_PhysicsMovable
{
    #region Physics Methods

    public override void Move()
    {        
        accelerationInput = CalculateAccelerationInput();
        acceleration = accelerationInput;
        acceleration = new Vector3(acceleration.x * currentAccelerationFactor, acceleration.y, acceleration.z);
        velocity = velocity + (acceleration * Time.deltaTime);
        velocity = ApplyFriction(velocity);
        velocity = ApplyMaxSpeed(velocity);
        lastAppliedVelocity = velocity;
        // velocityModifier moves the transform but is never stored in velocity or
        // lastAppliedVelocity.
        transform.position = (transform.position + ((velocity + velocityModifier) * Time.deltaTime));        
    }

     #endregion Physics Methods

    #region Debug Methods

    public override Color GetDebugLinesColor()
    {
        return new Color(1.0f, 0.5f, 1.0f);
    }

    #endregion Debug Methods
}
