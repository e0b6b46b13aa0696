// Stand-in for UnityEngine.MissingReferenceException: use of an object that has been destroyed.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException()
		{
		}

		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
