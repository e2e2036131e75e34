/*
 * Toggle button for god mode. Initialize always switches the mode off and mirrors that in the
 * button's touched state, and each press-up with the finger released flips the mode and updates
 * the touched state to match.
 */
using UnityEngine;

public class VD_HudGodMode : VD_HudButton {
    public GameState nextGameState;
    protected VD_GameWorldManager gameWorldManager;
    public override void Initialize() {
        gameWorldManager = GameObject.FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        gameWorldManager.SetGodMode(false);
        base.Initialize();
        SetTouched(gameWorldManager.IsGodModeActivated());
    }

    public override void ApplyHudElementEffects() {
        if (isElementPressUpAndFingerReleased()) {
            gameWorldManager.SetGodMode(!gameWorldManager.IsGodModeActivated());
            SetTouched(gameWorldManager.IsGodModeActivated());
        }
    }
}
