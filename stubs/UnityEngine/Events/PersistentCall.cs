// Stand-in for UnityEngine.Events.PersistentCall: a call wired in a prefab, the method named methodName on target.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		/// <summary>The text of the call's one argument, or null for a call without one.</summary>
		public string argument;
	}
}
