// Stand-in for the Unity engine: UnityEngine.Resources and TextAsset (prefabs registered by the host; text files from EngineHost.ResourcesPath). Draws nothing; plays nothing.
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[System.NonSerialized] internal string content;

		public string text { get { return content; } }
	}

	public sealed class Resources
	{
		// A prefab the host registered under that name, else the text file <name>.xml or <name>.txt, else null.
		public static Object Load(string path)
		{
			Object prefab;
			if (EngineHost.resources.TryGetValue(path, out prefab))
				return prefab;
			foreach (string extension in new string[] { ".xml", ".txt" })
			{
				string file = Path.Combine(EngineHost.ResourcesPath, path + extension);
				if (File.Exists(file))
				{
					TextAsset asset = new TextAsset();
					asset.name = Path.GetFileName(path);
					asset.content = File.ReadAllText(file);
					return asset;
				}
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}
	}
}
