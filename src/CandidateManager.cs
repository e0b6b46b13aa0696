using Alvedex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the candidate progress.
/// </summary>
public class CandidateManager : MonoBehaviourSingleton<CandidateManager>
{
    public bool initialized { get; private set; }
    public CandidatesConfig config { get; private set; }
    public CandidateState candidateState { get; private set; }
    public float electionProgressPercent { get; private set; }

    private bool m_electionProgressIsDirty = false;

    /////////////////////////////////////////////////////////////////////

    public event Action onAlignmentUpdatedCallbacks;
    public event Action onCandidateElectedCallbacks;
    public event Action onCandidateGettingReadyCallbacks;

    /// <summary>
    /// Resets cached state and reloads the config for the current game mode. Normal mode reads the
    /// "candidates" config; user-event mode uses the activated event's template. Any other mode
    /// leaves config null.
    /// </summary>
    public IEnumerator PreInitialize()
    {
        // Reset variables.
        config = null;
        candidateState = CandidateState.ElectionNotStarted;
        electionProgressPercent = 0.0f;
        // Recalculated from scratch on every call, so switching modes does not carry over the
        // previous mode's sum.
        totalElectionEventResources = new BigInteger(0L);

        // Load config.
        if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default)
        {
            config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<CandidatesConfig>("config", "candidates", false);
        }
        else if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.UserEvent &&
                    MonoBehaviourSingleton<UserEventManager>.instance.HasActivatedEvent())
        {
            // Get templated config.
            config = MonoBehaviourSingleton<UserEventManager>.instance.activatedTemplate.GetCandidatesConfig();
        }
        else
        {
            Debug.LogWarning(
                "Unable to load config, unsupported game mode: " + MonoBehaviourSingleton<GameManager>.instance.gameMode.ToString(),
                gameObject);
        }

        // Check if config loaded.
        if (config == null)
        {
            Debug.LogError(
                "Unable to load candidates config.");
            StopAllCoroutines();
            yield return null;
        }

        // Wait one frame.
        yield return null;

        // Sum election event resources.
        if (config.electionEventResources != null)
        {
            foreach (BigInteger currReward in config.electionEventResources)
            {
                // Sums the reward for every level, e.g. rewards 10, 20 and 30 give a total of 60.
                totalElectionEventResources += currReward;
            }
        }

        // Wait one frame.
        yield return null;
    }

    /// <summary>
    /// Does nothing but warn when already initialized. Reset and SwitchMode clear the flag, or rely
    /// on PreSwitchMode clearing it, before calling this.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            // Set active state.
            if (HasAnyAlignment())
            {
                candidateState = CandidateState.Active;
                // Forced so that electionProgressPercent is valid before the first Update tick,
                // even with no pending funds.
                UpdateElectionProgress(true);
            }
            else
            {
                candidateState = CandidateState.ElectionNotStarted;
            }

            // Set initialized.
            initialized = true;
            SetDirty();

            // Wait one frame.
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    /// <summary>
    /// The flag must be cleared first, or Initialize would only log a warning and leave the state
    /// unchanged.
    /// </summary>
    public IEnumerator Reset()
    {
        // Set uninitialized.
        initialized = false;

        // Initialize.
        yield return StartCoroutine(Initialize());

        // Fire callback.
        if (onAlignmentUpdatedCallbacks != null)
        {
            onAlignmentUpdatedCallbacks.Invoke();
        }
    }

    /// <summary>
    /// Pairs with SwitchMode: this reloads the config for the new mode, then SwitchMode rebuilds
    /// the candidate state from it.
    /// </summary>
    public IEnumerator PreSwitchMode()
    {
        // Set uninitialized.
        initialized = false;

        // PreInitialize.
        yield return StartCoroutine(PreInitialize());
    }

    public IEnumerator SwitchMode()
    {
        // Initialize.
        yield return StartCoroutine(Initialize());

        // Fire callback.
        if (onAlignmentUpdatedCallbacks != null)
        {
            onAlignmentUpdatedCallbacks.Invoke();
        }
    }

    /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Update.
    /// </summary>
    void Update()
    {
        // Candidate state ticking.
        if (initialized && GameManager.IsReady() && candidateState == CandidateState.Active)
        {
            // Update election progress.
            UpdateElectionProgress();
        }
    }

    /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Updates election progress.
    /// </summary>
    private void UpdateElectionProgress(bool forceUpdate = false)
    {
        // Progress is only recalculated when funds were added through ModifyElectionProgress, or
        // when the caller forces it.
        if (!forceUpdate && !m_electionProgressIsDirty)
        {
            return;
        }

        // Get candidate.
        CandidateModel candidate = GetCandidate();
        if (candidate == null)
        {
            Debug.LogError("Unable to retrieve candidate model.");
            return;
        }

        // Get election funds stat from manager.
        ElectionFundsStat fundsStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat("election_funds") as ElectionFundsStat;
        if (fundsStat != null)
        {
            BigInteger electionProgress = GetElectionProgress();

            // Add funds to candidate progress.
            SetElectionProgress(electionProgress + fundsStat.statValue);

            // Reset funds.
            fundsStat.ResetBase();
        }

        // Get election goal stat from manager.
        ElectionGoalStat goalStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat("election_goal") as ElectionGoalStat;
        // Without a goal stat the dirty flag stays set, so the calculation is retried every frame.
        if (goalStat != null)
        {
            // Calculate progress.
            electionProgressPercent = BigIntegerUtil.CalculatePercent(
                GetElectionProgress(),
                goalStat.statValue,
                5);

            // Clear dirty.
            m_electionProgressIsDirty = false;
        }
    }

    /// <summary>
    /// Gets candidate.
    /// </summary>
    public CandidateModel GetCandidate()
    {
        CandidateModel candidate = null;

        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(false);
        if (user != null)
        {
            candidate = user.selectedCandidate;
        }
        return candidate;
    }

    /// <summary>
    /// Sets candidate.
    /// </summary>
    /// <param name="candidate">The candidate.</param>
    public void SetCandidate(CandidateModel candidate)
    {
        UserModel user = MonoBehaviourSingleton<UserManager>.instance.GetUser(false);
        if (user != null)
        {
            user.selectedCandidate = candidate;
        }
    }

    /// <summary>
    /// Selects candidate.
    /// </summary>
    /// <param name="config">The config name.</param>
    public void SelectCandidate(CandidateItemConfig config)
    {
        // Make sure state is valid.
        if (candidateState != CandidateState.ElectionNotStarted)
        {
            Debug.LogError("candidate state is not valid.");
            return;
        }

        if (config == null)
        {
            Debug.LogError("candidate config is empty.");
            return;
        }

        // Create candidate model.
        CandidateModel candidate = new CandidateModel();
        // Only alignment and gender are copied, so level and progress start from a new model's
        // defaults.
        candidate.alignment = config.alignment;
        candidate.gender = config.gender;

        // Set new candidate and start election.
        SetCandidate(candidate);
        // Must become Active before the forced update and callbacks, so that listeners and the
        // Update tick see a running election.
        candidateState = CandidateState.Active;
        UpdateElectionProgress(true);

        // Track analytics.
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("alignment_select_any", 1);
        // Produces one counter per alignment, e.g. "alignment_select_liberal", alongside the total
        // in "alignment_select_any".
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("alignment_select_" + config.alignment, 1);

        // Populate investments
        if (InvestmentsDialog.instance)
        {
            InvestmentsDialog.instance.PopulateInvestments();
            MonoBehaviourSingleton<InvestmentManager>.instance.SetDirty();
        }

        // Refresh resource counter maxes.
        if (MonoBehaviourSingleton<EndorsementManager>.instance.IsReady())
        {
            MonoBehaviourSingleton<EndorsementManager>.instance.ApplyEndorsementSkillsFromUserModel();
        }

        // Notify candidate dialog on making selection.
        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.OnCandidateSelected(config.name);
        }

        // Fire callback.
        if (onAlignmentUpdatedCallbacks != null)
        {
            onAlignmentUpdatedCallbacks();
        }

        // Save.
        MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();

        // Notify achievement manager.
        MonoBehaviourSingleton<AchievementManager>.instance.NotifyCandidateSelected();
    }

    /// <summary>
    /// Resets candidate.
    /// </summary>
    public void ResetCandidate()
    {
        // Reset candidate.
        SetCandidate(new CandidateModel());
        candidateState = CandidateState.ElectionNotStarted;

        // Repopulate candidate dialog.
        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.StartCoroutine(CandidateDialog.instance.RePopulate());
        }

        // Refund investments
        List<InvestmentItemConfig> altInvestmentConfigs = MonoBehaviourSingleton<InvestmentManager>.instance.GetInvestmentConfigsByAlignment
            (new List<string> { "conservative", "liberal" });
        if (altInvestmentConfigs != null)
        {
            // Every conservative and liberal investment is set to zero.
            foreach (InvestmentItemConfig investment in altInvestmentConfigs)
            {
                MonoBehaviourSingleton<InvestmentManager>.instance.SetInvestmentAmount (investment.name, 0);
            }
        }

        // Populate investments
        if (InvestmentsDialog.instance)
        {
            InvestmentsDialog.instance.PopulateInvestments();
            MonoBehaviourSingleton<InvestmentManager>.instance.SetDirty();
        }

        // Save.
        MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
    }

    /// <summary>
    /// Taps candidate.
    /// </summary>
    /// <returns>True if successful.</returns>
    public bool TapCandidate()
    {
        if (candidateState != CandidateState.Active)
        {
            return false;
        }

        // Get tap panel.
        GameObject tapPanel = UIManager.instance ? UIManager.instance.candidateTapPanel : null;
        if (tapPanel == null)
        {
            Debug.LogWarning("candidate tap panel is null.");
            return false;
        }

        // Tap effect.
        GameObject effect = MonoBehaviourSingleton<PFXManager>.instance.Play("cash_fountain", tapPanel);
        if (effect != null)
        {
            // NOTE: It was difficult to find the location in the child coordinate system, unlike with Unity Canvases in the parent.
            // So instead we get the position on mouse input.

            // Local position.
            Vector3 localPos = Vector3.zero;

            // Get main camera.
            Camera mainCamera = UIUtil.GetMainCamera();
            if (mainCamera != null)
            {
                // This is the panel's pivot in screen pixels; with no camera it stays at the
                // screen origin.
                localPos = mainCamera.WorldToScreenPoint(tapPanel.transform.position);
            }

            // Get measurement data.
            Rect rect = tapPanel.GetComponent<RectTransform>().rect;
            // The mouse offset from the panel is scaled from screen size to rect size. For
            // example, on a 1080-pixel-wide screen with a 540-wide rect, a mouse 160 px right of
            // the panel gives x = 160 * 540 / 1080 = 80.
            float xRatio = (Input.mousePosition.x - (localPos.x)) * rect.width / Screen.width;
            float yRatio = (Input.mousePosition.y - (localPos.y)) * rect.height / Screen.height;

            // Apply position to effect.
            effect.transform.localPosition = new Vector3(
                xRatio,
                yRatio,
                0.0f);
        }

        return true;
    }

    /// <summary>
    /// Elects candidate.
    /// </summary>
    /// <returns>True if successful.</returns>
    public bool ElectCandidate()
    {
        // Make sure state is valid.
        if (candidateState != CandidateState.Active)
        {
            Debug.LogError("candidate state is not valid.");
            return false;
        }

        // Set elected.
        candidateState = CandidateState.Elected;

        // Fire callback.
        if (onCandidateElectedCallbacks != null)
        {
            onCandidateElectedCallbacks.Invoke();
        }

        return true;
    }

    /// <summary>
    /// Readies the next election.
    /// </summary>
    public void ReadyNextElection()
    {
        // Make sure state is valid.
        if (candidateState != CandidateState.Elected)
        {
            Debug.LogError("candidate state is not valid.");
            return;
        }

        // Get candidate.
        CandidateModel candidate = GetCandidate();
        if (candidate == null)
        {
            Debug.LogError("Unable to retrieve candidate model.");
            return;
        }

        // Get previous candidate level.
        int prevCandidateLevel = GetCandidateLevel();

        // Increment level.
        SetCandidateLevel(prevCandidateLevel + 1);

        // Clear progress.
        SetElectionProgress(new BigInteger(0L));

        // Update election.
        candidateState = CandidateState.GettingReady;
        UpdateElectionProgress(true);

        // Get new candidate level.
        int candidateLevelNow = GetCandidateLevel();

        // Track highest election won
        BigInteger allHighestElectionWon = MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllMaxValue("candidate_elected");
        if (candidateLevelNow > allHighestElectionWon)
        {
            PlayPrestigeAnalyticsEvent analyticsEvent = new PlayPrestigeAnalyticsEvent
            {
                type = "highest election",
                prestigeCurrencyChange = "0"
            };
            AnalyticsHelper.TrackEvent(analyticsEvent);
        }

        // Get current milestone.
        CandidateMilestoneConfig milestone = GetCurrentMilestone(candidateLevelNow);

        // Refresh card deck content requirements.
        bool updateUser = false;

        if (milestone != null)
        {
            if (!string.IsNullOrEmpty(milestone.itemName) && milestone.itemCount > 0)
            {
                ItemManager mgr = MonoBehaviourSingleton<ItemManager>.instance;
                int oldItemCount = mgr.GetItemCount(milestone.itemName);
                int newItemCount = milestone.itemCount;
                // Tops the item up to the milestone count and never removes any. For example, a
                // milestone count of 3 with 1 owned adds 2, and owning 4 adds nothing.
                int itemDelta = newItemCount - oldItemCount;
                if (itemDelta > 0)
                {
                    mgr.AddItem(milestone.itemName, itemDelta);
                    updateUser = true;
                }
            }
        }

        // Fire callback.
        if (onCandidateGettingReadyCallbacks != null)
        {
            onCandidateGettingReadyCallbacks();
        }

        // Increment candidate won per election.
        MonoBehaviourSingleton<UserManager>.instance.ModifySavedStat("candidate_elected", 1);

        // Auto-selecting new candidate?
        if (milestone != null && milestone.ftue == "ftue_president")
        {
            // Skip.
            MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerPresidentFTUE();
        }
        else if (milestone != null && milestone.ftue == "ftue_user_event_complete")
        {
            // Skip.
            MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerUserEventCompleteFTUE();
        }
        else
        {
            // Trigger elections ftue.
            MonoBehaviourSingleton<FTUEManager>.instance.TryTriggerElectionsFTUE();
        }

        // Save.
        if (updateUser)
        {
            MonoBehaviourSingleton<SessionManager>.instance.SaveUserImmediately();
        }
        else
        {
            MonoBehaviourSingleton<SessionManager>.instance.SaveUser();
        }
    }

    /// <summary>
    /// Starts the next election.
    /// </summary>
    public void StartNextElection()
    {
        // Make sure state is valid.
        if (candidateState != CandidateState.GettingReady)
        {
            Debug.LogError("candidate state is not valid.");
            return;
        }

        // Change to active state.
        MonoBehaviourSingleton<CandidateManager>.instance.candidateState = CandidateState.Active;

        // Request a ratings flow.
        MonoBehaviourSingleton<RatingsManager>.instance.RequestRatingFlow("StartNextElection");
    }

    /// <summary>
    /// Checks if has any alignment.
    /// </summary>
    /// <returns>True if true.</returns>
    public bool HasAnyAlignment()
    {
        // An empty alignment, whether null or never set, counts as no alignment.
        return !String.IsNullOrEmpty(GetAlignment());
    }

    /// <summary>
    /// Checks if has alignment.
    /// </summary>
    /// <param name="alignmentName">The alignment name.</param>
    /// <returns>True it does contain.</returns>
    public bool HasAlignment(string alignmentName)
    {
        return GetAlignment() == alignmentName;
    }

    /// <summary>
    /// Gets candidate's alignment.
    /// </summary>
    /// <returns>The alignment name.</returns>
    public string GetAlignment()
    {
        string alignmentName = string.Empty;

        CandidateModel candidate = GetCandidate();
        if (candidate != null && !String.IsNullOrEmpty(candidate.alignment))
        {
            alignmentName = candidate.alignment;
        }
        return alignmentName;
    }

    /// <summary>
    /// Sets candidate's alignment.
    /// </summary>
    /// <param name="alignment">The alignment name.</param>
    public void SetAlignment(string alignment)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.alignment = alignment;

            // Update whenever data changes.
            SetDirty();
        }
    }

    /// <summary>
    /// Gets candidate's gender.
    /// </summary>
    /// <returns>The gender name.</returns>
    public string GetGender()
    {
        string genderName = string.Empty;

        CandidateModel candidate = GetCandidate();
        if (candidate != null && !String.IsNullOrEmpty(candidate.gender))
        {
            genderName = candidate.gender;
        }
        return genderName;
    }

    /// <summary>
    /// Sets candidate's gender.
    /// </summary>
    /// <param name="gender">The gender name.</param>
    public void SetGender(string gender)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.gender = gender;

            // Update whenever data changes.
            SetDirty();
        }
    }

    /// <summary>
    /// Gets the candidate level.
    /// </summary>
    /// <returns>The level.</returns>
    public int GetCandidateLevel()
    {
        int level = 0;

        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            level = candidate.level;
        }
        return level;
    }

    /// <summary>
    /// Sets the candidate level.
    /// </summary>
    /// <param name="level">The level.</param>
    public void SetCandidateLevel(int level)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.level = level;

            // Update whenever data changes.
            SetDirty();
        }

        // Notify achievement manager.
        MonoBehaviourSingleton<AchievementManager>.instance.NotifyCandidateLevelChanged(level);
    }

    /// <summary>
    /// Gets candidate event resource total.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="candidateLevel">The candidate level.</param>
    public BigInteger GetElectionEventResource(int candidateLevel)
    {
        BigInteger result = null;
        // A null config or list, a negative level, or a level past the end all fall through to a
        // new BigInteger.
        if (config != null && config.electionEventResources != null && candidateLevel >= 0 && candidateLevel < config.electionEventResources.Count)
        {
            result = config.electionEventResources[candidateLevel];
        }
        if (result == null)
        {
            result = new BigInteger();
        }

        return result;
    }

    /// <summary>
    /// Gets the candidate progress.
    /// </summary>
    /// <returns>The progress value.</returns>
    public BigInteger GetElectionProgress()
    {
        BigInteger progress = null;

        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            progress = candidate.progress;
        }
        if (progress == null)
        {
            progress = new BigInteger();
        }
        return progress;
    }

    /// <summary>
    /// Sets the candidate progress.
    /// </summary>
    /// <param name="progress">The progress.</param>
    public void SetElectionProgress(BigInteger progress)
    {
        CandidateModel candidate = GetCandidate();
        if (candidate != null)
        {
            candidate.progress = progress;

            // Update whenever data changes.
            SetDirty();
        }
    }

    /// <summary>
    /// Returns the total electoin event resource rewards.
    /// </summary>
    public BigInteger totalElectionEventResources { get; private set; }

    /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Gets the candidate event goals.
    /// </summary>
    /// <returns>List of goals.</returns>
    public List<CandidateMilestoneConfig> GetCandidateMilestones()
    {
        List<CandidateMilestoneConfig> milestones = null;
        if (config != null)
        {
            milestones = config.milestones;
        }

        return milestones;
    }

    /// <summary>
    /// Gets the milestone by candidate elected level.
    /// </summary>
    /// <param name="candidateLevel">The candidate level.</param>
    /// <returns>The milestone.</returns>
    public CandidateMilestoneConfig GetCandidateMilestone(int candidateLevel)
    {
        CandidateMilestoneConfig milestone = null;
        List<CandidateMilestoneConfig> milestones = GetCandidateMilestones();
        if (milestones != null)
        {
            // Exact level match only; returns null when no milestone has that level.
            foreach (CandidateMilestoneConfig currMilestone in milestones)
            {
                if (candidateLevel == currMilestone.level)
                {
                    milestone = currMilestone;
                    break;
                }
            }
        }
        return milestone;
    }

    /// <summary>
    /// Gets the current milestone.
    /// </summary>
    /// <param name="candidateLevel">The candidate level.</param>
    /// <returns>The milestone.</returns>
    public CandidateMilestoneConfig GetCurrentMilestone(int candidateLevel)
    {
        CandidateMilestoneConfig milestone = null;
        List<CandidateMilestoneConfig> milestones = GetCandidateMilestones();
        if (milestones != null)
        {
            // Assumes milestones are sorted by ascending level, because the loop stops at the
            // first higher one. For levels 0, 5 and 10, level 7 gives the level 5 milestone, and a
            // level below the first entry gives null.
            foreach (CandidateMilestoneConfig currMilestone in milestones)
            {
                if (candidateLevel >= currMilestone.level)
                {
                    milestone = currMilestone;
                }
                else
                {
                    break;
                }
            }
        }
        return milestone;
    }

    /// <summary>
    /// Gets the next milestone.
    /// </summary>
    /// <param name="candidateLevel">The candidate level.</param>
    /// <returns>The milestone.</returns>
    public CandidateMilestoneConfig GetNextMilestone(int candidateLevel)
    {
        CandidateMilestoneConfig milestone = null;
        List<CandidateMilestoneConfig> milestones = GetCandidateMilestones();
        if (milestones != null)
        {
            // Relies on the same ascending order: with levels 0, 5 and 10, level 7 gives 10, and
            // level 10 or above gives null.
            foreach (CandidateMilestoneConfig currMilestone in milestones)
            {
                if (currMilestone.level > candidateLevel)
                {
                    milestone = currMilestone;
                    break;
                }
            }
        }
        return milestone;
    }

    /////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Modifies election progress.
    /// </summary>
    /// <param name="delta">The delta.</param>
    public bool ModifyElectionProgress(BigInteger delta)
    {
        // Make sure state is valid.
        if (!initialized || candidateState != CandidateState.Active || delta.IsZero)
        {
            return false;
        }

        // Get election funds stat from manager.
        ElectionFundsStat fundsStat = MonoBehaviourSingleton<GameplayStatManager>.instance.GetGameplayStat("election_funds") as ElectionFundsStat;

        // Add to election funds.
        fundsStat.ModifyBase(delta);

        // Set dirty.
        m_electionProgressIsDirty = true;
        return true;
    }

    /// <summary>
    /// Gets the localized election seat name by candidate level.
    /// </summary>
    /// <param name="candidateLevel">The candidate level.</param>
    /// <returns>The localized seat name.</returns>
    public string GetSeatNameLocalized(int candidateLevel)
    {
        // Get prefix to iterate seat names from the config.
        string seatPrefix = "candidate_seat_";
        if (config != null && !string.IsNullOrEmpty(config.electionSeatPrefix))
        {
            seatPrefix = config.electionSeatPrefix;
        }

        // Continue until we find a match or "fallback".
        while (!MonoBehaviourSingleton<LocalizationManager>.instance.HasText(seatPrefix + candidateLevel))
        {
            candidateLevel--;
            if (candidateLevel <= 0)
            {
                break;
            }
        }

        // Output.
        return MonoBehaviourSingleton<LocalizationManager>.instance.GetText(seatPrefix + candidateLevel);
    }
}
