/*
 * Tracks the items the player owns and keeps gameplay effects in step with item counts.
 * PreInitialize loads item configs into a name lookup. Counts are stored in a user model's items
 * dictionary, and each item's forceDefaultUserModel flag picks which model. Changes go through
 * SetItemCount, which stores the count, swaps the item's effects in EffectManager and runs any
 * configured count-changed action. appliedEffects records what each item applied so it can be
 * removed on a change, Reset or mode switch, and a per-item seen counter in UserManager flags
 * items whose count has grown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class ItemManager : MonoBehaviourSingleton<ItemManager>
{
    #region Constants
    /// <summary>
    /// Counter key prefix; each counter holds the item count as of the last MarkItemAsOld call.
    /// </summary>
    private const string SEEN_COUNTER_PREFIX = "item_seen_";
    #endregion // Constants

	#region Properties

	public bool initialized { get; private set; }
	public ItemsConfig config { get; private set; }

	public Dictionary<string, ItemConfig> itemConfigsByName { get; private set; }
	/// <summary>
	/// Effects currently applied, per item name. ApplyItemEffects uses Dictionary.Add, so an item
	/// can hold only one entry and its old effects must be removed before reapplying.
	/// </summary>
	public Dictionary<string, List<BaseEffect>> appliedEffects { get; private set; }

	#endregion // Properties

	public ItemManager()
	{
		itemConfigsByName = new Dictionary<string, ItemConfig>();
		appliedEffects = new Dictionary<string, List<BaseEffect>>();
	}

	public IEnumerator PreInitialize()
	{
		config = null;
		itemConfigsByName.Clear();

		config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<ItemsConfig>("config", "items", false);
		if (config == null)
		{
			StopAllCoroutines();
			yield return null;
		}
		yield return null;

		foreach (ItemConfig itemConfig in config.items)
		{
			itemConfigsByName.Add(itemConfig.name, itemConfig);
		}

		SetDirty();
		yield return null;
	}

	/// <summary>
	/// Applies effects for every item whose prerequisites pass, then sets the flag and tries the
	/// login bonus grant. Any item that grant adds goes through SetItemCount like any other gain.
	/// </summary>
	public IEnumerator Initialize()
	{
		if (!initialized)
		{
			List<ItemConfig> availableItems = GetAvailableItemConfigs();
			if (availableItems != null)
			{
				foreach (ItemConfig item in availableItems)
				{
					ApplyItemEffects(item);
				}
			}

			initialized = true;
			SetDirty();

			MonoBehaviourSingleton<KongregateManager>.instance.TryGrantLoginBonusItem();
			yield return null;
		}
		else
		{
			Debug.LogWarning(GetType().Name + " is already initialized.");
		}
	}

	/// <summary>
	/// Effects are removed first because Initialize reapplies them and appliedEffects cannot hold
	/// an item twice.
	/// </summary>
	public IEnumerator Reset()
	{
		initialized = false;
		RemoveAllItemEffects();

		yield return StartCoroutine(Initialize());
	}

	/// <summary>
	/// Drops effects and the flag but keeps the config; SwitchMode then reapplies effects from the
	/// new mode's user state.
	/// </summary>
	public IEnumerator PreSwitchMode()
	{
		initialized = false;
		RemoveAllItemEffects();
		yield return null;
	}

	public IEnumerator SwitchMode()
	{
		yield return StartCoroutine(Initialize());
	}

	public List<ItemConfig> GetItemConfigs()
	{
		List<ItemConfig> itemConfigs = null;
		if (config != null)
		{
			itemConfigs = config.items;
		}
		else
		{
			Debug.LogWarning("Config is not set.");
		}

		return itemConfigs;
	}

	/// <summary>
	/// Returns null rather than an empty list when no item passes its prerequisites or the config
	/// is unset, so callers check for null.
	/// </summary>
	public List<ItemConfig> GetAvailableItemConfigs()
	{
		List<ItemConfig> availableItemConfigs = null;
		if (config != null)
		{
			foreach (ItemConfig itemConfig in config.items)
			{
				if (PrerequisiteHelper.CheckPrerequisites(itemConfig.prereqs))
				{
					if (availableItemConfigs == null)
					{
						availableItemConfigs = new List<ItemConfig>();
					}
					availableItemConfigs.Add(itemConfig);
				}
			}
		}
		else
		{
			Debug.LogWarning("Config is not set.");
		}

		return availableItemConfigs;
	}

	public ItemConfig GetItemConfig(string itemName)
	{
		ItemConfig itemConfig = null;

		if (itemConfigsByName != null)
		{
			if (!itemConfigsByName.TryGetValue(itemName, out itemConfig))
			{
				Debug.LogWarning("Cannot find item config for " + itemName + ".");
			}
		}
		else
		{
			Debug.LogWarning("Item configs are null.");
		}

		return itemConfig;
	}

	/// <summary>
	/// forceDefault is passed on to UserManager.GetUser, so items flagged forceDefaultUserModel
	/// read from that model. Returns null when there is no user.
	/// </summary>
	private Dictionary<string, int> GetItems(bool forceDefault)
	{
		Dictionary<string, int> items = null;

		UserModel userModel = MonoBehaviourSingleton<UserManager>.instance.GetUser(forceDefault);
		if (userModel != null)
		{
			items = userModel.items;
		}

		return items;
	}

	public bool HasItem(string itemName)
	{
		return GetItemCount(itemName) > 0;
	}

	/// <summary>
	/// A limit of 0 means no cap. Otherwise a gain that would go past the limit is refused whole:
	/// with limit 3 and 2 owned, adding 2 gives 4 and nothing changes.
	/// </summary>
	public void AddItem(string itemName, int count = 1)
	{
		ItemConfig itemConfig = GetItemConfig(itemName);
		if (itemConfig == null)
		{
			Debug.LogError("Unable to add item " + itemName + ", item config not found.");
		}
		else
		{
			int newItemCount = GetItemCount(itemConfig) + count;
			int itemLimit = GetItemLimit(itemConfig);

			if (itemLimit == 0 || newItemCount <= itemLimit)
			{
				SetItemCount(itemConfig, newItemCount);
			}
            else
            {
                Debug.LogError("New count exceeds item limit.");
            }
		}
	}

	public int GetItemLimit(ItemConfig itemConfig)
	{
		int itemCountLimit = 0;
		if (itemConfig != null)
		{
			itemCountLimit = itemConfig.limit;
		}

		return itemCountLimit;
	}

	public int GetItemLimit(string itemName)
	{
		return GetItemLimit(GetItemConfig(itemName));
	}

	/// <summary>
	/// Uses applicationLimit when it is positive and the ownership limit otherwise. It caps how
	/// many copies count toward effects.
	/// </summary>
	private int GetItemApplicationLimit(ItemConfig itemConfig)
	{
		int itemApplicationLimit = 0;
		if (itemConfig != null)
		{
			itemApplicationLimit =  (itemConfig.applicationLimit > 0)? itemConfig.applicationLimit : itemConfig.limit;
		}

		return itemApplicationLimit;
	}

	public int GetItemCount(ItemConfig itemConfig)
	{
		int itemCount = 0;
		if (itemConfig != null)
		{
			Dictionary<string, int> items = GetItems(itemConfig.forceDefaultUserModel);
			if (items != null)
			{
				items.TryGetValue(itemConfig.name, out itemCount);
			}
		}

		return itemCount;
	}

	public int GetItemCount(string itemName)
	{
		return GetItemCount(GetItemConfig(itemName));
	}

	/// <summary>
	/// A positive count is stored and the item's effects refreshed; 0 or less removes the entry and
	/// its effects. The count-changed action and SetDirty run whenever the items dictionary exists,
	/// even if nothing changed.
	/// </summary>
	public void SetItemCount(ItemConfig itemConfig, int count)
	{
		if (itemConfig != null)
		{
			string itemName = itemConfig.name;

			Dictionary<string, int> items = GetItems(itemConfig.forceDefaultUserModel);
			if (items != null)
			{
				if (count > 0)
				{
					if (items.ContainsKey(itemName))
					{
						items[itemName] = count;
						// The old effects are removed first because ApplyItemEffects adds a fresh
						// appliedEffects entry, and a leftover one would make it throw.
						RemoveItemEffects(itemName);
						ApplyItemEffects(itemConfig);
					}
					else
					{
						items.Add(itemName, count);
						ApplyItemEffects(itemConfig);
					}
				}
				else if (items.ContainsKey(itemName))
				{
					items.Remove(itemName);
					RemoveItemEffects(itemName);
				}

				if (!String.IsNullOrEmpty(itemConfig.onCountChangedAction))
				{
					ExecuteItemAction(itemConfig.onCountChangedAction);
				}

				SetDirty();
			}
		}
	}

	public void SetItemCount(string itemName, int count)
	{
		SetItemCount(GetItemConfig(itemName), count);
	}

	private void ApplyItemEffects(ItemConfig itemConfig)
	{
		if (itemConfig != null && itemConfig.effects != null)
		{
			int itemApplicationLimit = GetItemApplicationLimit(itemConfig);
			int itemCount = GetItemCount(itemConfig);

			// For example, 5 owned with an application limit of 3 applies effects at strength 3.
			itemCount = Mathf.Min(itemCount, itemApplicationLimit);
			if (itemCount > 0)
			{
				string effectPrefix = "Item-" + itemConfig.name;
				List<BaseEffect> effects = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffects(itemConfig.effects, effectPrefix, itemCount);
				appliedEffects.Add(itemConfig.name, effects);
			}
		}
	}

	private void ApplyItemEffects(string itemName)
	{
		ApplyItemEffects(GetItemConfig(itemName));
	}

	private void RemoveItemEffects(string itemName)
	{
		List<BaseEffect> effects = null;
		if (appliedEffects.TryGetValue(itemName, out effects))
		{
			MonoBehaviourSingleton<EffectManager>.instance.RemoveEffects(effects);
			appliedEffects.Remove(itemName);
		}
	}

	private void RemoveAllItemEffects()
	{
		foreach (List<BaseEffect> effects in appliedEffects.Values)
		{
			MonoBehaviourSingleton<EffectManager>.instance.RemoveEffects(effects);
		}
		appliedEffects.Clear();
	}

	/// <summary>
	/// Only the one named action is recognised; any other name is logged and ignored.
	/// </summary>
	private void ExecuteItemAction(string actionName)
	{
		switch (actionName)
		{
			case "AdManager.RefreshStackableBonuses":
				MonoBehaviourSingleton<AdManager>.instance.RefreshStackableBonuses();
				break;
			default:
				Debug.LogWarning("Unhandled item action " + actionName);
				break;
		}
	}

    /// <summary>
    /// An item counts as new when its count has grown since it was last marked; e.g. seen 2 and
    /// owned 3 gives true.
    /// </summary>
    public bool IsItemMarkedNew(ItemConfig itemConfig)
    {
        bool isItemMarkedNew = false;
        if (itemConfig != null)
        {
            int seenCount = MonoBehaviourSingleton<UserManager>.instance.GetCounter(SEEN_COUNTER_PREFIX + itemConfig.name, itemConfig.forceDefaultUserModel);
            int currentCount = GetItemCount(itemConfig);

            isItemMarkedNew = (currentCount > seenCount);
        }

        return isItemMarkedNew;
    }

    /// <summary>
    /// Stops at the first available item that counts as new.
    /// </summary>
    public bool IsAnyItemMarkedNew()
    {
        List<ItemConfig> availableItemConfigs = GetAvailableItemConfigs();
        if (availableItemConfigs != null)
        {
	        foreach (ItemConfig availableItemConfig in availableItemConfigs)
	        {
	            if (IsItemMarkedNew(availableItemConfig))
	            {
	                return true;
	            }
	        }
		}
        
        return false;
    }

    /// <summary>
    /// Records the current count, so IsItemMarkedNew returns false until the count rises again.
    /// </summary>
    public void MarkItemAsOld(ItemConfig itemConfig)
    {
        if (itemConfig != null)
        {
            int currentCount = GetItemCount(itemConfig);
            MonoBehaviourSingleton<UserManager>.instance.SetCounter(SEEN_COUNTER_PREFIX + itemConfig.name, currentCount, itemConfig.forceDefaultUserModel);
        }
    }
}
