// Stand-in for the Unity engine: UnityEngine.Time (fixed-step frame time, advanced by EngineHost.RunFrame). Draws nothing; plays nothing.

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's measured clocks, time moves only by a fixed step per Advance.
	/// </summary>
	public sealed class Time
	{
		internal static float elapsed;
		internal static float realElapsed;
		internal static int frames;
		static float scale = 1f;

		public static float deltaTime { get { return EngineHost.FixedStep * scale; } }
		public static float time { get { return elapsed; } }
		public static float realtimeSinceStartup { get { return realElapsed; } }
		public static int frameCount { get { return frames; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance()
		{
			elapsed += deltaTime;
			realElapsed += EngineHost.FixedStep;
			frames++;
		}

		internal static void Reset()
		{
			elapsed = 0f;
			realElapsed = 0f;
			frames = 0;
			scale = 1f;
		}
	}
}
