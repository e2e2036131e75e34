/*
 * Runs a scrolling void for the game camera through a state machine. First it slides its sprite in
 * from the left. Then it moves the camera from one screen center to the next along
 * screenManager.screenCentersSortedByX, and finally it sweeps the sprite across the view. The
 * sprite's x is set in UpdatePosition from the camera x plus currentPositionOffset, so each state
 * only changes that offset or the camera speed. GetNextCameraPosition computes the camera step and
 * advances the target index, and passing the last center sets endLevel, which also triggers the
 * eat-screen transition. Initialize must run before Reset or UpdateResolution, since both use the
 * cached camera, screen manager and sprite.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicVoidSprite : VD_Logic 
{
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	
	public float displacement = 50.0f;
	public float voidCameraSpeed = 50.0f;
	public float startVoidSpeed = 70.0f;
	public float voidStartToChaseSpeed = 40.0f;
	public float voidChangeToEatScreenSpeed = 30.0f;
	public float voidEatScreenSpeed = 150.0f;
	
	public float voidPhysicsXOffset = 20.0f;
	
	private VD_PhysicsTrigger physicsTrigger;
	
	private VD_LogicChangeLevel[] changeLevels;
	
	private Vector3 voidMoveDirection;
	/// <summary>
	/// Index into screenManager.screenCentersSortedByX of the center the camera is heading to; it
	/// can equal the list count after SetVoidScreenCenter when no center lies at or right of the
	/// camera.
	/// </summary>
	private int currentVoidMoveScreenCenter;
	private float currentVoidCameraSpeed;
	/// <summary>
	/// Target of the current camera leg, compared with the camera position in GetNextCameraPosition
	/// to detect arrival or overshoot.
	/// </summary>
	private Vector3 targetCamPos;
	
	public float zPosition = -9.5f;
	
	private float spriteSizeX;

	/// <summary>
	/// Extra x added to the sprite in UpdatePosition: -spriteSizeX keeps it one sprite width
	/// further left, initialPositionOffset is its resting chase offset, and VoidEatScreen grows it
	/// up to the game width.
	/// </summary>
	private float currentPositionOffset;


	private bool initVoid;
	/// <summary>
	/// Half the difference between current and basic game widths; with it UpdatePosition yields
	/// camera x plus half the basic width, e.g. widths 1600 and 1280 give 160 and camX + 1280 - 800
	/// + 160 = camX + 640.
	/// </summary>
	public float initialPositionOffset;
	/// <summary>
	/// Set on entering VoidStart; afterwards Idle skips the slide-in and goes straight to
	/// VoidStartToChase.
	/// </summary>
	private bool hasDoneVoidStart;
	
	public bool isDestroyable = true;
	
	/// <summary>
	/// UpdateState does nothing on frames whose Time.deltaTime exceeds this, so one long frame
	/// cannot make the void jump forward.
	/// </summary>
	public float maxUpdateTime = 0.2f;
	
	private VD_GameCamera gameCamera;
	private VD_ScreenManager screenManager;
	
	private VD_MagentaBackgroundMoving magentaBackground1;
	private VD_MagentaBackgroundMoving magentaBackground2;
	
	private Vector3 initialPosition;
	
	/// <summary>
	/// When set, Chase accelerates toward Born's default max x velocity instead of settling at
	/// voidCameraSpeed.
	/// </summary>
	private bool bornSpeedModeActivated;
	
	private bool forceEatScreen;
	#region Change Level
	
	private bool isPaused;

	#endregion
	
	/// <summary>
	/// Set by GetNextCameraPosition once the camera passes the last screen center; read through
	/// HasArrivedToEndScreen.
	/// </summary>
	private bool endLevel;

	/// <summary>
	/// Calls VD_Logic.Reset directly, skipping this class's Reset, so the camera is not moved; the
	/// position restored is the one last stored by UpdateResolution, and the slide-in will play
	/// again.
	/// </summary>
	public void ResetToInitialState()
	{
		base.Reset();
		transform.position = initialPosition;
		
		hasDoneVoidStart = false;
		bornSpeedModeActivated = false;
	}
	
	public override void Reset()
	{
		base.Reset();
		forceEatScreen = false;
		
		// Only in void camera mode is the camera snapped back to the checkpoint x; after a
		// completed slide-in the sprite is then placed with zero offset.
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			ResetToPositionX( gameWorldManager.GetCurrentCheckPointRespawnPosition().x );
			
			if(hasDoneVoidStart)
			{
				currentPositionOffset = 0.0f;
				UpdatePosition();
			}
		}
		
		// Keeps the two magenta layers at fixed, distinct depths just below the sprite's
		// zPosition.
		magentaBackground1.transform.position = new Vector3(magentaBackground1.transform.position.x, magentaBackground1.transform.position.y, zPosition - 0.05f);
		magentaBackground2.transform.position = new Vector3(magentaBackground2.transform.position.x, magentaBackground2.transform.position.y, zPosition - 0.048f);
		
		SetChaseSpeedEqualToBornMaxWalkSpeed(false);
		
		// Cleared so a Disactivated void stays there until InitVoid is called again.
		initVoid = false;

		UpdateResolution();

		endLevel = false;
	}
	
	/// <summary>
	/// Recomputes layout for the current game size and overwrites initialPosition with the current
	/// transform position, so ResetToInitialState returns here afterwards.
	/// </summary>
	public void UpdateResolution()
	{
		SetSpriteSize();
		
		initialPosition = transform.position;
		initialPositionOffset = ((VD_ConfigurationManager.GetInstance().GetGameSize().x - VD_ConfigurationManager.GetInstance().GetBasicGameSize().x) * 0.5f);
		
		// GetNextCameraPosition may also advance the target index or set endLevel as a side
		// effect.
		gameCamera.transform.position = GetNextCameraPosition();

		Vector3 newPosInView = screenManager.CalculateScreenByPosition(gameCamera.transform.position, true).GetCameraCenter();
		// On the first leg the camera is held at or right of its screen's center and takes that
		// screen's center y.
		if(currentVoidMoveScreenCenter == 0)
		{
			gameCamera.ForceCameraPos( new Vector3( Mathf.Max(gameCamera.transform.position.x, newPosInView.x), newPosInView.y, gameCamera.cameraZ ) ); 
		}
		
		// Re-derives the offset from the new initialPositionOffset: hidden before the slide-in,
		// clamped during it, at rest while chasing; eat-screen states keep their progress.
		switch(currentState)
		{
			case LogicState.Disactivated:
				currentPositionOffset = -spriteSizeX;
				break;
			case LogicState.Idle:
				if(!hasDoneVoidStart)
				{
					currentPositionOffset = -spriteSizeX;
				}
				else
				{
					currentPositionOffset = initialPositionOffset;
				}
				break;
			case LogicState.VoidStart:
				if(currentPositionOffset >= initialPositionOffset)
				{
					currentPositionOffset = initialPositionOffset;
				}
				break;
			case LogicState.VoidStartToChase:
				currentPositionOffset = initialPositionOffset;
				break;
			case LogicState.Chase:
				currentPositionOffset = initialPositionOffset;
				break;
			case LogicState.VoidEatScreen:
				break;
			case LogicState.VoidEatScreenEnded:
				break;
			default:
				break;
		}
		
		// Re-aims from the moved camera; currentVoidMoveScreenCenter must be a valid index here.
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			SetVoidMoveDirection(screenManager.screenCentersSortedByX[currentVoidMoveScreenCenter]);
			UpdatePosition();
		}
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		gameCamera = FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		
		// screenManager must be cached before SetSpriteSize below, which reads it.
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;

		hasDoneVoidStart = false;
		
		physicsTrigger = GetComponentInChildren<VD_PhysicsTrigger>();
		
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();

		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		
		// Both named children must exist with VD_MagentaBackgroundMoving components, since Reset
		// repositions them.
		magentaBackground1 = transform.FindChild("VoidBackgroundMagentaFront").GetComponent<VD_MagentaBackgroundMoving>();
		magentaBackground2 = transform.FindChild("VoidBackgroundMagentaBack").GetComponent<VD_MagentaBackgroundMoving>();
		
		// Every level-change object in the scene is kept so IsLoadingLevel can test them on each
		// update.
		Object[] allLevelChange = FindObjectsOfType(typeof(VD_LogicChangeLevel));
		changeLevels = new VD_LogicChangeLevel[allLevelChange.Length];
		int i = 0;
		foreach(Object element in allLevelChange)
		{
			changeLevels[i] = (VD_LogicChangeLevel)element;
			i++;
		}
		
		SetSpriteSize();
		
		currentVoidMoveScreenCenter = 0;
	}
	
	/// <summary>
	/// Shifts each child PackedSprite so its left edge sits at -screenWidthFactorInPixels;
	/// spriteSizeX takes the width of the last such child found.
	/// </summary>
	private void SetSpriteSize()
	{
		for(int i = 0; i < transform.GetChildCount(); ++i)
		{
			PackedSprite packedSprite = transform.GetChild(i).GetComponent<PackedSprite>();
			if(packedSprite != null)
			{
				packedSprite.offset = new Vector3(-screenManager.screenWidthFactorInPixels + packedSprite.width * 0.5f, packedSprite.offset.y, packedSprite.offset.z);
				spriteSizeX = packedSprite.width;
			}
		}
	}
	
	public void SetChaseSpeedEqualToBornMaxWalkSpeed(bool activated)
	{
		bornSpeedModeActivated = activated;
	}

	/// <summary>
	/// True as soon as any level change is loading; with none in the scene it is false.
	/// </summary>
	private bool IsLoadingLevel()
	{
		for(int i = 0; i < changeLevels.Length; ++i)
		{
			if(changeLevels[i].IsLoadingLevel())
			{
				return true;
			}
		}
		return false;
	}
	
	public bool HasArrivedToEndScreen()
	{
		return endLevel;
	}
	
	/// <summary>
	/// Unit direction in the XY plane from the camera to p, z ignored; if the camera already sits
	/// on p the vector is zero and the equality test in GetNextCameraPosition advances to the next
	/// center.
	/// </summary>
	private void SetVoidMoveDirection(Vector3 p)
	{
		targetCamPos = p;
		voidMoveDirection.x = p.x - gameCamera.transform.position.x;
		voidMoveDirection.y = p.y - gameCamera.transform.position.y;
		voidMoveDirection.z = 0;
		voidMoveDirection.Normalize();
	}
	
	public void SetVoidScreenCenter()
	{
		currentVoidMoveScreenCenter = CalculateCurrentVoidScreenCenter();
	}
	
	/// <summary>
	/// Returns the first center whose x is at or right of the camera, or the list count when none
	/// is, e.g. centers at 0, 1280, 2560 and camera x 900 give 1.
	/// </summary>
	private int CalculateCurrentVoidScreenCenter()
	{
		int currentVoidMoveScreenCenterAux = screenManager.screenCentersSortedByX.Count;
		bool found = false;
		for(int i = 0; (i < screenManager.screenCentersSortedByX.Count) && (!found); ++i)
		{
			if(screenManager.screenCentersSortedByX[i].x >= gameCamera.transform.position.x)
			{
				found = true;
				currentVoidMoveScreenCenterAux = i;
			}
		}
		return currentVoidMoveScreenCenterAux;
	}
	
	/// <summary>
	/// Returns where the camera should be after this frame without moving it; movement happens only
	/// in VoidStartToChase and Chase, e.g. speed 50 and deltaTime 0.02 give one unit along
	/// voidMoveDirection.
	/// </summary>
	public Vector3 GetNextCameraPosition()
	{
		Vector3 newCameraPosition = gameCamera.transform.position;
		//Only update when is not paused
		if(canUpdate)
		{
			newCameraPosition = gameCamera.transform.position;
			if(currentVoidMoveScreenCenter < screenManager.screenCentersSortedByX.Count)
			{		
				if(currentState == LogicState.VoidStartToChase || currentState == LogicState.Chase)
				{
					newCameraPosition += Time.deltaTime * voidMoveDirection * currentVoidCameraSpeed;
				}
				
				// Arrived means sitting on the target or having passed it on either axis in the
				// direction of travel, tested on the camera position before this frame's step.
				if( (gameCamera.transform.position.y == targetCamPos.y && gameCamera.transform.position.x == targetCamPos.x) || (voidMoveDirection.y > 0 && gameCamera.transform.position.y > targetCamPos.y) || (voidMoveDirection.y < 0 && gameCamera.transform.position.y < targetCamPos.y) || (voidMoveDirection.x > 0 && gameCamera.transform.position.x > targetCamPos.x) || (voidMoveDirection.x < 0 && gameCamera.transform.position.x < targetCamPos.x) )
				{	
					currentVoidMoveScreenCenter++;
					if(currentVoidMoveScreenCenter < screenManager.screenCentersSortedByX.Count)
					{
						SetVoidMoveDirection(screenManager.screenCentersSortedByX[currentVoidMoveScreenCenter]);
					}
					else
					{
						// Past the last center the index stays on the final one and endLevel is
						// raised, which makes ChangeToVoidEatScreenState report true.
						currentVoidMoveScreenCenter = screenManager.screenCentersSortedByX.Count - 1;
						endLevel = true;
					}
				}
			}
		}
		
		return newCameraPosition;
	}
	
	/// <summary>
	/// Chase lowers currentVoidCameraSpeed toward this at voidStartToChaseSpeed per second, or
	/// snaps up to it if below.
	/// </summary>
	public void SetSpeed(float newSpeed)
	{
		voidCameraSpeed = newSpeed;
	}
	
	/// <summary>
	/// Places the camera at x at the sprite's current y, picks the first center not left of it
	/// clamped to the last, then aligns sprite, kill trigger and camera y to the screen the camera
	/// lands in.
	/// </summary>
	public void ResetToPositionX( float x )
	{	
		
		gameCamera.ForceCameraPos( new Vector3( x, transform.position.y, gameCamera.cameraZ ) );
		
		SetVoidScreenCenter();
		currentVoidMoveScreenCenter = Mathf.Min(currentVoidMoveScreenCenter, screenManager.screenCentersSortedByX.Count - 1);
		SetVoidMoveDirection(screenManager.screenCentersSortedByX[currentVoidMoveScreenCenter]);
		
		sprite.SetAnimation("Idle");
		
		UpdatePosition();
		
		UpdateKillTriggerPosition();
		
		Vector3 newPosInView = screenManager.CalculateScreenByPosition(gameCamera.transform.position, true).GetCameraCenter();
		if(currentVoidMoveScreenCenter == 0)
		{
			gameCamera.ForceCameraPos( new Vector3( Mathf.Max(gameCamera.transform.position.x, newPosInView.x), newPosInView.y, gameCamera.cameraZ ) ); 
		}
		else
		{
			gameCamera.ForceCameraPos( new Vector3( (gameCamera.transform.position.x), newPosInView.y, gameCamera.cameraZ ) ); 
		}
	}
	
	/// <summary>
	/// x is camera x + basic width - half the game width + currentPositionOffset; y follows the
	/// camera and z is kept.
	/// </summary>
	public void UpdatePosition()
	{
		Vector3 newPosition;
		newPosition.y = gameCamera.transform.position.y;
		newPosition.z = transform.position.z;
		newPosition.x = gameCamera.transform.position.x + VD_ConfigurationManager.GetInstance().GetBasicGameSize().x - (VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5f);

		transform.position = newPosition;
		
		transform.position = new Vector3(transform.position.x + currentPositionOffset , transform.position.y, transform.position.z);
	}
	
	public void ForceEatScreen()
	{
		forceEatScreen = true;
	}
	
	/// <summary>
	/// Any of these ends the chase: Born missing, dead, fallen or deactivated, the last screen
	/// reached, ForceEatScreen called, or a level change loading.
	/// </summary>
	protected virtual bool ChangeToVoidEatScreenState()
	{
		return gameWorldManager.GetBorn() == null || gameWorldManager.GetBorn().GetCurrentState() == LogicState.Die || gameWorldManager.GetBorn().GetCurrentState() == LogicState.DieByFalling || gameWorldManager.GetBorn().GetCurrentState() == LogicState.Disactivated || HasArrivedToEndScreen() || forceEatScreen || IsLoadingLevel();
	}
	
	private void UpdateKillTriggerPosition()
	{		
		// The kill trigger trails the sprite by 1.5 screen-width factors, shifted right by
		// voidPhysicsXOffset.
		physicsTrigger.MoveToPosition(new Vector3(transform.position.x - screenManager.screenWidthFactorInPixels * 1.5f + voidPhysicsXOffset, transform.position.y, transform.position.z));
		physicsTrigger.Move();
		physicsTrigger.UpdateControlVars();
	}
	
	public void InitVoid()
	{
		initVoid = true;
	}

	protected override LogicState UpdateState()
	{
		// Outside void camera mode or on frames over maxUpdateTime the state is kept unchanged.
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid && Time.deltaTime <= maxUpdateTime)
		{
			UpdateKillTriggerPosition();

			switch(currentState)
			{
				case LogicState.Disactivated:
					if(initVoid)
					{
						return LogicState.Idle;
					}
					break;
				case LogicState.Idle:
					{
						if(!hasDoneVoidStart)
						{
							UpdatePosition();
							return LogicState.VoidStart;
						}
						else
						{
							currentPositionOffset = initialPositionOffset;
							UpdatePosition();
							return LogicState.VoidStartToChase;
						}
					}
				case LogicState.VoidStart:
					UpdatePosition();
					// Slides in at startVoidSpeed per second from -spriteSizeX until
					// initialPositionOffset.
					currentPositionOffset += Time.deltaTime * startVoidSpeed;
					if(ChangeToVoidEatScreenState())
					{
						return LogicState.VoidEatScreen;
					}
					if(currentPositionOffset >= initialPositionOffset)
					{
						currentPositionOffset = initialPositionOffset;
						return LogicState.VoidStartToChase;
					}
					break;
				case LogicState.VoidStartToChase:
					UpdatePosition();
					
					// Ramps the camera speed up from zero; reaching voidCameraSpeed wins over an
					// eat-screen condition in the same frame.
					currentVoidCameraSpeed += Time.deltaTime * voidStartToChaseSpeed;
					if(currentVoidCameraSpeed >= voidCameraSpeed)
					{
						currentVoidCameraSpeed = voidCameraSpeed;
						return LogicState.Chase;
					}
					
					if(ChangeToVoidEatScreenState())
					{
						return LogicState.VoidEatScreen;
					}
					break;
				case LogicState.Chase:
					if(bornSpeedModeActivated)
					{
						// Dividing by Time.timeScale makes the ramp follow real time under slow
						// motion; a zero timeScale skips it to avoid dividing by zero.
						if(Time.timeScale != 0)
						{
							currentVoidCameraSpeed += Time.deltaTime * voidStartToChaseSpeed * (1.0f/Time.timeScale);
						}
						if(currentVoidCameraSpeed >= gameWorldManager.GetBorn().GetBornPhysics().maxVelocityDefault.x)
						{
							currentVoidCameraSpeed = gameWorldManager.GetBorn().GetBornPhysics().maxVelocityDefault.x;
						}
					}
					else
					{
						currentVoidCameraSpeed -= Time.deltaTime * voidStartToChaseSpeed;
						if(currentVoidCameraSpeed <= voidCameraSpeed)
						{
							currentVoidCameraSpeed = voidCameraSpeed;
						}
					}
					UpdatePosition();
					if(ChangeToVoidEatScreenState())
					{
						return LogicState.VoidEatScreen;
					}
					break;
				case LogicState.VoidEatScreen:
					UpdatePosition();
					// Accelerates at voidChangeToEatScreenSpeed per second up to
					// voidEatScreenSpeed, and the offset grows by that speed until it reaches the
					// game width.
					currentVoidCameraSpeed += Time.deltaTime * voidChangeToEatScreenSpeed;
					if(currentVoidCameraSpeed >= voidEatScreenSpeed)
					{
						currentVoidCameraSpeed = voidEatScreenSpeed;
					}
					currentPositionOffset += Time.deltaTime * currentVoidCameraSpeed;

					if(currentPositionOffset >= VD_ConfigurationManager.GetInstance().GetGameSize().x)
					{
						currentPositionOffset = VD_ConfigurationManager.GetInstance().GetGameSize().x;
						return LogicState.VoidEatScreenEnded;
					}
					break;
				case LogicState.VoidEatScreenEnded:
					break;
				default:
					break;
			}
		}
		return currentState;
	}

	
	/// <summary>
	/// Sets the offset and speed each state starts from before handing over to the base class.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.Disactivated:
				currentPositionOffset = -spriteSizeX;
				break;
			case LogicState.Idle:
				currentPositionOffset = -spriteSizeX;
				currentVoidCameraSpeed = 0;
				break;
			case LogicState.VoidStart:
				// Marked on entry so a later Idle after Reset skips the slide-in.
				hasDoneVoidStart = true;
				currentPositionOffset = -spriteSizeX;
				currentVoidCameraSpeed = 0;
				break;
			case LogicState.VoidStartToChase:
				currentVoidCameraSpeed = 0;
				break;
			case LogicState.Chase:
				currentPositionOffset = initialPositionOffset;
				currentVoidCameraSpeed = voidCameraSpeed;
				break;
			case LogicState.VoidEatScreen:
				// Clears the request once the eat-screen state has been entered.
				forceEatScreen = false;
				break;
			case LogicState.VoidEatScreenEnded:
				break;
			default:
				break;
		}
		base.ChangeState(newState);
	}
}
