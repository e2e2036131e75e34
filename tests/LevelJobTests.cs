/*
 * Drives whole story-level jobs through simulated keys, mouse strokes and frames, and checks what
 * the player would see: movement, painting and erasing, colour choice, flowers, checkpoints, pause
 * menus, level changes, cut scenes, easter eggs and resolution changes. Each test first calls
 * LevelScene.Play, which boots, sets up the managers, builds the level from a LevelScene.Level and
 * runs frames until its fade clears. The test then feeds input through GameFixture or LevelScene
 * helpers. It reads state back through the managers, and most tests end with NoExceptions so that
 * any behaviour that threw fails the test.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs of playing a story level: the level's scene is LevelScene's; the player
/// drives with the keys and the mouse.
/// </summary>
public class LevelJobTests {
	
	/// <summary>
	/// Each use looks the object up again, so after a reload or a respawn these reach the current
	/// objects, not ones held from before.
	/// </summary>
	static VD_PhysicsBorn Body { get { return LevelScene.Born.GetBornPhysics(); } }
	static VD_BrushManager Brushes { get { return GameFixture.Find<VD_BrushManager>(); } }
	static VD_HudManager Hud { get { return GameFixture.Find<VD_HudManager>(); } }
	static VD_ProfileManager Profile { get { return GameFixture.Find<VD_ProfileManager>(); } }
	
	// Two points on the ground's top, right of where the Born starts.
	static readonly Vector3 groundA = new Vector3(-250f, LevelScene.GroundTop - 3f, 0f);
	/// <summary>
	/// GroundTop is -200 + 8 * 6.25 = -150, so y = -153 falls in the ground's top pixel row, which
	/// spans -156.25 to -150.
	/// </summary>
	static readonly Vector3 groundB = new Vector3(-120f, LevelScene.GroundTop - 3f, 0f);
	// Where a stroke through both ends: the last few units of a stroke are too short a move to paint.
	static readonly Vector3 strokeEnd = groundB + new Vector3(20f, 0f, 0f);
	
	// Opens the palette (Tab) and takes a colour with its key.
	static void ChooseColour(KeyCode key) {
		// Unlike PressColourKey in LevelRuleTests, this waits for the palette to fold by itself
		// after the colour key, with no second Tab.
		VD_HudPalette palette = GameFixture.Find<VD_HudPalette>();
		GameFixture.Press(KeyCode.Tab);
		Assert.True(LevelScene.WaitFor(() => palette.GetPaletteState() == PaletteState.ChoosingColor, 120));
		GameFixture.Press(key);
		Assert.True(LevelScene.WaitFor(() => palette.GetPaletteState() == PaletteState.Idle, 120));
	}
	
	[Fact]
	public void MoveAndJumpOnTheTerrain() {
		LevelScene.Play();
		GameFixture.Frames(30);
		Vector3 start = Body.transform.position;
		// The standing centre is half the 45-unit body height over the ground: -150 + 22.5 =
		// -127.5.
		Assert.Equal(LevelScene.GroundTop + 22.5f, start.y, 1);
		
		LevelScene.Hold(KeyCode.D, 30);
		Assert.True(Body.transform.position.x > start.x + 50f);
		Assert.Equal(start.y, Body.transform.position.y, 1);
		float x = Body.transform.position.x;
		LevelScene.Hold(KeyCode.LeftArrow, 30);
		Assert.True(Body.transform.position.x < x - 20f);
		Assert.False(Body.isLookingRight);
		
		float top = start.y;
		GameFixture.Press(KeyCode.Space);
		// The lambda records the highest y while waiting, so the Born counts as landed only after
		// it has risen more than 50 units; being grounded before take-off doesn't pass.
		Assert.True(LevelScene.WaitFor(() => { top = Mathf.Max(top, Body.transform.position.y); return Body.IsGrounded() && top > start.y + 50f; }, 120));
		Assert.Equal(start.y, Body.transform.position.y, 1);
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void PaintAndEraseTheTerrain() {
		LevelScene.Play(GameEvent.GetBlueColor);
		Assert.True(Hud.HasHudElement("HudTerrainPainter"));
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(groundA));
		
		// 150 units over 20 frames is 7.5 units a frame, and Drag sets 21 pointer positions, from
		// frame 0 to frame 20.
		LevelScene.Drag(0, groundA, strokeEnd, 20);
		Assert.Equal(TerrainColor.Blue, LevelScene.ColorAt(groundA));
		Assert.Equal(TerrainColor.Blue, LevelScene.ColorAt(groundB));
		float left = Brushes.remainingPainting;
		// Painting spends paint; maxPainting is 100 here, the Level default that Play copies into
		// the brush manager.
		Assert.True(left < Brushes.maxPainting);
		
		// The right button erases while held, then the blue brush is back.
		LevelScene.Drag(1, groundA, strokeEnd, 20);
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(groundA));
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(groundB));
		Assert.True(Brushes.remainingPainting > left);
		// Two frames for the brush to switch back from the eraser once the right button is up.
		GameFixture.Frames(2);
		Assert.Equal(TerrainColor.Blue, Brushes.GetSelectedBrushTerrainColor());
		
		// A fast stroke (48 units a frame) still paints one line, with no gap between the frames' points.
		Vector3 from = new Vector3(-100f, groundA.y, 0f);
		LevelScene.Drag(0, from, from + new Vector3(240f, 0f, 0f), 5);
		string line = "";
		// Samples one point a pixel from x = -100 to 137.5, which is 39 points, since 39 * 6.25 =
		// 243.75 passes the 240 limit.
		for (float x = from.x; x <= from.x + 240f; x += LevelScene.PixelSize) line += LevelScene.ColorAt(new Vector3(x, from.y, 0f)) == TerrainColor.Blue ? "B" : ".";
		// The sampled string is the failure message, so a gap shows where it lies as a dot.
		Assert.True(!line.Contains("."), line);
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void ChooseAColour() {
		LevelScene.Play(GameEvent.GetBlueColor, GameEvent.GetGreenColor);
		Assert.Equal(TerrainColor.Blue, Brushes.GetSelectedBrushTerrainColor());
		
		ChooseColour(KeyCode.Alpha2);
		Assert.Equal(TerrainColor.Green, Brushes.GetSelectedBrushTerrainColor());
		LevelScene.Drag(0, groundA, strokeEnd, 10);
		Assert.Equal(TerrainColor.Green, LevelScene.ColorAt(groundB));
		
		// With the palette folded, the keys and the wheel choose at once.
		Assert.True(GameFixture.Find<VD_HudPalette>().GetIsFolded());
		GameFixture.Press(KeyCode.Alpha1);
		Assert.True(LevelScene.WaitFor(() => Brushes.GetSelectedBrushTerrainColor() == TerrainColor.Blue, 120));
		// The wheel is up for one frame only, then zero again, so it makes a single step from blue
		// to the next colour held, green.
		Input.SetAxis("Mouse ScrollWheel", 1f);
		GameFixture.Frames(1);
		Input.SetAxis("Mouse ScrollWheel", 0f);
		Assert.True(LevelScene.WaitFor(() => Brushes.GetSelectedBrushTerrainColor() == TerrainColor.Green, 120));
		// E takes the eraser, whose brush reports Black.
		GameFixture.Press(KeyCode.E);
		Assert.True(LevelScene.WaitFor(() => Brushes.GetSelectedBrushTerrainColor() == TerrainColor.Black, 120));
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void TouchAColourFlowerAndLoadItsTutorial() {
		LevelScene.Level level = new LevelScene.Level();
		// The extra action runs when the level loads, after the standard objects; the flower
		// stands at x = -200, right of the start at x = -300.
		level.extra = () => LevelScene.Flower(-200f, TerrainColor.Blue, "World00-LevelBlue");
		LevelScene.Play(level);
		LevelScene.Level tutorial = new LevelScene.Level();
		tutorial.name = "World00-LevelBlue";
		// The tutorial is registered so that the level the flower loads has a scene to build.
		LevelScene.Register(tutorial);
		
		Input.SetKey(KeyCode.D, true);
		Assert.True(LevelScene.WaitFor(() => LevelScene.Born.GetCurrentState() == LogicState.LearnColor, 60));
		Input.SetKey(KeyCode.D, false);
		// Control is off while the Born learns the colour, until the tutorial level plays.
		Assert.False(GameFixture.Find<VD_InputManager>().CanControl());
		LevelScene.WaitForLevel("World00-LevelBlue", GameState.Playing);
		Assert.True(GameFixture.Find<VD_InputManager>().CanControl());
	}
	
	[Fact]
	public void ResetTheLevelWhenOutOfPaint() {
		LevelScene.Level level = new LevelScene.Level();
		level.events = new GameEvent[] { GameEvent.GetBlueColor };
		// Ten units of paint instead of the default 100, so a few strokes use it all up.
		level.paint = 10f;
		LevelScene.Play(level);
		
		// Each row is 12 units lower, about two pixel rows, so no stroke repaints the last one;
		// the loop stops once the paint is gone, or after four rows.
		for (int row = 0; row < 4 && Brushes.remainingPainting > 0f; row++) {
			Vector3 down = new Vector3(0f, -12f * row, 0f);
			LevelScene.Drag(0, groundA + down, strokeEnd + down, 20);
		}
		Assert.Equal(0f, Brushes.remainingPainting);
		// Thirty frames for the palette's reset button to show once the paint is out.
		GameFixture.Frames(30);
		Assert.False(Hud.GetHudElement("HudPaletteResetLevel").IsHidden());
		
		MenuScene.Click("HudPaletteResetLevel");
		Assert.Equal(GameState.PauseHudPaletteConfirmResetLevel, LevelScene.Menu.GetGameState());
		Assert.True(Hud.HasHudElement("ConfirmResetLevelYes"));
		GameFixture.Press(KeyCode.Return);
		LevelScene.WaitForLevel(LevelScene.Name, GameState.Playing);
		// Reloading the level refills the brush and clears the paint.
		Assert.Equal(Brushes.maxPainting, Brushes.remainingPainting);
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(groundA));
	}
	
	[Fact]
	public void CheckpointDeathAndRespawn() {
		LevelScene.Level level = new LevelScene.Level();
		// A pit from x = 100 to x = 200.
		level.terrain = (x, y) => x >= 80 && x < 96 ? Color.white : LevelScene.Ground(x, y);
		// The checkpoint at x = 0 lies between the start at x = -300 and the pit, which spans
		// columns 80 to 95: x = 80 * 6.25 - 400 = 100 to 200.
		Vector3 checkPointPosition = new Vector3(0f, LevelScene.GroundTop + 40f, 0f);
		level.extra = () => LevelScene.CheckPoint("CheckPoint", checkPointPosition, false);
		LevelScene.Play(level);
		VD_LogicCheckPoint checkPoint = GameObject.Find("CheckPoint").GetComponent<VD_LogicCheckPoint>();
		
		Input.SetKey(KeyCode.D, true);
		Assert.True(LevelScene.WaitFor(() => LevelScene.World.GetCurrentCheckPoint() == checkPoint, 200));
		// The terrain's bottom edge is y = -200, so a lower centre means the Born has fallen out
		// through the pit.
		Assert.True(LevelScene.WaitFor(() => Body.transform.position.y < -200f, 200));
		Input.SetKey(KeyCode.D, false);
		Assert.True(LevelScene.WaitFor(() => LevelScene.Born.GetCurrentState() == LogicState.DieByFalling, 200));
		
		Assert.True(LevelScene.WaitFor(() => LevelScene.Menu.IsLoadingScreenActive(), 30));
		LevelScene.WaitForLevel(LevelScene.Name, GameState.Playing);
		// The Born comes back at the checkpoint it passed, not at the starting one.
		Assert.Equal(checkPointPosition.x, Body.transform.position.x, 1);
		Assert.True(LevelScene.WaitFor(() => Body.IsGrounded(), 60));
		Assert.Equal(checkPoint, LevelScene.World.GetCurrentCheckPoint());
		Assert.NotEqual(LogicState.DieByFalling, LevelScene.Born.GetCurrentState());
	}
	
	[Fact]
	public void PauseResumeAndBackToTheMenu() {
		LevelScene.Play();
		// Registers the menu's scene so that the later load of "Menu" has content.
		MenuScene.Register(GameState.MainMenu, MenuScene.LevelSelect);
		GameFixture.Press(KeyCode.Escape);
		Assert.Equal(GameState.PauseMainMenu, LevelScene.Menu.GetGameState());
		Assert.True(Hud.HasHudElement("HudPauseResumeGame"));
		Assert.True(LevelScene.World.IsPaused());
		float x = Body.transform.position.x;
		LevelScene.Hold(KeyCode.D, 20);
		// An exact match: while paused, holding D must not move the Born at all.
		Assert.Equal(x, Body.transform.position.x);
		
		GameFixture.Press(KeyCode.Return);
		Assert.Equal(GameState.Playing, LevelScene.Menu.GetGameState());
		Assert.False(Hud.HasHudElement("HudPauseResumeGame"));
		LevelScene.Hold(KeyCode.D, 20);
		// Returning from the pause restores movement.
		Assert.True(Body.transform.position.x > x + 20f);
		
		GameFixture.Press(KeyCode.Escape);
		MenuScene.Click("HudPauseBackToMainMenu");
		Assert.Equal(GameState.PauseConfirmBackToMainMenu, LevelScene.Menu.GetGameState());
		GameFixture.Press(KeyCode.Return);
		// Back in the menu, the level select for the first world is shown.
		LevelScene.WaitForLevel("Menu", GameState.SelectLevelMenuWorld01);
		Assert.True(Hud.HasHudElement("World01-Level01"));
	}
	
	[Fact]
	public void FinishALevelAndPlayTheNext() {
		LevelScene.Play();
		LevelScene.Level next = new LevelScene.Level();
		next.name = LevelScene.NextName;
		// Name and number match what the level's change-level trigger at x = 380 loads: NextName
		// and 101 + 1 = 102.
		next.number = LevelScene.Number + 1;
		LevelScene.Register(next);
		VD_LogicChangeLevel changeLevel = GameFixture.Find<VD_LogicChangeLevel>();
		changeLevel.gameEventstoAddWhenLevelIsCleared = new GameEvent[] { GameEvent.ClearedLevelWithBlueTutorial };
		// Set before the Born reaches the trigger, so that clearing the level adds the event and
		// unlocks the achievement.
		changeLevel.achievementsToUnlockNormalWhenLevelIsCleared = new Achievements[] { Achievements.CHAPTER_1_NORMAL };
		
		Input.SetKey(KeyCode.D, true);
		// Up to 300 frames to walk from x = -300 to the trigger at x = 380.
		Assert.True(LevelScene.WaitFor(() => changeLevel.hasBeenActivated, 300));
		Input.SetKey(KeyCode.D, false);
		LevelScene.WaitForLevel(LevelScene.NextName, GameState.Playing);
		
		Assert.Equal(LevelScene.Number + 1, Profile.GetSelectedProfileLevel());
		Assert.True(LevelScene.World.EventHappened(GameEvent.ClearedLevelWithBlueTutorial));
		Assert.True(LevelScene.World.EventHappened(GameEvent.UnlockAchievement_CHAPTER_1_NORMAL));
		// The next level starts the Born at its starting checkpoint, x = -300.
		Assert.Equal(LevelScene.Respawn.x, Body.transform.position.x, 1);
	}
	
	[Fact]
	public void SkipTheCreditsCutScene() {
		LevelScene.Level credits = new LevelScene.Level();
		credits.name = "Credits";
		credits.startingState = GameState.CutSceneStoryTelling;
		credits.events = new GameEvent[] { GameEvent.HasSeenCredits, GameEvent.HasDoneUnlockedChallengeModeCutScene };
		// The credits lead to the default level, Name.
		credits.extra = () => LevelScene.Credits(LevelScene.Name);
		LevelScene.Play(credits);
		// Registers the default level as the credits' destination; Play registered only the
		// credits scene.
		LevelScene.Register(new LevelScene.Level());
		Assert.True(Hud.HasHudElement("HudSkipCutScene"));
		float start = Time.time;
		
		// Unskipped, the credits last more than six seconds (one, then five more with no text).
		for (int i = 0; i < 4; i++) {
			// Four Space presses five frames apart, in case the skip button needs more than one.
			GameFixture.Press(KeyCode.Space);
			GameFixture.Frames(5);
		}
		LevelScene.WaitForLevel(LevelScene.Name, GameState.Playing);
		// Under three seconds against more than six if nothing is skipped; the elapsed time is the
		// failure message.
		Assert.True(Time.time - start < 3f, "" + (Time.time - start));
		Assert.True(LevelScene.World.EventHappened(GameEvent.HasSeenCredits));
	}
	
	[Fact]
	public void FindTheEasterEgg() {
		LevelScene.Level level = new LevelScene.Level();
		level.extra = () => LevelScene.EasterEgg(-200f, UnlockedArtGallery.HasUnlockedPage0Image03, ExtrasUnviewedArtGalleryEvents.HasUnViewedPage0Image03);
		LevelScene.Play(level);
		Assert.False(LevelScene.World.UnlockedArtGalleryHappened(UnlockedArtGallery.HasUnlockedPage0Image03));
		
		// Forty frames of walking carry the Born from x = -300 through the egg at x = -200.
		LevelScene.Hold(KeyCode.D, 40);
		Assert.True(LevelScene.World.UnlockedArtGalleryHappened(UnlockedArtGallery.HasUnlockedPage0Image03));
		Assert.True(LevelScene.World.UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents.HasUnViewedPage0Image03));
		Assert.True(LevelScene.World.EventHappened(GameEvent.UnlockAchievement_EASTER_EGG));
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void PaintEveryColourAndEarnMasterOfColors() {
		LevelScene.Play(GameEvent.GetBlueColor, GameEvent.GetGreenColor, GameEvent.GetBrownColor, GameEvent.GetRedColor, GameEvent.GetYellowColor);
		VD_HudElement popUp = Hud.GetHudElement("HudAchievement");
		KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5 };
		for (int i = 0; i < keys.Length; i++) {
			// Checked before each colour, so the achievement must wait until all five have been
			// used.
			Assert.False(LevelScene.World.EventHappened(GameEvent.UnlockAchievement_MASTER_OF_COLORS));
			Assert.True(popUp.IsHidden());
			ChooseColour(keys[i]);
			// Patches 30 units apart and 20 long keep each colour on its own ground: the last one,
			// i = 4, goes from -130 to -110.
			Vector3 step = new Vector3(30f * i, 0f, 0f);
			LevelScene.Drag(0, groundA + step, groundA + step + new Vector3(20f, 0f, 0f), 5);
		}
		Assert.True(LevelScene.World.EventHappened(GameEvent.UnlockAchievement_MASTER_OF_COLORS));
		Assert.False(popUp.IsHidden());
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void ChangeTheResolutionWhilePlaying() {
		LevelScene.Play(GameEvent.GetBlueColor);
		Camera camera = GameFixture.Find<VD_GameCamera>().camera;
		// With orthographicSize 180 the camera is 360 units tall, the screen's height.
		Assert.Equal(180f, camera.orthographicSize, 1);
		
		Screen.SetResolution(960, 960, false);
		GameFixture.Frames(2);
		// The camera is expected to be 480 units tall on the square window.
		Assert.Equal(240f, camera.orthographicSize, 1);
		// The mouse still paints where it points.
		LevelScene.Drag(0, groundA, strokeEnd, 20);
		Assert.Equal(TerrainColor.Blue, LevelScene.ColorAt(groundA));
		Assert.Equal(TerrainColor.Blue, LevelScene.ColorAt(groundB));
		// groundB + 60 is x = -60, past the stroke's end at -100, so the ground there must stay
		// black.
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(groundB + new Vector3(60f, 0f, 0f)));
		LevelScene.NoExceptions();
	}
}
