/*
 * Base effects that attach percent multipliers to investment bonus, cost and gameplay stats,
 * change a stat's base value, or add investment time modifiers. Targets come from one option
 * investment, one option stat, or every investment config matching the option alignments as
 * returned by InvestmentManager. OnApply tags each modifier with the effect id, and OnRemove,
 * where present, rebuilds the same targets and deletes by that id. Several effects multiply their
 * percent by count when count is positive. Descriptions recompute the same numbers and pass them
 * to LocalizationManager under a per-effect key, some suffixed with the stat name.
 */
using Alvedex;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Declares no members, so it has only the behavior inherited from BaseEffect.
/// </summary>
public class InvestmentDisplayPerSecondEffect : BaseEffect
{
}




/// <summary>
/// Changes one investment's bonus stat and cost stat together, as two multipliers that share the
/// effect id.
/// </summary>
public class InvestmentFocus : BaseEffect
{
    public override void OnApply()
    {
        string investment = GetOptionInvestment();

        float bonusPercent = GetOptionBonusPercent();
        // The option percent is scaled to the stat system's multiplier factor; the cast to long
        // truncates the scaled value toward zero.
        long percentForBonusStat = (long)(bonusPercent * GameplayStat.GetMultiplierFactorForPercent());
        GameplayStatModifier bonusStatModifier = new GameplayStatModifier(id, new BigInteger(percentForBonusStat));
        string bonusStat = StatUtil.GetInvestmentBonusStatName(investment);
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(bonusStat, bonusStatModifier);
        
        // The cost percent goes through the same conversion as the bonus percent.
        float costPercent = GetOptionCostPercent();
        long percentForCostStat = (long)(costPercent * GameplayStat.GetMultiplierFactorForPercent());
        // Shares the id with the bonus modifier, but it sits on a different stat, so each removal
        // call clears only its own stat.
        GameplayStatModifier costStatModifier = new GameplayStatModifier(id, new BigInteger(percentForCostStat));
        string costStat = StatUtil.GetInvestmentCostStatName(investment);
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(costStat, costStatModifier);
    }

    public override void OnRemove()
    {
        string investment = GetOptionInvestment();

        // Both stat names are rebuilt from the option investment, so the option has to be the same
        // as at apply time or the original stats keep their multipliers.
        string bonusStat = StatUtil.GetInvestmentBonusStatName(investment);
        string costStat = StatUtil.GetInvestmentCostStatName(investment);
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(bonusStat, id);
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(costStat, id);
    }

    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        string investmentName = MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment);
        float optionBonusPercent = GetOptionBonusPercent();
        // The cost percent is negated for display, e.g. -20 shows as 20, while the bonus percent
        // is shown as configured.
        float optionCostPercent = -GetOptionCostPercent();

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investment", investmentName);
        args.Add("bonusPercent", optionBonusPercent.ToString("#,##0.##"));
        args.Add("costPercent", optionCostPercent.ToString("#,##0.##"));
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_investment_focus", args);
    }
}




/// <summary>
/// Adds an option BigInteger delta straight to a stat's base value instead of registering an
/// id-tagged modifier.
/// </summary>
public class ModifyGameplayStatBase : BaseEffect
{
    public override void OnApply()
    {
        string stat = GetOptionStat();
        BigInteger delta = GetOptionBigDelta();
        // The change goes into the base value with no id attached.
        MonoBehaviourSingleton<GameplayStatManager>.instance.ModifyGameplayStatBase(stat, delta);
    }

    public override void OnRemove()
    {
    }

    public override string GetLocalizedDescription()
    {
        string stat = GetOptionStat();
        BigInteger delta = GetOptionBigDelta();

        string deltaStr;
        // A percent stat shows the delta as a percentage of the game's default stat denominator
        // with "%" appended; any other stat shows an abbreviated number.
        if (DisplayAsPercent(stat))
        {
            float deltaFl = BigIntegerUtil.CalculatePercent(delta, GameManager.GetDefaultGameStatDenominator(), 2);
            deltaStr = deltaFl.ToString("#,##0.##") + "%";
        } else
        {
            deltaStr = BigIntegerUtil.Abbreviate(delta, 3, true);
        }

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("delta", deltaStr);
        // The key is suffixed with the stat name, so each stat needs its own text entry.
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_modify_gameplay_stat_base_" + stat, args);
    }

    /// <summary>
    /// Exactly one stat name is treated as a percent; every other stat uses the abbreviated form.
    /// </summary>
    private bool DisplayAsPercent(string stat)
    {
        return stat == "investment_bonus_from_prestige_percent";
    }
}




/// <summary>
/// Declares no members, so it has only the behavior inherited from BaseEffect.
/// </summary>
public class MultiplyAdInvestmentBonusEffect : BaseEffect
{
}




