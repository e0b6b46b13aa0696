/*
 * Bonus based on the total number of owned investments, recomputed only when that total changes.
 */
using Alvedex;
using UnityEngine;

public class SpellDefault2Modifier : GameplayStatModifier
{
    int m_lastTotalInvestments;

    public SpellDefault2Modifier(string id) : base(id, null)
    {

    }

    protected override void CalculateModValue()
    {
        int allInvestment = MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentsAmount();
        if (allInvestment != m_lastTotalInvestments)
        {
            long bonusBoostPercent = (long)(GetInvestmentBonusBoost() * GameplayStat.GetMultiplierFactorForPercent());
            m_modValue = new BigInteger(bonusBoostPercent);
            m_lastTotalInvestments = allInvestment;
        }
    }

    public float GetInvestmentBonusBoost()
    {
        int allInvestment = MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentsAmount();
        // Raises a quarter of the total to the 0.95 power; 100 investments give 25^0.95, about
        // 21.3, before percent scaling.
        return Mathf.Pow(allInvestment * 0.25F, 0.95F);
    }
}
