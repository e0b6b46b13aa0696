/*
 * Keeps player resources as BigInteger values in the user model's resources dictionary, along with
 * the cycling buy-amount setting. "Premium" is read and written on the user returned by
 * GetUser(true), and every other type on GetUser(false). GetResource turns a missing value into
 * zero. ModifyResource reads, adds and writes back, and only positive gains are recorded as saved
 * stats. The buy amount index is persisted through UserGameSettingsManager and must be loaded by
 * Initialize before buyAmount is meaningful. Reset and SwitchMode clear the initialized flag and
 * run Initialize again.
 */
using Alvedex;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : MonoBehaviourSingleton<ResourceManager> {
    // Buy max indicator
    public const int BUY_MAX = -1;

    public delegate void BuyAmountUpdatedDelegate(int amount);
    /// <summary>
    /// Raised by ChangeBuyAmount with the newly selected amount.
    /// </summary>
    public event BuyAmountUpdatedDelegate buyAmountUpdatedCallbacks;

    /// Members

    private static List<int> buyAmounts = new List<int>() {1, 10, 25, 100, BUY_MAX};

    /// <summary>
    /// Snapshot of the Event resource, taken at Initialize or by MarkEventResourcesAsSeen, that
    /// HasUnseenEventResources compares against.
    /// </summary>
    private BigInteger m_seenEventResources;
	
	/// Public methods

	public bool initialized { get; private set; }

    /// <summary>
    /// Index into buyAmounts, kept between 0 and 4 for the five listed amounts.
    /// </summary>
    public int buyIndex { get; private set; }
    public int buyAmount { get; private set; }
	
	/// Managed methods

	public IEnumerator Initialize() {
        if (!initialized) {
            this.buyIndex = MonoBehaviourSingleton<UserGameSettingsManager>.instance.buyAmountIndex;
            // A stored index of 7 becomes 4 and -2 becomes 0, and the clamped value is written
            // back so the persisted setting agrees.
            int clampedBuyIndex = Mathf.Clamp(this.buyIndex, 0, buyAmounts.Count - 1);
            if (clampedBuyIndex != this.buyIndex) {
                this.buyIndex = clampedBuyIndex;
                MonoBehaviourSingleton<UserGameSettingsManager>.instance.buyAmountIndex = clampedBuyIndex;
            }
            this.buyAmount = buyAmounts[this.buyIndex];
            // Snapshot taken here so Event resources already held at start are not flagged as
            // unseen.
            m_seenEventResources = GetResource("Event");
            initialized = true;
            yield return null;
        } else {
            // A second call without clearing the flag only logs a warning.
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
	}

	public IEnumerator Reset() {
		initialized = false;
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.buyAmountIndex = 0; //Reset the default buy amount to 1
        // The flag was cleared first so Initialize runs its setup branch instead of warning.
        yield return StartCoroutine(Initialize());
	}
	
	public IEnumerator SwitchMode() {
		initialized = false;
		yield return StartCoroutine(Initialize());
	}

	/// <summary>
	/// A null or empty dictionary yields true; the loop stops at the first shortfall.
	/// </summary>
	public bool HasResourceAmounts(Dictionary<string, BigInteger> amounts) {
		bool hasAmounts = true;
		if (amounts != null && amounts.Count > 0) {
			foreach (string resourceType in amounts.Keys) {
				if (!HasResourceAmount(resourceType, amounts[resourceType])) {
					hasAmounts = false;
					break;					
				}
			}
		}
		return hasAmounts;
	}
	
	public bool HasResourceAmount(string resourceType, BigInteger amount) {
		// Missing types read as zero, so any positive requirement fails and a zero requirement
		// passes.
		return GetResource(resourceType) >= amount;
	}

	// Make a deep copy of resources so that, if any are changed when the copy is made,
	// those changes won't be reflected in the copy. This is a problem on retirement
	// when the resources are cached and then later potentially referenced (MVT-527)
	public Dictionary<string, BigInteger> CloneResources() {
		Dictionary<string, BigInteger> resourcesCopy = new Dictionary<string, BigInteger>();
		UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(false);
		if (user != null && user.resources != null) {
			foreach (var entry in user.resources) {
				if (entry.Key != null && entry.Key != "Premium") {					
					// Premium is skipped here and read again below through GetResource, which
					// takes it from the user returned for GetUser(true).
					resourcesCopy.Add(entry.Key, entry.Value.Clone());
				}
			}
		}
		// Store the premium currency in game mode.
		BigInteger premium = GetResource("Premium");
		// Premium is therefore always a key in the copy, with zero when absent.
		resourcesCopy.Add("Premium", premium);
		return resourcesCopy;
	}
	
	public BigInteger GetResource(string resourceType) {
		BigInteger resource = null;
        
		bool searchMainMode = (resourceType == "Premium");
        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(searchMainMode);

		if (user != null) {
			// TryGetValue leaves resource null when the key is missing, which the check below
			// replaces.
			user.resources.TryGetValue(resourceType, out resource);
		}
		if (resource == null) {
			// Absent users or resource types read as zero instead of null, so callers can compare
			// and add without null checks.
			resource = new BigInteger(0);
		}
		return resource;
	}
	
	private void SetResource(string resourceType, BigInteger resourceValue) {
        bool searchMainMode = (resourceType == "Premium");
        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(searchMainMode);
        if (user != null) {
			// The indexer adds or overwrites; with no user the write is dropped.
			user.resources[resourceType] = resourceValue;            
		}
	}

	/// <summary>
	/// With subtract set, each value is negated, so {Points: 50} applies -50; those negative deltas
	/// record no stats in ModifyResource.
	/// </summary>
	public void ModifyResources(Dictionary<string, BigInteger> deltas, List<string> statsSuffixes, bool subtract = false) {
		if (deltas != null && deltas.Count > 0) {
			foreach (KeyValuePair<string, BigInteger> entry in deltas) {
				if (subtract) {
                    ModifyResource(entry.Key, 0 - entry.Value, statsSuffixes);
				} else {
                    ModifyResource(entry.Key, entry.Value, statsSuffixes);
				}
			}
		}
	}

	public void ModifyResource(string resourceType, BigInteger delta, List<string> statsSuffixes = null) {
        BigInteger resource = GetResource(resourceType);
		// Nothing here bounds the sum, so a subtraction larger than the balance stores a negative
		// value.
		BigInteger resourceValue = resource + delta;
		SetResource(resourceType, resourceValue);
        

		// Only track positive changes for saved stats.
		if (delta > 0) {
			// Save stat of the total amount of resourceType collected.
            MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("resource_" + resourceType, delta);

            // Save additional stats based on suffixes
            if (statsSuffixes != null) {
                // Save stat of the total amount of resourceType collected from the specific source.
                foreach (string suffix in statsSuffixes) {
                    if (string.IsNullOrEmpty(suffix)) {
                        continue;
                    }
                    // For example, type "Points" with suffix "_quest" updates
                    // "resource_Points_quest".
                    string statName = "resource_" + resourceType + suffix;
                    MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat(statName, delta);
                }
            }

            if (resourceType == "Points") {
                // Gains of Points also advance election progress.
                MonoBehaviourSingleton<CandidateManager>.instance.ModifyElectionProgress(delta);
            }
			// Reached only for positive deltas, so spending does not call SetDirty here.
			SetDirty();
		}	
	}
	
	public void ChangeBuyAmount() {
		this.buyIndex++;
        // Wraps around, so after index 4 (BUY_MAX) the next press selects index 0, amount 1.
        if (this.buyIndex >= buyAmounts.Count) {
			this.buyIndex = 0;
		}
        MonoBehaviourSingleton<UserGameSettingsManager>.instance.buyAmountIndex = this.buyIndex;
		this.buyAmount = buyAmounts[this.buyIndex];
        if (buyAmountUpdatedCallbacks != null) {
            buyAmountUpdatedCallbacks(buyAmount);
        }
    }

    public bool HasUnseenEventResources() {
        BigInteger curResource = GetResource("Event");
        // True only when Event has grown since the snapshot; falling below it gives false.
        return (curResource > m_seenEventResources);
    }

    public void MarkEventResourcesAsSeen() {
        m_seenEventResources = GetResource("Event");
    }

    /// <summary>
    /// Adds delta into resources in place, creating missing keys; if either dictionary is null,
    /// nothing changes.
    /// </summary>
    public static void AccumulateResources(Dictionary<string, BigInteger> resources, Dictionary<string, BigInteger> delta) {
        if (resources != null && delta != null) {
            foreach (var key in delta.Keys) {
                if (resources.ContainsKey(key)) {
                    resources[key] += delta[key];
                } else {
                    resources.Add(key, delta[key]);
                }
            }
        }
    }
}
