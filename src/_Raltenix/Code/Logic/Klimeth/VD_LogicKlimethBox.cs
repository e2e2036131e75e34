/*
 * A pooled falling box that paints terrain where it lands. Empieza activates it with a color and
 * either drops it under gravity at once or enters Idle, where StartPhysics lowers it 50 units in
 * timed steps before gravity takes over. While Idle, UpdateState polls for collisions. If it
 * touches the player's physics it kills the player; anything else makes it paint the terrain below
 * in its color. Either way it moves to Crash, then to Disactivated once the crash animation ends.
 * ChangeState does the setup for each state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VD_LogicKlimethBox : VD_LogicWithGraphicsDisplacementController
{
	/// <summary>
	/// Units per second the box moves during each stepped descent in StartPhysics.
	/// </summary>
	public float downSpeed = 10;
	/// <summary>
	/// Seconds per step cycle in StartPhysics; the time already spent moving is subtracted before
	/// the wait.
	/// </summary>
	public float waitTimeBetweenDowns = 1.5f;

	private VD_PhysicsMovable physics;
	private VD_Physics playerPhysics;
	private VD_GraphicsSprite sprite;
	private VD_AudioManager audioManager;
	private Renderer mBoxRenderer;
	private TerrainColor mColor;
	private VD_PhysicsManager physicsManager;
	private VD_LogicPlayerKlimeth mPlayer;

	/// <summary>
	/// Set by Empieza; when true, entering Idle starts no stepped descent and the box relies on
	/// gravity alone.
	/// </summary>
	private bool forceFall;

	
	public override void Initialize()
	{
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		physics = transform.GetComponentInChildren<VD_PhysicsMovable>();
		physics.Initialize();
		sprite = transform.GetComponentInChildren<VD_GraphicsSprite>();
		mBoxRenderer = transform.FindChild( "BoxGraphics" ).renderer;
		mPlayer = FindObjectOfType( typeof(VD_LogicPlayerKlimeth) ) as VD_LogicPlayerKlimeth;
		playerPhysics = mPlayer.GetComponentInChildren<VD_Physics>();
		physicsManager = FindObjectOfType( typeof( VD_PhysicsManager ) ) as VD_PhysicsManager;
		base.Initialize();

	}

	//Para la pool
	public override void Reset ()
	{
		physics.Disable();
		physics.affectedByGravity = false;
		mBoxRenderer.enabled = true;
		forceFall = false;
		base.Reset();
	}

	public override void Pause ()
	{
		sprite.Pause();
		base.Pause ();
	}
	public override void Unpause ()
	{
		sprite.Unpause();
		base.Unpause ();
	}

	public void Empieza( TerrainColor aColor, bool forceFall )
	{
		this.forceFall = forceFall;
		if( forceFall )
		{
			physics.Enable();

			physics.SetVelocity( Vector3.zero );
			physics.affectedByGravity = true;
		}
		else
		{
			// Gravity stays off here; ChangeState(Idle) re-enables the physics body, so collisions
			// are detected while StartPhysics moves it by transform.
			physics.Disable();
			physics.SetVelocity( Vector3.zero );
			physics.affectedByGravity = false;
		}
		physics.Reset();
		mBoxRenderer.enabled = true;

		ChangeState( LogicState.Idle );

		// Unlisted colors get the default tint; mColor is also the color PaintCoroutine paints
		// with.
		mColor = aColor;
		switch( mColor )
		{
			case TerrainColor.Blue:
			sprite.SetColor( new Color( 0.11f, 0.55f, 0.69f, 0 ) );
			break;
			case TerrainColor.Green:
			sprite.SetColor( new Color( 0.2f, 0.33f, 0.11f, 0 ) );
			break;
			case TerrainColor.Brown:
			sprite.SetColor( new Color( 0.52f, 0.27f, 0.11f, 0 ) );
			break;
			case TerrainColor.Red:
			sprite.SetColor( new Color( 0.65f, 0, 0, 0 ) );
			break;
			case TerrainColor.Yellow:
			sprite.SetColor( new Color( 0.9f, 0.77f, 0.21f, 0 ) );
			break;
			case TerrainColor.Black:
			sprite.SetColor( new Color( 0.2f, 0.06f, 0.35f, 0 ) );
			break;
			default:
			sprite.SetColor( new Color(0.28f, 0.75f, 0.86f, 0) );
			break;
		}
	}

	public void Finish()
	{
		ChangeState( LogicState.Disactivated );
	}
	
	protected override LogicState UpdateState ()
	{

		switch( currentState )
		{
		case LogicState.Spawn:
			break;
		case LogicState.Idle:
			// Checked only in Idle, so a box already in Crash or Disactivated cannot kill or paint
			// a second time.
			if( HasAnyCollision() )
			{
				if( CheckCrashWithKlimeth() )
				{
					mPlayer.KillIt();
				}
				else
				{
					PaintTerrain();
				}
				physics.Disable();
				return LogicState.Crash;
			}
			break;
		case LogicState.Crash:
			if( sprite.IsAnimationDone() )
			{
				return LogicState.Disactivated;
			}

			break;
		case LogicState.Disactivated:
			break;
		default:
			break;
		}
		return currentState;
	}

	private bool CheckCrashWithKlimeth()
	{
		return physics.HasCollidedWithObject( playerPhysics );
	}

	private bool HasAnyCollision()
	{
		return physics.collisionInfo.HasAnyCollision();
	}

	protected override void ChangeState(LogicState newState)
	{
		switch( newState )
		{
		case LogicState.Spawn:
			sprite.SetAnimation("Crash", true);
			physics.Disable();
			physics.affectedByGravity = false;
			mBoxRenderer.enabled = false;
			FinishAllCoroutines();
			break;
		case LogicState.Idle:
			physics.Enable();
			physics.SetVelocity( Vector3.zero );
			sprite.SetAnimation("Idle");

			if( !forceFall )
			{
				// Random.value*4+6 lies between 6 and 10, and StartPhysics truncates it to a step
				// count, e.g. 7.8 gives 7 steps.
				StartCoroutine( "StartPhysics", Random.value*4 + 6 );
			}
			// Cleared so the flag affects only this one entry into Idle.
			forceFall = false;
			break;
		case LogicState.Crash:
			physics.Disable();
			audioManager.PlayFx("Mandakkar crash", GetFxGameObject());

			sprite.SetAnimation("Crash");
			StopCoroutine( "StartPhysics" );
			break;
		case LogicState.Disactivated:
			physics.Disable();
			mBoxRenderer.enabled = false;
			FinishAllCoroutines();
			break;
		default:
			break;
		}
		base.ChangeState(newState);
	}

	public void FinishAllCoroutines()
	{
		StopCoroutine( "StartPhysics" );
		StopCoroutine( "PaintCoroutine" );
	}

	public Renderer GetRenderer()
	{
		return mBoxRenderer;
	}

	/// <summary>
	/// Drops the box 50 units in lContador equal steps, then hands it to gravity. With aTime 8.4
	/// there are 8 steps of 6.25 units. At the default downSpeed of 10, each step moves for about
	/// 0.63 s and then waits about 0.87 s, giving one step per 1.5 s.
	/// </summary>
	private IEnumerator StartPhysics( float aTime )
	{
		int lContador = (int)aTime;
		Vector3 lPosition = physics.transform.position;
		float lIncremento = 50.0f / lContador;
		for(int i = 0; i < lContador; i++ )
		{
			physics.transform.position = lPosition;
			float targetPos = lPosition.y - lIncremento;
			float timeDown = 0;
			// Moves toward targetPos frame by frame; the last frame can overshoot, so the position
			// is snapped to targetPos afterwards.
			while( lPosition.y > targetPos )
			{
				timeDown += Time.deltaTime;
				lPosition.y -= Time.deltaTime * downSpeed;

				physics.transform.position = lPosition;
				yield return null;
			}
			lPosition.y = targetPos;
			physics.transform.position = lPosition;

			yield return new WaitForSeconds( waitTimeBetweenDowns - timeDown );
		}
		physics.Enable();
		physics.affectedByGravity = true;
		yield return null;
	}

	private void PaintTerrain()
	{
		Vector3 lPosition = physics.transform.position - new Vector3( 0, 10, 0 );
		StartCoroutine( PaintCoroutine( lPosition, mColor ) );
	}
	private IEnumerator PaintCoroutine( Vector3 aPosition, TerrainColor aColor )
	{
		// Black erases instead of painting. aPosition is 10 units below the box. The code removes
		// paintings in a 135 by 50 quad centered 20 units below aPosition, then plays a black
		// paint particle 10 units above that center, just in front of the box in z.
		if( aColor == TerrainColor.Black )
		{
			VD_Quad lQuad = new VD_Quad( new Vector3( aPosition.x, aPosition.y-20, aPosition.z ), 135, 50 );
			physicsManager.RemovePaintingsInsideQuad( RemovePaintingsMode.GraphicsAndPhysics, lQuad, false, false, -1, this, true );
			gameWorldManager.InitParticle( ParticleType.Paint , TextAnchor.MiddleCenter, new Vector3( lQuad.GetCenterPosition().x, lQuad.GetCenterPosition().y+ 10, transform.position.z - 0.01f ), Quaternion.identity, 35, "Black" );
		}
		else
		{
			// Other colors grow five rays from aPosition by one unit per iteration over 20
			// iterations: down, right, left, down-right and down-left, each reaching 19 units.
			int i = 0;
			while( i < 20 )
			{
				physicsManager.PaintPoint( aPosition - new Vector3( 0, i, 0 ), aColor, true );
				physicsManager.PaintPoint( aPosition + new Vector3( i, 0, 0 ), aColor, true );
				physicsManager.PaintPoint( aPosition - new Vector3( i, 0, 0 ), aColor, true );

				physicsManager.PaintPoint( aPosition + new Vector3( i, -i, 0 ), aColor, true );
				physicsManager.PaintPoint( aPosition - new Vector3( i, i, 0 ), aColor, true );
				yield return new WaitForSeconds( 0.005f );

				i++;
			}
		}
	}
}
