/*
 * Drives the game through its shop, purchases, ads, offerwall credits, idle earnings, cloud save,
 * account link, notifications and analytics. It checks screen text, resources, the host log and
 * errors. Most tests start the game and often finish the tutorial. They then click controls by
 * path and wait with RunUntil for a log line or screen text before asserting. Static switches on
 * GoogleIAB and Supersonic set the purchase and ad outcomes the tests expect. Every test ends by
 * asserting that Host.errors is empty.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	/// <summary>Shop, in-app purchases, ads, idle earnings, cloud save and account link, notifications, analytics.</summary>
	public class CommerceTests : GameTest
	{
		/// <summary>
		/// With no Premium, BuyButton#1 shows a confirm and then a shortage alert, and the Premium
		/// label stays "0". After 5 Premium is added, the same purchase empties Premium and raises
		/// Points.
		/// </summary>
		[Fact]
		public void ShopTimeWarpNeedsGoldBarsThenPaysAnHour()
		{
			Start();
			FinishTutorial();
			Click("ShopNav/Button");
			Click("ShopGridItem(Clone)/BuyButton#1");
			Assert.Contains("FancyConfirmDialog/Message/Text \"Buy Time Warp for 5 Gold Bars?", Show());
			Click("FancyConfirmDialog/Accept");
			Assert.Contains("FancyAlertDialog/Message/Text \"You need 5 Gold Bars for Time Warp.\"", Show());
			Assert.Equal("\"0\"", Line("Premium/Label ", 1));
			Click("FancyAlertDialog/Close");

			// Gold bars, as a trophy or an ad hands them out.
			MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Premium", new BigInteger(5));
			// Points are read before the warp, so the gain is checked as a strict increase rather
			// than an exact amount.
			BigInteger points = Resource("Points");
			Click("ShopGridItem(Clone)/BuyButton#1");
			Click("FancyConfirmDialog/Accept");
			Assert.Contains("FancyAlertDialog/Message/Text \"Time warp! 1h passed and you earned $", Show());
			Assert.True(Resource("Premium").IsZero);
			Assert.True(Resource("Points") > points);
			// The event's log line is waited for before its timestamp is checked.
			RunUntil(() => Host.log.Exists(l => l.Contains("event player_purchased_shop_item")), "the PlayFab event");
			// An event sent with no time of its own gets the server's.
			Assert.Contains(Host.log, l => l.Contains("event player_purchased_shop_item at " + System.DateTime.UtcNow.Year));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void GoldBarsArriveOnlyForAPaidValidatedPurchase()
		{
			Start();
			FinishTutorial();
			Click("ShopNav/Button");
			Click("ShopGridItem(Clone)/BuyButton#3");
			RunUntil(() => Host.log.Exists(l => l.Contains("OnPurchaseFailure The purchase was not paid")), "the unpaid answer");
			// Half a second more lets any late credit arrive, so the zero Premium check below is
			// meaningful.
			Host.RunFor(0.5f);
			Assert.True(Resource("Premium").IsZero);

			GoogleIAB.testPurchasesPay = true;
			try
			{
				Click("ShopGridItem(Clone)/BuyButton#3");
				RunUntil(() => Line("Premium/Label ", 1) == "\"50\"", "50 gold bars");
			}
			finally
			{
				// Reset in finally, so a timed-out wait cannot leave purchases paying in later
				// tests.
				GoogleIAB.testPurchasesPay = false;
			}
			// The paid purchase must pass receipt validation, which is logged with its price, and
			// must raise its counter exactly once.
			Assert.Contains(Host.log, l => l.Contains("Google Play receipt valid, 99 RM"));
			Assert.Equal(1, MonoBehaviourSingleton<UserManager>.instance.GetCounter("IAPPurchase_premium_small"));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void StackableAdBonusOnlyAfterRewardedThenClosed()
		{
			Start();
			FinishTutorial();
			// With videos closed early, the ad starts but no bonus may begin. The two extra
			// seconds give a wrongly late reward time to show up.
			Supersonic.testVideosClosedEarly = true;
			try
			{
				Click("PointsPanel/Ad");
				Click("FancyConfirmAdDialog/Accept");
				RunUntil(() => Host.log.Exists(l => l.Contains("analytics event ad_start")), "the video");
				Host.RunFor(2f);
			}
			finally
			{
				// Reset in finally, so later tests get videos that run to the end.
				Supersonic.testVideosClosedEarly = false;
			}
			Assert.False(MonoBehaviourSingleton<AdManager>.instance.IsBonusActive(AdType.Stackable));
			// An empty timer label means no bonus countdown is shown.
			Assert.Equal("\"\"", Line("PointsPanel/Ad/Timer ", 1));

			Click("PointsPanel/Ad");
			// After one full view, the "Videos left: 3" offer turns into the rewatch offer with 2
			// left, and the bonus and its timer are both live.
			Assert.Contains("Watch a video to multiply your lobby earnings by 2! Videos left: 3", Show());
			Click("FancyConfirmAdDialog/Accept");
			RunUntil(() => Show().Contains("Watch another video to extend your x2 bonus! Videos left: 2"), "the rewatch offer");
			Assert.True(MonoBehaviourSingleton<AdManager>.instance.IsBonusActive(AdType.Stackable));
			Assert.NotEqual("\"\"", Line("PointsPanel/Ad/Timer ", 1));
			Assert.Contains(Host.log, l => l.Contains("event player_viewed_ad"));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void OfferwallCreditsPolledBeforeTheWallIsOpenedArePaid()
		{
			// Credits earned in an earlier session reach the first poll of this one.
			Supersonic.testOfferwallCredits = 7;
			Start();
			// The credit raises an alert that must be closed before Premium is checked against the
			// 7 credits.
			RunUntil(() => Show().Contains("FancyAlertDialog/Message/Text"), "the credits alert");
			Click("FancyAlertDialog/Close");
			Assert.Equal(new BigInteger(7), Resource("Premium"));
			RunUntil(() => Host.log.Exists(l => l.Contains("event player_credited_offerwall")), "the PlayFab event");
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void WelcomeBackPaysIdleEarningsAndAnAdDoublesThem()
		{
			Start();
			FinishTutorial();
			// The order is pause, three steps, time travel, then resume. The welcome back is
			// expected only after the resume.
			Host.Execute("pause");
			Host.Step(3);
			// An hour away: the game's own time travel moves its clock on.
			MonoBehaviourSingleton<TimeManager>.instance.SetTimeTravelDuration(3600);
			Host.Execute("resume");
			RunUntil(() => Show().Contains("FancyConfirmDialog/Message/Text \"Welcome back! In 1h"), "the welcome back");
			BigInteger points = Resource("Points");
			// Accepting leads to the ad bonus alert, and Points must then exceed the value read
			// before accepting.
			Click("FancyConfirmDialog/Accept");
			RunUntil(() => Show().Contains("FancyAlertDialog/Message/Text \"You received an extra $"), "the ad bonus");
			Assert.True(Resource("Points") > points);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void CloudSaveThenKongregateLinkKeepsTheCampaign()
		{
			Start();
			FinishTutorial();
			Click("MoreNav/Button");
			// The cloud save button can be slow to appear, so this wait passes a larger limit, 40.
			RunUntil(() => Show().Contains("MoreDialog(Clone)/CloudSave [button]"), "the cloud save button", 40f);
			Click("MoreDialog(Clone)/CloudSave");
			// The save counts as done once the button is non-interactable and its label starts
			// with a "Saved 00:0" time.
			RunUntil(() => Show().Contains("CloudSave [button, not interactable]") && Line("CloudSave/Label ", 1).StartsWith("\"Saved 00:0"), "the save");

			Click("MoreDialog(Clone)/Kongregate");
			TapThroughAnnouncements();
			RunUntil(() => Host.log.Exists(l => l.Contains("OnLinkKongregateSuccess")), "the link");
			// Linking drops the guest id. The lobby count read next must survive a restart that
			// logs in with Kongregate.
			RunUntil(() => string.IsNullOrEmpty(PlayerPrefs.GetString("guid")), "the guest id dropped");
			int lobbies = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount("investment_default_1");

			Restart();
			Assert.Contains(Host.log, l => l.Contains("LoginWithKongregate"));
			Assert.Equal(lobbies, MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount("investment_default_1"));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void SaveIsRestoredAfterARestart()
		{
			Start();
			TapThroughAnnouncements();
			// Buys three of the first investment; after the restart, its Amount label must read
			// "3".
			BuyInvestment(1, 3);
			// A save asked for while another is sent waits for it, then runs and calls back; a second
			// title data request meanwhile waits too and stops neither.
			bool saved = false;
			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
			MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately(() => saved = true, true);
			PlayFabManager.instance.StartCoroutine(PlayFabManager.instance.GetTitleData());
			PlayFabManager.instance.StartCoroutine(PlayFabManager.instance.GetTitleData());
			RunUntil(() => saved && !MonoBehaviourSingleton<SessionManager>.instance.savingUser && !PlayFabManager.instance.isGetTitleDataRequestPending, "the saves");
			// Exactly one error is expected from the overlapping requests. It is cleared so the
			// final check covers only the restart.
			Assert.StartsWith("ERROR: Get cloud script url request is already pending.", Assert.Single(Host.errors));
			Host.errors.Clear();
			Restart();
			Assert.Equal("\"3\"", Line("InvestmentGridItem(Clone)/Amount ", 1));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void NotificationsAreScheduledOnTheDeviceAfterASave()
		{
			Start();
			StringWriter device = new StringWriter();
			// Device output goes to a StringWriter, so the notification lines printed after the
			// pause can be read.
			Host.output = device;
			Host.Execute("pause");
			// The expected result is that all notifications are cleared, then new ones are
			// scheduled 86400 s and 7200 s ahead.
			RunUntil(() => device.ToString().Contains("[notification] in 86400 s: "), "the notifications");
			Assert.Contains("[notification] all cleared", device.ToString());
			Assert.Contains("[notification] in 7200 s: Your campaign funds are piling up!", device.ToString());
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void AnalyticsReachKongregate()
		{
			Start();
			// Both lines are expected right after Start, before any tap.
			Assert.Contains(Host.log, l => l.Contains("Kongregate analytics event loading_ends"));
			Assert.Contains(Host.log, l => l.Contains("Kongregate stat loaded = 1"));
			TapThroughAnnouncements();
			BuyInvestment(1, 10);
			// Buying ten of the first investment must send the tutorial step event described as
			// "first investment".
			RunUntil(() => Host.log.Exists(l => l.Contains("event tutorial_step_ends") && l.Contains("\"description\":\"first investment\"")), "the tutorial step event");
			Assert.Empty(Host.errors);
		}

		/// <summary>
		/// Reads a resource amount as a BigInteger from the ResourceManager singleton.
		/// </summary>
		private static BigInteger Resource(string type)
		{
			return MonoBehaviourSingleton<ResourceManager>.instance.GetResource(type);
		}
	}
}
