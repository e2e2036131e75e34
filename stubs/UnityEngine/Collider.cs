// Stand-in for the Unity engine: UnityEngine.Collider and Rigidbody (data only; the game has its own physics). Draws nothing; plays nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
	}
}
