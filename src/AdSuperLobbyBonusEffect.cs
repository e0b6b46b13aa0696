/*
 * Adds a percent multiplier to the bonus stat of one investment, which the ad manager picks when
 * the effect is applied, and removes it by id later.
 */
using Alvedex;

public class AdSuperLobbyBonusEffect : BaseEffect {
    /// <summary>
    /// Holds the target from OnApply so that OnRemove clears that same stat; it stays null or empty
    /// when no target was found, and then removal does nothing.
    /// </summary>
    private string m_targetInvestment;

    public override void OnApply() {
        base.OnApply();

        m_targetInvestment = AdManager.instance.GetAdHocSuperLobbyBonusTarget();

        if (!string.IsNullOrEmpty(m_targetInvestment)) {
            float percent = GetOptionPercent();

            long bonus = (long)(percent * GameplayStat.GetMultiplierFactorForPercent());

            GameplayStatModifier modifier = new GameplayStatModifier(id, new BigInteger(bonus));
            string statName = StatUtil.GetInvestmentBonusStatName(m_targetInvestment);
            GameplayStatManager.instance.AddGameplayStatMultiplier(statName, modifier);

        } else {
            UnityEngine.Debug.LogWarning("Unable to apply super lobby bonus effect, target investment is null.");
        }
    }

    public override void OnRemove() {
        if (!string.IsNullOrEmpty(m_targetInvestment)) {
            string statName = StatUtil.GetInvestmentBonusStatName(m_targetInvestment);
            GameplayStatManager.instance.RemoveGameplayStatMultipliersWithId(statName, id);
        }

        base.OnRemove();
    }
}
