// Stand-in for the Unity engine: UnityEngine.Input, KeyCode and Touch (keys, mouse and axes set by the host, read per frame). Draws nothing; plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		D = 100,
		E = 101,
		O = 111,
		P = 112,
		S = 115,
		T = 116,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		LeftControl = 306
	}

	public struct Touch
	{
		public int fingerId { get; private set; }
		public Vector2 position { get; private set; }
	}

	public sealed class Input
	{
		// Keys and mouse buttons (as KeyCode 1000 + button) held now, and pressed/released since the last frame began.
		static HashSet<int> sHeld = new HashSet<int>();
		static HashSet<int> sPendingDown = new HashSet<int>();
		static HashSet<int> sPendingUp = new HashSet<int>();
		static HashSet<int> sDown = new HashSet<int>();
		static HashSet<int> sUp = new HashSet<int>();
		static Dictionary<string, float> sAxes = new Dictionary<string, float>();
		static string sPendingString = "";
		static string sInputString = "";
		static Vector3 sMousePosition;
		// A desktop: no touches, no accelerometer.
		static Touch[] sTouches = new Touch[0];

		public static bool GetKey(KeyCode key) { return sHeld.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return sDown.Contains((int)key); }
		public static bool GetKeyUp(KeyCode key) { return sUp.Contains((int)key); }
		public static bool GetMouseButton(int button) { return sHeld.Contains(1000 + button); }
		public static bool GetMouseButtonDown(int button) { return sDown.Contains(1000 + button); }
		public static bool GetMouseButtonUp(int button) { return sUp.Contains(1000 + button); }

		public static Vector3 mousePosition { get { return sMousePosition; } }
		public static string inputString { get { return sInputString; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static int touchCount { get { return sTouches.Length; } }

		public static Touch GetTouch(int index)
		{
			return sTouches[index];
		}

		// An axis keeps the last value the host set (0 if never set).
		public static float GetAxis(string axisName)
		{
			float v;
			return sAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// Host side: press (GetKeyDown true for the next frame, GetKey while held) or release (GetKeyUp next frame).
		public static void SetKey(KeyCode key, bool held)
		{
			Set((int)key, held);
		}

		public static void SetMouseButton(int button, bool held)
		{
			Set(1000 + button, held);
		}

		static void Set(int code, bool held)
		{
			if (held && sHeld.Add(code))
				sPendingDown.Add(code);
			else if (!held && sHeld.Remove(code))
				sPendingUp.Add(code);
		}

		public static void SetMousePosition(Vector3 position)
		{
			sMousePosition = position;
		}

		public static void SetAxis(string name, float value)
		{
			sAxes[name] = value;
		}

		// Typed text, seen in inputString during the next frame.
		public static void AddInputString(string text)
		{
			sPendingString += text;
		}

		internal static void BeginFrame()
		{
			HashSet<int> swap = sDown;
			sDown = sPendingDown;
			sPendingDown = swap;
			swap = sUp;
			sUp = sPendingUp;
			sPendingUp = swap;
			sPendingDown.Clear();
			sPendingUp.Clear();
			sInputString = sPendingString;
			sPendingString = "";
		}

		internal static void EndFrame()
		{
			sDown.Clear();
			sUp.Clear();
			sInputString = "";
		}

		internal static void Reset()
		{
			sHeld.Clear();
			sPendingDown.Clear();
			sPendingUp.Clear();
			sDown.Clear();
			sUp.Clear();
			sAxes.Clear();
			sPendingString = "";
			sInputString = "";
			sMousePosition = Vector3.zero;
		}
	}
}
