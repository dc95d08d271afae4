// Stand-in for Unity's ParticleSystem: nothing is emitted or drawn, so playing, stopping and clearing change nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Clear()
		{
		}
	}
}
