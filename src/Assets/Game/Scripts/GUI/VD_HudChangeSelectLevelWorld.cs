/*
 * Menu arrow that moves the level-selection background left, right or back to centre when
 * released. During keyboard navigation, selecting it, or trying to move focus further in its own
 * direction, fires a click. Side moves only start while the background's current move direction is
 * ToCenter, so a move already under way is not restarted.
 */
using UnityEngine;

public class VD_HudChangeSelectLevelWorld : VD_HudMenuButton {
	
	public VD_HudMenuBackgroundController menuBackgroundController;
	public BackgroundMoveDirection moveDirection;
	public bool force;
	private VD_GameWorldManager gameWorldManager;
	
	public int levelNumber;
	
	public override void Initialize() {
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		base.Initialize();
	}
	
	public override void SetSelected(bool selected) {
		base.SetSelected(selected);
		if(selected) {
			// Fires only on a keyboard press whose last direction matches this button's side, e.g.
			// a ToLeftLevel button reached by pressing Left.
			if(hudManager.GetKeyboardPressed(true)) {
				if(moveDirection == BackgroundMoveDirection.ToLeftLevel && hudManager.GetLastDirectionMove() == THudDirections.Left) {
					DoClick(2);
				}
				if(moveDirection == BackgroundMoveDirection.ToRightLevel && hudManager.GetLastDirectionMove() == THudDirections.Right) {
					DoClick(2);
				}
			}
		}
	}
	
	/// <summary>
	/// Same check as SetSelected, for when this button already has focus and the player presses
	/// again in its direction.
	/// </summary>
	public override void OnTryToMoveFocus() {
		base.OnTryToMoveFocus();
		if(isSelected) {
			if(hudManager.GetKeyboardPressed(true)) {
				if(moveDirection == BackgroundMoveDirection.ToLeftLevel && hudManager.GetLastDirectionMove() == THudDirections.Left) {
					DoClick(2);
				}
				if(moveDirection == BackgroundMoveDirection.ToRightLevel && hudManager.GetLastDirectionMove() == THudDirections.Right) {
					DoClick(2);
				}
			}
		}
	}
	
	/// <summary>
	/// The base effects are not called here, so releasing the button only moves the background.
	/// </summary>
	public override void ApplyHudElementEffects() {
		if(isElementPressUpAndFingerReleased()) {
			switch(moveDirection) {
				case BackgroundMoveDirection.ToCenter:
					// Returning to centre uses a time computed by the controller; the side moves
					// use its default transition time.
					menuBackgroundController.MoveToCenter(force,TransitionInfo.Complete,menuBackgroundController.CalculateTransitionTimeToReturnToCenter());
					break;
				case BackgroundMoveDirection.ToLeftLevel:
					if(menuBackgroundController.GetBackgroundMoveDirection() == BackgroundMoveDirection.ToCenter) {
						menuBackgroundController.MoveToLeft(force,menuBackgroundController.defaultTransitionTime);
					}
					break;
				case BackgroundMoveDirection.ToRightLevel:
					if(menuBackgroundController.GetBackgroundMoveDirection() == BackgroundMoveDirection.ToCenter) {
						menuBackgroundController.MoveToRight(force,menuBackgroundController.defaultTransitionTime);
					}
					break;
				default:
					break;
			}
		}
	}
	
	private bool AllLockedWorld() {
		if(gameWorldManager.isDemo) {
			if(levelNumber>500) {
				for(int i=0; i<gameWorldManager.demoLevels.Length; i++) {
					int thisLevel = gameWorldManager.demoLevels[i] / 100;
					if(thisLevel == 5) {
						return false;
					}
				}
			}
			else if(levelNumber>400) {
				for(int i=0; i<gameWorldManager.demoLevels.Length; i++) {
					int thisLevel = gameWorldManager.demoLevels[i] / 100;
					if(thisLevel == 4) {
						return false;
					}
				}
			}
			else if(levelNumber>300) {
				for(int i=0; i<gameWorldManager.demoLevels.Length; i++) {
					int thisLevel = gameWorldManager.demoLevels[i] / 100;
					if(thisLevel == 3) {
						return false;
					}
				}
			}
			else if(levelNumber>200) {
				for(int i=0; i<gameWorldManager.demoLevels.Length; i++) {
					int thisLevel = gameWorldManager.demoLevels[i] / 100;
					if(thisLevel == 2) {
						return false;
					}
				}
			}
			else if(levelNumber>100) {
				for(int i=0; i<gameWorldManager.demoLevels.Length; i++) {
					int thisLevel = gameWorldManager.demoLevels[i] / 100;
					if(thisLevel == 1) {
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}
}
