/*
 * A level-select menu button shows a level as locked, playable or cleared, using profile progress,
 * demo restrictions and challenge mode. When pressed and released, it fades to a black loading
 * screen and loads levelName. Initialize caches the managers and two optional child objects. Each
 * time the button joins the HUD, SetLevelState picks its mesh, touchability and overlay animation,
 * and it may start an input-blocking clear or unlock sequence. SetTouched, SetSelected and OnFocus
 * react to the player. Update drives the sequence timers through shared flags and must give input,
 * HUD and cursor back when a sequence ends.
 */
using UnityEngine;

public class VD_HudButtonLoadLevel : VD_HudButtonWithText {

	public string levelName;
	public bool toStoryTelling;
	public string storyTellingTextPackID;
	public string levelAfterStoryTelling;
	/// <summary>
	/// Compared with the profile's selected level to decide whether the button is unlocked.
	/// AllLockedWorld and GetSelectLevelWorld group it by hundreds, so 412 falls into the "&gt;
	/// 400" branch.
	/// </summary>
	public int levelNumber;
	/// <summary>
	/// Seconds Update waits after a finished clear animation before switching to the world-five
	/// select state, when the all-but-last challenge event has happened.
	/// </summary>
	public float timeToWaitBetweenAnimationsChangeWorld5 = 3f;
	
	private VD_HudLoading hudLoading;
	private VD_MenuManager menuManager;
	private VD_GameWorldManager gameWorldManager;
	private VD_ProfileManager profileManager;
	/// <summary>
	/// Looked up only when AnimatedButtonMap is true and null otherwise, which is why every use is
	/// guarded by a null check.
	/// </summary>
	private VD_HudButtonLoadLevelAnimations mAnimatedButton;
    public bool AnimatedButtonMap = false;

	public float rotationSpeedForParticles = 1f;
	public float rotationVariation = 0.2f;
	
	public Mesh touchedMeshNormalMode;
	public Mesh normalMeshNormalMode;
	
	public Mesh touchedMeshChallengeMode;
	public Mesh normalMeshChallengeMode;
	
	public Mesh unclearedMesh;
	
	public Font NormalFontStandard;
	
	/// <summary>
	/// Every branch of SetLevelState sets this to unclearedMesh before it is applied to the mesh
	/// filter.
	/// </summary>
	protected Mesh nonTouchedMesh;
	
	/// <summary>
	/// Set on release; Update waits until the loading overlay is opaque before loading the level.
	/// </summary>
	private bool hasBeenActivated;
	
	public bool changeSongAfterStoryTelling;
	
	public bool changeTextColorWhenPressed;

	/// <summary>
	/// Raised after a clear animation when the all-but-last challenge event has happened; Update
	/// then counts currentTimeBetweenAnimations up to timeToWaitBetweenAnimationsChangeWorld5.
	/// </summary>
	private bool doChangeToWorldFiveSelect;
	/// <summary>
	/// True while a clear-level sequence is pending or playing; SetTouched and SetSelected ignore
	/// all calls while it is set.
	/// </summary>
	private bool doClearLevelAnimation;
	/// <summary>
	/// Separates the waiting phase (false) from the playing phase (true) of the clear sequence.
	/// </summary>
	private bool clearLevelAnimationStarted;
	/// <summary>
	/// One timer shared by the unlock delay and the world-five delay, reset to 0 whenever either
	/// one starts.
	/// </summary>
	private float currentTimeBetweenAnimations;
	private float currentTimeBeforeClearAnimation;
	/// <summary>
	/// Lets Update restore the draw order after the ClearLevel animation has lowered zOrder by 0.1.
	/// </summary>
	private float initialZOrder;
	
	private GameObject mMagentaDark = null;
	
	/// <summary>
	/// Delay before the ClearLevel animation starts; the unlock sequence reuses it as its delay
	/// too.
	/// </summary>
	public float timeBeforeClearAnimation = 0.6f;

    private bool doUnlockAnimation;

