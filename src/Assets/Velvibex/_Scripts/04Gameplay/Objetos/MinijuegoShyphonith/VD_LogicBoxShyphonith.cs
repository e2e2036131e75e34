/*
 * Box element of the minigame. Shooting it flashes a brown colour and reports the shot, and with
 * effects on it adds 50 points. If it falls below y = -200 instead, it calls SetLife(false) and
 * resets the multiplier. Its states run from Idle to Crash when mCrash is set, then to
 * Disactivated once mExplosion is Disactivated.
 */
using UnityEngine;

public class VD_LogicBoxShyphonith : VD_LogicElementsShyphonith 
{
	public override void Crash(bool aSpawnParticles, bool aSetEffects)
	{
		// Repeat calls do nothing while mCrash stays true, so the 50 points are added at most once
		// per box.
		if (!mCrash)
		{
			// Choque
			
			if (aSpawnParticles)
			{
				FlashAnimation(new Color(0.64f, 0.25f, 0.16f, 1.0f));
				mGameLogic.SetPlayerShootBox(transform.position);
			}
			
			if (aSetEffects)
			{
				mGameLogic.SetPuntuation(50);
			}
			
			mCrash = true;
		}
	}

    protected override LogicState UpdateState()
    {
        // Cambiar al siguiente estado (dependiendo del estado actual)
        switch (currentState)
        {
            case LogicState.Disactivated:
                 {
                     // Do nothing.
                 } break;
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
                    // La explosion ha tenido lugar.
					if(mExplosion.GetCurrentState() == LogicState.Disactivated)
					{
						return LogicState.Disactivated;
					}
                } break;

        }

        // Actualizamos la fisica
        if (mCanUpdatePhy)
        {
            physics.UpdatePhy();
			// Unlike the bomb and bonus, a box that drops off the bottom is penalised.
			// SetLife(false) and ResetMultiplicador run only on this path and never on a shot
			// crash.
			if(transform.position.y < -200.0f && !mCrash)
			{
				mCrash = true;
				mGameLogic.SetLife(false);
				mGameLogic.ResetMultiplicador();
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
			case LogicState.Disactivated:
                {} break;
			
            case LogicState.Idle:
                {
                } break;

            case LogicState.Crash:
                {
                    gameWorldManager.PlayFx("Box_crash", GetFxGameObject());
					hudManager.RemoveHudElement(hudElement.name);
					// Physics is disabled on entering Crash, so the box stops moving while it
					// waits in that state for mExplosion.
					DisablePhysics();
	
                } break;

			
        }

        base.ChangeState(newState);
    }
}
