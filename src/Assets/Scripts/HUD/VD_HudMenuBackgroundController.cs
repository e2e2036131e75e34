/*
 * Drives a swipeable menu background by moving the game camera around a center x taken from
 * screenForCenter. While a drag is active the camera follows the finger. On release the controller
 * either commits a move toward a neighbouring level or springs back to center. Each Update
 * recomputes background alphas from the camera's offset, and unlocks the listed elements once the
 * camera is back near center. When a committed camera transition ends, the camera is snapped to
 * the mirror offset and the menu game state is switched. Reset relies on Initialize having already
 * found the camera and managers.
 */
using UnityEngine;

public class VD_HudMenuBackgroundController:VD_HudElement
{
	public bool addSelectorsWhenAdded = true;
	
	public float selectorSeparation = 0.05f;
	public float minRelativeDisplacementToReachMaxMovement = 0.15f;
	public float maxCameraMovementWhileActive = 240f;
	public float minCameraMovementToChangeWorld = 200f;
	public float maxCameraMovementWhileTransition = 480f;
	public float cameraDistanceToUnlockElements = 100f;
	public float maxCameraMovementToNotFadeOut = 200f;
	public float displacementSpeedToActivate = 2f;
	public bool forceCenterPositionAtStart = true;
	public int levelToMoveLeft = -1;
	public int levelToMoveRight = -1;
	public float iPhoneFactor = 1f;
	public float iPadFactor = 0.33f;
	public float moveToCenterCameraTime = 0.6f;
	public float maxDisplacementDistanceToReset = 0.05f;
	public float returnToExploreModeSpeed = 1f;
	public float defaultTransitionTime = 0.3f;
	public float maxTransitionTimeToReturnToCenter = 3;
	
	private VD_ScreenManager screenManager;
	public VD_MenuBackground menuBackgroundToControl;
	private VD_GameCamera gameCamera;
	private VD_ProfileManager profileManager;
	protected VD_MenuManager menuManager;
	
	//Selector fields
	public int world;
	public HudAlignment selectorsAlignment;
	public float selectorsY;
	public float selectorsXCenter;
	public VD_HudWorldSelector[] selectors;
	
	//Not serialized
	float relativeCenter;
	float centerToCalculateDisplacement;
	float initDisplacementTime;
	float lastDifferenceFromCenter;
	
	//Backgrounds rollers
	float initialCameraPosition;
	public VD_HudMenuBackgroundController hudMenuBackgroundControllerToShowLeft;
	public VD_HudMenuBackgroundController hudMenuBackgroundControllerToShowRight;
	BackgroundMoveDirection backgroundMoveDirection;
	
	public GameState gameStateToMoveLeft;
	public GameState gameStateToMoveRight;
	public VD_Screen screenForCenter;
	
	//Not serialized
	float lastDisplacementSpeed;
	
	public VD_HudElement[] elementsToNotTouchWhileMoving;
	bool hasArrivedToCenterOnce;
	
	/// <summary>
	/// Scales the release distance threshold in ApplyHudElementEffects; devices other than iPad and
	/// iPhone use 1.
	/// </summary>
	float GetDeviceFactor()
	{
		if(hudManager.GetDevice() == VD_Device.IPad)
		{
			return iPadFactor;
		}
		
		if(hudManager.GetDevice() == VD_Device.IPhone)
		{
			return iPhoneFactor;
		}
		
		return 1;
	}
	public override void Initialize ()
	{
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		profileManager = FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		
		// The hit quad is one screen in size, centred at twice the screen width factor
		// horizontally and at half the height.
		quad = new VD_Quad(
			new Vector3(screenManager.screenWidthFactorInPixels * 2, screenManager.screenHeightFactorInPixels / 2, 0.0f),
			screenManager.screenWidthFactorInPixels,
			screenManager.screenHeightFactorInPixels);
		
		
		base.Initialize ();
	}
	
