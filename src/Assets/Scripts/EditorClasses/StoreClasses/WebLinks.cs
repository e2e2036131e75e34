/*
 * Declares a two-value enum; its values carry no link addresses or other data.
 */
using UnityEngine;

public enum WebLinks
{
	FullVersion,
	SteamGreenlight
}
