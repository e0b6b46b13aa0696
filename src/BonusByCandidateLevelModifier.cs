/*
 * Turns the candidate's level into a compounding percent bonus and keeps that value until the
 * level changes.
 */
using Alvedex;

public class BonusByCandidateLevelModifier : GameplayStatModifier
{
    long m_perLevelBonus;
    int m_lastLevelUpdate;

    public BonusByCandidateLevelModifier(string id, long perLevelBonus) : base(id, null)
    {
        m_perLevelBonus = perLevelBonus;
        m_lastLevelUpdate = 0;
    }


    protected override void CalculateModValue()
    {
        int candidateLevel = MonoBehaviourSingleton<CandidateManager>.instance.GetCandidateLevel();
        // Recomputes only when the level changes; since the cache starts at 0, level 0 leaves the
        // value unset and the base getter reports zero.
        if (m_lastLevelUpdate != candidateLevel)
        {
            float totalBonusPercent = 0;
            float percentBonusPerLevelPowerRaise = 100 + m_perLevelBonus;
            // Compounds (100 + bonus)% once for each level above 1 and then strips the base 100;
            // with a bonus of 10 at level 3 that is 110, then 121, giving 21 before scaling. At
            // level 1 or below it gives 0.
            for (int counter = 1; counter < candidateLevel; ++counter)
            {
                if (UnityEngine.Mathf.Approximately(totalBonusPercent, 0))
                {
                    totalBonusPercent = percentBonusPerLevelPowerRaise;
                }
                else
                {
                    totalBonusPercent *= percentBonusPerLevelPowerRaise;
                    totalBonusPercent /= 100f;
                }
            }
            totalBonusPercent = UnityEngine.Mathf.Max(0, totalBonusPercent - 100f);
            long totalBonusPercentLong = (long)(totalBonusPercent * GameplayStat.GetMultiplierFactorForPercent());
            m_modValue = new BigInteger(totalBonusPercentLong);
            m_lastLevelUpdate = candidateLevel;
        }
    }
}
