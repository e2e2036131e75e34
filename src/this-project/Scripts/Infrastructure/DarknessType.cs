/// <summary>
/// Two darkness kinds, FullDarkness at zero and Translucid.
/// </summary>
public enum DarknessType
{
	FullDarkness,
	Translucid
}
