/*
 * Moves an object along a projectile path in two phases. InitializePhy places the object, splits
 * the launch speed into x and y parts from an angle in degrees, precomputes the peak of the arc
 * and picks a random spin. UpdatePhy must then be called every frame. It advances a clock at the
 * time factor plus 2 while the object rises. Once the object is within 10 units of the peak
 * height, it restarts the motion from that point with zero velocity, so the object drops straight
 * down with a clock running at the plain time factor.
 */
using System;
using UnityEngine;

public class VD_PhyBoxShyphonith: MonoBehaviour
{
    private Vector3 mInitialPosition;
    private Vector2 mInitialVelocity;
    private Vector2 mCurrentVelocity;

    private float mAngle;
    private Vector3 mPosition;
    private float mGravity;
    private float mElapsedTime;

    private float mVelocityRotation;

    private Vector3 mPositionMaxHeight;

    private float mTimeFactor;

    private bool mCaidaLibre;

    public VD_PhyBoxShyphonith()
    {

    }

    public void InitializePhy(Vector3 aPosition, float aVelocity, float aAngle, float aGravity, float aTimeFactor)
    {
        mInitialPosition = aPosition;       
        mPosition = mInitialPosition;
        transform.position = mPosition;
        mGravity = aGravity;
        // 0.017453292 is pi/180, which converts degrees to radians.
        mAngle = aAngle * 0.017453292f;
        mInitialVelocity.x = aVelocity * Mathf.Cos(mAngle);
        mInitialVelocity.y = aVelocity * Mathf.Sin(mAngle);
        mCurrentVelocity = mInitialVelocity;
        mPositionMaxHeight = CalculateMaxHeight(mInitialVelocity);
        mCaidaLibre = false;
        mTimeFactor = aTimeFactor;
        // The spin rate, in degrees per second, is somewhere between -5 and 5.
        mVelocityRotation = -5.0f + (UnityEngine.Random.value * 10.0f);
        transform.rotation = Quaternion.Euler(0f,180f,UnityEngine.Random.value * 360f);
        mElapsedTime = 0.0f;
    }

    public void UpdatePhy()
    {
        if (!mCaidaLibre)
        {
            mElapsedTime += Time.deltaTime * (mTimeFactor + 2.0f);
            // For example, a speed of 100 at 90 degrees with gravity 50 has its peak 100 above the
            // start, so the fall begins once y reaches 90 above the start.
            if (mPosition.y >= (mPositionMaxHeight.y - 10.0f))
            {
                mCaidaLibre = true; 
                mInitialPosition = mPosition;
                mInitialVelocity.x = 0.0f;
                mInitialVelocity.y = 0.0f;
                mElapsedTime = 0.0f;
            }
        }
        else
        {
            mElapsedTime += Time.deltaTime * mTimeFactor;
        }
        
        mPosition.x = mInitialPosition.x + mInitialVelocity.x * mElapsedTime;
        mCurrentVelocity.y = mInitialVelocity.y + mGravity * mElapsedTime;
        mPosition.y = mInitialPosition.y + mInitialVelocity.y * mElapsedTime - 0.5f * mGravity * Mathf.Pow(mElapsedTime,2);

        transform.position = mPosition;

        // The object turns about the z axis by the spin rate times the frame time.
        gameObject.transform.RotateAround(new Vector3(0f, 0f, 1f), mVelocityRotation * Time.deltaTime);
        
    }

    private Vector3 CalculateMaxHeight(Vector2 aInitialVelocity)
    {
        Vector3 ret = Vector3.zero;
        ret.z = mInitialPosition.z;
        // The peak is reached at time vy/g. With vy 100 and g 50 that is 2, which puts the peak
        // 100 above the start. A gravity of zero gives an infinite or NaN result.
        float ElapsedTime = aInitialVelocity.y / mGravity;
        ret.x = mInitialPosition.x + aInitialVelocity.x * ElapsedTime;
        ret.y = mInitialPosition.y + aInitialVelocity.y * ElapsedTime - 0.5f * mGravity * Mathf.Pow(ElapsedTime, 2);

        return ret;

    }

}
