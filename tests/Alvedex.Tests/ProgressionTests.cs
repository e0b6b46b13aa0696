/*
 * Tests the progression systems with shortcuts past the idle waiting: buying upgrades singly and
 * all at once, endorsement skills and staffers, a spell and its cooldown, retiring for followers,
 * trophy tiers and the milestone medal. Points are read and set directly on the resource
 * singleton. Elections are won by raising their progress in code and then tapping on screen. Where
 * a page builds its content only as a session starts, the test restarts before it opens that page.
 */
using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	public class ProgressionTests : GameTest
	{
		private static long Points
		{
			// The resource is a big integer, so it goes through its text to a long; a value beyond
			// the long range would make the parse throw.
			get { return long.Parse(MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Points").ToString()); }
		}

		/// <summary>The points earned so far (the saved stat of positive changes).</summary>
		private static long Earned
		{
			get { return long.Parse(MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("resource_Points").ToString()); }
		}

		/// <summary>Short cut through the idle part: sets the player's points.</summary>
		private static void SetPoints(long amount)
		{
			// Changes the points by their difference from the current amount: with 150 points,
			// SetPoints(200) adds 50 and SetPoints(100) takes 50 away.
			MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", new BigInteger(amount - Points));
		}

		/// <summary>
		/// Short cut through the idle part: fills each election, taps the candidate to win it and waits out the
		/// elected sequence (about 4 s; taps are refused until the next election is ready).
		/// </summary>
		private void WinElections(int level)
		{
			CandidateManager candidates = MonoBehaviourSingleton<CandidateManager>.instance;
			while (candidates.GetCandidateLevel() < level)
			{
				// Adds a million to the election progress and taps after two frames. The wait for
				// the Active state covers the elected sequence. If the tap was refused, the level
				// stays the same and the loop tries again.
				candidates.ModifyElectionProgress(new BigInteger(1000000));
				Host.Step(2);
				Click("CandidateDialog(Clone)/Candidate");
				RunUntil(() => candidates.candidateState == CandidateState.Active, "the next election");
			}
		}

		[Fact]
		public void BuyingAnUpgradeTakesItsCostAndAnUnaffordableOneStays()
		{
			Start();
			FinishTutorial();
			Click("UpgradesNav/Button");
			TapThroughAnnouncements();
			SetPoints(200);
			Host.Step(2);
			Assert.Equal("\"LOBBY BOOST\"", Line("UpgradeGridItem(Clone)/Title ", 2));
			// At 200 points the $250 upgrade's button is off, and a click on it buys nothing, so
			// the count stays 0.
			Assert.Equal("button, not interactable]", Line("UpgradeGridItem(Clone)/BuyButton [", 2));
			Click("UpgradeGridItem(Clone)/BuyButton#2");
			Assert.Equal("\"Upgrades (0)\"", Line("UpgradesHeader ", 1));

			long points = Points, earned = Earned;
			Assert.Equal("\"FIRM HANDSHAKE\"", Line("UpgradeGridItem(Clone)/Title ", 1));
			Click("UpgradeGridItem(Clone)/BuyButton#1");
			// Lobbies keep paying during the click's frames, so that income is added back: from
			// 200 points with 3 earned meanwhile, 200 + 3 - 100 leaves 103.
			Assert.Equal(points + (Earned - earned) - 100, Points);
			Assert.Equal("\"Upgrades (1)\"", Line("UpgradesHeader ", 1));
			Assert.DoesNotContain("FIRM HANDSHAKE", Show());
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void BuyAllBuysTheUpgradesThePlayerCanPayForAfterThreeElections()
		{
			Start();
			FinishTutorial();
			WinElections(3);
			// The upgrades page sets up its buy-all button when it is built, as a session starts.
			Restart();
			Click("UpgradesNav/Button");
			TapThroughAnnouncements();
			SetPoints(300);
			// Waits until the second upgrade's button is on, which also shows that the page has
			// picked up the new points.
			RunUntil(() => Line("UpgradeGridItem(Clone)/BuyButton [", 2) == "button]", "the upgrades page");
			Assert.Equal("\"FIRM HANDSHAKE\"", Line("UpgradeGridItem(Clone)/Title ", 1));
			Assert.Equal("\"LOBBY BOOST\"", Line("UpgradeGridItem(Clone)/Title ", 2));

			// 300 pays for either ($100, $250) but not both: buy all stops at the second.
			long points = Points, earned = Earned;
			Click("BuyAll/BuyAllButton");
			// Only the $100 upgrade is bought. The roughly 200 left is short of $250, and that
			// upgrade moves to the top.
			Assert.Equal(points + (Earned - earned) - 100, Points);
			Assert.Equal("\"Upgrades (1)\"", Line("UpgradesHeader ", 1));
			Assert.Equal("\"LOBBY BOOST\"", Line("UpgradeGridItem(Clone)/Title ", 1));

			SetPoints(250);
			Click("BuyAll/BuyAllButton");
			Assert.Equal("\"Upgrades (2)\"", Line("UpgradesHeader ", 1));
			Assert.DoesNotContain("UpgradeGridItem", Show());
			// The second buy-all spends all 250 just set, so only the income earned since remains,
			// which is under 100.
			Assert.True(Points < 100);
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void SkillsCostEndorsementPointsAndReclaimReturnsThem()
		{
			Start();
			FinishTutorial();
			// Grants two followers and tells the endorsement manager, which then shows one
			// endorsement point.
			MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Prestige", new BigInteger(2));
			MonoBehaviourSingleton<EndorsementManager>.instance.OnPrestigeCurrencyChanged();
			Click("UpgradesNav/Button");
			TapThroughAnnouncements();
			Click("Endorsements/Open");
			TapThroughAnnouncements();
			Assert.Equal("\"Endorsement points: 1/1\"", Line("EndorsementDialog/Points ", 1));

			Click("SkillUp#1");
			Assert.Equal("\"1 / 3\"", Line("EndorsementSkillGridItem(Clone)/Level ", 1));
			Assert.Equal("\"Endorsement points: 0/1\"", Line("EndorsementDialog/Points ", 1));
			Assert.Equal("button, not interactable]", Line("SkillUp [", 1));
			// A direct skill-up with no points left changes nothing and logs the only error
			// asserted at the end of the test.
			MonoBehaviourSingleton<EndorsementManager>.instance.SkillUpEndorsementSkill(MonoBehaviourSingleton<EndorsementManager>.instance.GetEndorsementItemConfig("endorsement_unions").GetSkillConfig("skill_unions_lobbies"));
			Assert.Equal("\"1 / 3\"", Line("EndorsementSkillGridItem(Clone)/Level ", 1));

			Click("EndorsementDialog/Reclaim");
			// Reclaiming needs the confirm; it puts the skill back to level 0 and returns the
			// point.
			Click("FancyConfirmDialog/Accept");
			Assert.Equal("\"0 / 3\"", Line("EndorsementSkillGridItem(Clone)/Level ", 1));
			Assert.Equal("\"Endorsement points: 1/1\"", Line("EndorsementDialog/Points ", 1));

			// Staffers: one per five bake sales, each paying the click bonus every second over the candidate.
			Assert.DoesNotContain("PointsPanel/Staffers", Show());
			Assert.Equal("\"Volunteer Corps\"", Line("EndorsementSkillGridItem(Clone)/Name ", 2));
			Click("SkillUp#2");
			// The tutorial bought 10 bake sales, so one staffer per five gives 2.
			Assert.Equal("\"2\"", Line("PointsPanel/Staffers/Label ", 1));
			RunUntil(() => Show().Contains("FlyUps/UIFlyUp \"+$2\""), "the staffers' pay");
			Click("EndorsementDialog/Reclaim");
			Click("FancyConfirmDialog/Accept");
			Host.Step(2);
			Assert.DoesNotContain("PointsPanel/Staffers", Show());
			Assert.DoesNotContain(Host.log, l => l.Contains("Missing sprite"));
			Assert.StartsWith("ERROR: skill requires 1 points, but only 0 points", Assert.Single(Host.errors));
		}

		[Fact]
		public void SpellCastsOnceThenWaitsOutItsTimeAndCooldown()
		{
			Start();
			FinishTutorial();
			WinElections(1);
			// The candidate page lists the unlocked spells when it is built, as a session starts.
			Restart();
			Click("CandidateNav/Button");
			Assert.Equal("button]", Line("SpellGridItem(Clone) [", 1));
			Click("SpellGridItem(Clone)#1");
			// Casting starts a 30-second timer; 29 is also accepted in case a second has already
			// ticked.
			Assert.Matches("^\"00:(30|29)\"$", Line("SpellGridItem(Clone)/Timer ", 1));
			Assert.Equal("button, not interactable]", Line("SpellGridItem(Clone) [", 1));
			// A second click while the spell is active casts nothing, so the cast count stays at
			// 1.
			Click("SpellGridItem(Clone)#1");
			Assert.Equal("1", MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("spell_cast_count_all").ToString());

			RunUntil(() => !MonoBehaviourSingleton<SpellManager>.instance.IsSpellActive("default_1"), "the spell's end", 40f);
			Host.Step(2);
			// Once the spell ends, the timer shows the five-minute cooldown and the button stays
			// off, so another click still leaves the count at 1.
			Assert.Matches("^\"(05:00|04:59)\"$", Line("SpellGridItem(Clone)/Timer ", 1));
			Assert.Equal("button, not interactable]", Line("SpellGridItem(Clone) [", 1));
			Click("SpellGridItem(Clone)#1");
			Assert.Equal("1", MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("spell_cast_count_all").ToString());
			Assert.DoesNotContain(Host.log, l => l.Contains("Missing sprite"));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void RetiringTurnsEarningsIntoFollowers()
		{
			Start();
			FinishTutorial();
			Click("MoreNav/Button");
			Assert.Equal("button, not interactable]", Line("Retirement/Retire [", 1));
			SetPoints(3000);
			RunUntil(() => Line("Retirement/Retire [", 1) == "button]", "the retire button");
			Click("Retirement/Retire");
			TapThroughAnnouncements();
			Assert.StartsWith("\"You will gain 2 new followers.", Line("RetirementDialog/Bonus ", 1));
			Click("RetirementDialog/Retire");
			// Retiring starts the game over. The wait needs both readiness and the new follower
			// count, and after it points and upgrades are back near the start.
			RunUntil(() => GameManager.IsReady() && Line("Retirement/PrestigeCount ", 1) == "\"FOLLOWERS: 2\"", "the game after retiring");
			Assert.True(Points <= 100);
			Assert.Equal("\"Upgrades (0)\"", Line("UpgradesHeader ", 1));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void TrophyRewardIsClaimedOnce()
		{
			Start();
			FinishTutorial();
			Click("MoreNav/Button");
			Click("MoreDialog(Clone)/Trophies");
			Assert.Equal("button, not interactable]", Line("TrophiesGridItem(Clone)/Claim [", 2));
			Click("DialogFrame(Clone)/Close");
			Click("CandidateNav/Button");
			// The tutorial leaves the bar full: the first tap wins the election; taps count again once the next one is ready.
			Click("CandidateDialog(Clone)/Candidate");
			RunUntil(() => Show().Contains("CurrentSeat \"Mayor\""), "the next seat");
			TapThroughAnnouncements();
			// 35 more taps on top of the tutorial's 15 counted ones make 50, the goal of the first
			// tier shown as 50 / 500.
			for (int i = 0; i < 35; i++)
			{
				Click("CandidateDialog(Clone)/Candidate");
			}
			Click("MoreNav/Button");
			Click("MoreDialog(Clone)/Trophies");
			RunUntil(() => Line("TrophiesGridItem(Clone)/Claim [", 2) == "button]", "the trophy's reward");
			Assert.Equal("\"50 / 500\"", Line("TrophiesGridItem(Clone)/Progress ", 2));
			Click("TrophiesGridItem(Clone)/Claim#2");
			// The first tier pays 5 premium currency, and its claim button turns off again.
			Assert.Equal("\"5\"", Line("TrophiesDialog/Premium/Amount ", 1));
			Assert.Equal("button, not interactable]", Line("TrophiesGridItem(Clone)/Claim [", 2));

			// The last tier pays too, and the list keeps all three trophies while it waits.
			Click("DialogFrame(Clone)/Close");
			Click("CandidateNav/Button");
			// Sets the saved click count to 499, so one more tap reaches 500, the last tier.
			MonoBehaviourSingleton<UserManager>.instance.SetSavedStatValue("saved_all", "clicks", new BigInteger(499));
			Click("CandidateDialog(Clone)/Candidate");
			Click("MoreNav/Button");
			Click("MoreDialog(Clone)/Trophies");
			RunUntil(() => Line("TrophiesGridItem(Clone)/Claim [", 2) == "button]", "the last tier's reward");
			Host.RunFor(1.5f);
			Assert.NotNull(Line("TrophiesGridItem(Clone)/Claim [", 3));
			Click("TrophiesGridItem(Clone)/Claim#2");
			// The last tier adds 15, for 20 in all.
			Assert.Equal("\"20\"", Line("TrophiesDialog/Premium/Amount ", 1));
			Assert.Empty(Host.errors);
		}

		[Fact]
		public void MilestoneMedalShowsInTheInventory()
		{
			Start();
			FinishTutorial();
			Click("GameNavigation/Inventory");
			// Before any election win the medal row shows 0; three wins bring one Campaign Medal.
			Assert.Equal("\"0\"", Line("InventoryGridItem(Clone)/Count ", 1));
			Click("DialogFrame(Clone)/Close");
			WinElections(3);
			Click("GameNavigation/Inventory");
			Assert.Equal("\"Campaign Medal\"", Line("InventoryGridItem(Clone)/Name ", 1));
			Assert.Equal("\"1\"", Line("InventoryGridItem(Clone)/Count ", 1));
			Click("InventoryGridItem(Clone)/Info");
			Assert.Contains("AlertDialog", Show());
			Assert.Empty(Host.errors);
		}
	}
}
