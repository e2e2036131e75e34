/// <summary>
/// Nine particle types, with Ice as the zero value.
/// </summary>
public enum ParticleType
{
	Ice,
	Bounce,
	Paint,
	Sticked,
	Fire,
	Spark,
	StickedFloor,
	JumpStart,
	Cursor
}
