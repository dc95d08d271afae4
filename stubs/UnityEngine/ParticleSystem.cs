// Stand-in for Unity's ParticleSystem: nothing is emitted or drawn, only the playing state is kept.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool mPlaying;

		public bool isPlaying
		{
			get { return mPlaying; }
		}

		// Like Unity, these act on the child systems too unless withChildren is false.
		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				p.mPlaying = true;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				p.mPlaying = false;
		}

		// Removes the emitted particles; there are none to remove.
		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
