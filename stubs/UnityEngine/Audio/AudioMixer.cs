// Stand-in for UnityEngine.Audio.AudioMixer: keeps the values of its exposed parameters (volumes in decibels).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			m_Parameters[name] = value;
			return true;
		}

		/// <summary>False, with value 0, for a parameter never set.</summary>
		public bool GetFloat(string name, out float value)
		{
			return m_Parameters.TryGetValue(name, out value);
		}
	}
}
