/*
 * Runs a checkpoint's life as a state machine driven by UpdateState: it waits to be activated,
 * flashes its Fugunas object up to maxFugunasScale, then clears the level's paintings outward from
 * the respawn node in a growing square, and restores itself to an idle, coloured state.
 * ChangeState runs each state's Start method once, and UpdateState calls the matching Update
 * method each frame until it reports done. The removal passes go through VD_PhysicsManager, and
 * quads fed back through AddRemovingQuad are painted by the local VD_TerrainPainter at a limited
 * rate per frame. RespawnBorn later puts the Born back at the respawn node with the born type
 * saved for this checkpoint.
 */
using UnityEngine;
using System;

public class VD_LogicCheckPoint : VD_LogicBornTrigger
{
	#region FIELDS

	protected float timeToResetState = 0.3f;

	protected VD_PhysicsManager physicsManager;
	protected VD_HudPalette hudPalette;
	protected VD_LogicBornAura bornAura;
	protected VD_BrushManager brushManager;
	protected VD_HudManager hudM;

	// Effect
	public float minFugunasScale;
	public float maxFugunasScale = 800;
	public float removingPaintingsFugunasScaleMin = 20;
	public float removingPaintingsFugunasScaleMax = 40;
	public float fugunassGrowSpeedWhenFlash = 10;
	public float fugunassGrowSpeedWhenRemoving = 2;
	public float minimumFugunasGrowSpeed = 3000;
	public float fugunasZ = -9.6f;
	protected Transform respawnNode;
	protected GameObject checkPointInsider;
	protected GameObject checkPointStars;
	protected GameObject checkPointFugunas;
	public float removingEffectDistance = 1000; // In meters
	public float startingRemovingEffectDistance = 200; // In meters
	public float removingEffectQuadGrowthSpeed = 5; // In meters per second
	public float removingEffectIncrWhenPaintingsNotFound = 25; // In meters
	/// <summary>
	/// Per-second step used by UpdateFugunasScale. It is set only by SetFugunasSpeed, so it keeps
	/// the last speed set (the flash or removing speed) into later states.
	/// </summary>
	private float currentFugunasGrowSpeed;
	/// <summary>
	/// Half-size of the removal square around the respawn node. It starts at
	/// startingRemovingEffectDistance and only grows, clamped to removingEffectDistance.
	/// </summary>
	private float currentRemovingEffectDistance;
	public float insiderGrowSpeed = 20;
	public float timeToMakeHudElementAppear = 2;
	public Color debugSphereColor = Color.blue;
	public float idleInsiderSpeed = 15;
	public float activatedInsiderSpeed = 30;
	public float changeColorSpeed = 1;
	public float changeColorIntervalTime = 1;
	/// <summary>
	/// Share of the checkpoint colour in the frame tint. The rest is white: 0.5 turns pure red
	/// (1,0,0,1) into (1,0.5,0.5,1).
	/// </summary>
	public float colorPerc = 0.5f;
	private float elapsedColorIntervalTime;
	private Color currentColor;
	private Color targetColor;
	private VD_GraphicsSprite sprite;
	/// <summary>
	/// The Fugunas and insider targets are reached over several frames by the Update methods, or at
	/// once by the Force methods.
	/// </summary>
	private float targetFugunasScale;
	private Vector3 targetInsiderScale;
	private Vector3 initialInsiderScale;
	public bool startingCheckPoint;

	// Removing painting effect
	protected VD_TerrainPainter terrainPainter;
	/// <summary>
	/// Upper limit for the adaptive per-frame cap below. Each UpdateState resets
	/// removingQuadsAddedThisFrame to 0 before any quad is counted.
	/// </summary>
	public int maxNumberOfRemovingQuadsAddedPerFrame = 6;
	private int currentNumberOfRemovingQuadsAddedPerFrame = 6;
	private bool modifiedRemovingQuads;
	private int removingQuadsAddedThisFrame;

	// Respawn
	public bool forceRespawnWithTeleport;
	private BornType bornTypeWhenSaved;
	private CameraMode cameraModeWhenSaved;
	public bool activateAutoMove;
	public MoveDirection autoMoveDirection;
	public bool startLookingRightAfterReset = true;
	public bool nextLandIsCrash;

	// Screen quads
	private VD_Quad screenQuad;
	/// <summary>
	/// Extra factor added to the 2x used to size the physics removal pass. With 0.7 the side is 2.7
	/// times (current distance + brush width).
	/// </summary>
	public float physicsExtraMarginPerc = 0.7f;
	private VD_Quad removingAllPaintingsQuadPhysics;
	#endregion

	#region UPDATE

