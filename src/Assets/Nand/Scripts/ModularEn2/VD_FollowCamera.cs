/*
 * Keeps this object at the born's x position while holding its starting y and z, and keeps the
 * physics of the items in cocoList in step with their transforms. Initialize stores each item's
 * start position in pos in list order, which LateReset uses to put their physics back. Every tenth
 * frame the current transform positions are copied into the physics without collision checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_FollowCamera : VD_Logic
{

    public bool debugging = false;
    private Vector3 initPos;
    public List<VD_CocoRain> cocoList;
    public List <Vector3> pos;
    private VD_GameWorldManager gwManager;
    private Vector3 logicBorn;

    public override void Initialize()
    {
        base.Initialize();
        gwManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        for (int i = 0; i < cocoList.Count; i++)
        {
            // pos[i] pairs with cocoList[i] by index, which LateReset relies on.
            pos.Add(cocoList[i].transform.position);
        }
        logicBorn = gwManager.GetBornPosition();
        initPos = transform.position;
    }

    protected override LogicState UpdateState()
    {
        MoveBackground();
        return currentState;
    }

    public void LateReset()
    {
        // Moves to the full born position, y and z included, unlike MoveBackground, which keeps
        // the initial y and z.
        transform.position = gwManager.GetBornPosition();
        for (int i = 0; i < cocoList.Count; i++)
        {
            cocoList[i].physics.SetPositionWithoutDetectingCollisions(pos[i]);
        }
    }

    private void MoveBackground()
    {
        logicBorn = gwManager.GetBornPosition();
        transform.position = new Vector3(logicBorn.x,initPos.y,initPos.z);
        // Limits the physics sync to frames whose count is a multiple of 10, such as frames 10, 20
        // and 30.
        if (Time.frameCount % 10 == 0)
        {
            for (int i = 0; i < cocoList.Count; i++)
            {
                cocoList[i].physics.SetPositionWithoutDetectingCollisions(cocoList[i].transform.position);
            }
        }
    }
}