/// <summary>
/// Multiplies the bonus stat of every investment whose config matches the option alignments by one
/// percent, scaled by count.
/// </summary>
public class MultiplyAlignmentInvestmentBonus : BaseEffect
{
    public override void OnApply()
    {
        float percent = GetOptionPercent();
        // A count of 0 or less leaves the percent unscaled, e.g. 10 with count 3 gives 30, and
        // with count 0 stays 10.
        if (count > 0)
        {
            percent *= count;
        }
        long percentForStat = (long)(percent * GameplayStat.GetMultiplierFactorForPercent());
        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(percentForStat));

        List<string> alignments = GetOptionAlignments();
        // Targets are looked up from InvestmentManager at apply time; a null result applies
        // nothing.
        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(i.name);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        // Removal repeats the alignment lookup, so it reaches the investments that match at
        // removal time. Any investment that matched only at apply time keeps its multiplier.
        List<string> alignments = GetOptionAlignments();
        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(i.name);
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        float percent = GetOptionPercent();
        // Same count scaling as OnApply, so the text shows the applied percent.
        if (count > 0)
        {
            percent *= count;
        }
        
        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        // TargetsAllAlignments selects the "_all" text, which takes no alignment argument.
        if (TargetsAllAlignments())
        {
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_bonus_all", args);
        }
        else
        {
            args.Add("alignment", GetLocalizedAlignmentName());
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_bonus", args);
        }

        return line;
    }

}




/// <summary>
/// Attaches a BonusByInvestmentAmountModifier as a multiplier on the bonus stat of each investment
/// matching the option alignments. The modifier is keyed to the option investment and percent,
/// chunk size 1.
/// </summary>
public class MultiplyAlignmentInvestmentBonusByInvestmentAmount : BaseEffect
{
    public override void OnApply()
    {
        List<string> alignments = GetOptionAlignments();
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();

        // One modifier instance is shared by all matched bonus stats and tagged with the effect
        // id.
        BonusByInvestmentAmountModifier modifier = new BonusByInvestmentAmountModifier(id, investment, percent, 1, true);

        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(i.name);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }
    
    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();
        string investmentName = MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment);
        // The total is computed with the same investment, percent and chunk size as OnApply.
        float bonusBoost = BonusByInvestmentAmountModifier.GetBonusBoost(investment, percent, 1);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        // The all-alignments text omits the alignment name; both branches otherwise pass the same
        // arguments.
        if (TargetsAllAlignments())
        {
            args.Add("investment", investmentName);
            args.Add("percent", percent.ToString("#,##0.##"));
            args.Add("bonus", bonusBoost.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_bonus_by_investment_amount_all", args);
        }
        else
        {
            args.Add("alignment", GetLocalizedAlignmentName());
            args.Add("investment", investmentName);
            args.Add("percent", percent.ToString("#,##0.##"));
            args.Add("bonus", bonusBoost.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_bonus_by_investment_amount", args);
        }

        return line;
    }

}




/// <summary>
/// Same alignment targeting, with a BonusByStafferAmountModifier built from the option percent
/// alone.
/// </summary>
public class MultiplyAlignmentInvestmentBonusByStafferAmount : BaseEffect
{
    public override void OnApply()
    {
        List<string> alignments = GetOptionAlignments();
        float percent = GetOptionPercent();

        // Built once and shared by every matched bonus stat.
        BonusByStafferAmountModifier modifier = new BonusByStafferAmountModifier(id, percent);

        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                string stat = StatUtil.GetInvestmentBonusStatName(i.name);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }
    
