// Stand-in for the Unity engine: YieldInstruction, WaitForSeconds, Coroutine, AsyncOperation (coroutine stepping, run by EngineHost each frame). Draws nothing; plays nothing.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
	}

	// yield null: the next frame. WaitForSeconds: when Time.time reaches the end. A nested IEnumerator or
	// Coroutine: when that one ends (then at once). AsyncOperation: when it is done.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		IEnumerator routine;
		internal bool finished;
		Coroutine waiter;
		object waitFor;
		float resumeTime;
		int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		// Called by EngineHost once a frame.
		internal void Tick()
		{
			if (finished || Time.frameCount < resumeFrame)
				return;
			if (waitFor is WaitForSeconds && Time.time < resumeTime)
				return;
			if (waitFor is Coroutine && !((Coroutine)waitFor).finished)
				return;
			if (waitFor is AsyncOperation && !((AsyncOperation)waitFor).done)
				return;
			Step();
		}

		internal void Step()
		{
			if (finished)
				return;
			if (!owner || !owner.gameObject.activeInHierarchy)
			{
				Stop();
				return;
			}
			waitFor = null;
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				EngineHost.Report(e);
				more = false;
			}
			if (!more)
			{
				Stop();
				if (waiter != null && !waiter.finished)
					waiter.Step();
				return;
			}
			waitFor = routine.Current;
			resumeFrame = Time.frameCount + (EngineHost.inFrame ? 1 : 0);
			if (waitFor is WaitForSeconds)
				resumeTime = Time.time + ((WaitForSeconds)waitFor).seconds;
			else if (waitFor is IEnumerator)
				waitFor = owner.StartCoroutine((IEnumerator)waitFor);
			Coroutine inner = waitFor as Coroutine;
			if (inner != null && !inner.finished)
				inner.waiter = this;
		}

		internal void Stop()
		{
			if (finished)
				return;
			finished = true;
			EngineHost.coroutines.Remove(this);
		}
	}
}