	/// <summary>
	/// Returns the state for this frame. Activation moves to Flash (or straight to Disactivated for
	/// a starting checkpoint), Flash moves to RemoveAllPainting once the Fugunas reaches its scale,
	/// RemoveAllPainting moves to Restoring, and Restoring moves to Disactivated. Disactivated and
	/// Hide never leave by themselves.
	/// </summary>
	protected override LogicState UpdateState()
	{
		// Cleared first so AddRemovingQuad calls made during this frame's removal pass are counted
		// against the cap from zero.
		removingQuadsAddedThisFrame = 0;

		switch(currentState)
		{
		case LogicState.NeverActivated:
			if(IsActivated())
			{
				gameWorldManager.SetCurrentCheckPoint(this);
				// From now on the initial state is Disactivated instead of the Hide or
				// NeverActivated start, so the checkpoint stays activated.
				initialState = LogicState.Disactivated;
				return (startingCheckPoint ? LogicState.Disactivated : LogicState.Flash);
			}
			break;
		case LogicState.Disactivated:

			break;
		case LogicState.Hide:
			break;
		case LogicState.RemoveAllPainting:
			if(UpdateRemoveAllPainting())
			{
				return LogicState.Restoring;
			}
			break;
		case LogicState.Flash:
			if(UpdateFlash())
			{
				return LogicState.RemoveAllPainting;
			}
			break;
		case LogicState.Restoring:
			if(UpdateRestoring())
			{
				return LogicState.Disactivated;
			}
			break;
		}

		return currentState;
	}

