/*
 * Grants a percent multiplier on the bonus stat of every investment, boosted by any active
 * MultiplyAdInvestmentBonusEffect effects, and strips it again by this effect's id.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class AdInvestmentBonusEffect : BaseEffect {

    public override void OnApply() {
        base.OnApply();

        float totalMultipliers = 1f;

        List<BaseEffect> effects = EffectManager.instance.GetEffectsByType("MultiplyAdInvestmentBonusEffect");
        if (effects != null) {
            foreach (BaseEffect effect in effects) {
                // Each boosting effect adds its percent as a fraction, so two at 50 give 1 + 0.5 +
                // 0.5 = 2, and a base percent of 20 becomes 40.
                totalMultipliers += (effect.GetOptionPercent() / 100);
            }
        }

        float totalPercent = GetOptionPercent();
        if (totalMultipliers > 1f) {
            totalPercent *= totalMultipliers;
        }

        // Scales the percent into the integer form that stat modifiers use, and the cast drops any
        // fraction.
        long bonus = (long)(totalPercent * GameplayStat.GetMultiplierFactorForPercent());

        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(bonus));
        List<string> investments = InvestmentManager.instance.GetAllInvestmentNames();
        if (investments != null) {
            foreach (string investmentName in investments) {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                GameplayStatManager.instance.AddGameplayStatMultiplier(statName, modifier);
            }
        }
    }

    public override void OnRemove() {
        List<string> investments = InvestmentManager.instance.GetAllInvestmentNames();
        if (investments != null) {
            foreach (string investmentName in investments) {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                // Removal matches by id, so it needs no recomputation of the boosted value, and it
                // covers the investments listed at removal time.
                GameplayStatManager.instance.RemoveGameplayStatMultipliersWithId(statName, id);
            }
        }

        base.OnRemove();
    }
}
