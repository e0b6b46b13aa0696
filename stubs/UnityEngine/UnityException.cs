// Stand-in for UnityEngine.UnityException: an error raised by the engine or by game code.
using System;

namespace UnityEngine
{
	public class UnityException : SystemException
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
