/*
 * Adds a flat bonus, scaled by endorsement level, to the additive part of the stat named in the
 * stat option, and describes it with per-level and total values.
 */
using UnityEngine;
using System.Collections.Generic;
using Alvedex;

public class EndorsementAddGameplayStat : EndorsementEffect {
    public override void OnApply() {
        string statName = GetOptionStat();
        // The bonus is the per-level amount times currLevel, truncated, so 2.5 at level 3 gives 7.
        long bonus = (long)(GetOptionBonus() * currLevel);

        GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(bonus));
        GameplayStatManager.instance.AddGameplayStatAdditive(statName, modifier);
    }

    public override void OnRemove() {
        string statName = GetOptionStat();
        GameplayStatManager.instance.RemoveGameplayStatAdditiveWithId(statName, id);
    }

    public override string GetLocalizedDescription() {
        string stat = GetOptionStat();

        // The description shows the absolute value, so a negative bonus reads as positive, and the
        // stat name selects the text key.
        float perLevelBonus = Mathf.Abs(GetOptionBonus());
        float totalBonus = perLevelBonus * currLevel;

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("perLevelBonus", perLevelBonus.ToString("#,##0.##"));
        data.Add("totalBonus", totalBonus.ToString("#,##0.##"));

        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText("effect_desc_endorsement_add_gameplay_stat_" + stat, data);
    }
}
