/*
 * Links two energy receivers across a gap. When either receiver is connected, the antenna enables
 * the generator under the other receiver, lights both receivers and fires rays from one node to
 * the other. The first receiver to connect fixes the ray direction, and that direction holds until
 * both disconnect, which stops every ray and resets it to Stop. Rays are VD_EnergyAntenaRay
 * objects kept in antenaRays; one is reused once it is back in Disactivated, and a new one is
 * created only when none is free. The antenna never changes its own logic state.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_EnergyAntena : VD_Logic
{
    private VD_EnergyGenerator generator1;
    private VD_EnergyGenerator generator2;
    private VD_EnergyReciever reciever1;
    private VD_EnergyReciever reciever2;
    private VD_Node node1;
    private VD_Node node2;
    private VD_GraphicsSprite antena1Sprite;
    private VD_GraphicsSprite antena2Sprite;

    public float timeBetweenSpawns = 0.2f;
    public int createInitialRays = 5;
    public Object energyAntenaRayPrefab;

    private List<VD_EnergyAntenaRay> antenaRays;
    private float currentTimeBetweenSpawns = 0.0f;
    private MoveDirection raysDirection;

    public override void Initialize()
    {
        base.Initialize();

        // Children are found by fixed names: receiver 1 must hold EnergyGenerator1 and RaysNode1,
        // and receiver 2 the matching objects with 2.
        this.reciever1 = transform.FindChild("EnergyReciever1").GetComponent<VD_EnergyReciever>();
        this.reciever2 = transform.FindChild("EnergyReciever2").GetComponent<VD_EnergyReciever>();
        this.generator1 = reciever1.transform.FindChild("EnergyGenerator1").GetComponent<VD_EnergyGenerator>();
        this.generator2 = reciever2.transform.FindChild("EnergyGenerator2").GetComponent<VD_EnergyGenerator>();
        this.node1 = reciever1.transform.FindChild("RaysNode1").GetComponent<VD_Node>();
        this.node2 = reciever2.transform.FindChild("RaysNode2").GetComponent<VD_Node>();
        this.antena1Sprite = node1.GetComponent<VD_GraphicsSprite>();
        this.antena2Sprite = node2.GetComponent<VD_GraphicsSprite>();
        this.antenaRays = new List<VD_EnergyAntenaRay>();
        // Pre-creates createInitialRays rays so early spawns can reuse them rather than create
        // objects.
        CreateInitialRays();
    }

    private void CreateInitialRays()
    {
        for (int i = 0; i < createInitialRays; ++i)
        {
            CreateRay();
        }
    }

    private void DisactivateAllRays()
    {
        for (int i = 0; i < antenaRays.Count; ++i)
        {
            // Only clears each ray's moving flag. Each ray hides itself and turns Disactivated on
            // its own next update.
            antenaRays[i].DesactivateRay();
        }
        this.raysDirection = MoveDirection.Stop;
        antena1Sprite.SetAnimation("Idle");
        antena2Sprite.SetAnimation("Idle");
        reciever1.SetSignalLight(false);
        reciever2.SetSignalLight(false);
    }

    public override void Reset()
    {
        base.Reset();
        this.generator1.Disable();
        this.generator2.Disable();
        DisactivateAllRays();
        currentTimeBetweenSpawns = 0.0f;
    }

    private VD_EnergyAntenaRay FindEmptyAntenaRaySlot()
    {
        for (int i = 0; i < antenaRays.Count; ++i)
        {
            if (antenaRays[i].GetCurrentState() == LogicState.Disactivated)
            {
                return antenaRays[i];
            }
        }
        return null;
    }

    protected override LogicState UpdateState()
    {
        if (reciever1.IsConnected())
        {
            this.generator2.Enable();
            // Receiver 1 is tested first, so if both connect on the same update the rays go Left,
            // from node 1 to node 2.
            if (this.raysDirection == MoveDirection.Stop)
            {
                this.raysDirection = MoveDirection.Left;
            }
        }
        else
        {
            this.generator2.Disable();
        }

        if (reciever2.IsConnected())
        {
            this.generator1.Enable();
            if (this.raysDirection == MoveDirection.Stop)
            {
                this.raysDirection = MoveDirection.Right;
            }
        }
        else
        {
            this.generator1.Disable();
        }

        if (!reciever1.IsConnected() && !reciever2.IsConnected())
        {
            // Antenna 1 still shows Connected only on the first update after both receivers drop,
            // because DisactivateAllRays then sets Idle. The off sound therefore plays once per
            // disconnection.
            if( antena1Sprite.GetCurrentAnimation().CompareTo("Connected") == 0 )
            {
                this.gameWorldManager.PlayFx("Antenna_off", GetFxGameObject());
            }

            DisactivateAllRays();
        }
        else
        {
            // Tested before UpdateRays sets Connected, so the on sound plays only on the update
            // that leaves Idle.
            if (antena1Sprite.GetCurrentAnimation().CompareTo("Idle") == 0)
            {
                this.gameWorldManager.PlayFx("Antenna_on", GetFxGameObject());
            }

            UpdateRays();
        }
        return currentState;
    }

    private void UpdateRays()
    {
        antena1Sprite.SetAnimation("Connected");
        antena2Sprite.SetAnimation("Connected");
        reciever1.SetSignalLight(true);
        reciever2.SetSignalLight(true);

        if (this.raysDirection != MoveDirection.Stop)
        {
            this.currentTimeBetweenSpawns += Time.deltaTime;

            // The timer is reset to zero rather than reduced, so any excess is dropped. With
            // timeBetweenSpawns 0.2 at 60 updates a second, a ray fires about every 13 updates.
            if (currentTimeBetweenSpawns > timeBetweenSpawns)
            {
                currentTimeBetweenSpawns = 0.0f;
                VD_EnergyAntenaRay ray = FindEmptyAntenaRaySlot();
                // The pool only grows: when every ray is still travelling, a new one is created
                // and kept.
                if (ray == null)
                {
                    ray = CreateRay();
                }
                if (this.raysDirection == MoveDirection.Left)
                {
                    ray.RestartAntenaParameters(node1.transform.position, node2.transform.position);
                }
                else if(this.raysDirection == MoveDirection.Right)
                {
                    ray.RestartAntenaParameters(node2.transform.position, node1.transform.position);
                }
            }
        }
    }

    private VD_EnergyAntenaRay CreateRay()
    {
        VD_EnergyAntenaRay ray;
        GameObject rayObject = this.gameWorldManager.CreateGameObject(energyAntenaRayPrefab, transform.position, Quaternion.Euler(new Vector3(0, 0, 0)));
        ray = rayObject.GetComponent<VD_EnergyAntenaRay>();
        antenaRays.Add(ray);
        return ray;
    }
}
