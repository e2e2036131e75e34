/// <summary>
/// Four level flag values, with Normal at zero and Default last.
/// </summary>
public enum LevelFlags
{
	Normal,
	AfterTutorial,
	Challenge,
	Default
}
