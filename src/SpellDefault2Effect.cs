/*
 * A spell effect that boosts the bonus stat of every investment while it is active. OnApply builds
 * one modifier tagged with the effect's id and adds it as a multiplier to each investment's bonus
 * stat, taking the names from the investment manager. OnRemove walks the same names, removes the
 * multipliers carrying that id, and calls the base removal last. The id is what pairs removal with
 * application.
 */
using System.Collections.Generic;
using Alvedex;

public class SpellDefault2Effect : BaseEffect
{
    public SpellDefault2Effect()
    {
    }

    public override void OnApply()
    {
        base.OnApply();

        SpellDefault2Modifier modifier = new SpellDefault2Modifier(id);
        // A null list leaves the effect with no multipliers and raises no error.
        List<string> allInvestmentNames = MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentNames();

        if (allInvestmentNames != null)
        {
            foreach (string investmentName in allInvestmentNames)
            {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                MonoBehaviourSingleton<GameplayStatManager>.instance.AddGameplayStatMultiplier(statName, modifier);
            }
        }
    }

    public override void OnRemove()
    {
        List<string> allInvestmentNames = MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentNames();

        if (allInvestmentNames != null)
        {
            foreach (string investmentName in allInvestmentNames)
            {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                // Removal goes by id rather than by modifier instance, so it works even though
                // this object keeps no reference to the modifier added in OnApply.
                MonoBehaviourSingleton<GameplayStatManager>.instance.RemoveGameplayStatMultipliersWithId(statName, id);
            }
        }

        base.OnRemove();
    }

    public override string GetLocalizedDescription()
    {
        // A fresh modifier with the same id is built only to read the boost for display.
        SpellDefault2Modifier modifier = new SpellDefault2Modifier(id);
        float value = modifier.GetInvestmentBonusBoost();
        int duration = MonoBehaviourSingleton<SpellManager>.instance.GetSpellDuration("default_2");
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        // "#,##0.##" groups thousands and keeps at most two decimals, so in an English-style
        // culture 1234.5 shows as "1,234.5" and 2 shows as "2".
        parameters.Add("bonus", value.ToString("#,##0.##"));
        parameters.Add("duration", duration.ToString());

        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_spell_default_2", parameters);
    }
}
