// Stand-in for the Unity engine's audio: nothing is heard; what the code sets is kept to read back.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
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
		}

		/// A one-shot sound ends at once: nothing is played.
		public void PlayOneShot(AudioClip oneShot)
		{
		}
	}
}
