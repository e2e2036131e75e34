/*
 * Tests whether a path from a source transform, plus an offset, to a target physics object is
 * clear. It sends the child VD_PhysicsMovable bodies toward the target and reads their collision
 * info. SetProbeParameters must be called before a probe starts, and UpdateProbe must be called on
 * every frame the probe should advance, because any update without it switches to
 * ResultsCalculated. With UpdateProbe, the states cycle through InitializeProbe, DoingProbeShot
 * (repeated until a hit or the distance cap), CalculatingResults and ResultsCalculated, then start
 * over. GetProbeResult reports a hit only while in ResultsCalculated.
 */
using System;
using UnityEngine;


public class VD_ProbeShot : VD_Logic
{
    /// <summary>
    /// Holds only direct children, in child order. Body 0 is launched first and is the one snapped
    /// onto the target.
    /// </summary>
    private VD_PhysicsMovable[] physicsComponents;
    private bool destroyCoconut;
    private bool isBurning;
    private bool probeResult;
    /// <summary>
    /// Distance each body moves per step in slow mode. With the default maxDistance of 1000, a shot
    /// lasts at most 100 steps.
    /// </summary>
    public float incrPerFrameWhenSlow = 10f;
    private Transform fromObject;
    private VD_Physics toObject;
    private bool canUpdateProbeThisFrame;
    private Vector3 direction;
    private Vector3 transformDisplacement;
    private float currentDistance;
    private bool hasCollidedWithTarget;
    private Vector3 initialRayPosition;
    private Vector3 finalRayPosition;
    private bool disactivate;
    private int currentDrawnParticle;
    public float distanceBetweenParticles = 30f;
    public float particleSize = 30f;
    private Vector3 initShotPosition;
    private float distanceSinceLastPhysicsLaunched;
    private int currentPhysicsLaunched;
    /// <summary>
    /// Spacing along the path between body launches, set by InitProbeShot.
    /// </summary>
    private float distanceBetweenPhysicsLaunched;
    public float maxDistance = 1000f;
    public float minDistanceBetweenPhysicsLaunched = 30f;
    private Vector3 lastCollisionPosition;
    private bool isSlowModeActivated;

    public void SetSlowMode(bool slowMode)
    {
        this.isSlowModeActivated = slowMode;
    }

    /// <summary>
    /// Makes two passes over the direct children, one to size the array and one to fill it, and
    /// turns off particle spawning on each body.
    /// </summary>
    private void InitializePhysicsComponent()
    {
        int i;
        int x = 0;
        for (i = 0; i < base.transform.childCount; i++)
        {
            VD_PhysicsMovable component = base.transform.GetChild(i).GetComponent(typeof(VD_PhysicsMovable)) as VD_PhysicsMovable;
            if (component != null)
            {
                x++;
            }
        }
        this.physicsComponents = new VD_PhysicsMovable[x];
        x = 0;
        for (i = 0; i < base.transform.childCount; i++)
        {
            VD_PhysicsMovable physicsMovable = base.transform.GetChild(i).GetComponent(typeof(VD_PhysicsMovable)) as VD_PhysicsMovable;
            if (physicsMovable != null)
            {
                this.physicsComponents[x] = physicsMovable;
                this.physicsComponents[x].spawnParticles = false;

                x++;
            }
        }
    }
    public override void Initialize()
    {
        this.InitializePhysicsComponent();
        this.SetFromTransformDisplacement(Vector3.zero);
        base.Initialize();
    }
    public Vector3 GetInitialRayPosition()
    {
        return this.initialRayPosition;
    }

    public Vector3 GetFinalRayPosition()
    {
        return this.finalRayPosition;
    }
    public Vector3 GetTargetPosition()
    {
        return this.toObject.GetCenterPosition();
    }

    public override void Reset()
    {
        this.disactivate = false;
        this.probeResult = false;
        this.canUpdateProbeThisFrame = false;
        // Reset zeroes the launch counter but leaves the bodies enabled; LateReset is what
        // disables them.
        this.currentPhysicsLaunched = 0;
        this.SetSlowMode(false);

        base.Reset();
    }

    /// <summary>
    /// Disables every body, which Reset itself does not do.
    /// </summary>
    public void LateReset()
    {
        this.DisableAllPhysicComponents();
    }

