/*
 * Evaluates objective definitions, given as parsed dictionaries, into a pair of have and required
 * amounts. EvaluateObjective dispatches on the type parsed by DictParserUtil to one evaluator per
 * supported type. Each evaluator reads current progress from the relevant manager and the target
 * from the definition. ObjectiveResult stores zero when assigned null, so both amounts read back
 * non-null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Alvedex
{
	public class ObjectiveResult
	{
		private BigInteger m_haveAmount;
		private BigInteger m_requiredAmount;

		public BigInteger haveAmount { 
			get
			{
				return m_haveAmount;
			}
			set
			{
				m_haveAmount = value != null ? value : 0;
			}
		}
		public BigInteger requiredAmount { 
			get
			{
				return m_requiredAmount;
			}
			set
			{
				m_requiredAmount = value != null ? value : 0;
			}
		}
	}

	public class ObjectiveHelper
	{
		/// <summary>
		/// Returns null for a null dictionary or an unrecognized type; an unrecognized type is also
		/// logged.
		/// </summary>
		public static ObjectiveResult EvaluateObjective(Dictionary<String, System.Object> objective)
		{
			ObjectiveResult result = null;
			if (objective != null)
			{
				String objectiveType = DictParserUtil.ParseType(objective);
				switch (objectiveType)
				{
					case "statValue":
						result = EvaluateStatValue(objective);
						break;
					case "allInvestmentAmount":
						result = EvaluateAllInvestmentAmount(objective);
						break;
					case "eventResourceAmount":
						result = EvaluateEventResourceAmount(objective);
						break;
					default:
						Debug.LogError("Unknown objective type " + objectiveType);
						break;
				}
			}
			return result;
		}

		private static ObjectiveResult EvaluateStatValue(Dictionary<String, System.Object> objective)
		{
			BigInteger requiredAmount = DictParserUtil.ParseBigInt(objective);
			String statType = DictParserUtil.ParseStatType(objective);
			String statName = DictParserUtil.ParseStatName(objective);
			
			BigInteger amount = null;
			// "gameplay" reads GameplayStatManager; any other stat type is passed with the name to
			// UserManager's saved stats.
			if (statType == "gameplay")
			{
				amount = GameplayStatManager.instance.GetGameplayStatValue(statName);
			}
			else
			{
				amount = UserManager.instance.GetSavedStatValue(statType, statName);
			}

			// A missing stat value counts as zero progress.
			return new ObjectiveResult { 
				haveAmount = amount != null ? amount.Clone() : 0,
				requiredAmount = requiredAmount.Clone()
			};
		}

		/// <summary>
		/// Progress is the smallest investment amount across the configs for "neutral" plus the
		/// candidate's alignment. Amounts 3, 5 and 2 give 2. With no alignment, a null list or an
		/// empty list, it stays 0.
		/// </summary>
		private static ObjectiveResult EvaluateAllInvestmentAmount(Dictionary<String, System.Object> objective)
		{
			int haveAmount = 0;
			int requiredAmount = DictParserUtil.ParseInt(objective);
			String alignment = CandidateManager.instance.GetAlignment();
			if (!String.IsNullOrEmpty(alignment))
			{
				List<String> alignmentNameList = new List<string>() { "neutral", alignment};
				List<InvestmentItemConfig> configs = InvestmentManager.instance.GetInvestmentConfigsByAlignment(alignmentNameList);
				if (configs != null)
				{
					for (int i = 0; i < configs.Count; i++)
					{
						if (i == 0)
						{
							// The first config swaps the starting 0 for int.MaxValue so a minimum
							// can be taken; otherwise the result could never rise above 0.
							haveAmount = int.MaxValue;
						}

						InvestmentItemConfig config = configs[i];
						int investmentAmount = InvestmentManager.instance.GetInvestmentAmount(config.name);
						if (investmentAmount < haveAmount)
						{
							haveAmount = investmentAmount;
						}
					}
				}
			}

			return new ObjectiveResult {
				haveAmount = new BigInteger(haveAmount),
				requiredAmount = new BigInteger(requiredAmount)
			};
		}

		private static ObjectiveResult EvaluateEventResourceAmount(Dictionary<String, System.Object> objective)
		{
			// Progress is the current balance of the "Event" resource.
			return new ObjectiveResult {
				haveAmount = ResourceManager.instance.GetResource("Event"),
				requiredAmount = DictParserUtil.ParseBigInt(objective)
			};
		}
	}
}
