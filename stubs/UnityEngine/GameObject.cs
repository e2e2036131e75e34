// Stand-in for the Unity engine: UnityEngine.GameObject (components, active state, tags and layers, Find, SendMessage). Draws nothing; plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a list of components with a Transform attached first, registers the object and its
	/// behaviours in EngineHost while it is in the scene, and walks the Transform tree for
	/// activation, lookups and messages.
	/// </summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isActive = true;
		[NonSerialized] internal bool inScene;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] Transform ownTransform;

		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and reports an error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws for a tag that is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool enterScene)
		{
			this.name = name;
			tag = "Untagged";
			ownTransform = (Transform)Attach(typeof(Transform));
			if (enterScene)
				EnterScene();
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return ownTransform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeInHierarchy
		{
			get { return isActive && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (isActive == value)
				return;
			isActive = value;
			RefreshTree();
		}

		// Awake/OnEnable/OnDisable for every behaviour below here whose state changed.
		internal void RefreshTree()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour)
					((MonoBehaviour)c).RefreshState();
			foreach (Transform child in ownTransform.children.ToArray())
				child.gameObject.RefreshTree();
		}

		internal void EnterScene()
		{
			inScene = true;
			EngineHost.objects.Add(this);
			foreach (Component c in components)
				if (c is MonoBehaviour)
					EngineHost.behaviours.Add((MonoBehaviour)c);
			foreach (Transform child in ownTransform.children)
				child.gameObject.EnterScene();
		}

		internal void LeaveScene()
		{
			inScene = false;
			EngineHost.objects.Remove(this);
			foreach (Component c in components)
				if (c is MonoBehaviour)
					EngineHost.behaviours.Remove((MonoBehaviour)c);
			foreach (Transform child in ownTransform.children)
				child.gameObject.LeaveScene();
		}

		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			if (c is MonoBehaviour)
				SerializedDefaults(c, 0);
			c.owner = this;
			components.Add(c);
			if (inScene && c is MonoBehaviour)
				EngineHost.behaviours.Add((MonoBehaviour)c);
			return c;
		}

		// As Unity's serializer does, public fields left null get empty strings, arrays and lists, and new
		// instances of [Serializable] classes.
		static void SerializedDefaults(object o, int depth)
		{
			foreach (System.Reflection.FieldInfo f in o.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null)
					continue;
				Type t = f.FieldType;
				if (t == typeof(string))
					f.SetValue(o, "");
				else if (t.IsArray)
					f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(o, Activator.CreateInstance(t));
				else if (depth < 7 && t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object v = Activator.CreateInstance(t);
					SerializedDefaults(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}

		// Components named by [RequireComponent] on the class (or a base class) are added first if missing.
		public Component AddComponent(Type componentType)
		{
			// Only the first type of each RequireComponent is added here, while Unity adds every
			// type the attribute names.
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (typeof(Component).IsAssignableFrom(r.m_Type0) && GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = Attach(componentType);
			if (c is MonoBehaviour)
				((MonoBehaviour)c).RefreshState();
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// The class is looked up by name in the loaded assemblies.
		public Component AddComponent(string className)
		{
			Type own = typeof(GameObject).Assembly.GetType("UnityEngine." + className);
			if (own != null)
				return AddComponent(own);
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type type in assembly.GetTypes())
					if (type.Name == className && typeof(Component).IsAssignableFrom(type))
						return AddComponent(type);
			Debug.LogError("AddComponent: class '" + className + "' not found");
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		// Depth first, active objects only.
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy)
				return null;
			Component c = GetComponent(type);
			if (c != null)
				return c;
			foreach (Transform child in ownTransform.children)
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)c);
			return found.ToArray();
		}

		// Active objects only; a name with '/' is a path from a root object.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.objects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (name.IndexOf('/') < 0)
				{
					if (go.name == name)
						return go;
				}
				else if (go.transform.parent == null)
				{
					Transform t = go.transform.Find(name.TrimStart('/'), true);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that no object carries gives an empty array here, unlike Unity, which throws when
		/// the tag is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.objects)
				if (go.activeInHierarchy && go.tag == tag)
					found.Add(go);
			return found.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		// This object and then each parent up to the root.
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = ownTransform; t != null; t = t.parent)
				received |= EngineHost.Deliver(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
