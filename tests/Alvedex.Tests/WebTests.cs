/*
 * Runs the game end to end as a WebGL player. The test checks that the web canvas appears instead
 * of the mobile one and that the platform's managers have initialized. It then plays through the
 * tutorial: lobbies, two investment purchases, choosing and confirming a candidate, and one click
 * on the candidate. The helper waits for each announcement's message text to change after a click,
 * so no message is clicked twice.
 */
using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	public class WebTests : GameTest
	{
		/// <summary>The web canvas asks to click, not tap, through the tutorial's announcements.</summary>
		private void ClickThroughAnnouncements()
		{
			RunUntil(() => Show().Contains("ClickToContinue \"Click to continue\""), "an announcement", 30f);
			while (Show().Contains("ClickToContinue \"Click to continue\""))
			{
				string message = Line("AnnouncementDialog/Message/Text ", 1);
				Click("DialogContainer/AnnouncementDialog");
				RunUntil(() => Line("AnnouncementDialog/Message/Text ", 1) != message, "the next message");
			}
		}

		[Fact]
		public void WebPlayerBootsTheWebCanvasAndPlays()
		{
			Start(RuntimePlatform.WebGLPlayer);
			RunUntil(() => Show().Contains("WebUI/PointsPanel/Points \"$"), "the points on the web canvas");
			Assert.DoesNotContain("MobileUI", Show());
			Assert.Equal(UIType.Desktop, UIManager.instance.uiType);
			Assert.True(KongregateKredsManager.instance.initialized);
			Assert.True(IAPManager.instance.initialized);

			Click("LobbiesNav/Button");
			ClickThroughAnnouncements();
			BuyInvestment(1, 10);
			ClickThroughAnnouncements();
			BuyInvestment(2, 5);
			ClickThroughAnnouncements();
			Click("CandidateNav/Button");
			Click("SelectCandidateGridItem(Clone)#1");
			RunUntil(() => Show().Contains("FancyConfirmDialog/Accept [button]"), "the alignment confirm");
			Click("FancyConfirmDialog/Accept");
			ClickThroughAnnouncements();
			BigInteger before = ResourceManager.instance.GetResource("Points");
			BigInteger clicks = UserManager.instance.GetSavedStatAllValue("clicks");
			// One click on the candidate must raise points and add exactly one to the saved click
			// count, with no errors logged.
			Click("CandidateDialog(Clone)/Candidate");
			Assert.True(ResourceManager.instance.GetResource("Points") > before);
			Assert.Equal(clicks + 1, UserManager.instance.GetSavedStatAllValue("clicks"));
			Assert.Empty(Host.errors);
		}
	}
}
