// Stand-in for the Unity engine: UnityEngine.Texture and Texture2D (a Color[] pixel buffer). Draws nothing; plays nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public sealed class Texture2D : Texture
	{
		int mWidth;
		int mHeight;
		// Row by row from the bottom-left corner, as in Unity.
		Color[] mPixels;

		public Texture2D(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mPixels = new Color[width * height];
			// Unity fills a new texture with grey (205, 205, 205, 205).
			for (int i = 0; i < mPixels.Length; i++)
				mPixels[i] = new Color(205f / 255f, 205f / 255f, 205f / 255f, 205f / 255f);
		}

		public override int width { get { return mWidth; } }
		public override int height { get { return mHeight; } }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				System.Array.Copy(mPixels, (y + j) * mWidth + x, block, j * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			System.Array.Copy(colors, mPixels, mPixels.Length);
		}

		public void Apply()
		{
		}
	}
}
