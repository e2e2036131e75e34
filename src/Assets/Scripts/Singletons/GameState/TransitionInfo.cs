/*
 * Declares a three-value enum whose values run from zero to two in the order written.
 */
using UnityEngine;

public enum TransitionInfo
{
	FirstHalf,
	SecondHalf,
	Complete
}
