/*
 * Moves a platform between initY and initY plus maxHeightDisplacement while its energy receiver is
 * connected, and stretches the pole object to match. In Activated it moves at displacementSpeed.
 * Reaching either end reverses the direction and drops to Idle, which waits waitTime and then
 * resumes if still powered. Losing power also drops to Idle at any point. While rising, the
 * platform kills objects on top of it that are stuck to static terrain above.
 * currentHeightDisplacement drives both the physics body and the pole.
 */
using UnityEngine;

public class VD_EnergyMobilePlatform : VD_Logic
{
    public float maxHeightDisplacement = 100.0f;
    public float displacementSpeed = 10.0f;
    public float waitTime = 1.0f;
    public float scaleYMargin = 0.56f;

    private VD_EnergyReciever energyReciever;
    private VD_PhysicsSolidMovable physicsMovable;
    public VD_Light lightP;

    private float initY;
    private float initRecieverY;
    private float currentHeightDisplacement;
    public float initialHeightDisplacement;
    private bool goingUp;
    public bool startAtTop;

    public GameObject pole;
    private MeshFilter childFilter;

    private Vector3 poleInitialPos;
    private Vector3 poleInitialScale;

    private bool firstFrameAfterReset;
    private float currentWaitTime;

    private bool disableSounds;

    public override void Initialize()
    {
        // Runs before poleInitialPos is recorded, so Reset later restores the raised pole pose.
        SetZ();
        base.Initialize();

        this.childFilter = this.pole.GetComponentInChildren<MeshFilter>();
        this.energyReciever = this.GetComponentInChildren<VD_EnergyReciever>();
        this.physicsMovable = this.GetComponentInChildren<VD_PhysicsSolidMovable>();

        poleInitialPos = pole.transform.position;
        poleInitialScale = pole.transform.localScale;

        initY = transform.position.y;
        initRecieverY = this.energyReciever.transform.position.y;

        updateOnlyIfInsidePhysicsRadium = true;
    }

    private void SetZ()
    {
        GameObject baseB = transform.FindChild("BaseBack").gameObject;
        float platformZ = transform.position.z + 0.1f;
        // Works on the child named Pole, found by name rather than through the pole field.
        GameObject pole = transform.FindChild("Pole").gameObject;
        // Lifts the pole 2.5 units and places it just behind BaseBack. The platform goes 0.1
        // behind this object, and the flashing light 0.06 in front of it.
        pole.transform.position = new Vector3(pole.transform.position.x, pole.transform.position.y + 2.5f, baseB.transform.position.z + 0.05f);
        GameObject platformBase = transform.FindChild("Platform").gameObject;
        platformBase.transform.position = new Vector3(platformBase.transform.position.x, platformBase.transform.position.y, platformZ);
        GameObject lightPole = transform.FindChild("FlashingLight").gameObject;
        lightPole.transform.position = new Vector3(lightPole.transform.position.x, lightPole.transform.position.y, transform.position.z-0.06f);
        
    }

    public override void Reset()
    {
        // Stops any change to Idle during base.Reset from playing the stop sound.
        disableSounds = true;
        base.Reset();
        disableSounds = false;
        // Scale and position are restored first because UpdateGraphics changes both relative to
        // their current values.
        this.pole.transform.localScale = this.poleInitialScale;
        this.pole.transform.position = this.poleInitialPos;
        if (startAtTop)
        {
            this.currentHeightDisplacement = this.maxHeightDisplacement;
            this.goingUp = false;
        }
        else
        {
            this.currentHeightDisplacement = this.initialHeightDisplacement;
            this.goingUp = true;
        }
        firstFrameAfterReset = true;
        UpdateGraphics();
        UpdatePlatform();
    }

    private void UpdatePlatform()
    {
        this.physicsMovable.MoveToPosition(new Vector3(transform.position.x, this.initY + this.currentHeightDisplacement, this.physicsMovable.transform.position.z));
        // Puts the receiver back at the y recorded in Initialize after the body moves.
        this.energyReciever.transform.position = new Vector3(this.energyReciever.transform.position.x, this.initRecieverY, this.energyReciever.transform.position.z);
    }

