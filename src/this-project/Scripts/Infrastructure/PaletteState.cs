/// <summary>
/// Palette display states; Folded and Hide share Idle's value, so they compare equal to Idle.
/// </summary>
public enum PaletteState
{
	Idle,
	MovingToIdle,
	HidePaletteFolded,
	ShowPaletteUnfolded,
	ShowColors,
	ChoosingColor,
	HideColors,
	HidePaletteUnfolded,
	ShowPaletteFolded,
	Folded = Idle,
	Hide = Idle
}