	public override void Reset ()
	{
		base.Reset();
		SetElementsTouchable(false);
		hasArrivedToCenterOnce = false;
		
		// Every displacement, alpha and target position below is measured from this x, so it must
		// be set before MoveToCenter reads it.
		initialCameraPosition = screenForCenter.quad.center.x;
		// With forceCenterPositionAtStart the camera jumps to center at once; otherwise a
		// second-half transition is started toward it.
		MoveToCenter(forceCenterPositionAtStart, TransitionInfo.SecondHalf, gameCamera.transitionBetweenScreensTimeMenuMode);
		
		if(menuBackgroundToControl!=null)
		{
			menuBackgroundToControl.SetLastBackgroundsZ(menuManager.currentBackgroundsZ);
			menuBackgroundToControl.SetVisible();
			SetAlphaToOne();
		}
		
		if(hudMenuBackgroundControllerToShowLeft != null)
		{
			// Neighbours start hidden at the appearing Z; SetAlphas later reveals the one on the
			// side the camera moves toward.
			hudMenuBackgroundControllerToShowLeft.SetLastBackgroundsZ(menuManager.appearingBackgroundsZ);
			hudMenuBackgroundControllerToShowLeft.SetInvisible();
			hudMenuBackgroundControllerToShowLeft.SetAlphaToOne();
			
		}
		
		if(hudMenuBackgroundControllerToShowRight != null)
		{
			hudMenuBackgroundControllerToShowRight.SetLastBackgroundsZ(menuManager.appearingBackgroundsZ);
			hudMenuBackgroundControllerToShowRight.SetInvisible();
			hudMenuBackgroundControllerToShowRight.SetAlphaToOne();
		}
		
		// Applies alphas right away so the first frame matches the current camera offset.
		SetAlphas();
	}
	
	public override void OnAddedToHudManager ()
	{
		base.OnAddedToHudManager ();
		int i;
		
		int maxLevels = profileManager.GetSelectedProfileLevel();
		
		// Each full 100 of profile level unlocks one selector; for example, level 250 gives 2,
		// clamped below to the array length.
		int numberOfSelectorsToAdd = maxLevels / 100;
		
		if(numberOfSelectorsToAdd > selectors.Length)
		{
			numberOfSelectorsToAdd = selectors.Length;
		}
		
		// All selectors are removed first, so only those that pass the check below end up added.
		for(i= 0;i<selectors.Length;i++)
		{
			hudManager.RemoveHudElement(selectors[i].name);
		}
		
		int currentNumber = 0;
		for(i = 0;i<selectors.Length;i++)
		{
			// Selector i is shown only if the level reaches (i+1)*100 and its world equals i+1.
			if(maxLevels>=(i+1)*100 && selectors[i].world == i+1)
			{
				// Centres the row on selectorsXCenter: with 3 selectors, separation 0.05 and
				// center 0.5, the positions are 0.45, 0.5 and 0.55.
				float newXPosition = selectorsXCenter - (numberOfSelectorsToAdd-1)*selectorSeparation*0.5f + selectorSeparation * currentNumber;
				selectors[i].transform.position = new Vector3(newXPosition, selectorsY,selectors[i].transform.position.z);
				// Only an initialized selector recomputes its transforms here.
				if(selectors[i].isInitialized)
				{
					selectors[i].CalculateTransforms(Vector3.one, selectors[i].transform.position);
				}
				hudManager.AddHudElement(selectors[i].name);
				currentNumber++;
				// Highlights the selector whose world matches this controller's world.
				selectors[i].SetSelected(world == selectors[i].world);
			}
		}
	}
	
	public override void OnRemovedFromHudManager ()
	{
		base.OnRemovedFromHudManager ();
		
		for(int i= 0;i<selectors.Length;i++)
		{
			hudManager.RemoveHudElement(selectors[i].name);
		}
		
		if(menuBackgroundToControl!=null)
		{
			menuBackgroundToControl.SetInvisible();
			SetAlphaToOne();
		}
		
		if(hudMenuBackgroundControllerToShowLeft != null)
		{
			
			hudMenuBackgroundControllerToShowLeft.SetInvisible();
			hudMenuBackgroundControllerToShowLeft.SetAlphaToOne();
		
		}
		
		if(hudMenuBackgroundControllerToShowRight != null)
		{
			hudMenuBackgroundControllerToShowRight.SetInvisible();
			hudMenuBackgroundControllerToShowRight.SetAlphaToOne();
		}
		
		SetElementsTouchable(true);
	}
	
	void SetElementsTouchable(bool touchable)
	{
		for(int i=0;i<elementsToNotTouchWhileMoving.Length;i++)
		{
			// Touchable is the inverse of the temporary untouchable flag.
			elementsToNotTouchWhileMoving[i].SetUntouchableTemporarily(!touchable);
		}
	}
	
	public override void Show ()
	{
		menuBackgroundToControl.SetVisible();
		base.Show ();
	}
	
	public override void Hide ()
	{
		menuBackgroundToControl.SetInvisible();
		base.Hide ();
	}
	