    private void UpdateGraphics()
    {
        Vector3[] vertices = this.childFilter.sharedMesh.vertices;
        // The mesh height is taken as the gap between the y values of the first two vertices.
        float poleMeshHeigth = vertices[0].y - vertices[1].y;
        float currentHeight = this.pole.transform.localScale.y * poleMeshHeigth;

        // Makes the pole displacement plus scaleYMargin mesh heights tall, divided by the parent's
        // y scale, with x fixed at 1.5. With mesh height 10, displacement 50, margin 0.56 and
        // parent scale 1, the y scale is 5.56.
        this.pole.transform.localScale = new Vector3(1.5f, (currentHeightDisplacement / poleMeshHeigth + scaleYMargin) * 1 / transform.localScale.y, this.pole.transform.localScale.z);
        currentHeight = this.pole.transform.localScale.y * poleMeshHeigth - currentHeight;
        // Moves the pole by half its change in height, which keeps one end in place for a mesh
        // centred on its pivot. Growing from 4.56 to 5.56 with mesh height 10 adds 10 units and
        // lifts the pole by 5.
        pole.transform.position = new Vector3(pole.transform.position.x, pole.transform.position.y + currentHeight * 0.5f * transform.localScale.y, pole.transform.position.z);
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Activated:
                {
                    if (!this.energyReciever.IsConnected())
                    {
                        return LogicState.Idle;
                    }
                    // Descent example: with speed 10, a 0.1 s update and 0.5 left, the
                    // displacement reaches -0.5. It is clamped to 0, the direction turns to up,
                    // and the platform stops to wait.
                    if (!this.goingUp && currentHeightDisplacement > 0.0f)
                    {
                        currentHeightDisplacement -= Time.deltaTime * displacementSpeed;
                        if (currentHeightDisplacement < 0.0f)
                        {
                            currentHeightDisplacement = 0.0f;
                            goingUp = true;
                            return LogicState.Idle;
                        }
                    }
                    else if (this.goingUp && currentHeightDisplacement < maxHeightDisplacement)
                    {
                        currentHeightDisplacement += Time.deltaTime * displacementSpeed;
                        if (currentHeightDisplacement > maxHeightDisplacement)
                        {
                            currentHeightDisplacement = maxHeightDisplacement;
                            goingUp = false;
                            return LogicState.Idle;
                        }
                    }
                    
                    UpdatePlatform();
                    UpdateGraphics();

                    if (goingUp)
                    {
                        // Crushing is checked only while rising.
                        KillCollidingStuckObjects();
                    }
                    break;
                }
            case LogicState.Idle:
                {
                    // The first Idle update after Reset places the body once more.
                    if (firstFrameAfterReset)
                    {
                        firstFrameAfterReset = false;
                        UpdatePlatform();
                    }
                    this.currentWaitTime += Time.deltaTime;
                    // Clamped so the timer stops growing during a long unpowered wait.
                    if (currentWaitTime >= waitTime)
                    {
                        currentWaitTime = waitTime;
                    }
                    // Needs both power and a full wait. ChangeState zeroed the timer when Idle
                    // began.
                    if (this.energyReciever.IsConnected() && this.currentWaitTime >= this.waitTime)
                    {
                        return LogicState.Activated;
                    }
                    if (!this.energyReciever.IsConnected())
                    {
                        lightP.on = false;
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
                    this.gameWorldManager.PlayFx("Platform_displacement", GetFxGameObject());
                    lightP.on = true;
                    break;
                }
            case LogicState.Idle:
                {
                    this.gameWorldManager.StopFx("Platform_displacement", GetFxGameObject());
                    if (!disableSounds)
                    {
                        this.gameWorldManager.PlayFx("Platform_stop", GetFxGameObject());
                    }
                    this.currentWaitTime = 0.0f;
                    // The light shows whether the receiver was powered at the moment the platform
                    // stopped.
                    lightP.on = this.energyReciever.IsConnected();
                    break;
                }
        }
        base.ChangeState(newState);
    }

    private void KillCollidingStuckObjects()
    {
        for (int i = 0; i < this.physicsMovable.collisionInfo.Roof.collisionsWithObjects.Count; ++i)
        {
            TerrainColor colorGlued;
            // Only objects on the platform's roof side that report a static connection in the roof
            // direction are smashed.
            if (this.physicsMovable.collisionInfo.Roof.collisionsWithObjects[i].otherObject.IsConnectedToStatic(Direction.Roof, out colorGlued))
            {
                this.physicsMovable.collisionInfo.Roof.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Smashed);
            }
        }
    }
}
