// Stand-in for the Unity engine: UnityEngine.Screen, Resolution and QualitySettings (display settings kept as data). Draws nothing; plays nothing.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
		public static int sleepTimeout { get; set; } = -2;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		// The modes a usual desktop monitor offers, smallest first.
		public static Resolution[] resolutions
		{
			get
			{
				int[] sizes = { 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1600, 900, 1920, 1080 };
				Resolution[] result = new Resolution[sizes.Length / 2];
				for (int i = 0; i < result.Length; i++)
				{
					result[i].width = sizes[i * 2];
					result[i].height = sizes[i * 2 + 1];
				}
				return result;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		// Host side: back to a 1280x720 window (and the default quality level).
		public static void Reset()
		{
			SetResolution(1280, 720, false);
			lockCursor = false;
			showCursor = true;
			sleepTimeout = -2;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
			QualitySettings.SetQualityLevel(QualitySettings.DefaultLevel, true);
		}
	}

	public sealed class QualitySettings : Object
	{
		// Fastest, Fast, Simple, Good, Beautiful, Fantastic; "Good" to begin with.
		const int LevelCount = 6;
		internal const int DefaultLevel = 3;
		static int sLevel = DefaultLevel;

		public static int GetQualityLevel()
		{
			return sLevel;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			sLevel = System.Math.Max(0, System.Math.Min(index, LevelCount - 1));
		}

		public static void IncreaseLevel(bool applyExpensiveChanges)
		{
			SetQualityLevel(sLevel + 1, applyExpensiveChanges);
		}

		public static void DecreaseLevel(bool applyExpensiveChanges)
		{
			SetQualityLevel(sLevel - 1, applyExpensiveChanges);
		}
	}
}
