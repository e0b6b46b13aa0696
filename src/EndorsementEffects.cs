/*
 * Endorsement effects attach modifiers when applied and detach them on removal. Most target
 * investment bonus, cost or staffer stats in GameplayStatManager; the time effect targets
 * InvestmentManager time modifiers instead. Each OnApply builds one modifier tagged with the
 * effect's id and registers it on every targeted stat. The matching OnRemove rebuilds the same
 * stat names from the same options and deletes entries by that id, so apply and remove must
 * resolve identical targets. Several effects scale their percent by currLevel, which is read only
 * when OnApply runs. GetLocalizedDescription recomputes the numbers shown to the player and fills
 * them as named arguments into a localization key.
 */
using System.Collections.Generic;
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attaches a BonusByInvestmentAmountModifier as a multiplier on the bonus stat of every investment
/// in the option list. The modifier is keyed to the option investment and percent, with a chunk
/// size of 1.
/// </summary>
public class EndorsementInvestmentBonusByInvestmentAmount : EndorsementEffect
{
    public override void OnApply()
    {
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();

        // A single modifier instance is shared by every targeted stat. It carries the effect id,
        // which is the only handle OnRemove has for finding it again.
        BonusByInvestmentAmountModifier modifier = new BonusByInvestmentAmountModifier(id, investment, percent, 1, true);

        List<string> investments = GetOptionInvestments();
        // A null option list applies nothing, and OnRemove skips in the same way, so the two stay
        // symmetric.
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        // Removal walks the option list again and deletes by id on each bonus stat. The list must
        // be the one OnApply saw, because any stat left off it keeps its multiplier.
        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();
        // Uses the same investment, percent and chunk size of 1 as OnApply, so the total shown
        // comes from the same inputs as the applied modifier.
        float bonusBoost = BonusByInvestmentAmountModifier.GetBonusBoost(investment, percent, 1);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investments", GetLocalizedInvestmentNames());
        args.Add("investment", MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment));
        // "#,##0.##" groups thousands and keeps at most two decimals, e.g. 1234.567 becomes
        // "1,234.57" and 5 becomes "5".
        args.Add("perInvestmentBonus", percent.ToString("#,##0.##"));
        args.Add("totalBonus", bonusBoost.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_bonus_by_investment_amount", args);

        return line;
    }
}





