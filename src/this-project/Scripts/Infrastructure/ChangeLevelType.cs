/// <summary>
/// Three ways of changing level: advancing right, falling or teleporting.
/// </summary>
public enum ChangeLevelType
{
	AdvanceRight,
	Fall,
	Teleport
}
