/*
 * Checks that booting a new player writes its resources to playfab_server.json, and that the
 * started game then shows points, a buy button and navigation with no errors.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void NewPlayerGetsTheStartMenuThenTheMainScreen()
		{
			Boot();
			// The new player is saved on the server at once.
			Assert.Contains("\"resources\"", File.ReadAllText(Path.Combine(dataPath, "playfab_server.json")));
			Start();
			string screen = Show();
			Assert.Contains("PointsPanel/Points \"$", screen);
			Assert.Contains("InvestmentGridItem(Clone)/BuyButton [button]", screen);
			Assert.Contains("NavigationPanel/", screen);
			Assert.Empty(Host.errors);
		}
	}
}
