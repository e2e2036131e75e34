/*
 * Drives the cursor sprite through a state machine that follows painting, erasing, menus and the
 * "no paintings left" HUD warning. UpdateState picks the next state from the current one, the
 * brush manager, the menu manager and that HUD element, and ChangeState applies the new state's
 * sprite visibility and animation. Initialize must run first, because it fills every collaborator
 * reference that the other methods use. Cursor particles are spawned through ShowParticleEffect,
 * but only while Idle and only after the mouse has moved, at most once per
 * timeBetweenPaintParticles.
 */
using UnityEngine;

public class VD_LogicCursor : VD_Logic {
	
	/// <summary>
	/// Seconds between cursor particles. The timer only counts up during Idle updates.
	/// </summary>
	public float timeBetweenPaintParticles = 0.1f;
	
	/// <summary>
	/// Full width of the random offset on each axis. The offset is (Random.value - 0.5) times this,
	/// so 3 gives -1.5 to 1.5 around the cursor.
	/// </summary>
	public float particlePositionVariation = 3f;
	
	private VD_GraphicsSprite sprite;
	private VD_MenuManager menuManager;
	private VD_BrushManager brushManager;
	private VD_HudPalette hudPalette;
	private VD_HudElement hudNoPaintingsLeft;
	private VD_InputManager inputManager;
	
	public Material cursorParticlesMaterial;
	
	/// <summary>
	/// Time since the last particle. It is preloaded to timeBetweenPaintParticles on entering Idle,
	/// so the first particle needs no wait.
	/// </summary>
	private float currentTimeBetweenPaintParticles;
	/// <summary>
	/// Set on each Idle update when the world mouse position differs from the last recorded one.
	/// Reset clears it.
	/// </summary>
	private bool showParticleEffect;
	
	
	
