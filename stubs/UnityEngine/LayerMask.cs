// Stand-in for the Unity engine: UnityEngine.LayerMask (a fixed table of the game's layers). Draws nothing; plays nothing.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Index = layer number. Paintings is 17: the game's cameras toggle culling bits 17 and 18 for the paintings.
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Hud", "HudBorder", "NormalMode", "ChallengeMode", "AfterTutorialMode", "", "", "",
			"", "Paintings", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		int m_Mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// -1 for a name not in the table.
		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
		}
	}
}
