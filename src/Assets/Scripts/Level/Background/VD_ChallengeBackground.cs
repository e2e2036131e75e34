/*
 * Declares an empty VD_Logic subclass with no behaviour of its own.
 */
using UnityEngine;

public class VD_ChallengeBackground : VD_Logic
{
	
	
}
