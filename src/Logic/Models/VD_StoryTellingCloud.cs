/*
 * Runs a single cloud: it drifts along its spawner's direction while movement is on, pulses its
 * scale and spins about z. UpdateState switches between Moving and Idle to follow isMoving. It
 * goes to Disactivated when the lifetime runs out while moving or after Disactivate is called.
 * ChangeState shows or hides the renderer and gives the cloud a random z angle each time it enters
 * Idle. UpdatePosition reads the spawner, so SetSpawner must come before the cloud moves.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

// VD_StoryTellingCloud
//
// This class handles the individual movement and state of a single StoryTellingCloud. 
// The Spawner handles the spawn, rotation, repositioning and disactivation.
// This class handles the scaling, and the look of the particle

public class VD_StoryTellingCloud : VD_Logic 
{
	//////////////////////////////////////////////////////////////
	// 
	//						PROTECTED
	// 
	//////////////////////////////////////////////////////////////
	
	//////////////////////////////////////////////////////////////
	// 
	//						PRIVATE
	// 
	//////////////////////////////////////////////////////////////
	private VD_StoryTellingCloudSpawner spawner = null;

	private Mesh mesh = null;

    public bool rotating = true;
    public bool rotatingLeft = true;
    public float rotationSpeed = 0f;
	/// <summary>
	/// Holds only this frame's rotation step, not a running total.
	/// </summary>
	private float currentRotation = 0f;

    public bool scaling = true;
    public float scalingSpeed = 1.0f;
    /// <summary>
    /// Peak extra size as a fraction of the initial scale: 0.05 gives up to 1.05 times the initial
    /// scale.
    /// </summary>
    public float relativeScaling = 0.05f;
    public float minRelativeScalingAmountPerFrame = 0.05f;
    /// <summary>
    /// Scaling phase, kept between 0 and 1 and bouncing between the two ends.
    /// </summary>
    private float currentScaling = 0;
    private bool scalingUp = true;

	private Vector3 initialScale;

	/// <summary>
	/// Counts down on every Moving or Idle update.
	/// </summary>
	private float lifeTimeLeft;
	private bool disactivate;
	private bool isMoving;
	private float moveSpeed;
	
	/////////////////////////////////////////////////////////////////////////////
	public override void Initialize()
	{
		SetInitialScale(transform.localScale);				// We save the initial scale of the StoryTellingCloud, since we will have to use this information to fade in and out the StoryTellingCloud
		base.Initialize();
	}

	/////////////////////////////////////////////////////////////////////////////
	public void SetLifeTime(float lifeTime)
	{
		lifeTimeLeft = lifeTime;
	}

	/////////////////////////////////////////////////////////////////////////////
	public void SetInitialScale(Vector3 scale)
	{
		initialScale = scale;
	}

	/////////////////////////////////////////////////////////////////////////////
	public void SetMoveSpeed(float speed)
	{
		moveSpeed = speed;
	}

	/////////////////////////////////////////////////////////////////////////////
	public void SetSpawner(VD_StoryTellingCloudSpawner movingFoggySpawner)
	{
		spawner = movingFoggySpawner;
		// The cloud starts with the spawner's moving flag.
		isMoving = spawner.GetCloudsMoving();
	}

	/////////////////////////////////////////////////////////////////////////////
	public override void Reset()
	{
		base.Reset();
		currentScaling = 0;
		currentRotation = 0;
		scalingUp = true;
		// currentScaling is 0 here, so this puts the scale back to initialScale.
		UpdateEffects();
		disactivate = false;
		
		if(spawner != null)
		{
			isMoving = spawner.GetCloudsMoving();
		}
		else
		{
			// With no spawner the cloud defaults to moving.
			isMoving = true;
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	private bool CheckLifeTime()
	{
		lifeTimeLeft -= Time.deltaTime;
		// While the cloud is not moving it never expires here, but the time keeps draining.
		// Example: a 5 s life spent 6 s idle expires on the first moving update.
		return (lifeTimeLeft > 0 || !isMoving);
	}

	/////////////////////////////////////////////////////////////////////////////
	private void UpdatePosition()
	{
		// Example: a speed of 2, a direction of (1,0,0) and a 0.5 s frame move the cloud +1 in x.
		transform.position = transform.position + Time.deltaTime * spawner.GetMoveDirection() * moveSpeed;
	}
	
	/////////////////////////////////////////////////////////////////////////////
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
            case LogicState.Moving:
                {
                    UpdatePosition();
                    UpdateEffects();

                    // Expiry and deactivation are checked before the moving flag, so a
                    // deactivation request wins over a change to Idle.
                    if (!CheckLifeTime() || disactivate)
                    {
                        return LogicState.Disactivated;
                    }
                    if (!isMoving)
                    {
                        return LogicState.Idle;
                    }
                }
			break;
            case LogicState.Idle:
                {
                    UpdateEffects();

                    if (!CheckLifeTime() || disactivate)
                    {
                        return LogicState.Disactivated;
                    }
                    if (isMoving)
                    {
                        return LogicState.Moving;
                    }
                }
                break;
            case LogicState.Disactivated:
			break;
            default:
			break;
		}
		
		return currentState;
	}

	/////////////////////////////////////////////////////////////////////////////
    public void SetMoving( bool moving)
    {
        isMoving = moving;
    }

    /////////////////////////////////////////////////////////////////////////////
    public void Disactivate()
    {
        disactivate = true;
        // Hides the cloud at once; the state only becomes Disactivated on the next UpdateState.
        renderer.enabled = false;
    }

	/////////////////////////////////////////////////////////////////////////////
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
            case LogicState.Idle:
                {
                    renderer.enabled = true;
                    if (rotating)
                    {
                        // Each entry into Idle gives a fresh random z angle, with the 180° y turn
                        // applied.
                        Quaternion rot = Quaternion.Euler(new Vector3(0, 180, Random.value * 360.0f));
                        transform.rotation = rot;
                    }
                }
			    break;
		    case LogicState.Disactivated:
				{
					renderer.enabled = false;
				}
			break;
			case LogicState.Moving:
				{
					renderer.enabled = true;
				}
				break;
            default:

			break;
		}
		
		base.ChangeState(newState);
	}
	
	/////////////////////////////////////////////////////////////////////////////
	// 
	//							UPDATE EFFECTS
	// 
	/////////////////////////////////////////////////////////////////////////////
	private void UpdateEffects()
	{
        if (scaling)
        {
            transform.localScale = (currentScaling * relativeScaling * initialScale) + initialScale;

            // This factor is 1 at mid-phase and 0 at either end, then is mapped to the range
            // 0.5..1. At currentScaling 0 it is 0.5, and at 0.5 it is 1.
            float factorScalingSpeed = 1.0f - Mathf.Abs(0.5f - currentScaling) * 2.0f;
            factorScalingSpeed = factorScalingSpeed * 0.5f + 0.5f;
            // The factor never drops below 0.5, so the floor only takes over when
            // minRelativeScalingAmountPerFrame is above 0.5.
            float amountScaling = Mathf.Max(Time.deltaTime * scalingSpeed * factorScalingSpeed,Time.deltaTime * scalingSpeed * minRelativeScalingAmountPerFrame );
            if (scalingUp)
            {     
                currentScaling += amountScaling;
                if (currentScaling >= 1.0f)
                {
                    scalingUp = false;
                    currentScaling = 1.0f;
                }
            }
            else
            {
                currentScaling -= amountScaling;
                if (currentScaling <= 0f)
                {
                    scalingUp = true;
                    currentScaling = 0.0f;
                }
            }
        }

        if (rotating)
        {
            if (rotatingLeft)
            {
                // The angle is recomputed each frame from deltaTime, so the spin rate stays steady
                // whatever the frame rate.
                currentRotation = Time.deltaTime * rotationSpeed;
            }
            else
            {
                currentRotation = -Time.deltaTime * rotationSpeed;
            }
            transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
        }
	}
}
