/// <summary>
/// Two colour modes, Add at zero and Subtract.
/// </summary>
public enum ColorMode
{
	Add,
	Subtract
}
