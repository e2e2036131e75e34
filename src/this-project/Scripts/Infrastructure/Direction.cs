/// <summary>
/// Six directions, Floor and Roof first, then Left, Right, Up and Down.
/// </summary>
public enum Direction
{
	Floor,
	Roof,
	Left,
	Right,
	Up,
	Down
}
