// Stand-in for the Unity engine: UnityEngine.Animation and AnimationState (named states kept as data; blank clips). Draws nothing; plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationState
	{
		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		int mPlayFrame = -1;

		// A state is made the first time its name is asked for (there are no clips to play).
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!mStates.TryGetValue(name, out state))
				{
					state = new AnimationState();
					mStates[name] = state;
				}
				return state;
			}
		}

		// A blank clip has no length: it plays until the end of the frame it was played in.
		public bool isPlaying { get { return mPlayFrame == Time.frameCount; } }

		public bool Play(string animation)
		{
			mPlayFrame = Time.frameCount;
			return true;
		}
	}
}
