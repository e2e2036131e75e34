/*
 * Full-screen painting surface. While it is touched, it folds the palette if the palette is open.
 * If the brush manager allows painting, it passes the touch, converted to screen coordinates, to
 * the physics manager's PaintNextTouch; otherwise it hides the brush particles and flags the
 * palette's out-of-paint message. Adding or removing this element adds or removes the HudPalette
 * element along with it.
 */
using UnityEngine;

public class VD_HudTerrainPainter : VD_HudElement {
    
    /// managers
    VD_PhysicsManager physicsManager;
    VD_BrushManager brushManager;
    VD_GameWorldManager gameWorldManager;
    VD_HudPalette hudPalette;
	
	/// <summary>
	/// Touch id seen on the previous frame while locked with the palette hidden, or -1; a change in
	/// this value signals a new stroke.
	/// </summary>
	int lastLockedTouchId;
	bool isFirstPaint;
    
    public override void Initialize() {
        base.Initialize();
        
        gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
        brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		hudPalette = GameObject.Find("HudPalette").GetComponent(typeof(VD_HudPalette)) as VD_HudPalette;
    }
    
    public override void OnAddedToHudManager() {
        hudManager.AddHudElement("HudPalette");
		base.OnAddedToHudManager();
    }
    
    public override void OnRemovedFromHudManager () {
		brushManager.HideParticlesEffect();
        hudManager.RemoveHudElement("HudPalette");
        
        brushManager.SetHasPaintedOnMagenta(false);
		base.OnRemovedFromHudManager();
    }
    
    public override void Reset() {
		lastLockedTouchId = -1;
        base.Reset();
    }
    
    public override void ApplyHudElementEffects() {
        
		gameWorldManager.UpdateBackGorunds();

		bool outOfPaint = false;

		if(isElementActivated())
		{
			/// let's paint

			if(hudPalette.GetPaletteState() != PaletteState.Hide) {
				hudPalette.AutoFoldPalette();
			}

			if(brushManager.CanPaint()) {
			    // A stroke counts as pressed on press-down or when the locked touch id differs
			    // from last frame's, for example after -1 from a reset or after the palette was
			    // shown.
			    bool pressed = isElementPressDown() || lastLockedTouchId != lockedTouchId;
                
				physicsManager.PaintNextTouch(hudManager.HudToScreenClickX(relativeClickPosition.x * transform.localScale.x), hudManager.HudToScreenClickY(relativeClickPosition.y * transform.localScale.y), pressed);
			}
			else {
				outOfPaint = true;
				brushManager.HideParticlesEffect();
			}
			
			if(hudManager.GetNumberOfClickedElements() == 1) {
				HideHud();
			}
		}
		else {
			brushManager.SetHasPaintedOnMagenta(false);
			gameWorldManager.SetAllAutoPaintsFlashing(false);
			brushManager.HideParticlesEffect();
			
            ShowHud();
		}

		// Resetting to -1 while the palette is visible makes the next painting frame start a fresh
		// stroke.
		if(locked && hudPalette.GetPaletteState () == PaletteState.Hide) {
			lastLockedTouchId = lockedTouchId;
		}
		else {		
			lastLockedTouchId = -1;
		}

		// The out-of-paint message shows only while the palette is idle.
		hudPalette.ShowNoMorePaintingsLeft(outOfPaint && hudPalette.GetPaletteState() == PaletteState.Idle, false);
    }
	
	void HideHudElement(string name)
	{
		if(hudManager.HasHudElement(name))
		{
			VD_HudElement hudElement = hudManager.GetHudElement(name);
			hudElement.Hide();
		}
	}
	
	void ShowHudElement(string name)
	{
		if(hudManager.HasHudElement(name))
		{
			VD_HudElement hudElement = hudManager.GetHudElement(name);
			hudElement.Show();
		}
	}
	
	void HideHud()
	{
	}
	
	void ShowHud()
	{
	}
}
