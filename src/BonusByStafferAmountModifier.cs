/*
 * Grants a bonus for each staffer, counted from the staffers gameplay stat, and recomputes it only
 * when that count changes.
 */
using Alvedex;

public class BonusByStafferAmountModifier : GameplayStatModifier
{
    float m_perStafferBonus;
    int m_lastStafferAmount;

    public BonusByStafferAmountModifier(string id, float perStafferBonus) : base(id, null)
    {
        m_perStafferBonus = perStafferBonus;
    }

    protected override void CalculateModValue()
    {
        // The count is narrowed to int before it is compared with the cached one; this method and
        // GetBonusBoost each read the stat separately.
        int stafferAmount = BigInteger.ToInt32(MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue("staffers"));
        if (stafferAmount != m_lastStafferAmount)
        {
            long bonusBoostPercent = (long)(GetBonusBoost(m_perStafferBonus) * GameplayStat.GetMultiplierFactorForPercent());
            m_modValue = new BigInteger(bonusBoostPercent);
            m_lastStafferAmount = stafferAmount;
        }
    }

    public static float GetBonusBoost(float perStafferBonus)
    {
        int stafferAmount = BigInteger.ToInt32(MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue("staffers"));
        return perStafferBonus * stafferAmount;
    }
}
