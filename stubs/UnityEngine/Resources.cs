// Stand-in for the Unity engine: UnityEngine.Resources and TextAsset (prefabs registered by the host; XML files from EngineHost.ResourcesPath). Draws nothing; plays nothing.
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
		// A prefab the host registered under that name, else the text file <name>.xml, else null.
		public static Object Load(string path)
		{
			Object prefab;
			if (EngineHost.resources.TryGetValue(path, out prefab))
				return prefab;
			string file = Path.Combine(EngineHost.ResourcesPath, path + ".xml");
			if (!File.Exists(file))
				return null;
			TextAsset asset = new TextAsset();
			asset.name = Path.GetFileName(path);
			asset.content = File.ReadAllText(file);
			return asset;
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
