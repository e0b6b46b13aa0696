/*
 * One endless coroutine drives both actions. StartBot launches it at most once. Each tapInterval
 * wait is also counted against the buy timer. The buy step picks from the investment manager's
 * unlocked configs and checks the resource manager before buying one unit.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

/// <summary>
/// Debug auto-player, started by GameManager when a scene object named "MrBot" holds it. Once the
/// game is ready it taps the candidate every tapInterval seconds and buys the cheapest unlocked
/// investment every buyInterval seconds, when the points cover it.
/// </summary>
public class MrBot : MonoBehaviour
{
    [SerializeField] private float tapInterval = 0.2f;
    [SerializeField] private float buyInterval = 2f;

    /// <summary>
    /// Null until the first StartBot; kept so that later calls do not start a second loop.
    /// </summary>
    private Coroutine m_botCoroutine;

    public void StartBot()
    {
        if (m_botCoroutine == null)
        {
            m_botCoroutine = StartCoroutine(RunBot());
        }
    }

    private IEnumerator RunBot()
    {
        float timeToBuy = buyInterval;
        while (true)
        {
            yield return new WaitForSeconds(tapInterval);
            if (GameManager.IsReady())
            {
                if (CandidateDialog.instance != null)
                {
                    CandidateDialog.instance.OnCandidatePress();
                }

                // The buy timer only runs down on ticks where the game is ready. With the defaults
                // of 0.2 and 2, a buy comes about every tenth ready tick.
                timeToBuy -= tapInterval;
                if (timeToBuy <= 0f)
                {
                    timeToBuy = buyInterval;
                    BuyCheapestInvestment();
                }
            }
        }
    }

    private void BuyCheapestInvestment()
    {
        InvestmentManager investmentManager = MonoBehaviourSingleton<InvestmentManager>.instance;
        string cheapestName = null;
        BigInteger cheapestCost = null;
        foreach (InvestmentItemConfig investmentConfig in investmentManager.GetUnlockedInvestmentConfigs())
        {
            if (investmentManager.GetInvestmentAmount(investmentConfig.name) < investmentManager.maxInvestmentAmount)
            {
                BigInteger cost = investmentManager.GetInvestmentPurchaseCost(investmentConfig.name, 1);
                // The null check lets the first eligible investment set the minimum. Because the
                // comparison is strict, the earlier config wins on equal costs.
                if (cheapestCost == null || cost < cheapestCost)
                {
                    cheapestName = investmentConfig.name;
                    cheapestCost = cost;
                }
            }
        }

        // When every unlocked investment is at its cap, cheapestName stays null and nothing is
        // bought.
        if (cheapestName != null && MonoBehaviourSingleton<ResourceManager>.instance.HasResourceAmount("Points", cheapestCost))
        {
            investmentManager.PurchaseInvestment(cheapestName, 1);
        }
    }
}
