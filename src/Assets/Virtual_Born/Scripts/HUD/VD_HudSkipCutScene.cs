/*
 * Skips the current cut scene when Space, Up arrow, W or the left mouse button goes down. The cut
 * scene is looked up on each Reset and may be absent, in which case presses do nothing.
 */
using UnityEngine;

public class VD_HudSkipCutScene : VD_HudElement {
    VD_CutScene cutScene;
    bool keyDown;
    public override void Reset() {
        base.Reset();
        cutScene = FindObjectOfType(typeof(VD_CutScene)) as VD_CutScene;
    }
    
    public override void ApplyHudElementEffects() {
        base.ApplyHudElementEffects();
        
        if(Input.GetKey(KeyCode.Space) ||
            Input.GetKey(KeyCode.UpArrow) ||
            Input.GetKey(KeyCode.W) ||
            Input.GetMouseButton(0)) {
            
            // keyDown makes this edge-triggered: holding a key calls Skip once, and it rearms only
            // after all four inputs are released.
            if(!keyDown) {
                if(cutScene != null) {
                    cutScene.Skip();
                }
                keyDown = true;
            }
        }
        else {
            keyDown = false;
        }
        
    }
            
}
