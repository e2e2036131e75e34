/*
 * Runs the creatures of a minigame. Initialize creates ten hidden target creatures and ten hidden
 * friend creatures. Each UpdateRound places more of them at random x positions with random speed
 * and direction and records them in mObjectList; ResetRound hides, resets and clears that list.
 * UpdateManager advances a turn timer for each listed creature by Time.deltaTime and keeps it
 * between x -200 and 200. HacerSaltarObjetos makes them all jump and pauses UpdateManager until
 * ResetSalto sees one of them land.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VD_MiniGameCustodissObjectManager : VD_Logic
{

	private VD_GameWorldManager mWorldManager;

	/// <summary>
	/// Per-round movement record for a placed creature: the direction it walks, and a timer that
	/// decides when it may turn.
	/// </summary>
	struct TObjectGen
	{
		public GameObject mObject;
		public float mTimerChangeDirection;
		public float mCurrentTimer;
		public MoveDirection mDirection;
		public Renderer mRenderer;
		public VD_PhysicsCharacter mPhysics;

		public TObjectGen( GameObject aObject, float aTimerChange, MoveDirection aDirection, Renderer aRenderer, VD_PhysicsCharacter aPhysics )
		{
			mObject = aObject;
			mTimerChangeDirection = aTimerChange;
			mDirection = aDirection;
			mCurrentTimer = 0;
			mRenderer = aRenderer;
			mPhysics = aPhysics;
		}
	}

	/// <summary>
	/// Creatures active this round. UpdateRound appends to it and ResetRound empties it, so rounds
	/// must be separated by ResetRound or the same creatures are listed twice.
	/// </summary>
	private List< TObjectGen > mObjectList;

	public GameObject mTargetObjective;
	struct TCreaturesStruct
	{
		public GameObject mObject;
		public Renderer mRenderer;
		public VD_PhysicsCharacter mPhysics;

		public TCreaturesStruct( GameObject aObject, Renderer aRenderer, VD_PhysicsCharacter aPhysics )
		{
			mObject = aObject;
			mRenderer = aRenderer;
			mPhysics = aPhysics;
		}
	}
	private List< TCreaturesStruct > mTargetList;
	/// <summary>
	/// Spawn points where pooled creatures wait hidden; only x is randomized when one is placed.
	/// </summary>
	private Vector3 mRespawnPositionFriend = new Vector3( 500, -70, -6.7f );

	public GameObject mFriendObjetive;
	private List< TCreaturesStruct > mFriendList;

	private Vector3 mRespawnPositionTarget = new Vector3( 500, -70, -5f );

	private int mRound;
	private bool mJump;

	//Dificultad:
	private float mMinVelocity;
	private float mSumRandomVelocity;
	private int mBornRound;
	private int mCrawlaggarRound;
	public void Initialize( float aMinVelocity, float aRandomSumVelocity )
	{
		mMinVelocity = aMinVelocity;
		mSumRandomVelocity = aRandomSumVelocity;

		mWorldManager = FindObjectOfType( typeof(VD_GameWorldManager ) ) as VD_GameWorldManager;
		mObjectList = new List<TObjectGen>();

		mTargetList = new List<TCreaturesStruct>();
		mFriendList = new List<TCreaturesStruct>();

		// Ten of each kind are created up front and hidden; UpdateRound reuses them by index
		// instead of creating more.
		for( int i = 0; i < 10; ++i )
		{
			GameObject lObject = mWorldManager.CreateGameObject( mTargetObjective, mRespawnPositionTarget, Quaternion.identity );
			lObject.GetComponentInChildren<Renderer>().enabled = false;
			mTargetList.Add( new TCreaturesStruct( lObject, lObject.GetComponentInChildren<Renderer>(), lObject.GetComponentInChildren<VD_PhysicsCharacter>() ) );
		}

		for( int i = 0; i < 10; ++i )
		{
			GameObject lObject = mWorldManager.CreateGameObject( mFriendObjetive, mRespawnPositionFriend, Quaternion.identity );
			lObject.GetComponentInChildren<Renderer>().enabled = false;
			mFriendList.Add( new TCreaturesStruct( lObject, lObject.GetComponentInChildren<Renderer>(), lObject.GetComponentInChildren<VD_PhysicsCharacter>() ) );
		}
	}

	public override void Reset()
	{
		base.Reset();
		mJump = false;

		mRound = 0;
		mBornRound = 0;
		mCrawlaggarRound = 0;

		for( int i = 0; i < mTargetList.Count; ++i )
		{
			mTargetList[i].mRenderer.enabled = false;
		}
		for( int i = 0; i < mFriendList.Count; ++i )
		{
			mFriendList[i].mRenderer.enabled = false;
		}
	}

	public void ResetRound()
	{
		for( int i = 0; i < mObjectList.Count; ++i )
		{
			mObjectList[i].mRenderer.enabled = false;
			mObjectList[i].mObject.GetComponent<VD_Logic>().Reset();
			mObjectList[i].mPhysics.Reset();
		}
		mObjectList.Clear();
	}

	public void UpdateRound()
	{
		// Targets placed equal the round number, and friends equal half of it rounded down. Round
		// 1 gives 1 and 0, round 2 gives 2 and 1, and round 5 gives 5 and 2.
		mRound++;
		mBornRound++;

		if( mRound %2 == 0 )
		{
			mCrawlaggarRound++;
		}

		for( int i = 0 ; i < mBornRound; ++i )
		{
			Vector3 lPosition = mRespawnPositionTarget;
			// x falls between -220 and 240; UpdateManager steers anything past 200 on either side
			// back inward.
			lPosition.x = Random.value * 460 - 220;

			mTargetList[i].mPhysics.ignoreObjectCollisions = true;
			mTargetList[i].mRenderer.enabled = true;
			mTargetList[i].mPhysics.SetPositionWithoutDetectingCollisions( lPosition );

			MoveDirection lDirection = MoveDirection.Left;
			if( Random.value < 0.5f )
			{
				lDirection = MoveDirection.Right;
			}
			// Horizontal top speed is mMinVelocity plus up to mSumRandomVelocity.
			mTargetList[i].mPhysics.maxVelocityDefault.x = ( mMinVelocity + Random.value * mSumRandomVelocity );
			mTargetList[i].mPhysics.SetNextMovement( lDirection );

			// The turn timer shortens as rounds go on: round 2 gives 5 s plus up to 6 s. Friends
			// below use 6/round plus up to 3 s.
			mObjectList.Add( new TObjectGen( mTargetList[i].mObject, 10f / mRound + Random.value * 6, lDirection, mTargetList[i].mRenderer, mTargetList[i].mPhysics ) );
		}

		for( int i = 0 ; i < mCrawlaggarRound; ++i )
		{
			Vector3 lPosition = mRespawnPositionFriend;
			lPosition.x = Random.value * 460 - 220;

			mFriendList[i].mPhysics.ignoreObjectCollisions = true;
			mFriendList[i].mRenderer.enabled = true;
			mFriendList[i].mPhysics.SetPositionWithoutDetectingCollisions( lPosition );

			MoveDirection lDirection = MoveDirection.Left;
			if( Random.value < 0.5f )
			{
				lDirection = MoveDirection.Right;
			}
			mFriendList[i].mPhysics.maxVelocityDefault.x = ( mMinVelocity + Random.value * mSumRandomVelocity );
			mFriendList[i].mPhysics.SetNextMovement( lDirection );

			mObjectList.Add( new TObjectGen( mFriendList[i].mObject, 6f / mRound + Random.value * 3, lDirection, mFriendList[i].mRenderer, mFriendList[i].mPhysics ) );
		}
	}

	public int GetTargetCount()
	{
		return mBornRound;
	}

	public void UpdateManager()
	{
		float lDeltaTime = Time.deltaTime;
		if( !mJump )
		{
			for( int i = 0 ; i < mObjectList.Count; ++i )
			{
				// Hidden creatures keep their entries but are skipped.
				if( mObjectList[i].mRenderer.enabled )
				{
					TObjectGen lObjectCreature = mObjectList[i];
					// When the timer runs out it restarts, and the direction flips with 70%
					// probability; otherwise time accumulates.
					if( lObjectCreature.mCurrentTimer > lObjectCreature.mTimerChangeDirection )
					{
						lObjectCreature.mCurrentTimer = 0;
						if( lObjectCreature.mDirection == MoveDirection.Right )
						{
							if( Random.value < 0.7f )
							{
								lObjectCreature.mDirection = MoveDirection.Left;
							}
						}
						else
						{
							if( Random.value < 0.7f )
							{
								lObjectCreature.mDirection = MoveDirection.Right;
							}
						}
					}
					else
					{
						lObjectCreature.mCurrentTimer += lDeltaTime;
					}

					// The edge checks run after the random turn, so beyond x 200 or -200 they
					// always decide the direction.
					if( mObjectList[i].mPhysics.transform.position.x < -200 )
					{
						lObjectCreature.mDirection = MoveDirection.Right;
					}
					if( mObjectList[i].mPhysics.transform.position.x > 200  )
					{
						lObjectCreature.mDirection = MoveDirection.Left;
					}

					// TObjectGen is a struct, so the modified copy must be written back or the
					// timer and direction changes are lost.
					mObjectList[i] = lObjectCreature;
					mObjectList[i].mPhysics.SetNextMovement( lObjectCreature.mDirection );
				}
			}
		}
	}

	/// <summary>
	/// Makes every visible creature stop horizontally and jump together. It blocks UpdateManager
	/// and further calls until ResetSalto clears mJump.
	/// </summary>
	public void HacerSaltarObjetos()
	{
		if( !mJump )
		{
			mJump = true;
			int index = 0;
			for( int i = 0 ; i < mObjectList.Count; ++i )
			{
				if( mObjectList[i].mRenderer.enabled )
				{
					Vector3 lVelocity = mObjectList[i].mPhysics.GetVelocity();
					lVelocity.x = 0;
					mObjectList[i].mPhysics.SetVelocity( lVelocity );
					mObjectList[i].mPhysics.SetNextMovement( MoveDirection.Stop );
					mObjectList[i].mPhysics.Jump();

					if( mObjectList[i].mObject.GetComponentInChildren<VD_LogicBornCustodiss>() )
					{
						mObjectList[i].mObject.GetComponentInChildren<VD_LogicBornCustodiss>().Jump();
					}
					// Ends as the index of the last visible creature, whose landing ResetSalto
					// waits for; with none visible it stays 0.
					index = i;
				}
			}
			StartCoroutine( ResetSalto( index ) );
		}
	}
	private IEnumerator ResetSalto( int aIndex )
	{
		// Waiting 0.1 s first lets the creature leave the ground; otherwise IsGrounded could still
		// be true at the first check.
		yield return new WaitForSeconds( 0.1f );
		// If the list has shrunk through ResetRound or the object is gone, mJump is cleared
		// without waiting.
		if( aIndex < mObjectList.Count && mObjectList[ aIndex ].mObject )
		{
			while( aIndex < mObjectList.Count && !mObjectList[aIndex].mPhysics.IsGrounded() )
			{
				yield return null;
			}
		}
		mJump = false;
	}
}
