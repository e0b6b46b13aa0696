using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alvedex.Tests
{
	/// <summary>
	/// Boots the game as a player starts it: Player's scene 0 on the stand-in engine, each test with its
	/// own data folder. The engine is static, so every test runs alone.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "alvedex-test-" + Guid.NewGuid().ToString("N"));

		/// <summary>Starts (or restarts, keeping the data folder) the game and waits for the start menu.</summary>
		protected void Boot(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Host.Reset();
			Host.platform = platform;
			Host.persistentDataPath = dataPath;
			Host.output = TextWriter.Null;
			Host.logWriter = TextWriter.Null;
			Program.RegisterScene0();
			Host.LoadScene(0);
			RunUntil(() => Show().Contains("LoadingPanel/StartButtons/Start [button]"), "the start menu");
		}

		/// <summary>Boots and taps Start: the main screen, ready to play.</summary>
		protected void Start(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Boot(platform);
			Click("StartButtons/Start");
			RunUntil(() => GameManager.IsReady(), "GameManager.IsReady");
		}

		protected string Show()
		{
			return Host.Execute("show");
		}

		/// <summary>Taps the object at that path, as the console's click does, then lets a few frames run.</summary>
		protected string Click(string path)
		{
			string printed = Host.Execute("click " + path);
			Host.Step(3);
			return printed;
		}

		/// <summary>Runs frames at the device's pace until the condition holds, failing after the timeout.</summary>
		protected static void RunUntil(Func<bool> condition, string what, float timeout = 20f)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(timeout);
			while (!condition())
			{
				Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
				Host.RunFor(0.1f);
			}
		}

		public void Dispose()
		{
			Host.Reset();
			try
			{
				Directory.Delete(dataPath, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