/// <summary>
/// Follows the same pattern as the investment-amount effect above. Here the multiplier on each
/// listed investment's bonus stat is a BonusByStafferAmountModifier built from the option percent
/// alone.
/// </summary>
public class EndorsementInvestmentBonusByStafferAmount : EndorsementEffect
{
    public override void OnApply()
    {
        float percent = GetOptionPercent();
        // Built once and shared by all listed bonus stats, tagged with id so OnRemove can find it.
        BonusByStafferAmountModifier modifier = new BonusByStafferAmountModifier(id, percent);

        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        // Null list means nothing was attached, so nothing is removed.
        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        float percent = GetOptionPercent();
        // The total in the text is computed by the modifier type's static GetBonusBoost from the
        // option percent, not read back from the applied modifier.
        float bonusBoost = BonusByStafferAmountModifier.GetBonusBoost(percent);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investments", GetLocalizedInvestmentNames());
        args.Add("perStafferBonus", percent.ToString("#,##0.##"));
        args.Add("totalBonus", bonusBoost.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_bonus_by_staffer_amount", args);

        return line;
    }

}





/// <summary>
/// Multiplies each listed investment's bonus stat with a BonusByTrophyCountModifier built from the
/// option percent. Apply and remove mirror the staffer-amount effect.
/// </summary>
public class EndorsementInvestmentBonusByTrophyCount : EndorsementEffect
{
    public override void OnApply()
    {
        float percent = GetOptionPercent();
        BonusByTrophyCountModifier modifier = new BonusByTrophyCountModifier(id, percent);

        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        // Removes by id from the same bonus stats OnApply targeted.
        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        float percent = GetOptionPercent();
        // Total shown comes from the modifier type's static helper with the same percent OnApply
        // used.
        float bonusBoost = BonusByTrophyCountModifier.GetBonusBoost(percent);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investments", GetLocalizedInvestmentNames());
        args.Add("perTrophyBonus", percent.ToString("#,##0.##"));
        args.Add("totalBonus", bonusBoost.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_bonus_by_trophy_count", args);

        return line;
    }

}





/// <summary>
/// Scales the cost stat of each listed investment by a percent per endorsement level.
/// </summary>
public class EndorsementInvestmentCost : EndorsementEffect
{
    public override void OnApply()
    {
        // Percent per level times the current level, e.g. -5 at level 3 gives -15. The level is
        // read here, at apply time only.
        float rawPercent = GetOptionPercent() * currLevel;
        // Converts the percent to the stat system's multiplier scale. The cast to long truncates
        // toward zero any fraction left after scaling.
        long percentForStat = (long)(rawPercent * GameplayStat.GetMultiplierFactorForPercent());
        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(percentForStat));

        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                // Cost stat names, not bonus stat names; OnRemove must build the same names.
                string stat = StatUtil.GetInvestmentCostStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                string stat = StatUtil.GetInvestmentCostStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        // The sign is flipped for display, so a configured -5 is shown as 5, and the total follows
        // the flipped sign.
        float percent = -GetOptionPercent();
        float total = percent * currLevel;

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        // A single-level endorsement uses the plain text with one percent. Multi-level ones show
        // both the per-level percent and the total at currLevel, e.g. 5 per level at level 3 shows
        // 5 and 15.
        if (maxLevel == 1)
        {
            args.Add("investments", GetLocalizedInvestmentNames());
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_cost", args);
        }
        else
        {
            args.Add("investments", GetLocalizedInvestmentNames());
            args.Add("perLevelPercent", percent.ToString("#,##0.##"));
            args.Add("totalPercent", total.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_cost_per_level", args);
        }

        return line;
    }

}





/// <summary>
/// Changes investment time through InvestmentManager rather than a gameplay stat. Modifiers are
/// keyed by investment name plus effect id.
/// </summary>
public class EndorsementInvestmentTime : EndorsementEffect
{
    public override void OnApply()
    {
        // Percent per level times currLevel, passed on as a plain float with no multiplier-factor
        // conversion, unlike the cost effect.
        float percent = GetOptionPercent() * currLevel;

        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                MonoBehaviourSingleton<InvestmentManager>.instance.AddInvestmentTimeModifier(investmentName, id, percent);
            }
        }
    }

