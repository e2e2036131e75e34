// Stand-in for the Unity engine: UnityEngine.AudioSource and AudioClip (play state kept as data). Draws nothing; plays nothing.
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
		// True after Play until Stop or Pause.
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
			time = 0f;
		}
	}
}
