/*
 * Pools and launches the objects of the Shyphonith minigame. Initialize creates 30 targets, 4
 * bonuses and 2 bombs at a shared launch point. VD_MiniGameShyphonithLogic calls Initialize,
 * pushes its tuning values through InitializeValues on every round reset, and calls UpdateManager
 * each frame of play. Each UpdateManager call may launch one free pooled object, chosen by a
 * random roll. Over time it also raises the speed factor passed to launched objects and shortens
 * the interval between launches. CrashEmAll and HideAllObjects act on all three pools at once, and
 * HideAllObjects returns every element to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_MinigameShyphonithObjectManager : VD_Logic {

    /// <summary>
    /// Elements are reused and never destroyed. A target or bonus counts as free when its state is
    /// Disactivated; a bomb counts as free when its renderer is disabled.
    /// </summary>
    private List< VD_LogicElementsShyphonith> mTargetsList;
    private List< VD_LogicElementsShyphonith> mBonusList;
    private List< VD_LogicElementsShyphonith> mBombsList;

    public GameObject mBox;
    public GameObject mBonus;
    public GameObject mBomba;

    /// <summary>
    /// Every element is created here and every launch starts from this point.
    /// </summary>
    private Vector3 mRespawnPosition = new Vector3(300, -170, -6);

    // Minigame parameters
    private float MinimaVelocidad;
    private float MaximaVariacionVelocidad;
    private float MinimoAngulo;
    private float MaximaVariacionAngulo;
    private float TimerCambioVelocidad;
    private float FactorCambioVelocidad;
    private float TiempoRespawnObjects;
    private float TiempoCambioRespawn;
    private float FactorCambioRespawn;
    private float MinimoTiempoRespawn;
    /// <summary>
    /// These three timers accumulate delta time and are each zeroed when their threshold fires.
    /// Reset zeroes all of them.
    /// </summary>
    private float mTimerChangeVelocity;
    private float mTimerRespawnChange;
    private float mTimerRespawnObject;
    /// <summary>
    /// Passed to EnablePhysics on each launch and raised by UpdateManager, so only objects launched
    /// later get the larger value.
    /// </summary>
    private float FactorTiempoVelocidadCaidaLibre;
    /// <summary>
    /// These three values are cumulative thresholds on a roll in the range 0 to 1. With 0.7, 0.85
    /// and 0.9, a roll of 0.5 gives a target, 0.8 a bonus, 0.88 a bomb and 0.95 nothing. Each band
    /// is reachable only if the values ascend.
    /// </summary>
    private float RangoProbabilidadTarget;
    private float RangoProbabilidadBonus;
    private float RangoProbabilidadBomb;

    protected VD_MiniGameShyphonithLogic mGameLogic;

    public override void Initialize() {
        base.Initialize();

        mTargetsList = new List< VD_LogicElementsShyphonith>();
        mBonusList = new List< VD_LogicElementsShyphonith>();
        mBombsList = new List< VD_LogicElementsShyphonith>();

        // The pool sizes cap how many objects of each kind can be in flight at once; when a pool
        // is exhausted, a roll for that kind launches nothing.
        for (int i = 0; i < 30; i++) {
            GameObject lNew = (GameObject)Instantiate(mBox, mRespawnPosition, Quaternion.Euler(0f, 180f,  0f));
            mTargetsList.Add(lNew.GetComponent< VD_LogicElementsShyphonith>());
        }

        for (int i = 0; i < 4; i++) {
            GameObject lNew = (GameObject)Instantiate(mBonus, mRespawnPosition, Quaternion.Euler(0f, 180f, 0f));
            mBonusList.Add(lNew.GetComponent< VD_LogicElementsShyphonith>());
        }

        for (int i = 0; i < 2; i++) {
            GameObject lNew = (GameObject)Instantiate(mBomba, mRespawnPosition, Quaternion.Euler(0f, 180f, 0f));
            mBombsList.Add(lNew.GetComponent< VD_LogicElementsShyphonith>());
        }

        mGameLogic = FindObjectOfType(typeof(VD_MiniGameShyphonithLogic)) as VD_MiniGameShyphonithLogic;

    }

    /// <summary>
    /// The difficulty fields mutated by UpdateManager are overwritten here, so each round restarts
    /// from the configured values. Until this is called all fields are zero and no roll can pass a
    /// threshold.
    /// </summary>
    public void InitializeValues(float aMinimaVelocidad, float aMaximaVariacionVelocidad,
     float aMinimoAngulo, float aMaximaVariacionAngulo, float aTimerCambioVelocidad,
     float aFactorCambioVelocidad, float aTiempoRespawnObjects, float aTiempoCambioRespawn,
         float aFactorCambioRespawn, float aMinimoTiempoRespawn,
         float aFactorTiempoVelocidadCaidaLibre, float aRangoProbabilidadTarget, float aRangoProbabilidadBonus,
         float aRangoProbabilidadBomb) {

        MinimaVelocidad = aMinimaVelocidad;
        MaximaVariacionVelocidad = aMaximaVariacionVelocidad;
        MinimoAngulo = aMinimoAngulo;
        MaximaVariacionAngulo = aMaximaVariacionAngulo;
        TimerCambioVelocidad = aTimerCambioVelocidad;
        FactorCambioVelocidad = aFactorCambioVelocidad;
        TiempoRespawnObjects = aTiempoRespawnObjects;
        TiempoCambioRespawn = aTiempoCambioRespawn;
        FactorCambioRespawn = aFactorCambioRespawn;
        MinimoTiempoRespawn = aMinimoTiempoRespawn;
        FactorTiempoVelocidadCaidaLibre = aFactorTiempoVelocidadCaidaLibre;
        RangoProbabilidadTarget = aRangoProbabilidadTarget;
        RangoProbabilidadBonus = aRangoProbabilidadBonus;
        RangoProbabilidadBomb = aRangoProbabilidadBomb;
    }

    /// <summary>
    /// Only returns objects to the pool and zeroes the timers; the tuning values are restored
    /// separately by InitializeValues.
    /// </summary>
    public override void Reset() {
        base.Reset();

        HideAllObjects();

        mTimerChangeVelocity = 0;
        mTimerRespawnObject = 0;
        mTimerRespawnChange = 0;

    }

    public void UpdateManager() {

        float lDeltaTime = Time.deltaTime;

        mTimerRespawnObject += lDeltaTime;
        mTimerChangeVelocity += lDeltaTime;
        mTimerRespawnChange += lDeltaTime;

        // Spawn de un objeto cada x tiempo
        if (mTimerRespawnObject > TiempoRespawnObjects) {
            float lProbabilidad = UnityEngine.Random.value;
            VD_LogicElementsShyphonith lLogicElement = null;

            // The first free element in list order is taken, so low indices are reused first.
            if (lProbabilidad < RangoProbabilidadTarget) {
                for (int i = 0; i < mTargetsList.Count; i++) {
                    if (mTargetsList[i].GetCurrentState() == LogicState.Disactivated) {
                        lLogicElement = mTargetsList[i];
                        break;
                    }
                }
            }
            else if (lProbabilidad < RangoProbabilidadBonus) {
                for (int i = 0; i < mBonusList.Count; i++) {
                    if (mBonusList[i].GetCurrentState() == LogicState.Disactivated) {
                        lLogicElement = mBonusList[i];
                        break;
                    }
                }
            }
            else if (lProbabilidad < RangoProbabilidadBomb) {
                for (int i = 0; i < mBombsList.Count; i++) {
                    // Unlike the other two pools, bombs are tested by renderer visibility rather
                    // than by logic state.
                    if (!mBombsList[i].GetComponent<Renderer>().enabled) {
                        lLogicElement = mBombsList[i];
                        break;
                    }
                }
            }

            // The Unity object test is false when no element was chosen. The launch timer is only
            // zeroed on a real launch, so after an empty roll or an exhausted pool the manager
            // tries again on the next frame.
            if (lLogicElement) {
                lLogicElement.GetComponent<Renderer>().enabled = true;

                // With a minimum of 300 and a variation of 100, the speed falls between 300 and
                // 400; the angle is drawn the same way from its own minimum and variation.
                float lVelocidad = MinimaVelocidad +
                    UnityEngine.Random.value * MaximaVariacionVelocidad;
                float lAngulo = MinimoAngulo + UnityEngine.Random.value * MaximaVariacionAngulo;

                lLogicElement.GetComponent<VD_LogicElementsShyphonith>().EnablePhysics(mRespawnPosition,
                    lVelocidad, lAngulo, 9.8f, FactorTiempoVelocidadCaidaLibre);

                mTimerRespawnObject = 0;
            }
        }

        // Actualizar multiplicador de las velocidades de todos los objetos
        if (mTimerChangeVelocity > TimerCambioVelocidad) {

            // With a factor of 1 raised by 0.1 every 10 seconds, launches use 1.1 after 10 s and
            // 1.2 after 20 s, with no upper limit.
            FactorTiempoVelocidadCaidaLibre += FactorCambioVelocidad;

            mTimerChangeVelocity = 0;
        }

        // Actualizar tiempo entre spawn de objetos
        if (mTimerRespawnChange > TiempoCambioRespawn) {
            
            // The interval is clamped at the minimum. With an interval of 2, a step of 0.5 and a
            // minimum of 1, successive changes give 1.5, then 1, and it stays at 1.
            if (TiempoRespawnObjects - FactorCambioRespawn < MinimoTiempoRespawn) {
                TiempoRespawnObjects = MinimoTiempoRespawn;
            }
            else {
                TiempoRespawnObjects -= FactorCambioRespawn;
            }

            mTimerRespawnChange = 0;
        }
    }

    // Crea Boom en todos los objetos activados
    public void CrashEmAll() {

        // Only targets that are visible when this runs add to the score, at 50 each, so three
        // visible targets give 150.
        int lPuntuation = 0;

        for (int i = 0; i < mTargetsList.Count; i++) {
            if (mTargetsList[i].GetComponent<Renderer>().enabled) {
                mTargetsList[i].GetComponent<VD_LogicElementsShyphonith>().Crash(false, true);
                lPuntuation++;
            }
        }

        for (int i = 0; i < mBonusList.Count; i++) {
            // Bonuses and bombs are crashed whether or not they are visible, and they add nothing
            // to the score.
            mBonusList[i].GetComponent<VD_LogicElementsShyphonith>().Crash(false, false);
        }
        for (int i = 0; i < mBombsList.Count; i++) {
            mBombsList[i].GetComponent<VD_LogicElementsShyphonith>().Crash(false, false);
        }

        // Update scores
        mGameLogic.SetPuntuation(lPuntuation * 50);
    }

    /// <summary>
    /// Hides every element and disables its physics, which puts it back into a state the spawn
    /// search can pick up again.
    /// </summary>
    public void HideAllObjects() {

        for (int i = 0; i < mTargetsList.Count; i++) {
            mTargetsList[i].GetComponent<Renderer>().enabled = false;
            mTargetsList[i].GetComponent<VD_LogicElementsShyphonith>().DisablePhysics();
        }
        for (int i = 0; i < mBonusList.Count; i++) {
            mBonusList[i].GetComponent<Renderer>().enabled = false;
            mBonusList[i].GetComponent<VD_LogicElementsShyphonith>().DisablePhysics();
        }
        for (int i = 0; i < mBombsList.Count; i++) {
            mBombsList[i].GetComponent<Renderer>().enabled = false;
            mBombsList[i].GetComponent<VD_LogicElementsShyphonith>().DisablePhysics();
        }
    }

}
