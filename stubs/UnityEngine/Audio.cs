// Stand-in for UnityEngine audio: settings and play state are kept, nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute;
		bool _playing;

		public bool isPlaying { get { return _playing; } }
		public void Play() { _playing = true; time = 0f; }
		public void Stop() { _playing = false; time = 0f; }
		public void Pause() { _playing = false; }
		public void UnPause() { _playing = true; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
