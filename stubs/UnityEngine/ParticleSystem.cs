// Stand-in for UnityEngine.ParticleSystem: a particle effect's duration, seed and playing state; nothing is drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[SerializeField]
		private float m_Duration = 5f;
		[SerializeField]
		private uint m_RandomSeed;

		private bool m_Playing;

		/// <summary>Seconds one cycle of the effect lasts.</summary>
		public float duration
		{
			get { return m_Duration; }
		}

		public bool isPlaying
		{
			get { return m_Playing; }
		}

		public uint randomSeed
		{
			get { return m_RandomSeed; }
			set { m_RandomSeed = value; }
		}

		public void Play(bool withChildren)
		{
			m_Playing = true;
			if (withChildren)
			{
				foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
				{
					child.m_Playing = true;
				}
			}
		}
	}
}
