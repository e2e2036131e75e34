// Stand-in for the Unity engine: UnityEngine.PlayerPrefs. The game keeps no keys here (its profiles are files); only DeleteAll is called. Draws nothing; plays nothing.

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		public static void DeleteAll()
		{
		}
	}
}
