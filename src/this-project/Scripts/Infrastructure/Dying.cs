/// <summary>
/// Eight ways of dying, with Normal as the zero value.
/// </summary>
public enum Dying
{
	Normal,
	Explode,
	Smashed,
	Sucked,
	Box,
	FireCocorain,
	Void,
	Fire
}