	/// <summary>
	/// Returns distance over elapsed seconds since initDisplacementTime, with the sign positive
	/// when the touch is left of centerToCalculateDisplacement. For example, going from 0.6 to 0.4
	/// in 0.1 s gives 2. With zero elapsed time it returns the raw distance.
	/// </summary>
	float GetCurrentDisplacementSpeed()
	{
		float distance = Mathf.Abs(centerToCalculateDisplacement - relativeClickPosition.x);
		
		float currentTime = Time.time;
		
		float timeDif = currentTime - initDisplacementTime;
		
		float speed;
		
		if(timeDif!= 0f)
		{
			speed = distance/timeDif;
		}
		else
		{
			speed = distance;
		}
		
		if(centerToCalculateDisplacement - relativeClickPosition.x < 0f)
		{
			return -speed;
		}
		else
		{
			return speed;
		}
	}
	
	public override void ApplyHudElementEffects ()
	{
		// Drag input is ignored until the camera has reached center once; Reset, release and the
		// Move methods clear this flag.
		if(hasArrivedToCenterOnce)
		{
			if(isElementPressDown())
			{
				initDisplacementTime = Time.time;
				// relativeCenter stays fixed for the whole drag, while
				// centerToCalculateDisplacement may be restarted below to measure speed.
				relativeCenter = relativeClickPosition.x;
				centerToCalculateDisplacement = relativeClickPosition.x;
				lastDisplacementSpeed = 0f;
				lastDifferenceFromCenter = 0f;
			}
			
			if(isElementActivated())
			{
				// Positive when the finger moves left, which moves the camera right; for example,
				// 0.1 × 240 gives an offset of 24.
				float relativeDisplacement = relativeCenter-relativeClickPosition.x;
				
				float speed = GetCurrentDisplacementSpeed();
				
				// When the drag is not speeding up and has barely moved since the last frame, the
				// speed window restarts here, so the release speed reflects recent motion rather
				// than the whole drag.
				if( Mathf.Abs(speed) <= Mathf.Abs(lastDisplacementSpeed) &&
					Mathf.Abs(relativeDisplacement - lastDifferenceFromCenter) < maxDisplacementDistanceToReset)
				{
					initDisplacementTime = Time.time;
					centerToCalculateDisplacement = relativeClickPosition.x;
				}
				
				lastDisplacementSpeed = speed;
				lastDifferenceFromCenter = relativeDisplacement;
				
				Vector3 finalCameraPosition = new Vector3(initialCameraPosition + relativeDisplacement * maxCameraMovementWhileActive, gameCamera.transform.position.y ,gameCamera.transform.position.z);
				
				// If a transition is still running, it is retargeted with a distance-based
				// duration; otherwise the camera is placed directly.
				if(gameCamera.IsTransitioning())
				{
					gameCamera.SetTransitionInfo(TransitionInfo.Complete, CalculateTransitionTimeToReturnToCenter());
					gameCamera.SetCameraTransition(finalCameraPosition);
				}
				else
				{
					gameCamera.ForceCameraPos(finalCameraPosition);
				}
			}
			
			
			if(isElementPressUp())
			{
				// On release, displacement is measured from the start of the speed window, not
				// from the press point.
				float relativeDisplacement = centerToCalculateDisplacement-relativeClickPosition.x;
				
				float speed = GetCurrentDisplacementSpeed();
				

				// Goes left when the camera is already more than minCameraMovementToChangeWorld
				// left of center, or on a fast rightward finger flick past the device-scaled
				// threshold. That threshold is about 0.05 on iPad with the defaults. The left
				// level must also be positive and reached by the profile. The right branch mirrors
				// this.
				if((gameCamera.transform.position.x - initialCameraPosition < -minCameraMovementToChangeWorld ||
					(relativeDisplacement < -minRelativeDisplacementToReachMaxMovement*GetDeviceFactor() &&
					 speed < - displacementSpeedToActivate &&
				    relativeDisplacement <= 0)) && levelToMoveLeft>0 && profileManager.GetSelectedProfileLevel()>= levelToMoveLeft)
				{
					MoveToLeft(false, CalculateLeftAndRightTransitionTime());
				}
				else if((gameCamera.transform.position.x - initialCameraPosition > minCameraMovementToChangeWorld ||
					(relativeDisplacement > minRelativeDisplacementToReachMaxMovement*GetDeviceFactor() && 
					 speed > displacementSpeedToActivate &&
				    relativeDisplacement >= 0)) && levelToMoveRight>0 && profileManager.GetSelectedProfileLevel()>= levelToMoveRight)
				{
					MoveToRight(false, CalculateLeftAndRightTransitionTime());
				}
				else
				{
					// Springs back and relocks the elements until UpdateBackgroundStuff sees the
					// camera near center again.
					MoveToCenter(false, TransitionInfo.Complete, CalculateTransitionTimeToReturnToCenter());
					
					hasArrivedToCenterOnce = false; 
					SetElementsTouchable(false);
				}
				
				
				
			}
		}
		
		// A ToCenter direction does nothing here; after a committed left or right move finishes,
		// the camera is forced to the opposite offset and the neighbour's game state is set.
		if(!gameCamera.IsTransitioning())
		{
			if(backgroundMoveDirection == BackgroundMoveDirection.ToRightLevel)
			{
				MoveToLeft(true, 0f);
				menuManager.SetGameState(gameStateToMoveRight);
			}
			else if(backgroundMoveDirection == BackgroundMoveDirection.ToLeftLevel)
			{
				MoveToRight(true, 0f);
				menuManager.SetGameState(gameStateToMoveLeft);
			}
		}
		
	}
	
