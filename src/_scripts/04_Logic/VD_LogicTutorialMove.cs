/*
 * Move tutorial: blocks movement on the Born until the tutorial is reached, then allows it and
 * fades in the SpriteLeft and SpriteRight children, each alternating between an A and a B
 * animation. When the tutorial finishes, the sprites fade out, or are disabled at once if still
 * transparent. Both keyboard sprites must exist, as these overrides use them without null checks.
 */
using UnityEngine;

public class VD_LogicTutorialMove : VD_LogicTutorialControls {

	public float timeBetweenAnimations = 1.0f;

	private float currentTimeSinceLastAnimationEnded = 0.0f;

	private string currentAnimationLeft;
	private string currentAnimationRight;

	protected override void SetupNotInitializedAccelerometer() {
		gameWorldManager.GetBorn().SetAllowMove(false);
		keyboardSpriteLeft.Disable();
		keyboardSpriteRight.Disable();
	}

	protected override void SetupActiveAccelerometer() {
		gameWorldManager.GetBorn().SetAllowMove(true);
		keyboardSpriteLeft.Enable();
		currentTimeSinceLastAnimationEnded = 0.0f;
		keyboardSpriteLeft.SetAnimation("MoveTutorialLeftA");
		keyboardSpriteLeft.SetLastFrame();
		currentAnimationLeft = keyboardSpriteLeft.GetCurrentAnimation();

		keyboardSpriteRight.Enable();
		keyboardSpriteRight.SetAnimation("MoveTutorialRightA");
		keyboardSpriteRight.SetLastFrame();
		currentAnimationRight = keyboardSpriteRight.GetCurrentAnimation();
		
		hudFocusLightSpark.ForceHide();
		currentAlpha = 0.0f;
		// Applied immediately so the just-enabled sprites are transparent before the base fade
		// first runs.
		SetCurrentSpriteAlpha(0.0f);
		showSpriteAlpha = true;
	}

	protected override void SetupDisactivatedAccelerometer() {
		gameWorldManager.GetBorn().SetAllowMove(true);
		// Alpha 0 means nothing is visible, so the sprites are disabled now; otherwise the base
		// fades them out and disables them at 0.
		if (currentAlpha == 0.0f) {
			keyboardSpriteLeft.Disable();
			keyboardSpriteRight.Disable();
		} else {
			hideSpriteAlpha = true;
		}

		hudFocusLightSpark.ForceHide();
	}

	public override void Pause() {
		base.Pause();
		keyboardSpriteLeft.Pause();
		keyboardSpriteRight.Pause();
	}

	public override void Unpause() {
		base.Unpause();
		keyboardSpriteLeft.Unpause();
		keyboardSpriteRight.Unpause();
	}

	protected override void UpdateSprites() {
		// Only the left sprite drives the timer. Once it has been done for timeBetweenAnimations
		// seconds (1 by default), both sprites switch between A and B together, and any name other
		// than A switches back to A.
		if (keyboardSpriteLeft.IsEnabled()) {
			if (keyboardSpriteLeft.IsAnimationDone()) {
				currentTimeSinceLastAnimationEnded += Time.deltaTime;
			}
			
			if (keyboardSpriteLeft.IsAnimationDone() && currentTimeSinceLastAnimationEnded >= timeBetweenAnimations) {
				if (currentAnimationLeft.CompareTo("MoveTutorialLeftA") == 0) {
					keyboardSpriteLeft.SetAnimation("MoveTutorialLeftB");
					currentAnimationLeft = keyboardSpriteLeft.GetCurrentAnimation();
				} else {
					keyboardSpriteLeft.SetAnimation("MoveTutorialLeftA");
					currentAnimationLeft = keyboardSpriteLeft.GetCurrentAnimation();
				}

				if (currentAnimationRight.CompareTo("MoveTutorialRightA") == 0) {
					keyboardSpriteRight.SetAnimation("MoveTutorialRightB");
					currentAnimationRight = keyboardSpriteRight.GetCurrentAnimation();
				} else {
					keyboardSpriteRight.SetAnimation("MoveTutorialRightA");
					currentAnimationRight = keyboardSpriteRight.GetCurrentAnimation();
				}


				currentTimeSinceLastAnimationEnded = 0.0f;
			} 
		}
	}

}
