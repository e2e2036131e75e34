// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (game scripts: message state, coroutines). Draws nothing; plays nothing.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Drives a behaviour's messages and coroutines through EngineHost. RefreshState sends Awake
	/// once and OnEnable or OnDisable when liveness flips. Every coroutine joins one shared host
	/// list and takes its first step when it starts.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool live;
		[NonSerialized] internal bool started;

		public bool useGUILayout { get; set; } = true;

		// Awake the first time the object is active; OnEnable/OnDisable when "active and enabled" changes.
		// Deactivating the object stops its coroutines.
		internal void RefreshState()
		{
			if (destroyed || !gameObject.inScene)
				return;
			bool active = gameObject.activeInHierarchy;
			if (active && !awoken)
			{
				awoken = true;
				EngineHost.Call(this, "Awake");
			}
			bool nowLive = active && enabled && !destroyed;
			if (nowLive == live)
				return;
			live = nowLive;
			if (live)
				EngineHost.Call(this, "OnEnable");
			else
			{
				EngineHost.Call(this, "OnDisable");
				if (!active)
					StopAllCoroutines();
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo method = EngineHost.FindMethod(GetType(), methodName, value);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { value });
			return Begin(routine, methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		// Stops the coroutines this behaviour started by that name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.coroutines.ToArray())
				if (c.owner == this && c.methodName == methodName)
					c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.coroutines.ToArray())
				if (c.owner == this)
					c.Stop();
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
