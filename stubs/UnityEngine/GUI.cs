// Stand-in for the Unity engine: UnityEngine.GUI, GUIElement, GUIText and GUILayer (immediate-mode and legacy GUI). Draws nothing; plays nothing.
namespace UnityEngine
{
	public class GUI
	{
		// Nothing is drawn, so nothing is ever clicked.
		public static bool Button(Rect position, Texture image)
		{
			return false;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public class GUIElement : Behaviour
	{
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; } = "";
	}

	public sealed class GUILayer : Behaviour
	{
	}
}
