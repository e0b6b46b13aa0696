/*
 * Tracks trophy progress for the current game mode and awards trophies. PreInitialize loads the
 * trophies config for the mode and builds one TrophyEntry per configured item, and Initialize must
 * follow it to initialize the entries and total their tiers. Once initialized and the game is
 * ready, Update checks progress about once a second, shows a toaster for each unlock, auto-claims
 * user event achievements and raises trophiesUpdatedCallbacks. The user's trophy models are
 * reached through GetTrophies and GetTrophy, which can create them on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvedex;

public class TrophyManager : MonoBehaviourSingleton<TrophyManager>
{
    private const float UPDATE_INTERVAL = 1.0f;

    public bool initialized { get; private set; }
    public TrophiesConfig config { get; private set; }
    public Dictionary<string, TrophyEntry> trophyEntriesByName { get; private set; }
    /// <summary>
    /// Sums of current and maximum tiers over all entries, recomputed from zero on each
    /// UpdateTrophies pass.
    /// </summary>
    public int currTrophies { get; private set; }
    public int maxTrophies { get; private set; }

    private float m_intervalTimer = 0;

    public TrophyManager()
    {
        trophyEntriesByName = new Dictionary<string, TrophyEntry>();
    }

    public System.Collections.IEnumerator PreInitialize()
    {
        config = null;

        trophyEntriesByName.Clear();
        currTrophies = 0;
        maxTrophies = 0;

        m_intervalTimer = 0;

        // Default mode reads config/trophies from ConfigManager, and user event mode uses the
        // activated template's config only when an event is active.
        if (GameManager.instance.gameMode == GameMode.Default)
        {
            config = ConfigManager.instance.GetConfig<TrophiesConfig>("config", "trophies");
        }
        else if (GameManager.instance.gameMode == GameMode.UserEvent && UserEventManager.instance.HasActivatedEvent())
        {
            config = UserEventManager.instance.activatedTemplate.GetTrophiesConfig();
        }
        else
        {
            Debug.LogWarning("Unable to load config, unsupported game mode: " + GameManager.instance.gameMode.ToString(), gameObject);
        }

        if (config == null)
        {
            Debug.LogError("Unable to load trophies config.");
            StopAllCoroutines();
            yield return null;
        }

        yield return null;

        foreach (TrophyItemConfig currConfig in config.trophyItems)
        {
            TrophyEntry entry = new TrophyEntry(currConfig);
            // Dictionary.Add throws if two trophy items share a name.
            trophyEntriesByName.Add(entry.name, entry);
        }
        SetDirty();

        yield return null;
    }
    
    public System.Collections.IEnumerator Initialize()
    {
        // Adds to the totals that PreInitialize reset to zero, so running Initialize again without
        // PreInitialize would double them.
        foreach (TrophyEntry currEntry in trophyEntriesByName.Values)
        {
            currEntry.Initialize();
            currTrophies += currEntry.GetCurrentTier();
            maxTrophies += currEntry.GetMaxTier();
        }
        
        // Starting the timer at the interval makes the first ready Update run UpdateTrophies at
        // once rather than a second later.
        m_intervalTimer = UPDATE_INTERVAL;

        initialized = true;
        SetDirty();

        yield return null;
    }

    public System.Collections.IEnumerator PreSwitchMode()
    {
        // Clearing the flag stops Update from polling entries while they are rebuilt for the new
        // mode.
        initialized = false;
        yield return StartCoroutine(PreInitialize());
    }

    public System.Collections.IEnumerator SwitchMode()
    {
        yield return StartCoroutine(Initialize());
    }

    void Update()
    {
        if (initialized && GameManager.IsReady())
        {
            m_intervalTimer += Time.deltaTime;
            if (m_intervalTimer >= UPDATE_INTERVAL)
            {
                UpdateTrophies();
                // Resetting to zero discards any time past the interval, so checks run at most
                // once per UPDATE_INTERVAL.
                m_intervalTimer = 0.0f;
            }
        }
    }

    public delegate void OnTrophiesUpdated();
    public event OnTrophiesUpdated trophiesUpdatedCallbacks;

    private void UpdateTrophies()
    {
        currTrophies = 0;
        maxTrophies = 0;

        foreach (TrophyEntry currEntry in trophyEntriesByName.Values)
        {
            // Repeats until UpdateProgress returns false, showing one toaster for each true
            // result.
            while (currEntry.UpdateProgress())
            {
                // user event achievements get the achievements title, while trophies get the trophy title
                string toasterTitle = (currEntry.type == "UserEventAchievement") ? "toaster_title_user_event_achievement" : "toaster_title_trophy_unlocked";
                string title = LocalizationManager.instance.GetText(toasterTitle);
                string description = currEntry.GetLocalizedTitle();
                ToasterManager.instance.ShowToaster(ToasterType.TrophyUnlocked, title, description);
            }

            // automatically claim and mark as new user event achievements
            if (currEntry.type == "UserEventAchievement")
            {
                // These rewards are claimed directly on the entry, without the save, analytics and
                // callback that ClaimTrophy adds.
                if (currEntry.HasUnclaimedRewards())
                {
                    currEntry.ClaimRewards();
                    currEntry.MarkAchievementAsNew();
                }
            }

            currTrophies += currEntry.GetCurrentTier();
            maxTrophies += currEntry.GetMaxTier();
        }

        // Raised once per pass after all totals are recomputed, even when nothing changed.
        if (trophiesUpdatedCallbacks != null)
        {
            trophiesUpdatedCallbacks();
        }
    }

    public bool HasUnclaimedTrophies()
    {
        bool unclaimedTrophies = false;

        if (trophyEntriesByName != null)
        {
            foreach (TrophyEntry entry in trophyEntriesByName.Values)
            {
                if (entry.HasUnclaimedRewards())
                {
                    unclaimedTrophies = true;
                    break;
                }
            }
        }

        return unclaimedTrophies;
    }

    public void ClaimAllTrophies()
    {
        if (trophyEntriesByName != null)
        {
            foreach (TrophyEntry entry in trophyEntriesByName.Values)
            {
                if (entry.HasUnclaimedRewards())
                {
                    // Each claim goes through ClaimTrophy, so the user is saved and callbacks fire
                    // once per claimed entry.
                    ClaimTrophy(entry);
                }
            }
        }
    }

    public bool ClaimTrophy(TrophyEntry entry)
    {
        bool claimed = false;

        if (entry != null)
        {
            EconomyAnalyticsEvent analyticsEvent = new EconomyAnalyticsEvent()
            {
                type = "Trophy",
                summary = entry.name,
                context = "TrophyDialog"
            };

            if (entry.ClaimRewards())
            {
                // Only a successful claim saves the user, tracks the analytics event and notifies
                // listeners; otherwise false is returned.
                SessionManager.instance.SaveUser();
                AnalyticsHelper.TrackEvent(analyticsEvent);

                if (trophiesUpdatedCallbacks != null)
                {
                    trophiesUpdatedCallbacks();
                }

                claimed = true;
            }
        }

        return claimed;
    }

    public bool HasNewAchievements()
    {
        bool hasNewAchievement = false;

        if (trophyEntriesByName != null)
        {
            foreach (TrophyEntry entry in trophyEntriesByName.Values)
            {
                if (entry.hasNewAchievement)
                {
                    hasNewAchievement = true;
                    break;
                }
            }
        }

        return hasNewAchievement;
    }

    public TrophyEntry GetTrophyEntry(string trophyName)
    {
        if (trophyEntriesByName == null)
        {
            Debug.LogError("map is null.");
            return null;
        }

        // A missing name logs an error and returns null rather than throwing.
        if (!trophyEntriesByName.ContainsKey(trophyName))
        {
            Debug.LogError("map does not contain " + trophyName + ".");
            return null;
        }

        return trophyEntriesByName[trophyName];
    }

    public Dictionary<string, TrophyModel> GetTrophies()
    {
        Dictionary<string, TrophyModel> trophies = null;

        UserModel user = UserManager.instance.GetUser(false);
        if (user != null)
        {
            // Creates the user's trophy dictionary on first access; with no user, null is
            // returned.
            if (user.trophies == null)
            {
                user.trophies = new Dictionary<string, TrophyModel>();
            }
            trophies = user.trophies;
        }

        return trophies;
    }

    public TrophyModel GetTrophy(string trophyName, bool createIfEmpty = false)
    {
        TrophyModel trophy = null;

        Dictionary<string, TrophyModel> trophies = GetTrophies();
        if (trophies != null)
        {
            // A missing key and a stored null are treated alike: with createIfEmpty a new model is
            // stored in the user's dictionary, and otherwise null is returned.
            if (!trophies.TryGetValue(trophyName, out trophy) || trophy == null)
            {
                if (createIfEmpty)
                {
                    trophy = new TrophyModel();
                    trophies[trophyName] = trophy;
                }
            }
        }

        return trophy;
    }
}
