// Stand-in for the Unity engine: UnityEngine.AudioSource and AudioClip (play state kept as data; blank clips). Draws nothing; plays nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		// No time passes: time stays where it was set; Stop puts it back to 0.
		public float time { get; set; }
		bool mPlaying;
		int mPlayFrame;

		// True after Play until Stop or Pause; a blank clip has no length, so unless it loops it ends with the frame it was played in.
		public bool isPlaying { get { return mPlaying && (loop || mPlayFrame == Time.frameCount); } }

		public void Play()
		{
			mPlaying = true;
			mPlayFrame = Time.frameCount;
		}

		public void Pause()
		{
			mPlaying = false;
		}

		public void Stop()
		{
			mPlaying = false;
			time = 0f;
		}
	}
}
