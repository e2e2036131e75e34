/// <summary>
/// Three screen-center displacement options, with None at zero.
/// </summary>
public enum ScreenCenterDisplacement
{
	None,
	StartScreen,
	EndScreen
}
