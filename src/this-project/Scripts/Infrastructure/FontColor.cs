/// <summary>
/// Five font colours, with White as the zero value.
/// </summary>
public enum FontColor
{
	White,
	Black,
	Green,
	Red,
	Blue
}