	/// <summary>
	/// These helpers guard against a missing background and are called on neighbouring controllers
	/// from Reset, OnRemovedFromHudManager and SetAlphas.
	/// </summary>
	public void SetLastBackgroundsZ(float z)
	{
		if(menuBackgroundToControl != null)
		{
			menuBackgroundToControl.SetLastBackgroundsZ(z);
		}
	}
	
	public void MakeLastBackgroundsVisible()
	{
		if(menuBackgroundToControl != null)
		{
			menuBackgroundToControl.MakeLastBackgroundsVisible();
		}
	}
	
	public void SetAlphaToOne()
	{
		if(menuBackgroundToControl != null)
		{
			menuBackgroundToControl.SetAllAlphaPerc(1f);
		}
	}
	
	public void SetInvisible()
	{
		if(menuBackgroundToControl != null)
		{
			menuBackgroundToControl.SetInvisible();
		}
	}
	
	
	public override void Update ()
	{
		base.Update();
		UpdateBackgroundStuff();
	}
	
	/// <summary>
	/// Virtual so subclasses can replace the per-frame alpha and unlock work.
	/// </summary>
	protected virtual void UpdateBackgroundStuff()
	{
		
		if(isAddedToHudManager)
		{
		
			SetAlphas();
			
			if(!hasArrivedToCenterOnce)
			{
				// Unlocking needs both closeness to center and a ToCenter direction, so passing
				// near center during a committed move never unlocks.
				hasArrivedToCenterOnce = Mathf.Abs(gameCamera.transform.position.x - initialCameraPosition) < cameraDistanceToUnlockElements && backgroundMoveDirection == BackgroundMoveDirection.ToCenter;
			
				if(hasArrivedToCenterOnce)
				{
					SetElementsTouchable(true);
				}
			}
		}
		
	}
	
	
	void SetAlphas()
	{
		//Alphas
		float relativeDisplacement = gameCamera.transform.position.x - initialCameraPosition;
		
		if(menuBackgroundToControl!=null)
		{
			int currentLevel = profileManager.GetSelectedProfileLevel();
			
			float percDisplacement;
			if(maxCameraMovementWhileTransition != 0f)
			{
				// For example, an offset of 120 with the default 480 gives 0.25.
				percDisplacement = Mathf.Abs(relativeDisplacement)/maxCameraMovementWhileTransition;
			}
			else
			{
				percDisplacement = 0;
			}
			
			
				// Fades this background only if a neighbour exists on the side the camera moves
				// toward and the profile level reaches that neighbour's level.
				if((relativeDisplacement <=0 && hudMenuBackgroundControllerToShowLeft != null && currentLevel >= levelToMoveLeft)
					|| (relativeDisplacement >=0 && hudMenuBackgroundControllerToShowRight != null && currentLevel >= levelToMoveRight))
				{
					
					
					// At 0.25 this gives 0.5 + 0.5 × 0.9375 ≈ 0.97; at the full 480 it bottoms out
					// at 0.5.
					menuBackgroundToControl.SetLastBackgroundsAlphaPerc(0.5f+0.5f*(1-percDisplacement*percDisplacement));//keep a minimum of visibility
					
					float percBetweenLayers;
					if(maxCameraMovementWhileTransition - maxCameraMovementToNotFadeOut != 0f)
					{
						// Non-last layers stay opaque up to maxCameraMovementToNotFadeOut; an
						// offset of 340 gives (340 − 200) / 280 = 0.5, so alpha is 0.5.
						percBetweenLayers = Mathf.Max(Mathf.Abs(relativeDisplacement)-Mathf.Abs(maxCameraMovementToNotFadeOut),0) 
							/ (maxCameraMovementWhileTransition - maxCameraMovementToNotFadeOut);
					}
					else
					{
						percBetweenLayers = 1;
					}
					menuBackgroundToControl.SetNonLastBackgroundsAlphaPerc(1-percBetweenLayers);
				}
			
				menuBackgroundToControl.SetVisible();
			
			
			
		}
		
		// At exactly zero both blocks run; the second wins, leaving the right neighbour visible
		// and the left hidden.
		if(relativeDisplacement <= 0)
		{
			if(hudMenuBackgroundControllerToShowLeft != null)
			{
				hudMenuBackgroundControllerToShowLeft.MakeLastBackgroundsVisible();
			}
			
			if(hudMenuBackgroundControllerToShowRight != null)
			{
				hudMenuBackgroundControllerToShowRight.SetInvisible();
			}
		}
		
		if(relativeDisplacement >= 0)
		{
			if(hudMenuBackgroundControllerToShowLeft != null)
			{
				hudMenuBackgroundControllerToShowLeft.SetInvisible();
			}
			
			if(hudMenuBackgroundControllerToShowRight != null)
			{
				hudMenuBackgroundControllerToShowRight.MakeLastBackgroundsVisible();
			}
		}
	}
	