    public override string GetLocalizedDescription()
    {
        float percent = GetOptionPercent();
        // The total comes from the modifier type's static helper using the same percent as
        // OnApply.
        float bonusBoost = BonusByStafferAmountModifier.GetBonusBoost(percent);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        if (TargetsAllAlignments())
        {
            args.Add("percent", percent.ToString("#,##0.##"));
            args.Add("bonus", bonusBoost.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_bonus_by_staffer_amount_all", args);
        }
        else
        {
            args.Add("alignment", GetLocalizedAlignmentName());
            args.Add("percent", percent.ToString("#,##0.##"));
            args.Add("bonus", bonusBoost.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_bonus_by_staffer_amount", args);
        }

        return line;
    }

}




/// <summary>
/// Multiplies the cost stat of every alignment-matched investment, scaled by a positive count as in
/// the bonus variant.
/// </summary>
public class MultiplyAlignmentInvestmentCost : BaseEffect
{
    public override void OnApply()
    {
        float percent = GetOptionPercent();
        if (count > 0)
        {
            percent *= count;
        }
        
        // Fixed-point conversion with truncation toward zero, as in the other multiplier effects.
        long percentForStat = (long)(percent * GameplayStat.GetMultiplierFactorForPercent());
        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(percentForStat));

        List<string> alignments = GetOptionAlignments();
        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                string stat = StatUtil.GetInvestmentCostStatName(i.name);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        // Removal resolves the matched investments again and deletes by id from their cost stats.
        List<string> alignments = GetOptionAlignments();
        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                string stat = StatUtil.GetInvestmentCostStatName(i.name);
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        // Negated before the count scaling, e.g. -5 with count 2 shows 10.
        float percent = -GetOptionPercent();
        if (count > 0)
        {
            percent *= count;
        }

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        if (TargetsAllAlignments())
        {
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_cost_all", args);
        }
        else
        {
            args.Add("alignment", GetLocalizedAlignmentName());
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_cost", args);
        }
        
        return line;
    }

}




/// <summary>
/// Adds an InvestmentManager time modifier for each alignment-matched investment. Unlike the cost
/// and bonus variants, count does not scale the percent.
/// </summary>
public class MultiplyAlignmentInvestmentTime : BaseEffect
{
    public override void OnApply()
    {
        float percent = GetOptionPercent();

        List<string> alignments = GetOptionAlignments();
        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                // The percent is passed as a plain float keyed by investment name and id, not
                // converted to the stat multiplier scale.
                MonoBehaviourSingleton<InvestmentManager>.instance.AddInvestmentTimeModifier(i.name, id, percent);
            }
        }
    }

    public override void OnRemove()
    {
        List<string> alignments = GetOptionAlignments();
        List<InvestmentItemConfig> investments = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment(alignments);
        if (investments != null)
        {
            foreach (var i in investments)
            {
                // Removal uses the same name-plus-id key for each investment matched at removal
                // time.
                MonoBehaviourSingleton<InvestmentManager>.instance.RemoveInvestmentTimeModifier(i.name, id);
            }
        }
    }

    public override string GetLocalizedDescription()
    {
        // Negated for display, e.g. -15 shows as 15.
        float percent = -GetOptionPercent();

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        if (TargetsAllAlignments())
        {
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_time_all", args);
        }
        else
        {
            args.Add("alignment", GetLocalizedAlignmentName());
            args.Add("percent", percent.ToString("#,##0.##"));
            line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_alignment_investment_time", args);
        }

        return line;
    }
}




/// <summary>
/// Multiplies one option-named gameplay stat by the option percent, converted to the fixed-point
/// multiplier scale.
/// </summary>
public class MultiplyGameplayStat : BaseEffect
{
    public override void OnApply()
    {
        string stat = GetOptionStat();
        float percent = GetOptionPercent();
        long multiPercent = (long)(percent * GameplayStat.GetMultiplierFactorForPercent());
        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(multiPercent));
        
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
    }

    public override void OnRemove()
    {
        string stat = GetOptionStat();
        // Deletes by id from the same option stat.
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
    }

    public override string GetLocalizedDescription()
    {
        string stat = GetOptionStat();
        // The absolute value is shown, so the direction of change must be worded by the
        // stat-specific text named by the suffixed key.
        float percent = Mathf.Abs(GetOptionPercent());
        
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("percent", percent.ToString("#,##0.##"));
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_gameplay_stat_" + stat, args);
    }

}




/// <summary>
/// Multiplies one option investment's bonus stat with a BonusByStafferAmountModifier built from the
/// option percent.
/// </summary>
public class MultiplyInvestmentBonusByStafferAmount : BaseEffect
{
    public override void OnApply()
    {
        string investment = GetOptionInvestment();
        float percent = GetOptionPercent();

        BonusByStafferAmountModifier modifier = new BonusByStafferAmountModifier(id, percent);
        string stat = StatUtil.GetInvestmentBonusStatName(investment);
        MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(stat, modifier);
    }

    public override void OnRemove()
    {
        // The stat name is rebuilt from the option investment, so it must match the one OnApply
        // used.
        string investment = GetOptionInvestment();
        string stat = StatUtil.GetInvestmentBonusStatName(investment);
        MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(stat, id);
    }

    public override string GetLocalizedDescription()
    {
        string investment = GetOptionInvestment();
        string investmentName = MonoBehaviourSingleton<InvestmentManager>.instance.GetLocalizedName(investment);
        float percent = GetOptionPercent();
        // The total comes from the modifier type's static helper with the same percent OnApply
        // used.
        float bonusBoost = BonusByStafferAmountModifier.GetBonusBoost(percent);

        string line;
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("investment", investmentName);
        args.Add("percent", percent.ToString("#,##0.##"));
        args.Add("bonus", bonusBoost.ToString("#,##0.##"));
        line = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_multiply_investment_bonus_by_staffer_amount", args);

        return line;
    }

}
