// Stand-in for UnityEngine.MonoBehaviour: a script component; the engine sends it messages by reflection and runs its coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		/// <summary>True between the OnEnable sent and the OnDisable sent.</summary>
		internal bool m_OnEnableSent;

		/// <summary>Runs the routine up to its first yield now, then on later frames; null when the object is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.Stop(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, routine);
		}

		/// <summary>
		/// Stops the coroutines started by method name. The string form of StartCoroutine is not
		/// offered (nothing calls it), so, as in Unity for coroutines started from an IEnumerator,
		/// this stops nothing.
		/// </summary>
		public void StopCoroutine(string methodName)
		{
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		/// <summary>Calls the method of that name (public or not, no parameters) after time seconds of game time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}
	}
}
