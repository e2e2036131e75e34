/// <summary>
/// Four level temperatures, from Normal through Hot, Cold and VeryCold.
/// </summary>
public enum LevelTemperature
{
	Normal,
	Hot,
	Cold,
	VeryCold
}
