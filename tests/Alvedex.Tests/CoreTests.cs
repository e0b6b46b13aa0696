/*
 * Plays the core loop through the test host as a player would: the basic tutorial and whether it
 * stays done, tapping through elections to the medal milestone, the cycling buy amount, lobby
 * income, page navigation and a save that lacks one resource. Each test boots a fresh game through
 * the base class and reads state mostly from the screen text that Show returns, sometimes from the
 * game's singletons. Each test ends by asserting that the host logged no errors.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	public class CoreTests : GameTest
	{
		private int Points()
		{
			// Line returns what follows the opening quote and dollar sign, so a shown "$1,234"
			// arrives as 1,234" and loses its trailing quote and comma before parsing to 1234.
			return int.Parse(Line("PointsPanel/Points \"$", 1).Trim('"').Replace(",", ""));
		}

		[Fact]
		public void BasicTutorialPlaysThroughOpensTheNavigationAndStaysDoneAfterARestart()
		{
			Start();
			// The navigation is absent before the tutorial, so its appearance afterwards comes
			// from finishing it.
			Assert.DoesNotContain("NavigationPanel/ShopNav", Show());
			FinishTutorial();
			string screen = Show();
			Assert.Contains("NavigationPanel/ShopNav/Button [button]", screen);
			Assert.Contains("NavigationPanel/MoreNav/Button [button]", screen);
			Assert.Contains("CandidateDialog(Clone)/Candidate [button]", screen);
			Assert.Empty(Host.errors);

			Restart();
			// The extra two seconds give a tutorial dialog time to come back, so the missing
			// announcement and candidate picker show that the finished tutorial survived the save.
			Host.RunFor(2f);
			screen = Show();
			Assert.DoesNotContain("AnnouncementDialog", screen);
			Assert.DoesNotContain("SelectCandidateGridItem", screen);
			Assert.Contains("CurrentSeat \"City Council\"", screen);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void TappingTheCandidateEarnsAndAFullBarWinsTheElectionThenMilestonesGrantTheMedal()
		{
			Start();
			FinishTutorial();
			Assert.Contains("ProgressBar/Text \"Tap to win the election!\"", Show());
			// The tutorial leaves the election bar full, so this first tap wins the election and
			// the seat moves on to Mayor.
			Click("CandidateDialog(Clone)/Candidate");
			Assert.Contains("FlyUps/UIFlyUp \"+$100\"", Show());
			RunUntil(() => Show().Contains("CurrentSeat \"Mayor\""), "the next seat");
			TapThroughAnnouncements();
			Assert.True(MonoBehaviourSingleton<UserManager>.instance.GetFlag("ftue_elections", true));

			RunUntil(() => Line("Election/Goal ", 1) == "\"$300\"", "the next election");
			Click("CandidateDialog(Clone)/Candidate");
			Assert.Contains("FlyUps/UIFlyUp \"+$1\"", Show());
			// 16 is the tutorial's 15 taps plus the tap just above, so the tap that won the
			// election is not counted.
			Assert.Equal("16", MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("clicks").ToString());

			Assert.Equal(0, MonoBehaviourSingleton<ItemManager>.instance.GetItemCount("item_campaign_medal"));
			// Each pass waits up to a minute for a full bar, taps to win and waits for a different
			// goal. The loop header rereads the goal, so the loop stops once it reads "$2,700"; a
			// goal text that never matches exactly makes a wait time out.
			for (string goal = "\"$300\""; goal != "\"$2,700\""; goal = Line("Election/Goal ", 1))
			{
				RunUntil(() => Show().Contains("ProgressBar/Text \"Tap to win the election!\""), "a full election bar", 60f);
				Click("CandidateDialog(Clone)/Candidate");
				RunUntil(() => Line("Election/Goal ", 1) != null && Line("Election/Goal ", 1) != goal, "the next election");
			}
			Assert.Contains("CurrentSeat \"Governor\"", Show());
			Assert.Equal(1, MonoBehaviourSingleton<ItemManager>.instance.GetItemCount("item_campaign_medal"));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void BuyAmountCyclesAndBuysThatManyButNeverBeyondThePoints()
		{
			Start();
			FinishTutorial();
			Click("LobbiesNav/Button");
			Assert.Equal("\"x1\"", Line("PointsPanel/BuyAmount/Label ", 1));
			Click("PointsPanel/BuyAmount");
			Assert.Equal("\"x10\"", Line("PointsPanel/BuyAmount/Label ", 1));
			BuyInvestment(1, 20);
			Click("PointsPanel/BuyAmount");
			Assert.Equal("\"x25\"", Line("PointsPanel/BuyAmount/Label ", 1));
			Click("PointsPanel/BuyAmount");
			Assert.Equal("\"x100\"", Line("PointsPanel/BuyAmount/Label ", 1));
			Click("PointsPanel/BuyAmount");
			Assert.Equal("\"MAX\"", Line("PointsPanel/BuyAmount/Label ", 1));
			// MAX buys as many as the points cover. Waiting for 180 makes that at least two, so
			// with the tutorial's 5 the second lobby shows 7 or more.
			RunUntil(() => Points() >= 180, "money for two phone banks", 60f);
			Click("InvestmentGridItem(Clone)/BuyButton#2");
			Assert.True(int.Parse(Line("InvestmentGridItem(Clone)/Amount ", 2).Trim('"')) >= 7);
			Click("PointsPanel/BuyAmount");
			Assert.Equal("\"x1\"", Line("PointsPanel/BuyAmount/Label ", 1));

			// Not enough points: the dinner's button is off, and its handler buys nothing.
			int points = Points();
			Assert.True(points < 720);
			Assert.Equal("button, not interactable]", Line("InvestmentGridItem(Clone)/BuyButton [", 3));
			// Calls the third lobby's handler directly, past the disabled button, so the handler's
			// own refusal is checked; points can only grow because lobbies keep paying.
			Object.FindObjectsOfType<InvestmentGridItem>().First(i => i.investmentConfig.name == "investment_default_3").OnBuyInvestmentClick();
			Assert.Equal("\"0\"", Line("InvestmentGridItem(Clone)/Amount ", 3));
			Assert.True(Points() >= points);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void LobbiesEarnPointsOverTime()
		{
			Start();
			TapThroughAnnouncements();
			BuyInvestment(1, 2);
			int points = Points();
			// A gain of 4 matches the wait label: two bake sales over two seconds.
			RunUntil(() => Points() >= points + 4, "two seconds of two bake sales", 5f);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void NavigationShowsEachPageAndTheUpgradesTutorialOnItsFirstVisit()
		{
			Start();
			FinishTutorial();
			Click("LobbiesNav/Button");
			// The buy-amount button shows only on the lobbies page, so its presence and absence
			// tell which page is shown.
			RunUntil(() => Show().Contains("PointsPanel/BuyAmount [button]"), "the lobbies page");
			Click("UpgradesNav/Button");
			TapThroughAnnouncements();
			Assert.True(MonoBehaviourSingleton<UserManager>.instance.GetFlag("ftue_upgrades", true));
			Click("CandidateNav/Button");
			RunUntil(() => !Show().Contains("PointsPanel/BuyAmount [button]"), "the candidate page");
			Click("GameNavigation/Settings");
			RunUntil(() => Show().Contains("GameSettingsDialog"), "the settings dialog");
			Click("DialogManager/DialogPanel");
			RunUntil(() => !Show().Contains("GameSettingsDialog"), "the settings dialog to close");
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void AResourceMissingFromTheSaveReadsAsZero()
		{
			Start();
			Host.Execute("quit");
			// The save moves to a new data folder (the server stand-in reads it there at login) without Prestige.
			string folder = dataPath;
			dataPath = folder + "-old-save";
			Directory.CreateDirectory(dataPath);
			foreach (string file in Directory.GetFiles(folder))
			{
				File.Copy(file, Path.Combine(dataPath, Path.GetFileName(file)));
			}
			// Dispose deletes only the current dataPath, which now points at the copy, so the
			// original folder is removed here.
			Directory.Delete(folder, true);
			string server = Path.Combine(dataPath, "playfab_server.json");
			JObject state = JObject.Parse(File.ReadAllText(server));
			JObject data = (JObject)((JProperty)((JObject)state["Accounts"]).First).Value["UserData"];
			// The resources entry holds its JSON as a string, so it is parsed on its own and
			// written back as a string.
			JObject resources = JObject.Parse((string)data["resources"]["Value"]);
			resources.Remove("Prestige");
			data["resources"]["Value"] = resources.ToString();
			File.WriteAllText(server, state.ToString());

			Start();
			Assert.False(MonoBehaviourSingleton<UserManager>.instance.GetUser(true).resources.ContainsKey("Prestige"));
			Assert.Contains("PrestigeCount \"FOLLOWERS: 0\"", Show());
			Assert.Empty(Host.errors);
		}
	}
}