    public bool GetProbeResult()
    {
        // A true probeResult is hidden in every other state, so it can only be read after
        // CalculatingResults has run.
        return ((this.currentState == LogicState.ResultsCalculated) && this.probeResult);
    }

    private bool CheckCollisions()
    {
        for (int x = 0; x < this.physicsComponents.Length; x++)
        {
            if (this.CheckCollisions(x))
            {
                // Only the first body with any contact is recorded. Bodies after it are not
                // checked in this call, so their contact with the target is not added to
                // hasCollidedWithTarget.
                this.lastCollisionPosition = this.physicsComponents[x].transform.position;
                return true;
            }
        }
        return false;
    }

    private bool CheckCollisions(int physNumber)
    {
        
        int collisionCount = 0;
        if (this.physicsComponents[physNumber].collisionInfo.Floor.collisionWithTerrain.hasCollided)
        {
            collisionCount++;
        }
        if (this.physicsComponents[physNumber].collisionInfo.Roof.collisionWithTerrain.hasCollided)
        {
            collisionCount++;
        }
        if (this.physicsComponents[physNumber].collisionInfo.Left.collisionWithTerrain.hasCollided)
        {
            collisionCount++;
        }
        if (this.physicsComponents[physNumber].collisionInfo.Right.collisionWithTerrain.hasCollided)
        {
            collisionCount++;
        }
        // Every object contact counts, the target included, so touching the target also ends the
        // shot.
        collisionCount += (((this.physicsComponents[physNumber].collisionInfo.Right.collisionsWithObjects.Count + this.physicsComponents[physNumber].collisionInfo.Roof.collisionsWithObjects.Count) + this.physicsComponents[physNumber].collisionInfo.Left.collisionsWithObjects.Count) + this.physicsComponents[physNumber].collisionInfo.Floor.collisionsWithObjects.Count);
        
        // Sticky: once the target is touched, this stays true until InitProbeShot clears it.
        this.hasCollidedWithTarget = this.hasCollidedWithTarget || this.physicsComponents[physNumber].HasCollidedWithObject(this.toObject);

        return (collisionCount > 0);
    }

    public void InitProbeShot()
    {
        this.InitNextProbeShotPhysics();
        this.probeResult = false;
        Vector3 position = this.fromObject.position + this.transformDisplacement;
        // The start point is flattened to z 0 for the slow-mode direction.
        this.initShotPosition = new Vector3(position.x,position.y,0);
        this.distanceSinceLastPhysicsLaunched = 0f;
        this.currentDistance = 0;
        // The spacing is the source-to-target distance split over the bodies, never below the
        // minimum. 600 over 4 bodies gives 150, while 80 over 4 gives 20, which is raised to 30.
        this.distanceBetweenPhysicsLaunched = Mathf.Max(this.minDistanceBetweenPhysicsLaunched, (Vector3.Distance(position, this.toObject.GetCenterPosition()) / ((float)this.physicsComponents.Length)));

        this.hasCollidedWithTarget = false;
    }

    private void InitNextProbeShotPhysics()
    {
        // Once every body is out, further launch calls do nothing.
        if (this.currentPhysicsLaunched < this.physicsComponents.Length)
        {
            this.physicsComponents[this.currentPhysicsLaunched].Enable();
            Vector3 position = this.fromObject.position + this.transformDisplacement;
            // The body is placed at the source without a collision check, so the jump there does
            // not register as contacts.
            this.physicsComponents[this.currentPhysicsLaunched].SetPositionWithoutDetectingCollisions(position);
            this.currentPhysicsLaunched++;
        }
    }

    private void UpdatePhysicsLaunched(float incr)
    {
        this.distanceSinceLastPhysicsLaunched += incr;
        if (this.distanceSinceLastPhysicsLaunched >= this.distanceBetweenPhysicsLaunched)
        {
            // The counter is set to zero rather than reduced by the spacing, so leftover distance
            // is dropped. With steps of 10 and a spacing of 150, a body leaves every 15 steps.
            this.distanceSinceLastPhysicsLaunched = 0f;
            this.InitNextProbeShotPhysics();
        }
    }

