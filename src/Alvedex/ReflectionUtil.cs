using System;
using System.Reflection;
using UnityEngine;

namespace Alvedex
{
	/// <summary>
	/// Reads and writes a public instance field or property by name. A missing member is logged
	/// as a warning unless quiet is set.
	/// </summary>
	public static class ReflectionUtil
	{
		private const BindingFlags MEMBER_FLAGS = BindingFlags.Public | BindingFlags.Instance;

		/// <summary>
		/// Null when the target has no such field or property.
		/// </summary>
		public static Type GetFieldOrPropertyType(object target, string name, bool quiet)
		{
			Type type = null;
			FieldInfo field = target.GetType().GetField(name, MEMBER_FLAGS);
			PropertyInfo property = target.GetType().GetProperty(name, MEMBER_FLAGS);
			if (field != null)
			{
				type = field.FieldType;
			}
			else if (property != null)
			{
				type = property.PropertyType;
			}
			else if (!quiet)
			{
				Debug.LogWarning(target.GetType().Name + " has no field or property " + name + ".");
			}
			return type;
		}

		public static void SetFieldOrPropertyValue(object target, string name, object value, bool quiet)
		{
			FieldInfo field = target.GetType().GetField(name, MEMBER_FLAGS);
			PropertyInfo property = target.GetType().GetProperty(name, MEMBER_FLAGS);
			if (field != null)
			{
				field.SetValue(target, value);
			}
			else if (property != null && property.CanWrite)
			{
				property.SetValue(target, value, null);
			}
			else if (!quiet)
			{
				Debug.LogWarning(target.GetType().Name + " has no settable field or property " + name + ".");
			}
		}
	}
}
