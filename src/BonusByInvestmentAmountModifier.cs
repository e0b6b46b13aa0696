/*
 * Grants a flat bonus for each full chunk of owned investments, counting either one named
 * investment or all of them when no name is given. The bonus is kept until the counted amount
 * changes.
 */
using Alvedex;

public class BonusByInvestmentAmountModifier : GameplayStatModifier
{
    float m_chunkBonus;
    int m_lastInvestmentAmount;
    string m_investmentName = string.Empty;
    int m_chunkSize = 1;
    bool m_isMultiplier = true;

    public BonusByInvestmentAmountModifier(string id, string investmentName, float chunkBonus, int chunkSize = 1, bool isMultiplier = true) : base(id, null)
    {
        m_investmentName = investmentName;
        m_chunkBonus = chunkBonus;
        m_chunkSize = chunkSize;
        m_isMultiplier = isMultiplier;
    }

    protected override void CalculateModValue()
    {
        int investmentAmount = GetInvestmentAmountToUse(m_investmentName);
        // The last amount starts at 0, so while nothing is owned no value is computed and the base
        // getter reports zero.
        if (investmentAmount != m_lastInvestmentAmount)
        {
            float bonusBoostPercent = GetBonusBoost(m_investmentName, m_chunkBonus, m_chunkSize);
            // Non-multiplier bonuses are stored as the raw product, without the percent scaling.
            if(m_isMultiplier)
            {
                bonusBoostPercent *= GameplayStat.GetMultiplierFactorForPercent();
            }
            m_modValue = new BigInteger((long)bonusBoostPercent);
            m_lastInvestmentAmount = investmentAmount;
        }
    }

    private static int GetInvestmentAmountToUse(string investmentName)
    {
        if (string.IsNullOrEmpty(investmentName))
        {
            return MonoBehaviourSingleton<InvestmentManager>.instance.GetAllInvestmentsAmount();
        }
        return MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentAmount(investmentName);
    }

    public static float GetBonusBoost(string investmentName, float chunkBonus, int chunkSize = 1)
    {
        int investmentAmount = GetInvestmentAmountToUse(investmentName);
        // Integer division drops partial chunks: 25 investments with a chunk size of 10 and a
        // chunk bonus of 5 give 2 chunks and a bonus of 10.
        int investmentAmountToChunks = investmentAmount/chunkSize;
        return chunkBonus*investmentAmountToChunks;
    }
}
