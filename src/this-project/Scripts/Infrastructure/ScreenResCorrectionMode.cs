/// <summary>
/// Four screen resolution correction modes, with Above at zero.
/// </summary>
public enum ScreenResCorrectionMode
{
	Above,
	Center,
	Below,
	Mid
}
