/*
 * Declares eleven color values; the default, value zero, is White rather than None.
 */
using System;

public enum TerrainColor
{
	White,
	Black,
	Blue,
	Red,
	Yellow,
	Green,
	Brown,
	NonTraspasableNonPaintable,
	Object,
	None,
	ColorNone
}
