using UnityEngine;
using Xunit;

/// <summary>
/// The rules that playing a level rests on: terrain collision, what paint does to the Born, paint limits, colour gating,
/// dying and doors. The level is LevelScene's; its terrain texture is made here.
/// </summary>
public class LevelRuleTests {
	
	static VD_PhysicsBorn Body { get { return LevelScene.Born.GetBornPhysics(); } }
	static VD_BrushManager Brushes { get { return GameFixture.Find<VD_BrushManager>(); } }
	
	static float X { get { return Body.transform.position.x; } }
	static float Y { get { return Body.transform.position.y; } }
	
	// The standing Born's centre is half its height over the ground.
	const float standingY = LevelScene.GroundTop + 22.5f;
	
	// Pixel column of a world x.
	static int Column(float x) {
		// The terrain spans x = -400 to 400 in 6.25-unit pixels, so x = -200 gives column 32, and
		// x = -370 gives 4 (the cast truncates 4.8).
		return (int)((x + 400f) / LevelScene.PixelSize);
	}
	
	[Fact]
	public void TerrainCollision_FloorWallsAndCeilingStopTheBorn() {
		LevelScene.Level level = new LevelScene.Level();
		// Walls higher than a jump: a black one left of the start, a magenta (unpaintable) one right of it; a black
		// ceiling over the start.
		level.terrain = (x, y) => {
			// Columns 0 to 3 and rows below 40 make a wall with its right side at x = -375 and its
			// top at y = 50. That top is above the Born's head at the apex of a 120-unit jump.
			if (x < Column(-370f) && y < 40) return Color.black;
			// Columns 32 to 39 put the wall's left side at x = -200.
			if (x >= Column(-200f) && x < Column(-150f) && y < 40) return Color.magenta;
			// Rows 20 to 23 over columns 9 to 21 (x about -344 to -262) sit over the respawn x =
			// -300.
			if (x >= Column(-340f) && x < Column(-260f) && y >= 20 && y < 24) return Color.black;
			return LevelScene.Ground(x, y);
		};
		LevelScene.Play(level);
		// The Born starts 17.5 units above standing height and falls onto the ground.
		GameFixture.Frames(30);
		Assert.Equal(standingY, Y, 1);
		
		// Jumping under the ceiling (its bottom at y = -75): the head stops at it (within a pixel) and the Born lands again.
		float top = Y;
		GameFixture.Press(KeyCode.Space);
		for (int i = 0; i < 60; i++) {
			EngineHost.RunFrame();
			top = Mathf.Max(top, Y);
		}
		// The Born did rise, so the ceiling is what stopped the jump, not a missing jump.
		Assert.True(top > standingY + 10f, "" + top);
		// top is the Born's centre, so adding half its 45-unit height gives its head.
		Assert.True(top + 22.5f <= -75f + LevelScene.PixelSize, "" + top);
		Assert.Equal(standingY, Y, 1);
		
		// Walking right stops at the magenta wall, walking left at the black one: the Born's side touches it and it stays
		// on the ground (both within the terrain's resolution: two pixels aside, one up), it doesn't climb the wall.
		float pixel = LevelScene.PixelSize;
		LevelScene.Hold(KeyCode.D, 90);
		// The centre stops half the Born's 30-unit width short of the wall's side at -200.
		Assert.InRange(X, -200f - 15f - 2f * pixel, -200f - 15f + 2f * pixel);
		Assert.InRange(Y, standingY - 0.1f, standingY + pixel);
		LevelScene.Hold(KeyCode.A, 120);
		// The black wall's right side is at -375, so the centre stops at about -360.
		Assert.InRange(X, -375f + 15f - 2f * pixel, -375f + 15f + 2f * pixel);
		Assert.InRange(Y, standingY - 0.1f, standingY + pixel);
		LevelScene.NoExceptions();
	}
	
	// Walks right for some frames, lets go and returns how far the Born slides once the key is up.
	static float SlideAfterWalking(int frames) {
		LevelScene.Hold(KeyCode.D, frames);
		float x = X;
		// 90 frames let the slide end before the distance is taken.
		GameFixture.Frames(90);
		return X - x;
	}
	
	static Vector3 Ground(float x) {
		// Three units under the ground's top at -150 lies inside its top row of pixels, which
		// spans -156.25 to -150.
		return new Vector3(x, LevelScene.GroundTop - 3f, 0f);
	}
	
