using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The five minigames, each played from the arcade as a player would, then the rules they rest on.
/// </summary>
public class MinigameTests {
	
	/// <summary>
	/// FindObjectsOfType finds only active objects, but a hidden renderer still leaves its object
	/// active and found. That is why callers filter on renderer.enabled.
	/// </summary>
	static T[] All<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}
	
	// Clicks a Shyphonith box near the top of its flight (the others fall past the bottom and take the lives).
	static void ShootABox() {
		VD_LogicBoxShyphonith box = null;
		// The assignment inside the lambda keeps the box that ended the wait. Boxes below y = -60
		// are left to fall.
		Assert.True(MinigameScene.WaitFor(() => (box = All<VD_LogicBoxShyphonith>().FirstOrDefault(b => b.renderer.enabled && b.transform.position.y > -60f)) != null));
		MinigameScene.Click(box.transform.position);
	}
	
	[Fact]
	public void ShyphonithShootBoxesFinishRecordRetryPauseAndBack() {
		MinigameScene.Play("Shyphonith", MinigameScene.Shyphonith);
		Assert.True(MinigameScene.Shown("MinigameTitle") && MinigameScene.Shown("MinigameLife5"));
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY"));
		
		ShootABox();
		ShootABox();
		// Each box is 50 points, so two boxes make 100, the bronze set by the Shyphonith scene.
		Assert.Equal(100, MinigameScene.Points);
		
		MinigameScene.Finished("Shyphonith", 100, "bronce");
		Assert.True(MinigameScene.Shown("NewRecordLabel"));
		MinigameScene.RetryPauseAndBack("Shyphonith", 100, "bronce");
	}
	
	[Fact]
	public void CrawlaggarRunJumpFinishRecordRetryPauseAndBack() {
		MinigameScene.Play("Crawlaggar", MinigameScene.Crawlaggar);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY"));
		Transform runner = GameObject.Find("CrawlaggarPhysics").transform;
		float floor = runner.position.y;
		
		// The screens scroll by and the points grow with the distance run; Space jumps, and so does a click.
		GameFixture.Frames(30);
		// With no jump yet, 30 frames give 120 points, which is 4 per frame.
		Assert.Equal(120, MinigameScene.Points);
		GameFixture.Press(KeyCode.Space);
		GameFixture.Frames(5);
		Assert.True(runner.position.y > floor + 20f);
		Assert.True(MinigameScene.WaitFor(() => Mathf.Abs(runner.position.y - floor) < 0.1f));
		Input.SetMouseButton(0, true);
		GameFixture.Frames(6);
		Input.SetMouseButton(0, false);
		Assert.True(runner.position.y > floor + 20f);
		Assert.True(MinigameScene.WaitFor(() => Mathf.Abs(runner.position.y - floor) < 0.1f));
		
		// Running into a box ends the run.
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "END"));
		int points = MinigameScene.Points;
		Assert.True(points > 1000, points.ToString());
		MinigameScene.Finished("Crawlaggar", points, "bronce");
		MinigameScene.RetryPauseAndBack("Crawlaggar", points, "bronce");
	}
	
	// The Vaccumore whose first bubble shows this food.
	static VD_LogicPlayerVaccumore Eater(VD_LogicAlimentVaccumore food) {
		// The food's name is "Alimento" followed by a 1-based number, so "Alimento3" picks
		// Foods[2]. A name with anything other than digits after the prefix makes int.Parse throw.
		Mesh wanted = MinigameScene.Foods[int.Parse(food.alimentoName.Substring("Alimento".Length)) - 1];
		// The first bubble is the child "Alimento1". A food that no Vaccumore is asking for gives
		// null, and the caller skips it.
		return All<VD_LogicPlayerVaccumore>().FirstOrDefault(v => v.transform.FindChild("Alimento1").GetComponent<MeshFilter>().sharedMesh == wanted);
	}
	
	[Fact]
	public void VaccumoreFeedTheRightFoodFinishRecordRetryPauseAndBack() {
		MinigameScene.Play("Vaccumore", MinigameScene.VaccumoreGame);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY"));
		Assert.True(MinigameScene.Shown("MenuCounter") && MinigameScene.Shown("RoundsCounter") && MinigameScene.Shown("MinigameLife5"));
		
		// The foods come in on the winds: drag one into the wind of the Vaccumore that asks for it (its first bubble).
		VD_LogicAlimentVaccumore food = null;
		VD_LogicPlayerVaccumore eater = null;
		Assert.True(MinigameScene.WaitFor(() => {
			// Only foods still visible and within 250 of the centre are dragged, so the drag
			// starts on screen. Eater is called again below to keep the match.
			food = All<VD_LogicAlimentVaccumore>().FirstOrDefault(f => f.renderer.enabled && Mathf.Abs(f.transform.position.x) < 250f && Eater(f) != null);
			return food != null && (eater = Eater(food)) != null;
		}));
		// The wind lies 150 units from the eater, toward the middle of the screen. An eater at x =
		// -300 gives a wind at x = -150, and one at x = 300 gives x = 150.
		Vector3 wind = eater.transform.position + new Vector3(eater.transform.position.x < 0f ? 150f : -150f, 0f, 0f);
		MinigameScene.Drag(food.transform.position, wind);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Points > 0, 300));
		Assert.Equal(100, MinigameScene.Points);
		
		// The foods that nobody is fed take the five lives.
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "END"));
		int points = MinigameScene.Points;
		MinigameScene.Finished("Vaccumore", points, "bronce");
		Assert.False(MinigameScene.Shown("MenuCounter") || MinigameScene.Shown("RoundsCounter"));
		MinigameScene.RetryPauseAndBack("Vaccumore", points, "bronce");
	}
	
	[Fact]
	public void KlimethEraseThePaintFinishRecordRetryPauseAndBack() {
		MinigameScene.Play("Klimeth", MinigameScene.Klimeth);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY"));
		
		// The intro's boxes have painted the floor where they fell; walking over the paint erases it, for points.
		VD_LogicPlayerKlimeth klimeth = GameFixture.Find<VD_LogicPlayerKlimeth>();
		Input.SetKey(KeyCode.D, true);
		Assert.True(MinigameScene.WaitFor(() => klimeth.GetPosition().x > 100f, 120));
		Input.SetKey(KeyCode.D, false);
		int points = MinigameScene.Points;
		Assert.True(points >= 300, points.ToString());
		
		// The left mouse button held to a side walks that way.
		float x = klimeth.GetPosition().x;
		// The mouse is placed 100 units to the left of Klimeth, at floor height.
		Input.SetMousePosition(MinigameScene.ScreenPoint(new Vector3(x - 100f, 0f, 0f)));
		Input.SetMouseButton(0, true);
		GameFixture.Frames(20);
		Input.SetMouseButton(0, false);
		// The 10-unit margin allows for a slow start while still showing that Klimeth walked left.
		Assert.True(klimeth.GetPosition().x < x - 10f, klimeth.GetPosition().x.ToString());
		
		// Standing still, a box falls on Klimeth: once his death has played he is gone, and a retry brings him back.
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "END"));
		points = MinigameScene.Points;
		MinigameScene.Finished("Klimeth", points, "oro");
		Renderer sprite = GameObject.Find("KlimethSprite").renderer;
		// After the death animation the sprite is hidden, and it stays hidden until a retry.
		Assert.False(sprite.enabled);
		MinigameScene.Retry();
		Assert.True(sprite.enabled);
		MinigameScene.RetryPauseAndBack("Klimeth", points, "oro");
	}
	
	// A creature of the round, a friend or a Born, on the floor under an arm (their attacks reach x = -120 or 120).
	static VD_LogicBornCustodiss UnderAnArm(bool friend) {
		VD_LogicBornCustodiss under = null;
		Assert.True(MinigameScene.WaitFor(() => (under = All<VD_LogicBornCustodiss>().FirstOrDefault(b => b.isFriend == friend && b.renderer.enabled
			&& b.transform.position.y < MinigameScene.FloorTop + 25f && Mathf.Abs(Mathf.Abs(b.transform.position.x) - 120f) < 20f)) != null));
		return under;
	}
	
	// A (left) or D (right): that arm strikes and smashes the creature under it.
	static void Smash(VD_LogicBornCustodiss under) {
		GameFixture.Press(under.transform.position.x < 0f ? KeyCode.A : KeyCode.D);
		Assert.True(MinigameScene.WaitFor(() => !under.renderer.enabled, 120));
	}
	
	// Round 1 of a Custodiss game, to its end: the Born smashed, the recount, then Return (or a click on the button) adds the
	// round's points (returned) and starts round 2, two Borns and a friend; smashing the friend ends the game.
	static int SmashTheBornThenTheFriend(bool clickNextRound = false) {
		Smash(UnderAnArm(false));
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Shown("ButtonNextRound")));
		Assert.True(MinigameScene.Shown("KillsCounter") && MinigameScene.Shown("AccuracyCounter") && MinigameScene.Shown("TotalCounter"));
		int round = GameFixture.Find<VD_MiniGameCustodissLogic>().GetPointsInRound();
		// The round's points are not counted yet; they reach the total only when the next round is
		// started.
		Assert.Equal(0, MinigameScene.Points);
		if (clickNextRound) MenuScene.Click("ButtonNextRound");
		else GameFixture.Press(KeyCode.Return);
		Assert.Equal(round, MinigameScene.Points);
		Assert.False(MinigameScene.Shown("ButtonNextRound"));
		Assert.Equal(2, GameFixture.Find<VD_MiniGameCustodissLogic>().GetRoundCount());
		Smash(UnderAnArm(true));
		return round;
	}
	
	[Fact]
	public void CustodissSmashBornsNotFriendsFinishRecordRetryPauseAndBack() {
		MinigameScene.Play("Custodiss", MinigameScene.Custodiss);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY"));
		Assert.True(MinigameScene.Shown("RoundCounter") && MinigameScene.Shown("RoundsCounter"));
		
		// Round 1, one Born: under an arm, with no key pressed, it is not smashed.
		VD_LogicBornCustodiss born = UnderAnArm(false);
		GameFixture.Frames(60);
		Assert.True(born.renderer.enabled);
		Assert.Equal(0, GameFixture.Find<VD_MiniGameCustodissLogic>().GetKillsInRound());
		
		// One strike, one Born: 100 for the Born, 100 for the round, 100 for the accuracy and 300 × the seconds left.
		int record = SmashTheBornThenTheFriend();
		// The round scores 300 fixed points plus 300 per second left. Passing 3000 therefore means
		// more than 9 seconds were left (300 + 300 × 9 = 3000).
		Assert.True(record > 3000, record.ToString());
		MinigameScene.Finished("Custodiss", record, "oro");
		
		// A worse game (a strike of the other arm, at nothing, halves the accuracy) leaves the record and its trophy.
		MinigameScene.Retry();
		// SingleOrDefault throws if more than one creature is visible. Round 1 has just the one
		// Born.
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY" && (born = All<VD_LogicBornCustodiss>().SingleOrDefault(b => b.renderer.enabled)) != null));
		// This strikes with the arm away from the Born, so the strike hits nothing and only the
		// accuracy is lost.
		GameFixture.Press(born.transform.position.x < 0f ? KeyCode.D : KeyCode.A);
		int worse = SmashTheBornThenTheFriend(true);
		Assert.True(worse < record, worse + " " + record);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Menu.GetGameState() == GameState.MinigameFinish));
		Assert.Equal(worse, MinigameScene.Points);
		Assert.Equal(record, MinigameScene.Profiles.GetMinigamePoints("Custodiss"));
		Assert.Equal("oro", MinigameScene.Profiles.GetMinigameTrophy("Custodiss"));
		// The saved file still holds the first game's record, not the worse score.
		Assert.Equal(record.ToString(), MinigameScene.Saved("custodiss"));
		MinigameScene.RetryPauseAndBack("Custodiss", record, "oro");
	}
	
	/* RULES */
	
	// A Shyphonith game: shoots this many boxes and lets the others take the lives, until the finish screen.
	static void ShootBoxes(int boxes) {
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY"));
		for (int i = 0; i < boxes; i++) ShootABox();
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Menu.GetGameState() == GameState.MinigameFinish));
		// Every box shot is 50 points, and the missed boxes take lives but no points.
		Assert.Equal(50 * boxes, MinigameScene.Points);
	}
	
	static string ScoreLabel { get { return GameObject.Find("ScoreLabel").GetComponent<VD_HudScoreLabel>().textID; } }
	
	[Fact]
	public void Rules_TheTrophyGoesByTheMedalPointsAndOnlyANewRecordIsSaved() {
		// Medals: bronze at 100 points, silver at 150, gold at 200; a box is 50 points.
		MinigameScene.Play("Shyphonith", () => MinigameScene.Shyphonith(100f, 150f, 200f));
		VD_ProfileManager profiles = MinigameScene.Profiles;
		
		// Under the bronze: a first record, with no medal ("A"), and "try more".
		ShootBoxes(1);
		Assert.Equal(50, profiles.GetMinigamePoints("Shyphonith"));
		// "A" is the trophy value for a record with no medal.
		Assert.Equal("A", profiles.GetMinigameTrophy("Shyphonith"));
		Assert.Equal("trymore", ScoreLabel);
		
		// At the bronze: a new record, the bronze, "congratulations" and the new record label.
		MinigameScene.Retry();
		ShootBoxes(2);
		Assert.Equal(100, profiles.GetMinigamePoints("Shyphonith"));
		Assert.Equal("bronce", profiles.GetMinigameTrophy("Shyphonith"));
		Assert.Equal("congratulations", ScoreLabel);
		Assert.True(MinigameScene.Shown("NewRecordLabel"));
		
		// Fewer points than the record: the record, the trophy and the file stay as they were.
		MinigameScene.Retry();
		ShootBoxes(1);
		Assert.Equal(100, profiles.GetMinigamePoints("Shyphonith"));
		Assert.Equal("bronce", profiles.GetMinigameTrophy("Shyphonith"));
		// Only a new record is written, so the file keeps the earlier 100.
		Assert.Equal("100", MinigameScene.Saved("shyphonith"));
		
		// Past the gold: straight to the gold, silver skipped.
		MinigameScene.Retry();
		// 4 boxes are 200 points, which is the gold threshold, so the trophy is set directly from
		// the points.
		ShootBoxes(4);
		Assert.Equal(200, profiles.GetMinigamePoints("Shyphonith"));
		Assert.Equal("oro", profiles.GetMinigameTrophy("Shyphonith"));
		Assert.Equal("oro", MinigameScene.Saved("shyphonithTrophy"));
		
		// Another minigame's records are not touched.
		Assert.Equal(0, profiles.GetMinigamePoints("Vaccumore"));
		Assert.Equal("A", profiles.GetMinigameTrophy("Vaccumore"));
		GameFixture.NoExceptions();
	}
	
	static int Lives() {
		// Each life is a separate icon, "MinigameLife1" to "MinigameLife5", and a lost life is one
		// whose renderer is disabled.
		return Enumerable.Range(1, 5).Count(i => GameObject.Find("MinigameLife" + i).renderer.enabled);
	}
	
	[Fact]
	public void Rules_PauseFreezesTheMinigameAndEscWaitsForTheFade() {
		MinigameScene.Play("Shyphonith", MinigameScene.Shyphonith);
		
		// Paused in the intro, the intro does not go on; Return on "resume" (which has the focus) goes on.
		MenuScene.Press(KeyCode.Escape);
		// 600 frames is longer than the intro takes, so a stage still at "INTRO" proves the pause
		// held.
		GameFixture.Frames(600);
		Assert.Equal(GameState.MinigamePause, MinigameScene.Menu.GetGameState());
		Assert.Equal("INTRO", MinigameScene.Stage);
		MenuScene.Press(KeyCode.Return);
		Assert.Equal(GameState.Minigame, MinigameScene.Menu.GetGameState());
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Stage == "PLAY", 400));
		
		// Paused while the boxes fly: they stay where they are, no new one comes, no life is lost.
		Assert.True(MinigameScene.WaitFor(() => All<VD_LogicBoxShyphonith>().Count(b => b.renderer.enabled) >= 3));
		MenuScene.Press(KeyCode.Escape);
		VD_LogicBoxShyphonith[] flying = All<VD_LogicBoxShyphonith>().Where(b => b.renderer.enabled).ToArray();
		Vector3[] places = flying.Select(b => b.transform.position).ToArray();
		GameFixture.Frames(600);
		// The positions are compared exactly, so any drift while paused fails the test.
		Assert.Equal(places, flying.Select(b => b.transform.position).ToArray());
		Assert.Equal(flying.Length, All<VD_LogicBoxShyphonith>().Count(b => b.renderer.enabled));
		Assert.Equal(5, Lives());
		MenuScene.Press(KeyCode.Escape);
		GameFixture.Frames(30);
		// Once resumed, the same first box must move again.
		Assert.NotEqual(places[0], flying[0].transform.position);
		Assert.True(MinigameScene.WaitFor(() => Lives() < 5));
		
		// While the retry's fade clears, Esc does not pause.
		MenuScene.Press(KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return);
		Assert.True(MinigameScene.WaitFor(() => MinigameScene.Menu.GetGameState() == GameState.Minigame));
		// Clear being false means the fade is still running, so the Escape below falls inside it.
		Assert.False(MinigameScene.Clear);
		MenuScene.Press(KeyCode.Escape);
		Assert.Equal(GameState.Minigame, MinigameScene.Menu.GetGameState());
		Assert.False(MinigameScene.World.IsPaused());
		// The retry restores all five lives, and none are lost while the fade runs.
		Assert.Equal(5, Lives());
		GameFixture.NoExceptions();
	}
}
