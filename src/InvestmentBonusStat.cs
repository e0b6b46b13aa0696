/*
 * Production stat for one investment item. Its value is the output of one tick: base times amount
 * owned, then multipliers, a rank bonus, a prestige bonus and additives. CalculateInvestmentBonus
 * and ApplyInvestmentBonus turn elapsed time into whole ticks of the item's production interval.
 * The Apply version also pays the result into Points and removes the consumed time from the item's
 * stored production time, so the remainder carries into later calls. perSecStatValue rescales the
 * per-tick value to a per-second rate, cached per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class InvestmentBonusStat : GameplayStat
{
    private BigInteger m_perSecStatValue;

    /// <summary>
    /// No payout happens until the accumulated time reaches this threshold, even when the interval
    /// is shorter. Time keeps accumulating meanwhile, so with a 0.1 interval the ticks are paid out
    /// in batches of two or more instead of being lost.
    /// </summary>
    public const float MIN_TICK_THRESHOLD = 0.2f;

    /// <summary>
    /// How much to bloat the production by. This lets us increase the "production" amount without
    /// changing the actual production amount.
    /// 
    /// Ex: Suppose we want Production to be 0.5/sec.  
    /// With a bloat factor of 10000, this gives us 5000/sec for the same production.
    /// </summary>
    private const long PRODUCTION_BLOAT_FACTOR = 10000L;

    public InvestmentBonusStat(InvestmentItemConfig config, string statName, BigInteger baseValue) : base(statName, baseValue)
    {
        this.config = config;
    }

    public InvestmentItemConfig config { get; private set; }

    protected override void ApplyBase()
    {
        int amountOwned = InvestmentManager.instance.GetInvestmentAmount(config.name);
        // If nothing is owned, the value is zero.
        m_statValue = baseValue * amountOwned;
    }

    /// <summary>
    /// A read-only preview of ApplyInvestmentBonus: it runs the same tick math on the stored time
    /// plus deltaTime, but stores nothing and pays nothing. It returns null, not zero, when nothing
    /// is owned or no tick has been reached.
    /// </summary>
    public Alvedex.BigInteger CalculateInvestmentBonus(float deltaTime)
    {
        Alvedex.BigInteger bonus = null;

        int amountOwned = InvestmentManager.instance.GetInvestmentAmount(config.name);
        if (amountOwned > 0)
        {
            float prodTime = InvestmentManager.instance.GetInvestmentProductionTime(config.name);
            float newProdTime = prodTime + deltaTime;

            float investmentTimeInterval = InvestmentManager.instance.GetProductionInterval(config);
            if ((newProdTime >= investmentTimeInterval) && (newProdTime >= MIN_TICK_THRESHOLD))
            {
                // Example: an interval of 1.5 with 4.0 seconds accumulated gives floor(2.67) = 2
                // ticks.
                long tickCount = (long)Mathf.Floor(newProdTime / investmentTimeInterval);

                Alvedex.BigInteger bloatedTickCount = new BigInteger(tickCount * PRODUCTION_BLOAT_FACTOR);

                // Because tickCount is whole, multiplying by tickCount × bloat and dividing by
                // bloat yields exactly statValue × tickCount.
                bonus = (statValue * bloatedTickCount) / PRODUCTION_BLOAT_FACTOR;
            }
        }

        return bonus;
    }

    public Alvedex.BigInteger ApplyInvestmentBonus(float deltaTime, List<string> statSuffixes = null)
    {
        Alvedex.BigInteger bonus = null;

        int amountOwned = InvestmentManager.instance.GetInvestmentAmount(config.name);
        if (amountOwned > 0)
        {
            // Adds deltaTime to the item's stored production time first, and uses the returned
            // value as the accumulated time.
            float prodTime = InvestmentManager.instance.ModifyInvestmentProductionTime(config.name, deltaTime);

            float investmentTimeInterval = InvestmentManager.instance.GetProductionInterval(config);
            if ((prodTime >= investmentTimeInterval) && (prodTime >= MIN_TICK_THRESHOLD))
            {
                long tickCount = (long)Mathf.Floor(prodTime / investmentTimeInterval);

                Alvedex.BigInteger bloatedTickCount = new BigInteger(tickCount * PRODUCTION_BLOAT_FACTOR);

                bonus = (statValue * bloatedTickCount) / PRODUCTION_BLOAT_FACTOR;

                MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Points", bonus, statSuffixes);
                
                // Only the time spent on whole ticks is removed. With a 1.5 interval and 4.0
                // accumulated, 3.0 is subtracted and 1.0 stays for the next call.
                float prodTimeChange = tickCount * investmentTimeInterval;
                InvestmentManager.instance.ModifyInvestmentProductionTime(config.name, -prodTimeChange);
            }
        }

        return bonus;
    }

    private int m_lastFramePerSecCalculation = -1;
    
    public Alvedex.BigInteger perSecStatValue
    {
        get
        {
            if (m_lastFramePerSecCalculation != Time.frameCount)
            {
                // The bloat factor keeps a fractional rate through the integer math. Example: a
                // 3-second interval gives 0.333 ticks/s, which becomes 3333 bloated, so a per-tick
                // value of 100 becomes 100 × 3333 / 10000 = 33. A 0.25-second interval gives ×4.
                float ticksPerSecond = 1f / InvestmentManager.instance.GetProductionInterval(config);
                Alvedex.BigInteger bloatedTicksPerSecond = new BigInteger((long)(ticksPerSecond * PRODUCTION_BLOAT_FACTOR));
                m_perSecStatValue = (statValue * bloatedTicksPerSecond) / PRODUCTION_BLOAT_FACTOR;
                m_lastFramePerSecCalculation = Time.frameCount;
            }
            return m_perSecStatValue;
        }
    }

    protected override void CalculateStatValue()
    {
        ApplyBase();
        ApplyMultipliers();

        // The rank and prestige bonuses are applied after the multipliers and before the
        // additives, and each compounds on the value so far.
        BigInteger rankBonusPercent = GetBonusPercentFromRank();
        m_statValue += (m_statValue * rankBonusPercent) / GameManager.GetDefaultGameStatDenominator();

        BigInteger prestige = ResourceManager.instance.GetResource("Prestige");
        // The prestige bonus is the per-prestige percent stat multiplied by the Prestige resource,
        // in denominator units.
        BigInteger prestigeBonusPercent = GameplayStatManager.instance.GetGameplayStatValue("investment_bonus_from_prestige_percent") * prestige;
        m_statValue += (m_statValue * prestigeBonusPercent) / GameManager.GetDefaultGameStatDenominator();

        ApplyAdditives();
    }

    /// <summary>
    /// Walks the ranks in list order and multiplies together (100 + bonusPercent) / 100 for each
    /// rank whose required amount is reached. It stops at the first rank not reached, then returns
    /// the combined percent above 100 in modifier units. Example: ranks of 50% at 25 owned and 100%
    /// at 50 owned, with 60 owned, give 150, then 150 × 200 / 100 = 300, which becomes 200% times
    /// the percent factor. If no rank is reached, it returns 0. The early break relies on the ranks
    /// being listed by ascending required amount.
    /// </summary>
    private BigInteger GetBonusPercentFromRank()
    {
        BigInteger rankMultiplier = new BigInteger(0);
        if (config.ranks != null)
        {
            double bonusPercentMultiplier = 0;
            int amountOwned = InvestmentManager.instance.GetInvestmentAmount(config.name);

            for (int ii = 0; ii < config.ranks.Count; ii++)
            {
                InvestmentRankConfig rank = config.ranks[ii];
                if (amountOwned >= rank.requiredAmount)
                {
                    if (bonusPercentMultiplier == 0)
                    {
                        bonusPercentMultiplier = rank.bonusPercent + 100;
                    }
                    else
                    {
                        bonusPercentMultiplier *= rank.bonusPercent + 100;
                        bonusPercentMultiplier /= 100;
                    }
                }
                else
                {
                    // we're looking at ranks in ascending order, so if we fail we won't have to check any more
                    break;
                }
            }

            if (bonusPercentMultiplier != 0)
            {
                bonusPercentMultiplier -= 100;
                long percentWithMultiplier = (long)(bonusPercentMultiplier * GetMultiplierFactorForPercent());
                rankMultiplier = new BigInteger(percentWithMultiplier);
            }
        }

        return rankMultiplier;
    }
}
