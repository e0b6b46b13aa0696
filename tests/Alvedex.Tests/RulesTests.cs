/*
 * Exercises the game's rule helpers, and each test calls Start() before querying any manager. The
 * tests cover BigInteger abbreviation, percentages and powers (also under a culture that writes
 * decimals with a comma), config and environment lookups, lenient parsing of bad dictionary values
 * and a truncated save, removing one of two effects that share an id, and pooled object reuse.
 * Host.errors collects the errors the game reports, and some tests count them to confirm that bad
 * input was reported.
 */
using System.Collections.Generic;
using System.Globalization;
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
			// Values under a million print in full with group separators, 12,345,678 shows as
			// 12.34M (cut off, not rounded to 12.35), and an exact million drops its decimals.
			Assert.Equal("123,456", new BigInteger(123456).Abbreviate());
			Assert.Equal("12.34M", new BigInteger(12345678).Abbreviate());
			Assert.Equal("1M", new BigInteger(1000000).Abbreviate());
			// One out of three is 33.33 percent, checked to three decimal places.
			Assert.Equal(33.33f, new BigInteger(1).CalculatePercent(3), 3);
			// A zero divisor gives 0 and reports the single error this test allows.
			Assert.Equal(0f, new BigInteger(1).CalculatePercent(0));
			Assert.Single(Host.errors);
			Assert.Equal(new BigInteger(1024), MathBigInteger.Pow(new BigInteger(2), 10));
			Assert.Equal(new BigInteger(1), MathBigInteger.Pow(new BigInteger(7), 0));
			// A fractional base works too: 1.5 squared is 2.25, which comes out as 2.
			Assert.Equal(new BigInteger(2), MathBigInteger.Pow(1.5f, 2));
			// Fewer places than the leading group's digits still show the whole group.
			Assert.Equal("123M", new BigInteger(123456789).Abbreviate(0));
			// A negative base keeps its sign on odd powers only.
			Assert.Equal(new BigInteger(-1), MathBigInteger.Pow(-1.5f, 1));
			Assert.Equal(new BigInteger(2), MathBigInteger.Pow(-1.5f, 2));
			// A device that writes 1,5 reads the base the same.
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German formatting writes 1.5 as 1,5, and the finally block restores the previous
			// culture so later tests see the usual one.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(new BigInteger(2), MathBigInteger.Pow(1.5f, 2));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ConfigsLoadThroughTheAssetBundleManagerAndTheEnvironmentIsRead()
		{
			Start();
			InvestmentsConfig investments = ConfigManager.instance.GetConfig<InvestmentsConfig>("config", "investments");
			// The investments config is found by bundle and name, and its first entry is the
			// default investment.
			Assert.Equal("investment_default_1", investments.investments[0].name);
			// With the third argument set, an unknown config name yields null.
			Assert.Null(ConfigManager.instance.GetConfig<GameConfig>("config", "no_such_config", true));
			Assert.False(EnvironmentManager.instance.GetConfigValue("EnableAssetBundles").AsBool);
			// A key the environment does not define reads as null.
			Assert.True(EnvironmentManager.instance.GetConfigValue("MNC") == null);
		}

		[Fact]
		public void MissingOrBadConfigValuesAndACorruptSaveReadAsEmpty()
		{
			Start();
			// A missing or unparseable value falls back to 0 or false, and each one logs an error,
			// three in all.
			Assert.Equal(0, DictParserUtil.ParseInt(new Dictionary<string, object> { { "int", "many" } }));
			Assert.False(DictParserUtil.ParseBool(new Dictionary<string, object>()));
			Assert.Equal(0, DictParserUtil.ParseDate(new Dictionary<string, object> { { "date", "someday" } }));
			Assert.Equal(3, Host.errors.Count);
			RewardConfig reward = new RewardConfig { type = RewardType.Resource, parameters = new Dictionary<string, object> { { "resourceType", "Premium" } } };
			// A resource reward with no amount summarizes as a plus sign and the resource name.
			Assert.Equal("+ Premium", RewardHelper.SummarizeReward(reward));
			// A save cut off inside a string deserializes to null.
			Assert.Null(UserModel.Deserialize("{\"resources\": {\"Points\": \"12"));
		}

		[Fact]
		public void AnEffectSharingAnotherOnesIdLeavesItFindableWhenRemoved()
		{
			Start();
			EffectConfig config = new EffectConfig { effectType = "InvestmentDisplayPerSecondEffect", effectOptions = new Dictionary<string, object>() };
			// Applying the same config twice under source "test" gives two effects, both with the
			// id "test-" followed by the effect type.
			List<BaseEffect> effects = EffectManager.instance.ApplyEffects(new List<EffectConfig> { config, config }, "test");
			EffectManager.instance.RemoveEffect(effects[1]);
			Assert.Same(effects[0], EffectManager.instance.GetEffectById("test-InvestmentDisplayPerSecondEffect"));
		}

		[Fact]
		public void APooledObjectInUseUnderAnInactiveParentIsNotHandedOutAgain()
		{
			Start();
			GameObject template = new GameObject("PooledThing");
			GameObject first = ObjectPoolManager.instance.Get(template);
			GameObject hidden = new GameObject("HiddenParent");
			hidden.SetActive(false);
			// The pooled object is still active itself but inactive in the hierarchy, and it is
			// still in use, so the next Get must return a different object.
			first.transform.SetParent(hidden.transform);
			Assert.NotSame(first, ObjectPoolManager.instance.Get(template));
		}
	}
}
