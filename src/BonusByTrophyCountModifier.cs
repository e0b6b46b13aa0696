/*
 * Grants a bonus for each trophy currently held, as reported by TrophyManager, and recalculates
 * only when the trophy count differs from the last one used.
 */
using Alvedex;

public class BonusByTrophyCountModifier : GameplayStatModifier
{
    float m_perTrophyBonus;
    int m_lastTrophyCount;

    public BonusByTrophyCountModifier(string id, float perTrophyBonus) : base(id, null)
    {
        m_perTrophyBonus = perTrophyBonus;
    }

    protected override void CalculateModValue()
    {
        int trophyCount = MonoBehaviourSingleton<TrophyManager>.instance.currTrophies;
        if (trophyCount != m_lastTrophyCount)
        {
            // A per-trophy bonus of 2 with 5 trophies gives 10 before the percent scaling.
            long bonusBoostPercent = (long)(GetBonusBoost(m_perTrophyBonus) * GameplayStat.GetMultiplierFactorForPercent());
            m_modValue = new BigInteger(bonusBoostPercent);
            m_lastTrophyCount = trophyCount;
        }
    }

    public static float GetBonusBoost(float perTrophyBonus)
    {
        int trophyCount = MonoBehaviourSingleton<TrophyManager>.instance.currTrophies;
        return perTrophyBonus * trophyCount;
    }
}
