// Part of the stand-in engine (no Unity counterpart): which fields Unity would serialize, shared by Instantiate and the prefab loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();

		/// <summary>True for the engine's bookkeeping classes, whose state Instantiate copies by hand.</summary>
		internal static bool IsCoreType(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(Transform) || type == typeof(GameObject) || type == typeof(object);
		}

		/// <summary>
		/// The fields kept in a prefab and copied by Instantiate: for the game's classes the public
		/// and [SerializeField] ones, for the engine's own component classes every field (their
		/// state is what Unity's native side would keep), in both cases of a serializable type and
		/// not static, readonly or [NonSerialized]. Base classes' fields come too.
		/// </summary>
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(field))
					{
						fields.Add(field);
					}
				}
			}
			return fields;
		}

		internal static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializableType(field.FieldType))
			{
				return false;
			}
			bool engineField = field.DeclaringType.Assembly == typeof(Object).Assembly;
			return engineField || field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Primitives, enums, strings, structs, engine objects, [Serializable] classes, and arrays or Lists of those.</summary>
		internal static bool IsSerializableType(Type type)
		{
			bool result;
			if (s_Serializable.TryGetValue(type, out result))
			{
				return result;
			}
			s_Serializable[type] = false;
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type))
			{
				result = true;
			}
			else if (type.IsArray)
			{
				result = type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				result = IsSerializableType(type.GetGenericArguments()[0]);
			}
			else
			{
				result = type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
					&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type)
					&& type.Assembly != typeof(object).Assembly;
			}
			s_Serializable[type] = result;
			return result;
		}
	}
}
