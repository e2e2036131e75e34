// Stand-in for the Unity engine: UnityEngine.TextMesh, Font and TextAnchor (text kept as data). Draws nothing; plays nothing.
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public sealed class Font : Object
	{
		public Material material { get; set; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public float characterSize { get; set; } = 1f;
		public TextAnchor anchor { get; } = TextAnchor.UpperLeft;

		// Box of the text around the anchor: each line characterSize high, each character half as wide.
		internal Bounds LocalBounds()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = System.Math.Max(longest, line.Length);
			float w = longest * characterSize * 0.5f;
			float h = lines.Length * characterSize;
			int column = (int)anchor % 3, row = (int)anchor / 3;
			float left = -w * column * 0.5f;
			float bottom = -h * (2 - row) * 0.5f;
			return new Bounds(new Vector3(left + w * 0.5f, bottom + h * 0.5f, 0f), new Vector3(w, h, 0f));
		}
	}
}
