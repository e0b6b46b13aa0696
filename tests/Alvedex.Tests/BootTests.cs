using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void NewPlayerGetsTheStartMenuThenTheMainScreen()
		{
			Start();
			string screen = Show();
			Assert.Contains("PointsPanel/Points \"$", screen);
			Assert.Contains("InvestmentGridItem(Clone)/BuyButton [button]", screen);
			Assert.Contains("NavigationPanel/", screen);
			Assert.Empty(Host.errors);
		}
	}
}
