/*
 * Shows rewarded videos and an offer wall through the Supersonic agent, and turns finished views
 * into timed gameplay effects, instant rewards and premium credits. PreInitialize loads the ads
 * config and starts the SDK. Initialize then reapplies any bonus whose stored timers say it is
 * still running. A video goes from PlayVideoAd through the SDK callbacks (rewarded, then closed)
 * into CaptureAdSuccessEvent and ProcessAdReward, which update the user's timers, counters and
 * tags before the caller's callback runs. Update tears down bonuses whose period has lapsed, polls
 * for offer-wall credits on an interval and passes queued credits one per frame to
 * ProcessOfferwallCredit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJSON;

public class AdManager : MonoBehaviourSingleton<AdManager>
{
	/// <summary>
	/// Receives true only when the SDK reported a reward before the video closed, or when the page
	/// event path reports adCompleted.
	/// </summary>
	public delegate void RewardVideoViewComplete(bool success);

	/// <summary>
	/// Raised from RewardedVideoShowFailEvent with the ad type that was being shown, before that
	/// type is reset to None.
	/// </summary>
	public static event System.Action<AdType> OnRewardVideoFailedToShow;

	/// <summary>
	/// Keys into UserManager storage: the bonus period start, ad hoc start and last-presented
	/// values are timers, the stacked ads count is a counter, and the active ad hoc bonus and super
	/// lobby target are tags.
	/// </summary>
	private const string BONUS_PERIOD_START_TIME_KEY = "BonusPeriodStartTime";
    private const string STACKABLE_ADS_PERIOD_COUNT_KEY = "StackableAdsPeriodCount";
    private const string AD_HOC_BONUS_START_TIME_KEY = "AdHocBonusStartTime";
    private const string AD_HOC_ACTIVE_BONUS_KEY = "AdHocActiveBonus";
    private const string AD_HOC_SUPER_LOBBY_BONUS_TARGET_KEY = "AdHocSuperLobbyBonusTarget";
    private const string AD_HOC_LAST_PRESENTED_TIMESTAMP = "AdHocLastPresentedTimestamp";
    
	public bool initialized { get; private set; }
	public AdsConfig config { get; private set; }
	/// <summary>
	/// Effects this class applied for the stackable bonus, kept so RemoveStackableBonuses can hand
	/// exactly these back to EffectManager; null until the first apply.
	/// </summary>
	public List<BaseEffect> appliedStackableEffects { get; private set; }
	public List<BaseEffect> appliedAdHocEffects { get; private set; }
	/// <summary>
	/// In-memory copies of the IsBonusActive results, set when bonuses are applied; Update compares
	/// them with the timer-based result so that each expiry is handled once.
	/// </summary>
	public bool isStackableBonusActive { get; private set; }
	public bool isAdHocBonusActive { get; private set; }

	/// <summary>
	/// Completion handler for the video now showing; RewardedVideoAdClosedEvent or the adCompleted
	/// and adAbandoned page events invoke it and then clear it.
	/// </summary>
	private RewardVideoViewComplete m_callback;
	/// <summary>
	/// Set by RewardedVideoAdRewardedEvent and read when the video closes, so the outcome is
	/// decided at close time; reset after every close.
	/// </summary>
	private bool m_rewardVideoSuccessful = false;
	private bool m_adsAvailable;

    private bool m_offerwallAvailable = false;
    /// <summary>
    /// Ad hoc bonus offered by PresentAdHocAd; ProcessAdReward uses it and then clears it, and
    /// cancelling or closing the dialog clears it too.
    /// </summary>
    private AdHocBonusConfig m_pendingAdHocBonus;
	/// <summary>
	/// Kind of ad in flight. It selects the reward path in ProcessAdReward and the tracking
	/// context, and is reset to None after a success or a show failure.
	/// </summary>
	private AdType m_type;
    /// <summary>
    /// Credit payloads from the SDK are queued here, and Update drains them one per frame while no
    /// offer wall is open.
    /// </summary>
    private Queue<Dictionary<string, object>> m_OfferCreditQueue = new Queue<Dictionary<string, object>>();
    /// <summary>
    /// Shop item whose rewards are rewritten to grant offer-wall credits; DisplayOfferWall sets it,
    /// or ProcessOfferwallCredit looks it up when it is still null.
    /// </summary>
    private ShopItemConfig m_offerWallShopConfig;
    /// <summary>
    /// Server time of the last credit poll, compared with the polling interval in Update.
    /// </summary>
    private int m_lastOfferwallPoll = 0;
    private bool m_offerwallDisabled = false;
    private bool m_offerInProgress = false;
    /// <summary>
    /// Counts failure alerts shown across both offer-wall failure handlers; no more alerts appear
    /// once it reaches config.maxFailedAlerts.
    /// </summary>
    private int m_failedAlertsDisplayed = 0;

    /// <summary>
    /// Loads the ads config, then starts the Supersonic agent. The app key comes from the
    /// environment's supersonic entry under the Application.platform name, and the device
    /// identifier serves as the user id. Rewarded video and offer wall are both initialised here,
    /// and the offer wall is marked available right away rather than in its init callback.
    /// </summary>
    public IEnumerator PreInitialize()
	{
		this.config = null;

		this.config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<AdsConfig>("config", "ads", false);

		if(this.config == null)
		{
			Debug.LogError("Unable to load ads config.");
			base.StopAllCoroutines();
			yield return null;
		}

        yield return null;

        m_rewardVideoSuccessful = false;

        Supersonic.Agent.start();
        string uniqueUserId = SystemInfo.deviceUniqueIdentifier;
        JSONNode supersonicConfig = MonoBehaviourSingleton<EnvironmentManager>.instance.GetConfigValue("supersonic");
        string appKey = (string)supersonicConfig[Application.platform.ToString()]["appKey"];
        // Set before both init calls, so the setting is already in place when rewarded video and
        // offer wall start.
        SupersonicConfig.Instance.setClientSideCallbacks(true);
        Supersonic.Agent.initRewardedVideo(appKey, uniqueUserId);
        Supersonic.Agent.initOfferwall(appKey, uniqueUserId);
        m_offerwallAvailable = true;

        this.SetDirty();

        yield return null;
	}

	/// <summary>
	/// Rebuilds in-memory bonus effects from stored state: for each ad type whose timers still say
	/// active, the effects are applied again and the matching flag is set. A second call without
	/// Reset or PreSwitchMode in between only logs a warning.
	/// </summary>
	public IEnumerator Initialize()
	{	
        if (!this.initialized)
        {
            if(this.IsBonusActive(AdType.Stackable))
            {
				this.ApplyStackableBonuses();
				this.isStackableBonusActive = true;
			}

			if (this.IsBonusActive(AdType.AdHoc))
			{
				this.ApplyAdHocBonuses();
				this.isAdHocBonusActive = true;
			}

			this.initialized = true;

            this.SetDirty();

            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

	/// <summary>
	/// Removes every effect this class applied, clears both flags and the initialized guard, then
	/// waits for Initialize, so bonuses are reapplied from the stored timers, which this method
	/// leaves untouched.
	/// </summary>
	public IEnumerator Reset()
	{
		this.initialized = false;

		this.RemoveStackableBonuses();
		this.isStackableBonusActive = false;

		this.RemoveAdHocBonuses();
		this.isAdHocBonusActive = false;

		yield return StartCoroutine(this.Initialize());
	}

	/// <summary>
	/// Same teardown as Reset but without reinitialising; SwitchMode runs Initialize afterwards, so
	/// the two must be called in that order.
	/// </summary>
	public IEnumerator PreSwitchMode()
	{
		this.initialized = false;

		this.RemoveStackableBonuses();
		this.isStackableBonusActive = false;

		this.RemoveAdHocBonuses();
		this.isAdHocBonusActive = false;

		yield return null;
	}

	public IEnumerator SwitchMode()
	{
		yield return StartCoroutine(this.Initialize());
	}

    /// <summary>
    /// Runs only after Initialize and once GameManager is ready. Each frame it compares the
    /// in-memory flags with the timer-based IsBonusActive. An expired bonus is then torn down once,
    /// its stored markers are cleared and the user is saved immediately.
    /// </summary>
    void Update()
	{
		if(this.initialized && GameManager.IsReady())
		{
			// Invalidate stackable bonuses
			if(this.isStackableBonusActive && !this.IsBonusActive(AdType.Stackable))
			{
				this.isStackableBonusActive = false;
				this.RemoveStackableBonuses();
                // A count of zero makes the stackable duration zero, so IsBonusActive keeps
                // returning false even though the start time stays stored.
                SetStackedAdsCount(0);
				MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
			}

			// Invalidate adhoc bonus
			if(this.isAdHocBonusActive && !this.IsBonusActive(AdType.AdHoc))
			{
				this.isAdHocBonusActive = false;
				this.RemoveAdHocBonuses();
				// With the tags cleared, GetActiveAdHocBonusConfig returns null, so the old start
				// time can no longer make the bonus active.
				this.SetActiveAdHocBonus(string.Empty);
				this.SetAdHocSuperLobbyBonusTarget(string.Empty);
				MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
			}

            // Check for pending offerwall credits
            if (!m_offerwallDisabled && !m_offerInProgress && Alvedex.TimeHelper.GetTimeElapsedSinceEvent(m_lastOfferwallPoll) > GetOfferWallPollingInterval())
            {
                this.PollOfferwallForCredits();
            }

            // Check queue
            if (!m_offerwallDisabled && !m_offerInProgress && m_OfferCreditQueue.Count > 0)
            {
                this.ProcessOfferwallCredit(m_OfferCreditQueue.Dequeue());
            }
        }
	}

    /// <summary>
    /// Subscribes every SDK handler; OnDisable removes the same set, so the two lists must stay in
    /// step or handlers are added twice or left attached.
    /// </summary>
    void OnEnable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onRewardedVideoShowFailEvent += RewardedVideoShowFailEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;
        SupersonicEvents.onOfferwallInitSuccessEvent += OfferwallInitSuccessEvent;
        SupersonicEvents.onOfferwallInitFailEvent += OfferwallInitFailEvent;
        SupersonicEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
        SupersonicEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        SupersonicEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        SupersonicEvents.onOfferwallShowFailEvent += OfferwallShowFailEvent;
        SupersonicEvents.onGetOfferwallCreditsFailEvent += GetOfferwallCreditsFailEvent;
    }

    void OnDisable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        SupersonicEvents.onRewardedVideoShowFailEvent -= RewardedVideoShowFailEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
        SupersonicEvents.onOfferwallInitSuccessEvent -= OfferwallInitSuccessEvent;
        SupersonicEvents.onOfferwallInitFailEvent -= OfferwallInitFailEvent;
        SupersonicEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;
        SupersonicEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
        SupersonicEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
        SupersonicEvents.onOfferwallShowFailEvent -= OfferwallShowFailEvent;
        SupersonicEvents.onGetOfferwallCreditsFailEvent -= GetOfferwallCreditsFailEvent;
    }

    /// <summary>
    /// Clears stored bonus markers whose period has lapsed, for instance while the game was not
    /// running, without touching applied effects; each value is written only if it is not already
    /// cleared.
    /// </summary>
    public void ProcessOfflineDone()
    {
        // Check if the stackable ads are not active
        if(!IsBonusActive(AdType.Stackable) && GetStackedAdsCount() != 0)
        {
            SetStackedAdsCount(0);
        }

        if(!IsBonusActive(AdType.AdHoc))
        {
            if(!string.IsNullOrEmpty(GetActiveAdHocBonus()))
            {
                SetActiveAdHocBonus(string.Empty);
            }

            if(!string.IsNullOrEmpty(GetAdHocSuperLobbyBonusTarget()))
            {
                SetAdHocSuperLobbyBonusTarget(string.Empty);
            }
        }
    } 

    /// <summary>
    /// Both getters fall back to 0 without a config: a polling interval of 0 polls whenever the
    /// elapsed time is positive, and an alert cap of 0 suppresses every failure alert.
    /// </summary>
    int GetOfferWallPollingInterval()    
    {
        int result = 0;

        if(config != null)
        {
            result = config.offerWallPollingInterval;
        }

        return result;
    }

    int GetMaxFailedAlerts()
    {
        int result = 0;

        if (config != null)
        {
            result = config.maxFailedAlerts;
        }

        return result;
    }

	/// <summary>
	/// Linear search by exact, case-sensitive name. An empty name or a missing config yields null,
	/// which callers treat as no active ad hoc bonus.
	/// </summary>
	AdHocBonusConfig GetAdHocBonusConfigWithName(string bonusName)
	{
		AdHocBonusConfig result = null;

		if(this.config != null && !string.IsNullOrEmpty(bonusName))
		{
			foreach(AdHocBonusConfig config in this.config.adHocAdBonuses)
			{
				if(config.name.Equals(bonusName))
				{
					result = config;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Resolves the stored active-bonus tag to its config, so the tag must match the name of an
	/// adHocAdBonuses entry.
	/// </summary>
	AdHocBonusConfig GetActiveAdHocBonusConfig()
	{
		string bonusName = this.GetActiveAdHocBonus();
		return this.GetAdHocBonusConfigWithName(bonusName);
	}

	public int GetRewardVideoCooldown()
	{
		int result = 0;

		if(this.config != null)
		{
			result = this.config.rewardVideoCooldown;
		}

		return result;
	}

	/// <summary>
	/// Returns the configured effect names only while the stackable bonus is active, and null
	/// otherwise; ApplyStackableBonuses therefore applies nothing for a lapsed period unless
	/// forceApply is passed.
	/// </summary>
	List<string> GetActiveEffectNames()
	{
		List<string> result = null;

		if(this.config != null && IsBonusActive(AdType.Stackable))
		{
			result = this.config.effectsToApply;
		}

		return result;
	}

	/// <summary>
	/// Matches on effectType, so if two configs share a type, the first one is returned.
	/// </summary>
	EffectConfig GetEffectConfig(string effectName)
	{
		EffectConfig result = null;

		if(this.config != null)
		{
			foreach(EffectConfig config in this.config.effects)
			{
				if(config.effectType.Equals(effectName))
				{
					result = config;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Stackable is active while the time since the period start is below cooldown times stacked
	/// count. For example, a cooldown of 600 and 3 stacked ads give 1800, so the bonus ends 1800
	/// after the start. Ad hoc is active while its expiration lies in the future and the active
	/// config has duration effects, so an instant-only bonus never counts as active. Any other type
	/// returns false.
	/// </summary>
	public bool IsBonusActive(AdType type)
	{
		bool result = false;

		switch(type)
		{
		case AdType.Stackable:
			
			int startTime = this.GetLastBonusPeriodStartTime();

			if(startTime > 0)
			{
				int bonusDuration = this.GetRewardVideoCooldown() * this.GetStackedAdsCount();

				if(bonusDuration > 0)
				{
					int timeElapsed = Alvedex.TimeHelper.GetTimeElapsedSinceEvent(startTime);

					if(timeElapsed < bonusDuration)
					{
						result = true;
					}
				}
			}

			break;

		case AdType.AdHoc:

			int timeRemaining = this.GetBonusTimeRemaining(AdType.AdHoc);

			if(timeRemaining > 0)
			{
				AdHocBonusConfig activeConfig = this.GetActiveAdHocBonusConfig();

				if(activeConfig != null && activeConfig.HaveDurationEffects())
				{
					result = true;
				}
			}

			break;
		}

		return result;
	}

	/// <summary>
	/// Takes the end time from GetBonusExpirationTime and returns 0 when that is 0, meaning no
	/// start time or no usable config.
	/// </summary>
	public int GetBonusTimeRemaining(AdType type)
	{
		int result = 0;
		int endTime = 0;

		switch(type)
		{
		case AdType.Stackable:

			endTime = GetBonusExpirationTime(AdType.Stackable);

			if(endTime > 0)
			{
				result = Alvedex.TimeHelper.GetTimeRemainingUntilEvent(endTime);
			}

			break;

		case AdType.AdHoc:

			endTime = GetBonusExpirationTime(AdType.AdHoc);

			if(endTime > 0)
			{
				result = Alvedex.TimeHelper.GetTimeRemainingUntilEvent(endTime);
			}

			break;
		}

		return result;
	}

    /// <summary>
    /// The stackable end is start plus count times cooldown; for example, start 1000 with 2 ads and
    /// a cooldown of 600 gives 2200. The ad hoc end is start plus the active config's duration and
    /// needs a start time, an active config and a positive duration; otherwise the result is 0.
    /// </summary>
    public int GetBonusExpirationTime(AdType type)
    {
        int result = 0;
        int startTime = 0;

        switch (type)
        {
            case AdType.Stackable:

                startTime = GetLastBonusPeriodStartTime();

                if (startTime > 0)
                {
                    result = startTime + (this.GetStackedAdsCount() * this.GetRewardVideoCooldown());
                }

                break;

            case AdType.AdHoc:

                startTime = GetLastAdHocBonusPeriodStartTime();
                AdHocBonusConfig config = this.GetActiveAdHocBonusConfig();

                if (startTime > 0 && config != null && config.duration > 0)
                {
                    result = startTime + config.duration;
                }

                break;
        }

        return result;
    }

    /// <summary>
    /// Latest end a full stack could reach: start plus maxStackableAds times cooldown, for example
    /// 1000 + 5 × 600 = 4000. Without a config it is just the start time, and with a start time of
    /// 0 it is just the product.
    /// </summary>
    public int GetAdBonusPeriodEndTime()
	{
		int result = GetLastBonusPeriodStartTime();

		if(config != null)
		{
			result = result + (config.maxStackableAds * this.GetRewardVideoCooldown());
		}

		return result;
	}

	/// <summary>
	/// Hands each applied effect back to EffectManager and empties the list, so the next apply
	/// starts from nothing.
	/// </summary>
	public void RemoveStackableBonuses()
	{
		if(this.appliedStackableEffects != null)
		{
			for(int i = 0; i < appliedStackableEffects.Count; i++)
			{
				MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(this.appliedStackableEffects[i]);
			}

			this.appliedStackableEffects.Clear();
		}

        this.SetDirty();
    }

	/// <summary>
	/// Applies each configured effect under an id made of Ads_Stackable- plus its type, keeping the
	/// effects EffectManager returns. forceApply reads effectsToApply directly and skips the
	/// active-period check in GetActiveEffectNames.
	/// </summary>
	public void ApplyStackableBonuses(bool forceApply = false)
	{
		if(this.appliedStackableEffects == null)
		{
			this.appliedStackableEffects = new List<BaseEffect>();
		}

		// Get the effects to apply either from the forceApply property or the gameplay configuration
		List<string> effects = null;

		if(forceApply == true)
		{
			if(this.config != null)
			{
				effects = this.config.effectsToApply;
			}
		}
		else
		{
			effects = this.GetActiveEffectNames();
		}

		// Apply the effects
		if(effects != null && effects.Count > 0)
		{
			foreach(string effectName in effects)
			{
				EffectConfig effectConfig = this.GetEffectConfig(effectName);

				string id = "Ads_Stackable-" + effectConfig.effectType;
				BaseEffect effect = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffect(effectConfig.effectType, effectConfig.effectOptions, id);
				if(effect != null)
				{
					this.appliedStackableEffects.Add(effect);
				}
			}
		}

        this.SetDirty();
    }

	/// <summary>
	/// Remove first, then apply, so the list holds only the effects for the current state.
	/// </summary>
	public void RefreshStackableBonuses()
	{
		this.RemoveStackableBonuses();
		this.ApplyStackableBonuses();
	}

	/// <summary>
	/// Only the candidate level is checked; a missing config blocks ad hoc ads.
	/// </summary>
	public bool CanDisplayAdHocAds()
	{
		bool result = false;

		// Check if the user is the right level
		if(this.config != null && MonoBehaviourSingleton<CandidateManager>.instance.GetCandidateLevel() >= this.config.adHocMinimumLevel)
		{
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Picks the bonus to offer and shows a confirm dialog. Accepting plays an ad hoc video;
	/// cancelling or closing logs a dismissal and drops the pending bonus.
	/// </summary>
	public void PresentAdHocAd()
	{
		// The first draw never returns the last index, because the int upper bound is exclusive.
		// The second draw swaps in the last entry for rolls 90 to 99, which is 10 of 100. With 4
		// bonuses, indexes 0 to 2 share the other 90% and index 3 gets exactly 10%.
		int index = Random.Range(0, this.config.adHocAdBonuses.Count - 1);
		index = Random.Range(0, 100) >= 90 ? this.config.adHocAdBonuses.Count - 1 : index;
		this.m_pendingAdHocBonus = this.config.adHocAdBonuses[index];

		Alvedex.AnalyticsHelper.TrackNavActionEvent(this.GetType().ToString(), "AdHoc Offer", this.m_pendingAdHocBonus.name, Alvedex.AnalyticsHelper.NAV_ACTION_IMPRESSION);

		FancyConfirmDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<FancyConfirmDialog>();

		if (dialog)
		{
			string offerTxt = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("AdHocAds_" + m_pendingAdHocBonus.name + "_present");

            UncleSamState unclestate = UncleSamState.Aggressive_Idle;

            // Copied to a local because ProcessAdReward clears m_pendingAdHocBonus before the
            // video callback runs, so the callback must not read the field.
            AdHocBonusConfig bonusToApply = this.m_pendingAdHocBonus;

            dialog.Populate(new ConfirmDialog.Options()
            {
				messageText = offerTxt,
				acceptButtonCallback = delegate ()
				{
					this.PlayVideoAd(AdType.AdHoc, delegate (bool success)
					{
						if (success == true)
						{
							this.AdHocAdViewSuccess(bonusToApply);
						}
					});
				},
				cancelButtonCallback = delegate ()
				{
					this.TrackAdHocAdImpression(false, bonusToApply);
					m_pendingAdHocBonus = null;
				},
				closeButtonCallback = delegate ()
				{
					this.TrackAdHocAdImpression(false, bonusToApply);
					m_pendingAdHocBonus = null;
				},
				forceClose = true
            }, unclestate);
		}
	}

	/// <summary>
	/// Shows the confirmation text for the claimed bonus, except AdHocSuperStack, which gets none,
	/// and then logs the acceptance. The super lobby message names the investment chosen in
	/// ProcessAdReward, which has already run by the time this callback fires.
	/// </summary>
	public void AdHocAdViewSuccess(AdHocBonusConfig config)
	{
        if(!config.name.Equals("AdHocSuperStack"))
        {
            Dictionary<string, string> parameters = null;

            if (config.name.Equals("AdHocSuperLobby"))
            {
                // Super lobby
                string investmentName = this.GetAdHocSuperLobbyBonusTarget();
                string niceName = MonoBehaviourSingleton<LocalizationManager>.instance.GetText(investmentName + "_name");
                parameters = new Dictionary<string, string> { { "lobbyName", niceName } };
            }
            else if (config.name.Equals("AdHocGoldBars"))
            {
                // Gold Bars
                string amount = "0";

                if (config.rewards != null && config.rewards.Count > 0)
                {
                    RewardConfig rewardConfig = config.rewards[0];

                    if (rewardConfig.parameters != null)
                    {
                        object result = null;

                        if (rewardConfig.parameters.TryGetValue("resourceAmount", out result))
                        {
                            amount = result.ToString();
                        }
                    }
                }

                parameters = new Dictionary<string, string> { { "goldBarAmount", amount } };
            }

            UncleSamState unclestate = UncleSamState.Aggressive_Idle;
            string message = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("AdHocAds_" + config.name + "_confirm", parameters);
            DialogHelper.DisplayFancyAlert(unclestate, message, delegate ()
            {
            });
        }

		this.TrackAdHocAdImpression(true, config);
	}

	/// <summary>
	/// Sends a clicked or a dismissed nav event, then a PlayFab player event that carries the whole
	/// bonus config object.
	/// </summary>
	private void TrackAdHocAdImpression(bool offerAccepted, AdHocBonusConfig config)
	{
		if (offerAccepted)
		{
			// analytics
			Alvedex.AnalyticsHelper.TrackNavActionEvent(this.GetType().ToString(), "AdHoc Offer", config.name, Alvedex.AnalyticsHelper.NAV_ACTION_CLICKED);
		}
		else
		{
			Alvedex.AnalyticsHelper.TrackNavActionEvent(this.GetType().ToString(), "AdHoc Offer", config.name, Alvedex.AnalyticsHelper.NAV_ACTION_DISMISSED);
		}

        // Finally, save to PlayFab
		MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_viewed_adhoc_ad", (new Dictionary<string, object>()
			{
				{ "offerAccepted", offerAccepted},
                { "adHocBonusConfig", config}
            }));
    }

    /// <summary>
    /// Same removal as RemoveStackableBonuses, for the ad hoc effect list.
    /// </summary>
    public void RemoveAdHocBonuses()
	{
		if(appliedAdHocEffects != null)
		{
			for(int i = 0; i < appliedAdHocEffects.Count; i++)
			{
				MonoBehaviourSingleton<EffectManager>.instance.RemoveEffect(appliedAdHocEffects[i]);
			}

			appliedAdHocEffects.Clear();
		}

        this.SetDirty();
    }

	/// <summary>
	/// Applies the active bonus. Duration effects are registered under ids made of Ads_AdHoc- plus
	/// their type and kept for later removal. Instant rewards are granted directly and not kept.
	/// Nothing happens without an active bonus tag, which ProcessAdReward sets just before calling
	/// this.
	/// </summary>
	public void ApplyAdHocBonuses()
	{
		AdHocBonusConfig activeConfig = this.GetActiveAdHocBonusConfig();

		if(activeConfig != null)
		{
			if(activeConfig.HaveDurationEffects())
			{
				// Create effect holder
				if(appliedAdHocEffects == null)
				{
					appliedAdHocEffects = new List<BaseEffect>();
				}

				foreach(EffectConfig effectConfig in activeConfig.effects)
				{
					string id = "Ads_AdHoc-" + effectConfig.effectType;
					BaseEffect effect = MonoBehaviourSingleton<EffectManager>.instance.ApplyEffect(effectConfig.effectType, effectConfig.effectOptions, id);
					if(effect != null)
					{
						appliedAdHocEffects.Add(effect);
					}
				}
			}

			if(activeConfig.HaveInstantRewards())
			{
				Alvedex.RewardHelper.ApplyRewards(activeConfig.rewards);
			}
		}

        this.SetDirty();
    }

	void RefreshAdHocBonuses()
	{
		RemoveAdHocBonuses();
		ApplyAdHocBonuses();
	}

	/// <summary>
	/// True only for the investment stored as the super lobby target while an AdHocSuperLobby bonus
	/// is active; an empty stored target matches nothing.
	/// </summary>
	public bool IsActiveSuperLobby(string investmentName)
	{
		bool result = false;

		if(IsBonusActive(AdType.AdHoc))
		{
			AdHocBonusConfig activeConfig = this.GetActiveAdHocBonusConfig();
			
			if(activeConfig != null && activeConfig.name.Equals("AdHocSuperLobby"))
			{
				string targetInvestmentName = this.GetAdHocSuperLobbyBonusTarget();
				
				if(!string.IsNullOrEmpty(targetInvestmentName) && targetInvestmentName == investmentName)
				{
					result = true;
				}
			}
		}

		return result;
	}

    void RewardedVideoInitSuccessEvent() { }

	void RewardedVideoInitFailEvent(SupersonicError error)
	{
		Debug.LogError(error.getDescription());
	}

	/// <summary>
	/// Opening a video records ad_start and mutes audio through CaptureAdStartEvent; the extra
	/// analytics event is sent only when an event name is configured.
	/// </summary>
	void RewardedVideoAdOpenedEvent()
	{
		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb("AdManager:RewardedVideoAdOpenedEvent:" + this.m_type.ToString());

		CaptureAdStartEvent();

		if(!string.IsNullOrEmpty(MonoBehaviourSingleton<KongregateManager>.instance.adjustRewardVideo))
		{
			KongregateAPI.GetAPI().Analytics.AddEvent(MonoBehaviourSingleton<KongregateManager>.instance.adjustRewardVideo);
		}
	}

	/// <summary>
	/// The SDK reports the reward before the close, so the success flag decides the outcome here.
	/// On success the reward is processed and tracked first and the callback runs second. The flag
	/// and the callback are cleared in every case, so the next video starts fresh.
	/// </summary>
	void RewardedVideoAdClosedEvent()
	{
		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb("AdManager:RewardedVideoAdClosedEvent:" + this.m_type.ToString());

		UnMuteSounds();

		if (this.m_callback != null && this.m_rewardVideoSuccessful)
		{
			CaptureAdSuccessEvent();
			this.m_callback.Invoke(true);
		}
		else if (this.m_callback != null && !this.m_rewardVideoSuccessful)
		{
			this.m_callback.Invoke(false);
		}

		m_rewardVideoSuccessful = false;
		m_callback = null;
	}

	void VideoAvailabilityChangedEvent(bool available) { } 

	void VideoStartEvent() { }

	/// <summary>
	/// Audio is restored on video end as well as on close, whichever comes.
	/// </summary>
	void VideoEndEvent()
	{
		UnMuteSounds();
	}

	/// <summary>
	/// Records success only; the reward itself is granted when the video closes.
	/// </summary>
	void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
	{
		MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb("AdManager:RewardedVideoAdRewardedEvent:" + this.m_type.ToString());

		m_rewardVideoSuccessful = true;
	}

	/// <summary>
	/// Logs the error with a stack trace, tells listeners which type failed, then resets the type
	/// to None.
	/// </summary>
	void RewardedVideoShowFailEvent(SupersonicError error)
	{
        if(error != null)
        {
            MonoBehaviourSingleton<LogManager>.instance.SendLog("SuperSonicRewardVideo", System.Environment.StackTrace, LogType.Error,
            new Dictionary<string, string>()
            {
                {"Event", "RewardedVideoShowFailEvent"},
                {"ErrorMessage", error.ToString()}
            });
        }

        if (AdManager.OnRewardVideoFailedToShow != null)
        {
            AdManager.OnRewardVideoFailedToShow(m_type);
        }

		this.m_type = AdType.None;
	}

    /// <summary>
    /// Init success clears the in-progress flag.
    /// </summary>
    void OfferwallInitSuccessEvent()
    {
        m_offerInProgress = false;
    }

	/// <summary>
	/// Disables polling and credit processing in Update; nothing in this class clears the flag
	/// again.
	/// </summary>
	void OfferwallInitFailEvent(SupersonicError error) 
    {
        if (error != null)
        {
            MonoBehaviourSingleton<LogManager>.instance.SendLog("SuperSonicOfferWall", System.Environment.StackTrace, LogType.Error,
            new Dictionary<string, string>()
            {
                {"Event", "OfferwallInitFailEvent"},
                {"ErrorMessage", error.ToString()}
            });
        }

        m_offerwallDisabled = true;
    }

	/// <summary>
	/// Marks an offer in progress, which pauses polling and credit processing in Update until the
	/// wall closes or fails to show.
	/// </summary>
	void OfferwallOpenedEvent()
    {
        Alvedex.AnalyticsHelper.TrackEvent("ad_start", new Dictionary<string, object>() { { "ad_type", "offerwall"}, { "is_optional", true }, { "context_of_offer", "ShopDialog" } });

        if (!string.IsNullOrEmpty(MonoBehaviourSingleton<KongregateManager>.instance.adjustOfferwall))
        {
            KongregateAPI.GetAPI().Analytics.AddEvent(MonoBehaviourSingleton<KongregateManager>.instance.adjustOfferwall);
        }

        m_offerInProgress = true;
    }

	/// <summary>
	/// The alert is limited by maxFailedAlerts through a counter shared with
	/// GetOfferwallCreditsFailEvent, while the error log is sent whenever an error is given.
	/// </summary>
	void OfferwallShowFailEvent(SupersonicError error)
    {
        if(m_failedAlertsDisplayed < GetMaxFailedAlerts())
        {
            string txt = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("AlertMessage_OfferWallUnavailable", null);
            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, txt, null);
            m_failedAlertsDisplayed++;
        }

        if (error != null)
        {
            MonoBehaviourSingleton<LogManager>.instance.SendLog("SuperSonicOfferWall", System.Environment.StackTrace, LogType.Error,
            new Dictionary<string, string>()
            {
                {"Event", "OfferwallShowFailEvent"},
                {"ErrorMessage", error.ToString()}
            });
        }

        m_offerInProgress = false;
    }

    /// <summary>
    /// Credits are only queued here; Update grants them later.
    /// </summary>
    void OfferwallAdCreditedEvent(Dictionary<string,object> dict)
    {
        this.m_OfferCreditQueue.Enqueue(dict);
    }

    void GetOfferwallCreditsFailEvent(SupersonicError error)
    {
        if(m_failedAlertsDisplayed < GetMaxFailedAlerts())
        {
            string txt = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("AlertMessage_OfferWallCreditFailed", null);
            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, txt, null);
            m_failedAlertsDisplayed++;
        }

        if (error != null)
        {
            MonoBehaviourSingleton<LogManager>.instance.SendLog("SuperSonicOfferWall", System.Environment.StackTrace, LogType.Error,
            new Dictionary<string, string>()
            {
                {"Event", "GetOfferwallCreditsFailEvent"},
                {"ErrorMessage", error.ToString()}
            });
        }
    }

    /// <summary>
    /// If the wall was open and no credits had been queued by the time it closed, the player is
    /// told credits may arrive later; the flag then clears so Update resumes.
    /// </summary>
    void OfferwallClosedEvent()
    {
        if(m_offerInProgress && m_OfferCreditQueue.Count == 0)
        {
            // show the alert
            string txt = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("AlertMessage_OfferWallCreditDelay", null);
            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, txt, null);
        }


        m_offerInProgress = false;
    }

    /// <summary>
    /// The poll time is stamped before the request, so a failed request still waits a full interval
    /// before the next poll.
    /// </summary>
    void PollOfferwallForCredits()
    {
        this.m_lastOfferwallPoll = MonoBehaviourSingleton<TimeManager>.instance.serverTime;
        Supersonic.Agent.getOfferwallCredits();
    }

    /// <summary>
    /// Turns a credit payload into premium currency. The count is parsed from the credits entry,
    /// and nothing is granted when that entry is missing or the count is 0 or less. The player
    /// confirms an alert first. Only then is the shop item's reward rewritten, the reward applied,
    /// the user saved, and the analytics and PlayFab events written.
    /// </summary>
    void ProcessOfferwallCredit(Dictionary<string,object> dict)
    {
        int premiumCount = 0;

        if(dict != null)
        {
            if(dict.ContainsKey("credits"))
            {
                premiumCount = System.Convert.ToInt32(dict["credits"].ToString());
            }
        }

        // Credits that arrive before DisplayOfferWall stored an offer-wall shop item, e.g. after a
        // restart, are granted through the shop's offer-wall item.
        if(this.m_offerWallShopConfig == null && MonoBehaviourSingleton<ShopManager>.instance.GetShopItemConfigs() != null)
        {
            this.m_offerWallShopConfig = MonoBehaviourSingleton<ShopManager>.instance.GetShopItemConfigs().Find(c => c.purchaseType == ShopItemPurchaseType.OfferWall);
        }
        if(this.m_offerWallShopConfig != null && premiumCount > 0)
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("premiumCount", dict["credits"].ToString());
            string txt = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("AlertMessage_OfferWallCreditComplete", parms);
            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, txt, delegate
            {
                // The same shop item object is rewritten for each credit, so its rewards hold only
                // the latest amount, which ApplyRewards then grants.
                this.m_offerWallShopConfig.resourceType = "Premium";
                this.m_offerWallShopConfig.resourceCost = 0;
                RewardConfig resourceRewardConfig = new RewardConfig();
                resourceRewardConfig.type = RewardType.Resource;
                resourceRewardConfig.parameters = new Dictionary<string, object>() { { "resourceType", "Premium" }, { "resourceAmount", dict["credits"].ToString() } };
                List<RewardConfig> rewards = new List<RewardConfig>();
                rewards.Add(resourceRewardConfig);
                this.m_offerWallShopConfig.rewards = rewards;

                Alvedex.EconomyAnalyticsEvent econEvent = new Alvedex.EconomyAnalyticsEvent()
                {
                    type = "ShopItem",
                    summary = Alvedex.RewardHelper.SummarizeRewards(this.m_offerWallShopConfig.rewards),
                    context = "ShopDialog_OfferWall"
                };

                Dictionary<string, object> ctparams = new Dictionary<string, object>()
                {
                    { "ad_type", "offerwall"},
                    {"reward", JsonConvert.SerializeObject(this.m_offerWallShopConfig.rewards) },
                    { "context_of_offer", "ShopDialog" }
                };

                // Capture ad_end event manually
                Alvedex.AnalyticsHelper.TrackEvent("ad_end", ctparams);

                Alvedex.RewardHelper.ApplyRewards(this.m_offerWallShopConfig.rewards);
                MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();

                Alvedex.AnalyticsHelper.TrackEvent(econEvent);

                // Log to PlayFab            
                MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_credited_offerwall", ctparams);
            });  
        }
    }

	/// <summary>
	/// Keeps the shop item only when it is an offer-wall item, then shows the wall;
	/// ProcessOfferwallCredit later uses that item.
	/// </summary>
	public void DisplayOfferWall(ShopItemConfig config)
	{
        if (config != null && config.purchaseType == ShopItemPurchaseType.OfferWall)
        {
            this.m_offerWallShopConfig = config;
        }

        Supersonic.Agent.showOfferwall();
	}

	/// <summary>
	/// Starts a video of the given type; a null callback keeps whichever callback is already
	/// stored.
	/// </summary>
	public void PlayVideoAd(AdType type, RewardVideoViewComplete callback = null)
	{
		m_type = type;
        Supersonic.Agent.showRewardedVideo();

        if (callback != null)
        {
            m_callback = callback;
        }
	}

	/// <summary>
	/// Needs both SDK availability and at least one stackable slot left.
	/// </summary>
	public bool CanPlayVideoAd()
	{
		return IsVideoAdAvailable() && NumRemainingStackableAds() > 0;
	}

    /// <summary>
    /// Asks the SDK on every call and stores the answer.
    /// </summary>
    public bool IsVideoAdAvailable()
    {
        m_adsAvailable = Supersonic.Agent.isRewardedVideoAvailable();
        return m_adsAvailable;
    }

    public bool IsOfferWallAvailable()
    {
        return this.m_offerwallAvailable;
    }

	/// <summary>
	/// String-driven path for ad events from the host page. adCompleted grants the reward and calls
	/// back with true. adAbandoned restores audio, calls back with false and resets the type. Each
	/// callback is cleared after one use.
	/// </summary>
	public void KongregateAdsEventHandler(string eventName)
	{
		Debug.Log("KongregateAdsEventHandler::" + eventName);

		if(eventName.Equals("adsAvailable"))
		{
			m_adsAvailable = true;
		}
		else if(eventName.Equals("adsUnavailable"))
		{
			m_adsAvailable = false;
		}
		else if(eventName.Equals("adOpened"))
		{
			CaptureAdStartEvent();
		}
		else if(eventName.Equals("adCompleted"))
		{
			// Evaluates window.focus() in the host page before the reward is processed.
			Application.ExternalEval("window.focus();");
			CaptureAdSuccessEvent();
			if(m_callback != null)
			{
				m_callback(true);
				m_callback = null;
			}
		}
		else if(eventName.Equals("adAbandoned"))
		{
			UnMuteSounds();
			if(m_callback != null)
			{
				m_callback(false);
				m_callback = null;
			}
			m_type = AdType.None;
		}
	}

	/// <summary>
	/// Starts from maxStackableAds; while a stackable bonus is active and the period check passes,
	/// it subtracts the stacked count and clamps at 0. For example, a maximum of 5 with 3 stacked
	/// leaves 2, and 7 stacked leaves 0. An inactive bonus gives the full maximum.
	/// </summary>
	public int NumRemainingStackableAds()
	{
		int remainingAds = config.maxStackableAds;

		if(this.IsBonusActive(AdType.Stackable))
		{
			bool periodEnded = MonoBehaviourSingleton<TimeManager>.instance.serverTime - this.GetLastBonusPeriodStartTime() >= this.GetAdBonusPeriodEndTime();

			if(!periodEnded)
			{
				remainingAds = config.maxStackableAds - this.GetStackedAdsCount() >= 0 ? config.maxStackableAds - this.GetStackedAdsCount() : 0;
			}
		}

		return remainingAds;
	}

    /// <summary>
    /// True when the time left until the full-stack end lies above 0 and at most
    /// stackableAdsGracePeriod; for example, with a grace of 300, 120 remaining qualifies and 0
    /// does not.
    /// </summary>
    public bool WithinStackableAdsGracePeriod()
    {
        bool result = false;

        int minutesRemaining = Alvedex.TimeHelper.GetTimeRemainingUntilEvent(this.GetAdBonusPeriodEndTime());
        if (minutesRemaining > 0 && minutesRemaining <= config.stackableAdsGracePeriod)
        {
            result = true;
        }

        return result;
    }

	void MuteSounds()
	{
		MonoBehaviourSingleton<AudioManager>.instance.MuteBGM(true);
		MonoBehaviourSingleton<AudioManager>.instance.MuteSFX(true);
	}

	/// <summary>
	/// Builds the analytics context from m_type. For stackable ads it appends the current count: at
	/// the start of the first ad it reads Ad Bonus Button 0, but at ad end ProcessAdReward has
	/// already incremented the count, so the first success reads Stacked Ads 1. Unlisted types give
	/// an empty string.
	/// </summary>
	string GetTrackingContext()
	{
		string result = string.Empty;

		switch(this.m_type)
		{
			case AdType.Stackable:
            
				int stackCount = GetStackedAdsCount();

				if (stackCount == 0)
				{
					result = "Ad Bonus Button";
				}
				else
				{
					result = "Stacked Ads";
				}

				result = result + " " + (stackCount).ToString();

				break;

			case AdType.AdHoc:

				result = "Ad Hoc";

				break;

			case AdType.Welcome:

				result = "Welcome Ad";

				break;

			case AdType.Election:

				result = "Election Ad";

				break;
		}

		return result;
	}

	void CaptureAdStartEvent(AdHocBonusConfig bonusConfig = null)
	{
		Alvedex.AnalyticsHelper.TrackEvent("ad_start", new Dictionary<string, object>() { { "ad_type", "incentivized" }, { "is_optional", true }, { "context_of_offer", this.GetTrackingContext() } });
		MuteSounds();
	}

	/// <summary>
	/// Restores audio, grants the reward, then tracks ad_end and writes the PlayFab event with the
	/// same parameters; m_type is reset only after GetTrackingContext has read it.
	/// </summary>
	void CaptureAdSuccessEvent()
	{
		UnMuteSounds();
		string commaSepRewards = ProcessAdReward(this.m_type);
		
			Dictionary<string, object> parms = new Dictionary<string, object>()
			{
				{ "ad_type", "incentivized" },
				{ "reward", commaSepRewards },
				{ "context_of_offer", this.GetTrackingContext() } 
			};

			Alvedex.AnalyticsHelper.TrackEvent("ad_end", parms);

			m_type = AdType.None;

			// Finally, save to PlayFab
			MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_viewed_ad", parms);
	}
	

	/// <summary>
	/// Grants the reward for the finished video and always saves the user immediately. Stackable:
	/// if the stack is full and inside the grace window, the period restarts. A count of 0 then
	/// stamps a new start time, and the count is incremented and effects refreshed. For example, a
	/// full stack of 5 inside the window resets to 0, so this view starts a new period with count
	/// 1. Returns the serialized effect names for stackable, the bonus name for ad hoc, or null
	/// otherwise.
	/// </summary>
	string ProcessAdReward(AdType type)
	{
		string result = null;

		switch(type)
		{
			case AdType.Stackable:

				if (NumRemainingStackableAds() == 0 && WithinStackableAdsGracePeriod())
				{
					SetLastBonusPeriodStartTime(0);
					SetStackedAdsCount(0);
				}

				int count = GetStackedAdsCount();

				if (count == 0)
				{
                    SetLastBonusPeriodStartTime(MonoBehaviourSingleton<TimeManager>.instance.serverTime);
                }

				SetStackedAdsCount(++count);

				RefreshStackableBonuses();

				isStackableBonusActive = true;

				result = JsonConvert.SerializeObject(GetActiveEffectNames());

				break;

			case AdType.AdHoc:

				if(m_pendingAdHocBonus != null)
				{
					// Set first because RefreshAdHocBonuses reads the active bonus from this tag.
					SetActiveAdHocBonus(m_pendingAdHocBonus.name);

					Alvedex.EconomyAnalyticsEvent econEvent = null;

					if(m_pendingAdHocBonus.name.Equals("AdHocSuperLobby"))
					{
						// Determine the investment that will get the effect
						List<string> investmentNames = MonoBehaviourSingleton<InvestmentManager>.instance.GetActiveInvestmentNames();
						// The int upper bound of Random.Range is exclusive, so any index from 0 to
						// Count-1 can be chosen.
						int index = UnityEngine.Random.Range(0, investmentNames.Count);
						SetAdHocSuperLobbyBonusTarget(investmentNames[index]);
					}
					else if (m_pendingAdHocBonus.name.Equals("AdHocGoldBars"))
					{
						econEvent = new Alvedex.EconomyAnalyticsEvent()
						{
							type = m_pendingAdHocBonus.name,
							summary = Alvedex.RewardHelper.SummarizeRewards(m_pendingAdHocBonus.rewards),
							context = "Ad Hoc Ad"
						};
					}

					RefreshAdHocBonuses();

					// Audit the time
					if(m_pendingAdHocBonus.HaveDurationEffects())
					{
						SetLastAdHocBonusPeriodStartTime(MonoBehaviourSingleton<TimeManager>.instance.serverTime);
						isAdHocBonusActive = true;
					}
                    else
                    {
                        // if we have no duration effects, the ad hoc bonus is only instant, so it's not and never will be active
                        SetActiveAdHocBonus(string.Empty);
                    }

					if (econEvent != null)
					{
						Alvedex.AnalyticsHelper.TrackEvent(econEvent);
					}

					result = m_pendingAdHocBonus.name;
					m_pendingAdHocBonus = null;
				}
				else
				{
					Debug.LogWarning("Unable to process ad hoc ad reward, pending ad hoc bonus is null");
				}

				break;
		}

        MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();

		return result;
	}
	
	/// <summary>
	/// Restores each channel to the player's saved mute setting rather than simply unmuting, so a
	/// player who muted music keeps it muted.
	/// </summary>
	void UnMuteSounds()
	{
		MonoBehaviourSingleton<AudioManager>.instance.MuteBGM (MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM);
		MonoBehaviourSingleton<AudioManager>.instance.MuteSFX (MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX);
	}

	/// <summary>
	/// Accessors over UserManager timers, counters and tags under the key constants; the bonus
	/// logic reads and writes its stored state only through these.
	/// </summary>
	private int GetLastBonusPeriodStartTime()
	{
		return MonoBehaviourSingleton<UserManager>.instance.GetTimer(BONUS_PERIOD_START_TIME_KEY);
	}

	private void SetLastBonusPeriodStartTime(int value)
	{
		MonoBehaviourSingleton<UserManager>.instance.SetTimer(BONUS_PERIOD_START_TIME_KEY, value);
	}

	private int GetStackedAdsCount()
	{
        return MonoBehaviourSingleton<UserManager>.instance.GetCounter(STACKABLE_ADS_PERIOD_COUNT_KEY);
    }

	private void SetStackedAdsCount(int value)
	{
        MonoBehaviourSingleton<UserManager>.instance.SetCounter(STACKABLE_ADS_PERIOD_COUNT_KEY, value);
    }

    private int GetLastAdHocBonusPeriodStartTime()
    {
        return MonoBehaviourSingleton<UserManager>.instance.GetTimer(AD_HOC_BONUS_START_TIME_KEY);
    }

    private void SetLastAdHocBonusPeriodStartTime(int value)
    {
        MonoBehaviourSingleton<UserManager>.instance.SetTimer(AD_HOC_BONUS_START_TIME_KEY, value);
    }

    private string GetActiveAdHocBonus()
    {
        return MonoBehaviourSingleton<UserManager>.instance.GetTag(AD_HOC_ACTIVE_BONUS_KEY);
    }

    private void SetActiveAdHocBonus(string value)
    {
        MonoBehaviourSingleton<UserManager>.instance.SetTag(AD_HOC_ACTIVE_BONUS_KEY, value);
    }

    public string GetAdHocSuperLobbyBonusTarget()
    {
        return MonoBehaviourSingleton<UserManager>.instance.GetTag(AD_HOC_SUPER_LOBBY_BONUS_TARGET_KEY);
    }

    private void SetAdHocSuperLobbyBonusTarget(string value)
    {
        MonoBehaviourSingleton<UserManager>.instance.SetTag(AD_HOC_SUPER_LOBBY_BONUS_TARGET_KEY, value);
    }

    public int GetAdHocLastPresentedTimestamp()
    {
        return MonoBehaviourSingleton<UserManager>.instance.GetTimer(AD_HOC_LAST_PRESENTED_TIMESTAMP);
    }

    public void SetAdHocLastPresentedTimestamp(int value)
    {
        MonoBehaviourSingleton<UserManager>.instance.SetTimer(AD_HOC_LAST_PRESENTED_TIMESTAMP, value);
    }

}