	public override void Initialize ()
	{
		// Requires a scene object named HudLoading, because the result of GameObject.Find is
		// dereferenced directly.
		hudLoading = ( GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading);
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
        initialZOrder = zOrder;

        if (AnimatedButtonMap)
        {
            // With AnimatedButtonMap set, a child named AnimatedSelectLevelButton must exist.
            mAnimatedButton = transform.FindChild("AnimatedSelectLevelButton").GetComponent<VD_HudButtonLoadLevelAnimations>();
        }
        if(transform.FindChild("Button_MagentaDark"))
        {
            mMagentaDark = transform.FindChild("Button_MagentaDark").gameObject;
            // Starts hidden; SetLevelState decides whether the dark overlay shows.
            mMagentaDark.renderer.enabled = false;
        }

		base.Initialize ();
	}

	/// <summary>
	/// Takes focus only when the level is unlocked and touchable, and otherwise sends focus
	/// elsewhere. Level 508 in challenge mode, before the all-but-last event, bounces focus back
	/// the way it came. An unlocked but untouchable button is skipped in the last movement
	/// direction, unless AllLockedWorld is true; then focus jumps to the world-switch element. A
	/// locked level bounces focus back.
	/// </summary>
	public override void OnFocus ()
	{
		if(profileManager.GetSelectedProfileLevel() >= levelNumber && isTouchable)
		{
			if(levelNumber == 508 &&
               gameWorldManager.IsChallengeModeActivated() && 
               !gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast))
			{
				// A non-zero CompareTo means focus arrived from another element, so it can be
				// returned there.
				if(hudManager.GetLastFocus().CompareTo(name) != 0)
				{
					if(hudManager.GetKeyboardPressed(true)) 
					{
						// Keyboard navigation moves the focus back the opposite way; pointer focus
						// is restored directly.
						hudManager.MoveFocus(hudManager.GetInverseMovement());
					}
					else
					{
						hudManager.SetFocus(hudManager.GetLastFocus());
					}
				}
				else
				{
					// Here this button was itself the last focus, so restoring the last focus
					// would land on it again; ChallengeModeButton is used instead.
					hudManager.SetFocus("ChallengeModeButton");
				}
			}
			else
			{
				base.OnFocus ();
				SetSelected(true);
			}
		}
		else if(profileManager.GetSelectedProfileLevel() >= levelNumber)
		{
			if(!AllLockedWorld())
			{
				if(levelNumber == 508 &&
				   gameWorldManager.IsChallengeModeActivated() && 
				   !gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast))
				{
					hudManager.SetFocus(hudManager.GetLastFocus());
				}
				else
				{
					// Keeps moving in the same direction so navigation passes over this
					// untouchable button.
					hudManager.MoveFocus(hudManager.GetLastDirectionMove());
				}
			}
			else
			{
				hudManager.SetFocus(GetSelectLevelWorld(hudManager.GetInverseMovement()));
			}
		}
		else
		{
			if(hudManager.GetKeyboardPressed(true)) 
			{
				hudManager.MoveFocus(hudManager.GetInverseMovement());
			}
			else
			{
				hudManager.SetFocus(hudManager.GetLastFocus());
			}
		}
	}
	
	/// <summary>
	/// Non-demo builds always return false. In a demo it returns true when no demo level shares
	/// this button's hundreds group. For example, levelNumber 305 with demoLevels {101, 302} gives
	/// 302/100 == 3, so the result is false. Levels of 100 or less, or an empty demoLevels, return
	/// true.
	/// </summary>
	private bool AllLockedWorld()
	{
		if(!gameWorldManager.isDemo) return false;
		if(levelNumber > 500)
		{
			for(int i = 0; i < gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 5)
				{
					return false;
				}
			}
		}
		else if(levelNumber > 400)
		{
			for(int i = 0; i < gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 4)
				{
					return false;
				}
			}
		}
		else if(levelNumber > 300)
		{
			for(int i = 0; i < gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 3)
				{
					return false;
				}
			}
		}
		else if(levelNumber > 200)
		{
			for(int i = 0; i < gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 2)
				{
					return false;
				}
			}
		}
		else if(levelNumber > 100)
		{
			for(int i = 0; i < gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100 == 1)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Names the world-switch HUD element focus should jump to. For the 200s to 400s, Left prefers
	/// the element toward the next hundreds group and falls back to the other if hudManager lacks
	/// it. Other directions prefer the previous group. For example, 312 with Left gives
	/// "World03-World04Levels" when registered. Levels of 100 or less give an empty string.
	/// </summary>
	private string GetSelectLevelWorld(THudDirections lastDirection)
	{
		if(levelNumber > 500)
		{
			return "World05-World04Levels";
		}
		else if(levelNumber > 400)
		{
			if(lastDirection == THudDirections.Left)
			{
				if(hudManager.HasHudElement("World04-World05Levels"))
				{
					return "World04-World05Levels";
				}
				else
				{
					return "World04-World03Levels";
				}
			}
			else 
			{
				if(hudManager.HasHudElement("World04-World03Levels"))
				{
					return "World04-World03Levels";
				}
				else
				{
					return "World04-World05Levels";
				}
			}
		}
		else if(levelNumber > 300)
		{
			if(lastDirection == THudDirections.Left)
			{
				if(hudManager.HasHudElement("World03-World04Levels"))
				{
					return "World03-World04Levels";
				}
				else
				{
					return "World03-World02Levels";
				}
			}
			else
			{
				if(hudManager.HasHudElement("World03-World02Levels"))
				{
					return "World03-World02Levels";
				}
				else
				{
					return "World03-World04Levels";
				}
			}
		}
		else if(levelNumber > 200)
		{
			if(lastDirection == THudDirections.Left)
			{
				if(hudManager.HasHudElement("World02-World03Levels"))
				{
					return "World02-World03Levels";
				}
				else
				{
					return "World02-World01Levels";
				}
			}
			else
			{
				if(hudManager.HasHudElement("World02-World01Levels"))
				{
					return "World02-World01Levels";
				}
				else
				{
					return "World02-World03Levels";
				}
			}
		}
		else if(levelNumber > 100)
		{
			return "World01-World02Levels";
		}
		return string.Empty;
	}

	public override void OnUnfocus ()
	{
		base.OnUnfocus ();
		SetSelected(false);
	}
	
	/// <summary>
	/// Always uses NormalFontStandard and the English size factor, whatever the current language.
	/// The text's vertical offset is divided by that factor, so a factor of 0.5 places it at twice
	/// initialTextDisplacement.
	/// </summary>
	protected override void ChangeToCurrentLanguageFont()
	{
		textMesh.font = NormalFontStandard;
		// The renderer material is taken from the font so that its glyph texture matches the font.
		textMesh.renderer.material = textMesh.font.material;
		textMesh.characterSize = textManager.GetLanguageSizeFactor(Language.English);
		textMesh.transform.localPosition = new Vector3(textMesh.transform.localPosition.x, initialTextDisplacement * 1f/textManager.GetLanguageSizeFactor(Language.English), textMesh.transform.localPosition.z);
		
		// Keeps the text color consistent with the current pressed state after a font refresh.
		if(isTouched)
			textMesh.renderer.material.color = colorWhenActive;
		else 
			textMesh.renderer.material.color = textColor;
	}
	
	protected override void SetInitialMeshAndDimensions()
	{
		if(normalMeshNormalMode != null)
		{
			meshFilter.sharedMesh = normalMeshNormalMode;
		}
		else
		{
			// With no normal mesh assigned, the button body is hidden instead of drawn.
			renderer.enabled = false;
		}
	}
	
	public override void OnRemovedFromHudManager ()
	{
		base.OnRemovedFromHudManager ();
        // Hides both overlays so nothing from this button stays visible once it leaves the HUD.
        if (mAnimatedButton)
        {
            mAnimatedButton.DisableAnimation();
        }
        if (mMagentaDark)
        {
            mMagentaDark.renderer.enabled = false;
        }
	}
	
	/// <summary>
	/// First clears all sequence flags, then decides the state. A locked or demo-excluded level is
	/// gray, untouchable and shows "Uncleared". An unlocked level outside challenge mode is
	/// touchable and shows "NormalNormal". In challenge mode, the level named
	/// gameWorldManager.lastLevel has four cases. Other levels either run a pending clear sequence,
	/// show the completed challenge state, or show "NormalNormal" with the dark overlay.
	/// </summary>
	private void SetLevelState()
	{
		doChangeToWorldFiveSelect = false;
		doClearLevelAnimation = false;
		clearLevelAnimationStarted = false;
        doUnlockAnimation = false;
		
		if(profileManager.GetSelectedProfileLevel() >= levelNumber)
		{
			if(!gameWorldManager.isDemo || gameWorldManager.IsDemoLevel(levelNumber))
			{
				textMesh.renderer.material.color = Color.gray;
				isTouchable = true;
				
				if(gameWorldManager.IsChallengeModeActivated())
				{
					// This branch handles the final level, matched by name against
					// gameWorldManager.lastLevel.
					if(gameWorldManager.lastLevel.CompareTo(levelName) == 0)
					{
						if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
						{
							nonTouchedMesh = unclearedMesh;
                            if(mAnimatedButton)
                            {
                                mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
                            }
                            if(mMagentaDark)
                            {
                                mMagentaDark.renderer.enabled = false;
                            }
						}
						else if(gameWorldManager.HasToDoUnclockLastLevelAnimation())
                        {
                                nonTouchedMesh = unclearedMesh;
                            if(mAnimatedButton)
                            {
                                    mAnimatedButton.ChangeAnimation("Uncleared");
                            }
                            if(mMagentaDark)
                            {
                                mMagentaDark.renderer.enabled = false;
                            }

							// Starts the unlock sequence, blocking input, HUD and cursor. Update
							// releases them after timeBeforeClearAnimation seconds and makes the
							// button touchable.
							doUnlockAnimation = true;
							isTouchable = false;

							inputManager.SetInputEnabled(false);
							hudManager.SetHudBlocked(true);
							gameWorldManager.SetMouseVisible(false);
							
							currentTimeBetweenAnimations = 0f;
						}
						else if(gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast)
							&& !gameWorldManager.IsDoingClearedLevelInChallengeModeAnimation())
						{
							// All other levels are cleared and no clear animation is running, so
							// the final level stays touchable with the dark overlay.
							nonTouchedMesh = unclearedMesh;
                            if(mAnimatedButton)
                            {
                                mAnimatedButton.ChangeAnimation("NormalNormal");
                            }
                            if(mMagentaDark)
                            {
                                mMagentaDark.renderer.enabled = true;
                            }
						}
						else
						{
							nonTouchedMesh = unclearedMesh;
                            if(mMagentaDark)
                            {
                                mMagentaDark.renderer.enabled = false;
                            }

                            if(mAnimatedButton)
                            {
                                 mAnimatedButton.ChangeAnimation("Uncleared");
                            }

							// Otherwise the final level stays visible but cannot be chosen.
							isTouchable = false;
						}
					}
					else if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
					{
						if(gameWorldManager.HasToDoClearedInChallengeModeAnimation(levelNumber))
						{
							nonTouchedMesh = unclearedMesh;

							// Queues the clear sequence with input blocked; Update starts
							// ClearLevel after the delay once the loading overlay has hidden.
							doClearLevelAnimation = true;
							currentTimeBeforeClearAnimation = 0f;
							inputManager.SetInputEnabled(false);
							hudManager.SetHudBlocked(true);
							gameWorldManager.SetMouseVisible(false);
							textMesh.renderer.material.color = textColor;
							meshFilter.sharedMesh = normalMeshNormalMode;
                            if(mAnimatedButton)
                            {
                                mAnimatedButton.ChangeAnimation("TouchedNormal");
                            }
                            if(mMagentaDark)
                            {
                                mMagentaDark.renderer.enabled = true;
                            }
						}
						else
						{
							nonTouchedMesh = unclearedMesh;
                            if(mAnimatedButton)
                            {
                                mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
                            }
                            if(mMagentaDark)
                            {
                                mMagentaDark.renderer.enabled = false;
                            }
						}
					}
					else
					{
						nonTouchedMesh = unclearedMesh;
                        if(mAnimatedButton)
                        {
                            mAnimatedButton.ChangeAnimation("NormalNormal");
                        }
                        if(mMagentaDark)
                        {
                                mMagentaDark.renderer.enabled = true;
                        }
					}
				}
				else 
                {
                        nonTouchedMesh = unclearedMesh;
                        if(mAnimatedButton)
                        {
                                mAnimatedButton.ChangeAnimation("NormalNormal");
                        }
                        if(mMagentaDark)
                        {
                                mMagentaDark.renderer.enabled = false;
                        }
				}
			}
			else
			{
				textMesh.renderer.material.color = Color.gray;
				isTouchable = false;
				nonTouchedMesh = unclearedMesh;
                if(mAnimatedButton)
                {
                    mAnimatedButton.ChangeAnimation("Uncleared");
                }
                if(mMagentaDark)
                {
                        mMagentaDark.renderer.enabled = false;
                }
			}
		}
		else
		{
			textMesh.renderer.material.color = Color.gray;
			isTouchable = false;
			nonTouchedMesh = unclearedMesh;
			if(mAnimatedButton)
			{
			    mAnimatedButton.ChangeAnimation("Uncleared");
            }
            if(mMagentaDark)
            {
                    mMagentaDark.renderer.enabled = false;
            }
		}
		// Applied once at the end so every branch only has to choose nonTouchedMesh.
		meshFilter.sharedMesh = nonTouchedMesh;
	}
	
	public override void OnAddedToHudManager ()
	{
		base.OnAddedToHudManager ();
		// The state is recomputed on every add, so progress made elsewhere shows whenever the menu
		// is rebuilt.
		SetLevelState();
	}
	
	/// <summary>
	/// Acts only on transitions of isTouched. A press swaps in the touched mesh and animation. A
	/// release restores the normal mesh, and restores the idle animation only if the button is not
	/// selected. Mesh dimensions are recalculated only when the new mesh is not null, and text
	/// color changes only with changeTextColorWhenPressed.
	/// </summary>
	public override void SetTouched (bool touched)
	{
		if(doClearLevelAnimation) return;
		
		if(touched)
		{
			if(!isTouched)
			{
				if(gameWorldManager.IsChallengeModeActivated())
				{
					if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
					{
                        if(mAnimatedButton)
                        {
                            mAnimatedButton.ChangeAnimation("CompleteSelectChallenge");
                        }
					}
					else
					{
                        if(mAnimatedButton)
                        {
                            mAnimatedButton.ChangeAnimation("TouchedNormal");
                        }
					}	
				}
				else
				{
                    if(mAnimatedButton)
                    {
                        mAnimatedButton.ChangeAnimation("TouchedNormal");
                    }
				}

				meshFilter.sharedMesh = touchedMeshNormalMode;
				
				if(meshFilter.sharedMesh)
				{
					meshDimensions = CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else
		{
			if(isTouched)
			{
				if(!isSelected)
				{
					if(gameWorldManager.IsChallengeModeActivated())
					{
						if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
						{
                            if(mAnimatedButton)
                            {
                                mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
                            }
						}
						else
						{
                            if(mAnimatedButton)
                            {
                                mAnimatedButton.ChangeAnimation("NormalNormal");
                            }
						}	
					}
					else
					{
                        if(mAnimatedButton)
                        {
                            mAnimatedButton.ChangeAnimation("NormalNormal");
                        }
					}
					
					meshFilter.sharedMesh = normalMeshNormalMode;
					
					if(meshFilter.sharedMesh)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
				else
				{
					meshFilter.sharedMesh = normalMeshNormalMode;
					
					if(meshFilter.sharedMesh)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
		}
		if(changeTextColorWhenPressed)
		{
			if(touched)
			{
				if(!isTouched)
				{
					textMesh.renderer.material.color = colorWhenActive;
				}
			}
			else
			{
				if(isTouched)
				{
					if(isSelected)
					{
						textMesh.renderer.material.color = textColor;
					}
					else
					{
						textMesh.renderer.material.color = Color.gray;
					}
				}
			}
		}
		// Assigned last because every branch above compares against the previous value.
		isTouched = touched;
	}
	
	/// <summary>
	/// Ignored during a clear sequence or while untouchable. While the button is touched, only the
	/// flag changes, so the press visuals stay. Selecting shows the normal mesh with textColor;
	/// deselecting shows unclearedMesh in gray.
	/// </summary>
	public override void SetSelected (bool selected)
	{
		if(doClearLevelAnimation) return;
		if(!isTouchable) return;

		if(!isTouched)
		{
			if(selected)
			{
				if(!isSelected)
				{
					if(gameWorldManager.IsChallengeModeActivated())
					{
						if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
						{
	                        if(mAnimatedButton)
	                        {
	                            mAnimatedButton.ChangeAnimation("CompleteSelectChallenge");
	                        }
						}
						else
						{
	                        if(mAnimatedButton)
	                        {
	                            mAnimatedButton.ChangeAnimation("TouchedNormal");
	                        }
						}
					}
					else
					{
	                    if(mAnimatedButton)
	                    {
	                        mAnimatedButton.ChangeAnimation("TouchedNormal");
	                    }
					}
					
					meshFilter.sharedMesh = normalMeshNormalMode;
					
					if(meshFilter.sharedMesh)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
					textMesh.renderer.material.color = textColor;
				}

			}
			else
			{
				if(isSelected)
				{
					if(gameWorldManager.IsChallengeModeActivated())
					{
						if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
						{
	                        if(mAnimatedButton)
	                        {
	                            mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
	                        }
						}
						else
						{
	                        if(mAnimatedButton)
	                        {
	                            mAnimatedButton.ChangeAnimation("NormalNormal");
	                        }
						}
					}
					else
					{
	                    if(mAnimatedButton)
	                    {
	                        mAnimatedButton.ChangeAnimation("NormalNormal");
	                    }
					}
					meshFilter.sharedMesh = unclearedMesh;
					
					if(meshFilter.sharedMesh)
					{
						meshDimensions = CalculateMeshDimensions();
						RecalculateHudQuad();
					}
					textMesh.renderer.material.color = Color.gray;
				}
			}
		}
		isSelected = selected;
	}
	
	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();
		// The level is not loaded here; the black fade starts now and Update loads the level once
		// the fade is complete.
		if(isElementPressUpAndFingerReleased())
		{
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			hasBeenActivated = true;
			gameWorldManager.FadeOutSong();
		}
	}
	
		
	/// <summary>
	/// The order matters. The clear-sequence end check runs before the start check, so an animation
	/// started this frame is checked for completion on the next frame at the earliest. Loading, the
	/// unlock sequence and the world-five switch follow base.Update.
	/// </summary>
	public override void Update ()
	{
		if(doClearLevelAnimation)
		{
			// Re-hides the cursor every frame while the clear sequence is pending.
			gameWorldManager.SetMouseVisible(false);
		}
        // With no animated button, the sequence ends on the frame after it started.
        if ((!mAnimatedButton || mAnimatedButton.IsAnimationDone()) && 
			doClearLevelAnimation && clearLevelAnimationStarted)
		{
			clearLevelAnimationStarted = false;
			doClearLevelAnimation = false;
			// Called after doClearLevelAnimation is cleared, because SetSelected returns early
			// while it is set.
			SetSelected(true);
            if(mAnimatedButton)
            {
                mAnimatedButton.ChangeAnimation("CompleteSelectChallenge", false);
            }
			zOrder = initialZOrder;
			// If only the last level remains, input stays blocked and the world-five switch is
			// scheduled; otherwise control returns to the player.
			if(gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast))
			{
				doChangeToWorldFiveSelect = true;
				currentTimeBetweenAnimations = 0f;
			}
			else
			{
				inputManager.ResetMousePosition();
				inputManager.SetInputEnabled(true);
				hudManager.SetHudBlocked(false);
				gameWorldManager.SetMouseVisible(true);
			}
		}
		
        // The delay counts only while the loading overlay is hidden. With the default 0.6 s, the
        // animation starts 0.6 s after the menu becomes visible.
        if(doClearLevelAnimation && hudLoading.IsHidden())
		{
            currentTimeBeforeClearAnimation += Time.deltaTime;
        }
		if(doClearLevelAnimation && hudLoading.IsHidden() && 
            !clearLevelAnimationStarted &&
			currentTimeBeforeClearAnimation >= timeBeforeClearAnimation)
		{
			clearLevelAnimationStarted = true;
            if(mAnimatedButton)
            {
                mAnimatedButton.ChangeAnimation("ClearLevel", false);
				zOrder = initialZOrder - 0.1f;
				textMesh.renderer.material.color = textColor;
				meshFilter.sharedMesh = normalMeshNormalMode;
            }
            if(mMagentaDark)
            {
                mMagentaDark.renderer.enabled = false;
            }

			// Tells the manager the pending clear animation has been played.
			gameWorldManager.DoneClearedLevelInChallengeModeAnimation();
			gameWorldManager.PlayFx("Flower_grab2", base.gameObject);
			currentTimeBetweenAnimations = 0f;
		}
		
		base.Update ();
		
		// The profile progress is recorded before the level load is requested.
		if(hasBeenActivated && hudLoading.IsOpaque())
		{
			hasBeenActivated = false;
			profileManager.UpdateSelectedProfileLevel(levelNumber, true);
			gameWorldManager.LoadLevel(levelName, true); 
		}

        // Blocking is reapplied on every frame until the delay passes. The button then becomes
        // touchable, takes focus, clears the manager's unlock flag and releases input.
        if (doUnlockAnimation)
        {
            inputManager.SetInputEnabled(false);
            hudManager.SetHudBlocked(true);
            gameWorldManager.SetMouseVisible(false);

            currentTimeBetweenAnimations += Time.deltaTime;
            if (currentTimeBetweenAnimations >= timeBeforeClearAnimation)
            {
                nonTouchedMesh = unclearedMesh;
                if (mAnimatedButton)
                {
                    mAnimatedButton.ChangeAnimation("NormalNormal");
                }
                if(mMagentaDark)
                {
                    mMagentaDark.renderer.enabled = true;
                }

                gameWorldManager.PlayFx("Flower_grab2", base.gameObject);

                doUnlockAnimation = false;
                isTouchable = true;
                
                hudManager.SetFocus(name);

                gameWorldManager.SetHasToDoUnclockLastLevelAnimation(false);

                inputManager.ResetMousePosition();
                inputManager.SetInputEnabled(true);
                hudManager.SetHudBlocked(false);
                gameWorldManager.SetMouseVisible(true);
            }
        }

        // After the wait, this sets the flag that SetLevelState reads for the final level and then
        // switches to the world-five state, or reloads it. Input stays blocked here; the final
        // level's unlock sequence releases it.
        if (doChangeToWorldFiveSelect)
        {
            currentTimeBetweenAnimations += Time.deltaTime;
            if (currentTimeBetweenAnimations >= timeToWaitBetweenAnimationsChangeWorld5)
            {
                doChangeToWorldFiveSelect = false;
				gameWorldManager.SetHasToDoUnclockLastLevelAnimation(true);
				
                if(menuManager.GetGameState() != GameState.SelectLevelMenuWorld05)
                {
					menuManager.SetGameState(GameState.SelectLevelMenuWorld05);
                }
                else
                {
					menuManager.ReloadState();
				}
				
				hudManager.SetFocus(string.Empty);
                inputManager.ResetMousePosition();
                inputManager.SetInputEnabled(false);
                hudManager.SetHudBlocked(true);
                gameWorldManager.SetMouseVisible(false);
            }
        }

        // Runs on every Update call, whatever state the button is in.
        gameWorldManager.SetHasDoneLastChallengeModeLevelAnimation();
	}
}
