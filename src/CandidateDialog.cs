/*
 * Drives the candidate screen of a Unity UI: a selection grid before any election starts, then the
 * candidate sprite, election progress bar, spell grid and an optional election ad offer. Start
 * launches Populate, which waits for the user, candidate and spell managers to initialize, builds
 * the content once, and sets populated; after that Update re-runs Refresh every frame and handles
 * idle fidgets, auto-election and the ad-hoc ad button. Awake subscribes to manager callbacks and
 * OnDestroy removes the same handlers. An election awards points in SimulateElectClick and stores
 * that award; the elected callback then animates, may offer an ad paying a fraction of the stored
 * award, and calls ReadyNextElection; the getting-ready callback reloads visuals and starts the
 * next election.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class CandidateDialog : BaseDialog
{
    /// <summary>
    /// Local Y given to the candidate sprite wrapper in Awake: 50 for the desktop UI type, -250 for
    /// every other type; X and Z are kept.
    /// </summary>
    private const float CANDIDATE_WEB_Y = 50f;
    private const float CANDIDATE_MOBILE_Y = -250f;

    [SerializeField] private GameObject selectCandidateContainer;
    [SerializeField] private GameObject selectCandidateFooter;
    [SerializeField] private GridLayoutGroup selectCandidateGridLayoutGroup;
    [SerializeField] private GameObject selectCandidateGridItemPrefab;

    [SerializeField] private Image candidateBackground;
    [SerializeField] private GameObject candidateContainer;
    [SerializeField] private GameObject candidateSpriteWrapper;
    [SerializeField] private GameObject candidateClickToElectContainer;
    [SerializeField] private Text candidateClickToElectText;

    [SerializeField] private GameObject candidateAnnouncementContainer;

    [SerializeField] private CandidateProgressPanel candidateProgressPanel;

    [SerializeField] private GameObject electionProgressContainer;
    [SerializeField] private ProgressBarBehaviour electionProgressBar;
    [SerializeField] private Text electionProgressBarText;
    [SerializeField] private Text electionGoal;
    [SerializeField] private Text electionFooter;
    [SerializeField] private GameObject textFlyUpHolder;

    [SerializeField] private Animator candidateProgressBarAnimator;
    [SerializeField] private Animator candidateSupplementAnimator;
    /// <summary>
    /// Hashed once so that each click in SimulateCollectClick triggers "Click" by id instead of by
    /// string.
    /// </summary>
    private int m_animatorParameterClickId = Animator.StringToHash("Click");

    [SerializeField] private Image spellContainerBackground;
    [SerializeField] private GridLayoutGroup spellsGridLayoutGroup;
    [SerializeField] private GameObject spellGridItemPrefab;
    [SerializeField] GameObject pfxHolder;

    [SerializeField] private GameObject ftueCandidateClick;

    [SerializeField] private AdHocAdButton adHocAdsButton;

    /// <summary>
    /// Set from outside; RefreshCandidate copies it to the FTUE object every frame.
    /// </summary>
    public bool showFTUECandidateClick;
    /// <summary>
    /// When true, RefreshSelectCandidate keeps the selection container hidden even before an
    /// election starts.
    /// </summary>
    public bool disableCandidateSelection;
    /// <summary>
    /// When true, RefreshSpells keeps the spell grid hidden in every candidate state.
    /// </summary>
    public bool disableSpells;
    /// <summary>
    /// When true, Update elects as soon as progress reaches 100%, without checking the auto-elect
    /// effect or the level cap.
    /// </summary>
    public bool autoElect;

    private const float SPELL_GRID_SPACING_WEB = 75f;

    private Vector3 m_infoOriginalLocalPosition;

    private Animator m_candidateAnimator;
    private const float OPPONENT_TAP_SCALE = .95f;
    private const float OPPONENT_ANNOUNCEMENT_SCALE = 2f;

    /// <summary>
    /// Name of the prefab instantiated under the sprite wrapper; PopulateCandidate compares against
    /// it so the same prefab is not destroyed and rebuilt.
    /// </summary>
    string m_displayedPrefabName;
    /// <summary>
    /// Set by PopulateCandidateBackground; AnimateCandidateElected plays BackgroundChange only once
    /// this is non-empty.
    /// </summary>
    string m_displayedBackgroundName;

    /// <summary>
    /// Offset passed to UIFlyUp for staffer income, which also carries the staffer icon, unlike the
    /// tap and election fly-ups.
    /// </summary>
    private static Vector3 STAFFER_FLYUP_OFFSET = new Vector3(200, 650, 0);

    /// <summary>
    /// Per-frame chance of an idle fidget; at 60 frames per second that averages 0.6 fidgets a
    /// second, about one every 1.7 seconds.
    /// </summary>
    private const float FIDGET_ROLL = .01f;

    /// <summary>
    /// The first dialog to run Awake becomes the instance; later ones only log a warning.
    /// </summary>
    public static CandidateDialog instance { get; private set; }
    /// <summary>
    /// False until Populate finishes; Update does nothing while false, and RePopulate clears it so
    /// Populate's guard lets a second build through.
    /// </summary>
    public bool populated { get; private set; }

    /// <summary>
    /// Both dictionaries are reused; RefreshCandidate overwrites the same keys each frame rather
    /// than building new ones.
    /// </summary>
    private Dictionary<string, string> m_cachedCandidateClickToElectedReplacements = new Dictionary<string, string>();
    private Dictionary<string, string> m_cachedElectionFooterReplacements = new Dictionary<string, string>();
    /// <summary>
    /// Points awarded by the last successful election, used as the base of the ad bonus; null once
    /// the offer is accepted or declined, which keeps a second accept from paying again.
    /// </summary>
    private BigInteger m_electionAdsBoostDelta;

    protected override void Awake()
    {
        // Each subscription below needs its manager singleton to already exist when this dialog
        // awakes.
        base.Awake();

        ToasterManager.instance.onShowToasterCallbacks += OnShowToaster;
        IdleManager.instance.onStaffersClickCallbacks += OnStaffersClick;
        CandidateManager.instance.onCandidateElectedCallbacks += StartCandidateElectedSequence;
        CandidateManager.instance.onCandidateGettingReadyCallbacks += StartCandidateGettingReadySequence;

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("Multiple CandidateDialog detected.");
        }

        // Only the wrapper's Y changes, by UI type; its X and Z stay as authored.
        RectTransform wrapperRect = candidateSpriteWrapper.transform as RectTransform;
        Vector3 candidatePos = wrapperRect.localPosition;
        if (UIManager.instance.uiType == UIType.Desktop && candidateSpriteWrapper)
        {
            candidatePos.y = CANDIDATE_WEB_Y;
        }
        else
        {
            candidatePos.y = CANDIDATE_MOBILE_Y;
        }
        wrapperRect.localPosition = candidatePos;

        AdManager.OnRewardVideoFailedToShow += OnAdHocFailedToPlay;
    }

    private void OnDestroy()
    {
        // A destroyed duplicate leaves the first dialog as the instance.
        if (instance == this)
        {
            instance = null;
        }

        // Removes each handler added in Awake so the managers stop calling into a destroyed
        // dialog.
        IdleManager.instance.onStaffersClickCallbacks -= OnStaffersClick;
        CandidateManager.instance.onCandidateElectedCallbacks -= StartCandidateElectedSequence;
        CandidateManager.instance.onCandidateGettingReadyCallbacks -= StartCandidateGettingReadySequence;
        ToasterManager.instance.onShowToasterCallbacks -= OnShowToaster;

        AdManager.OnRewardVideoFailedToShow -= OnAdHocFailedToPlay;
    }

    /// <summary>
    /// Only when refreshDialog is true does it make each UINotificationDot under the dialog
    /// reprocess its state.
    /// </summary>
    public override void OnUnstack(bool refreshDialog = false)
    {
        base.OnUnstack(refreshDialog);

        if (refreshDialog)
        {
            UINotificationDot[] notificationDots = GetComponentsInChildren<UINotificationDot>();
            if (notificationDots != null)
            {
                foreach (UINotificationDot notificationDot in notificationDots)
                {
                    notificationDot.ForceProcess();
                }
            }

        }
    }

    /// <summary>
    /// Desktop gets a visible spell background, centred spells and 75-unit horizontal spacing;
    /// other UI types keep the prefab layout.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (candidateAnnouncementContainer != null)
        {
            candidateAnnouncementContainer.gameObject.SetActive(false);
        }

        if (spellContainerBackground != null)
        {
            spellContainerBackground.enabled = UIManager.instance.uiType == UIType.Desktop;
        }

        if (spellsGridLayoutGroup != null
            && UIManager.instance.uiType == UIType.Desktop)
        {
            spellsGridLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
            spellsGridLayoutGroup.spacing = new Vector2(SPELL_GRID_SPACING_WEB, 0);
        }

        // Content is built in a coroutine because Populate may have to wait frames for the
        // managers.
        StartCoroutine(Populate());
    }

    /// <summary>
    /// Runs once per populated cycle: a second call while populated is true logs an error and
    /// stops.
    /// </summary>
    protected IEnumerator Populate()
    {
        if (populated)
        {
            Debug.LogError("cannot populate candidate dialog twice.");
            yield break;
        }

        // Polls once per frame; every Populate step below reads state from these three managers.
        while (!UserManager.instance.initialized
            || !CandidateManager.instance.initialized
            || !SpellManager.instance.initialized)
        {
            yield return null;
        }

        // Background and candidate sprite both come from the milestone of the current candidate
        // level.
        PopulateCandidateBackground();
        PopulateSelectCandidate();
        PopulateCandidate();
        PopulateSpells();
        if (candidateProgressPanel)
        {
            candidateProgressPanel.Populate();
        }

        // Refresh runs before populated is set, so visibility is correct even before Update starts
        // refreshing.
        Refresh();

        populated = true;
    }

    /// <summary>
    /// Callers can yield on this to wait until the rebuild finishes; PopulateCandidate still skips
    /// the rebuild when the prefab name is unchanged, and PopulateSpells keeps grid items that are
    /// still unlocked.
    /// </summary>
    public IEnumerator RePopulate()
    {
        populated = false;

        yield return StartCoroutine(Populate());
    }

    private void Update()
    {
        if (!populated || !GameManager.IsReady())
            return;
        Refresh();

        //random idle animation
        if (m_candidateAnimator && m_candidateAnimator.isInitialized)
        {
            // Roll in [0, 1]; at or below 0.01 a fidget fires.
            float roll = UnityEngine.Random.Range(0f, 1f);
            if (roll <= FIDGET_ROLL)
            {
                // Unity's integer Random.Range excludes its maximum, so this yields 1 or 2,
                // triggering "Fidget1" or "Fidget2".
                int idleToTrigger = UnityEngine.Random.Range(1, 3);
                string idleTriggerParam = "Fidget" + idleToTrigger;
                m_candidateAnimator.SetTrigger(idleTriggerParam);
            }
        }

        // With autoElect off, the auto-elect effect elects only if the next level does not exceed
        // the saved maximum of "candidate_elected"; at level 4 with a maximum of 6, 5 <= 6 elects;
        // at level 6 with a maximum of 6, 7 > 6 waits for a tap.
        if (CandidateManager.instance.candidateState == CandidateState.Active)
        {
            if (CandidateManager.instance.electionProgressPercent >= 100f)
            {
                if (autoElect)
                {
                    SimulateElectClick();
                }
                else
                {
                    if (EffectManager.instance.HasEffectByType("CandidateAutoElectEffect"))
                    {
                        int candidateLevel = CandidateManager.instance.GetCandidateLevel();
                        BigInteger maxCandidateLevel = UserManager.instance.GetSavedStatAllMaxValue("candidate_elected");
                        if (candidateLevel + 1 <= maxCandidateLevel)
                        {
                            SimulateElectClick();
                        }
                    }
                }
            }
        }

        // The ad-hoc button is toggled only while ad-hoc ads can be displayed; otherwise it keeps
        // its current state.
        if (adHocAdsButton != null)
        {
            if (AdManager.instance.CanDisplayAdHocAds())
            {
                int currentTime = TimeManager.instance.serverTime;
                // With a 300-second cooldown and a last click at 1000, the button stays hidden at
                // 1200 (200 elapsed) and shows at 1301 (301 elapsed), or at any time while the
                // ad-hoc bonus is active.
                int timeSinceLastButtonPress = currentTime - adHocAdsButton.lastButtonClickTime;
                bool bonusActive = AdManager.instance.IsBonusActive(AdType.AdHoc);
                if (timeSinceLastButtonPress > AdManager.instance.config.adHocAdsCooldown || bonusActive)
                {

                    if (!adHocAdsButton.gameObject.activeInHierarchy)
                        adHocAdsButton.gameObject.SetActive(true);
                }
                else
                {
                    if (adHocAdsButton.gameObject.activeInHierarchy)
                        adHocAdsButton.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Re-applies visibility and texts from current manager state; Update calls it every frame once
    /// populated.
    /// </summary>
    private void Refresh()
    {
        RefreshSelectCandidate();
        RefreshCandidate();
        RefreshSpells();
    }

    /// <summary>
    /// Leaves the current sprite in place when the background image is unset or no milestone exists
    /// for the level.
    /// </summary>
    private void PopulateCandidateBackground()
    {
        if (candidateBackground != null)
        {
            CandidateMilestoneConfig milestone = CandidateManager.instance.GetCurrentMilestone(CandidateManager.instance.GetCandidateLevel());
            if (milestone != null)
            {
                m_displayedBackgroundName = milestone.background;
                candidateBackground.sprite = SpriteManager.instance.GetSprite(m_displayedBackgroundName);
            }
        }
    }

    /// <summary>
    /// Replaces the candidate prefab under the wrapper with the one for the current gender and
    /// milestone suffix; a milestone with no suffix or a missing prefab keeps the existing one.
    /// </summary>
    private void PopulateCandidate()
    {
        if (candidateSpriteWrapper != null)
        {
            CandidateMilestoneConfig milestone = CandidateManager.instance.GetCurrentMilestone(CandidateManager.instance.GetCandidateLevel());
            if (milestone != null && !string.IsNullOrEmpty(milestone.prefabSuffix))
            {
                //load/set new prefab
                string candidatePrefabName = "candidate_" + CandidateManager.instance.GetGender() + "_" + milestone.prefabSuffix;
                // Gender "female" with suffix "2" builds "candidate_female_2"; if that matches the
                // displayed name, the current object and its animator are kept.
                if (!string.IsNullOrEmpty(m_displayedPrefabName) && m_displayedPrefabName == candidatePrefabName)
                    return;
                GameObject candidatePrefab = PrefabManager.instance.GetPrefab(candidatePrefabName, true);
                if (candidatePrefab)
                {
                    // Old children are cleared before the new prefab is added, so only one
                    // candidate object sits under the wrapper.
                    GameObjectUtil.DestroyChildren(candidateSpriteWrapper);
                    GameObject candidateObject = UIUtil.AddChild(candidateSpriteWrapper.gameObject, candidatePrefab);
                    // The fidget, rank-up and toaster triggers all go to this animator from here
                    // on.
                    m_candidateAnimator = candidateObject.GetComponent<Animator>();
                    m_displayedPrefabName = candidatePrefab.name;
                }
            }
        }
    }

    /// <summary>
    /// Builds one grid item per configured candidate, but only while no election has started; in
    /// any other state the grid is left untouched.
    /// </summary>
    private void PopulateSelectCandidate()
    {
        if (CandidateManager.instance.candidateState == CandidateState.ElectionNotStarted)
        {
            if (selectCandidateGridLayoutGroup != null
                && selectCandidateGridItemPrefab != null)
            {
                GameObjectUtil.DestroyChildren(selectCandidateGridLayoutGroup.gameObject);

                List<CandidateItemConfig> candidates = CandidateManager.instance.config.candidates;

                if (candidates != null)
                {
                    foreach (CandidateItemConfig candidateConfig in candidates)
                    {
                        GameObject gridItemObject = UIUtil.AddChild(selectCandidateGridLayoutGroup.gameObject, selectCandidateGridItemPrefab);
                        SelectCandidateGridItem item = gridItemObject.GetComponent<SelectCandidateGridItem>();

                        if (item != null)
                        {
                            item.Populate(candidateConfig);
                        }
                    }
                }
            }

            if (selectCandidateFooter != null)
            {
                // The footer shows only in the default game mode.
                selectCandidateFooter.SetActive(GameManager.instance.gameMode == GameMode.Default);
            }
        }
    }

    private void RefreshSelectCandidate()
    {
        if (selectCandidateContainer != null)
        {
            // Shown only before an election starts and when selection is not disabled.
            selectCandidateContainer.SetActive(!disableCandidateSelection && CandidateManager.instance.candidateState == CandidateState.ElectionNotStarted);
        }
    }

    private void RefreshCandidate()
    {
        CandidateState candidateState = CandidateManager.instance.candidateState;
        if (candidateContainer != null)
        {
            // The candidate and its progress panel appear in every state except
            // ElectionNotStarted, the opposite of the selection container.
            candidateContainer.SetActive(candidateState != CandidateState.ElectionNotStarted);
        }
        if (candidateProgressPanel != null)
        {
            candidateProgressPanel.gameObject.SetActive(candidateState != CandidateState.ElectionNotStarted);
        }

        if (electionProgressContainer != null)
        {
            // The progress container shows only in the Active state, but its texts below update in
            // every state.
            electionProgressContainer.SetActive(candidateState == CandidateState.Active);

            if (electionGoal != null)
            {
                var goal = GameplayStatManager.instance.GetGameplayStatValue("election_goal");
                electionGoal.text = "$" + goal.Abbreviate(3);
            }

            if (electionProgressBar != null && electionProgressBar.gameObject.activeInHierarchy)
            {
                if (electionProgressBarText != null)
                {
                    // At 100% the label swaps the amount for the ready-to-elect text.
                    if (CandidateManager.instance.electionProgressPercent >= 100)
                    {
                        electionProgressBarText.text = LocalizationManager.instance.GetText("candidate_ready_to_elect");
                    } else
                    {
                        var progress = CandidateManager.instance.GetElectionProgress();
                        electionProgressBarText.text = "$" + progress.Abbreviate(3);
                    }
                }

                electionProgressBar.maxValue = 100;

                // Rising progress tweens upward; falling progress snaps, so a drop from 100 to 0
                // after an election jumps rather than animating back.
                if (CandidateManager.instance.electionProgressPercent > electionProgressBar.currentValue)
                {
                    electionProgressBar.tweenValue = CandidateManager.instance.electionProgressPercent;
                }
                else
                {
                    electionProgressBar.currentValue = CandidateManager.instance.electionProgressPercent;
                }
            }

            if (electionFooter != null)
            {
                var footerText = string.Empty;
                // The footer is filled only in user-event mode with an activated event; in any
                // other case the empty string clears it.
                if (GameManager.instance.gameMode == GameMode.UserEvent && UserEventManager.instance.HasActivatedEvent())
                {
                    var candidateLevel = CandidateManager.instance.GetCandidateLevel();
                    var electionEventResource = CandidateManager.instance.GetElectionEventResource(candidateLevel);

                    // The text key is chosen by the activated event template name, with the
                    // per-election event amount and the "Event" resource name inserted.
                    var textKey = "candidate_election_footer_" + UserEventManager.instance.GetActivatedTemplateName();
                    m_cachedElectionFooterReplacements["amount"] = electionEventResource.Abbreviate(3);
                    m_cachedElectionFooterReplacements["currency"] = LocalizationManager.instance.GetResourceName("Event");
                    footerText = LocalizationManager.instance.GetText(textKey, m_cachedElectionFooterReplacements);
                }

                electionFooter.text = footerText;
            }
        }

        if (candidateClickToElectContainer != null)
        {
            // The elect prompt appears only when the election is active and progress has reached
            // 100%.
            candidateClickToElectContainer.SetActive(candidateState == CandidateState.Active && CandidateManager.instance.electionProgressPercent >= 100);

            if (candidateClickToElectText != null
                && candidateClickToElectContainer.activeInHierarchy)
            {
                var goal = GameplayStatManager.instance.GetGameplayStatValue("election_goal");
                m_cachedCandidateClickToElectedReplacements["funds"] = goal.Abbreviate(3);
                candidateClickToElectText.text = LocalizationManager.instance.GetText("candidate_click_to_elect", m_cachedCandidateClickToElectedReplacements);
            }
        }

        //ftue - candidate dialog
        if (ftueCandidateClick != null)
        {
            ftueCandidateClick.SetActive(showFTUECandidateClick);
        }
    }

    /// <summary>
    /// Reconciles the spell grid with the unlocked spells instead of rebuilding it: with items A
    /// and B and unlocked A and C, A is kept, B destroyed and C added.
    /// </summary>
    private void PopulateSpells()
    {
        if (spellsGridLayoutGroup != null)
        {
            List<SpellConfig> unlockedSpellConfigs = SpellManager.instance.GetUnlockedSpellConfigs();

            SpellGridItem[] spellGridItems = spellsGridLayoutGroup.gameObject.GetComponentsInChildren<SpellGridItem>();

            if (spellGridItems != null)
            {
                foreach (SpellGridItem spellGridItem in spellGridItems)
                {
                    if (unlockedSpellConfigs.Contains(spellGridItem.spellConfig))
                    {
                        // Removing kept spells from the list means only spells without an item
                        // remain for the loop below.
                        unlockedSpellConfigs.Remove(spellGridItem.spellConfig);
                    }
                    else
                    {
                        Destroy(spellGridItem.gameObject);
                    }
                }
            }

            foreach (SpellConfig spellConfig in unlockedSpellConfigs)
            {
                GameObject spellItemObject = UIUtil.AddChild(spellsGridLayoutGroup.gameObject, spellGridItemPrefab);
                SpellGridItem spellGridItem = spellItemObject.GetComponent<SpellGridItem>();

                if (spellGridItem != null)
                {
                    spellGridItem.Populate(spellConfig);
                }
            }
        }
    }

    private void RefreshSpells()
    {
        if (spellsGridLayoutGroup != null)
        {
            // Spells are shown once an election has started, unless disabled.
            spellsGridLayoutGroup.gameObject.SetActive(!disableSpells && CandidateManager.instance.candidateState != CandidateState.ElectionNotStarted);
        }
    }

    public void OnCandidatePress()
    {
        // TapCandidate decides whether the tap counts; a false result plays no effects.
        bool tappedCandidate = CandidateManager.instance.TapCandidate();
        if (tappedCandidate)//only do visual stuff if we actually tapped the candidate
        {
            // At 100% a tap elects; below it a tap collects the click bonus.
            if (CandidateManager.instance.electionProgressPercent >= 100)
            {
                SimulateElectClick();
            }
            else
            {
                SimulateCollectClick();
                AudioManager.instance.Play("money_fly", false);
            }

            if (UIManager.instance.uiType == UIType.Desktop)
            {
                AudioManager.instance.PlayTapMusic();
            }
        }
    }

    /// <summary>
    /// Puts the candidate container back to unit scale when the press ends.
    /// </summary>
    public void OnCandidateRelease()
    {
        if (candidateContainer != null)
        {
            candidateContainer.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Plays the selection effect when one is named for this candidate, then rebuilds the candidate
    /// prefab for the new choice and lets the dialog grid refresh its music.
    /// </summary>
    public void OnCandidateSelected(string candidateName)
    {
        string pfxName = PFXManager.instance.GetSelectCandidatePfx(candidateName);

        if (pfxHolder != null && !string.IsNullOrEmpty(pfxName))
        {
            PFXManager.instance.Play(pfxName, pfxHolder);
        }

        AudioManager.instance.Play("purchase_upgrade", false);

        PopulateCandidate();

        DialogGrid dialogGrid = FindObjectOfType<DialogGrid>();

        if (dialogGrid)
        {
            dialogGrid.RefreshMusic();
        }
    }

    /// <summary>
    /// Adds the click bonus to "Points", counts one more click in the saved stats, shows a "+$"
    /// fly-up and triggers the click animation on both animators.
    /// </summary>
    public void SimulateCollectClick()
    {
        BigInteger pointsDelta = GameplayStatManager.instance.GetClickBonus();
        ResourceManager.instance.ModifyResource("Points", pointsDelta);
        UserManager.instance.ModifySavedStat("clicks", 1);

        string flyupText = "+$" + pointsDelta.Abbreviate(3);
        UIFlyUp.CreateAndAttachBonus(flyupText, textFlyUpHolder, Color.white);

        if (candidateProgressBarAnimator)
        {
            candidateProgressBarAnimator.SetTrigger(m_animatorParameterClickId);
        }

        if (candidateSupplementAnimator)
        {
            candidateSupplementAnimator.SetTrigger(m_animatorParameterClickId);
        }
    }

    /// <summary>
    /// Only an election that CandidateManager accepts awards the election goal as points, records
    /// it for the ad offer, and adds the event resource when it is non-null and above zero.
    /// </summary>
    private void SimulateElectClick()
    {
        bool elected = CandidateManager.instance.ElectCandidate();
        if (elected)
        {
            var pointsDelta = GameplayStatManager.instance.GetGameplayStatValue("election_goal");
            ResourceManager.instance.ModifyResource("Points", pointsDelta);
            m_electionAdsBoostDelta = pointsDelta;

            var flyupText = "+$" + pointsDelta.Abbreviate(3);
            UIFlyUp.CreateAndAttachBonus(flyupText, textFlyUpHolder, Color.white);

            int candidateLevel = CandidateManager.instance.GetCandidateLevel();
            BigInteger eventResourcePerElection = CandidateManager.instance.GetElectionEventResource(candidateLevel);
            if (eventResourcePerElection != null && eventResourcePerElection > 0)
            {
                ResourceManager.instance.ModifyResource("Event", eventResourcePerElection);
            }

            AudioManager.instance.Play("elected");
        }
    }

    /// <summary>
    /// Pays the stored award divided by the configured divisor; an award of 1,000,000 with a
    /// divisor of 4 pays 250,000, then clears the award and shows a confirmation.
    /// </summary>
    public void AcceptAdPointsBoost()
    {
        AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Election Ad", null, AnalyticsHelper.NAV_ACTION_CLICKED);

        if (m_electionAdsBoostDelta != null)
        {
            var eventPointsDelta = m_electionAdsBoostDelta / AdManager.instance.config.electionAdDivisor;
            ResourceManager.instance.ModifyResource("Points", eventPointsDelta);
            FlyUPText(eventPointsDelta);
            m_electionAdsBoostDelta = null;

            var parameters = new Dictionary<string, string>();
            parameters.Add("funds", eventPointsDelta.Abbreviate(3));

            string message = LocalizationManager.instance.GetText("ElectionAds_Confirm", parameters);

            DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, message);
        }
    }

    /// <summary>
    /// Clears the stored award so no later accept can pay it.
    /// </summary>
    public void DenyAdPointsBoost()
    {
        AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Election Ad", null, AnalyticsHelper.NAV_ACTION_DISMISSED);
        m_electionAdsBoostDelta = null;
    }

    public void FlyUPText(BigInteger delta)
    {
        string flyupText = "+$" + delta.Abbreviate(3);
        UIFlyUp.CreateAndAttachBonus(flyupText, textFlyUpHolder, Color.white);
    }

    /// <summary>
    /// Ignores a missing fly-up holder and any amount of zero or less.
    /// </summary>
    public void OnStaffersClick(BigInteger pointsDelta)
    {
        if (textFlyUpHolder == null)
        {
            return;
        }

        if (pointsDelta > 0)
        {
            string flyupText = "+$" + pointsDelta.Abbreviate(3);
            Sprite currencyIconSprite = SpriteManager.instance.GetSprite("StafferIcon");
            UIFlyUp.CreateAndAttachBonus(flyupText, textFlyUpHolder, Color.white, 0.2f, STAFFER_FLYUP_OFFSET, currencyIconSprite);
        }
    }

    private void StartCandidateElectedSequence()
    {
        StartCoroutine(AnimateCandidateElected());
    }

    /// <summary>
    /// Plays the rank-up or background-change animation, then the announcement and level-up panel,
    /// may offer the election ad, and finally readies the next election.
    /// </summary>
    private IEnumerator AnimateCandidateElected()
    {
        if (m_candidateAnimator)
        {
            CandidateMilestoneConfig currentMilestoneConfig = CandidateManager.instance
                    .GetCurrentMilestone(CandidateManager.instance
                    .GetCandidateLevel());
            CandidateMilestoneConfig nextLevelMilestoneConfig = CandidateManager.instance
                    .GetCurrentMilestone(CandidateManager.instance
                    .GetCandidateLevel() + 1);
            if (currentMilestoneConfig != null)
            {
                // BackgroundChange plays when the next level's milestone uses a different
                // background; any pending AchievementUnlocked trigger is cleared first.
                if (!string.IsNullOrEmpty(m_displayedBackgroundName)
                    && currentMilestoneConfig.background != nextLevelMilestoneConfig.background)
                    {
                    m_candidateAnimator.ResetTrigger("AchievementUnlocked");
                    m_candidateAnimator.SetTrigger("BackgroundChange");
                    if (candidateSupplementAnimator != null)
                    {
                        candidateSupplementAnimator.ResetTrigger("AchievementUnlocked");
                        candidateSupplementAnimator.SetTrigger("BackgroundChange");
                    }
                }
                else
                {//normal rank up
                    m_candidateAnimator.SetTrigger("RankUp");
                    if (candidateSupplementAnimator != null)
                    {
                        candidateSupplementAnimator.SetTrigger("RankUp");
                    }
                }
            }
        }

        if (candidateAnnouncementContainer)
        {
            candidateAnnouncementContainer.SetActive(true);
            // The announcement starts at twice its size and bounces down to full size over 0.5
            // seconds, matching the wait below.
            candidateAnnouncementContainer.transform.localScale = new Vector3(OPPONENT_ANNOUNCEMENT_SCALE, OPPONENT_ANNOUNCEMENT_SCALE, OPPONENT_ANNOUNCEMENT_SCALE);

            LeanTween.scale(candidateAnnouncementContainer, Vector3.one, 0.5f)
                .setEase(LeanTweenType.easeOutBounce)
                .setUseEstimatedTime(true);

            yield return new WaitForSeconds(0.5f);

            if (candidateProgressPanel)
            {
                // Waits for the panel's level-up animation before hiding the announcement.
                yield return candidateProgressPanel.StartCoroutine(candidateProgressPanel.AnimateLevelUp());
            }

            candidateAnnouncementContainer.SetActive(false);
        }

        var maxCandidateLevel = UserManager.instance.GetSavedStatAllMaxValue("candidate_elected");

        // The ad is offered only when the next level reaches the configured minimum and exceeds
        // the saved maximum; with a minimum of 3, level 4 and a maximum of 4 it shows (5 > 4), but
        // with a maximum of 7 it does not.
        if (CandidateManager.instance.GetCandidateLevel() + 1 >= AdManager.instance.config.electionAdMinimumLevel && (BigInteger)(CandidateManager.instance.GetCandidateLevel() + 1) > maxCandidateLevel)
        {
            PresentElectionAd();
        }

        // Runs after the ad dialog is opened, without waiting for the player's answer.
        CandidateManager.instance.ReadyNextElection();
    }

    /// <summary>
    /// The offer states the bonus as 100 divided by the divisor, so a divisor of 4 shows 25%,
    /// together with the stored award divided by the same divisor.
    /// </summary>
    private void PresentElectionAd()
    {
        var parameters = new Dictionary<string, string>();
        var percent = 100 / AdManager.instance.config.electionAdDivisor;
        parameters.Add("percent", percent.ToString());

        string bonusText = LocalizationManager.instance.GetText("plus_percent", parameters);
        string close = LocalizationManager.instance.GetText("Close");

        parameters.Clear();
        var fundsAmount = m_electionAdsBoostDelta / AdManager.instance.config.electionAdDivisor;
        parameters.Add("fundsAmount", fundsAmount.Abbreviate(3));
        parameters.Add("percent", percent.ToString());
        ConfirmDialog.Options confirmOptions = new ConfirmDialog.Options
        {
            messageText = LocalizationManager.instance.GetText("ElectionAds_Present", parameters),
            acceptButtonIconSprite = SpriteManager.instance.GetSprite("TVicon"),
            acceptButtonText = bonusText,
            acceptButtonCallback = () =>
            {
                // Only a video that reports success pays the bonus; cancel and close both decline
                // it.
                AdManager.instance.PlayVideoAd(AdType.Election, (success) =>
                {
                    if (success)
                    {
                        AcceptAdPointsBoost();
                    }
                });
            },
            cancelButtonCallback = () =>
            {
                DenyAdPointsBoost();
            },
            closeButtonCallback = () =>
            {
                DenyAdPointsBoost();
            },
            cancelButtonText = close,
            forceClose = true
        };

        DialogHelper.DisplayFancyConfirm(confirmOptions, UncleSamState.CTA_Idle);
        AnalyticsHelper.TrackNavActionEvent(GetType().ToString(), "Election Ad", null, AnalyticsHelper.NAV_ACTION_IMPRESSION);
    }

    private void StartCandidateGettingReadySequence()
    {
        StartCoroutine(AnimateCandidateGettingReady());
    }

    /// <summary>
    /// Loads the sprite and background for the new level before the next election starts, then
    /// yields one frame.
    /// </summary>
    private IEnumerator AnimateCandidateGettingReady()
    {
        PopulateCandidate();
        PopulateCandidateBackground();

        CandidateManager.instance.StartNextElection();

        yield return null;
    }

    private void OnShowToaster()
    {
        if (m_candidateAnimator)
        {
            // The elected sequence may clear this trigger when it plays BackgroundChange.
            m_candidateAnimator.SetTrigger("AchievementUnlocked");
        }
    }

    private void OnAdHocFailedToPlay(AdType type)
    {
        if (adHocAdsButton != null)
        {
            if (type == AdType.AdHoc)
            {
                // A zero click time makes the elapsed time in Update equal the full server time,
                // so the button shows again once that exceeds the cooldown.
                adHocAdsButton.lastButtonClickTime = 0;
            }
        }
    }
}
