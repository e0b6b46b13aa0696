using UnityEngine;
using Xunit;

namespace Alvedex.Tests
{
	public class RulesTests : GameTest
	{
		[Fact]
		public void BigNumbersAbbreviateTakePercentsAndPowers()
		{
			Start();
			Assert.Equal("123,456", new BigInteger(123456).Abbreviate());
			Assert.Equal("12.34M", new BigInteger(12345678).Abbreviate());
			Assert.Equal("1M", new BigInteger(1000000).Abbreviate());
			Assert.Equal(33.33f, new BigInteger(1).CalculatePercent(3), 3);
			Assert.Equal(0f, new BigInteger(1).CalculatePercent(0));
			Assert.Single(Host.errors);
			Assert.Equal(new BigInteger(1024), MathBigInteger.Pow(new BigInteger(2), 10));
			Assert.Equal(new BigInteger(1), MathBigInteger.Pow(new BigInteger(7), 0));
			Assert.Equal(new BigInteger(2), MathBigInteger.Pow(1.5f, 2));
		}

		[Fact]
		public void ConfigsLoadThroughTheAssetBundleManagerAndTheEnvironmentIsRead()
		{
			Start();
			InvestmentsConfig investments = ConfigManager.instance.GetConfig<InvestmentsConfig>("config", "investments");
			Assert.Equal("investment_default_1", investments.investments[0].name);
			Assert.Null(ConfigManager.instance.GetConfig<GameConfig>("config", "no_such_config", true));
			Assert.False(EnvironmentManager.instance.GetConfigValue("EnableAssetBundles").AsBool);
			Assert.True(EnvironmentManager.instance.GetConfigValue("MNC") == null);
		}
	}
}
