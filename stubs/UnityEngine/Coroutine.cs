// Stand-in for UnityEngine.Coroutine: a running coroutine, as returned by StartCoroutine; another coroutine may yield it to wait for its end.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Coroutine
		}

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal Wait m_Wait;
		/// <summary>The first frame on which the coroutine may go on.</summary>
		internal int m_ResumeFrame;
		internal float m_ResumeTime;
		internal bool m_Finished;
		internal bool m_Stopped;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}
}
