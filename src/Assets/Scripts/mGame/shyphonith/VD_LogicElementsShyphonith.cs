/*
 * Base behaviour for the physics-driven elements of the Shyphonith mini-game. Each instance uses
 * its own box-physics component, a child HUD element and a child explosion animation, and finds
 * the HUD manager and the mini-game logic in the scene. EnablePhysics starts a throw and registers
 * the HUD element with the manager. DisablePhysics or LevelEnd unregisters it. Crash does nothing
 * here and is left for subclasses, which can use FlashAnimation to tint and play the explosion.
 */
using System;
using UnityEngine;

public class VD_LogicElementsShyphonith: VD_Logic
{
    protected VD_PhyBoxShyphonith physics;

    protected bool mCanUpdatePhy;

    protected VD_HudManager hudManager;
    protected VD_HudElementShyphonithMinigame hudElement;

    protected VD_MiniGameShyphonithLogic mGameLogic;

    protected bool mCrash;

    public UnityEngine.Object explosionPrefab;
    protected VD_LogicTrophyAnimation mExplosion;



    public VD_LogicElementsShyphonith()
        :base()
    {

    }

    public override void Initialize()
    {
        physics = gameObject.GetComponent<VD_PhyBoxShyphonith>();
        mCanUpdatePhy = false;

        renderer.enabled = false;

        hudElement = transform.GetComponentInChildren<VD_HudElementShyphonithMinigame>();
        // Appending the instance ID gives each element's HUD entry its own name, because the
        // manager adds and removes entries by name.
        hudElement.name = hudElement.name + "-" + GetInstanceID();
        hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;

        mGameLogic = FindObjectOfType(typeof(VD_MiniGameShyphonithLogic)) as VD_MiniGameShyphonithLogic;

        mExplosion = GetComponentInChildren<VD_LogicTrophyAnimation>();


        base.Initialize();
    }

    public void LateReset()
    {
        mExplosion.CancelFlash();
    }

    public void EnablePhysics(Vector3 aPosition,
                             float aVelocity,
                             float aAngle,
                             float aGravity,
                             float aTimeFactor)
    {           
        // The state changes to Idle before the physics is reinitialised and the update flag is
        // set.
        ChangeState(LogicState.Idle);
        physics.InitializePhy(aPosition, aVelocity, aAngle, aGravity, aTimeFactor);
        mCanUpdatePhy = true;
        mCrash = false;

        hudManager.AddHudElement(hudElement.name);
    }

    public void DisablePhysics()
    {
        ChangeState(LogicState.Disactivated);
        mCanUpdatePhy = false;
        renderer.enabled = false;

        hudManager.RemoveHudElement(hudElement.name);
    }

    public virtual void Crash(bool aSpawnParticles, bool aSetEffects)
    {

    }

    protected virtual void FlashAnimation(Color aParticlesColor)
    {
        mExplosion.renderer.material.SetColor("_Color", aParticlesColor);
        // Only z is changed, to -7, so the explosion keeps its x and y.
        mExplosion.transform.position = new Vector3(mExplosion.transform.position.x, mExplosion.transform.position.y, -7.0f);
        mExplosion.Flash();

    }

    public void LevelEnd()
    {
        hudManager.RemoveHudElement(hudElement.name);
    }
}
