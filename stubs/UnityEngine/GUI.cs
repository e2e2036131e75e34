// Stand-in for the Unity engine: UnityEngine.GUI, GUIElement, GUIText and GUILayer (immediate-mode and legacy GUI). Draws nothing; plays nothing.
namespace UnityEngine
{
	public class GUI
	{
		// Clicked in the frame the left mouse button is released inside the rect (GUI y runs down from the top of the screen).
		public static bool Button(Rect position, Texture image)
		{
			float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
			// Unity also needs the press to start inside the button.
			return Input.GetMouseButtonUp(0) && x >= position.x && x < position.x + position.width && y >= position.y && y < position.y + position.height;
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
