// Stand-in for Unity's AudioClip and AudioSource: no sound; the source keeps the settings it is given.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	// No sound: nothing reads the play state back, so Play and Stop change nothing.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
