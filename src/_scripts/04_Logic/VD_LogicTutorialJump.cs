/*
 * Jump tutorial: blocks jumping on the Born until the tutorial is reached, then allows it, fades
 * in the Sprite and Jump children and cycles Sprite through the JumpTutorialA, B and C animations.
 * When the tutorial finishes, the sprites fade out, or are disabled at once if they never became
 * visible. The Sprite and Jump children must exist, because these overrides use them without null
 * checks.
 */
using UnityEngine;

public class VD_LogicTutorialJump : VD_LogicTutorialControls {

	public float timeBetweenAnimations = 2.0f;

	private float currentTimeSinceLastAnimationEnded = 0.0f;
	private string currentAnimation;

	protected override void SetupNotInitializedTwoFingers() {
		gameWorldManager.GetBorn().SetAllowJump(false);
		accelerometerSprite.Disable();
		accelerometerSpriteJump.Disable();
	}

	protected override void SetupNotInitializedAccelerometer() {
		gameWorldManager.GetBorn().SetAllowJump(false);
		accelerometerSprite.Disable();
		accelerometerSpriteJump.Disable();
	}

	protected override void SetupActiveTwoFingers () {
		gameWorldManager.GetBorn().SetAllowJump(true);
		accelerometerSprite.Disable();
		accelerometerSpriteJump.Disable();
		hudFocusLightSpark.ForceHide();
		// Arms the base class's delayed focus spark.
		activateDealyedFocusPoint = true;

	}

	protected override void SetupActiveAccelerometer() {
		gameWorldManager.GetBorn().SetAllowJump(true);
		accelerometerSprite.Enable();
		accelerometerSprite.SetAnimation("JumpTutorialA");
		// Shows JumpTutorialA at its last frame; currentAnimation is set to match so that the
		// cycle continues with B.
		accelerometerSprite.SetLastFrame();
		accelerometerSpriteJump.Enable();
		accelerometerSpriteJump.SetAnimation("JumpTutorial");

		currentAnimation = "JumpTutorialA";
		currentTimeSinceLastAnimationEnded = 0.0f;

		hudFocusLightSpark.ForceHide();
		// The fade-in starts from transparent, and the base UpdateLogic raises the alpha.
		currentAlpha = 0.0f;
		showSpriteAlpha = true;
	}

	protected override void SetupDisactivatedTwoFingers() {
		gameWorldManager.GetBorn().SetAllowJump(true);
		currentAlpha = 0.0f;
		accelerometerSprite.Disable();
		accelerometerSpriteJump.Disable();

		hudFocusLightSpark.Hide();

		hudJump.ForceShow();
	}

	protected override void SetupDisactivatedAccelerometer() {
		gameWorldManager.GetBorn().SetAllowJump(true);
		// Alpha 0 means nothing is visible, so the sprites are disabled now; otherwise the base
		// fades them out and disables them at 0.
		if (currentAlpha == 0.0f) {
			accelerometerSprite.Disable();
			accelerometerSpriteJump.Disable();
		} else {
			hideSpriteAlpha = true;
		}
		hudFocusLightSpark.ForceHide();
	}

	protected override Vector2 CalculateFocusPosition() {
		return Vector2.zero;
	}

	public override void Pause() {
		base.Pause();
		accelerometerSprite.Pause();
		accelerometerSpriteJump.Pause();
	}

	public override void Unpause() {
		base.Unpause();
		accelerometerSprite.Unpause();
		accelerometerSpriteJump.Unpause();
	}

	protected override void UpdateSprites() {
		// The wait counter advances only while the current animation is done. After
		// timeBetweenAnimations seconds of that (2 by default), the next animation in A to B to C
		// to A starts and the counter resets. An unknown name changes nothing, but the counter
		// still resets.
		if (accelerometerSprite.IsEnabled()) {
			if (accelerometerSprite.IsAnimationDone()) {
				currentTimeSinceLastAnimationEnded += Time.deltaTime;
			}

			if (accelerometerSprite.IsAnimationDone() && currentTimeSinceLastAnimationEnded >= timeBetweenAnimations) {
				if (currentAnimation.CompareTo("JumpTutorialA") == 0) {
					accelerometerSprite.SetAnimation("JumpTutorialB");
					currentAnimation = accelerometerSprite.GetCurrentAnimation();
				}
				else if (currentAnimation.CompareTo("JumpTutorialB") == 0) {
					accelerometerSprite.SetAnimation("JumpTutorialC");
					currentAnimation = accelerometerSprite.GetCurrentAnimation();
				}
				else if (currentAnimation.CompareTo("JumpTutorialC") == 0) {
					accelerometerSprite.SetAnimation("JumpTutorialA");
					currentAnimation = accelerometerSprite.GetCurrentAnimation();
				}
				currentTimeSinceLastAnimationEnded = 0.0f;
			} 
		}
	}
}
