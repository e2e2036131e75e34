/*
 * Connects this generator to the receivers in canReach by running a terrain pathfind to each of
 * them in turn, one at a time. A pending run walks currentPathFindingDestination from 0 to
 * canReach.Length, skipping empty slots and receivers that are already connected. For each
 * remaining receiver it starts a PathfindingTerrain search, which advances one step per update
 * while the physics manager's per-frame yellow iteration budget allows. SetPathFindingEnded closes
 * a search, links the receiver if a path was found, and moves on. Enable starts a fresh run only
 * when the generator was off, and Disable cuts the receivers it had connected.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PathfindingModule))]
public class VD_EnergyGenerator : VD_EnergyPoint
{
    //recievers
    public VD_EnergyReciever[] canReach;

    //pcs
    private PathfindingTerrain pathfindingTerrain;

    //state
    private bool currentPathFinding = false;
    private bool haveAPendingPathfind = false;
    private bool isEnabled = false;
    protected int currentPathFindingDestination = 0;

    //dimensions
    public int widthQuadGenerator = 30;
    public int heightQuadGenerator = 30;

    private VD_Quad quadElectricity;

    private VD_PhysicsManager pm;

    public override void Initialize()
    {
        base.Initialize();

        pathfindingTerrain = new PathfindingTerrain();
        pathfindingTerrain.Initialize(this, physicsManager);

        pm = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
    }

    public override void Reset()
    {
        base.Reset();
        pathfindingTerrain.Reset();
        RestartPathFinding();
        Enable();
    }

    protected override LogicState UpdateState()
    {
        if (haveAPendingPathfind)
        {
            if (!currentPathFinding)
            {
                // An empty canReach goes to SetNextPathFindingDestination, which with Length 0
                // wraps the index to 0 at once and ends the run.
                if (canReach.Length > 0 && canReach[currentPathFindingDestination] != null)
                {
                    if (!canReach[currentPathFindingDestination].IsConnected())
                    {
                        // The search is marked as running before the terrain check, so no other
                        // receiver is tried in the meantime.
                        currentPathFinding = true;
                        //1º get the pixel of both objects
                        if (GetEnergyConnectionTerrain() != null && GetEnergyConnectionTerrain().IsReaded() && canReach[currentPathFindingDestination].GetEnergyConnectionTerrain() != null && canReach[currentPathFindingDestination].GetEnergyConnectionTerrain().IsReaded())
                        {
                            Vector2 generatorPixel = GetEnergyConnectionPixel();
                            Vector2 recieverPixel = canReach[currentPathFindingDestination].GetEnergyConnectionPixel();

                            //2º create the pathfinding
                            pathfindingTerrain.RestartPathfinding((int)generatorPixel.x, (int)generatorPixel.y, (int)recieverPixel.x, (int)recieverPixel.y, ref GetEnergyConnectionTerrain().terrainReader, ref canReach[currentPathFindingDestination].GetEnergyConnectionTerrain().terrainReader, widthQuadGenerator, heightQuadGenerator, canReach[currentPathFindingDestination].widthQuadReciever, canReach[currentPathFindingDestination].heightQuadReciever);
                        }
                    }
                    else
                    {
                        SetNextPathFindingDestination();
                    }
                }
                else
                {
                    SetNextPathFindingDestination();
                }
            }
        }
        // Runs at most one step per update, and none once the manager has used
        // maxYellowIterationsPerFrame. The step's return value says whether the search is still
        // going.
        if (currentPathFinding && physicsManager.GetNumberOfYellowIterationsThisFrame() < physicsManager.maxYellowIterationsPerFrame)
        {
            currentPathFinding = pathfindingTerrain.DoNextPathFindingStep();
        }

        return currentState;  
    }

    private bool IsAnyDestinationConnectedToThisGenerator()
    {
        for (int i = 0; i < canReach.Length; ++i)
        {
            if (canReach[i] != null)
            {
                // Counts only a receiver whose connection carries this generator's instance ID.
                if (canReach[i].IsConnected(GetInstanceID()))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SetPathFindingEnded(bool foundPath)
    {
        currentPathFinding = false;
        pm.pfModule.NextPathfind();
        if (foundPath)
        {
            // Passes the receiver the found path (closedFinishList) together with this generator's
            // ID and position.
            canReach[currentPathFindingDestination].ConnectToGenerator(GetInstanceID(), ref pathfindingTerrain.closedFinishList, transform.position);
        }
        // Recomputed from all receivers rather than set from foundPath, so a failed search does
        // not clear a link made earlier to another receiver.
        SetConnected(IsAnyDestinationConnectedToThisGenerator());
        SetNextPathFindingDestination();
    }

    private void SetNextPathFindingDestination()
    {
        // With three receivers the index goes 0, 1, 2 and then 3, which ends the run and rewinds
        // to 0.
        currentPathFindingDestination++;
        if (currentPathFindingDestination >= canReach.Length)
        {
            haveAPendingPathfind = false;
            currentPathFindingDestination = 0;
        }
    }

    public void Enable()
    {
        // Only an off-to-on change restarts pathfinding, so callers that Enable on every update do
        // not restart searches.
        if (!isEnabled)
        {
            RestartPathFinding();
        }
        isEnabled = true;
    }

    public void Disable()
    {
        if (isEnabled)
        {
            for (int i = 0; i < canReach.Length; ++i)
            {
                if (canReach[i] != null)
                {
                    // Only receivers connected under this generator's instance ID are
                    // disconnected.
                    if (canReach[i].IsConnected(GetInstanceID()))
                    {
                        canReach[i].Disconnect();
                    }
                }
            }
        }
        isEnabled = false;
        haveAPendingPathfind = false;
        currentPathFinding = false;
    }

    public bool IsEnabled()
    {
        return isEnabled;
    }

    public void RestartPathFinding()
    {
        haveAPendingPathfind = true;
        currentPathFinding = false;
        currentPathFindingDestination = 0;
    }

    public void SetConnected(bool connected)
    {
        isConnected = connected;
    }

    public override void Disconnect()
    {
        // Clears only this generator's own flag and leaves the receivers as they are.
        SetConnected(false);
    }
}