	[Fact]
	public void PaintedFloors_BlueSlidesAndGreenBounces() {
		LevelScene.Play(GameEvent.GetBlueColor, GameEvent.GetGreenColor);
		GameFixture.Frames(30);
		float onBlack = SlideAfterWalking(20);
		// The Born is still well to the left, so the stroke from 30 units behind it to x = 150
		// lies under the next walk and slide.
		Assert.True(X < -180f, "" + X);
		
		LevelScene.Drag(0, Ground(X - 30f), Ground(150f), 30);
		Assert.Equal(TerrainColor.Blue, LevelScene.ColorAt(Ground(X)));
		float onBlue = SlideAfterWalking(20);
		// Blue's friction factor is a tenth of black's (SetUpManagers), so the same walk slides
		// much further.
		Assert.True(onBlue > 3f * onBlack, onBlack + " " + onBlue);
		
		// Green under the Born: falling on it after a jump, it bounces up again by itself.
		GameFixture.Press(KeyCode.Tab);
		Assert.True(LevelScene.WaitFor(() => GameFixture.Find<VD_HudPalette>().GetPaletteState() == PaletteState.ChoosingColor, 120));
		// Alpha2 is green's key; the green stroke below checks that it was picked.
		GameFixture.Press(KeyCode.Alpha2);
		GameFixture.Frames(60);
		LevelScene.Drag(0, Ground(X - 40f), Ground(X + 40f), 10);
		Assert.Equal(TerrainColor.Green, LevelScene.ColorAt(Ground(X)));
		GameFixture.Press(KeyCode.Space);
		Assert.True(LevelScene.WaitFor(() => Body.GetNumBounces() > 0, 120));
		// A bounce must be counted first. Then the Born must rise 20 units over standing within
		// half a second.
		Assert.True(LevelScene.WaitFor(() => Y > standingY + 20f, 30));
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void PaintLimits_MagentaTakesNoPaintAndTheEraserWorksOutOfPaint() {
		LevelScene.Level level = new LevelScene.Level();
		level.events = new GameEvent[] { GameEvent.GetBlueColor };
		// Ten units of paint is little enough for the strokes below to use it all.
		level.paint = 10f;
		// Magenta ground from x = 200 to x = 275: solid, not paintable.
		level.terrain = (x, y) => x >= Column(200f) && x < Column(275f) && y < LevelScene.GroundRows ? Color.magenta : LevelScene.Ground(x, y);
		LevelScene.Play(level);
		
		LevelScene.Drag(0, Ground(225f), Ground(250f), 10);
		// Magenta takes no paint and costs none, so the brush still holds all 10.
		Assert.Equal(TerrainColor.NonTraspasableNonPaintable, LevelScene.ColorAt(Ground(240f)));
		Assert.Equal(10f, Brushes.remainingPainting);
		
		// Painting the black ground uses the paint up; then the brush leaves the ground black.
		for (int i = 0; i < 2 && Brushes.remainingPainting > 0f; i++) {
			LevelScene.Drag(0, Ground(-300f + 140f * i), Ground(-170f + 140f * i), 20);
		}
		Assert.Equal(0f, Brushes.remainingPainting);
		Assert.Equal(TerrainColor.Blue, LevelScene.ColorAt(Ground(-290f)));
		// With no paint left, this stroke must leave both ends, x = 60 and x = 160, black.
		LevelScene.Drag(0, Ground(60f), Ground(160f), 10);
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(Ground(60f)));
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(Ground(160f)));
		
