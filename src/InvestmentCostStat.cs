/*
 * Purchase cost for one investment item. The nth unit costs the base times
 * investmentCostMultiplier to the power n − 1, then multipliers and additives. Tier costs are
 * cached by unit number, and purchase totals by owned amount and purchase count. Any change to the
 * base or the modifiers clears both caches, while a purchase clears only the totals.
 * GetMaxPurchasableAmount counts how many more units the Points resource covers, and reuses its
 * last count while Points stays within the range where that count holds.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class InvestmentCostStat : GameplayStat
{
    /// <summary>
    /// Below this unit number the coefficient is a float power; from this number on, the BigInteger
    /// coefficient comes from InvestmentManager. The check uses the new unit number, while the
    /// exponent is one less.
    /// </summary>
    private const int MAX_FLOATING_POINT_COEFFICIENT_CALCULATION = 100;

    public InvestmentCostStat(InvestmentItemConfig config, string statName, BigInteger statBase) : base(statName, statBase)
    {
        this.config = config;
        cachedPurchaseCosts = new Dictionary<string, BigInteger>();
        cachedTierCosts = new Dictionary<string, BigInteger>();
    }

    public InvestmentItemConfig config { get; private set; }

    public Dictionary<string, BigInteger> cachedPurchaseCosts { get; private set; }

    public Dictionary<string, BigInteger> cachedTierCosts { get; private set; }

    /// <summary>
    /// The cached affordable count, plus the total cost of buying one unit more than that. Together
    /// they bound the Points range in which the count stays valid.
    /// </summary>
    private int m_maxPurchasableAmount;
    private BigInteger m_nextMaxPurchasableCost = new BigInteger(0);

    public int GetMaxPurchasableAmount()
    {
        BigInteger totalDebt = ResourceManager.instance.GetResource("Points");
        // The count stays valid while Points is at least the cost of that many units and below the
        // cost of one more. Outside that range it is recounted. The initial bound of 0 forces a
        // recount on the first call.
        BigInteger maxPurchasableCost = GetPurchaseCost(m_maxPurchasableAmount);

        //Calculate only if necessary. We cache these values until we know they're invalid 
        if (totalDebt < maxPurchasableCost || totalDebt >= m_nextMaxPurchasableCost)
        {
            m_maxPurchasableAmount = 0;
            int amountOwned = InvestmentManager.instance.GetInvestmentAmount(config.name);
            BigInteger investmentCost = new BigInteger();

            // Loop through and increment the total investment until we can't afford any more.
            while (true)
            {
                // Example: owning 3, with tier costs 10, 12 and 14 for units 4–6 and 30 Points
                // available, the running sums 10 and 22 fit but 36 does not. The result is 2, and
                // 36 becomes the next bound.
                amountOwned++;
                investmentCost += CalculateInvestmentTierCost(amountOwned);
                if (investmentCost > totalDebt)
                {
                    break;
                }

                m_maxPurchasableAmount += 1;
            }

            m_nextMaxPurchasableCost = investmentCost;
        }

        return m_maxPurchasableAmount;
    }

    /// <summary>
    /// Clear cache dictionaries
    /// </summary>
    public void OnInvestmentPurchased() {
        // Tier costs are kept because they depend only on the unit number, the base and the
        // modifiers. Resetting the bound makes the next GetMaxPurchasableAmount call recount.
        cachedPurchaseCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    /// <summary>
    /// Sums the tier costs of units amountOwned + 1 through amountOwned + amountToPurchase; for
    /// example, owning 3 and buying 2 sums tiers 4 and 5. A count of zero or less returns 0 and is
    /// not cached.
    /// </summary>
    public BigInteger GetPurchaseCost(int amountToPurchase)
    {
        if (amountToPurchase <= 0)
        {
            return new BigInteger(0);
        }

        int amountOwned = InvestmentManager.instance.GetInvestmentAmount(config.name);

        // The key includes the current owned amount, so a total cached before a purchase is not
        // reused for the new owned amount.
        string purchaseCostCacheLookupKey = "purchase_cost_" + amountOwned + "_" + amountToPurchase;
        if (cachedPurchaseCosts.ContainsKey(purchaseCostCacheLookupKey))
        {
            return cachedPurchaseCosts[purchaseCostCacheLookupKey];
        }

        BigInteger totalCost = new BigInteger();
        int investmentCount = amountOwned + amountToPurchase;
        for (int ii = amountOwned + 1; ii <= investmentCount; ii++)
        {
            totalCost += CalculateInvestmentTierCost(ii);
        }

        cachedPurchaseCosts.Add(purchaseCostCacheLookupKey, totalCost);
        return totalCost;
    }

    public override void ModifyBase(int delta)
    {
        // Every cached tier cost includes the base and the modifiers, so all the override methods
        // clear both caches and the bound after the base change.
        base.ModifyBase(delta);
        cachedPurchaseCosts.Clear();
        cachedTierCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    public override void ModifyBase(BigInteger delta)
    {
        base.ModifyBase(delta);
        cachedPurchaseCosts.Clear();
        cachedTierCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    public override void AddMultiplier(GameplayStatModifier multiplier)
    {
        base.AddMultiplier(multiplier);
        cachedPurchaseCosts.Clear();
        cachedTierCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    public override void RemoveMultipliersWithId(string id)
    {
        base.RemoveMultipliersWithId(id);
        cachedPurchaseCosts.Clear();
        cachedTierCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    public override void AddAdditive(GameplayStatModifier additive)
    {
        base.AddAdditive(additive);
        cachedPurchaseCosts.Clear();
        cachedTierCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    public override void RemoveAdditivesWithId(string id)
    {
        base.RemoveAdditivesWithId(id);
        cachedPurchaseCosts.Clear();
        cachedTierCosts.Clear();
        m_nextMaxPurchasableCost = new BigInteger(0);
    }

    /// <summary>
    /// price for the next box (every box costs a little more than the last)
    /// </summary>
    /// <param name="newAmountOwned">The new amount the user will have after purchase.</param>
    /// <returns>cost - Big Integer Cost</returns>
    private BigInteger CalculateInvestmentTierCost(int newAmountOwned)
    {
        // Tier costs are cached per unit number until the base or the modifiers change.
        string tierCostCacheLookupKey = "tier_cost_" + newAmountOwned;
        if (cachedTierCosts.ContainsKey(tierCostCacheLookupKey))
        {
            return cachedTierCosts[tierCostCacheLookupKey];
        }

        BigInteger originalCost = baseValue.Clone();
        BigInteger costAfterCompound = originalCost;

        // The first unit costs the base with only modifiers applied. Example: a base of 100 and a
        // multiplier of 1.07 make unit 3 cost about 100 × 1.07² ≈ 114.
        if (newAmountOwned > 1)
        {
            int costTier = newAmountOwned - 1;

            if (newAmountOwned < MAX_FLOATING_POINT_COEFFICIENT_CALCULATION)
            {
                //simply float power for small numbers
                float coefficient = Mathf.Pow(InvestmentManager.instance.investmentCostMultiplier, costTier);
                // A float power is used only for small exponents, since float range and precision
                // run out as the exponent grows.
                costAfterCompound = BigInteger.Multiply(originalCost, coefficient);
            }
            else
            {
                //BigInteger power for larger, more robust numbers
                BigInteger coefficient = InvestmentManager.instance.GetCostCoefficient(costTier);
                costAfterCompound = BigInteger.Multiply(originalCost, coefficient);
            }
        }

        // Applies the same modifier order as GameplayStat, but to this tier's cost directly; the
        // stat's own statValue is not used here.
        if (!costAfterCompound.IsZero && multipliers.Count > 0)
        {
            foreach (GameplayStatModifier multiplier in multipliers)
            {
                costAfterCompound += (costAfterCompound * multiplier.modValue) / GameManager.GetDefaultGameStatDenominator();
            }
        }

        if (additives.Count > 0)
        {
            foreach (GameplayStatModifier additive in additives)
            {
                costAfterCompound += additive.modValue;
            }
        }

        cachedTierCosts.Add(tierCostCacheLookupKey, costAfterCompound);
        return costAfterCompound;
    }
}
