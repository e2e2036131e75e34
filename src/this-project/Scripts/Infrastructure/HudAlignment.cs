/// <summary>
/// Five HUD anchor positions: the four corners and Center.
/// </summary>
public enum HudAlignment
{
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
	Center
}
