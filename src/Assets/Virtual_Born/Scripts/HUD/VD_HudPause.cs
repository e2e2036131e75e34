/*
 * Pause button for the HUD. Each frame ApplyHudElementEffects shows the foil mesh while the
 * element is activated, plays the click sound on press-down and, once the press ends with the
 * finger released, asks the menu manager for the PauseMainMenu state. Both managers are found by
 * type in Initialize, and Reset and the button effects use them without a null check, so
 * Initialize has to run first.
 */
using UnityEngine;

public class VD_HudPause : VD_HudHideByAlpha {    
    
    /// managers    
    VD_MenuManager menuManager;
    VD_GameWorldManager gameWorldManager;
    
    public Mesh foilMesh, normalMesh;
    bool isFoil;
    
    public string soundOnPressed = "FxClick";
    
    public override void Initialize() {
        menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        base.Initialize();    
        SetFoil(false);
    }
    
    public override void Reset() {
        base.Reset();
        // Registers the click sound through PreventFxFromPausing on each reset, passing this
        // object.
        gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
    }       
    
    public void SetFoil(bool foil) {
        if(foil) {
            // The mesh is swapped only when the state changes, so calling this every frame does
            // nothing after the first change; the dimensions and HUD quad are then recomputed from
            // the new mesh.
            if(!isFoil) {
                GetComponent<MeshFilter>().sharedMesh = foilMesh;
                meshDimensions = CalculateMeshDimensions();     
                RecalculateHudQuad();
            }
        }
        else if(isFoil) {
            GetComponent<MeshFilter>().sharedMesh = normalMesh;
            meshDimensions = CalculateMeshDimensions();
            RecalculateHudQuad();
        }
        
        isFoil = foil;
    }

    public override void ApplyHudElementEffects() {
        if(isElementActivated()) {
            SetFoil(true);
        }
        else {
            SetFoil(false);            
        }
        
        if(isElementPressDown()) { 
            PlaySound();
        }
        
        if(isElementPressUpAndFingerReleased()) {
            menuManager.SetGameState(GameState.PauseMainMenu);            
        }
    }
    
    public void PlaySound() {
        gameWorldManager.PlayFx(soundOnPressed, gameObject, true);
    }
}
