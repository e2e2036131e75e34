/*
 * Bomb element of the minigame. Crash only sets mCrash and fires optional effects. The next
 * UpdateState turns that flag into the Crash state, and ChangeState then plays the crash sound and
 * removes the element's HUD entry. With effects on, the bomb reports the shot at its own position
 * and has the object manager crash every element through CrashEmAll.
 */
using UnityEngine;

public class VD_LogicBombaShyphonith : VD_LogicElementsShyphonith 
{
	private VD_MinigameShyphonithObjectManager mObjectManager;

    public override void Initialize()
    {
        base.Initialize();
		// Looked up on each Initialize and used by Crash only when aSetEffects is true.
		mObjectManager = FindObjectOfType(typeof(VD_MinigameShyphonithObjectManager)) as VD_MinigameShyphonithObjectManager;
    }
	
	public override void Crash(bool aSpawnParticles, bool aSetEffects)
	{
		// This guard makes repeat calls do nothing while mCrash stays true, so the shot report and
		// CrashEmAll fire at most once.
		if (!mCrash)
		{
			
			if (aSpawnParticles)
			{
				FlashAnimation(new Color(1.0f, 0.0f, 0.0f, 1.0f));
			}
			
			if (aSetEffects)
			{
				mGameLogic.SetPlayerShootBomb(transform.position);
				mObjectManager.CrashEmAll();
			}
			mCrash = true;
		}
	}

    protected override void FlashAnimation(Color aParticlesColor)
    {
    }

    protected override LogicState UpdateState()
    {
        // Cambiar al siguiente estado (dependiendo del estado actual)
        switch (currentState)
        {
            case LogicState.Idle:
                {
                    // devolver el siguiente estado...
                    if (mCrash)
                    {
                        return LogicState.Crash;
                    }
                } break;

            case LogicState.Crash:
                {
					// Desactivamos el physics manager.
                    DisablePhysics();
                } break;

        }

        // Actualizamos la fisica
        if (mCanUpdatePhy)
        {
            physics.UpdatePhy();
			// Falling below y = -200 counts as a crash with no shot report. The Idle case picks up
			// mCrash on the next update and switches to Crash.
			if(transform.position.y < -200.0f && !mCrash)
			{
				mCrash = true;
				DisablePhysics();
			}
        }

        return currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        // Código de inicialización al cambiar de estado
        switch (newState)
        {
            case LogicState.Idle:
                {
				} break;

            case LogicState.Crash:
                {
                    gameWorldManager.PlayFx("Box_crash", GetFxGameObject());
					// Unlike the bonus and box, the bomb does not disable physics here. Its Crash
					// case in UpdateState calls DisablePhysics on every update instead.
					hudManager.RemoveHudElement(hudElement.name);

                } break;

			
        }

        base.ChangeState(newState);
    }
}
