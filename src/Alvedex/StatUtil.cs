/*
 * Joins a StatConstants prefix to an investment or spell name to make a stat name; each method is
 * a plain concatenation that neither checks nor changes the name.
 */
namespace Alvedex
{
	/// <summary>
	/// Stat names made from the StatConstants prefixes, e.g. "investment_bonus_" + name.
	/// </summary>
	public static class StatUtil
	{
		/// <summary>
		/// A null name yields just the prefix, since C# string concatenation treats null as empty.
		/// </summary>
		public static string GetInvestmentBonusStatName(string investmentName)
		{
			return StatConstants.PRE_INVESTMENT_BONUS + investmentName;
		}

		public static string GetInvestmentCostStatName(string investmentName)
		{
			return StatConstants.PRE_INVESTMENT_COST + investmentName;
		}

		public static string GetSpellCooldownStatName(string spellName)
		{
			return StatConstants.PRE_SPELL_COOLDOWN + spellName;
		}

		public static string GetSpellDurationStatName(string spellName)
		{
			return StatConstants.PRE_SPELL_DURATION + spellName;
		}
	}
}
