// Stand-in for the Unity engine: UnityEngine.Object (identity, destroyed-equals-null, Instantiate, Destroy, Find). Draws nothing; plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Gives each object an increasing instance id and a destroyed flag that makes it equal null,
	/// clones GameObject trees by reflection with inner references remapped, and passes destruction
	/// and searches to EngineHost.
	/// </summary>
	public class Object
	{
		static int lastInstanceId;

		[NonSerialized] internal int instanceId = ++lastInstanceId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override bool Equals(object o)
		{
			Object other = o as Object;
			if (o != null && (object)other == null)
				return false;
			return Compare(this, other);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// A destroyed object compares equal to null.
		static bool Compare(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull)
				return true;
			if (yNull)
				return x.destroyed;
			if (xNull)
				return y.destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) { return Compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !Compare(x, y); }

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.destroyed;
		}

		public static Object Instantiate(Object original)
		{
			Transform t = original is GameObject ? ((GameObject)original).transform : original is Component ? ((Component)original).transform : null;
			return Clone(original, t != null ? t.position : Vector3.zero, t != null ? t.rotation : Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		// Clones a whole GameObject hierarchy with its components and their field values; references
		// to objects inside the cloned hierarchy are remapped to their copies. Fields marked
		// [NonSerialized] are not copied (as in Unity). Any other Object gets a plain field copy.
		static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				// Every reference field is shared with the original here, so a cloned Material
				// keeps the same property tables, while Unity gives the copy its own data.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++lastInstanceId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CloneTree(source, null, map, sources);
			foreach (Component c in sources)
				CopyFields(c, (Component)map[c], map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position;
			root.transform.localRotation = rotation;
			root.EnterScene();
			root.RefreshTree();
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.isActive = source.isActive;
			copy.layer = source.layer;
			copy.tag = source.tag;
			Transform t = copy.transform, s = source.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			t.SetParentRaw(parent);
			map[source] = copy;
			map[s] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				map[c] = copy.Attach(c.GetType());
				sources.Add(c);
			}
			foreach (Transform child in s.children)
				CloneTree(child.gameObject, t, map, sources);
			return copy;
		}

		static void CopyFields(object source, object copy, Dictionary<object, object> map)
		{
			for (Type type = source.GetType(); type != typeof(object); type = type.BaseType)
			{
				foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					// Private fields are copied here too, and instances of [Serializable] classes
					// are shared with the original; Unity copies only serialized fields and gives
					// each clone its own such instances.
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
						f.SetValue(copy, CopyValue(f.GetValue(source), map));
				}
			}
		}

		// Objects inside the clone are remapped; arrays and lists are copied (elements remapped); anything else is shared.
		static object CopyValue(object value, Dictionary<object, object> map)
		{
			object mapped;
			if (value is Object)
				return map.TryGetValue(value, out mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null)
			{
				array = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
					for (int i = 0; i < array.Length; i++)
						array.SetValue(CopyValue(array.GetValue(i), map), i);
				return array;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					list.Add(item is Object ? CopyValue(item, map) : item);
				return list;
			}
			return value;
		}

		// Deferred to the end of the frame.
		public static void Destroy(Object obj)
		{
			if (obj)
				EngineHost.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		// Marks the root of the object's hierarchy to survive level loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			while (go != null && go.transform.parent != null)
				go = go.transform.parent.gameObject;
			if (go != null)
				go.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = EngineHost.FindObjects(type, true);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindObjects(type, false);
		}
	}
}
