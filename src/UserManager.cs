/*
 * Owns the default user model and serves either that model or the active event's model, depending
 * on game mode, as the source of saved stats, counters, flags, timers and tags. Each dictionary
 * getter creates a missing dictionary on the model itself, so setters write into the model. When
 * there is no user the getters return null, which makes reads fall back to defaults and writes do
 * nothing. Saved stats keep a per-game value, a running total and the best per-game value side by
 * side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alvedex;

public class UserManager : MonoBehaviourSingleton<UserManager>
{
    private UserModel m_user = null;

	/// <summary>
	/// Set by the first Initialize; Reset and SwitchMode clear it so that Initialize runs its body
	/// again.
	/// </summary>
	public bool initialized				{ get; private set; }

	public IEnumerator PreInitialize()
	{
		yield return null;
	}

    /// <summary>
    /// A repeat call without a reset only logs a warning and does not yield.
    /// </summary>
    public IEnumerator Initialize()
    {
		if (!initialized)
		{
			initialized = true;

			// Check if global created at time needs to be set to current server time
			int globalCreatedAtTime	= MonoBehaviourSingleton<TimeManager>.instance.GetGlobalCreatedAtTime();
			int serverTime			= MonoBehaviourSingleton<TimeManager>.instance.serverTime;
			// A positive server time is required, so while the server time is still unknown the
			// stamp is left for a later initialization.
			if (globalCreatedAtTime <= 0 && serverTime > 0)
			{
				MonoBehaviourSingleton<TimeManager>.instance.SetGlobalCreatedAtTime(serverTime);
			}

			yield return null;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
    }

	/// <summary>
	/// Clears the flag and runs Initialize as a nested coroutine, so the initialization runs again;
	/// SwitchMode does the same.
	/// </summary>
	public IEnumerator Reset()
	{
		initialized = false;
		yield return StartCoroutine(Initialize());
	}

	public IEnumerator SwitchMode()
    {
		initialized = false;
		yield return StartCoroutine(Initialize());
	}

    /// <summary>
    /// forceDefault skips the mode check. Default mode gives the stored user, UserEvent mode gives
    /// the activated event's model, and any other mode gives null.
    /// </summary>
    public UserModel GetUser(bool forceDefault = false)
    {
        UserModel user = null;

        if (forceDefault)
        {
            user = GetDefaultUserModel();
        }
        else
        {
            switch (MonoBehaviourSingleton<GameManager>.instance.gameMode)
            {
                case GameMode.Default:
                    user = GetDefaultUserModel();
                    break;
                case GameMode.UserEvent:
                    user = MonoBehaviourSingleton<UserEventManager>.instance.GetActivatedEventUserModel();
                    break;
                default:
                    break;
            }
        }

        return user;
    }

    /// <summary>
    /// Returns null, with a warning, until SetUser has stored a model.
    /// </summary>
    private UserModel GetDefaultUserModel()
    {
        UserModel user = null;

        if (m_user != null)
        {
            user = m_user;
        }
        else
        {
            Debug.LogWarning("User is not set.");
        }

        return user;
    }

    public void SetUser(UserModel value)
    {
        m_user = value;
    }

	public Dictionary<string, SavedStatModel> GetSavedStats(bool forceDefault)
	{
		Dictionary<string, SavedStatModel> allSavedStats = null;

		UserModel userModel = GetUser(forceDefault);
		if (userModel != null)
		{
			if (userModel.savedStats == null)
			{
				userModel.savedStats	= new Dictionary<string, SavedStatModel>();
			}
			allSavedStats = userModel.savedStats;
		}

		return allSavedStats;
	}

	/// <summary>
	/// Always looks in the mode-selected user. A missing or null entry yields null unless
	/// createIfEmpty is set; in that case a zeroed SavedStatModel is stored under the name and
	/// returned.
	/// </summary>
	public SavedStatModel GetSavedStat(string statName, bool createIfEmpty=false)
	{
		SavedStatModel savedStatModel = null;

		Dictionary<string, SavedStatModel> allSavedStats = GetSavedStats(false);
		if (allSavedStats != null)
		{
			if (!allSavedStats.TryGetValue(statName, out savedStatModel) || savedStatModel == null)
			{
				if (createIfEmpty)
				{
					savedStatModel = new SavedStatModel();
					allSavedStats[statName] = savedStatModel;
				}
			}
		}

		return savedStatModel;
	}

	public BigInteger GetSavedStatGameValue(string statName)
	{
		return GetSavedStatValue("saved_game", statName);
	}

	public BigInteger GetSavedStatAllValue(string statName)
	{
		return GetSavedStatValue("saved_all", statName);
	}

	public BigInteger GetSavedStatAllMaxValue(string statName)
	{
		return GetSavedStatValue("saved_all_max", statName);
	}

	/// <summary>
	/// Returns the stat model's own field object for the known types. A missing stat, or no user,
	/// gives a new zero; an unknown type logs an error and also gives zero.
	/// </summary>
	public BigInteger GetSavedStatValue(string statType, string statName)
	{
		BigInteger value = null;

		SavedStatModel savedStatModel = GetSavedStat(statName);
		if (savedStatModel != null)
		{
			switch (statType)
			{
			case "saved_game":
				value = savedStatModel.game;
				break;
			case "saved_all":
				value = savedStatModel.all;
				break;
			case "saved_all_max":
				value = savedStatModel.allMax;
				break;
			default:
				Debug.LogError("Unspported stat type " + statType + ", unable to retrieve stat " + statName);
				value = new BigInteger(0);
				break;
			}
		}
		else
		{
			value = new BigInteger(0);
		}

		return value;
	}

	public void SetSavedStatValue(string statType, string statName, BigInteger value)
	{
		// Creates the stat entry if it is missing, so an unknown statType still leaves a zeroed
		// entry behind after the error.
		SavedStatModel savedStatModel = GetSavedStat(statName, true);
		// As in ModifySavedStat, nothing is stored without a user.
		if (savedStatModel == null)
		{
			return;
		}
		value = value.Clone();
		switch (statType)
		{
		case "saved_game":
			savedStatModel.game = value;
			break;
		case "saved_all":
			savedStatModel.all = value;
			break;
		case "saved_all_max":
			savedStatModel.allMax = value;
			break;
		default:
			Debug.LogError("Unspported stat type " + statType);
			break;
		}
	}

	/// <summary>
	/// Only positive deltas count; a zero or negative one logs a warning and creates no entry. The
	/// delta goes into both the game and total values, and allMax follows the game value upward:
	/// game 5, allMax 7 and delta 4 give game 9 and allMax 9.
	/// </summary>
	public void ModifySavedStat(string statName, BigInteger delta)
	{
		if (delta <= 0)
		{
			Debug.LogWarning("delta for " + statName + " is <= 0, " + delta);
			return;
		}

		SavedStatModel savedStatModel = GetSavedStat(statName, true);
		if (savedStatModel != null)
		{
			savedStatModel.game	+= delta;
			savedStatModel.all	+= delta;

			if (savedStatModel.game > savedStatModel.allMax)
			{
				savedStatModel.allMax = savedStatModel.game.Clone();
			}
		}
	}

	/// <summary>
	/// Uses the same lazy-creation pattern as GetSavedStats; flags, timers and tags follow it too.
	/// </summary>
	public Dictionary<string, int> GetCounters(bool forceDefault)
	{
		Dictionary<string, int> counters = null;

		UserModel userModel = GetUser(forceDefault);
		if (userModel != null)
		{
			if (userModel.counters == null)
			{
				userModel.counters	= new Dictionary<string, int>();
			}

			counters = userModel.counters;
		}

		return counters;
	}

	/// <summary>
	/// A missing key, or no user, reads as 0.
	/// </summary>
	public int GetCounter(string key, bool forceDefault = false)
	{
		int result = 0;

		Dictionary<string, int> counters = GetCounters(forceDefault);
		if (counters != null)
		{
			counters.TryGetValue(key, out result);
		}

		return result;
	}

	/// <summary>
	/// Without a user the write is dropped.
	/// </summary>
	public void SetCounter(string key, int value, bool forceDefault = false)
	{
		Dictionary<string, int> counters = GetCounters(forceDefault);
		if (counters != null)
		{
			counters[key] = value;
		}
	}

	public Dictionary<string, bool> GetFlags(bool forceDefault)
	{
		Dictionary<string, bool> flags = null;

		UserModel userModel = GetUser(forceDefault);
		if (userModel != null)
		{
			if (userModel.flags == null)
			{
				userModel.flags = new Dictionary<string, bool>();
			}

			flags = userModel.flags;
		}

		return flags;
	}

	/// <summary>
	/// A missing key, or no user, reads as false.
	/// </summary>
	public bool GetFlag(string key, bool forceDefault)
	{
		bool result = false;

		Dictionary<string, bool> flags = GetFlags(forceDefault);
		if (flags != null)
		{
			flags.TryGetValue(key, out result);
		}

		return result;
	}

	public void SetFlag(string key, bool value, bool forceDefault = false)
	{
		Dictionary<string, bool> flags = GetFlags(forceDefault);
		if (flags != null)
		{
			flags[key] = value;
		}
	}

	public Dictionary<string, int> GetTimers(bool forceDefault)
	{
		Dictionary<string, int> timers = null;

		UserModel userModel = GetUser(forceDefault);
		if (userModel != null)
		{
			if (userModel.timers == null)
			{
				userModel.timers	= new Dictionary<string, int>();
			}

			timers = userModel.timers;
		}

		return timers;
	}

	/// <summary>
	/// A stored 0 counts as unset. When the key is absent or 0 and a nonzero default is given, that
	/// default is stored and returned, so later calls keep it even if they pass another default: an
	/// absent key with default 300 stores 300.
	/// </summary>
	public int GetTimer(string key, bool forceDefault = false, int defaultValue = 0)
	{
		int result = 0;

		Dictionary<string, int> timers = GetTimers(forceDefault);
		if (timers != null)
		{
			if (!timers.TryGetValue(key, out result) || result == 0)
			{
				if (defaultValue != 0)
				{
					result			= defaultValue;
					timers[key]		= result;
				}
			}
		}

		return result;
	}

	public void SetTimer(string key, int value, bool forceDefault = false)
	{
		Dictionary<string, int> timers = GetTimers(forceDefault);
		if (timers != null)
		{
			timers[key] = value;
		}
	}

	public Dictionary<string, string> GetTags(bool forceDefault)
	{
		Dictionary<string, string> tags = null;

		UserModel userModel = GetUser(forceDefault);
		if (userModel != null)
		{
			if (userModel.tags == null)
			{
				userModel.tags	= new Dictionary<string, string>();
			}

			tags = userModel.tags;
		}

		return tags;
	}

	/// <summary>
	/// Follows the same rule with null as unset: a non-null default is written into the tags and
	/// returned, while a null default leaves the entry untouched and returns null.
	/// </summary>
	public string GetTag(string key, bool forceDefault = false, string defaultValue = null)
	{
		string result = null;

		Dictionary<string, string> tags = GetTags(forceDefault);
		if (tags != null)
		{
			if (!tags.TryGetValue(key, out result) || result == null)
			{
				if (defaultValue != null)
				{
					result			= defaultValue;
					tags[key]		= result;
				}
			}
		}

		return result;
	}

	public void SetTag(string key, string value, bool forceDefault = false)
	{
		Dictionary<string, string> tags = GetTags(forceDefault);
		if (tags != null)
		{
			tags[key] = value;
		}
	}
}
