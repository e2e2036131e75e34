/*
 * A character variant that can jump in mid-air while god mode is on, and that faces right after
 * every reset.
 */
using UnityEngine;

public class VD_PhysicsBorn : VD_PhysicsCharacter
{
    public float  godModeJumpSpeed          = 0.05f;

    #region Physics Methods

    public override void Jump()
    {
        if (gameWorldManager.IsGodModeActivated() == true && IsStickedNotFloor() == false)
        {
            isJumping = true;
            SetOnAir();
            // This sets vertical velocity rather than adding to it: godModeJumpSpeed times
            // deltaTime minus gravity's y times deltaTime, e.g. 0.05 * 0.02 = 0.001 plus the
            // gravity term.
            SetVelocity(new Vector3(velocity.x, godModeJumpSpeed * Time.deltaTime - (CalculateAccelerationGravity().y * Time.deltaTime), velocity.z));
        }
        else
        {
            base.Jump();
        }
    }

    public override void Reset()
    {
        base.Reset();

        lastMovingDirection = MoveDirection.Right;
        this.isLookingRight = true;
    }

    #endregion Physics Methods
    
    #region Debug Methods

    public override Color GetDebugLinesColor()
    {
        return new Color(1.0f, 1.0f, 0.0f);
    }

    #endregion Debug Methods
}
