/*
 * Level-select button that toggles challenge mode, and switches it on by itself the first time it
 * appears after the unlock. It is removed from the HUD unless the profile has the unlock event or
 * IsLEscum is true. On that first appearance, Reset blocks the HUD, input and mouse. Update then
 * counts down a delay, activates challenge mode, restores the earlier focus on the next frame, and
 * releases the blocks once the challenge background is opaque. It records an event so later Resets
 * skip this sequence. A magenta overlay and an animated child show the button's state.
 */
using UnityEngine;

public class VD_HudButtonChallengeMode : VD_HudButton
{
	private VD_MenuManager menuManager;
	private VD_ProfileManager profileManager;
	private VD_GameWorldManager gameWorldManager;
	private VD_HudBackgroundTexture challengeBackground;
	private bool autoChangeToChallengeMode;
	private float currentTimeToSkip;
	/// <summary>
	/// Seconds the countdown must cover before challenge mode is switched on automatically.
	/// </summary>
	private float timeToSkipBeforeAutoActivate = 2.0f;
	private GameObject mMagentaDark;
	private VD_HudButtonChallengeAnimations mChallengeAnimations;
	private bool isFocused;
	private bool hasToDoSetFocus;
	private string focusBeforeStartAnimation;
	
    float mCurrentFrame;                                    // The frame that the animation is currently on.
	/// <summary>
	/// Frames whose deltaTime is at least this value are not counted toward the countdown.
	/// </summary>
	float mTimeToWait;
    /// <summary>
    /// After more than this many uncounted frames, the limit above grows by 0.1 seconds.
    /// </summary>
    float mFramesToChangeTime = 20f;   
	
	public override void Initialize()
	{
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		challengeBackground = GameObject.Find("Challenge-Background").GetComponent(typeof(VD_HudBackgroundTexture)) as VD_HudBackgroundTexture;
		autoChangeToChallengeMode = false;
		mChallengeAnimations = transform.FindChild("AnimatedSelectLevelButton").GetComponent<VD_HudButtonChallengeAnimations>();
		mMagentaDark = transform.FindChild("Button_MagentaDark").gameObject;
		mMagentaDark.renderer.enabled = false;
		mChallengeAnimations.DisableAnimation();
		isFocused = false;
		hasToDoSetFocus = false;
		base.Initialize();
	}
	
	/// <summary>
	/// Returns the alpha of the challenge background's material color, or 1 when no background was
	/// found.
	/// </summary>
	public float GetCurrentChallengeModeAlpha()
	{
		float aValue = 1.0f;
		if(challengeBackground != null)
		{
			aValue = challengeBackground.renderer.material.GetColor("_Color").a;
		}		
		return aValue;
	}
	
	public override void Reset()
	{
		base.Reset();
		isFocused = false;
		currentTimeToSkip = timeToSkipBeforeAutoActivate;
		// The background is snapped straight to the current challenge state rather than faded.
		ForceChallengeModeActivation();
		if(!profileManager.EventHappened(GameEvent.UnlockedChallengeMode) && !profileManager.IsLEscum())
		{			
			hudManager.RemoveHudElement(name);
			challengeBackground.ForceHide();
		}
		else
		{
			// Auto-activation starts only when the button is already in the HUD and the game world
			// manager has no record of the animation being done.
			autoChangeToChallengeMode = isAddedToHudManager && !gameWorldManager.EventHappened(GameEvent.AutoActivateChallengeModeAnimationDone);
			if (autoChangeToChallengeMode)
			{
				hudManager.SetHudBlocked(true);
				inputManager.SetInputEnabled(false);
				gameWorldManager.SetMouseVisible(false);
			}
			mChallengeAnimations.ChangeAnimation("ChallengeNormal");
		}
		mTimeToWait = 0.1f;
		mCurrentFrame = 0f;
	}
	
	public override void OnAddedToHudManager()
	{		
		mChallengeAnimations.ChangeAnimation("ChallengeNormal");
		mMagentaDark.renderer.enabled = true;
	}
	
	public override void OnRemovedFromHudManager()
	{
		mMagentaDark.renderer.enabled = false;
		mChallengeAnimations.DisableAnimation();
	}

	public override void OnFocus()
	{
		base.OnFocus();
		SetChallengeAnimation(true);
		isFocused = true;
	}
	
	public override void OnUnfocus()
	{
		base.OnUnfocus();
		SetChallengeAnimation(false);
		isFocused = false;
	}
	
