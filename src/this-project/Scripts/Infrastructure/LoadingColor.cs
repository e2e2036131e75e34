/// <summary>
/// Three loading colours, with Black as the zero value.
/// </summary>
public enum LoadingColor
{
	Black,
	White,
	Red
}
