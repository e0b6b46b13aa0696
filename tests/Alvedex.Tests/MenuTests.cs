/*
 * Checks the menus and dialogs around the game through the test host: news order, help paging, a
 * muted start and settings that persist, the ratings prompt, switching to the event and back, the
 * Escape key, stats, and the More page's trophies, retire info and reset. Small helpers send key
 * presses, read icon sprites from the settings dialog, read mixer volumes by reflection and tap
 * away announcements without waiting for one.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Alvedex.Tests
{
	public class MenuTests : GameTest
	{
		private void Key(string name)
		{
			// Like Click, runs three frames after the key so that its effect shows in the next
			// dump.
			Host.Execute("key " + name);
			Host.Step(3);
		}

		private static string Icon(string path)
		{
			// Throws if no settings dialog is open or the child or its Image is missing; every
			// call here comes right after the dialog was opened.
			return Object.FindObjectOfType<GameSettingsDialog>().transform.Find(path).GetComponent<Image>().sprite.name;
		}

		private static float Volume(string parameter)
		{
			// The mixer is kept in a private field of the audio manager, so it is read by
			// reflection; renaming that field makes this throw.
			AudioMixer mixer = (AudioMixer)typeof(AudioManager).GetField("m_mixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AudioManager.instance);
			float value;
			mixer.GetFloat(parameter, out value);
			return value;
		}

		/// <summary>Taps any announcement that waits for a tap, without waiting for one to come.</summary>
		private void DismissAnnouncements()
		{
			// Unlike TapThroughAnnouncements, this waits neither for an announcement to appear nor
			// for its message to change: it taps every 0.2 seconds while any tap prompt shows, so
			// it can run inside polling loops.
			while (Show().Contains("ClickToContinue \"Tap to continue\""))
			{
				Click("DialogContainer/AnnouncementDialog");
				Host.RunFor(0.2f);
			}
		}

		[Fact]
		public void NewsListsTheArticlesNewestFirstAndMarksThemSeen()
		{
			Start();
			Click("GameNavigation/News");
			string screen = Show();
			int newest = screen.IndexOf("GameNewsGridItem(Clone)/Title \"The Primaries Are Here\"");
			// The newer article must come earlier in the dump than the older one; the whole screen
			// serves as the failure message.
			Assert.True(newest >= 0 && newest < screen.IndexOf("GameNewsGridItem(Clone)/Title \"Campaign Launched\""), screen);
			Assert.Equal("news_primaries", UserManager.instance.GetTag("last_seen_news", true, null));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void HelpPagesWrapAroundBothWaysAndTheProgressInfoOpensTheBasics()
		{
			Start();
			FinishTutorial();
			Click("ProgressPanel/Info/InfoButton");
			Assert.Equal("\"1 / 4\"", Line("GameHelpDialog/Pages/Page ", 1));
			Assert.Equal("\"THE BASICS\"", Line("DialogFrame(Clone)/Title ", 1));
			Click("DialogFrame(Clone)/Close");
			Assert.DoesNotContain("GameHelpDialog", Show());

			Click("GameNavigation/Help");
			Assert.Equal("\"1 / 4\"", Line("GameHelpDialog/Pages/Page ", 1));
			Assert.Equal("\"THE BASICS\"", Line("DialogFrame(Clone)/Title ", 1));
			// Paging wraps both ways: Prev from page 1 goes to 4, and two Nexts from 4 go through
			// 1 to 2.
			Click("GameHelpDialog/Pages/Prev");
			Assert.Equal("\"4 / 4\"", Line("GameHelpDialog/Pages/Page ", 1));
			Assert.Equal("\"RETIREMENT\"", Line("DialogFrame(Clone)/Title ", 1));
			Click("GameHelpDialog/Pages/Next");
			Click("GameHelpDialog/Pages/Next");
			Assert.Equal("\"2 / 4\"", Line("GameHelpDialog/Pages/Page ", 1));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void StartMutedAndSettingsTogglesAreKeptAfterARestart()
		{
			// Boot stops at the start menu, so the muted start button can be pressed in place of
			// Start's normal one.
			Boot();
			Click("StartButtons/StartMuted");
			RunUntil(() => GameManager.IsReady(), "GameManager.IsReady");
			Assert.Equal(-80f, Volume("MusicVolume"));
			Assert.Equal(-80f, Volume("EffectsVolume"));
			Click("GameNavigation/Settings");
			Assert.Equal("settings_music_off", Icon("Music/Icon"));
			// Music is turned back on while sound stays off, so the two mixer values now differ: 0
			// for music and -80 for effects.
			Click("GameSettingsDialog/Music");
			Click("GameSettingsDialog/ScientificNotation");
			Assert.Equal("settings_music_on", Icon("Music/Icon"));
			Assert.Equal("settings_sound_off", Icon("Sound/Icon"));
			Assert.Equal("settings_checked", Icon("ScientificNotation/Icon"));
			Assert.Equal(0f, Volume("MusicVolume"));
			// The notation toggle must reach the number formatting itself, not just the dialog
			// icon.
			Assert.Equal("1.234e7", BigIntegerUtil.Abbreviate(new BigInteger("12345678")));

			// The app is paused rather than quit before Start boots again on the same folder, so
			// the settings must already have been kept at that point.
			Host.Execute("pause");
			Host.RunFor(1f);
			Start();
			Assert.Equal(0f, Volume("MusicVolume"));
			Assert.Equal(-80f, Volume("EffectsVolume"));
			Click("GameNavigation/Settings");
			Assert.Equal("settings_checked", Icon("ScientificNotation/Icon"));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void RatingsPromptAfterTheThirdElectionOpensTheStoreOnce()
		{
			Start();
			FinishTutorial();
			// On each poll the loop either finds the ratings dialog or clears other confirm
			// dialogs and announcements and taps the candidate, so elections are won by tapping
			// alone within 150 seconds.
			RunUntil(() =>
			{
				string screen = Show();
				if (screen.Contains("FancyConfirmRatingsDialog/Accept [button]"))
				{
					return true;
				}
				if (screen.Contains("FancyConfirmDialog/Cancel [button]"))
				{
					Click("FancyConfirmDialog/Cancel");
				}
				DismissAnnouncements();
				Click("CandidateDialog(Clone)/Candidate");
				return false;
			}, "the ratings prompt", 150f);
			Assert.Equal(3, CandidateManager.instance.GetCandidateLevel());
			Assert.Contains("Enjoying the campaign? Please rate us!", Show());

			// Click returns the host's printed output, which must show the store page opened for
			// this app's identifier.
			Assert.Contains("[open url] https://play.google.com/store/apps/details?id=" + Application.identifier, Click("FancyConfirmRatingsDialog/Accept"));
			Assert.Equal(1, PlayerPrefs.GetInt("ratingsHasRatedPositive"));
			// After a positive rating, asking for the flow again must show no prompt.
			RatingsManager.instance.RequestRatingFlow("StartNextElection");
			Assert.DoesNotContain("FancyConfirmRatingsDialog", Show());
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void EventPromoSwitchesToTheEventAndInfoGoesBackToTheMainGame()
		{
			Start();
			FinishTutorial();
			RunUntil(() => Show().Contains("UserEventInfo/EventButton [button]"), "the event button");
			Click("UserEventInfo/EventButton");
			Assert.Contains("UserEventPromoDialog/Description \"The primaries have begun! Win delegates for special rewards.\"", Show());
			Click("UserEventPromoDialog/GoToEvent");
			// Readiness is checked together with the mode, so the wait ends only when the game is
			// ready in event mode.
			RunUntil(() => GameManager.IsReady() && GameManager.instance.gameMode == GameMode.UserEvent, "the event mode", 30f);
			Assert.Contains("MoreDialog(Clone)/EventAchievements [button]", Show());
			Assert.DoesNotContain("MoreDialog(Clone)/Trophies", Show());

			DismissAnnouncements();
			Click("CandidateNav/Button");
			Click("SelectCandidateGridItem(Clone)#1");
			// Announcements keep coming in the event, so each poll clears them before it looks for
			// the event button.
			RunUntil(() =>
			{
				DismissAnnouncements();
				return Show().Contains("UserEventInfo/EventButton [button]");
			}, "the event button in the event", 30f);
			Click("UserEventInfo/EventButton");
			Assert.Equal("\"0 / 10\"", Line("UserEventInfoDialog/Progress/Label ", 1));
			Click("UserEventInfoDialog/BackToMainGame");
			RunUntil(() => GameManager.IsReady() && GameManager.instance.gameMode == GameMode.Default, "the main game", 30f);
			// Back in the main game, the tutorial's 10 bake sales are still owned, so main
			// progress was kept through the event.
			Assert.Equal("\"10\"", Line("InvestmentGridItem(Clone)/Amount ", 1));
			Assert.Contains("MoreDialog(Clone)/Trophies [button]", Show());
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void EscapeDuringTheTutorialTogglesTheExitPrompt()
		{
			Start();
			Key("Escape");
			Assert.Contains("ConfirmDialog/Message \"Leave the campaign trail for now?\"", Show());
			Key("Escape");
			Assert.DoesNotContain("DialogContainer/", Show());
			Assert.False(Host.hasQuit);
		}

		[Fact]
		public void EscapeClosesDialogsThenGoesToTheCandidateThenQuits()
		{
			Start();
			FinishTutorial();
			Click("UpgradesNav/Button");
			TapThroughAnnouncements();
			Click("GameNavigation/News");
			// Escape closes the news dialog, then brings the lobbies page back to the candidate
			// page, and on the candidate page it asks to leave; accepting quits.
			Key("Escape");
			Assert.DoesNotContain("GameNewsDialog", Show());
			Click("LobbiesNav/Button");
			Assert.Contains("LobbiesNav/Label \"Lobbies\"", Show());
			Key("Escape");
			RunUntil(() => Show().Contains("CandidateNav/Label \"Candidate\""), "the candidate page");
			Key("Escape");
			Click("ConfirmDialog/Accept");
			Assert.True(Host.hasQuit);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void StatsShowTheBuildAndThePlayersSavedData()
		{
			Start();
			FinishTutorial();
			Click("MoreNav/Button");
			Click("MoreDialog(Clone)/GameStats");
			string stats = Line("StatsDialog/Text ", 1);
			// The dump writes newlines as backslash-n, hence the escaped sequences; the saved
			// player data follows as JSON.
			Assert.StartsWith("\"Build\\nv1.0.0 Android\\nPlayer data\\n{", stats);
			Assert.Contains("\"ftue_basic\": true", stats);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void MoreOffersTrophiesRetireHelpAndAGameReset()
		{
			Start();
			FinishTutorial();
			Click("MoreNav/Button");
			Click("MoreDialog(Clone)/Trophies");
			Assert.Contains("TrophiesDialog", Show());
			Key("Escape");
			Click("MoreDialog(Clone)/Retirement/RetireInfo");
			Assert.Equal("\"RETIREMENT\"", Line("DialogFrame(Clone)/Title ", 1));
			Key("Escape");

			Click("MoreDialog(Clone)/ResetGame");
			Assert.Contains("\"Erase all progress and start over?\"", Show());
			Click("ConfirmDialog/Accept");
			// The reset leads back to the start menu, and after Start the first lobby count is 0
			// and the basic tutorial flag is false.
			RunUntil(() => Show().Contains("LoadingPanel/StartButtons/Start [button]"), "the start menu after the reset", 30f);
			Click("StartButtons/Start");
			RunUntil(() => GameManager.IsReady(), "GameManager.IsReady");
			Assert.Equal("\"0\"", Line("InvestmentGridItem(Clone)/Amount ", 1));
			Assert.False(UserManager.instance.GetFlag("ftue_basic", true));
			Assert.Empty(Host.errors);
		}
	}
}