    public bool DoProbeShot()
    {
        bool flag = false;
        if (this.isSlowModeActivated)
        {
            // The direction is recomputed each step toward the target's current center, so a
            // moving target changes the path of all enabled bodies.
            this.direction = this.toObject.GetCenterPosition() - this.initShotPosition;
            this.direction.z = 0f;
            this.direction.Normalize();
            Vector3 vector = this.incrPerFrameWhenSlow * this.direction;
            this.UpdatePhysicsLaunched(this.incrPerFrameWhenSlow);
            this.currentDistance += this.incrPerFrameWhenSlow;
            for (int i = 0; i < this.physicsComponents.Length; i++)
            {
                if (this.physicsComponents[i].IsEnabled())
                {
                    this.physicsComponents[i].transform.position += vector;
                }
            }

            // Reaching the cap ends the shot and puts body 0 on the target center. The
            // short-circuit below then skips CheckCollisions, leaving the final check to
            // CalculateProbeResults.
            flag = (this.currentDistance >= this.maxDistance);
            if(flag) {
                this.physicsComponents[0].transform.position = this.toObject.GetCenterPosition();
            }
        }
        else
        {
            // Without slow mode there is no travel: body 0 is put on the target center at every
            // step, and the shot ends as soon as any body reports a contact.
            this.physicsComponents[0].transform.position = this.toObject.GetCenterPosition();
        }
        return (flag || this.CheckCollisions());
    }

    private void DisableAllPhysicComponents()
    {
        for (int i = 0; i < this.physicsComponents.Length; i++)
        {
            this.physicsComponents[i].Disable();
        }

        // Zeroing the counter makes the next probe start again from body 0.
        this.currentPhysicsLaunched = 0;
    }

    private void CalculateProbeResults()
    {
        // One more check picks up contacts from the last step before the result is read.
        this.CheckCollisions();
        this.probeResult = this.hasCollidedWithTarget;
        this.DisableAllPhysicComponents();
        // The ray start keeps the source's z, unlike initShotPosition.
        Vector3 Position = this.fromObject.position + this.transformDisplacement;
        this.initialRayPosition = Position;
        if (this.probeResult)
        {
            this.finalRayPosition = this.GetTargetPosition();
        }
        else
        {
            // On a miss, the ray ends at the position stored by the most recent CheckCollisions
            // call that found a contact.
            this.finalRayPosition = this.lastCollisionPosition;
        }
    }

    protected override LogicState UpdateState()
    {
        // Disactivate overrides every other transition until Reset clears the flag.
        if (this.disactivate)
        {
            return LogicState.Disactivated;
        }
        if (this.canUpdateProbeThisFrame)
        {
            // The flag is consumed here, so each UpdateProbe call allows exactly one step.
            this.canUpdateProbeThisFrame = false;
            switch (this.currentState)
            {
                case LogicState.InitializeProbe:
                    return LogicState.DoingProbeShot;

                case LogicState.DoingProbeShot:
                    if (this.DoProbeShot())
                    {
                        return LogicState.CalculatingResults;
                    }
                    break;

                case LogicState.CalculatingResults:
                    return LogicState.ResultsCalculated;

                case LogicState.ResultsCalculated:
                    return LogicState.InitializeProbe;

                case LogicState.Disactivated:
                    // The state stays Disactivated here. A frame without UpdateProbe then moves it
                    // to ResultsCalculated, and the next UpdateProbe from there starts a new
                    // probe.
                    this.DisableAllPhysicComponents();
                    break;
            }
        }
        else
        {
            // Any frame without UpdateProbe lands here, even mid-shot, and CalculateProbeResults
            // does not run. A shot in progress is therefore cut off with probeResult still false,
            // as InitProbeShot left it.
            return LogicState.ResultsCalculated;
        }
        return this.currentState;
    }

    public void UpdateProbe()
    {
        this.canUpdateProbeThisFrame = true;
    }

    /// <summary>
    /// Both are used from InitializeProbe onward, so they must be set before the first UpdateProbe.
    /// </summary>
    public void SetProbeParameters(Transform fo, VD_Physics to)
    {
        this.fromObject = fo;
        this.toObject = to;
    }

    public void SetFromTransformDisplacement(Vector3 displacement)
    {
        this.transformDisplacement = displacement;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.InitializeProbe:
                this.InitProbeShot();
                break;

            case LogicState.DoingProbeShot:
                break;

            case LogicState.CalculatingResults:
                this.CalculateProbeResults();
                break;

            case LogicState.ResultsCalculated:
                break;

            case LogicState.Disactivated:
                this.DisableAllPhysicComponents();
                break;
            }
        base.ChangeState(newState);
    }


    public void Disactivate()
    {
        this.disactivate = true;
    }
}
