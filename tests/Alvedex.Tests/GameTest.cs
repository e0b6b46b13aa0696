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
		protected string dataPath = Path.Combine(Path.GetTempPath(), "alvedex-test-" + Guid.NewGuid().ToString("N"));

		/// <summary>Starts (or restarts, keeping the data folder) the game and waits for the start menu (or, once the basic tutorial is done, the game).</summary>
		protected void Boot(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Host.Reset();
			Host.platform = platform;
			Host.persistentDataPath = dataPath;
			Host.output = TextWriter.Null;
			Host.logWriter = TextWriter.Null;
			Program.RegisterScene0();
			Host.LoadScene(0);
			// A player who has finished the basic tutorial gets no start menu: the game goes on at once.
			RunUntil(() => GameManager.IsReady() || Show().Contains("LoadingPanel/StartButtons/Start [button]"), "the start menu");
		}

		/// <summary>Boots and taps Start if the menu shows: the main screen, ready to play.</summary>
		protected void Start(RuntimePlatform platform = RuntimePlatform.Android)
		{
			Boot(platform);
			if (!GameManager.IsReady())
			{
				Click("StartButtons/Start");
			}
			RunUntil(() => GameManager.IsReady(), "GameManager.IsReady");
		}

		/// <summary>The player leaves (the app quits and saves) and starts the game again on the same data folder and platform.</summary>
		protected void Restart()
		{
			RuntimePlatform platform = Host.platform;
			Host.Execute("quit");
			Start(platform);
		}

		/// <summary>
		/// Plays the basic tutorial through after Start(), as a player does what it asks: taps through its
		/// messages, buys 10 of the first lobby and 5 of the second, opens the candidate page, picks the first
		/// candidate and confirms, taps the candidate the 15 times it asks for and taps through the wrap-up
		/// (about a minute).
		/// </summary>
		protected void FinishTutorial()
		{
			TapThroughAnnouncements();
			BuyInvestment(1, 10);
			TapThroughAnnouncements();
			BuyInvestment(2, 5);
			TapThroughAnnouncements();
			Click("CandidateNav/Button");
			Click("SelectCandidateGridItem(Clone)#1");
			RunUntil(() => Show().Contains("FancyConfirmDialog/Accept [button]"), "the alignment confirm");
			Click("FancyConfirmDialog/Accept");
			TapThroughAnnouncements();
			for (int i = 0; i < 15; i++)
			{
				Click("CandidateDialog(Clone)/Candidate");
			}
			TapThroughAnnouncements();
			RunUntil(() => UnityEngine.Object.FindObjectOfType<BasicFTUE>() == null, "the end of the basic tutorial");
		}

		/// <summary>Taps the tutorial's announcement until it closes, each tap once the next message shows.</summary>
		protected void TapThroughAnnouncements()
		{
			RunUntil(() => Show().Contains("AnnouncementDialog/Message/ClickToContinue \"Tap to continue\""), "an announcement", 30f);
			while (Show().Contains("AnnouncementDialog/Message/ClickToContinue \"Tap to continue\""))
			{
				string message = Line("AnnouncementDialog/Message/Text ", 1);
				Click("DialogContainer/AnnouncementDialog");
				RunUntil(() => Line("AnnouncementDialog/Message/Text ", 1) != message, "the next message");
			}
		}

		/// <summary>Taps the buy button of the index-th lobby (from 1) whenever it is enabled, until that many are owned.</summary>
		protected void BuyInvestment(int index, int amount)
		{
			while (Line("InvestmentGridItem(Clone)/Amount ", index) != "\"" + amount + "\"")
			{
				RunUntil(() => Line("InvestmentGridItem(Clone)/BuyButton [", index) == "button]", "money for lobby " + index, 120f);
				Click("InvestmentGridItem(Clone)/BuyButton#" + index);
			}
		}

		/// <summary>What follows the index-th (from 1) shown path ending with pathEnd, or null.</summary>
		protected string Line(string pathEnd, int index)
		{
			foreach (string line in Show().Split('\n'))
			{
				int at = line.IndexOf(pathEnd);
				if (at >= 0 && --index == 0)
				{
					return line.Substring(at + pathEnd.Length).TrimEnd('\r');
				}
			}
			return null;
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
