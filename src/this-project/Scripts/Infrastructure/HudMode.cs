/// <summary>
/// Four HUD control modes: two fingers, one finger left or right, or accelerometer.
/// </summary>
public enum HudMode
{
	TwoFingers,
	OneFingerLeft,
	OneFingerRight,
	Accelerometer
}
