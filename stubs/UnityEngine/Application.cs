// Stand-in for the Unity engine: UnityEngine.Application (level loading at the end of the frame, quit, URLs, platform). Draws nothing; plays nothing.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		LinuxPlayer = 13
	}

	public sealed class Application
	{
		internal static string levelName = "";

		public static string loadedLevelName { get { return levelName; } }

		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS())
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		// The load itself happens at the end of the current frame (EngineHost.RunFrame).
		public static void LoadLevel(string name)
		{
			LoadLevelAsync(name);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			EngineHost.pendingLevel = levelName;
			EngineHost.pendingLoad = new AsyncOperation();
			return EngineHost.pendingLoad;
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		// Recorded only; nothing is opened.
		public static void OpenURL(string url)
		{
			EngineHost.OpenedUrls.Add(url);
		}
	}
}
