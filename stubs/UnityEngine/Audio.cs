// Part of the Unity engine stand-in: sound. Nothing is heard: clips and sources keep their values
// and whether they play.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}
}
