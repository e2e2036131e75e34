using UnityEngine;
using System.Collections.Generic;

// Unlocks the achievements that happen while playing and that nothing else unlocks:
// chapters cleared in Void mode, enemies killed, bounces, currents, colours painted and dying in Void mode.
public class AchievementChecker
{
	// SNAIL_SLAYER: Crawlaggars killed
	private const int snailsToKill = 20;
	// DEATH_BRINGER: enemies killed
	private const int enemiesToKill = 50;
	// VOID_IS_HARD: deaths of the Born in Void mode
	private const int deathsInVoidMode = 50;
	// REBOUND_KING: bounces in a row without landing
	private const int bouncesInARow = 10;
	// AGAINST_THE_CURRENT: seconds moving against a wind or a suction
	private const float timeAgainstTheCurrent = 3.0f;
	// MASTER_OF_COLORS: blue, red, yellow, green and brown painted in a level
	private const int paintColors = 5;
	
	private static readonly Achievements[] chaptersVoid = {
		Achievements.CHAPTER_1_VOID,
		Achievements.CHAPTER_2_VOID,
		Achievements.CHAPTER_3_VOID,
		Achievements.CHAPTER_4_VOID,
		Achievements.CHAPTER_5_VOID
	};
	
	private VD_GameWorldManager gameWorldManager;
	private VD_ProfileManager profileManager;
	private VD_BrushManager brushManager;
	
	private List<VD_Logic> enemies;
	private List<LogicState> enemiesLastState;
	private List<VD_CocoRain> cocoRains;
	private Dictionary<VD_Coconut, LogicState> coconutsLastState;
	private List<VD_LogicChangeLevel> changeLevels;
	private List<TerrainColor> paintedColors;
	
	// Counted while the game runs
	private int killedSnails;
	private int killedEnemies;
	private int bornDeathsInVoidMode;
	
	// Counted in the current level
	private int killedEnemiesThisLevel;
	
	// Counted since the last reset
	private bool bornWasDead;
	private int bouncesWhenLanded;
	private float currentTimeAgainstTheCurrent;
	
	public void Initialize(VD_GameWorldManager gwm)
	{
		gameWorldManager = gwm;
		profileManager = Object.FindObjectOfType(typeof(VD_ProfileManager)) as VD_ProfileManager;
		brushManager = Object.FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		
		enemies = new List<VD_Logic>();
		enemiesLastState = new List<LogicState>();
		cocoRains = new List<VD_CocoRain>();
		coconutsLastState = new Dictionary<VD_Coconut, LogicState>();
		changeLevels = new List<VD_LogicChangeLevel>();
		paintedColors = new List<TerrainColor>();
		
		killedSnails = 0;
		killedEnemies = 0;
		bornDeathsInVoidMode = 0;
	}
	
	public void InitializeLevel()
	{
		enemies.Clear();
		enemiesLastState.Clear();
		foreach (Object o in Object.FindObjectsOfType(typeof(VD_Logic)))
		{
			VD_Logic logic = (VD_Logic)o;
			if (IsEnemy(logic))
			{
				enemies.Add(logic);
				enemiesLastState.Add(logic.GetCurrentState());
			}
		}
		
		cocoRains.Clear();
		foreach (Object o in Object.FindObjectsOfType(typeof(VD_CocoRain)))
		{
			cocoRains.Add((VD_CocoRain)o);
		}
		coconutsLastState.Clear();
		
		changeLevels.Clear();
		foreach (Object o in Object.FindObjectsOfType(typeof(VD_LogicChangeLevel)))
		{
			changeLevels.Add((VD_LogicChangeLevel)o);
		}
		
		paintedColors.Clear();
		killedEnemiesThisLevel = 0;
		
		// Chapters cleared in Void mode: every level of the world cleared in challenge mode
		if (gameWorldManager.IsChallengeModeActivated())
		{
			for (int world = 1; world <= chaptersVoid.Length; world++)
			{
				if (HasClearedWorldInChallengeMode(world))
				{
					gameWorldManager.SetAchievement(chaptersVoid[world - 1]);
				}
			}
		}
	}
	
	public void Reset()
	{
		bornWasDead = false;
		bouncesWhenLanded = 0;
		currentTimeAgainstTheCurrent = 0.0f;
	}
	
	public void Update()
	{
		VD_LogicBorn born = gameWorldManager.GetBorn();
		if (gameWorldManager.isMenuMode || born == null)
		{
			return;
		}
		
		UpdateKills();
		UpdateBorn(born);
		UpdatePaintedColors();
		
		// PACIFIST: end of a level with enemies without killing any of them
		for (int i = 0; i < changeLevels.Count; i++)
		{
			if (changeLevels[i].hasBeenActivated && enemies.Count > 0 && killedEnemiesThisLevel == 0)
			{
				gameWorldManager.SetAchievement(Achievements.PACIFIST);
			}
		}
	}
	
	private bool IsEnemy(VD_Logic logic)
	{
		return logic is VD_LogicCrawlaggar || logic is VD_LogicVaccumore || logic is VD_LogicSkeltogoth || logic is VD_LogicFillior;
	}
	
