/*
 * Per-second output produced by staffers. The value is the click bonus times the staffers stat,
 * followed by the usual multipliers and additives. ApplyStafferBonus multiplies that value by the
 * elapsed seconds and adds the result to Points.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class StafferBonusStat : GameplayStat
{
    public StafferBonusStat(string statName, BigInteger statBase) : base(statName, statBase)
    {

    }

    /// <summary>
    /// Returns null, not zero, when secondsToProcess is zero or negative, so callers can tell that
    /// nothing was produced. Example: 30 seconds at a value of 5 gives 150.
    /// </summary>
    public Alvedex.BigInteger CalculateStafferBonus(Alvedex.BigInteger secondsToProcess)
    {
        Alvedex.BigInteger bonus = null;

        if (secondsToProcess > 0)
        {
            bonus = secondsToProcess * statValue;
        }

        return bonus;
    }

    public Alvedex.BigInteger ApplyStafferBonus(Alvedex.BigInteger secondsToProcess, List<string> statSuffixes = null)
    {
        Alvedex.BigInteger bonus = CalculateStafferBonus(secondsToProcess);

        // A null bonus means no elapsed time, so Points is left untouched.
        if (bonus != null)
        {
            MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", bonus, statSuffixes);
        }
        return bonus;
    }

    protected override void ApplyBase()
    {
        Alvedex.BigInteger staffers = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStatValue("staffers");
        // A staffer count of zero or below gives a value of 0 instead of scaling the click bonus.
        if (staffers > 0)
        {
            m_statValue = MonoBehaviourSingleton<GameplayStatManager>.instance.GetClickBonus() * staffers;
        }
        else
        {
            m_statValue = new Alvedex.BigInteger(0);
        }
    }
}
