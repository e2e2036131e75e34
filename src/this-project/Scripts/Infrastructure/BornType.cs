/// <summary>
/// Two birth kinds, Born at zero and BabyBorn.
/// </summary>
public enum BornType
{
	Born,
	BabyBorn
}