	private bool IsKilledState(LogicState state)
	{
		return state == LogicState.Die || state == LogicState.DieMorphed || state == LogicState.DieUnmorphed;
	}
	
	private bool HasClearedWorldInChallengeMode(int world)
	{
		bool hasLevels = false;
		for (int i = 0; i < gameWorldManager.levelNumbers.Length; i++)
		{
			if (gameWorldManager.levelNumbers[i] / 100 == world)
			{
				if (!profileManager.HasClearedLevelInChallengeMode(gameWorldManager.levelNumbers[i]))
				{
					return false;
				}
				hasLevels = true;
			}
		}
		return hasLevels;
	}
	
	private void UpdateKills()
	{
		// A coconut that had bounced before crashing this frame
		bool bouncedCoconutCrashed = false;
		for (int i = 0; i < cocoRains.Count; i++)
		{
			for (int j = 0; j < cocoRains[i].launchedCocos.Count; j++)
			{
				VD_Coconut coconut = cocoRains[i].launchedCocos[j];
				LogicState state = coconut.GetCurrentState();
				LogicState lastState;
				coconutsLastState.TryGetValue(coconut, out lastState);
				if (state == LogicState.Crash && lastState != LogicState.Crash && coconut.GetNumBounces() > 0)
				{
					bouncedCoconutCrashed = true;
				}
				coconutsLastState[coconut] = state;
			}
		}
		
		for (int i = 0; i < enemies.Count; i++)
		{
			LogicState state = enemies[i].GetCurrentState();
			if (IsKilledState(state) && !IsKilledState(enemiesLastState[i]))
			{
				OnEnemyKilled(enemies[i], bouncedCoconutCrashed);
			}
			enemiesLastState[i] = state;
		}
	}
	
	private void OnEnemyKilled(VD_Logic enemy, bool bouncedCoconutCrashed)
	{
		killedEnemies++;
		killedEnemiesThisLevel++;
		if (killedEnemies >= enemiesToKill)
		{
			gameWorldManager.SetAchievement(Achievements.DEATH_BRINGER);
		}
		
		// Crawlaggars are the snails (not Klimeths nor Shyphoniths, that derive from them)
		if (enemy.GetType() == typeof(VD_LogicCrawlaggar))
		{
			killedSnails++;
			if (killedSnails >= snailsToKill)
			{
				gameWorldManager.SetAchievement(Achievements.SNAIL_SLAYER);
			}
		}
		
		Dying wayToDie = enemy.GetWayToDie();
		
		// Eaten by a Vaccumore or a Skeltogoth
		if (wayToDie == Dying.Sucked)
		{
			gameWorldManager.SetAchievement(Achievements.FEED_ME_SEYMOUR);
		}
		
		// Killed by a coconut that bounced before hitting it
		if ((wayToDie == Dying.Normal || wayToDie == Dying.FireCocorain) && bouncedCoconutCrashed)
		{
			gameWorldManager.SetAchievement(Achievements.CAROM_SHOT);
		}
	}
	
	private void UpdateBorn(VD_LogicBorn born)
	{
		// VOID_IS_HARD
		LogicState bornState = born.GetCurrentState();
		bool bornIsDead = bornState == LogicState.Die || bornState == LogicState.DieByFalling;
		if (bornIsDead && !bornWasDead && gameWorldManager.IsChallengeModeActivated())
		{
			bornDeathsInVoidMode++;
			if (bornDeathsInVoidMode >= deathsInVoidMode)
			{
				gameWorldManager.SetAchievement(Achievements.VOID_IS_HARD);
			}
		}
		bornWasDead = bornIsDead;
		
		VD_PhysicsBorn bornPhysics = born.GetBornPhysics();
		
		// REBOUND_KING: the bounces start counting again when the Born lands without bouncing
		if (bornPhysics.IsGrounded() && !bornPhysics.isBouncing)
		{
			bouncesWhenLanded = bornPhysics.GetNumBounces();
		}
		if (bornPhysics.GetNumBounces() - bouncesWhenLanded >= bouncesInARow)
		{
			gameWorldManager.SetAchievement(Achievements.REBOUND_KING);
		}
		
		// AGAINST_THE_CURRENT: a wind or a suction moves the Born (velocity modifier) and it moves the other way
		Vector3 current = bornPhysics.GetVelocityModifier();
		Vector3 movement = -bornPhysics.GetLastMovement();
		if (current.x * movement.x + current.y * movement.y < 0.0f)
		{
			currentTimeAgainstTheCurrent += Time.deltaTime;
			if (currentTimeAgainstTheCurrent >= timeAgainstTheCurrent)
			{
				gameWorldManager.SetAchievement(Achievements.AGAINST_THE_CURRENT);
			}
		}
		else
		{
			currentTimeAgainstTheCurrent = 0.0f;
		}
	}
	
	private void UpdatePaintedColors()
	{
		TerrainColor color = brushManager.GetSelectedBrushTerrainColor();
		if (brushManager.HasTouchedPaintableLastFrame() && color != TerrainColor.Black && !paintedColors.Contains(color))
		{
			paintedColors.Add(color);
			if (paintedColors.Count >= paintColors)
			{
				gameWorldManager.SetAchievement(Achievements.MASTER_OF_COLORS);
			}
		}
	}
}
