// Part of the stand-in engine (no Unity counterpart): the coroutine scheduler behind MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each coroutine runs to its first yield when started, then goes on in the frame phase its
	/// yield asks for: null and WaitForSeconds after Update, WaitForEndOfFrame after LateUpdate,
	/// WaitForFixedUpdate at the start of the next frame. A yielded IEnumerator runs as a nested
	/// coroutine of the same owner; a yielded Coroutine is waited for, and the waiter goes on as
	/// soon as it ends. A stopped coroutine never ends, so whoever waits on it waits forever.
	/// </summary>
	internal static class Coroutines
	{
		private static readonly List<Coroutine> s_Running = new List<Coroutine>();
		private static bool s_InEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (owner.m_Destroyed || owner.m_GameObject.m_IsTemplate || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			s_Running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void Stop(Coroutine coroutine)
		{
			if (coroutine != null && !coroutine.m_Finished)
			{
				coroutine.m_Stopped = true;
				s_Running.Remove(coroutine);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Owner == owner && c.m_Routine == routine)
				{
					Stop(c);
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (ReferenceEquals(c.m_Owner, owner))
				{
					Stop(c);
				}
			}
		}

		internal static void Clear()
		{
			s_Running.Clear();
		}

		internal static bool IsRunning(Coroutine coroutine)
		{
			return !coroutine.m_Finished && !coroutine.m_Stopped;
		}

		/// <summary>Goes on with the coroutines whose wait ends in this phase of the frame.</summary>
		internal static void Resume(Coroutine.Wait phase)
		{
			s_InEndOfFrame = phase == Coroutine.Wait.EndOfFrame;
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Stopped || c.m_Finished || Time.frameCount < c.m_ResumeFrame)
				{
					continue;
				}
				bool due;
				switch (c.m_Wait)
				{
					case Coroutine.Wait.NextFrame:
						due = phase == Coroutine.Wait.NextFrame;
						break;
					case Coroutine.Wait.Seconds:
						due = phase == Coroutine.Wait.NextFrame && Time.time >= c.m_ResumeTime;
						break;
					case Coroutine.Wait.Coroutine:
						due = false;
						break;
					default:
						due = c.m_Wait == phase;
						break;
				}
				if (due)
				{
					Step(c);
				}
			}
			s_InEndOfFrame = false;
		}

		private static void Step(Coroutine c)
		{
			while (true)
			{
				bool more;
				try
				{
					more = c.m_Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(c);
					return;
				}
				if (c.m_Stopped)
				{
					return;
				}
				if (!more)
				{
					Finish(c);
					return;
				}
				object current = c.m_Routine.Current;
				Coroutine awaited = current as Coroutine;
				if (current is IEnumerator)
				{
					awaited = Start(c.m_Owner, (IEnumerator)current);
					if (c.m_Stopped)
					{
						return;
					}
				}
				if (awaited != null)
				{
					if (awaited.m_Finished)
					{
						continue;
					}
					c.m_Wait = Coroutine.Wait.Coroutine;
					awaited.m_Waiters.Add(c);
					return;
				}
				c.m_ResumeFrame = Time.frameCount + 1;
				if (current is WaitForSeconds)
				{
					c.m_Wait = Coroutine.Wait.Seconds;
					c.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
				}
				else if (current is WaitForEndOfFrame)
				{
					c.m_Wait = Coroutine.Wait.EndOfFrame;
					c.m_ResumeFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				}
				else if (current is WaitForFixedUpdate)
				{
					c.m_Wait = Coroutine.Wait.FixedUpdate;
				}
				else
				{
					c.m_Wait = Coroutine.Wait.NextFrame;
				}
				return;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.m_Finished = true;
			s_Running.Remove(c);
			foreach (Coroutine waiter in c.m_Waiters.ToArray())
			{
				if (!waiter.m_Stopped && !waiter.m_Finished)
				{
					Step(waiter);
				}
			}
			c.m_Waiters.Clear();
		}
	}
}
