/*
 * Shows the child tutorial particles as a painting hint once enough time and enough counted deaths
 * have passed since the trigger was activated, and hides them while the zone is already painted
 * the right color. OnActivated records activation, both per-frame update hooks run
 * UpdatePaintParticles, and each Reset counts one death if the trigger was active and hides the
 * particles. SetDisabled overrides everything and keeps the particles hidden.
 */
using UnityEngine;
/// <summary>
/// Esta clase comprueba si la zona esta pintada del color correspondiente
/// Cuando han pasado el tiempo y las muertes necesarias muestra las particulas de ayuda mientras no lo este, y si lo esta las oculta
/// </summary>
public class VD_PaintHintTrigger : VD_LogicBornTrigger
{
    bool hasBeenActivatedSinceLevelStarted;
    bool hasBeenActivatedSinceLastReset;
    /// <summary>
    /// When true, time and deaths only count during a life in which the trigger was activated since
    /// the last Reset; when false, one activation since the level started is enough for the rest of
    /// the level.
    /// </summary>
    public bool doNotActivateUntilEnterTrigger = false;
    float timeSinceActivated = 0;
    public float timeUntilItAppearsInSeconds = 0;
    int deadsSinceActivated = 0;
    /// <summary>
    /// Compared with &gt;=, so the default 0 lets the hint appear in the very first life once the
    /// time has passed.
    /// </summary>
    public int deadsUntilItAppears = 0;
    public bool resetTimeWhenDie = true;
    VD_TutorialParticles tutorialParticles;
    bool isDisabled = false;

    public override void Initialize()
    {
        base.Initialize();

        tutorialParticles = GetComponentInChildren<VD_TutorialParticles>();
        isDisabled = false;
        deadsSinceActivated = 0;
        timeSinceActivated = 0;
        hasBeenActivatedSinceLevelStarted = false;
    }

    public override void Reset()
    {
        base.Reset();

        // Uses the same activation test as UpdatePaintParticles, and runs before
        // hasBeenActivatedSinceLastReset is cleared below, so a death in a life where the trigger
        // was entered still counts.
        if (hasBeenActivatedSinceLastReset || (!doNotActivateUntilEnterTrigger && hasBeenActivatedSinceLevelStarted))
        {
            deadsSinceActivated++;
        }
        hasBeenActivatedSinceLastReset = false;
        tutorialParticles.Hide();

        // With resetTimeWhenDie false, the waiting time keeps adding up across deaths.
        if (resetTimeWhenDie)
        {
            timeSinceActivated = 0;
        }
    }

    public override void OnActivated()
    {
        hasBeenActivatedSinceLevelStarted = true;
        hasBeenActivatedSinceLastReset = true;
    }
    public override void OnUpdateActivated()
    {
        UpdatePaintParticles();
    }
    public override void OnUpdateDisactivated()
    {
        UpdatePaintParticles();

    }


    public void SetDisabled(bool disabled)
    {
        isDisabled = disabled;
        if (isDisabled)
        {
            tutorialParticles.Hide();
        }
    }

    void UpdatePaintParticles()
    {
        if (isDisabled)
        {
            tutorialParticles.Hide();
        }
        else
        {
            if (hasBeenActivatedSinceLastReset || (!doNotActivateUntilEnterTrigger && hasBeenActivatedSinceLevelStarted))
            {
                // The timer only grows while it is below the threshold, so it stops just past it,
                // e.g. around 3 plus one frame's delta for a 3 second wait.
                if (timeSinceActivated < timeUntilItAppearsInSeconds)
                {
                    timeSinceActivated += Time.deltaTime;
                }

                // Both conditions must hold: with 2 deaths and 5 seconds, the particles stay
                // hidden until the second counted death and then 5 more seconds of activated time.
                if (deadsSinceActivated >= deadsUntilItAppears && timeSinceActivated >= timeUntilItAppearsInSeconds)
                {
                    if (tutorialParticles.IsPaintedOfRightColor())
                    {
                        tutorialParticles.Hide();
                    }
                    else
                    {
                        tutorialParticles.Show();
                    }
                }
                else
                {
                    tutorialParticles.Hide();
                }

            }
        }
    }


}
