// Stand-in for UnityEngine.Application: the running player (platform, data folder, version) as the host sets it up.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static readonly string DefaultDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Alvedex");

		private static string s_PersistentDataPath = DefaultDataPath;

		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;

		/// <summary>Always false: this is a built player, never the editor.</summary>
		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string persistentDataPath
		{
			get { System.IO.Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
			internal set { s_PersistentDataPath = value; }
		}

		public static string version
		{
			get { return "1.0.0"; }
		}

		public static string identifier
		{
			get { return "com.alvedex.elections"; }
		}

		public static string bundleIdentifier
		{
			get { return identifier; }
		}

		/// <summary>Kept for the game to read; the player loop runs about 30 frames a second whatever it says.</summary>
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Ends the player after this frame (OnApplicationQuit is sent first).</summary>
		public static void Quit()
		{
			Engine.s_QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Host.Print("[open url] " + url);
		}

		public static void ExternalEval(string script)
		{
			Host.Print("[external eval] " + script);
		}

		internal static void OnLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}

		internal static void Reset()
		{
			logMessageReceived = null;
			platform = RuntimePlatform.Android;
			s_PersistentDataPath = DefaultDataPath;
			targetFrameRate = -1;
		}
	}
}
