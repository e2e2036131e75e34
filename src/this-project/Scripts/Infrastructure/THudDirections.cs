/// <summary>
/// Four HUD directions plus None, with Up at zero.
/// </summary>
public enum THudDirections
{
	Up,
	Down,
	Left,
	Right,
	None
}
