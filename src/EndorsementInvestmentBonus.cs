/*
 * Grants a percent multiplier, scaled by endorsement level, on the bonus stat of each investment
 * in the investments option, and removes it by id. It builds a description that leaves out
 * per-level wording when the maximum level is 1.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using Alvedex;

public class EndorsementInvestmentBonus : EndorsementEffect {
    public override void OnApply() {
        // Per-level percent times level, so 5 percent at level 4 gives 20 percent. The result is
        // then scaled to the integer modifier form, with any fraction truncated.
        float percent = (GetOptionPercent() * currLevel);

        long bonus = (long)(percent * GameplayStat.GetMultiplierFactorForPercent());

        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(bonus));

        List<string> investmentNames = GetOptionInvestments();
        // When the investments option is missing, applying does nothing, and removal later also
        // has nothing to clear.
        if (investmentNames != null) {
            foreach (string investmentName in investmentNames) {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                GameplayStatManager.instance.AddGameplayStatMultiplier(statName, modifier);
            }
        }
    }

    public override void OnRemove() {
        List<string> investments = GetOptionInvestments();
        if (investments != null) {
            foreach (string investmentName in investments) {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                GameplayStatManager.instance.RemoveGameplayStatMultipliersWithId(statName, id);
            }
        }
    }

    public override string GetLocalizedDescription() {
        float perLevelPercent = GetOptionPercent();
        float totalPercent = perLevelPercent * currLevel;

        string desc;
        Dictionary<string, string> data = new Dictionary<string, string>();
        // A single-level endorsement shows only the per-level percent. Otherwise the text gives
        // both the per-level and the total percent, for example 5 and 20 at level 4.
        if (maxLevel == 1) {
            data.Add("investments", GetLocalizedInvestmentNames());
            data.Add("percent", perLevelPercent.ToString("#,##0.##"));
            desc = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_bonus", data);
        } else {
            data.Add("investments", GetLocalizedInvestmentNames());
            data.Add("perLevelPercent", perLevelPercent.ToString("#,##0.##"));
            data.Add("totalPercent", totalPercent.ToString("#,##0.##"));
            desc = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_investment_bonus_per_level", data);
        }

        return desc;
    }
}
