/*
 * Drives a control tutorial through three phases kept in hasBeenActivated and hasBeenDisactivated:
 * not yet reached, active, and finished. Each phase change, enable change or pause exit goes
 * through SetupTutorial, which toggles the optional BoxStatic physics child and calls one of the
 * virtual Setup hooks that subclasses fill in. UpdateLogic then does the per-frame work the
 * subclasses share: a delayed focus spark, fading the tutorial sprites in or out, and pinning the
 * keyboard sprites beside the Born sprite. Reset must be followed by LateReset so that the
 * defaultEnabled choice is applied.
 */
using UnityEngine;

public class VD_LogicTutorialControls : VD_LogicBornTrigger {

	/// <summary>
	/// Seconds the delayed focus spark waits after a hook sets activateDealyedFocusPoint; at zero
	/// or below, the timer block never runs and the spark is never shown.
	/// </summary>
	public float timeUntilShowFocusPoint = 0.5f;
	public bool defaultEnabled = true;
	/// <summary>
	/// Z depth given to the Sprite and Jump children in Initialize.
	/// </summary>
	public float zPosition = -10.0f;
	/// <summary>
	/// Alpha units per second for the sprite fades; at 1.0 a full fade takes one second.
	/// </summary>
	public float alphaTransitionSpeed = 1.0f;

	protected VD_HudManager hudManager;

	protected VD_HudFocusPointLightSpark hudFocusLightSpark;
	protected VD_GraphicsSprite accelerometerSprite;
	protected VD_GraphicsSprite accelerometerSpriteJump;
	protected VD_GraphicsSprite keyboardSpriteLeft;
	protected VD_GraphicsSprite keyboardSpriteRight;
	protected VD_HudSlider hudSlider;
	protected VD_HudJump hudJump;

	/// <summary>
	/// Phase flags: neither set is the not-yet-reached phase, only hasBeenActivated is the active
	/// phase, and hasBeenDisactivated is the finished phase; only the two OnUpdate overrides set
	/// them and only Reset clears them.
	/// </summary>
	protected bool hasBeenActivated;
	protected bool hasBeenDisactivated;
	protected bool isEnabled;

	protected bool activateDealyedFocusPoint;
	protected float currentTime;

	/// <summary>
	/// Fade value shared by all tutorial sprites; showSpriteAlpha and hideSpriteAlpha pick the
	/// direction, and showing wins if both are set.
	/// </summary>
	protected float currentAlpha;
	protected bool hideSpriteAlpha;
	protected bool showSpriteAlpha;

	private VD_Physics boxStatic;
	private VD_MenuManager menuManager;
	
	public override void Initialize() {
		// Managers and HUD pieces are found by type in the scene; Pause, the hooks and the spark
		// code use them without null checks.
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		hudFocusLightSpark = FindObjectOfType(typeof(VD_HudFocusPointLightSpark)) as VD_HudFocusPointLightSpark;
		hudSlider = FindObjectOfType(typeof(VD_HudSlider)) as VD_HudSlider;
		hudJump = FindObjectOfType(typeof(VD_HudJump)) as VD_HudJump;

		// Each child sprite is optional; a missing child leaves its field null, and the alpha and
		// positioning code skips it.
		if (transform.FindChild("SpriteLeft")) {
			keyboardSpriteLeft = transform.FindChild("SpriteLeft").GetComponent<VD_GraphicsSprite>();
		}

		if (transform.FindChild("SpriteRight")) {
			keyboardSpriteRight = transform.FindChild("SpriteRight").GetComponent<VD_GraphicsSprite>();
		}

		if (transform.FindChild("Sprite")) {
			accelerometerSprite = transform.FindChild("Sprite").GetComponent<VD_GraphicsSprite>();
			accelerometerSprite.transform.position = new Vector3(
					accelerometerSprite.transform.position.x,
					accelerometerSprite.transform.position.y,
					zPosition
			);
		}

		if (transform.FindChild("Jump")) {
			accelerometerSpriteJump = transform.FindChild("Jump").GetComponent<VD_GraphicsSprite>();
			accelerometerSpriteJump.transform.position = new Vector3(
					accelerometerSpriteJump.transform.position.x,
					accelerometerSpriteJump.transform.position.y,
					zPosition
			);
		}

		boxStatic = null;
		if (transform.FindChild("BoxStatic") != null) {
			boxStatic = transform.FindChild("BoxStatic").GetComponent<VD_Physics>();
		}

		base.Initialize();
	}

