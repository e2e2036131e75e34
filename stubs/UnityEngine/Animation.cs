// Stand-in for the Unity engine: UnityEngine.Animation and AnimationState (named states and play state kept as data). Draws nothing; plays nothing.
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
		bool mPlaying;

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

		// True from the first Play on: no time passes, so nothing ever ends.
		public bool isPlaying { get { return mPlaying; } }

		public bool Play(string animation)
		{
			mPlaying = true;
			return true;
		}
	}
}