	public void MoveToCenter(bool force, TransitionInfo transitionInfo, float transitionTime)
	{
		Vector3 centerPosition = new Vector3(initialCameraPosition, gameCamera.transform.position.y ,gameCamera.transform.position.z);
		
		if(!force)
		{
			gameCamera.SetTransitionInfo(transitionInfo, transitionTime);
			gameCamera.SetCameraTransition(centerPosition);
		}
		else
		{
			gameCamera.ForceCameraPos(centerPosition);
		}
		
		backgroundMoveDirection = BackgroundMoveDirection.ToCenter;
		
		// Touchability follows hasArrivedToCenterOnce, so after a release the elements stay locked
		// until UpdateBackgroundStuff unlocks them.
		SetElementsTouchable(hasArrivedToCenterOnce);
		
	}
	
	public void MoveToLeft(bool force, float transitionTime)
	{
		// The target lies at the same maxCameraMovementWhileTransition distance that SetAlphas
		// divides by, so the alphas reach their end values there.
		Vector3 leftPosition = new Vector3(initialCameraPosition - maxCameraMovementWhileTransition, gameCamera.transform.position.y ,gameCamera.transform.position.z);
		
		if(!force)
		{
			gameCamera.SetTransitionInfo(TransitionInfo.FirstHalf, transitionTime);
			gameCamera.SetCameraTransition(leftPosition);
		}
		else
		{
			gameCamera.ForceCameraPos(leftPosition);
		}
		backgroundMoveDirection = BackgroundMoveDirection.ToLeftLevel;
	
		SetElementsTouchable(false);
		hasArrivedToCenterOnce = false;
	}
	
	public void MoveToRight(bool force, float transitionTime)
	{
		Vector3 rightPosition = new Vector3(initialCameraPosition + maxCameraMovementWhileTransition, gameCamera.transform.position.y, gameCamera.transform.position.z);
		
		if(!force)
		{
			gameCamera.SetTransitionInfo(TransitionInfo.FirstHalf, transitionTime);
			gameCamera.SetCameraTransition(rightPosition);
		
		}
		else
		{
			gameCamera.ForceCameraPos(rightPosition);
		}
		backgroundMoveDirection = BackgroundMoveDirection.ToRightLevel;
		
		SetElementsTouchable(false);
		hasArrivedToCenterOnce = false;
	}
	
	public float CalculateTransitionTimeToReturnToCenter()
	{
		// Scales time by one minus the squared fraction of the offset; 240 of 480 gives 0.75 × 3 =
		// 2.25 s, so farther offsets return faster.
		float distance = Mathf.Abs(gameCamera.transform.position.x - initialCameraPosition)/maxCameraMovementWhileTransition;
		
		distance = (1-distance*distance);
		
		return distance*maxTransitionTimeToReturnToCenter;
	}
	
	float CalculateLeftAndRightTransitionTime()
	{
		return defaultTransitionTime;
	}
	
	public BackgroundMoveDirection GetBackgroundMoveDirection()
	{
		return backgroundMoveDirection;
	}
}