	public override void Reset() {
		hideSpriteAlpha = false;
		showSpriteAlpha = false;
		currentTime = 0;
		currentAlpha = 1.0f;
		activateDealyedFocusPoint = false;
		hasBeenActivated = false;
		hasBeenDisactivated = false;
		// Stored inverted so that LateReset's Enable or Disable sees a change and actually runs
		// its body; for example, with defaultEnabled true, isEnabled becomes false and Enable then
		// activates the logic and runs setup.
		isEnabled = !defaultEnabled;
		base.Reset();
	}

	public void LateReset() {
		if (defaultEnabled) {
			Enable();
		} else {
			Disable();
		}
	}

	public override void Pause () {
		base.Pause();
		hudFocusLightSpark.ForceHide();
	}

	public override void Unpause() {
		base.Unpause();
		// Setup is re-applied after a pause, except when the pause is the
		// confirm-back-to-main-menu state.
		if (menuManager.GetGameState() != GameState.PauseConfirmBackToMainMenu) {
			SetupTutorial();
		}
	}

	private void SetupTutorial() {
		// Cleared first so that only a hook that wants the delayed spark turns it back on.
		activateDealyedFocusPoint = false;
		// Phase dispatch: the BoxStatic body is enabled only before the tutorial is reached and
		// disabled in the other two phases.
		if (!hasBeenActivated && !hasBeenDisactivated) {
			if (boxStatic != null) {
				boxStatic.Enable();
			}

			SetupNotInitializedAccelerometer();
		} else if (hasBeenActivated && !hasBeenDisactivated) {
			if (boxStatic != null) {
				boxStatic.Disable();
			}

			SetupActiveAccelerometer();
		} else if (hasBeenDisactivated) {
			if (boxStatic != null) {
				boxStatic.Disable();
			}

			SetupDisactivatedAccelerometer();
		}
	}

	/// <summary>
	/// Hooks for SetupTutorial; of these, this class calls only the Accelerometer variants.
	/// </summary>
	protected virtual void SetupNotInitializedTwoFingers() { }
	protected virtual void SetupNotInitializedAccelerometer() { }
	protected virtual void SetupActiveTwoFingers() { }
	protected virtual void SetupActiveAccelerometer() { }
	protected virtual void SetupDisactivatedTwoFingers() { }
	protected virtual void SetupDisactivatedAccelerometer() { }

	/// <summary>
	/// Changes state to Activated and re-runs setup only on a false-to-true change; repeat calls do
	/// nothing.
	/// </summary>
	public void Enable() {
		if (!isEnabled) {
			ChangeState(LogicState.Activated);
			SetupTutorial();
		}
		isEnabled = true;
	}

	/// <summary>
	/// Re-runs setup only on a true-to-false change; the phase flags are left as they are, so setup
	/// follows the current phase.
	/// </summary>
	public void Disable() {
		if (isEnabled) {
			SetupTutorial();
		}
		isEnabled = false;
	}

	public bool HasBeenActivated() {
		return hasBeenActivated;
	}

	public bool HasBeenDisActivated() {
		return hasBeenDisactivated;
	}

	/// <summary>
	/// While enabled, the first activated update moves the tutorial into the active phase; later
	/// calls leave the flags alone.
	/// </summary>
	public override void OnUpdateActivated() {
		base.OnUpdateActivated();

		if (isEnabled) {
			if (!hasBeenActivated && !hasBeenDisactivated) {
				hasBeenActivated = true;
				SetupTutorial();
			}
		}
	}
	/// <summary>
	/// While enabled, moves the active phase to finished once; it is ignored if the tutorial was
	/// never activated.
	/// </summary>
	public override void OnUpdateDisactivated() {
		base.OnUpdateDisactivated();

		if (isEnabled) {
			if (hasBeenActivated && !hasBeenDisactivated) {
				hasBeenDisactivated = true;

				// All-zero parameters give both spark elements zero scale and no rotation before
				// the spark is force-hidden.
				VD_HudLightSparkElementParameters otherParameters;
				otherParameters.rotationSpeed = 0.0f;
				otherParameters.baseScale = 0.0f;
				otherParameters.scalingTransitionSpeedShow = 0.0f;
				otherParameters.scalingTransitionSpeedHide = 0.0f;
				otherParameters.autoScalingSpeed = 0.0f;
				otherParameters.autoScalingAmount = 0.0f;

				VD_HudLightSparkElementParameters mainParameters;
				mainParameters.rotationSpeed = 0.0f;
				mainParameters.baseScale = 0.0f;
				mainParameters.scalingTransitionSpeedShow = 0.0f;
				mainParameters.scalingTransitionSpeedHide = 0.0f;
				mainParameters.autoScalingSpeed = 0.0f;
				mainParameters.autoScalingAmount = 0.0f;

				hudFocusLightSpark.SetFocusPoint (
					CalculateFocusPosition(), 
					0.05f,
					HudAlignment.BottomLeft,
					otherParameters,
					mainParameters
				);
				hudFocusLightSpark.ForceHide();
				
				SetupTutorial();
			}
		}
	}
	
