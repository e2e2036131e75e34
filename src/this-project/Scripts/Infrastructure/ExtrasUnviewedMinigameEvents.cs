/// <summary>
/// Five unviewed-minigame values, one each for minigames one to five.
/// </summary>
public enum ExtrasUnviewedMinigameEvents
{
	HasUnViewedMinigame1,
	HasUnViewedMinigame2,
	HasUnViewedMinigame3,
	HasUnViewedMinigame4,
	HasUnViewedMinigame5
}
