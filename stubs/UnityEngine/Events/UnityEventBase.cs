// Stand-in for UnityEngine.Events.UnityEventBase: an event's prefab-wired calls, run after its runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();

		/// <summary>
		/// Calls each persistent call whose target still exists: its method of that name (public or
		/// not) taking no parameter, or one string, int, float, bool or enum parameter read from the
		/// call's argument.
		/// </summary>
		protected void InvokePersistentCalls()
		{
			foreach (PersistentCall call in persistentCalls.ToArray())
			{
				if (call.target == null)
				{
					continue;
				}
				object[] args;
				MethodInfo method = FindMethod(call, out args);
				if (method == null)
				{
					Debug.LogError("Invalid method " + call.methodName + "(" + call.argument + ") on " + call.target.GetType().Name + " " + call.target.name);
					continue;
				}
				try
				{
					method.Invoke(call.target, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		private static MethodInfo FindMethod(PersistentCall call, out object[] args)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = call.target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					if (method.Name != call.methodName)
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					if (call.argument == null && parameters.Length == 0)
					{
						args = new object[0];
						return method;
					}
					object value;
					if (call.argument != null && parameters.Length == 1 && TryConvert(call.argument, parameters[0].ParameterType, out value))
					{
						args = new object[] { value };
						return method;
					}
				}
			}
			args = null;
			return null;
		}

		private static bool TryConvert(string text, Type type, out object value)
		{
			value = null;
			if (type == typeof(string))
			{
				value = text;
			}
			else if (type == typeof(int))
			{
				int i;
				if (Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					value = i;
				}
			}
			else if (type == typeof(float))
			{
				float f;
				if (Single.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				{
					value = f;
				}
			}
			else if (type == typeof(bool))
			{
				bool b;
				if (Boolean.TryParse(text, out b))
				{
					value = b;
				}
			}
			else if (type.IsEnum)
			{
				object e;
				if (Enum.TryParse(type, text, out e))
				{
					value = e;
				}
			}
			return value != null;
		}
	}
}
