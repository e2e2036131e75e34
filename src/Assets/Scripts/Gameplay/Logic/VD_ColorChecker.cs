/*
 * Reports whether a rectangle of terrain around the object holds enough paint of colorToCheck
 * while checking is switched on. Idle means checking is off, Activated means the zone is painted
 * and Disactivated means it is not; IsPaintedOfRightColor reads that state. The terrain count runs
 * only when a frame counter, cycling modulo gameWorldManager.numberOfToughUpdateFrames, is at
 * zero, and the last answer is held in between. The quad and terrain pixel are built only in
 * LateReset, so that must run before checking starts.
 */
using UnityEngine;

public class VD_ColorChecker : VD_Logic
{
    public float width;
    public float height;
    public int numberOfPaintingsOfThisColor = 10;
    public int spacing = 3;
    public TerrainColor colorToCheck;

    private VD_Quad checkPaintingQuad;

    private VD_Terrain terrain;
    private Vector2 terrainPixel;
    private bool checkingColor = false;

    private int currentToughUpdateFrame;

    //phisyics managers
    private VD_PhysicsManager physicsManager;

    public override void Initialize()
    {
        base.Initialize();

        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
        currentToughUpdateFrame = gameWorldManager.GetInitialToughUpdateFrame();

        updateOnlyIfInsidePhysicsRadium = true;
    }

    private void UpdateCheckingPaintingQuad()
    {
        // Finds the terrain and pixel under the object, then sizes the quad to width by height at
        // the same position. The result stays fixed until LateReset runs again.
        this.terrain = physicsManager.CalculateCurrentTerrain(transform.position, this.terrain, ref this.terrainPixel);
        checkPaintingQuad = new VD_Quad(transform.position, width, height);
    }

    public override Vector3 GetPositionToCheckPhysicsRadium()
    {
        return checkPaintingQuad.center;
    }

    public override void Reset()
    {
        checkingColor = false;
        
        base.Reset();
    }

    public void LateReset()
    {
        UpdateCheckingPaintingQuad();
    }

    public void StartChecking()
    {
        checkingColor = true;
    }

    public void StopChecking()
    {
        checkingColor = false;
    }

    public bool IsPaintedOfRightColor()
    {
		return currentState == LogicState.Activated;
    }

    private void UpdateToughUpdateFrame()
    {
        currentToughUpdateFrame++;
        // With numberOfToughUpdateFrames = 4 the counter runs 1, 2, 3, 0, 1, so the terrain is
        // counted on one update in four.
        currentToughUpdateFrame = currentToughUpdateFrame % gameWorldManager.numberOfToughUpdateFrames;
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Idle:
                if (checkingColor)
                {
                    return LogicState.Disactivated;
                }
                break;
            case LogicState.Activated:
                if (!checkingColor)
                {
                    return LogicState.Idle;
                }
                if (!CheckIfZoneIsPainted())
                {
                    return LogicState.Disactivated;
                }
                break;
            case LogicState.Disactivated:
                if (!checkingColor)
                {
                    return LogicState.Idle;
                }
                if (CheckIfZoneIsPainted())
                {
                    return LogicState.Activated;
                }
                break;
        }
        // Advanced only on updates with no transition; an early return leaves the counter where it
        // is.
        UpdateToughUpdateFrame();
        return currentState;
    }

    protected bool CheckIfZoneIsPainted()
    {
        // Between counting frames the current state is echoed back, so Activated stays Activated
        // and Disactivated stays Disactivated.
        if (currentToughUpdateFrame == 0)
        {
            // A missing or unread terrain counts as unpainted.
            if (terrain != null && terrain.IsReaded())
            {
                return terrain.CountNumberOfPaintings(numberOfPaintingsOfThisColor, colorToCheck, terrainPixel, ref checkPaintingQuad, spacing);
            }
            else
            {
                return false;
            }
        }
        else
        {
            return currentState == LogicState.Activated;
        }
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                {
                    break;
                }
            case LogicState.Activated:
                {
                    break;
                }
            case LogicState.Disactivated:
                {
                    break;
                }
        }
        base.ChangeState(newState);
    }
}
