// Stand-in for the Unity engine: UnityEngine.Debug (messages go to EngineHost.Log). Draws nothing; plays nothing.
namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message)
		{
			Write(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Write("Error: " + message);
		}

		internal static void Write(string line)
		{
			EngineHost.Log.Add(line);
		}
	}
}
