// Stand-in for the Unity engine's player loop and scene (not Unity API): the host program and the tests
// run frames, register levels and resources, and read the log through it. Draws nothing; plays nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FixedStep = 1f / 60f;
		public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static bool QuitRequested;
		public static List<string> OpenedUrls = new List<string>();
		public static List<string> Log = new List<string>();
		public static List<Exception> Exceptions = new List<Exception>();

		// The folder "Resources" beside the game assembly.
		public static string ResourcesPath
		{
			get
			{
				string folder = AppContext.BaseDirectory;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					if (a.GetName().Name == "Assembly-CSharp" && !string.IsNullOrEmpty(a.Location))
						folder = Path.GetDirectoryName(a.Location);
				return Path.Combine(folder, "Resources");
			}
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static string pendingLevel;
		internal static AsyncOperation pendingLoad;
		internal static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static bool inFrame;
		static bool quitSent;

		public static void RunFrame()
		{
			inFrame = true;
			Input.BeginFrame();
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (b.live && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			Send(all, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				c.Tick();
			Send(behaviours.ToArray(), "LateUpdate");
			Send(behaviours.ToArray(), "OnGUI");
			while (pendingDestroy.Count > 0)
			{
				Object[] dying = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in dying)
					DestroyNow(o);
			}
			if (pendingLevel != null)
				LoadPendingLevel();
			if (QuitRequested && !quitSent)
			{
				quitSent = true;
				foreach (MonoBehaviour b in behaviours.ToArray())
					Call(b, "OnApplicationQuit");
			}
			Input.EndFrame();
			Time.Advance();
			inFrame = false;
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				RunFrame();
		}

		// Destroys everything and forgets registrations, time, log, input and screen settings.
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null)
					DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			pendingLoad = null;
			levels.Clear();
			resources.Clear();
			Time.Reset();
			Application.levelName = "";
			Application.runInBackground = false;
			Application.targetFrameRate = -1;
			FixedStep = 1f / 60f;
			QuitRequested = false;
			quitSent = false;
			inFrame = false;
			OpenedUrls.Clear();
			Log.Clear();
			Exceptions.Clear();
			Input.Reset();
			Screen.Reset();
			// Each run after a reset draws the same random numbers.
			Random.seed = 1;
		}

		// build creates the level's objects when Application.LoadLevel(name) completes.
		public static void RegisterLevel(string name, Action build)
		{
			levels[name] = build;
		}

		// Returned by Resources.Load(name). A GameObject is taken out of the scene (see MakePrefab).
		public static void RegisterResource(string name, Object prefab)
		{
			resources[name] = prefab;
			if (prefab is GameObject)
				MakePrefab((GameObject)prefab);
		}

		// Takes a hierarchy out of the scene, as a prefab asset: no messages, not found by Find or
		// FindObjectOfType, kept across level loads. Instantiate clones it into the scene.
		public static GameObject MakePrefab(GameObject prefab)
		{
			if (prefab.inScene)
				prefab.LeaveScene();
			return prefab;
		}

		static void Send(MonoBehaviour[] all, string message)
		{
			foreach (MonoBehaviour b in all)
				if (b.live && b.started)
					Call(b, message);
		}

		static void LoadPendingLevel()
		{
			string name = pendingLevel;
			AsyncOperation op = pendingLoad;
			pendingLevel = null;
			pendingLoad = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad)
					DestroyNow(go);
			Application.levelName = name;
			Action build;
			if (levels.TryGetValue(name, out build))
			{
				try
				{
					build();
				}
				catch (Exception e)
				{
					Report(e);
				}
			}
			else
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			op.done = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject)
				DestroyTree((GameObject)obj);
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
				((Component)obj).owner.components.Remove((Component)obj);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray())
				DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray())
				DestroyComponent(c);
			go.transform.SetParentRaw(null);
			if (go.inScene)
				go.LeaveScene();
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (b.live)
				{
					b.live = false;
					Call(b, "OnDisable");
				}
				b.StopAllCoroutines();
				if (b.awoken)
					Call(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		// Active objects' components (enabled or not) of the type or a subclass; GameObjects too if asked for.
		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			bool gameObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in objects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (gameObjects)
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
				if (firstOnly && found.Count > 0)
					break;
			}
			Object[] result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			found.CopyTo(result);
			return result;
		}

		// Methods of that name with no or one parameter, public or not, most derived class first.
		static MethodInfo[] Candidates(Type type, string name)
		{
			MethodInfo[] found;
			if (methods.TryGetValue((type, name), out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
			found = list.ToArray();
			methods[(type, name)] = found;
			return found;
		}

		// With a value: a method taking that value, else one without parameters. Without: one without
		// parameters, else one taking one (it gets null or the default value).
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo fallback = null;
			foreach (MethodInfo m in Candidates(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (value == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
					return m;
				if (fallback == null && (ps.Length == 0 || value == null))
					fallback = m;
			}
			return fallback;
		}

		// A message the engine sends (Awake, Start, Update...): only a method without parameters.
		internal static void Call(MonoBehaviour b, string message)
		{
			foreach (MethodInfo m in Candidates(b.GetType(), message))
				if (m.GetParameters().Length == 0)
				{
					Invoke(b, m, null);
					return;
				}
		}

		// SendMessage to one object: every script on it that has the method. True if any had it.
		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null)
					continue;
				MethodInfo m = FindMethod(b.GetType(), name, value);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object arg = value == null && ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : value;
				Invoke(b, m, ps.Length == 0 ? null : new object[] { arg });
			}
			return received;
		}

		// An exception thrown by a script is logged and the frame goes on.
		static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.Write("Exception: " + e);
		}
	}
}
