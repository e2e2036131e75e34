/*
 * Spawns the clouds of a cut scene on a timer while spawning is switched on, first reusing a cloud
 * whose state is Disactivated and otherwise instantiating a random prefab until maxCloudsAtOnce
 * exist. Each spawn places the cloud at a random point in a spawnRangeWidth by spawnRangeHeight
 * rectangle centred on the spawner and gives it cloudsLifeTime and moveSpeed. Initialize must run
 * before anything else because the cloud list is created there.
 */
using UnityEngine;
using System.Collections.Generic;

// VD_StoryTellingCloudSpawner
//
// This class spawns the clouds of the storytelling cut scenes and tells them where and whether to move.
//

/////////////////////////////////////////////////////////////////////////////
public class VD_StoryTellingCloudSpawner : VD_Logic
{
	protected float currentTimeSinceLastSpawn = 0f;
	/// <summary>
	/// Every cloud created so far; clouds are reused in place rather than removed, so its count
	/// never exceeds maxCloudsAtOnce.
	/// </summary>
	protected List<VD_StoryTellingCloud> spawnedClouds = null;
	protected bool cloudsMoving = true;
	protected bool spawningClouds = false;

	public Vector3 moveDirection = new Vector3(0, 1, 0);
	public float moveSpeed = 50.0f;
	public float spawnRangeHeight = 100.0f;
	public float spawnRangeWidth = 100.0f;
	public float timeBetweenSpawns = 0.3f;
	public float cloudsLifeTime = 5.0f;
	public int maxCloudsAtOnce = 10;

	public GameObject[] cloudPrefabs;

	/////////////////////////////////////////////////////////////////////////////
	public override void Initialize()
	{
		base.Initialize();
		spawnedClouds = new List<VD_StoryTellingCloud>();
	}

	/////////////////////////////////////////////////////////////////////////////
	public override void Reset()
	{
		base.Reset();
		currentTimeSinceLastSpawn = 0f;
	}

	/////////////////////////////////////////////////////////////////////////////
	public void SetCloudsMoving(bool moving)
	{
		cloudsMoving = moving;
		for (int i = 0; i < spawnedClouds.Count; ++i)
		{
			spawnedClouds[i].SetMoving(moving);
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	public bool GetCloudsMoving()
	{
		return cloudsMoving;
	}

	/////////////////////////////////////////////////////////////////////////////
	public void SetSpawningClouds(bool spawning)
	{
		spawningClouds = spawning;
	}

	/////////////////////////////////////////////////////////////////////////////
	public Vector3 GetMoveDirection()
	{
		return moveDirection.normalized;
	}

	/////////////////////////////////////////////////////////////////////////////
	private VD_StoryTellingCloud FindEmptyCloudSlotOrCreateNewOne()
	{
		for (int i = 0; i < spawnedClouds.Count; ++i)
		{
			// A finished cloud is reset and handed back before any new object is created.
			if (spawnedClouds[i].GetCurrentState() == LogicState.Disactivated)
			{
				spawnedClouds[i].Reset();
				return spawnedClouds[i];
			}
		}

		if (spawnedClouds.Count < maxCloudsAtOnce)
		{
			// Random.value can return exactly 1, which would give pos == Length; for example, with
			// 3 prefabs 1.0 gives 3, and it is pulled back to 2.
			int pos = (int)(Random.value * cloudPrefabs.Length);
			if (pos == cloudPrefabs.Length) pos--;
			GameObject obj = gameWorldManager.CreateGameObject(cloudPrefabs[pos], transform.position, transform.rotation);
			VD_StoryTellingCloud cloud = obj.GetComponent<VD_StoryTellingCloud>();
			spawnedClouds.Add(cloud);
			cloud.SetSpawner(this);
			return cloud;
		}

		// Returned when every cloud is live and the cap is reached; SpawnCloud then skips this
		// spawn.
		return null;
	}

	/////////////////////////////////////////////////////////////////////////////
	private void SpawnCloud()
	{
		VD_StoryTellingCloud cloud = FindEmptyCloudSlotOrCreateNewOne();

		if (cloud)
		{
			// From -0.5 to 0.5, so a width of 100 places clouds up to 50 units either side of the
			// spawner.
			float randX = (Random.value - 0.5f);
			float randY = (Random.value - 0.5f);
			cloud.transform.position = new Vector3(transform.position.x + randX * spawnRangeWidth, transform.position.y + randY * spawnRangeHeight, transform.position.z);
			cloud.SetLifeTime(cloudsLifeTime);
			cloud.SetMoveSpeed(moveSpeed);
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	protected override LogicState UpdateState()
	{
		if (spawningClouds)
		{
			currentTimeSinceLastSpawn += Time.deltaTime;

			if (currentTimeSinceLastSpawn > timeBetweenSpawns)
			{
				// Any time over the interval is dropped rather than carried over, so spawns come
				// slightly less often than timeBetweenSpawns.
				currentTimeSinceLastSpawn = 0f;
				SpawnCloud();
			}
		}

		return currentState;
	}
}
