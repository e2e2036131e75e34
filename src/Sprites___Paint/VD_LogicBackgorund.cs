/*
 * A sprite-backed background that erases paint: added removing quads go to a terrain painter, and
 * each update applies and advances those paintings before picking the next state. Initialize must
 * run first, since it finds the scene managers, sets the sprite's z and color and sets up the
 * painter. The state machine moves between Idle and RemovePaintings through two transition states,
 * driven by whether the painter is empty and whether the sprite animation has finished;
 * ChangeState plays the matching animation and effect.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_LogicBackgorund : VD_Logic
{
	public VD_Node removePaintNode;
	private VD_GraphicsSprite sprite;
	[System.NonSerialized] public VD_Screen screen;
	public float zPosition = -4.5f;
	public TerrainColor color;
	public float removingPaintingsRadium = 5.0f;

	protected VD_TerrainPainter terrainPainter;
	/// <summary>
	/// Set by AddRemovingQuad and not cleared in this class, so after the first quad every
	/// UpdateTerrainPainter call also runs ApplyChanges.
	/// </summary>
	private bool modifiedRemovingQuads;

	VD_BrushManager brushManager;
	VD_GameCamera gameCamera;	
	
	// constructor
	public VD_LogicBackgorund() : base() {}
	
	public override void Initialize()
	{
		base.Initialize();
		
		removePaintNode = GetComponentInChildren<VD_Node>();
		sprite = GetComponent<VD_GraphicsSprite>();
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);

		VD_ScreenManager sm = GameObject.FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		gameCamera = GameObject.FindObjectOfType(typeof(VD_GameCamera)) as VD_GameCamera;
		brushManager = GameObject.FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		// Depends on removePaintNode from the lookup above; if no VD_Node is found, this
		// dereference throws.
		screen = sm.CalculateScreenByPosition(removePaintNode.transform.position,true);
		
		sprite.SetColor(gameWorldManager.GetBornAuraColor(color));
		
		VD_PhysicsManager physicsManager = GameObject.FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		terrainPainter = GetComponent<VD_TerrainPainter>();
		// The painter erases at the brush manager's removingSpeed over removingPaintingsRadium.
		terrainPainter.InitializeTerrainPainter(brushManager, null, physicsManager, brushManager.removingSpeed, removingPaintingsRadium, false, 0.0f);

	}

	/// <summary>
	/// Add a new Removing Quad
	/// </summary>
	/// <param name='position'>
	/// Position.
	/// </param>
	/// <param name='removingQuadColor'>
	/// Removing quad color.
	/// </param>
	public override void AddRemovingQuad(Vector2 position, TerrainColor removingQuadColor)
	{
		base.AddRemovingQuad(position, removingQuadColor);
		modifiedRemovingQuads = true;
		// The quad is painted at z -5.6, distinct from the sprite's default zPosition of -4.5.
		terrainPainter.PaintRemovingQuad(removingQuadColor, true, new Vector3(position.x, position.y, -5.6f), removePaintNode.transform);
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		// Clears all paintings so the next update finds the painter empty.
		terrainPainter.DeletePaintings();
		sprite.SetRandomFrame();
	}

	/// <summary>
	/// Gets the erase point.
	/// </summary>
	public Transform GetErasePoint()
	{
		return removePaintNode.transform;
	}

	/// <summary>
	/// Updates the state of the logic.
	/// </summary>
	/// <returns>
	/// The state.
	/// </returns>
	protected override LogicState UpdateState()
	{
		UpdateTerrainPainter();
		// Checked before the state switch, so it overrides every state: with camera x 20 and game
		// width 16 the left edge is 12, and a node at x 11 returns Disactivated.
		if (gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			if (removePaintNode.transform.position.x < gameCamera.transform.position.x - VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5f)
				return LogicState.Disactivated;
		}
		// Disactivated has no exit in this switch, so once reached the state stays put.
		switch (currentState)
		{
		case LogicState.Idle:	
			// Any painting present starts the transition into removing.
			if (!terrainPainter.IsEmpty())
				return LogicState.IdleToRemovePaintings;
			break;
			
		case LogicState.RemovePaintings:
			if (terrainPainter.IsEmpty())
				return LogicState.RemovePaintingsToIdle;
			break;
			
		case LogicState.RemovePaintingsToIdle:
			if (sprite.IsAnimationDone())
			{
				return LogicState.Idle;
			}
			break;
			
		case LogicState.IdleToRemovePaintings:
			if (sprite.IsAnimationDone())
				return LogicState.RemovePaintings;
			
			break;
		case LogicState.Disactivated:
			break;
		default:
			Debug.Log("ERROR " + name + " State not recognized! " + currentState);
			break;
		}
		return currentState;
	}

	/// <summary>
	/// Updates the terrain painter.
	/// </summary>
	private void UpdateTerrainPainter()
	{
		if (modifiedRemovingQuads)
		{
			terrainPainter.ApplyChanges();
		}
		terrainPainter.UpdatePaintings();
	}
	
	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <param name='newState'>
	/// New state.
	/// </param>
	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Idle:
		gameWorldManager.StopFx("Bagorunth", GetFxGameObject());
		sprite.SetAnimation("Idle");
		break;
		case LogicState.RemovePaintings:
		sprite.SetAnimation("RemovePaintings");
		break;
		case LogicState.RemovePaintingsToIdle:
		gameWorldManager.StopFx("Bagorunth", GetFxGameObject(), true);
		sprite.SetAnimation("RemovePaintingsToIdle");
		break;
		case LogicState.IdleToRemovePaintings:
		gameWorldManager.PlayFx("Bagorunth", GetFxGameObject(), false, false);
		// Reuses the RemovePaintingsToIdle clip, with both extra flags set, for the opposite
		// transition.
		sprite.SetAnimation("RemovePaintingsToIdle", true, true);
		break;
		case LogicState.Disactivated:
		break;
		default:
		break;
		}
		// Assigned after the animation and effect calls, so those calls run while currentState
		// still holds the old state.
		currentState = newState;
	}
	
}
