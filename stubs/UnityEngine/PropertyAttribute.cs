// Stand-in for UnityEngine.PropertyAttribute: base of attributes that change how the inspector draws a field.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
