// Stand-in for UnityEngine.Events.UnityEvent: an event without arguments, with runtime listeners and prefab-wired calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized]
		private List<UnityAction> m_Listeners;

		private List<UnityAction> listeners
		{
			get
			{
				if (m_Listeners == null)
				{
					m_Listeners = new List<UnityAction>();
				}
				return m_Listeners;
			}
		}

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			listeners.Remove(call);
		}

		/// <summary>Removes the runtime listeners; the prefab-wired calls stay.</summary>
		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		/// <summary>Runs the runtime listeners in the order added, then the prefab-wired calls.</summary>
		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
			InvokePersistentCalls();
		}
	}
}
