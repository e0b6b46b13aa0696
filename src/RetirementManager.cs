/*
 * Works out how much prestige the player would earn by retiring now, and carries out the
 * retirement reset. PreInitialize loads the retirement config, Initialize computes the bank once,
 * and Update recomputes it about every second while the game is ready. The bank is
 * floor((sqrt((2p+1)^2 + 8*points/rate) - (2p+1)) / 2) minus the prestige already gained this run,
 * where p is the held prestige, floored at zero. Retire runs a coroutine, guarded by the retiring
 * flag, that credits the bank, resets the run's resources, stats and purchases, and saves the
 * user. The save callback then restarts the game.
 */
using System;
using Alvedex;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RetirementManager : MonoBehaviourSingleton<RetirementManager>
{
    /// <summary>
    /// These names match the "resource_" + type stats that ResourceManager.ModifyResource writes
    /// for positive gains.
    /// </summary>
    private const string STAT_POINTS_GAINED = "resource_Points";
    private const string STAT_PRESTIGE_GAINED = "resource_Prestige";

    private const float UPDATE_INTERVAL = 1.0f; //1 second

    private BigInteger m_cachedPrestigeCount = new BigInteger(0); //Store the current prestige count. This enables us to only recompute the Pow() below whenever the user's prestige count changes
    /// <summary>
    /// The starting values 1 and 1 are (2p+1) and its square for p = 0.
    /// </summary>
    private BigInteger m_cachedDoublePrestigePlusOne = new BigInteger(1);
    private BigInteger m_cachedDoublePrestigePlusOneSq = new BigInteger(1);

    /// <summary>
    /// Starts at the interval so the first eligible Update recomputes at once.
    /// </summary>
    private float m_intervalTimer = UPDATE_INTERVAL;

    public RetirementConfig config { get; private set; }

    public RetirementManager()
    {
        // Starts at zero so reads before the first computation never see null.
        prestigeInBank = new BigInteger();
    }

    public bool initialized { get; private set; }
    public bool retiring { get; private set; }    
    public BigInteger prestigeInBank { get; private set; }

    void Update()
    {
        if (initialized && GameManager.IsReady()) {
            m_intervalTimer += Time.deltaTime;
            if (m_intervalTimer >= UPDATE_INTERVAL) {
                ComputeBankedPrestige();
                // Reset to zero rather than reduced by the interval, so the excess time of a long
                // frame is dropped.
                m_intervalTimer = 0;
            }
        }
    }

    public IEnumerator PreInitialize()
    {
        config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<RetirementConfig>("config", "retirement", false);
        if (config == null)
        {
            StopAllCoroutines();
            yield return null;
        }

        SetDirty();
        yield return null;
    }

    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            ComputeBankedPrestige();            

			initialized = true;
            SetDirty();
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is alread initialized.");
        }
    }

    public BigInteger GetPrestigeGainRate() {
        // These three getters read config, so they rely on PreInitialize having loaded it.
        return config.prestigeGainRate;
    }

    public BigInteger GetPrestigeRedDotMinium() {
        return config.prestigeRedDotMinimum;
    }

    public BigInteger GetPrestigeRedDotMultiplier() {
        return config.prestigeRedDotMultiplier;
    }

    public BigInteger GetPrestigeInBank()
    {
        // Returns a clone so callers cannot change the stored bank.
        return prestigeInBank.Clone();
    }

    public BigInteger GetProgressToFirstPrestige() {
        BigInteger pointsGained = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatGameValue(STAT_POINTS_GAINED);
        // With a rate of 100 and 30 points gained this run, this gives 70; it turns negative once
        // the rate is passed.
        BigInteger progressTowardsPrestige = GetPrestigeGainRate() - pointsGained;
        return progressTowardsPrestige;
    }

    public bool ShowRetireRedDot() {
        BigInteger currentPrestigeCount = MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Prestige");
        if (currentPrestigeCount.IsZero) {
            // With no prestige held, the red dot depends on the bank reaching an absolute minimum.
            return (prestigeInBank >= GetPrestigeRedDotMinium());
        }
        else {
            // Integer ratio of bank to held prestige: a bank of 25 over 10 held gives 2, which is
            // compared with the configured multiplier.
            BigInteger multiplierOver = prestigeInBank / currentPrestigeCount;
            return (multiplierOver >= GetPrestigeRedDotMultiplier());
        }
    }

    /// Private methods
    // Computes the potential amount of prestige the user will earn by retiring now. This does not actually modify the user's prestige, it only stores what their prestige would be if they retired now.
    private void ComputeBankedPrestige()
    {
        BigInteger currentPrestigeCount = MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Prestige");

        //Only recompute Pow() if the user's prestige count has changed. This also saves us the computation of (2a+1) though the code would become more convoluted if we implemented such an optimization.
        if (m_cachedPrestigeCount != currentPrestigeCount)
        {
            // For example, p = 3 gives 7, and 49 for the square.
            m_cachedDoublePrestigePlusOne = (2 * currentPrestigeCount) + 1;
            m_cachedDoublePrestigePlusOneSq = MathBigInteger.Pow(m_cachedDoublePrestigePlusOne, 2);
            // Stored as a clone rather than the resource object, so the comparison above tests
            // against the value seen here.
            m_cachedPrestigeCount = currentPrestigeCount.Clone();
        }

        BigInteger pointsGained = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatGameValue(STAT_POINTS_GAINED);

        BigInteger pointsParam;
        BigInteger pointsPerPrestige = GetPrestigeGainRate();
        // Skips the division when the rate is zero; with no points, the radical equals 2p+1 and
        // the quotient is 0.
        if (!pointsGained.IsZero && !pointsPerPrestige.IsZero)
        {
            pointsParam = (8 * pointsGained) / pointsPerPrestige;
        } else {
             pointsParam = new BigInteger(0);
        }

        // With p = 0, a rate of 100 and 300 points: pointsParam is 2400/100 = 24, the radicand is
        // 1 + 24 = 25, the radical is 5, the difference is 4 and the quotient is 2.
        BigInteger radicand = m_cachedDoublePrestigePlusOneSq + pointsParam;
        BigInteger radical = MathBigInteger.Sqrt(radicand);

        BigInteger difference = radical - m_cachedDoublePrestigePlusOne;
        BigInteger quotient = difference / 2;        

        BigInteger prestigeGained = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatGameValue(STAT_PRESTIGE_GAINED);
        // Removes prestige already gained this run, so only the unclaimed part is banked.
        prestigeInBank = prestigeGained.IsZero ? quotient : quotient - prestigeGained;

        //If the player has gained less prestige than what they have gained over the course of past runs then they won't have any prestige to bank
        //Use < 0 check instead of <= 0 check because we actually want the value to be zero if it's zero.
        if (prestigeInBank.IsNegative) {
            prestigeInBank = new BigInteger();
        }       
        SetDirty();
    }

    public void ApplyBankedPrestige() {
        //Prestige the user to their desired prestige level.
        ComputeBankedPrestige();
        // Credited as a positive delta, so ModifyResource also adds to the "resource_Prestige"
        // stat that the next computation subtracts.
        MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Prestige", prestigeInBank, null);
        prestigeInBank = new BigInteger(0);

        BigInteger currentPrestigeCount = MonoBehaviourSingleton<ResourceManager>.instance.GetResource("Prestige");
        // Listeners are told the new total only after it has been credited.
        MonoBehaviourSingleton<AchievementManager>.instance.NotifyPrestigeCurrencyUpdated(currentPrestigeCount);
        MonoBehaviourSingleton<EndorsementManager>.instance.OnPrestigeCurrencyChanged();
    }

    public void Retire() {
        // The flag blocks repeated calls until OnSaveUserSuccess clears it.
        if (!retiring)
        {            
            retiring = true;
            StartCoroutine(RetireInternal());
            SetDirty();
        }
        else
        {
            Debug.LogWarning("Retirement already in progress");
        }
    }

    private IEnumerator RetireInternal() {
        KongregateCommonPropsHelper.RefreshCommonPropsInPlayerPrefs();
        // The reset only begins after GameManager's PreRestart coroutine completes.
        yield return MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.PreRestart());        

        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(false);

		if (user != null) {
            PlayPrestigeAnalyticsEvent prestigeEvent = new PlayPrestigeAnalyticsEvent() {
                type = "prestige",
                prestigeCurrencyChange = prestigeInBank.ToString()
            };
            AnalyticsHelper.TrackEvent(prestigeEvent);
            MonoBehaviourSingleton<EndorsementManager>.instance.OnRetire();
            MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("retire", new BigInteger(1));

            Dictionary<string, object> eventBody = new Dictionary<string, object>() {
                { "gameMode", MonoBehaviourSingleton<GameManager>.instance.GetGameModeCommonProps() },
                { "candidateLevel", MonoBehaviourSingleton<CandidateManager>.instance.GetCandidateLevel().ToString() },
                { "prestigeInBank", prestigeInBank.ToString() }
            };
            MonoBehaviourSingleton<PlayFabManager>.instance.WritePlayerEvent("player_retired_game", eventBody, default(DateTime));

            // Uses the bank last computed by Update or Initialize; unlike ApplyBankedPrestige,
            // this path does not recompute it first.
            MonoBehaviourSingleton<ResourceManager>.instance.ModifyResource("Prestige", prestigeInBank, null);
            prestigeInBank = new BigInteger(0);

            // Reset the run's points and event currency
            List<string> resourceTypes = new List<string>(user.resources.Keys);
            foreach (string resourceType in resourceTypes) {
                if (resourceType == "Points" || resourceType == "Event") {
                    user.resources[resourceType] = new BigInteger(0);
                }
            }

            // Grant the default starting resources
            UserModel defaultUser = MonoBehaviourSingleton<SessionManager>.instance.GetDefaultUser();
            if (defaultUser != null && defaultUser.resources != null) {
                foreach (KeyValuePair<string, BigInteger> resource in defaultUser.resources) {
                    if (user.resources.ContainsKey(resource.Key)) {
                        // The defaults are added on top, so Points and Event, just zeroed, end up
                        // at the default amounts while other types grow.
                        user.resources[resource.Key] += resource.Value;
                    } else {
                        user.resources[resource.Key] = resource.Value;
                    }
                }
            }

            if (user.savedStats != null) {
                foreach (SavedStatModel statModel in user.savedStats.Values) {
                    // Clears per-run stat values, including the points and prestige gained that
                    // ComputeBankedPrestige reads, so the next run's bank starts from zero.
                    statModel.ResetGameStats();
                }
            }

            if (user.gameSettings != null) {
                // Index 0 selects a buy amount of 1, the same default ResourceManager.Reset sets.
                user.gameSettings.buyAmountIndex = 0;
            }

            user.spells.Clear();
            user.investments.Clear();
            user.upgrades.Clear();
            user.selectedCandidate = new CandidateModel();

            // Waits for any save already in flight before starting the immediate save.
            while (MonoBehaviourSingleton<SessionManager>.instance.savingUser) {
                yield return new WaitForEndOfFrame();
            }

            UIManager.instance.SetLoadingText("SaveData_Default", null);
            // The restart happens only in the success callback.
            MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately(OnSaveUserSuccess, true);
			MonoBehaviourSingleton<AchievementManager>.instance.NotifyOnRetire();
		}
	}

    private void OnSaveUserSuccess() {
        if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default) {
            // The default game mode gets a hard restart and other modes a soft restart; only after
            // that is retiring cleared.
            MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.HardRestart(true));
        } else {
            MonoBehaviourSingleton<GameManager>.instance.StartCoroutine(MonoBehaviourSingleton<GameManager>.instance.SoftRestart(false));
        }
        retiring = false;
        SetDirty();
    }
}
