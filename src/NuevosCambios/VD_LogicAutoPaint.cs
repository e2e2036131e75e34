/*
 * A rectangular area that paints itself in a fixed color onto the terrains it overlaps, and
 * flashes with particles while asked to. Initialize builds the quad, caches the overlapping
 * terrains and sets up the attached VD_TerrainPainter. PaintAutoPaint only queues a pass;
 * UpdateLogic then walks the area in a grid, resuming where it stopped, and stops early once the
 * manager's shared per-frame repaint count reaches the brush manager's limit unless a forced
 * repaint is pending. UpdateState and ChangeState ramp the flash amount up and down while
 * isFlashing or isFlashingDueToCheckPoint is set. SetAutopaintManager has to run before any pass
 * is walked.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_LogicAutoPaint : VD_Logic
{
    public TerrainColor col = TerrainColor.Blue;
    private VD_HudTerrainPainter hudTerrainPainter;
    private VD_PhysicsManager physicsManager;
    private VD_BrushManager brushManager;
    private List<VD_Terrain> terrains;

    /// <summary>
    /// Public but kept out of Unity serialization; filled in Initialize from the attached
    /// component.
    /// </summary>
    [System.NonSerialized]
    public VD_TerrainPainter terrainPainter;


    [System.NonSerialized]
    public VD_Quad quad;

    public float quadWidth = 50;
    public float quadHeight = 23;

    private bool isFlashing = false;
    private bool isFlashingDueToCheckPoint;
    private float currentFlashing;
    private bool flashingUp = true;

    /// <summary>
    /// Countdown to the next flash particle; with spawnTime 0.1 about ten particles spawn per
    /// second while flashing.
    /// </summary>
    private float spawnTimeTot;
    private float spawnTime = 0.1f;

    /// <summary>
    /// Set by the manager's CheckAutoPaints for black paint and cleared by RepaintMarkedAutoPaints
    /// or Reset.
    /// </summary>
    [System.NonSerialized]
    public bool markedForRepaint = false;

    private bool isPainting = false;
    private bool forceRepaintNextPaint = false;
    private bool doRecentVertexAnimationNextPaint;
    /// <summary>
    /// Null when the brush manager has this color, otherwise this object's own painter; passed to
    /// every PaintPoint of the pending pass.
    /// </summary>
    private VD_TerrainPainter terrainPaintedToUseNextPaint;
    /// <summary>
    /// With currentY, the grid point where the pending pass resumes on the next UpdateLogic.
    /// </summary>
    private float currentX;
    private VD_LogicAutoPaintManager autoPaintManager;
    private float currentY;
    /// <summary>
    /// When true, every pass ignores the per-frame limit and finishes in one UpdateLogic.
    /// </summary>
    public bool mustForceRepaint = false;

    public override void Initialize()
    {
        spawnTimeTot = spawnTime;

        brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;

        // The first argument is the position plus half the size; with the default 50 by 23 and the
        // object at (0,0) that is (25, 11.5), the middle of the area from (0,0) to (50,23) that
        // UpdateLogic walks.
        quad = new VD_Quad(new Vector3(quadWidth * 0.5f, quadHeight * 0.5f, 0) + this.transform.position, quadWidth, quadHeight);

        terrains = new List<VD_Terrain>();

        // The overlap list is built once here from the initial quad.
        physicsManager.CalculateOverlappingTerrains(quad, ref terrains);

        terrainPainter = GetComponent(typeof(VD_TerrainPainter)) as VD_TerrainPainter;
        terrainPainter.InitializeTerrainPainter(brushManager, null, physicsManager, brushManager.removingSpeed, brushManager.removingDistance, true);

        base.Initialize();
    }

    public void SetAutopaintManager(VD_LogicAutoPaintManager autoPaintManager)
    {
        this.autoPaintManager = autoPaintManager;
    }

    public override void Reset()
    {
        // The next paint pass after a reset ignores the per-frame limit and completes in a single
        // UpdateLogic; the flag is cleared when that pass ends.
        forceRepaintNextPaint = true;
        isPainting = false;

        base.Reset();

        isFlashing = false;
        isFlashingDueToCheckPoint = false;
        flashingUp = true;
        this.ForceFlashing(0);

        markedForRepaint = false;
    }

    public void SetFlash(bool flashing)
    {
        isFlashing = flashing;
    }

    public void SetFlashCheckpoint(bool flashing)
    {
        isFlashingDueToCheckPoint = flashing;
    }

    /// <summary>
    /// Painting lasts one update and then goes to StartFlashing or Idle. StartFlashing runs until
    /// the amount reaches the brush manager's maximum, Flashing keeps pulsing while either flag is
    /// set, and StopFlashing runs until the amount is back at 0, then Idle.
    /// </summary>
    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Painting:
                if (isFlashing || isFlashingDueToCheckPoint)
                {
                    return LogicState.StartFlashing;
                }
                return LogicState.Idle;
            case LogicState.Idle:
                if (isFlashing || isFlashingDueToCheckPoint)
                {
                    return LogicState.StartFlashing;
                }
                break;
            case LogicState.StartFlashing:

                UpdateFlashing();

                // Exact equality works because UpdateFlashing clamps the amount to exactly
                // flashingAmount at the top.
                if (currentFlashing == brushManager.flashingAmount)
                {
                    return LogicState.Flashing;
                }
                break;
            case LogicState.Flashing:

                UpdateFlashing();

                if (!isFlashing && !isFlashingDueToCheckPoint)
                {
                    return LogicState.StopFlashing;
                }
                break;
            case LogicState.StopFlashing:

                UpdateFlashing();

                if (currentFlashing == 0)
                {
                    return LogicState.Idle;
                }
                break;
            default:

                break;
        }

        return currentState;
    }

    /// <summary>
    /// Moves currentFlashing up to flashingAmount and back down to 0 at flashSpeed per second,
    /// flipping direction at each end, and pushes each value to the painter. Example: with
    /// flashingAmount 1 and flashSpeed 2, one rise takes 0.5 seconds.
    /// </summary>
    private void UpdateFlashing()
    {
        if (flashingUp && currentFlashing != brushManager.flashingAmount)
        {
            currentFlashing += Time.deltaTime * brushManager.flashSpeed;
            if (currentFlashing > brushManager.flashingAmount)
            {
                currentFlashing = brushManager.flashingAmount;
                flashingUp = false;
            }

            terrainPainter.SetFlashingAmount(currentFlashing);

        }
        else if (!flashingUp && currentFlashing != 0)
        {
            currentFlashing -= Time.deltaTime * brushManager.flashSpeed;
            if (currentFlashing < 0)
            {
                currentFlashing = 0;
                flashingUp = true;
            }

            terrainPainter.SetFlashingAmount(currentFlashing);
        }

        spawnTimeTot -= Time.deltaTime;

        if (spawnTimeTot <= 0)
        {
            SpawnOneParticle();
            spawnTimeTot = spawnTime;
        }

    }

    private void SpawnOneParticle()
    {

        // Random.value lies between 0 and 1, so particles are at most the base size and at least
        // the base size minus the randomization.
        float particleSize = brushManager.brushParticleSize - UnityEngine.Random.value * brushManager.brushParticlesSizeRandomization;
        Vector2 initPoint = quad.GetRandomPointInsideQuad();

        Quaternion quaternion = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360));

        gameWorldManager.InitParticle(ParticleType.Paint,
                                               TextAnchor.MiddleCenter,
                                               new Vector3(initPoint.x, initPoint.y, brushManager.brushParticleEffectZ),
                                               quaternion,
                                               particleSize,
                                               brushManager.GetParticleAnimation(col));
    }

    private void ForceFlashing(float amount)
    {
        currentFlashing = amount;
        terrainPainter.SetFlashingAmount(currentFlashing);
    }

    /// <summary>
    /// Entering Painting, Idle or StartFlashing resets the flash to 0 and rising before the base
    /// state change; Painting also queues a paint pass.
    /// </summary>
    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Painting:

                this.flashingUp = true;
                this.ForceFlashing(0);

                this.PaintAutoPaint(false, false, false);

                break;
            case LogicState.Idle:

                this.flashingUp = true;
                this.ForceFlashing(0);

                break;
            case LogicState.StartFlashing:

                this.flashingUp = true;
                this.ForceFlashing(0);

                break;
            case LogicState.Flashing:

                break;
            case LogicState.StopFlashing:

                break;
            default:

                break;
        }

        base.ChangeState(newState);
    }

    public bool IsOnTerrain(VD_Terrain terrain)
    {
        bool found = false;

        // The work happens in the iterator: found takes the comparison for terrains[i], then i
        // advances, and the loop stops at the first match. Terrains are matched by Unity instance
        // ID.
        for (int i = 0; i < terrains.Count && !found; found = terrains[i].GetInstanceID() == terrain.GetInstanceID(), i++) ;

        return found;
    }

    /// <summary>
    /// Only queues the pass and returns whether it did; nothing changes when no overlapping terrain
    /// is non-null and, unless readTerrainPainting is true, already read. forceRepaintInOneFrame is
    /// ORed with the pending flag, so an earlier force is kept.
    /// </summary>
    public bool PaintAutoPaint(bool doRecentVertexAnimation, bool readTerrainPainting, bool forceRepaintInOneFrame)
    {
        bool found = false;
        for (int i = 0; i < terrains.Count && !found; i++)
        {
            if (terrains[i] != null && (readTerrainPainting || terrains[i].IsReaded()))
            {
                found = true;
            }
        }
        if (found)
        {
            // This local shares the field's name and is copied into the field below.
            VD_TerrainPainter terrainPaintedToUseNextPaint;
            if (brushManager.HasBrushColor(col))
            {
                terrainPaintedToUseNextPaint =null;
            }
            else
            {
                terrainPaintedToUseNextPaint = terrainPainter;
            }
            
            this.isPainting = true;
            this.doRecentVertexAnimationNextPaint = doRecentVertexAnimation;
            this.terrainPaintedToUseNextPaint = terrainPaintedToUseNextPaint;
            this.forceRepaintNextPaint = forceRepaintInOneFrame || this.forceRepaintNextPaint;
            this.currentX = this.transform.position.x;
            this.currentY = this.transform.position.y;
        }
        return found;
    }

    public void RepaintPhysics(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
    {
        this.RepaintPhysics(terrain.worldToTerrainPixelFactor, terrain.terrainPixelToWorldFactor, terrain.quad, ref terrain.terrainReader, ref totalRemovedPaintQuad);
    }

    public void RepaintPhysics(Vector2 worldToTerrainPixelFactor, Vector2 terrainPixelToWorldRatio, VD_Quad terrainQuad, ref TerrainTextureReader terrainReader, ref VD_Quad totalRemovedPaintQuad)
    {
        // Paintings are redrawn before borders, both against the same terrain reader and
        // removed-paint quad.
        this.terrainPainter.RepaintPaintings(worldToTerrainPixelFactor, terrainPixelToWorldRatio, terrainQuad, ref terrainReader, ref totalRemovedPaintQuad);
        this.terrainPainter.RepaintBorders(worldToTerrainPixelFactor, terrainPixelToWorldRatio, terrainQuad, ref terrainReader, ref totalRemovedPaintQuad);
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();

        if (isPainting)
        {
            // The pass goes column by column: x steps by half the brush width, and within each
            // column y steps by the same amount from bottom to top. Example: brushWidth 10 gives a
            // step of 5, so a 50 by 23 quad takes 10 columns of 5 points at y offsets 0, 5, 10, 15
            // and 20, 50 points in all.
            float retX = currentX;
            float retY = currentY;
            float deltaY = brushManager.brushWidth * 0.5f;
            bool goOn = true;
            while (retX < this.transform.position.x + quadWidth && goOn)
            {
                // A finished column leaves y at or past the top, so the next column restarts at
                // the bottom; a column cut short by the limit resumes at its stored y.
                if (retY >= this.transform.position.y + quadHeight)
                {
                    retY = this.transform.position.y;
                }
                while (retY < this.transform.position.y + quadHeight && goOn)
                {
                    Vector3 pos = new Vector3(retX, retY, this.transform.position.z);
                    physicsManager.PaintPoint(pos, this.col, doRecentVertexAnimationNextPaint, terrainPaintedToUseNextPaint, true, true);
                    this.autoPaintManager.AddRepaintsThisFrame(1);

                    // The point just painted is counted before the check, so a pass stops right
                    // after the point that brings the frame total to the limit. The counter is
                    // shared through the manager, so all auto paints together share the limit, and
                    // because y does not advance on stopping, that point is painted again next
                    // frame.
                    goOn = (mustForceRepaint || forceRepaintNextPaint || this.autoPaintManager.GetNumRepaintsThisFrame() < brushManager.maxNumRepaintsAutopaintPerFrame);

                    if (goOn)
                    {
                        retY += deltaY;
                    }
                }
              

                
                if (goOn)
                {
                    retX += deltaY;
                    
                }
                
            }
            // Cleared after every step, which is fine for a forced pass because goOn stays true
            // and the whole area is done in this call.
            forceRepaintNextPaint = false;
            this.currentX = retX;
            this.currentY = retY;
            // The pass stays pending while the stored point has not reached the far edge in y or
            // in x; after the last column both are at or past them.
            isPainting = retY < (this.transform.position.y + quadHeight) || retX < (this.transform.position.x + quadWidth);

        }

    }
}
