// Part of the stand-in engine (no Unity counterpart): what the host program and the tests use to set up and drive the player.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		public const int FramesPerSecond = 30;

		private static bool s_InLog;

		/// <summary>Where the console device prints (command output, opened URLs, device notes); standard output by default.</summary>
		public static TextWriter output { get; set; } = Console.Out;

		/// <summary>Where Debug messages go; standard error by default.</summary>
		public static TextWriter logWriter { get; set; } = Console.Error;

		/// <summary>The errors and exceptions logged since the last Reset.</summary>
		public static List<string> errors { get; } = new List<string>();

		/// <summary>Every message logged since the last Reset (the latest 10000).</summary>
		public static List<string> log { get; } = new List<string>();

		public static RuntimePlatform platform
		{
			get { return Application.platform; }
			set { Application.platform = value; }
		}

		public static string persistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { Application.persistentDataPath = value; }
		}

		/// <summary>True once the player has quit (the quit command, Application.Quit or the end of input).</summary>
		public static bool hasQuit
		{
			get { return Engine.s_HasQuit; }
		}

		/// <summary>Sets what SceneManager.LoadScene(buildIndex) makes: build creates the scene's objects.</summary>
		public static void RegisterScene(int buildIndex, Action build)
		{
			Engine.RegisterScene(buildIndex, build);
		}

		/// <summary>Loads a scene now (the host's first load; the game's own loads happen at the end of a frame).</summary>
		public static void LoadScene(int buildIndex)
		{
			Engine.LoadScene(buildIndex);
		}

		/// <summary>Runs frames back to back (the clock still runs at its own pace).</summary>
		public static void Step(int frames)
		{
			for (int i = 0; i < frames && !Engine.s_HasQuit; i++)
			{
				Engine.Frame();
				QuitIfAsked();
			}
		}

		/// <summary>Runs frames at about 30 a second for that many seconds of the machine's clock.</summary>
		public static void RunFor(float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < seconds && !Engine.s_HasQuit)
			{
				PacedFrame();
				QuitIfAsked();
			}
		}

		/// <summary>
		/// The console device: reads commands from input on a background thread and runs one between
		/// frames, at about 30 frames a second, until the player quits; the end of input quits.
		/// </summary>
		public static void RunConsole(TextReader input)
		{
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			bool ended = false;
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					lines.Enqueue(line);
				}
				ended = true;
			});
			reader.IsBackground = true;
			reader.Start();
			while (!Engine.s_HasQuit)
			{
				PacedFrame();
				QuitIfAsked();
				string command;
				if (lines.TryDequeue(out command))
				{
					ConsoleDevice.Execute(command);
				}
				else if (ended && lines.IsEmpty)
				{
					Engine.Quit();
				}
			}
		}

		/// <summary>Runs one console command (show, click, key, wait, pause, resume, quit) and returns what it printed.</summary>
		public static string Execute(string command)
		{
			TextWriter previous = output;
			StringWriter captured = new StringWriter();
			output = captured;
			try
			{
				ConsoleDevice.Execute(command);
			}
			finally
			{
				output = previous;
			}
			return captured.ToString();
		}

		/// <summary>
		/// Forgets everything for a fresh start: the world (destroyed without messages), coroutines,
		/// invokes, scenes and their listeners, time, input, loaded assets, the PlayerPrefs read,
		/// the platform (Android) and data folder (the default), and the log.
		/// </summary>
		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			Input.Reset();
			Assets.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			SceneManager.Reset();
			errors.Clear();
			log.Clear();
			output = Console.Out;
			logWriter = Console.Error;
		}

		internal static void PacedFrame()
		{
			Stopwatch clock = Stopwatch.StartNew();
			Engine.Frame();
			int rest = 1000 / FramesPerSecond - (int)clock.ElapsedMilliseconds;
			if (rest > 0)
			{
				Thread.Sleep(rest);
			}
		}

		private static void QuitIfAsked()
		{
			if (Engine.s_QuitRequested)
			{
				Engine.Quit();
			}
		}

		internal static void Print(string line)
		{
			output.WriteLine(line);
		}

		internal static void Log(LogType type, object message, Object context, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = (type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ") + text + (context != null ? " [" + context.name + "]" : "");
			log.Add(line);
			if (log.Count > 10000)
			{
				log.RemoveAt(0);
			}
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				errors.Add(line);
			}
			logWriter.WriteLine(stackTrace == null ? line : line + Environment.NewLine + stackTrace);
			if (!s_InLog)
			{
				s_InLog = true;
				try
				{
					Application.OnLog(text, stackTrace ?? "", type);
				}
				finally
				{
					s_InLog = false;
				}
			}
		}
	}
}
