/// <summary>
/// Three move directions: Left, Right or Stop.
/// </summary>
public enum MoveDirection
{
	Left,
	Right,
	Stop
}
