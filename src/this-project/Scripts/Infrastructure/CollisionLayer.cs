/// <summary>
/// Eleven collision layer values, with WalkingEnemy at zero and Void last.
/// </summary>
public enum CollisionLayer
{
	WalkingEnemy,
	Standard,
	Fillior,
	Mandakkar,
	Born,
	Vaccumore,
	Static,
	ProbeShot,
	Coconut,
	AntenaRay,
	Void
}
