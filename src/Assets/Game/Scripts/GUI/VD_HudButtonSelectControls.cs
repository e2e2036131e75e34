/*
 * Implements one toggle in a group of control-scheme buttons. Each toggle owns a HudMode and, when
 * activated, makes that mode current on the hud manager. A child sprite drawn over the button is
 * white while its mode is current and tinted by colorMultiplierWhenNotSelected otherwise. The
 * sprite stays hidden from Initialize until the button is added to the hud manager, and it follows
 * Show and Hide. After a mode change, both sibling toggles are re-synchronised through SetTouched.
 */
using UnityEngine;

public class VD_HudButtonSelectControls : VD_HudButton {

	public HudMode hudMode;
	public VD_HudButtonSelectControls accelerometerToggle;
	public VD_HudButtonSelectControls twoFingersToggle;
	
	private VD_GraphicsSprite spriteOverButton;
	
	public Color colorMultiplierWhenNotSelected = new Color(0.5f,0.5f,0.5f,1);
	
	public override void Initialize() {
		// Toggles left unassigned in the inspector are found by scene object name, so those
		// objects must exist when Initialize runs.
		if(accelerometerToggle == null) {
			accelerometerToggle = GameObject.Find("ControlsButtonAccelerometer").GetComponent(typeof(VD_HudButtonSelectControls)) as VD_HudButtonSelectControls;
		}
		if(twoFingersToggle == null) {
			twoFingersToggle = GameObject.Find("ControlsButtonTwoFingers").GetComponent(typeof(VD_HudButtonSelectControls)) as VD_HudButtonSelectControls;
		}
		spriteOverButton = GetComponentInChildren<VD_GraphicsSprite>();
		spriteOverButton.Initialize();
		// Hidden until OnAddedToHudManager, which shows it and picks its colour from the current
		// mode.
		spriteOverButton.renderer.enabled = false;
		base.Initialize();
	}
	
	public override void OnAddedToHudManager() {
		base.OnAddedToHudManager();
		spriteOverButton.renderer.enabled = true;
		spriteOverButton.SetAnimation("Idle");
		if(hudManager.GetHudMode() == hudMode) {
			spriteOverButton.SetColor(Color.white);
		}
		else {
			spriteOverButton.SetColor(colorMultiplierWhenNotSelected);
		}
		spriteOverButton.pauseSpriteOnPause = false;
		SetTouched(hudManager.GetHudMode() == hudMode);
	}
	
	public override void OnRemovedFromHudManager() {
		base.OnRemovedFromHudManager();
		spriteOverButton.renderer.enabled = false;
	}
	
	/// <summary>
	/// The colour changes only on a real transition, judged by isTouched before base.SetTouched
	/// updates it, so the base call has to stay last.
	/// </summary>
	public override void SetTouched(bool touched) {
		if(touched) {
			if(!isTouched) {
				spriteOverButton.SetColor(Color.white);
			}
		}
		else {
			if(isTouched) {
				spriteOverButton.SetColor(colorMultiplierWhenNotSelected);
			}
		}
		base.SetTouched(touched);
	}
	
	/// <summary>
	/// Activating the toggle whose mode is already current does nothing, so the selected toggle
	/// cannot be switched off. Both toggles are updated, this one included, so each ends up touched
	/// exactly when its own mode is current.
	/// </summary>
	public override void ApplyHudElementEffects() {
		if(isElementActivated()) {
			if(hudManager.GetHudMode() != hudMode) {
				hudManager.SetHudMode(hudMode);
				accelerometerToggle.SetTouched(hudManager.GetHudMode() == accelerometerToggle.hudMode);
				twoFingersToggle.SetTouched(hudManager.GetHudMode() == twoFingersToggle.hudMode);	
			}
		}
		
		if(isElementPressDown()) {
			PlaySound();
		}
	}
	
	public override void Hide() {
		spriteOverButton.renderer.enabled = false;
		base.Hide();
	}
	
	public override void ForceHide() {
		spriteOverButton.renderer.enabled = false;
		base.ForceHide();
	}
	
	public override void Show() {
		spriteOverButton.renderer.enabled = true;
		base.Show();
	}
}
