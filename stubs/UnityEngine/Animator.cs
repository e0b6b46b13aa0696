// Stand-in for UnityEngine.Animator: keeps the parameters and triggers the game sets; nothing is animated.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

		/// <summary>Ready while the animator is enabled on an active object.</summary>
		public bool isInitialized
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		/// <summary>A fixed id for a parameter name (32-bit FNV-1a of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				hash = (hash ^ b) * 16777619;
			}
			return (int)hash;
		}

		/// <summary>A bool parameter or trigger as last set; false when never set.</summary>
		public bool GetBool(int id)
		{
			object value;
			return m_Parameters.TryGetValue(id, out value) && value is bool && (bool)value;
		}

		public int GetInteger(int id)
		{
			object value;
			return m_Parameters.TryGetValue(id, out value) && value is int ? (int)value : 0;
		}

		public void SetBool(int id, bool value)
		{
			m_Parameters[id] = value;
		}

		public void SetInteger(string name, int value)
		{
			m_Parameters[StringToHash(name)] = value;
		}

		/// <summary>A trigger stays set until reset: there is no state machine here to consume it.</summary>
		public void SetTrigger(int id)
		{
			m_Parameters[id] = true;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			m_Parameters[id] = false;
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}
	}
}
