/*
 * Turns elapsed time into points from investment and staffer bonuses, both while the game runs and
 * for the gap since the last session. Each ready frame, Update runs either the live idle tick or,
 * once after Initialize or Unpause, the offline settlement. The offline settlement splits the gap
 * into chunks at ad bonus expirations and then shows a welcome-back dialog. A saved "lastIdle"
 * timer holds the server second up to which time has been credited, and both paths read it and
 * then move it to the current server time. An optional video ad pays a share of the offline
 * earnings, which ProcessOffline computes and stores for TriggerOfflineAdBonusFlow to grant later.
 */
using Alvedex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class IdleManager : MonoBehaviourSingleton<IdleManager>
{
    /// <summary>
    /// Offline credit is capped at this many seconds, however long the player was away, but the
    /// dialog still reports the full uncapped gap.
    /// </summary>
    private const int MAX_OFFLINE_BONUS_DURATION = 604800; // 7 days (60s / 1men * 60men / 1h * 24h /1d * 7d)

    public bool initialized { get; private set; }
    public bool paused { get; private set; }
    public int offlineDialogCooldown { get; private set; }
    public int offlineAdBonusMinDuration { get; private set; }
    /// <summary>
    /// Whole-number percent of the offline earnings offered for watching an ad. It stays at its
    /// default if the game config is missing.
    /// </summary>
    public BigInteger offlineAdBonusPercent { get; private set; }
    /// <summary>
    /// Set by ProcessOffline when the ad offer is shown, and read and then cleared by
    /// ProcessOfflineAdBonus once the ad finishes.
    /// </summary>
    public BigInteger offlineAdBonusPoints { get; private set; }
    public bool processOfflineNextUpdate { get; private set; }
    /// <summary>
    /// Value of Time.realtimeSinceStartup at the last tick; the next idle tick feeds investment
    /// bonuses the real seconds elapsed since then.
    /// </summary>
    public float lastIdleProcessTime { get; private set; }

    public delegate void OnStaffersClick(BigInteger pointsDelta);

    /// <summary>
    /// Raised only by the live idle tick, with the point change the staffer bonus returned for the
    /// server seconds just credited.
    /// </summary>
    public event OnStaffersClick onStaffersClickCallbacks;

    /// <summary>
    /// Coroutine that loads the config values, arms the offline pass and marks the manager ready.
    /// It yields one frame so a caller that yields on it resumes on the next frame. A second call
    /// while initialized only logs a warning and sets nothing.
    /// </summary>
    public IEnumerator Initialize()
    {
        if(!initialized)
        {
            GameConfig gameConfig = GameManager.GetConfig();

            if(gameConfig != null)
            {
                offlineDialogCooldown = gameConfig.offlineDialogCooldown;
                offlineAdBonusMinDuration = gameConfig.offlineAdBonusMinDuration;
                offlineAdBonusPercent = gameConfig.offlineAdBonusPercent;
            }
            else
                Debug.LogWarning("Game config is not set.");

            // Ensures the first ready Update settles the time away instead of treating it as a
            // live tick.
            processOfflineNextUpdate = true;
            lastIdleProcessTime = Time.realtimeSinceStartup;
            initialized = true;

            yield return null;
        }
        else
            Debug.LogWarning(GetType().Name + " is already initialized.");
    }

    /// <summary>
    /// Clears every flag before rerunning Initialize; without clearing initialized first,
    /// Initialize would only log that it is already initialized.
    /// </summary>
    public IEnumerator Reset()
    {
        initialized = false;
        paused = false;
        processOfflineNextUpdate = false;
        lastIdleProcessTime = 0.0f;

        yield return StartCoroutine(Initialize());
    }

    /// <summary>
    /// Same steps as Reset: the state is wiped, offline processing is armed again and the caller
    /// waits until Initialize has finished.
    /// </summary>
    public IEnumerator SwitchMode()
    {
        initialized = false;
        paused = false;
        processOfflineNextUpdate = false;
        lastIdleProcessTime = 0.0f;

        yield return StartCoroutine(Initialize());
    }

    protected void Update()
    {
        if(initialized && !paused && GameManager.IsReady())
        {
            // The first ready update after Initialize or Unpause, once the server time is known,
            // handles the gap as offline time instead of idle time.
            if(processOfflineNextUpdate && TimeManager.instance.serverTime > 0)
            {
                // Before the basic tutorial is done, the offline gap is discarded by moving the
                // timer to now, so no offline points or dialog are produced.
                if (!FTUEManager.instance.isBasicFTUEFinished)
                {
                    SetLastIdleTime(TimeManager.instance.serverTime);
                }
                else
                {
                    ProcessOffline();
                    SessionManager.instance.SaveUserImmediately();
                }

                // Clearing the flag and restarting the real-time base keeps the next idle tick
                // from counting the same gap a second time.
                processOfflineNextUpdate = false;
                lastIdleProcessTime = Time.realtimeSinceStartup;
            }
            else
            {
                ProcessIdle();
            }
        }
    }

    /// <summary>
    /// Runs on two clocks. Investment bonuses get the fractional real seconds since the last tick,
    /// and the staffer bonus gets only whole server seconds. For example, with server time 1000 and
    /// lastIdle 998, the staffer bonus is applied for 2 seconds, the event fires, lastIdle becomes
    /// 1000 and game_time grows by 2.
    /// </summary>
    private void ProcessIdle()
    {
        float dt = Time.realtimeSinceStartup - lastIdleProcessTime;
        List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();

        // A zero or negative dt skips the investment work, but the real-time base is still moved
        // forward below.
        if(investmentNames != null && dt > 0.0f)
        {
            foreach(string investmentName in investmentNames)
            {
                string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                InvestmentBonusStat investmentBonusStat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentBonusStat;

                if(investmentBonusStat != null)
                    investmentBonusStat.ApplyInvestmentBonus(dt);
            }
        }

        lastIdleProcessTime = Time.realtimeSinceStartup;

        // A server time of 0 means it is not known yet, so staffer time waits until it is;
        // investment time still accrues from the real clock meanwhile.
        int serverTime = TimeManager.instance.serverTime;

        if(serverTime > 0)
        {
            // Passing the current server time as the default means that with no saved timer the
            // gap is 0 and nothing is credited on this first tick.
            int lastIdleTime = GetLastIdleTime(serverTime);
            int idleTime = serverTime - lastIdleTime;

            if(idleTime > 0)
            {
                StafferBonusStat stafferBonusStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;

                if(stafferBonusStat != null)
                {
                    // The investment bonus results above are discarded, so listeners only ever see
                    // the staffer change.
                    var totalPointsChange = stafferBonusStat.ApplyStafferBonus(idleTime);
                    if (onStaffersClickCallbacks != null)
                    {
                        onStaffersClickCallbacks(totalPointsChange);
                    }
                }

                SetLastIdleTime(serverTime);
                UserManager.instance.ModifySavedStat("game_time", idleTime);
            }
        }
    }

    /// <summary>
    /// Settles the gap since lastIdle, capped at the maximum, in up to three chunks. The first two
    /// are periods when an already expired stackable or ad-hoc bonus was still running, and the
    /// last is the remainder at default rates. Example: lastIdle 1000, server 5000, stackable
    /// expiry 2000, ad-hoc expiry 1500. The chunks are 1000 with stackable bonuses, 500 with ad-hoc
    /// bonuses and 2500 at default rates.
    /// </summary>
    private void ProcessOffline()
    {
        int serverTime = TimeManager.instance.serverTime;

        if(serverTime > 0)
        {
            int lastIdleTime = GetLastIdleTime(serverTime);
            int idleTime = serverTime - lastIdleTime;

            if(idleTime > 0)
            {
                BigInteger pointsDelta = new BigInteger();
                int timeLeft = Mathf.Min(idleTime, MAX_OFFLINE_BONUS_DURATION);

                // Only a bonus that has expired is split out here; a bonus that is still active
                // covers the whole gap and needs no separate chunk.
                if(!AdManager.instance.IsBonusActive(AdType.Stackable))
                {
                    int expirationTime = AdManager.instance.GetBonusExpirationTime(AdType.Stackable);

                    if(expirationTime > 0 && expirationTime > lastIdleTime)
                    {
                        // Each ad chunk is measured from lastIdle, not from the end of the
                        // previous chunk, and is then capped by the seconds still uncredited. When
                        // nothing is left, it becomes a zero-length chunk that adds no points.
                        int chunkDuration = expirationTime - lastIdleTime;

                        chunkDuration = Mathf.Min(chunkDuration, timeLeft);

                        // The bonuses are applied only for the duration of this chunk and removed
                        // right after, so they do not leak into the later chunks.
                        AdManager.instance.ApplyStackableBonuses(true);
                        pointsDelta += ProcessOfflineChunk("Offline - Stackable Ads", chunkDuration);
                        AdManager.instance.RemoveStackableBonuses();
                        timeLeft -= chunkDuration;
                    }
                }

                if(!AdManager.instance.IsBonusActive(AdType.AdHoc))
                {
                    int expirationTime = AdManager.instance.GetBonusExpirationTime(AdType.AdHoc);

                    if(expirationTime > 0 && expirationTime > lastIdleTime)
                    {
                        int chunkDuration = expirationTime - lastIdleTime;

                        chunkDuration = Mathf.Min(chunkDuration, timeLeft);

                        AdManager.instance.ApplyAdHocBonuses();
                        pointsDelta += ProcessOfflineChunk("Offline - Ad Hoc Ads", chunkDuration);
                        AdManager.instance.RemoveAdHocBonuses();
                        timeLeft -= chunkDuration;
                    }
                }

                AdManager.instance.ProcessOfflineDone();

                if(timeLeft > 0)
                    pointsDelta += ProcessOfflineChunk("Offline - Default", timeLeft);

                // The dialog appears only if points were earned and the uncapped gap reaches the
                // cooldown; otherwise the credit is applied silently.
                if(pointsDelta.IsZero == false && idleTime >= offlineDialogCooldown)
                {
                    bool isEligibleForAdBonus = false;
                    if(idleTime >= offlineAdBonusMinDuration && AdManager.instance.IsVideoAdAvailable())
                    {
                        isEligibleForAdBonus = true;
                        // Integer percentage of the total; for example, 5000 points at 20 percent
                        // gives 1000. The value is stored so the ad callback can pay it later.
                        offlineAdBonusPoints = pointsDelta * offlineAdBonusPercent / 100;
                    }

                    if(isEligibleForAdBonus)
                    {
                        var closeDlgCallback = new UnityAction(() =>
                        {
                            KongregateManager.instance.AddAnalyticsEvent("swrve.welcome_dialog_closed");
                        });

                        var dlgTextReplacements = new Dictionary<string, string>
                        {
                            {"duration", TimeUtil.FormatTime(idleTime, 2, true)},
                            {"points", BigIntegerUtil.Abbreviate(pointsDelta, 3, true)},
                            {"percent", BigIntegerUtil.Abbreviate(offlineAdBonusPercent, 3, true)},
                            {"funds", BigIntegerUtil.Abbreviate(offlineAdBonusPoints, 3, true)},
                        };
                        var dlgMesg = LocalizationManager.instance.GetText("welcome_back_with_ad_bonus", dlgTextReplacements);

                        // The same dictionary is reused to fill the accept button label, this time
                        // holding only the percent placeholder.
                        dlgTextReplacements.Clear();
                        dlgTextReplacements.Add("percent", BigIntegerUtil.Abbreviate(offlineAdBonusPercent, 3, true));

                        var watchMoreText = LocalizationManager.instance.GetText("plus_percent", dlgTextReplacements);
                        var cancelBtnText = LocalizationManager.instance.GetText("Close");

                        var options = new ConfirmDialog.Options
                        {
                            messageText = dlgMesg,
                            acceptButtonIconSprite = SpriteManager.instance.GetSprite("TVicon"),
                            acceptButtonText = watchMoreText,
                            acceptButtonCallback = () => TriggerOfflineAdBonusFlow(),
                            cancelButtonCallback = closeDlgCallback,
                            closeButtonCallback = closeDlgCallback,
                            cancelButtonText = cancelBtnText,
                            forceClose = true,
                        };

                        // Accepting starts the video ad flow, while closing or cancelling only
                        // records the analytics event.
                        DialogHelper.DisplayFancyConfirm(options, UncleSamState.CTA_Idle);
                    }
                    else
                    {
                        var dlgTextReplacements = new Dictionary<string, string>
                        {
                            {"duration", TimeUtil.FormatTime(idleTime, 2, true)},
                            {"points", BigIntegerUtil.Abbreviate(pointsDelta, 3, true)},
                        };
                        var dlgMesg = LocalizationManager.instance.GetText("welcome_back", dlgTextReplacements);

                        var closeDlgCallback = new UnityAction(() =>
                        {
                            KongregateManager.instance.AddAnalyticsEvent("swrve.welcome_dialog_closed");
                        });

                        DialogHelper.DisplayFancyAlert(
                            UncleSamState.Neutral_Idle,
                            dlgMesg,
                            closeDlgCallback);
                    }
                }
            }

            // Runs whenever the server time is known, even if the gap was zero or negative, so
            // lastIdle always ends at the current server second.
            SetLastIdleTime(serverTime);
            UserManager.instance.ModifySavedStat("game_time", idleTime);
        }
    }

    /// <summary>
    /// Applies investment and staffer bonuses for one stretch of offline seconds and returns the
    /// summed change. A duration of zero or less returns zero without touching any stat, and null
    /// results are skipped.
    /// </summary>
    private BigInteger ProcessOfflineChunk(string chunkId, int chunkDuration)
    {
        BigInteger pointsDelta = new BigInteger();

        if(chunkDuration > 0)
        {
            List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();

            if(investmentNames != null)
            {
                foreach(string investmentName in investmentNames)
                {
                    string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                    InvestmentBonusStat investmentBonusStat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentBonusStat;

                    if(investmentBonusStat != null)
                    {
                        BigInteger investmentPointsDelta = investmentBonusStat.ApplyInvestmentBonus(chunkDuration);

                        if(investmentPointsDelta != null)
                            pointsDelta += investmentPointsDelta;
                    }
                }
            }

            StafferBonusStat stafferBonusStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;

            if(stafferBonusStat != null)
            {
                BigInteger stafferPointsDelta = stafferBonusStat.ApplyStafferBonus(chunkDuration);

                if(stafferPointsDelta != null)
                    pointsDelta += stafferPointsDelta;
            }
        }

        return pointsDelta;
    }

    /// <summary>
    /// Sums the Calculate results of the same bonuses for a given duration and returns the total.
    /// Unlike ProcessTimeWarp, it uses the Calculate methods instead of the Apply ones, shows no
    /// dialog and adds no game_time.
    /// </summary>
    public BigInteger CalculateTimeWarpPoints(int timeWarpDuration)
    {
        var pointsDelta = new BigInteger();

        if (timeWarpDuration > 0)
        {
            var investmentNames = InvestmentManager.instance.GetAllInvestmentNames();

            if (investmentNames != null)
            {
                foreach (var investmentName in investmentNames)
                {
                    string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                    InvestmentBonusStat investmentBonusStat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentBonusStat;

                    if(investmentBonusStat != null)
                    {
                        var investmentPointsDelta = investmentBonusStat.CalculateInvestmentBonus(timeWarpDuration);
                        if(investmentPointsDelta != null)
                            pointsDelta += investmentPointsDelta;
                    }
                }
            }

            StafferBonusStat stafferBonusStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;

            if(stafferBonusStat != null)
            {
                var stafferPointsDelta = stafferBonusStat.CalculateStafferBonus(timeWarpDuration);
                if(stafferPointsDelta != null)
                    pointsDelta += stafferPointsDelta;
            }
        }

        return pointsDelta;
    }

    /// <summary>
    /// Applies the bonuses for the given seconds and shows the earned total, without a cap or ad
    /// chunks. The lastIdle timer is left alone, so idle and offline credit are not changed by a
    /// warp.
    /// </summary>
    public void ProcessTimeWarp(int timeWarpDuration)
    {
        if(timeWarpDuration > 0)
        {
            BigInteger pointsDelta = new BigInteger();
            List<string> investmentNames = InvestmentManager.instance.GetAllInvestmentNames();

            if(investmentNames != null)
            {
                foreach(string investmentName in investmentNames)
                {
                    string statName = StatUtil.GetInvestmentBonusStatName(investmentName);
                    InvestmentBonusStat investmentBonusStat = GameplayStatManager.instance.GetGameplayStat(statName) as InvestmentBonusStat;

                    if(investmentBonusStat != null)
                    {
                        BigInteger investmentPointsDelta = investmentBonusStat.ApplyInvestmentBonus(timeWarpDuration);

                        if(investmentPointsDelta != null)
                            pointsDelta += investmentPointsDelta;
                    }
                }
            }

            StafferBonusStat stafferBonusStat = GameplayStatManager.instance.GetGameplayStat("staffer_bonus") as StafferBonusStat;

            if(stafferBonusStat != null)
            {
                BigInteger stafferPointsDelta = stafferBonusStat.ApplyStafferBonus(timeWarpDuration);

                if(stafferPointsDelta != null)
                    pointsDelta += stafferPointsDelta;
            }

            var dlgTextReplacements = new Dictionary<string, string>
            {
                {"duration", TimeUtil.FormatTime(timeWarpDuration, 2, true)},
                {"points", BigIntegerUtil.Abbreviate(pointsDelta, 3, true)},
            };
            var dlgMesg = LocalizationManager.instance.GetText("time_warp", dlgTextReplacements);

            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Hatsoff, dlgMesg);
            UserManager.instance.ModifySavedStat("game_time", timeWarpDuration);
        }
    }

    /// <summary>
    /// The bonus is paid only when the Welcome ad reports a successful view; a failed or skipped
    /// view leaves the stored amount untouched.
    /// </summary>
    public void TriggerOfflineAdBonusFlow()
    {
        AdManager.instance.PlayVideoAd(
                AdType.Welcome,
                viewSuccess =>
                {
                    if(viewSuccess)
                        ProcessOfflineAdBonus();
                });
    }

    /// <summary>
    /// Adds the stored bonus to the Points resource and confirms it with a dialog.
    /// </summary>
    private void ProcessOfflineAdBonus()
    {
        if(offlineAdBonusPoints != null)
        {
            if(offlineAdBonusPoints > 0)
            {
                ResourceManager.instance.ModifyResource("Points", offlineAdBonusPoints);
                var dlgTextReplacements = new Dictionary<string, string>
                {
                    {"points", BigIntegerUtil.Abbreviate(offlineAdBonusPoints, 3, true)},
                };
                var dlgMesg = LocalizationManager.instance.GetText("welcome_back_ad_bonus_applied", dlgTextReplacements);

                var closeDlgCallback = new UnityAction(() =>
                {
                    KongregateManager.instance.AddAnalyticsEvent("swrve.welcome_dialog_closed");
                });

                DialogHelper.DisplayFancyAlert(
                    UncleSamState.Aggressive_Idle,
                    dlgMesg,
                    closeDlgCallback);
            }
        }

        // The field is cleared whether or not anything was paid, so one computed bonus can be
        // granted at most once.
        offlineAdBonusPoints = null;
    }

    public void Pause()
    {
        paused = true;
    }

    public void Unpause()
    {
        // Arming the offline pass means the time spent paused is settled as offline time on the
        // next ready update.
        processOfflineNextUpdate = true;
        paused = false;
    }

    /// <summary>
    /// Reads the saved "lastIdle" timer, falling back to the given value when none is stored;
    /// SetLastIdleTime below writes it.
    /// </summary>
    private int GetLastIdleTime(int defaultValue)
    {
        return UserManager.instance.GetTimer("lastIdle", false, defaultValue);
    }
    private void SetLastIdleTime(int value)
    {
        UserManager.instance.SetTimer("lastIdle", value, false);
    }
}
