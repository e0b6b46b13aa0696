/*
 * Funnels gameplay, performance, error, navigation, tutorial and purchase analytics to
 * KongregateManager and the Kongregate API. Table events are wrapped as AnalyticsEvent objects
 * whose PackData fills the data dictionary. Subclasses add snapshot-based currency deltas or
 * candidate details. TrackEvent packs each event right away, but holds it in a static queue until
 * SessionManager reports initialized; it then sends the backlog in arrival order ahead of the new
 * event. Purchase tracking goes straight to the Kongregate Analytics start and finish calls
 * instead, mapping reward resource types to the soft_currency, soft_currency_2 and hard_currency
 * column names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Alvedex
{
	public class AnalyticsHelper
	{
		// Values we want to have for the nav_actions table
		public static String NAV_ACTION_DISMISSED = "dismissed";
		public static String NAV_ACTION_CLICKED = "clicked";
		public static String NAV_ACTION_IMPRESSION = "impression";

		/// <summary>
		/// Static backlog of events tracked before the session was initialized. It is shared by all
		/// callers and holds events that are packed but not yet sent. It is drained only by the
		/// next TrackEvent call made after initialization.
		/// </summary>
		private static Queue<AnalyticsEvent> m_queuedEvents = new Queue<AnalyticsEvent>();

		// Internal catch all logging
		private static void InternalLog(String type, Dictionary<String, System.Object> data)
		{
		}

		/// <summary>
		/// Maps a resource type name to its analytics column prefix, e.g. "Points" gives
		/// "soft_currency". Any other name, including null, matches no case and yields an empty
		/// string, which callers treat as having no column.
		/// </summary>
		public static String GetStatKeyForResourceType(String resourceType)
		{
			String key = String.Empty;
			switch (resourceType)
			{
				case "Prestige":
					key = "soft_currency_2";
					break;
				case "Points":
					key = "soft_currency";
					break;
				case "Premium":
					key = "hard_currency";
					break;
			}
			return key;
		}

		//
		// Tracking Code
		//

		public static void TrackAppInitialized()
		{
			KongregateManager.instance.SubmitStat("loaded", 1);
			InternalLog("TrackAppInitialized", null);
		}

		/// <summary>
		/// Null events are ignored. PackData runs here, at track time, so values it computes (such
		/// as economy deltas) reflect the state when tracked even if the queue defers sending.
		/// </summary>
		public static void TrackEvent(AnalyticsEvent analyticsEvent)
		{
			if (analyticsEvent != null)
			{
				analyticsEvent.PackData();
				if (SessionManager.instance.initialized)
				{
					// Check if we have any queued events first
					if (m_queuedEvents != null && m_queuedEvents.Count > 0)
					{
						// Sends older queued events first so the backend receives events in the
						// order they were tracked; null entries are dropped.
						while (m_queuedEvents.Count > 0)
						{
							AnalyticsEvent e = m_queuedEvents.Dequeue();
							if (e != null)
							{
								KongregateManager.instance.AddAnalyticsEvent(e.tableName, e.data);
							}
						}
					}
					KongregateManager.instance.AddAnalyticsEvent(analyticsEvent.tableName, analyticsEvent.data);
				}
				else
				{
					// Before initialization the already-packed event only waits in the queue;
					// nothing is sent now.
					m_queuedEvents.Enqueue(analyticsEvent);
				}
				InternalLog(analyticsEvent.tableName, analyticsEvent.data);
			}
		}

		/// <summary>
		/// Wraps the table name and data in a plain AnalyticsEvent, whose PackData only replaces a
		/// null dictionary with an empty one.
		/// </summary>
		public static void TrackEvent(String tableName, Dictionary<String, System.Object> data)
		{
			TrackEvent(new AnalyticsEvent {
				tableName = tableName,
				data = data
			});
		}

		/// <summary>
		/// The FPS figures are passed through as strings, not parsed.
		/// </summary>
		public static void TrackFPSEvent(String eventType, String minFPS, String avgFPS)
		{
			TrackEvent("fps", new Dictionary<String, System.Object> {
				{ "event", eventType },
				{ "avg_fps", avgFPS },
				{ "min_fps", minFPS }
			});
		}

		public static void TrackErrorEvent(String category, String message)
		{
			TrackEvent("error", new Dictionary<String, System.Object> {
				{ "category", category},
				{ "message", message}
			});
		}

		/// <summary>
		/// The NAV_ACTION_* constants above supply values for result. Content defaults to null and
		/// is still written under nav_element_content.
		/// </summary>
		public static void TrackNavActionEvent(String origin, String navElementName, String subNavElementName, String result, String content = null)
		{
			TrackEvent("nav_actions", new Dictionary<String, System.Object> {
				{ "origin", origin },
				{ "nav_element_name", navElementName },
				{ "sub_nav_element_name", subNavElementName },
				{ "result", result },
				{ "nav_element_content", content }
			});
		}

		public static void TrackTutorialEvent(String type, String description, int step, bool isFinal = false)
		{
			TrackEvent("tutorial_step_ends", new Dictionary<String, System.Object> {
				{ "tutorial_type", type },
				{ "description", description },
				{ "step_number", step},
				{ "is_final", isFinal},
			});
		}

		/// <summary>
		/// Skips TrackEvent and its queue. It calls StartPurchase directly, whatever the session
		/// state, with the bundle's product id and quantity (default 1).
		/// </summary>
		public static void TrackStartPurchase(IAPBundleConfig bundleConfig, String context, int quantity = 1)
		{
			Dictionary<String, System.Object> data = new Dictionary<String, System.Object> {
				{ "type", bundleConfig.analyticsType },
				{ "discount_percent", bundleConfig.discount },
				{ "context_of_offer", context },
			};
			KongregateAPI.GetAPI().Analytics.StartPurchase(bundleConfig.productId, quantity, data);
			InternalLog("StartPurchase " + bundleConfig.productId, data);
		}

		/// <summary>
		/// Adds one &lt;column&gt;_change entry per reward resource that maps to a known column.
		/// For example, rewards {"Premium": 500, "Other": 3} add only hard_currency_change = "500".
		/// Unmapped types and null amounts are skipped.
		/// </summary>
		public static void TrackSuccessfulPurchase(IAPBundleConfig bundleConfig, IAPPurchase purchase)
		{
			Dictionary<String, System.Object> data = new Dictionary<String, System.Object> {
				{ "type", bundleConfig.analyticsType },
				{ "discount_percent", bundleConfig.discount },
				{ "context_of_offer", purchase.context },
			};
			// Create change amounts for specific columns in the DB
			Dictionary<String, BigInteger> resourceRewardAmounts = RewardHelper.GetAllResourceRewardAmounts(bundleConfig.rewards);
			if (resourceRewardAmounts != null)
			{
				foreach (KeyValuePair<String, BigInteger> kp in resourceRewardAmounts)
				{
					if (kp.Value != null)
					{
						String key = GetStatKeyForResourceType(kp.Key);
						if (!String.IsNullOrEmpty(key))
						{
							data.Add(key + "_change", kp.Value.ToString());
						}
					}
				}
			}
			KongregateAPI.GetAPI().Analytics.FinishPurchase("SUCCESS", purchase.purchaseData, data, purchase.validationCode);
			InternalLog("FinishPurchase " + bundleConfig.productId, data);
		}

		/// <summary>
		/// Reports a failure with no purchase data or validation code; only the reason is sent.
		/// </summary>
		public static void TrackFailedPurchase(String reason)
		{
			Dictionary<String, System.Object> data = new Dictionary<String, System.Object> {
				{ "fail_reason", reason },
			};
			KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", null, data);
			InternalLog("FinishPurchase FAIL", data);
		}

		/// <summary>
		/// Like TrackFailedPurchase, but tagged RECEIPT_FAIL and carrying the purchase's data and
		/// validation code.
		/// </summary>
		public static void TrackReceiptFailedPurchase(IAPPurchase purchase, String reason)
		{
			Dictionary<String, System.Object> data = new Dictionary<String, System.Object> {
				{ "fail_reason", reason },
			};
			KongregateAPI.GetAPI().Analytics.FinishPurchase("RECEIPT_FAIL", purchase.purchaseData, data, purchase.validationCode);
			InternalLog("FinishPurchase RECEIPT_FAIL", data);
		}
	}

	/// <summary>
	/// Base event: a table name plus a key/value payload. Subclasses call this PackData first so
	/// that data is non-null before they add keys.
	/// </summary>
	public class AnalyticsEvent
	{
		public String tableName;
		public Dictionary<String, System.Object> data;

		public virtual void PackData()
		{
			if (data == null)
			{
				data = new Dictionary<String, System.Object>();
			}
		}
	}

	/// <summary>
	/// Captures resource balances and available endorsement points when constructed. PackData later
	/// reports current minus captured values, so the event must be constructed before the economy
	/// change and tracked after it.
	/// </summary>
	public class EconomyAnalyticsEvent : AnalyticsEvent
	{
		public String type;
		public String summary;
		public String context;
		public EconomyAnalyticsEvent ()
		{
			tableName = "economy_transactions";
			resourcesSnapshot = ResourceManager.instance.CloneResources();
			endorsementPointsSnapshot = EndorsementManager.instance.GetAvailablePoints();
		}

		public Dictionary<String, BigInteger> resourcesSnapshot { get; private set; }

		public int endorsementPointsSnapshot { get; private set; }

		/// <summary>
		/// Uses Dictionary.Add, which throws on a key already present. An event instance should
		/// therefore be packed, and so tracked, only once.
		/// </summary>
		public override void PackData ()
		{
			base.PackData ();

			data.Add("type", type);
			data.Add("resources_summary", summary);
			data.Add("context_of_offer", context);

			// Compute dif's with proper keys | soft_currency, soft_currency_2, hard_currency
			if (resourcesSnapshot != null)
			{
				foreach (KeyValuePair<String, BigInteger> kp in resourcesSnapshot)
				{
					if (kp.Value != null)
					{
						String resourceKey = kp.Key;
						String statKey = AnalyticsHelper.GetStatKeyForResourceType(resourceKey);
						if (!String.IsNullOrEmpty(statKey))
						{
							// Delta is current minus snapshot. Points at 100 on construction and
							// 250 now gives soft_currency_change "150"; a spend gives a negative
							// value.
							BigInteger beforeValue = kp.Value;
							BigInteger currentValue = ResourceManager.instance.GetResource(resourceKey);
							BigInteger diff = currentValue - beforeValue;
							data.Add(statKey + "_change", diff.ToString());
						}
					}
				}
			}

			// Compute soft_currency_3 diff
			int softCurrency3Diff = EndorsementManager.instance.GetAvailablePoints() - endorsementPointsSnapshot;
			// Unlike the resource deltas above, this delta is stored as an int rather than a
			// string.
			data.Add("soft_currency_3_change", softCurrency3Diff);
		}
	}

	/// <summary>
	/// The soft_currency_2 change comes from the caller as a string. Max level and alignment are
	/// read from CandidateManager at pack time.
	/// </summary>
	public class PlayPrestigeAnalyticsEvent : AnalyticsEvent
	{
		public String type;
		public String prestigeCurrencyChange;
		public PlayPrestigeAnalyticsEvent()
		{
			tableName = "play_prestige";
		}

		public override void PackData ()
		{
			base.PackData();

			data.Add("type", type);
			data.Add("soft_currency_2_change", prestigeCurrencyChange);
			data.Add("max_level", CandidateManager.instance.GetCandidateLevel());
			data.Add("alignment_names", CandidateManager.instance.GetAlignment());
		}
	}
}