	/// <summary>
	/// Each state's setup runs before currentState is assigned, so the Start methods still see the
	/// previous state.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.NeverActivated:
			SetDisactivatedColor();
			ForceToTargetColor();
			SetCheckPointInsiderSpeed(idleInsiderSpeed);
			SetInsiderScale(initialInsiderScale);
			sprite.SetAnimation("Idle");
			break;
		case LogicState.Disactivated:
			SetCheckPointInsiderSpeed(idleInsiderSpeed);
			sprite.SetAnimation("Idle");
			SetActivatedColor();
			ForceToTargetColor();
			SetFugunasScale(minFugunasScale);
			// Disactivated snaps scale, colour and insider at once instead of animating, so
			// entering it through a reset shows the final look in one frame.
			ForceFugunasScale();
			SetInsiderScale(initialInsiderScale);
			ForceInsiderScale();
			break;
		case LogicState.Hide:
			break;
		case LogicState.RemoveAllPainting:
			StartRemoveAllPainting();
			break;
		case LogicState.Flash:
			StartFlash();
			break;
		case LogicState.Restoring:
			StartRestoring();
			break;
		}

		currentState = newState;
	}
	#endregion

	#region TERRAIN PAINTER
	/// <summary>
	/// The base call always receives the quad, but only the first
	/// currentNumberOfRemovingQuadsAddedPerFrame quads in a frame are also painted here. Later
	/// quads in the same frame are not painted by this painter.
	/// </summary>
	public override void AddRemovingQuad(Vector2 position, TerrainColor removingQuadColor)
	{
		base.AddRemovingQuad(position, removingQuadColor);
		if(removingQuadsAddedThisFrame < currentNumberOfRemovingQuadsAddedPerFrame)
		{
			removingQuadsAddedThisFrame++;
			modifiedRemovingQuads = true;
			// Painted at fixed z -5.6 under the respawn node transform.
			terrainPainter.PaintRemovingQuad(removingQuadColor, false, new Vector3(position.x, position.y, -5.6f), respawnNode);
		}
	}

	/// <summary>
	/// Pending quad changes are applied before the paintings are advanced, and only while the flag
	/// is set.
	/// </summary>
	private void UpdateTerrainPainter()
	{
		if(modifiedRemovingQuads)
		{
			terrainPainter.ApplyChanges();
		}
		terrainPainter.UpdatePaintings();
	}
	#endregion

	#region REMOVE ALL PAINTINGS

	/// <summary>
	/// Removes every painting outside a square of side 2*removingEffectDistance centred on the
	/// respawn point. In CameraPlane mode the square is clipped to screenQuad and rebuilt from the
	/// clipped bounds. Example: a ±1000 square against a screen spanning x -300..300 and y
	/// -200..200 becomes a 600 by 400 quad centred at (0,0).
	/// </summary>
	private bool RemovePaintsOutsideRemoveRadium()
	{
		VD_Quad radiumQuad = new VD_Quad(new Vector3(GetRespawnPosition().x, GetRespawnPosition().y, 0), removingEffectDistance*2, removingEffectDistance*2);

		if(gameWorldManager.GetCameraMode() == CameraMode.CameraPlane)
		{
			if(radiumQuad.topBound > screenQuad.topBound)
				radiumQuad.topBound = screenQuad.topBound;
			if(radiumQuad.bottomBound < screenQuad.bottomBound)
				radiumQuad.bottomBound = screenQuad.bottomBound;
			if(radiumQuad.rightBound > screenQuad.rightBound)
				radiumQuad.rightBound = screenQuad.rightBound;
			if(radiumQuad.leftBound < screenQuad.leftBound)
				radiumQuad.leftBound = screenQuad.leftBound;

			// Rebuilt from center, width and height so the quad passed on is made by the
			// constructor from the clipped bounds.
			radiumQuad = new VD_Quad(new Vector3((radiumQuad.rightBound+radiumQuad.leftBound)*0.5f,(radiumQuad.bottomBound+radiumQuad.topBound)*0.5f,0), Mathf.Abs(radiumQuad.rightBound-radiumQuad.leftBound), Mathf.Abs(radiumQuad.topBound-radiumQuad.bottomBound));
		}

		bool finishedPhysicsUpdate = physicsManager.RemovePaintingsOutsideQuad(RemovePaintingsMode.GraphicsAndPhysics, radiumQuad, true, true, -1, null, false);
		return finishedPhysicsUpdate;
	}

	/// <summary>
	/// Checks the full removingEffectDistance, not the current one, so removal continues while any
	/// painting is left in range.
	/// </summary>
	private bool HasPaintingsToRemove(float quadSize)
	{
		return physicsManager.HasPaintingInsideRadium(GetRespawnPosition(), quadSize);
	}

	/// <summary>
	/// Removes paintings inside a square of side quadSize around the respawn point and returns
	/// whether the physics manager reports the pass finished. quadSize*0.5 is passed on together
	/// with this checkpoint.
	/// </summary>
	private bool RemovePaints(RemovePaintingsMode removePaintMode, float quadSize)
	{
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraVoid && removePaintMode != RemovePaintingsMode.Physics)
		{
			// In CameraVoid the graphics passes use a square twice as wide. The physics pass keeps
			// its size.
			quadSize *= 2;
		}

		VD_Quad radiumQuad = new VD_Quad(new Vector3(GetRespawnPosition().x, GetRespawnPosition().y, 0), quadSize, quadSize);
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraPlane)
		{
			if(radiumQuad.topBound > screenQuad.topBound)
				radiumQuad.topBound = screenQuad.topBound;
			if(radiumQuad.bottomBound < screenQuad.bottomBound)
				radiumQuad.bottomBound = screenQuad.bottomBound;
			if(radiumQuad.rightBound > screenQuad.rightBound)
				radiumQuad.rightBound = screenQuad.rightBound;
			if(radiumQuad.leftBound < screenQuad.leftBound)
				radiumQuad.leftBound = screenQuad.leftBound;

			radiumQuad = new VD_Quad(new Vector3((radiumQuad.rightBound+radiumQuad.leftBound)*0.5f,(radiumQuad.bottomBound+radiumQuad.topBound)*0.5f,0), Mathf.Abs(radiumQuad.rightBound-radiumQuad.leftBound), Mathf.Abs(radiumQuad.topBound-radiumQuad.bottomBound));
		}
		bool finishedPhysicsUpdate = physicsManager.RemovePaintingsInsideQuad(removePaintMode, radiumQuad, true, false, quadSize*0.5f, this, false);

		if(removePaintMode == RemovePaintingsMode.Physics)
		{
			// Only the physics pass quad is kept.
			removingAllPaintingsQuadPhysics = radiumQuad;
		}
		return finishedPhysicsUpdate;
	}

	/// <summary>
	/// Advances one frame of clearing. It is done only when the terrain painter has nothing left,
	/// the distance has reached its maximum, the insider has shrunk and the Hide animation has
	/// finished.
	/// </summary>
	private bool UpdateRemoveAllPainting()
	{
		bool done = terrainPainter.IsEmpty() && currentRemovingEffectDistance >= removingEffectDistance;
		bool insiderScaleIsDone = UpdateInsiderScale();
		bool spriteAnimationIsDone = sprite.IsAnimationDone();

		// Increase the radium
		currentRemovingEffectDistance+=Time.deltaTime*removingEffectQuadGrowthSpeed;
		if(currentRemovingEffectDistance > removingEffectDistance)
		{
			currentRemovingEffectDistance = removingEffectDistance;
		}

		// Graphic and physic removing paintings
		bool finishedPhysicsUpdate = !HasPaintingsToRemove(removingEffectDistance);

		if(!finishedPhysicsUpdate)
		{
			// The graphics pass covers a square of side 2*currentRemovingEffectDistance, so the
			// distance acts as its half-side.
			finishedPhysicsUpdate = RemovePaints(RemovePaintingsMode.Graphics, currentRemovingEffectDistance*2);
			
			// While a pass is not finished, the square widens by
			// removingEffectIncrWhenPaintingsNotFound and the pass is retried in the same frame.
			// Example: 200 then 225, 250 … up to removingEffectDistance. The loop ends at the
			// latest when the clamp reaches the maximum.
			while(!finishedPhysicsUpdate && currentRemovingEffectDistance < removingEffectDistance)
			{
				currentRemovingEffectDistance+=removingEffectIncrWhenPaintingsNotFound;
				if(currentRemovingEffectDistance > removingEffectDistance)
				{
					currentRemovingEffectDistance = removingEffectDistance;
				}
				finishedPhysicsUpdate = RemovePaints(RemovePaintingsMode.Graphics, currentRemovingEffectDistance*2);
			}
			
			if(finishedPhysicsUpdate)
			{
				// The physics pass runs only after a finished graphics pass, with a margin of one
				// brush width. Example: distance 300 and brush width 10 give a side of 310*2.7 =
				// 837.
				RemovePaints(RemovePaintingsMode.Physics, (currentRemovingEffectDistance + brushManager.brushWidth) * (2+physicsExtraMarginPerc));
			}
		}
		else
		{
			// Nothing left anywhere in range, so the radius jumps to its maximum to let the state
			// finish.
			currentRemovingEffectDistance = removingEffectDistance;
		}

		// Adapt the number of paints per frame (when generating graphics quads)
		if(removingQuadsAddedThisFrame == currentNumberOfRemovingQuadsAddedPerFrame)
		{
			currentNumberOfRemovingQuadsAddedPerFrame--;
			if(currentNumberOfRemovingQuadsAddedPerFrame < 1)
			{
				currentNumberOfRemovingQuadsAddedPerFrame = 1;
			}
		}
		else
		{
			currentNumberOfRemovingQuadsAddedPerFrame++;
			if(currentNumberOfRemovingQuadsAddedPerFrame > maxNumberOfRemovingQuadsAddedPerFrame)
			{
				currentNumberOfRemovingQuadsAddedPerFrame = maxNumberOfRemovingQuadsAddedPerFrame;
			}
		}

		// Update worldManager
		gameWorldManager.UpdateCheckPointEffect();

		// Update paintings
		UpdateTerrainPainter();

		// Update fugunas scale
		if(UpdateFugunasScale())
		{
			SetFugunasSpeed(fugunassGrowSpeedWhenRemoving);
			if(targetFugunasScale == removingPaintingsFugunasScaleMax)
			{
				SetFugunasScale(removingPaintingsFugunasScaleMin);
			}
			else
			{
				SetFugunasScale(removingPaintingsFugunasScaleMax);
			}
		}

		// Computed after this frame's removal and painting, so the result reflects them.
		done = terrainPainter.IsEmpty() && currentRemovingEffectDistance >= removingEffectDistance;

		return done && insiderScaleIsDone && spriteAnimationIsDone;
	}

	/// <summary>
	/// Entered from Flash. It stops the physics manager's BrownStuff updates until UpdateRestoring
	/// turns them back on. It starts the world effect under this object's instance id and sets the
	/// removal square back to its starting size. It also clears everything outside the largest
	/// square once, before the per-frame growth starts.
	/// </summary>
	public void StartRemoveAllPainting()
	{
		physicsManager.SetCanUpdateBrownStuff(false);
		gameWorldManager.StartCheckPointEffect(GetInstanceID(), this);
		sprite.SetAnimation("Hide", true, false);
		// Shrinks the insider on x and y while keeping its original z.
		SetInsiderScale(new Vector3(0, 0, initialInsiderScale.z));
		SetFugunasScale(removingPaintingsFugunasScaleMin);
		currentRemovingEffectDistance = startingRemovingEffectDistance;
		currentNumberOfRemovingQuadsAddedPerFrame = maxNumberOfRemovingQuadsAddedPerFrame;

		RemovePaintsOutsideRemoveRadium();
	}

	/// <summary>
	/// In CameraPlane mode a quad qualifies if it overlaps the screen around the respawn point.
	/// Otherwise all four corners must lie strictly within removingEffectDistance of the respawn
	/// node, measured as 3D distance.
	/// </summary>
	public bool CanPaintQuadWhenRemovingAllPaintings(VD_Quad paintQuad)
	{
		if(gameWorldManager.GetCameraMode() == CameraMode.CameraPlane)
		{
			return screenQuad.Overlaps(paintQuad);
		}
		else
		{
			return
				Vector3.Distance(paintQuad.topLeft, respawnNode.transform.position) < removingEffectDistance &&
				Vector3.Distance(paintQuad.topRight, respawnNode.transform.position) < removingEffectDistance &&
				Vector3.Distance(paintQuad.bottomLeft, respawnNode.transform.position) < removingEffectDistance &&
				Vector3.Distance(paintQuad.bottomRight, respawnNode.transform.position) < removingEffectDistance;
		}
	}
	#endregion

	#region FLASH

	/// <summary>
	/// Sets the Fugunas growing at the flash speed toward maxFugunasScale. UpdateFlash ends the
	/// state when that scale is reached.
	/// </summary>
	private void StartFlash()
	{
		SetFugunasSpeed(fugunassGrowSpeedWhenFlash);
		gameWorldManager.PlayFx("Checkpoint", GetFxGameObject());
		SetFugunasScale(maxFugunasScale);
		SetCheckPointInsiderSpeed(activatedInsiderSpeed);
	}

	private bool UpdateFlash()
	{
		return UpdateFugunasScale();
	}
	#endregion

	#region RESTORING

	/// <summary>
	/// Clears the painting objects, repaints the automatic paints and ends the world effect started
	/// with the same instance id. It then animates the checkpoint back to its idle look.
	/// </summary>
	private void StartRestoring()
	{
		SetActivatedColor();
		physicsManager.DeleteAllPaintingObjects(false);
		physicsManager.RepaintAllAutoPaints();
		gameWorldManager.EndCheckPointEffect(GetInstanceID());
		SetFugunasScale(minFugunasScale);
		// Same Hide animation as on entering removal, with the last flag set the other way.
		sprite.SetAnimation("Hide", true, true);
		SetCheckPointInsiderSpeed(idleInsiderSpeed);
		SetInsiderScale(initialInsiderScale);
		framesSinceStartCheckpointRestoring = 0;
	}

	/// <summary>
	/// Counts UpdateRestoring calls so BrownStuff updates resume only from the third call on. The
	/// first two calls raise it from 0 to 2.
	/// </summary>
	private int framesSinceStartCheckpointRestoring;

	private bool UpdateRestoring()
	{
		// An Idle animation already playing counts as done, so the switch to Idle below happens at
		// most once.
		bool animationIsDone = (sprite.IsAnimationDone() || sprite.GetCurrentAnimation().CompareTo("Idle") == 0);
		if(animationIsDone && sprite.GetCurrentAnimation().CompareTo("Idle") != 0)
		{
			sprite.SetAnimation("Idle");
		}
		bool insiderScaleIsDone = UpdateInsiderScale();
		bool fugunassScaleIsDone = UpdateFugunasScale();
		UpdateCheckPointColor();
		// The colour stepping clamps each channel to its target, so the colours become equal.
		bool colorChangeIsDone = (targetColor == currentColor);

		if(framesSinceStartCheckpointRestoring > 1)
		{
			physicsManager.SetCanUpdateBrownStuff(true);
		}
		else
		{
			framesSinceStartCheckpointRestoring++;
		}

		// Restoring ends only when animation, insider scale, Fugunas scale and colour have all
		// arrived.
		return animationIsDone && insiderScaleIsDone && fugunassScaleIsDone && colorChangeIsDone;
	}
	#endregion

	#region FUTUNAS

	private void SetFugunasSpeed(float speed)
	{
		currentFugunasGrowSpeed = speed;
	}
	private void SetFugunasScale(float scale)
	{
		targetFugunasScale = scale;
	}

	/// <summary>
	/// Moves the uniform Fugunas scale toward the target by deltaTime*speed, comparing only the x
	/// component. On overshoot it snaps all axes to the target. Returns true on arrival or when x
	/// already equals the target.
	/// </summary>
	private bool UpdateFugunasScale()
	{
		bool reachedTargetScale = false;

		if(targetFugunasScale < checkPointFugunas.transform.localScale.x)
		{
			checkPointFugunas.transform.localScale -= Time.deltaTime*currentFugunasGrowSpeed*Vector3.one;
			if(targetFugunasScale >= checkPointFugunas.transform.localScale.x)
			{
				checkPointFugunas.transform.localScale = Vector3.one * targetFugunasScale;
				reachedTargetScale = true;
			}
		}
		else if(targetFugunasScale > checkPointFugunas.transform.localScale.x)
		{
			checkPointFugunas.transform.localScale += Time.deltaTime*currentFugunasGrowSpeed*Vector3.one;
			if(targetFugunasScale <= checkPointFugunas.transform.localScale.x)
			{
				checkPointFugunas.transform.localScale = Vector3.one * targetFugunasScale;
				reachedTargetScale = true;
			}
		}
		else
		{
			reachedTargetScale = true;
		}

		return reachedTargetScale;
	}

	private void ForceFugunasScale()
	{
		checkPointFugunas.transform.localScale = Vector3.one * targetFugunasScale;
	}
	#endregion
	
	#region INSIDER

	private void SetInsiderScale(Vector3 scale)
	{
		targetInsiderScale = scale;
	}

	private void ForceInsiderScale()
	{
		// Applied in one frame, without the per-axis stepping.
		checkPointInsider.transform.transform.localScale = targetInsiderScale;
	}

	/// <summary>
	/// Steps x toward the target by deltaTime*insiderGrowSpeed and snaps on overshoot, leaving y
	/// and z alone. The Y and Z versions below mirror it.
	/// </summary>
	private bool UpdateInsiderScaleX()
	{
		bool reachedTargetScale = false;
		
		if(targetInsiderScale.x < checkPointInsider.transform.localScale.x)
		{
			checkPointInsider.transform.localScale = 
				new Vector3(checkPointInsider.transform.localScale.x-Time.deltaTime*insiderGrowSpeed,
				            checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.x >= checkPointInsider.transform.localScale.x)
			{
				checkPointInsider.transform.localScale = new Vector3(targetInsiderScale.x, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
				reachedTargetScale = true;
			}
		}
		else if(targetInsiderScale.x > checkPointInsider.transform.localScale.x)
		{
			checkPointInsider.transform.localScale = 
				new Vector3(checkPointInsider.transform.localScale.x+Time.deltaTime*insiderGrowSpeed,
				            checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.x <= checkPointInsider.transform.localScale.x)
			{
				checkPointInsider.transform.localScale = new Vector3(targetInsiderScale.x, checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z);
				reachedTargetScale = true;
			}
		}
		else
		{
			reachedTargetScale = true;
		}
		
		return reachedTargetScale;
	}

	private bool UpdateInsiderScaleY()
	{
		bool reachedTargetScale = false;

		if(targetInsiderScale.y < checkPointInsider.transform.localScale.y)
		{
			checkPointInsider.transform.localScale = 
				new Vector3(checkPointInsider.transform.localScale.x,
				            checkPointInsider.transform.localScale.y-Time.deltaTime*insiderGrowSpeed, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.y >= checkPointInsider.transform.localScale.y)
			{
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, targetInsiderScale.y, checkPointInsider.transform.localScale.z);
				reachedTargetScale = true;
			}
		}
		else if(targetInsiderScale.y > checkPointInsider.transform.localScale.y)
		{
			checkPointInsider.transform.localScale = 
				new Vector3(checkPointInsider.transform.localScale.x,
				            checkPointInsider.transform.localScale.y+Time.deltaTime*insiderGrowSpeed, checkPointInsider.transform.localScale.z);
			if(targetInsiderScale.y <= checkPointInsider.transform.localScale.y)
			{
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, targetInsiderScale.y, checkPointInsider.transform.localScale.z);
				reachedTargetScale = true;
			}
		}
		else
		{
			reachedTargetScale = true;
		}

		return reachedTargetScale;
	}

	private bool UpdateInsiderScaleZ()
	{
		bool reachedTargetScale = false;
		
		if(targetInsiderScale.z < checkPointInsider.transform.localScale.z)
		{
			checkPointInsider.transform.localScale = 
				new Vector3(checkPointInsider.transform.localScale.x,
				            checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z-Time.deltaTime*insiderGrowSpeed);
			if(targetInsiderScale.z >= checkPointInsider.transform.localScale.z)
			{
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y, targetInsiderScale.z);
				reachedTargetScale = true;
			}
		}
		else if(targetInsiderScale.z > checkPointInsider.transform.localScale.z)
		{
			checkPointInsider.transform.localScale = 
				new Vector3(checkPointInsider.transform.localScale.x,
				            checkPointInsider.transform.localScale.y, checkPointInsider.transform.localScale.z+Time.deltaTime*insiderGrowSpeed);
			if(targetInsiderScale.z <= checkPointInsider.transform.localScale.z)
			{
				checkPointInsider.transform.localScale = new Vector3(checkPointInsider.transform.localScale.x, checkPointInsider.transform.localScale.y, targetInsiderScale.z);
				reachedTargetScale = true;
			}
		}
		else
		{
			reachedTargetScale = true;
		}
		
		return reachedTargetScale;
	}

	/// <summary>
	/// All three axes are stepped every call, each in its own statement, so one finished axis does
	/// not stop the others from moving.
	/// </summary>
	private bool UpdateInsiderScale()
	{
		bool reachedTargetScaleX = UpdateInsiderScaleX();
		bool reachedTargetScaleY = UpdateInsiderScaleY();
		bool reachedTargetScaleZ = UpdateInsiderScaleZ();

		return reachedTargetScaleX && reachedTargetScaleY && reachedTargetScaleZ;
	}

	#endregion

	#region RESPAWN
	/// <summary>
	/// Restores the saved born type and places the Born at the respawn node's x and y with the
	/// world's bornZ, facing the configured side. The Born teleports in unless this is the starting
	/// checkpoint without forceRespawnWithTeleport. A starting checkpoint with nextLandIsCrash
	/// instead just starts the Born in the air.
	/// </summary>
	public void RespawnBorn()
	{
		gameWorldManager.SetBornType(bornTypeWhenSaved);
		gameWorldManager.GetBorn().SetInitialPosition(new Vector3(respawnNode.position.x, respawnNode.position.y, gameWorldManager.bornZ));
		if(startLookingRightAfterReset)
		{
			gameWorldManager.GetBorn().GetBornPhysics().SetNextMovement(MoveDirection.Right);
		}
		else
		{
			gameWorldManager.GetBorn().GetBornPhysics().SetNextMovement(MoveDirection.Left);
		}

		if(!startingCheckPoint || forceRespawnWithTeleport)
		{
			gameWorldManager.GetBorn().DoTeleportAppear(true);
			gameWorldManager.GetBorn().GetBornPhysics().SetOnAir();
			// Zero frames for grounding after the Born is set in the air.
			gameWorldManager.GetBorn().GetBornPhysics().SetFramesForGrounding(0);
		}
		else if(nextLandIsCrash)
		{
			gameWorldManager.GetBorn().GetBornPhysics().SetOnAir();
			gameWorldManager.GetBorn().GetBornPhysics().SetFramesForGrounding(0);
		}
		
		// Run after the position and air state are set, so particles and the current terrain are
		// taken from the respawn point.
		gameWorldManager.GetBorn().ResetLastParticlesPosition();
		gameWorldManager.GetBorn().GetBornPhysics().CalculateCurrentTerrain();

		if(activateAutoMove)
		{
			gameWorldManager.GetBorn().SetAutoMove(true, autoMoveDirection);
		}
		
		// Checked again after the terrain lookup, so every respawn with this flag, teleported or
		// not, gets NextLandIsCrash.
		if(nextLandIsCrash)
		{
			gameWorldManager.GetBorn().NextLandIsCrash();
		}
	}

	public void SetBornTypeWhenSaved(BornType bornType)
	{
		bornTypeWhenSaved = bornType;
	}
	
	public BornType GetBornTypeWhenSaved()
	{
		return bornTypeWhenSaved;
	}
	
	/// <summary>
	/// Only stored and returned here.
	/// </summary>
	public void SetCameraModeWhenSaved(CameraMode cameraMode)
	{
		cameraModeWhenSaved = cameraMode;
	}
	
	public CameraMode GetCameraModeWhenSaved()
	{
		return cameraModeWhenSaved;
	}
	#endregion

	#region COLOR

	/// <summary>
	/// Skips the gradual colour change and tints the frame at once.
	/// </summary>
	public void ForceToTargetColor()
	{
		currentColor = targetColor;
		SetFrameColor(currentColor);
	}

	/// <summary>
	/// Sets only the target, so the change shows through UpdateCheckPointColor or
	/// ForceToTargetColor.
	/// </summary>
	public void SetColor(TerrainColor color)
	{
		targetColor = gameWorldManager.GetAssetColor(color);
	}

	private void SetDisactivatedColor()
	{
		targetColor = Color.white;
	}

	private void SetActivatedColor()
	{
		targetColor = gameWorldManager.GetAssetColor(gameWorldManager.GetWorldColor());
	}

	/// <summary>
	/// Moves each RGBA channel toward the target by deltaTime*changeColorSpeed and clamps it there.
	/// Example: r 0.2 toward 1 at speed 1 with a 0.1 s frame gives 0.3. The materials are touched
	/// only when a channel actually changed.
	/// </summary>
	private void UpdateCheckPointColor()
	{
		elapsedColorIntervalTime += Time.deltaTime;

		Color prevColor = currentColor;
		if(currentColor.r > targetColor.r)
		{
			currentColor = new Color(currentColor.r-Time.deltaTime*changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			if(currentColor.r < targetColor.r)
			{
				currentColor.r = targetColor.r;
			}
		}
		else if(currentColor.r < targetColor.r)
		{
			currentColor = new Color(currentColor.r+Time.deltaTime*changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
			if(currentColor.r > targetColor.r)
			{
				currentColor.r = targetColor.r;
			}
		}

		if(currentColor.g > targetColor.g)
		{
			currentColor = new Color(currentColor.r, currentColor.g-Time.deltaTime*changeColorSpeed, currentColor.b, currentColor.a);
			if(currentColor.g < targetColor.g)
			{
				currentColor.g = targetColor.g;
			}
		}
		else if(currentColor.g < targetColor.g)
		{
			currentColor = new Color(currentColor.r, currentColor.g+Time.deltaTime*changeColorSpeed, currentColor.b, currentColor.a);
			if(currentColor.g > targetColor.g)
			{
				currentColor.g = targetColor.g;
			}
		}

		if(currentColor.b > targetColor.b)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b-Time.deltaTime*changeColorSpeed, currentColor.a);
			if(currentColor.b < targetColor.b)
			{
				currentColor.b = targetColor.b;
			}
		}
		else if(currentColor.b < targetColor.b)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b+Time.deltaTime*changeColorSpeed, currentColor.a);
			if(currentColor.b > targetColor.b)
			{
				currentColor.b = targetColor.b;
			}
		}

		if(currentColor.a > targetColor.a)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a-Time.deltaTime*changeColorSpeed);
			if(currentColor.a < targetColor.a)
			{
				currentColor.a = targetColor.a;
			}
		}
		else if(currentColor.a < targetColor.a)
		{
			currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a+Time.deltaTime*changeColorSpeed);
			if(currentColor.a > targetColor.a)
			{
				currentColor.a = targetColor.a;
			}
		}

		if(currentColor != prevColor)
		{
			SetFrameColor(currentColor);
		}
	}

	private void SetFrameColor(Color color)
	{
		// Tints the first material of both the insider and the stars with the same white-blended
		// colour.
		checkPointInsider.renderer.materials[0].SetColor("_Color", color*colorPerc + Color.white*(1.0f-colorPerc));
		checkPointStars.renderer.materials[0].SetColor("_Color", color*colorPerc + Color.white*(1.0f-colorPerc));
	}
	#endregion

	private void SetCheckPointInsiderSpeed(float speed)
	{
		checkPointInsider.GetComponent<AnimatedUV>().speed = speed;
	}

	#region
	/// <summary>
	/// Looks up managers and named children before anything else uses them. It stores the insider's
	/// authored scale as the idle size and moves the Fugunas to fugunasZ. screenQuad is computed
	/// once from the respawn position, so screen clipping always uses that screen. base.Initialize
	/// runs last, after initialState has been chosen.
	/// </summary>
	public override void Initialize()
	{
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
		bornAura = FindObjectOfType(typeof(VD_LogicBornAura)) as VD_LogicBornAura;

		checkPointInsider = this.transform.FindChild("CheckPointInsider").gameObject;
		checkPointStars = this.transform.FindChild("CheckPointStars").gameObject;
		sprite = checkPointStars.GetComponent<VD_GraphicsSprite>();
		checkPointFugunas = this.transform.FindChild("CheckPointFugunas").gameObject;
		checkPointFugunas.transform.position = new Vector3(checkPointFugunas.transform.position.x, checkPointFugunas.transform.position.y, fugunasZ);
		initialInsiderScale = checkPointInsider.transform.localScale;
		respawnNode = this.transform.FindChild("RespawnPosition");

		checkPointStars.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		// A starting checkpoint hides all its visuals and starts in Hide. Activation then takes it
		// straight to Disactivated.
		if(startingCheckPoint)
		{
			this.transform.FindChild("CheckPointFugunas").gameObject.active = false;
			this.transform.FindChild("CheckPointInsider").gameObject.active = false;
			this.transform.FindChild("CheckPointStars").gameObject.active = false;
			this.transform.FindChild("RamaBack").gameObject.active = false;
			this.transform.FindChild("RamaFront").gameObject.active = false;
			initialState = LogicState.Hide;
		}

		terrainPainter = GetComponent<VD_TerrainPainter>();
		terrainPainter.InitializeTerrainPainter(brushManager, null, physicsManager, brushManager.removingSpeed, brushManager.removingDistance, false);

		screenManager = (VD_ScreenManager)FindObjectOfType(typeof(VD_ScreenManager));
		screenQuad = screenManager.CalculateScreenByPosition(respawnNode.position, true).quadWithAddedSides;

		base.Initialize();
	}

	public override void Pause()
	{
		sprite.Pause();
		base.Pause();
	}

	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause();
	}

	public Vector3 GetRespawnPosition()
	{
		return respawnNode.position;
	}

	/// <summary>
	/// Drops the quad counter, the colour timer and local paintings before the base reset. The
	/// colour is then forced so the frame shows the target right away rather than fading.
	/// </summary>
	public override void Reset()
	{
		removingQuadsAddedThisFrame = 0;
		elapsedColorIntervalTime = 0;
		terrainPainter.DeletePaintings();
		base.Reset();
		ForceToTargetColor();
	}
	#endregion
}
