/*
 * Produces the common-properties dictionary attached to analytics, with a PlayerPrefs JSON cache
 * as fallback. When GameManager is ready, values are read fresh from the game managers and the
 * cache is overwritten. Otherwise the last cached copy is deserialized. Device quality is added
 * after either path, so it is present even when both the live read and the cache yield nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alvedex
{
	public class KongregateCommonPropsHelper
	{
		// Builds a common props dict and returns it.  Fallback method to get the common props
		// if KongregateManager.instance.commonProps is null for whatever reason.
		public static Dictionary<String, System.Object> GetCommonProps()
		{
			Dictionary<String, System.Object> commonProps = null;
			if (GameManager.IsReady())
			{
				commonProps = new Dictionary<String, System.Object> {
					{ "game_mode", GameManager.instance.GetGameModeCommonProps() },
					{ "playfab_id", PlayFabManager.instance.playFabId },
					{ "hard_currency_balance", ResourceManager.instance.GetResource("Premium").ToString() },
					{ "soft_currency_2_balance", ResourceManager.instance.GetResource("Prestige").ToString() },
					{ "soft_currency_3_balance", EndorsementManager.instance.GetAvailablePoints() },
					{ "soft_currency_3_spent", EndorsementManager.instance.spentPoints },
					{ "soft_currency_3_earned", EndorsementManager.instance.totalPoints },
					{ "num_reclaim", UserManager.instance.GetSavedStatAllValue("endorsement_reclaims").ToString() },
					{ "current_num_reclaim", UserManager.instance.GetSavedStatGameValue("endorsement_reclaims").ToString() },
					{ "num_endorsement", EndorsementManager.instance.GetAllEndorsementAmounts() },
					{ "candidate_alignment", CandidateManager.instance.GetAlignment() },
					{ "candidate_gender", CandidateManager.instance.GetGender() },
					{ "candidate_level", CandidateManager.instance.GetCandidateLevel() },
					{ "num_prestige", UserManager.instance.GetSavedStatAllValue("retire").ToString() },
				};

				// The cache is written before device_quality is added below, so the stored JSON
				// lacks that key; RefreshCommonPropsInPlayerPrefs stores a copy that includes it.
				SetCommonPropsInPlayerPrefs(commonProps);
			}
			else
			{
				// A cached copy comes back through Json.NET, so integers that were int on the live
				// path return as long.
				commonProps = GetCommonPropsFromPlayerPrefs();
			}

			if (commonProps == null)
			{
				commonProps = new Dictionary<String, System.Object>();
			}

			commonProps["device_quality"] = (int)QualitySettingsHelper.GetCurrentDeviceQuality();

			return commonProps;
		}

		private static Dictionary<String, System.Object> GetCommonPropsFromPlayerPrefs()
		{
			Dictionary<String, System.Object> commonProps = null;
			// PlayerPrefs.GetString returns an empty string for a missing key, so no cache yields
			// null here.
			String commonPropsJson = PlayerPrefs.GetString("commonProps");
			if (!String.IsNullOrEmpty(commonPropsJson))
			{
				try
				{
					commonProps = JsonConvert.DeserializeObject<Dictionary<String, System.Object>>(commonPropsJson);
				}
				catch (Exception e)
				{
					// A corrupt cache is logged and treated like a missing one; the caller then
					// substitutes an empty dictionary.
					Debug.LogException(e);
				}
			}
			return commonProps;
		}

		private static void SetCommonPropsInPlayerPrefs(Dictionary<String, System.Object> commonProps)
		{
			PlayerPrefs.SetString("commonProps", JsonConvert.SerializeObject(commonProps));
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Rewrites the cache with the full set, including device_quality. When the game is not
		/// ready, this re-saves the cached copy plus the current quality.
		/// </summary>
		public static void RefreshCommonPropsInPlayerPrefs()
		{
			SetCommonPropsInPlayerPrefs(GetCommonProps());
		}
	}
}
