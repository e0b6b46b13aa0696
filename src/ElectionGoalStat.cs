/*
 * A stat whose base is electionGoalBase times electionGoalGrowth raised to the current candidate
 * level. The base is recomputed only when the level changes. Multipliers and additives then apply
 * as in GameplayStat.
 */
using UnityEngine;
using Alvedex;

public class ElectionGoalStat : GameplayStat
{
    private int m_cachedCandidateLevel = -1;

    public ElectionGoalStat(string statName) : base(statName, 0)
    {
    }

    protected override void ApplyBase()
    {
        // Comparing against the cached level avoids a big-integer power on every recalculation.
        // The starting value of -1 forces the first computation.
        int candidateLevel = CandidateManager.instance.GetCandidateLevel();
        if (candidateLevel != m_cachedCandidateLevel)
        {
            baseValue = CalculateElectionGoal(candidateLevel);
            m_cachedCandidateLevel = candidateLevel;
        }

        // Works on a copy of baseValue, as the base class does, before modifiers are applied.
        m_statValue = baseValue.Clone();
    }

    /// <summary>
    /// Example: with base 1000, growth 3 and level 2, the goal is 1000 × 9 = 9000. A null config
    /// returns 1, and a negative level is treated as 0.
    /// </summary>
    private BigInteger CalculateElectionGoal(int candidateLevel)
    {
        CandidatesConfig config = CandidateManager.instance.config;
        if (config == null)
        {
            Debug.LogError("config is null, can't calculate election goal.");
            return new BigInteger(1);
        }

        if (candidateLevel < 0)
        {
            Debug.LogError("given level of " + candidateLevel + " is less than zero. Defaulting to zero.");
            candidateLevel = 0;
        }

        BigInteger exponentMultiplier = MathBigInteger.Pow(config.electionGoalGrowth, candidateLevel);
        BigInteger electionGoal = config.electionGoalBase * exponentMultiplier;
        return electionGoal;
    }
}
