/*
 * Tracks every VD_LogicAutoPaint in the loaded level and coordinates painting, flashing and
 * repainting across them. InitializeLevel splits them into permanent ones, whose color the brush
 * manager lacks, and non-permanent ones, whose color it has, and gives each a reference back to
 * this manager. CheckAutoPaints tells a painting caller whether a paint quad may go ahead over a
 * permanent auto paint, and the terrain repaint calls redraw the auto paints lying on a given
 * terrain. A repaint counter, raised by the auto paints and cleared by Reset or
 * ResetNumRepaintsThisFrame, lets them share a per-frame painting limit. The checkpoint effect
 * flashes permanent auto paints near the born.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VD_LogicAutoPaintManager
{
    private List<VD_LogicAutoPaint> levelPermanentAutoPaints;
    private List<VD_LogicAutoPaint> levelNotPermanentAutoPaints;
    private VD_BrushManager brushManager;
    private int numRepaintsThisFrame;
    private VD_GameCamera gameCamera;
    private VD_GameWorldManager gameWorldManager;
    private VD_ScreenManager screenManager;

    /// <summary>
    /// Must run before InitializeLevel, since it creates the two lists that InitializeLevel clears.
    /// </summary>
    public void Initialize(VD_BrushManager bm, VD_GameCamera gc, VD_GameWorldManager gwm, VD_ScreenManager sm)
    {
        this.brushManager = bm;
        this.gameCamera = gc;
        this.gameWorldManager = gwm;
        this.screenManager = sm;
      

        levelPermanentAutoPaints = new List<VD_LogicAutoPaint>();
        levelNotPermanentAutoPaints = new List<VD_LogicAutoPaint>();
    }

    public void InitializeLevel()
    {

        levelPermanentAutoPaints.Clear();
        levelNotPermanentAutoPaints.Clear();

        // Unity's scene search returns only active objects, so inactive auto paints are left out
        // of both lists.
        object[] tmpObjects = UnityEngine.Object.FindObjectsOfType(typeof(VD_LogicAutoPaint));

        VD_LogicAutoPaint newAutoPaint;
        foreach (object o in tmpObjects)
        {
            newAutoPaint = (VD_LogicAutoPaint)o;

            // An auto paint is permanent when the brush manager has no brush of its color.
            if (!brushManager.HasBrushColor(newAutoPaint.col))
            {
                levelPermanentAutoPaints.Add(newAutoPaint);
            }
            else
            {
                levelNotPermanentAutoPaints.Add(newAutoPaint);
            }

            newAutoPaint.SetAutopaintManager(this);
        }

    }

    public void SetAllAutoPaintsFlashing(bool flashing)
    {
        for (int i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            levelPermanentAutoPaints[i].SetFlash(flashing);
        }
    }

    public void Reset()
    {
        numRepaintsThisFrame = 0;
    }

    /// <summary>
    /// Returns whether painting over paintQuad may go ahead: true when no permanent auto paint
    /// overlaps it, or when painting black. Only the first overlapping one is handled: it flashes,
    /// its color is passed out through spritePaintingColor, and it is marked for repaint only for
    /// black. Example: painting red over a blue permanent area returns false and sets
    /// spritePaintingColor to blue.
    /// </summary>
    public bool CheckAutoPaints(TerrainColor paintingColor, VD_Quad paintQuad, ref TerrainColor spritePaintingColor)
    {
        int i;
        bool found = false;
        // Flashing is cleared on all permanent auto paints first, so at most one is left flashing
        // after the call.
        for (i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            levelPermanentAutoPaints[i].SetFlash(false);
        }

        for (i = 0; i < levelPermanentAutoPaints.Count && !found; i++)
        {
            if (levelPermanentAutoPaints[i].quad.Overlaps(paintQuad))
            {
                found = true;
                levelPermanentAutoPaints[i].SetFlash(true);
                spritePaintingColor = levelPermanentAutoPaints[i].col;

                // Assigned rather than set, so a non-black check clears a mark left by an earlier
                // black check that RepaintMarkedAutoPaints has not yet handled.
                levelPermanentAutoPaints[i].markedForRepaint = paintingColor == TerrainColor.Black;
            }
        }
        return !found || paintingColor == TerrainColor.Black;
    }

    public int GetNumRepaintsThisFrame()
    {
       return numRepaintsThisFrame;
    }
    public void AddRepaintsThisFrame(int numRepaints)
    {
	  numRepaintsThisFrame+=numRepaints;
    }

    /// <summary>
    /// Covers permanent and non-permanent auto paints on this terrain alike. A read terrain is
    /// redrawn at once through RepaintPhysics with totalRemovedPaintQuad passed along; an unread
    /// one instead queues a paint pass with readTerrainPainting true, so the pass starts even
    /// though the terrain is unread.
    /// </summary>
    public void RepaintAutoPaintsOfTerrain(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
    {
        int i;
        for (i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            if (levelPermanentAutoPaints[i].IsOnTerrain(terrain))
            {
                if (terrain.IsReaded())
                {
                    levelPermanentAutoPaints[i].RepaintPhysics(terrain, ref totalRemovedPaintQuad);
                }
                else
                {
                    levelPermanentAutoPaints[i].PaintAutoPaint(false, true, false);
                }

            }
        }
        for (i = 0; i < levelNotPermanentAutoPaints.Count; i++)
        {
            if (levelNotPermanentAutoPaints[i].IsOnTerrain(terrain))
            {
                if (terrain.IsReaded())
                {
                    levelNotPermanentAutoPaints[i].RepaintPhysics(terrain, ref totalRemovedPaintQuad);
                }
                else
                {
                    levelNotPermanentAutoPaints[i].PaintAutoPaint(false, true, false);
                }

            }
        }
    }

    public bool HasPermanentAutoPaints(VD_Terrain terrain)
    {
        for (int i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            if (levelPermanentAutoPaints[i].IsOnTerrain(terrain)) 
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only permanent auto paints are marked, by CheckAutoPaints with black paint; a mark is
    /// cleared only after a repaint on a terrain the auto paint overlaps, so a mark for another
    /// terrain waits for that terrain's call.
    /// </summary>
    public void RepaintMarkedAutoPaints(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
    {
        for (int i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            if (levelPermanentAutoPaints[i].markedForRepaint)
            {
                if (levelPermanentAutoPaints[i].IsOnTerrain(terrain))
                {
                    levelPermanentAutoPaints[i].RepaintPhysics(terrain, ref totalRemovedPaintQuad);
                    levelPermanentAutoPaints[i].markedForRepaint = false;

                }
            }
        }
    }

    public void ResetNumRepaintsThisFrame()
    {
        numRepaintsThisFrame = 0;
    }

    /// <summary>
    /// In normal camera mode an auto paint may flash when its quad overlaps the screen holding the
    /// born; in void mode, when its center is nearer the born than flashAutoPaintOnVoidDistance.
    /// Any other camera mode gives false.
    /// </summary>
    private bool CheckIfCanFlash(VD_LogicAutoPaint autopaint)
    {
        bool canFlash = false;
        switch(gameCamera.GetCameraMode())
        {
            case CameraMode.CameraNormal:
                canFlash = autopaint.quad.Overlaps(screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(),true).quad);
                break;
            case CameraMode.CameraVoid:
                canFlash = Vector3.Distance(autopaint.quad.center, gameWorldManager.GetBornPosition()) < brushManager.flashAutoPaintOnVoidDistance;
                break;
        }

        return canFlash;
    }

    public void StartCheckPointEffect()
    {
        for (int i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            if (CheckIfCanFlash(levelPermanentAutoPaints[i]))
            {
                levelPermanentAutoPaints[i].SetFlashCheckpoint(true);
            }

        }
    }

    /// <summary>
    /// The test is repeated each update so auto paints that come into range during the effect also
    /// start flashing; none is switched off here.
    /// </summary>
    public void UpdateCheckPointEffect()
    {
        for (int i = 0; i < levelPermanentAutoPaints.Count; i++)
        {

            if (CheckIfCanFlash(levelPermanentAutoPaints[i]))
            {
                levelPermanentAutoPaints[i].SetFlashCheckpoint(true);
            }

        }
    }

    /// <summary>
    /// Non-permanent auto paints get a paint pass with recent vertex animation, and every permanent
    /// one stops its checkpoint flash.
    /// </summary>
    public void EndCheckPointEffect()
    {
        for (int i = 0; i < levelNotPermanentAutoPaints.Count; i++)
        {
            levelNotPermanentAutoPaints[i].PaintAutoPaint(true, false, false);
        }
        for (int i = 0; i < levelPermanentAutoPaints.Count; i++)
        {
            levelPermanentAutoPaints[i].SetFlashCheckpoint(false);
        }
    }
}