	/// <summary>
	/// The magenta overlay is hidden while challenge mode is on and shown while it is off.
	/// </summary>
	private void SetChallengeAnimation(bool touched)
	{
		if(touched)
		{
			if (gameWorldManager.IsChallengeModeActivated())
			{
				mMagentaDark.renderer.enabled = false;
			}
			else
			{
				mMagentaDark.renderer.enabled = true;
			}
		}
		else
		{
			if (gameWorldManager.IsChallengeModeActivated())
			{
				mMagentaDark.renderer.enabled = false;
			}
			else
			{
				mMagentaDark.renderer.enabled = true;
			}
		}
	}
	
	public override void SetSelected(bool selected)
	{
		isSelected = selected;
		if (isSelected)
		{
			mChallengeAnimations.ChangeAnimation("ChallengeTouched");
		}
		else
		{
			mChallengeAnimations.ChangeAnimation("ChallengeNormal");
		}	
	}
	
	public void UpdateChallengeModeActivation()
	{
		SetChallengeAnimation(isFocused);
		if(gameWorldManager.IsChallengeModeActivated())
		{
			challengeBackground.Show();
		}
		else
		{
			challengeBackground.Hide();
		}
	}
	
	/// <summary>
	/// Does the same as UpdateChallengeModeActivation, then forces the background to its final
	/// shown or hidden state.
	/// </summary>
	public void ForceChallengeModeActivation()
	{
		UpdateChallengeModeActivation();
		if(gameWorldManager.IsChallengeModeActivated())
		{
			challengeBackground.ForceShow();
		}
		else
		{
			challengeBackground.ForceHide();
		}
	}

	public override void ApplyHudElementEffects()
	{
		if(isElementPressDown())
		{
			PlaySound();
		}
		if(isElementPressUpAndFingerReleased())
		{
			// A completed press flips challenge mode, updates the visuals and asks the menu
			// manager to refresh the challenge levels.
			gameWorldManager.SetChallengeModeActivated(!gameWorldManager.IsChallengeModeActivated());
			UpdateChallengeModeActivation();
			menuManager.ActivateUpdateChallengeModeLevels();
		}
	}
	
	public override void Update()
	{		
		base.Update();
		
		if(isAddedToHudManager)
		{
			// Runs on the frame after the automatic activation and puts focus back on the element
			// that had it just before.
			if(autoChangeToChallengeMode && hasToDoSetFocus)
			{
				hasToDoSetFocus = false;
				hudManager.SetFocus(focusBeforeStartAnimation);
			}
			if(autoChangeToChallengeMode && currentTimeToSkip <= 0.0f && !gameWorldManager.IsChallengeModeActivated())
			{
				PlaySound();
				focusBeforeStartAnimation = hudManager.GetFocusElement().name;
				gameWorldManager.SetChallengeModeActivated(true);
				UpdateChallengeModeActivation();
				menuManager.ActivateUpdateChallengeModeLevels();
				hasToDoSetFocus = true;
			}
			// Example: with deltaTime 0.15 and a limit of 0.1, frames are not counted. After 21
			// such frames the limit becomes 0.2, and from then on each 0.15 frame is subtracted.
			// This lets the two-second delay adapt to a steadily slow frame rate.
			if(currentTimeToSkip > 0.0f)
			{
				if (Time.deltaTime < mTimeToWait)
				{
					currentTimeToSkip -= Time.deltaTime;
				}
				else
				{
					mCurrentFrame++;
					if (mCurrentFrame  > mFramesToChangeTime)
					{
						mTimeToWait = mTimeToWait + 0.1f;
						mCurrentFrame =0;
					}
				}
				
			}
			// The mouse is hidden again every frame while the automatic sequence runs.
			if(autoChangeToChallengeMode)
			{
				gameWorldManager.SetMouseVisible(false);
			}
			// The sequence ends only once challenge mode is on and the background has fully faded
			// in. Then the event is recorded and the HUD, input and mouse are released.
			if (autoChangeToChallengeMode && gameWorldManager.IsChallengeModeActivated() && challengeBackground.IsOpaque())
			{
				autoChangeToChallengeMode = false;
				gameWorldManager.SetGameEventHappened(GameEvent.AutoActivateChallengeModeAnimationDone);
				hudManager.SetHudBlocked(false);
				inputManager.SetInputEnabled(true);
				gameWorldManager.SetMouseVisible(true);
			}
			
		}
	}	
}