	protected void ShowLightSpark() {
		// The outer element is 10% larger than the main one, 200 * 1.1 = 220, and it rotates at 35
		// while the main element stays still.
		float mainSize = 200.0f;
		
		VD_HudLightSparkElementParameters otherParameters;
		otherParameters.rotationSpeed = 35.0f;
		otherParameters.baseScale = (mainSize * 1.1f);
		otherParameters.scalingTransitionSpeedShow = 500.0f;
		otherParameters.scalingTransitionSpeedHide = 500.0f;
		otherParameters.autoScalingSpeed = 40.0f;
		otherParameters.autoScalingAmount = (0.1f);
		
		VD_HudLightSparkElementParameters mainParameters;
		mainParameters.rotationSpeed = 0.0f;
		mainParameters.baseScale = (mainSize);
		mainParameters.scalingTransitionSpeedShow = 500.0f;
		mainParameters.scalingTransitionSpeedHide = 500.0f;
		mainParameters.autoScalingSpeed = 2.5f;
		mainParameters.autoScalingAmount = (0.15f);
		
		hudFocusLightSpark.SetFocusPoint (
			CalculateFocusPosition(), 
			0.05f,
			HudAlignment.BottomLeft,
			otherParameters,
			mainParameters
			);
		// Force-hiding first makes Show start its transition from hidden.
		hudFocusLightSpark.ForceHide();
		hudFocusLightSpark.Show();
	}

	/// <summary>
	/// Position handed to the spark with bottom-left alignment; the base returns the origin.
	/// </summary>
	protected virtual Vector2 CalculateFocusPosition() {
		return Vector2.zero;
	}

	protected void SetCurrentSpriteAlpha(float alpha) {
		// The tint is white, so only the alpha changes each sprite's look.
		if (accelerometerSprite) {
			accelerometerSprite.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
		}
		if (accelerometerSpriteJump) {
			accelerometerSpriteJump.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
		}
		if (keyboardSpriteLeft) {
			keyboardSpriteLeft.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
		}
		if (keyboardSpriteRight) {
			keyboardSpriteRight.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
		}
	}

	public override void UpdateLogic() {
		base.UpdateLogic();

		// Focus Point
		if (activateDealyedFocusPoint && (currentTime < timeUntilShowFocusPoint)) {
			currentTime += Time.deltaTime;
			if (currentTime >= timeUntilShowFocusPoint) {
				activateDealyedFocusPoint = false;
				currentTime = 0.0f;
				ShowLightSpark();
			}
		}

		// Sprites alpha
		if (showSpriteAlpha && currentAlpha != 1.0f) {
			currentAlpha += Time.deltaTime * alphaTransitionSpeed;
			if (currentAlpha > 1.0f) {
				currentAlpha = 1.0f;
				showSpriteAlpha = false;
			}

			SetCurrentSpriteAlpha(currentAlpha);
		} else if (hideSpriteAlpha && currentAlpha != 0.0f) {
			currentAlpha -= Time.deltaTime * alphaTransitionSpeed;
			if (currentAlpha < 0.0f) {
				currentAlpha = 0.0f;
				// Once a fade-out reaches 0, every present sprite is disabled, not just made
				// transparent.
				hideSpriteAlpha = false;

				if (accelerometerSprite) {
					accelerometerSprite.Disable();
				}
				if (accelerometerSpriteJump) {
					accelerometerSpriteJump.Disable();
				}
				if (keyboardSpriteLeft) {
					keyboardSpriteLeft.Disable();
				}
				if (keyboardSpriteRight) {
					keyboardSpriteRight.Disable();
				}
			}

			SetCurrentSpriteAlpha(currentAlpha);
		}

		// Keyboard sprites are repositioned every frame 40 units to either side of and 10 below
		// the Born sprite, at a fixed z of -7.3.
		if (keyboardSpriteLeft) {
			Vector3 initialPosition = gameWorldManager.GetBorn().GetSpritePosition();
			initialPosition.x -= 40.0f;
			initialPosition.y -= 10.0f;
			initialPosition.z = -7.3f;

			keyboardSpriteLeft.transform.position = initialPosition;
		}

		if (keyboardSpriteRight) {
			Vector3 initialPosition = gameWorldManager.GetBorn().GetSpritePosition();
			initialPosition.x += 40.0f;
			initialPosition.y -= 10.0f;
			initialPosition.z = -7.3f;
			
			keyboardSpriteRight.transform.position = initialPosition;
		}

		// Subclass animation hook, run after the fading and positioning.
		UpdateSprites();
	}

	protected virtual void UpdateSprites() {}
}