	/// <summary>
	/// Finds its collaborators with scene searches. The scene must contain an object named
	/// HudNoPaintingsLeft with a VD_HudElement, or the GetComponent call has nothing to run on.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		sprite = GetComponent<VD_GraphicsSprite>();
		menuManager = FindObjectOfType(typeof(VD_MenuManager)) as VD_MenuManager;
		hudPalette = FindObjectOfType(typeof(VD_HudPalette)) as VD_HudPalette;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		hudNoPaintingsLeft = GameObject.Find("HudNoPaintingsLeft").GetComponent<VD_HudElement>();
	}
	
	
	public override void Reset()
	{
		base.Reset();
		showParticleEffect = false;
	}
	
	/// <summary>
	/// Clears live cursor particles and hides the sprite through Disactivated. UpdateState brings
	/// the cursor back via IdleStart once every hiding condition is cleared.
	/// </summary>
	public override void Pause()
	{
		base.Pause();
		gameWorldManager.FinishAllCursorParticles();
		ChangeState(LogicState.Disactivated);
	}
	
	/// <summary>
	/// Lets other objects force a state and its animation through ChangeState.
	/// </summary>
	public void SetState(LogicState newState)
	{
		ChangeState(newState);
	}
	
	/// <summary>
	/// Gives Disactivated if any hiding condition holds: a loading screen, the palette not in the
	/// HUD, the brush manager hiding the mouse, menu mode or the pause state. Otherwise it gives
	/// currentState, so callers test for inequality to see that the cursor must hide.
	/// </summary>
	public LogicState CheckMouseVisibility()
	{
		if (menuManager.IsLoadingScreenActive() ||  !hudPalette.isAddedToHudManager || !brushManager.IsMouseVisisble() || menuManager.IsMenuMode(menuManager.GetGameState()) || menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			return LogicState.Disactivated;
		}
		else return currentState;
	}
	
	/// <summary>
	/// Rate-limited spawn. With an interval of 0.1 at 60 fps, deltaTime is about 0.0167, so the
	/// timer reaches the interval about every sixth Idle frame.
	/// </summary>
	private void ShowPaintingParticleEffect()
	{
		if (currentTimeBetweenPaintParticles >= timeBetweenPaintParticles)
		{
			currentTimeBetweenPaintParticles = 0;
    	// The particle sits 0.05 off the cursor on z and is sized to 1.5 times the sprite width.
    	gameWorldManager.InitParticle(ParticleType.Cursor, TextAnchor.MiddleCenter, new Vector3(transform.position.x + (Random.value - 0.5f) * particlePositionVariation, 
                                        													transform.position.y + (Random.value - 0.5f) * particlePositionVariation,
                                        													transform.position.z + 0.05f), Quaternion.identity, sprite.GetWidth() * 1.5f);
		}    	
	}
	
	/// <summary>
	/// Called from outside. It only emits when the cursor is shown, the state is Idle and the mouse
	/// moved on the last Idle update.
	/// </summary>
	public void ShowParticleEffect()
	{
		if (!gameWorldManager.hideCursor && currentState == LogicState.Idle && showParticleEffect)
		{
			ShowPaintingParticleEffect();
		}
	}
	
	/// <summary>
	/// Returning currentState means no transition. Most states first defer to CheckMouseVisibility,
	/// so any hiding condition drops them straight to Disactivated, but the three NoPaintLeft
	/// states skip that check.
	/// </summary>
	protected override LogicState UpdateState()
	{
		LogicState tempMouseVisibility = CheckMouseVisibility();
		switch (currentState)
		{
			case LogicState.Disactivated: {
				// Leaves Disactivated only when no hiding condition holds and no stroke is in
				// progress. The way out is always the IdleStart animation.
				if (brushManager.IsMouseVisisble() && !menuManager.IsMenuMode(menuManager.GetGameState()) && !menuManager.IsPauseGameState(menuManager.GetGameState()) && hudPalette.isAddedToHudManager && !menuManager.IsLoadingScreenActive() && !brushManager.IsPainting())
					return LogicState.IdleStart;
			break;
			}
			case LogicState.Idle: {
				currentTimeBetweenPaintParticles += Time.deltaTime;
				// Movement is measured here, before the visibility check, so the flag stays
				// current even on the update that leaves Idle.
				showParticleEffect = inputManager.GetWorldMousePosition() - inputManager.GetLastWorldMousePosition() != Vector3.zero;
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				// Priority order: the no-paint warning first (unless Black is selected), then
				// painting with a color, then any other stroke. That last case means the Black
				// brush and leads into the erase states.
				if (hudNoPaintingsLeft.renderer.enabled && brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.NoPaintLeftStart;
				}
				if (brushManager.IsPainting() && brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.PaintStart;
				}
				if (brushManager.IsPainting())
				{
					return LogicState.EraseStart;
				}				
			break;
			}
			case LogicState.PaintStart: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				if (!brushManager.IsPainting() || brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Black)
				{
				  	return LogicState.IdleStart;	
				}	
				// The start animation has finished while painting is still going on. The next
				// state is the loop, where ChangeState hides the sprite.
				if (sprite.IsAnimationDone())
				{
					return LogicState.PaintLoop;
				}
			break;
			}
			case LogicState.PaintLoop: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				if (!brushManager.IsPainting() || brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Black)
				{
				  	return LogicState.IdleStart;	
				}
			break;
			}
			// Same priorities as Idle, but the state settles into Idle only once the IdleStart
			// animation has finished. PaintEnd below behaves the same way.
			case LogicState.IdleStart: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				if (hudNoPaintingsLeft.renderer.enabled && brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.NoPaintLeftStart;
				}
				if (brushManager.IsPainting()&& brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.PaintStart;
				}	
				if (brushManager.IsPainting())
				{
					return LogicState.EraseStart;
				}			
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
			break;
			}
			case LogicState.PaintEnd: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				if (hudNoPaintingsLeft.renderer.enabled && brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.NoPaintLeftStart;
				}
				if (brushManager.IsPainting()&& brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.PaintStart;
				}	
				if (brushManager.IsPainting())
				{
					return LogicState.EraseStart;
				}			
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
			break;
			}
			case LogicState.ClickStart: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;			
				// After the click animation, the cursor resumes the loop that matches the current
				// brush. The no-paint warning here skips its start animation and ignores the brush
				// color.
				if (sprite.IsAnimationDone())
				{
					if (hudNoPaintingsLeft.renderer.enabled)
					{
						return LogicState.NoPaintLeftLoop;
					}
					if (brushManager.IsPainting() && brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
					{
						return LogicState.PaintLoop;
					}
					if (brushManager.IsPainting())
					{
						return LogicState.EraseLoop;
					}
					return LogicState.IdleStart;
				}
			break;
			}
			case LogicState.EraseStart: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				if (sprite.IsAnimationDone())
				{
					return LogicState.EraseLoop;
				}
			break;
			}
			case LogicState.EraseEnd: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
			break;
			}	
			case LogicState.EraseLoop: {
				if (tempMouseVisibility != currentState) return tempMouseVisibility;
				// Erasing ends either when the stroke stops or when a non-Black brush is selected.
				if (!brushManager.IsPainting() || brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
				{
					return LogicState.EraseEnd;
				}
			break;
			}
			case LogicState.NoPaintLeftStart: {
				// In all three NoPaintLeft states, selecting Black switches to erasing at once. In
				// the first two, the warning's renderer turning off plays the end animation.
				if (brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Black)
				{
					return LogicState.EraseStart;
				}
				if (!hudNoPaintingsLeft.renderer.enabled)
				{
					return LogicState.NoPaintLeftEnd;
				}
				if (sprite.IsAnimationDone())
				{
					return LogicState.NoPaintLeftLoop;
				}
			break;
			}	
			case LogicState.NoPaintLeftLoop: {
				if (brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Black)
				{
					return LogicState.EraseStart;
				}
				if (!hudNoPaintingsLeft.renderer.enabled)
				{
					return LogicState.NoPaintLeftEnd;
				}
			break;
			}
			case LogicState.NoPaintLeftEnd: {
				if (brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Black)
				{
					return LogicState.EraseStart;
				}
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
			break;
			}	
			default: break;
		}
		return currentState;
	}
	
	/// <summary>
	/// Sets sprite visibility and animation for the state being entered, then hands over to the
	/// base. Every state that would show the sprite disables it instead while hideCursor is set.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
			case LogicState.Disactivated: { 
				sprite.Disable();
				break;
			}
			case LogicState.Idle: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("Idle");
				}
				else 
				{
					sprite.Disable();
				}
				// Preloads the timer so the first particle after entering Idle can appear on the
				// first eligible call.
				currentTimeBetweenPaintParticles = timeBetweenPaintParticles;
				break;
			}
			case LogicState.PaintStart: {
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("IdleStart");
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.PaintLoop: {				
				// The sprite stays hidden for the whole painting loop, whatever the value of
				// hideCursor.
				sprite.Disable();
				break;
			}
			case LogicState.PaintEnd:  {
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("IdleStart", true, true);
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.IdleStart: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("IdleStart", true, true);
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.ClickStart: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("Click");
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.EraseStart: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("EraseStart");
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.EraseEnd: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("EraseStart", true, true);
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.EraseLoop: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("EraseLoop");
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.NoPaintLeftStart: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("NoPaintLeftStart");
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.NoPaintLeftLoop: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("NoPaintLeftLoop");
				}
				else
				{
					sprite.Disable();
				}
				break;
			}
			case LogicState.NoPaintLeftEnd: { 
				if (!gameWorldManager.hideCursor)
				{
					sprite.Enable();
					sprite.SetAnimation("NoPaintLeftStart", true, true);
				}
				else
				{
					sprite.Disable();
				}				
				break;
			}
			default: break;
		}
		base.ChangeState(newState);
	}
	
	/// <summary>
	/// Tints both the cursor's own material and cursorParticlesMaterial with the same color through
	/// the _Color property.
	/// </summary>
	public void SetColor(Color lColor) {
		renderer.material.SetColor("_Color", lColor);
		cursorParticlesMaterial.SetColor("_Color", lColor);
	}

}