    public override void OnRemove()
    {
        List<string> investments = GetOptionInvestments();
        if (investments != null)
        {
            foreach (var investmentName in investments)
            {
                // The removal key is investment name plus id, matching the add call in OnApply.
                MonoBehaviourSingleton<InvestmentManager>.instance.RemoveInvestmentTimeModifier(investmentName, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        // Negated for display like the cost effect, e.g. -10 at level 2 shows 10 per level and 20
        // in total.
        float percent = -GetOptionPercent();
        float total = percent * currLevel;

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        if (maxLevel == 1)
        {
            args.Add("investments", GetLocalizedInvestmentNames());
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_time", args);
        }
        else
        {
            args.Add("investments", GetLocalizedInvestmentNames());
            args.Add("perLevelPercent", percent.ToString("#,##0.##"));
            args.Add("totalPercent", total.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_time_per_level", args);
        }

        return line;
    }

}





/// <summary>
/// Multiplies one option-named gameplay stat by percent times level.
/// </summary>
public class EndorsementMultiplyGameplayStat : EndorsementEffect
{
    public override void OnApply()
    {
        string stat = GetOptionStat();
        float percent = GetOptionPercent() * currLevel;
        // Same fixed-point conversion and truncation as the cost effect.
        long multiplierPercent = (long)(percent * GameplayStat.GetMultiplierFactorForPercent());
        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(multiplierPercent));

        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
    }

    public override void OnRemove()
    {
        string stat = GetOptionStat();
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
    }

    public override string GetLocalizedDescription()
    {
        string stat = GetOptionStat();
        // The description uses the absolute value, so whether the stat rises or falls must be
        // worded by the per-stat text. The key is built by appending the stat name, so each stat
        // option needs its own localization entry.
        float percentPerLevel = Mathf.Abs(GetOptionPercent());
        float totalPercent = percentPerLevel * currLevel;

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("perLevelPercent", percentPerLevel.ToString("#,##0.##"));
        args.Add("totalPercent", totalPercent.ToString("#,##0.##"));
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_multiply_gameplay_stat_" + stat, args);
    }

}





/// <summary>
/// Adds, rather than multiplies, a BonusByInvestmentAmountModifier on the prestige investment-bonus
/// stat. The option bonus and the option count are passed as bonus and chunk size.
/// </summary>
public class EndorsementPrestigeBonusByInvestmentAmount : EndorsementEffect
{
    public override void OnApply()
    {
        string investment = GetOptionInvestment();
        float bonus = GetOptionBonus();
        int count = GetOptionCount();

        BonusByInvestmentAmountModifier modifier = new BonusByInvestmentAmountModifier(id, investment, bonus, count, false);
        // Registered as an additive, so OnRemove must use the additive removal on this exact stat
        // name.
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatAdditive("investment_bonus_from_prestige_percent", modifier);
    }

    public override void OnRemove()
    {
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatAdditiveWithId("investment_bonus_from_prestige_percent", id);
    }

    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        // The text divides the option bonus by 100 before formatting, e.g. 250 becomes a chunk
        // bonus of 2.5, and that divided value also feeds the total.
        float chunkBonus = GetOptionBonus() / 100.0f;
        int chunkSize = GetOptionCount();
        float totalBonus = BonusByInvestmentAmountModifier.GetBonusBoost(investment, chunkBonus, chunkSize);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investment", MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment));
        args.Add("chunkBonus", chunkBonus.ToString("#,##0.##"));
        // Chunk size is an int, so it is formatted without decimals.
        args.Add("chunkSize", chunkSize.ToString("#,##0"));
        args.Add("totalBonus", totalBonus.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_prestige_bonus_by_investment_amount", args);

        return line;
    }
}





/// <summary>
/// Multiplies the single "staffer_bonus" stat with a BonusByInvestmentAmountModifier keyed to the
/// option investment and percent, chunk size 1.
/// </summary>
public class EndorsementStafferBonusByInvestmentAmount : EndorsementEffect
{
    public override void OnApply()
    {
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();

        BonusByInvestmentAmountModifier modifier = new BonusByInvestmentAmountModifier(id, investment, percent, 1, true);
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier("staffer_bonus", modifier);
    }

    public override void OnRemove()
    {
        // Multiplier removal by id on the same fixed stat name used in OnApply.
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId("staffer_bonus", id);
    }

    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();
        float bonusBoost = BonusByInvestmentAmountModifier.GetBonusBoost(investment, percent, 1);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investment", MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment));
        args.Add("perInvestmentBonus", percent.ToString("#,##0.##"));
        args.Add("totalBonus", bonusBoost.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_staffer_bonus_by_investment_amount", args);

        return line;
    }

}





/// <summary>
/// Adds a BonusByInvestmentAmountModifier to the "staffers" stat as an additive, built from the
/// option investment, bonus and count.
/// </summary>
public class EndorsementStaffersByInvestmentAmount : EndorsementEffect
{
    public override void OnApply()
    {
        string investment = GetOptionInvestment();
        float bonus = GetOptionBonus();
        int count = GetOptionCount();

        BonusByInvestmentAmountModifier modifier = new BonusByInvestmentAmountModifier(id, investment, bonus, count, false);
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatAdditive("staffers", modifier);
    }

    public override void OnRemove()
    {
        // Additive removal must match the additive registration and stat name used in OnApply.
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatAdditiveWithId("staffers", id);
    }

    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        float chunkBonus = GetOptionBonus();
        int chunkSize = GetOptionCount();
        // The total uses the undivided option bonus and the count, the same arguments OnApply
        // gives the modifier.
        float total = BonusByInvestmentAmountModifier.GetBonusBoost(investment, chunkBonus, chunkSize);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investment", MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment));
        args.Add("chunkBonus", chunkBonus.ToString("#,##0.##"));
        args.Add("chunkSize", chunkSize.ToString("#,##0"));
        args.Add("totalBonus", total.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_staffers_by_investment_amount", args);

        return line;
    }
}
