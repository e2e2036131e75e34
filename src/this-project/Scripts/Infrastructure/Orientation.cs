/// <summary>
/// Two facing orientations, Left at zero and Right.
/// </summary>
public enum Orientation
{
	Left,
	Right
}
