/*
 * Runs a round of the Shyphonith minigame. Update drives a state machine: a five-second intro,
 * then play, where each frame advances the object manager, then an end state once the lives run
 * out. The class also owns the life icons, the red hit flash for bombs, and a score multiplier
 * that doubles on each pickup up to x8. The multiplier is handled by coroutines that share fields:
 * SetMultiplicador starts a fly-in animation and a pause-aware expiry timer, a counter coroutine
 * runs the remaining time down, and Update pulses and blinks the icons. Initialize must run before
 * Reset, and Update's state machine is idle until LateReset sets mInit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VD_MiniGameShyphonithLogic : VD_MiniGameController {

    private VD_MinigameShyphonithObjectManager mShyphonithMinigame;
    private VD_LogicPlayerShyphonith mShyphonithLogic;
    /// <summary>
    /// The number of lives left. Life icons 0 to mLife-1 are shown and the rest are hidden.
    /// </summary>
    private int mLife;
    private List< VD_HudElement> mLifeObjects;
    private float mTimerIntro;

    /// <summary>
    /// Reset and SetLife index the five life icons by life count, so a value above five runs past
    /// the icon list.
    /// </summary>
    public int mMaxLifes = 5;
    public GameObject mMinigameCursor;
    protected VD_HudElementTextured mBoomFlash;
    /// <summary>
    /// Relative growth rate per second of the boom flash while it is shown.
    /// </summary>
    public float boomSizeIncr = 0.1f;
    /// <summary>
    /// Growth per second of an icon while it is flying in; the next field is the amplitude of the
    /// idle pulse.
    /// </summary>
    public float multiplicadorSizeIncr = 0.1f;
    public float multiplicadorSizeScaling = 0.1f;
    public float scalingSpeed = 3f;
    /// <summary>
    /// Seconds a multiplier lasts. Icons blink once fewer than fadeOutTime seconds remain, and
    /// fadeoutSpeed sets the blink frequency.
    /// </summary>
    public float totalMultiplicatorTime = 10f;
    public float fadeOutTime = 3f;
    public float fadeoutSpeed = 1f;

    // Minigame parameters
    public float MinimaVelocidad;
    /// <summary>
    /// Copied unchanged into the object manager on every Reset, so edited values take effect from
    /// the next round.
    /// </summary>
    public float MaximaVariacionVelocidad;
    public float MinimoAngulo;
    public float MaximaVariacionAngulo;
    public float TimerCambioVelocidad;
    public float FactorCambioVelocidad;
    public float TiempoRespawnObjects;
    public float TiempoCambioRespawn;
    public float FactorCambioRespawn;
    public float MinimoTiempoRespawn;
    public float FactorTiempoVelocidadCaidaLibre;
    public float RangoProbabilidadTarget;
    public float RangoProbabilidadBonus;
    public float RangoProbabilidadBomb;

    private GameObject mMultiplicadorObjectx2;
    /// <summary>
    /// Each of these flags is true while its icon is flying to the corner. They choose which icon
    /// blinks and whether SetMultiplicadorSize grows the icon or snaps it to the pulse scale.
    /// </summary>
    private bool mMultiplicadorObjectx2Getting;
    private GameObject mMultiplicadorObjectx4;
    private bool mMultiplicadorObjectx4Getting;
    private GameObject mMultiplicadorObjectx8;
    private bool mMultiplicadorObjectx8Getting;
    private GameObject mMultiplicadorObjectx8Extra;
    private bool mMultiplicadorObjectx8ExtraGetting;
    public float currentMultiplierScale;

    /// <summary>
    /// Seconds of multiplier left, counted down by MultiplicadorCounterAnimation and refilled by
    /// SetMultiplicador. It is -1 after Reset.
    /// </summary>
    private float mMultiplicadorTime;
    private VD_HudMultiplicadorCounter mMultiplicadorCounter;
    private Vector3 mInitialScaleMultiplicadorCounter;

    /// <summary>
    /// Set on Escape and cleared in Unpause. It freezes the icon pulse, the blinking, the boom
    /// growth and the expiry timer, but not the state machine, which checks the menu's pause state
    /// instead.
    /// </summary>
    private bool mPaused;
    /// <summary>
    /// True while the blink branch ran on the previous frame. It keeps the blinking going if a new
    /// icon starts flying after the fade has begun.
    /// </summary>
    private bool wasFadingOut;

    private Vector3 mMousePosition;

    #region "Init methods"

    /// <summary>
    /// The object manager is initialized from here, so its pools exist before the first Reset
    /// pushes values to it.
    /// </summary>
    public override void Initialize() {

        base.Initialize();

        mShyphonithMinigame = FindObjectOfType(typeof(VD_MinigameShyphonithObjectManager)) as VD_MinigameShyphonithObjectManager;
        mShyphonithMinigame.Initialize();

        mShyphonithLogic = FindObjectOfType(typeof(VD_LogicPlayerShyphonith)) as VD_LogicPlayerShyphonith;

        // The list holds icons 1 to 5 in order, so an index in it equals a life count minus one.
        // The base icon is kept out of the list so life changes never hide it.
        mLifeObjects = new List< VD_HudElement>();

        mHudManager.AddHudElement("MinigameLifeBase");
        mHudManager.AddHudElement("MinigameLife1");
        VD_HudElement lHud = mHudManager.GetHudElement("MinigameLife1");
        mLifeObjects.Add(lHud);
        mHudManager.AddHudElement("MinigameLife2");
        lHud = mHudManager.GetHudElement("MinigameLife2");
        mLifeObjects.Add(lHud);
        mHudManager.AddHudElement("MinigameLife3");
        lHud = mHudManager.GetHudElement("MinigameLife3");
        mLifeObjects.Add(lHud);
        mHudManager.AddHudElement("MinigameLife4");
        lHud = mHudManager.GetHudElement("MinigameLife4");
        mLifeObjects.Add(lHud);
        mHudManager.AddHudElement("MinigameLife5");
        lHud = mHudManager.GetHudElement("MinigameLife5");
        mLifeObjects.Add(lHud);

        mMultiplicadorObjectx2 = GameObject.Find("MinigameMultiplicadorIconx2");
        mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx4 = GameObject.Find("MinigameMultiplicadorIconx4");
        mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8 = GameObject.Find("MinigameMultiplicadorIconx8");
        mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8Extra = GameObject.Find("MinigameMultiplicadorIconx8Extra");
        mMultiplicadorObjectx8Extra.GetComponent<Renderer>().enabled = false;

        // The prefab reference is replaced by the spawned instance, and from then on
        // mMinigameCursor refers to that instance.
        mMinigameCursor = (GameObject)Instantiate(mMinigameCursor, 
                new Vector3(0f, 0f, -10f), Quaternion.Euler(0f, 180f, 0f));

        mHudFlash = GameObject.Find("HudFlash").GetComponent<VD_HudBackgroundTextureMinigame>();
        mBoomFlash = GameObject.Find("BoomFlash").GetComponent<VD_HudElementTextured>();

        mMultiplicadorCounter = GameObject.Find("MultiplicadorCounter").GetComponent<VD_HudMultiplicadorCounter>();
        // Captured once, so every Reset can restore the counter's size after any scaling.
        mInitialScaleMultiplicadorCounter = mMultiplicadorCounter.transform.localScale;
    }

    public override void Reset() {

        base.Reset();

        mLife = mMaxLifes;
        currentMultiplierScale = 1f;
        wasFadingOut = false;
        // Reset multiplicadors bools
        mMultiplicadorObjectx2Getting = false;
        mMultiplicadorObjectx4Getting = false;
        mMultiplicadorObjectx8Getting = false;
        mMultiplicadorObjectx8ExtraGetting = false;

        // Reset Lifes
        for (int i = 0; i < mLifeObjects.Count; i++) {
            mLifeObjects[i].GetComponent<Renderer>().enabled = false;
        }

        for (int i = 0; i < mLife; i++) {
            mLifeObjects[i].GetComponent<Renderer>().enabled = true;
        }

        mTimerIntro = 0f;

        mMinigameName = "Shyphonith";

        mMultiplicadorTime = -1;

        // Change Cursor
        mBrushManager.ChangeMouseCursor(mMinigameCursor);

        // Reset multiplicador
        mMultiplicadorCounter.transform.localScale = mInitialScaleMultiplicadorCounter;
        StopCoroutine("MultiplicadorCounterAnimation");
        mPaused = false;

        // The manager changes its spawn interval and speed factor during play, so values are
        // pushed again on every Reset to restart the difficulty.
        mShyphonithMinigame.InitializeValues(MinimaVelocidad, MaximaVariacionVelocidad,
            MinimoAngulo, MaximaVariacionAngulo, TimerCambioVelocidad, FactorCambioVelocidad, 
            TiempoRespawnObjects, TiempoCambioRespawn, FactorCambioRespawn, 
            MinimoTiempoRespawn, FactorTiempoVelocidadCaidaLibre, RangoProbabilidadTarget,
            RangoProbabilidadBonus, RangoProbabilidadBomb);

        mMousePosition = Vector3.zero;
        inputManager.ResetMousePosition();
    }

    /// <summary>
    /// Must follow Reset: it hides both flashes and sets mInit, and only then does Update run the
    /// state machine.
    /// </summary>
    public void LateReset() {

        mHudFlash.SetColor(LoadingColor.White);
        mHudFlash.Hide();
        mBoomFlash.Hide();

        mInit = true;
    }

    #endregion

    #region "Update methods"

    public override void ProcessKeyboardInput() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            mBrushManager.ResetMouseCursor();
            // The mouse position is saved so Unpause can put the pointer back where it was.
            mPaused = true;
            // Save mouse position
            mMousePosition = inputManager.GetScreenMousePosition();
            menuManager.OnESCAction();
        }
    }

    public override void ProcessMouseInput() {

    }

    public void Update() {

        if (mInit) {

            // While the menu reports a pause state, the state machine does not advance.
            if (!menuManager.IsPauseGameState(menuManager.GetGameState())) {

                switch (mGameState) {

                    case TGameStates.INTRO:
                        // The intro runs for 5 seconds of accumulated frame time before the switch
                        // to play.
                        if (mTimerIntro < 5f) {
                            IntroGameState();
                        }
                        else {
                            mHudManager.AddHudElement("Puntuaciones");
                            StartCoroutine(DisappearLogo());
                            // Spawn player shoot
                            mShyphonithLogic.ShootPosition();
                            // Started by name so Reset and EndLevel can stop it by name. It
                            // decrements the multiplier time until stopped.
                            StartCoroutine( "MultiplicadorCounterAnimation");
                            mGameState = TGameStates.PLAY;
                        }
                        break;

                    case TGameStates.PLAY:
                        // mPlaying goes false when SetLife takes the last life. The cleanup branch
                        // then runs once, because the state moves to END in the same pass.
                        if (mPlaying) {
                            PlayGameState();
                        }
                        else {
                            // Kill coroutines
                            StopCoroutine("DisableMultiplicador");
                            // Desaparece Iconos multiplicador
                            mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
                            mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
                            mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
                            mMultiplicadorObjectx8Extra.GetComponent<Renderer>().enabled = false;

                            mBrushManager.ResetMouseCursor();
                            mBrushManager.ChangeMouseVisible(false);
                            StartCoroutine(SpawnFinishMenu());
                            mShyphonithLogic.RedoAttack();
                            mGameState = TGameStates.END;
                        }
                        break;

                    case TGameStates.END:
                        EndGameState();
                        break;
                }

            }

            if (!mPaused) {
                // The pulse speeds up with the multiplier. With an amplitude of 0.1, the scale
                // swings between 0.9 and 1.1, with a sine frequency of 2 at x2 and 8 at x8.
                currentMultiplierScale = 1f + Mathf.Sin(Time.time * mMultiplicadorPuntos) * multiplicadorSizeScaling;
                SetMultiplicadorSize(mMultiplicadorObjectx2, mMultiplicadorObjectx2Getting);
                SetMultiplicadorSize(mMultiplicadorObjectx4, mMultiplicadorObjectx4Getting);
                SetMultiplicadorSize(mMultiplicadorObjectx8, mMultiplicadorObjectx8Getting);
                SetMultiplicadorSize(mMultiplicadorObjectx8Extra, mMultiplicadorObjectx8ExtraGetting);

                // Desaparece y aparece
                if (mMultiplicadorTime < fadeOutTime || (wasFadingOut && (mMultiplicadorObjectx4Getting
                        || mMultiplicadorObjectx8Getting || mMultiplicadorObjectx8ExtraGetting))) {
                    // The sine is negative for half of each cycle, so at a fadeoutSpeed of 1 the
                    // icon is hidden for about 3.14 s and shown for about 3.14 s. When no
                    // multiplier is active, no case matches and nothing toggles.
                    if (Mathf.Sin(Time.time * fadeoutSpeed) < 0f) {
                        // While a new icon is still flying in, the previous one blinks instead (x2
                        // at x4, x4 at x8); once it lands, the current icon blinks.
                        switch (mMultiplicadorPuntos) {
                            case 2:
                                mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
                                break;
                            case 4:
                                if (mMultiplicadorObjectx4Getting) {
                                    mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
                                }
                                else {
                                    mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
                                }
                                break;
                            case 8:
                                if (mMultiplicadorObjectx8Getting) {
                                    mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
                                }
                                else {
                                    mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
                                }
                                break;
                        }
                    }
                    else {
                        switch (mMultiplicadorPuntos) {
                            case 2:
                                mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = true;
                                break;
                            case 4:
                                if (mMultiplicadorObjectx4Getting) {
                                    mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = true;
                                }
                                else {
                                    mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = true;
                                }
                                break;
                            case 8:
                                if (mMultiplicadorObjectx8Getting) {
                                    mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = true;
                                }
                                else {
                                    mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = true;
                                }
                                break;
                        }
                    }
                    wasFadingOut = true;
                }
                else {
                    wasFadingOut = false;
                }
            }
        }

        // Flash boom
        if (!mPaused && mBoomFlash.isAddedToHudManager && !mBoomFlash.IsHidden()) {
            // The flash grows in proportion to its own size. At 0.1 per second over the 0.5 s it
            // is visible, it ends about 5% larger.
            mBoomFlash.transform.localScale += mBoomFlash.transform.localScale*boomSizeIncr*Time.deltaTime;
        }

    }

    /// <summary>
    /// An icon that is not flying takes the pulse scale directly. A flying icon grows from 0.2 at
    /// multiplicadorSizeIncr per second and is capped at the pulse scale, which takes about eight
    /// seconds at 0.1 unless the flight ends first and its flag clears.
    /// </summary>
    private void SetMultiplicadorSize(GameObject multiplicador, bool getting) {
        if (!getting) {
            multiplicador.transform.localScale = Vector3.one * currentMultiplierScale;
        }
        else {
            multiplicador.transform.localScale += Vector3.one * Time.deltaTime * multiplicadorSizeIncr;
            if (multiplicador.transform.localScale.x >= currentMultiplierScale)
                multiplicador.transform.localScale = Vector3.one * currentMultiplierScale;
        }
    }

    public void Unpause() {
        mBrushManager.ChangeMouseCursor(mMinigameCursor);
        mPaused = false;
        inputManager.SetMousePosition(mMousePosition);
    }

    /// <summary>
    /// These three hit handlers all move the player's shot to the hit point; they differ only in
    /// the sound and in the bomb's red flash.
    /// </summary>
    public void SetPlayerShootBonus(Vector3 aPosition) {
        mGameWorldManager.PlayFx("Flower_grab2", gameObject, true);
        mShyphonithLogic.Shoot(aPosition);
    }

    public void SetPlayerShootBomb(Vector3 aPosition) {

        mGameWorldManager.PlayFx("Thunder", gameObject);
        mShyphonithLogic.Shoot(aPosition);
        FlashHudLoading(aPosition);
    }

    public void SetPlayerShootBox(Vector3 aPosition) {
        mShyphonithLogic.Shoot(aPosition);
    }

    /// <summary>
    /// Changes lives only during play. Adding lights the icon at the current count before
    /// incrementing, and is ignored at the maximum. Losing decrements first and then hides the icon
    /// at the new count, so from 5 lives icon index 4 goes dark.
    /// </summary>
    public void SetLife(bool aSuma) {

        if (mPlaying) {
            if (aSuma) {
                if (mLife < mMaxLifes) {
                    mLifeObjects[mLife].GetComponent<Renderer>().enabled = true;
                    mLife = mLife + 1;
                }
            }
            else {
                mLife = mLife - 1;
                mLifeObjects[mLife].GetComponent<Renderer>().enabled = false;
                // Reaching zero clears mPlaying, and Update then moves the round to END.
                if (mLife <= 0) {
                    mGameWorldManager.PlayFx("Crawlaggar_dies", gameObject);
                    mPlaying = false;
                }
                else {
                    mGameWorldManager.PlayFx("Crawlaggar_crashes", gameObject);
                }
            }
        }

        
    }

    #endregion

    #region "State Methods"

    public void IntroGameState() {

        mTimerIntro = mTimerIntro + Time.deltaTime;

        AppearLogo();
    }

    public void PlayGameState() {

        // Spawning, speed-ups and interval changes all happen inside the manager's per-frame
        // update.
        mShyphonithMinigame.UpdateManager();
        mMultiplicadorCounter.UpdateText();
    }

    public void EndGameState() {

        
    }

    #endregion

    #region "Multiplicador"

    /// <summary>
    /// Doubles the multiplier, refills its time and flies the matching icon in from the pickup
    /// point. The expiry coroutine is stopped and restarted, so every pickup restarts the full
    /// window.
    /// </summary>
    public void SetMultiplicador(Vector3 aPositionAppearIcon) {

        bool lTransition = true;
        bool mMultiplicadorMultiple = false;

        StopCoroutine("DisableMultiplicador");

        // A pickup while already at x8, with the x8 icon landed, uses the extra x8 icon as a
        // second fly-in.
        if (mMultiplicadorPuntos == 8) {
            if (!mMultiplicadorObjectx8Getting) {
                mMultiplicadorMultiple = true;
            }
        }

        // Doubling is capped at 8: the sequence is 1, 2, 4, 8, and then it stays at 8.
        if (mMultiplicadorPuntos*2 <= 8) {
            mMultiplicadorPuntos = mMultiplicadorPuntos * 2;
        }
        mMultiplicadorTime = totalMultiplicatorTime;

        if (lTransition) {
            switch (mMultiplicadorPuntos) {
                case 2:
                    mMultiplicadorObjectx2.transform.position = aPositionAppearIcon;
                    mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = true;
                    // Every icon starts small at the pickup point and grows back to the pulse
                    // scale through SetMultiplicadorSize while its flag is set.
                    mMultiplicadorObjectx2.transform.localScale = Vector3.one * 0.2f;
                    mMultiplicadorObjectx2Getting = true;
                    break;
                case 4:
                    mMultiplicadorObjectx4.transform.position = aPositionAppearIcon;
                    mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = true;
                    mMultiplicadorObjectx4.transform.localScale = Vector3.one * 0.2f;
                    mMultiplicadorObjectx4Getting = true;
                    break;
                case 8:
                    if (mMultiplicadorMultiple) {
                        // Stopping by name ends any flight still running, so only the newest icon
                        // moves.
                        StopCoroutine("MultiplicadorAnimation");
                        mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
                        mMultiplicadorObjectx8Extra.transform.position = aPositionAppearIcon;
                        mMultiplicadorObjectx8Extra.GetComponent<Renderer>().enabled = true;
                        mMultiplicadorObjectx8Extra.transform.localScale = Vector3.one * 0.2f;
                        mMultiplicadorObjectx8ExtraGetting = true;
                    }
                    else {
                        mMultiplicadorObjectx8.transform.position = aPositionAppearIcon;
                        mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = true;
                        mMultiplicadorObjectx8.transform.localScale = Vector3.one * 0.2f;
                        mMultiplicadorObjectx8Getting = true;
                    }
                    break;
            }

            StartCoroutine("MultiplicadorAnimation", mMultiplicadorPuntos);
            StartCoroutine("DisableMultiplicador");
        }
    }
    #endregion

    #region "Flash HUD Barbaric Loading"

    /// <summary>
    /// Adds both flash elements to the HUD, shows a red full-screen flash and the boom at the hit
    /// point, and hides both after 0.5 s.
    /// </summary>
    public void FlashHudLoading(Vector3 aPosition) {

        mHudManager.AddHudElement("BoomFlash");
        mHudManager.AddHudElement("HudFlash");
        mHudFlash.SetColor(LoadingColor.Red);
        mHudFlash.Show(false, false);
        // FLash position and show
        aPosition.z = mBoomFlash.transform.position.z;
        mBoomFlash.transform.localScale = Vector3.one;
        mBoomFlash.transform.position = aPosition;
        mBoomFlash.Show();

        StartCoroutine(HideHudFlash(0.5f));
        StartCoroutine(HideBoomFlash(0.5f)); 
    }

    private IEnumerator HideBoomFlash(float aTime) {

        yield return new WaitForSeconds(aTime);
        mBoomFlash.Hide();
    }

    #endregion


    /// <summary>
    /// Removes the life HUD, stops the expiry and counter coroutines, hides the icons and flashes,
    /// and restores the normal cursor.
    /// </summary>
    public override void EndLevel() {

        base.EndLevel();

        mHudManager.RemoveHudElement("MinigameLife1");
        mHudManager.RemoveHudElement("MinigameLife2");
        mHudManager.RemoveHudElement("MinigameLife3");
        mHudManager.RemoveHudElement("MinigameLife4");
        mHudManager.RemoveHudElement("MinigameLife5");
        mHudManager.RemoveHudElement("MinigameLifeBase");

        StopCoroutine("DisableMultiplicador");
        // Desaparece Iconos multiplicador
        mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8Extra.GetComponent<Renderer>().enabled = false;

        mBoomFlash.Hide();
        mHudFlash.Hide();

        mHudManager.RemoveHudElement("MenuCounter");

        mBrushManager.ResetMouseCursor();
        StopCoroutine("MultiplicadorCounterAnimation");
    }

    #region "Reset Multiplicador"

    /// <summary>
    /// Drops the multiplier to 1, hides every icon and stops any flight in progress.
    /// </summary>
    public void ResetMultiplicador() {
        mMultiplicadorPuntos = 1;

        // Desaparece Iconos multiplicador
        mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8Extra.GetComponent<Renderer>().enabled = false;

        StopCoroutine("MultiplicadorAnimation");
    }

    #endregion

    #region "Coroutines"

    /// <summary>
    /// Flies the icon for the given multiplier to the corner at (-200, 150). For x4 and x8 the new
    /// icon is shown at the start and the previous one is hidden on arrival. For a repeat x8, the
    /// x8 icon is re-shown and the extra icon is hidden once it arrives, so only the x8 icon stays
    /// in the corner.
    /// </summary>
    private IEnumerator MultiplicadorAnimation(int aIndex) {

        Vector3 lNewPos = Vector3.zero;

        Vector3 lObjectivePos = new Vector3(-200f, 150f, 0f);

        bool usingExtra = false;

        GameObject lMultiplicadorNew = null;
        GameObject lMultiplicadorOld = null;
        switch (aIndex) {
            case 2:
                lMultiplicadorNew = mMultiplicadorObjectx2;
                lMultiplicadorOld = null;
                break;
            case 4:
                lMultiplicadorNew = mMultiplicadorObjectx4;
                lMultiplicadorOld = mMultiplicadorObjectx2;
                break;
            case 8:
                if (mMultiplicadorObjectx8ExtraGetting) {
                    lMultiplicadorNew = mMultiplicadorObjectx8Extra;
                    lMultiplicadorOld = mMultiplicadorObjectx8;
                    usingExtra = true;
                }
                else {
                    lMultiplicadorNew = mMultiplicadorObjectx8;
                    lMultiplicadorOld = mMultiplicadorObjectx4;
                    usingExtra = false;
                }
                break;
            default:
                break;
        }

        if ( lMultiplicadorOld) {
            if (usingExtra) {
                lMultiplicadorOld.GetComponent<Renderer>().enabled = true;
            }
            else {
                lMultiplicadorNew.GetComponent<Renderer>().enabled = true;
            }
        }

        // Dirección
        Vector3 lDirector = lObjectivePos - lMultiplicadorNew.transform.position;
        // Each axis remembers which side of the target it started on, so it can be clamped as soon
        // as it reaches or passes the target.
        lDirector = lDirector.normalized;
        bool lPositivoX = false;
        bool lPositivoY = false;

        if (lMultiplicadorNew.transform.position.x < lObjectivePos.x) {
            lPositivoX = true;
        }
        if (lMultiplicadorNew.transform.position.y < lObjectivePos.y) {
            lPositivoY = true;
        }

        // The loop ends only when both axes equal the target exactly, which the clamping below
        // guarantees after enough frames.
        while (lMultiplicadorNew.transform.position.x != lObjectivePos.x ||
                    lMultiplicadorNew.transform.position.y != lObjectivePos.y) {

            lNewPos = lMultiplicadorNew.transform.position;
            lNewPos.z = -7f;


            // Moves at 400 units per second along the normalized direction; depth is forced to -7
            // each frame.
            lNewPos.x = lNewPos.x + lDirector.x * 400 * Time.deltaTime;
            lNewPos.y = lNewPos.y + lDirector.y * 400 * Time.deltaTime;

            if (lPositivoX) {
                if (lNewPos.x >= lObjectivePos.x) {
                    lNewPos.x = lObjectivePos.x;
                }
            }
            else {
                if (lNewPos.x <= lObjectivePos.x) {
                    lNewPos.x = lObjectivePos.x;
                }
            }
            if (lPositivoY) {
                if (lNewPos.y >= lObjectivePos.y) {
                    lNewPos.y = lObjectivePos.y;
                }
            }
            else {
                if (lNewPos.y <= lObjectivePos.y) {
                    lNewPos.y = lObjectivePos.y;
                }
            }

            // Set object in new position
            lMultiplicadorNew.transform.position = lNewPos;

            yield return null;
        }

        // On arrival, the icon's flying flag is cleared, which stops its growth and lets the blink
        // logic switch to it.
        if (lNewPos.x == lObjectivePos.x && lNewPos.y == lObjectivePos.y) {
            switch (aIndex) {
                case 2:
                    mMultiplicadorObjectx2Getting = false;
                    break;
                case 4:
                    mMultiplicadorObjectx4Getting = false;
                    break;
                case 8:
                    if (mMultiplicadorObjectx8ExtraGetting) {
                        mMultiplicadorObjectx8ExtraGetting = false;
                    }
                    else {
                        mMultiplicadorObjectx8Getting = false;
                    }
                    break;
                default:
                    break;
            }
        }

        if (lMultiplicadorOld) {
            if (usingExtra) {
                lMultiplicadorNew.GetComponent<Renderer>().enabled = false;
            }
            else {
                lMultiplicadorOld.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Runs from the start of play until Reset or EndLevel stops it, and is not paused by Escape.
    /// The time is clamped at 0, so a -1 set elsewhere becomes 0 on the next frame.
    /// </summary>
    private IEnumerator MultiplicadorCounterAnimation() {

        while (true) {
            mMultiplicadorTime -= Time.deltaTime;
            if (mMultiplicadorTime < 0)
                mMultiplicadorTime = 0;

            yield return null;
        }
    }

    public float GetMultiplicadorTime() {
        return mMultiplicadorTime;
    }

    /// <summary>
    /// The expiry timer only advances while not paused, so at a totalMultiplicatorTime of 10 the
    /// multiplier lasts 10 seconds of unpaused play after the latest pickup.
    /// </summary>
    private IEnumerator DisableMultiplicador() {

        float lTimer = 0f;

        mMultiplicadorTime = totalMultiplicatorTime;

        while (lTimer < totalMultiplicatorTime) {
            if (!mPaused) {
                lTimer = lTimer + Time.deltaTime;
            }

            yield return null;
        }

        // On expiry the multiplier returns to 1 and all icons are hidden.
        mMultiplicadorPuntos = 1;
        // Desaparece Iconos multiplicador
        mMultiplicadorObjectx2.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx4.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8.GetComponent<Renderer>().enabled = false;
        mMultiplicadorObjectx8Extra.GetComponent<Renderer>().enabled = false;
        mMultiplicadorTime = -1f;
    }

    #endregion
}
