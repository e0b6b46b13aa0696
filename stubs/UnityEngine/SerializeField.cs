// Stand-in for UnityEngine.SerializeField: marks a non-public field that prefabs set and Instantiate copies.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