		// Out of paint, the eraser still erases, and gives the paint back.
		LevelScene.Drag(1, Ground(-300f), Ground(-250f), 10);
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(Ground(-290f)));
		Assert.True(Brushes.remainingPainting > 0f);
		LevelScene.NoExceptions();
	}
	
	// Opens the palette (Tab), presses a colour's key, and waits until the palette is folded again.
	static void PressColourKey(KeyCode key) {
		VD_HudPalette palette = GameFixture.Find<VD_HudPalette>();
		GameFixture.Press(KeyCode.Tab);
		Assert.True(LevelScene.WaitFor(() => palette.GetPaletteState() == PaletteState.ChoosingColor, 120));
		GameFixture.Press(key);
		GameFixture.Frames(5);
		GameFixture.Press(KeyCode.Tab);
		Assert.True(LevelScene.WaitFor(() => palette.GetPaletteState() == PaletteState.Idle, 120));
	}
	
	[Fact]
	public void ColourGating_OnlyTheColoursGotPaint() {
		// No colour yet: no palette, and the mouse doesn't paint.
		LevelScene.Play();
		VD_HudManager hud = GameFixture.Find<VD_HudManager>();
		Assert.False(hud.HasHudElement("HudTerrainPainter"));
		Assert.False(hud.HasHudElement("HudPalette"));
		// With no colour got, a drag over the ground leaves it black.
		LevelScene.Drag(0, Ground(-250f), Ground(-150f), 10);
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(Ground(-200f)));
		
		// Blue got (the eraser comes with it), green not: the palette holds blue and the eraser only; the green key does
		// nothing, E takes the eraser. A flower of the blue colour got before is already taken: nothing happens there.
		LevelScene.Level level = new LevelScene.Level();
		level.events = new GameEvent[] { GameEvent.GetBlueColor };
		// Blue is already got, so this flower starts taken and touching it loads no tutorial
		// level.
		level.extra = () => LevelScene.Flower(-200f, TerrainColor.Blue, "World00-LevelBlue");
		LevelScene.Play(level);
		hud = GameFixture.Find<VD_HudManager>();
		// Only blue is in events; the eraser's event comes with it.
		Assert.True(LevelScene.World.EventHappened(GameEvent.GetEraserColor));
		Assert.True(hud.HasHudElement("HudBlue"));
		Assert.True(hud.HasHudElement("HudBlack"));
		Assert.False(hud.HasHudElement("HudGreen"));
		// Alpha2 is green's key, and green isn't got, so the brush stays blue.
		PressColourKey(KeyCode.Alpha2);
		Assert.Equal(TerrainColor.Blue, Brushes.GetSelectedBrushTerrainColor());
		PressColourKey(KeyCode.E);
		Assert.Equal(TerrainColor.Black, Brushes.GetSelectedBrushTerrainColor());
		
		Assert.Equal(LogicState.Taken, GameFixture.Find<VD_Flower>().GetCurrentState());
		// 40 frames take the Born from -300 past the flower's trigger, which spans x = -215 to
		// -185.
		LevelScene.Hold(KeyCode.D, 40);
		Assert.True(X > -180f);
		Assert.NotEqual(LogicState.LearnColor, LevelScene.Born.GetCurrentState());
		GameFixture.Frames(120);
		// The scene is unchanged, so the flower's tutorial level wasn't loaded.
		Assert.Equal(LevelScene.Name, Application.loadedLevelName);
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void Death_RedPaintBurnsTheBornAndTheRespawnClearsThePaint() {
		LevelScene.Play(GameEvent.GetBlueColor, GameEvent.GetRedColor);
		VD_PhysicsManager physics = GameFixture.Find<VD_PhysicsManager>();
		GameFixture.Frames(30);
		PressColourKey(KeyCode.Alpha4);
		Assert.Equal(TerrainColor.Red, Brushes.GetSelectedBrushTerrainColor());
		LevelScene.Drag(0, Ground(X - 60f), Ground(X + 60f), 10);
		// After a short walk the Born must still stand on the red stroke.
		LevelScene.Hold(KeyCode.D, 10);
		Assert.Equal(TerrainColor.Red, LevelScene.ColorAt(Ground(X)));
		Assert.True(Brushes.remainingPainting < Brushes.maxPainting);
		
		// Standing on red burns: alive until redKillTime, then dead.
		int frames = (int)(physics.redKillTime * 60f);
		GameFixture.Frames(frames - 30);
		Assert.Equal(LogicState.Idle, LevelScene.Born.GetCurrentState());
		Assert.True(LevelScene.WaitFor(() => LevelScene.Born.GetCurrentState() == LogicState.Die, 60));
		
		// Back at the starting checkpoint after a fade, the paint gone and the brush full again.
		Assert.True(LevelScene.WaitFor(() => LevelScene.Menu.IsLoadingScreenActive(), 30));
		LevelScene.WaitForLevel(LevelScene.Name, GameState.Playing);
		// Assert.Equal with precision 1 compares to one decimal place.
		Assert.Equal(LevelScene.Respawn.x, X, 1);
		Assert.Equal(TerrainColor.Black, LevelScene.ColorAt(Ground(X)));
		Assert.Equal(Brushes.maxPainting, Brushes.remainingPainting);
		GameFixture.Frames(60);
		// 60 frames later the Born hasn't died again on the cleared ground.
		Assert.NotEqual(LogicState.Die, LevelScene.Born.GetCurrentState());
		LevelScene.NoExceptions();
	}
	
	[Fact]
	public void Doors_ATriggerOpensItsDoorOnceItsAnimationHasPlayed() {
		LevelScene.Level level = new LevelScene.Level();
		level.extra = () => LevelScene.Door(-200f, 100f);
		LevelScene.Play(level);
		// GameObject.Find returns null for a missing object, so both must have been made by Door.
		Collider door = GameObject.Find("Door").GetComponent<Collider>();
		VD_LogicTrigger trigger = GameObject.Find("DoorTrigger").GetComponent<VD_LogicTrigger>();
		
		// Walking into the trigger plays the door's animation: the door stays solid while it plays, then lets things through.
		Input.SetKey(KeyCode.D, true);
		Assert.True(LevelScene.WaitFor(() => trigger.GetCurrentState() == LogicState.Activated, 120));
		// Letting go keeps the Born from walking on toward the door at x = 100.
		Input.SetKey(KeyCode.D, false);
		// The door's sprite has no animations (MakeSprite), so its animation is done one frame
		// after the trigger activates.
		Assert.False(door.isTrigger);
		EngineHost.RunFrame();
		Assert.True(door.isTrigger);
		LevelScene.NoExceptions();
	}
}
