// Stand-in for Unity's AudioClip and AudioSource: no sound, but the play position advances with time.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	// A Behaviour: the Player calls its private OnEnable and Update like any script's.
	public class AudioSource : Behaviour
	{
		bool mPlaying;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
		// Play position in seconds.
		public float time { get; set; }

		public bool isPlaying
		{
			get { return mPlaying; }
		}

		public void Play()
		{
			if (clip == null)
				return;
			time = 0f;
			mPlaying = true;
		}

		public void Stop()
		{
			mPlaying = false;
			time = 0f;
		}

		void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}

		// Sound runs in real time: timeScale doesn't slow it.
		void Update()
		{
			if (!mPlaying || clip == null)
				return;
			time += Time.unscaledDeltaTime;
			float len = clip.length;
			if (time < len)
				return;
			if (loop && len > 0f)
				time = Mathf.Repeat(time, len);
			else
				Stop();
		}
	}
}
