// Stand-in for UnityEngine.Debug: log messages go to the host's log (standard error) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Host.Log(LogType.Log, message, null, null);
		}

		public static void Log(object message, Object context)
		{
			Host.Log(LogType.Log, message, context, null);
		}

		public static void LogWarning(object message)
		{
			Host.Log(LogType.Warning, message, null, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Host.Log(LogType.Warning, message, context, null);
		}

		public static void LogError(object message)
		{
			Host.Log(LogType.Error, message, null, null);
		}

		public static void LogError(object message, Object context)
		{
			Host.Log(LogType.Error, message, context, null);
		}

		public static void LogException(Exception exception)
		{
			Host.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, null, exception.StackTrace);
		}

		/// <summary>Pauses the editor; a player has no editor, so it goes on.</summary>
		public static void Break()
		{
		}
	}
}
