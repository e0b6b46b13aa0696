// Stand-in for UnityEngine.AudioSource: a player's state (clip, volume, loop, mixer group, playing); no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip m_audioClip;
		[SerializeField]
		private AudioMixerGroup m_OutputAudioMixerGroup;
		[SerializeField]
		private bool m_Loop;
		[SerializeField]
		private float m_Volume = 1f;

		private bool m_Playing;

		public AudioClip clip
		{
			get { return m_audioClip; }
			set { m_audioClip = value; }
		}

		public AudioMixerGroup outputAudioMixerGroup
		{
			get { return m_OutputAudioMixerGroup; }
			set { m_OutputAudioMixerGroup = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		/// <summary>Kept within [0, 1].</summary>
		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
		}

		/// <summary>
		/// Clips hold no samples here, so a one-shot clip is over as soon as it starts: only a
		/// looping source with a clip keeps playing.
		/// </summary>
		public bool isPlaying
		{
			get { return m_Playing && m_audioClip != null && m_Loop; }
		}

		public void Play()
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_Playing = true;
		}
	}
}
