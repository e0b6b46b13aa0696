/*
 * Walks a new player through five tutorial steps: buy the first investment a set number of times,
 * then the second, select a candidate, tap the candidate, and a closing message. Initialize waits
 * for the panels and dialogs to exist and be populated, switches off most navigation plus the ad
 * and buy-amount controls, and skips past steps whose saved-stat goals are already met. Each
 * Update, unless a pause is counting down, ProcessEnterStates runs a step's entry action once, and
 * ProcessExitStates checks that step's goal. An exit action undoes the step's locks and advances
 * m_currStep, so the next step enters on the following frame. OnDestroy force-exits the current
 * step and restores everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Alvedex;

public class BasicFTUE : BaseFTUE
{
    enum BasicSteps
    {
        None,
        FirstInvestment,
        SecondInvestment,
        SelectCandidate,
        TapCandidate,
        WrapUp
    }

    /// <summary>
    /// These are the goals for the first investment's saved count, the second investment's saved
    /// count, and total saved clicks. The same numbers are passed as "count" into the dialog texts,
    /// so what the player reads matches what is checked.
    /// </summary>
    private const int FIRST_INVESTMENT_COUNT = 10;
    private const int SECOND_INVESTMENT_COUNT = 5;
    private const int TAP_CANDIDATE_COUNT = 15;

    /// <summary>
    /// Starting both steps at None lets ProcessEnterStates see a change on the first processed
    /// frame and run the starting step's entry action.
    /// </summary>
    private BasicSteps m_prevStep = BasicSteps.None;
    private BasicSteps m_currStep = BasicSteps.None;
    /// <summary>
    /// Seconds left before step processing resumes. It counts down with unscaled time, so a change
    /// of time scale neither stalls nor speeds it.
    /// </summary>
    private float m_waitInterval = 0f;

    /// <summary>
    /// Holds the most recent announcement dialog stacked by an entry action. OnDestroy closes it if
    /// it still exists, because Unity's object test is false once the object is destroyed.
    /// </summary>
    private AnnouncementDialog m_dialog;

    public BasicFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_basic";
        this.forceDefault = true;

        // make sure stuff is loaded
        while (PointsPanel.instance == null ||
               NavigationPanel.instance == null ||
               CandidateDialog.instance == null || !CandidateDialog.instance.populated ||
               InvestmentsDialog.instance == null || !InvestmentsDialog.instance.populated)
        {
            // Waits one frame at a time until every panel and dialog touched below exists and the
            // candidate and investments dialogs report populated. The toggles after this loop
            // would otherwise reach null instances.
            yield return null;
        }

        // temporarily disable some stuff
        PointsPanel.instance.ToggleAd(false);
        PointsPanel.instance.ToggleBuyAmount(false);

        NavigationPanel.instance.ToggleShopNav(false);
        NavigationPanel.instance.ToggleLobbiesNav(true);
        NavigationPanel.instance.ToggleCandidateNav(false);
        NavigationPanel.instance.ToggleUpgradesNav(false);
        NavigationPanel.instance.ToggleMoreNav(false);

        // Selection comes back in the SelectCandidate and TapCandidate steps. Spells stay off
        // until OnDestroy.
        CandidateDialog.instance.disableCandidateSelection = true;
        CandidateDialog.instance.disableSpells = true;

        m_prevStep = BasicSteps.None;
        // Starts at the first step, then the checks below move past finished ones. Later checks
        // override earlier ones, so the furthest satisfied goal wins: with 20 saved clicks the
        // tutorial starts at WrapUp whatever the investment counts are.
        m_currStep = BasicSteps.FirstInvestment;

        // override current step, in case someone started mid-way
        if (firstInvestmentFinished)
        {
            m_currStep = BasicSteps.SecondInvestment;
        }

        if (secondInvestmentFinished)
        {
            m_currStep = BasicSteps.SelectCandidate;
        }

        if (selectCandidateFinished)
        {
            m_currStep = BasicSteps.TapCandidate;
        }

        if (tapCandidateFinished)
        {
            m_currStep = BasicSteps.WrapUp;
        }

        // Set last, so that Update and the base class's blocking check stay idle until the UI is
        // locked and the step is chosen.
        initialized = true;
    }

    private void Update()
    {
        if (!initialized)
        {
            // ignore until initialized
            return;
        }

        // While a pause is pending, no step is entered or checked. SelectCandidateExit sets a 1.5
        // s pause, which delays the TapCandidate dialog.
        if (m_waitInterval > 0f)
        {
            m_waitInterval -= Time.unscaledDeltaTime;
        }
        else
        {
            // Enter runs before exit in the same frame. A step whose goal is already met still
            // shows its dialog and applies its locks before its exit undoes them, and the next
            // step then enters one frame later.
            ProcessEnterStates();
            ProcessExitStates(false);
        }
    }

    private void ProcessEnterStates()
    {
        // Acting only on a change keeps a dialog from being stacked every frame.
        if (m_currStep != m_prevStep)
        {
            if (m_currStep == BasicSteps.FirstInvestment)
            {
                FirstInvestmentEnter();
            }
            else if (m_currStep == BasicSteps.SecondInvestment)
            {
                SecondInvestmentEnter();
            }
            else if (m_currStep == BasicSteps.SelectCandidate)
            {
                SelectCandidateEnter();
            }
            else if (m_currStep == BasicSteps.TapCandidate)
            {
                TapCandidateEnter();
            }
            else if (m_currStep == BasicSteps.WrapUp)
            {
                WrapUpEnter();
            }

            m_prevStep = m_currStep;
        }
    }

    /// <summary>
    /// With forceExit set, the current step's exit action runs whether or not its goal is met.
    /// WrapUp has no case here: it ends only through the dialog callback to OnFinished.
    /// </summary>
    private void ProcessExitStates(bool forceExit)
    {
        if (m_currStep == BasicSteps.FirstInvestment)
        {
            if (forceExit || firstInvestmentFinished)
            {
                FirstInvestmentExit();
            }
        }
        else if (m_currStep == BasicSteps.SecondInvestment)
        {
            if (forceExit || secondInvestmentFinished)
            {
                SecondInvestmentExit();
            }
        }
        else if (m_currStep == BasicSteps.SelectCandidate)
        {
            if (forceExit || selectCandidateFinished)
            {
                SelectCandidateExit();
            }
        }
        else if (m_currStep == BasicSteps.TapCandidate)
        {
            if (forceExit || tapCandidateFinished)
            {
                TapCandidateExit();
            }
        }
    }

    void OnDestroy()
    {
        // Forces the current step's exit first so that its own locks are released, then re-enables
        // everything Initialize switched off.
        ProcessExitStates(true);

        // close the banner if it's showing
        if (m_dialog)
        {
            m_dialog.Close();
        }

        // just in case
        if (PointsPanel.instance)
        {
            PointsPanel.instance.ToggleAd(true);
            PointsPanel.instance.ToggleBuyAmount(true);
        }

        if (NavigationPanel.instance)
        {
            NavigationPanel.instance.ToggleShopNav(true);
            NavigationPanel.instance.ToggleLobbiesNav(true);
            NavigationPanel.instance.ToggleCandidateNav(true);
            NavigationPanel.instance.ToggleUpgradesNav(true);
            NavigationPanel.instance.ToggleMoreNav(true);
        }

        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.disableCandidateSelection = false;
            CandidateDialog.instance.disableSpells = false;
        }
    }

    #region First Investment
    private bool firstInvestmentFinished
    {
        get
        {
            // Reads the saved all-time purchase count of the first investment: 9 keeps the step
            // open, and the tenth purchase satisfies it.
            return MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("investment_count_investment_default_1") >= FIRST_INVESTMENT_COUNT;
        }
    }

    private void FirstInvestmentEnter()
    {
        // dim out 2nd and 3rd buy buttons
        InvestmentsDialog.instance.ToggleFTUEInvestmentClick("investment_default_1", true);
        InvestmentsDialog.instance.ToggleFTUEPurchaseLock("investment_default_2", true);
        InvestmentsDialog.instance.ToggleFTUEPurchaseLock("investment_default_3", true);

        // start dialogs
        m_dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        // Populate sets the first message, and the next two are queued behind it on the same
        // dialog. The last one fills its "count" placeholder with the goal.
        m_dialog.Populate(UncleSamState.Aggressive_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_first_investment_1"), false, true, null);
        m_dialog.Queue(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_first_investment_2"));
        m_dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_first_investment_3", new Dictionary<string, string>() { { "count", FIRST_INVESTMENT_COUNT.ToString()} }));
    }

    private void FirstInvestmentExit()
    {
        // stuff could get destroyed before Update is called
        if (InvestmentsDialog.instance)
        {
            InvestmentsDialog.instance.ToggleFTUEInvestmentClick("investment_default_1", false);
            InvestmentsDialog.instance.ToggleFTUEPurchaseLock("investment_default_2", false);
            InvestmentsDialog.instance.ToggleFTUEPurchaseLock("investment_default_3", false);
        }

        // Advancing the step is what makes the next frame's ProcessEnterStates run
        // SecondInvestmentEnter.
        m_currStep = BasicSteps.SecondInvestment;

        // track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "first investment", 1, false);
    }
    #endregion

    #region Second Investment
    private bool secondInvestmentFinished
    {
        get
        {
            return MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("investment_count_investment_default_2") >= SECOND_INVESTMENT_COUNT;
        }
    }

    private void SecondInvestmentEnter()
    {
        // dim out 3rd buy button
        InvestmentsDialog.instance.ToggleFTUEInvestmentClick("investment_default_2", true);
        InvestmentsDialog.instance.ToggleFTUEPurchaseLock("investment_default_3", true);

        // update dialog text
        m_dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        // Only one message here, with the goal of 5 passed as "count".
        m_dialog.Populate(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_second_investment_1", new Dictionary<string, string>() { { "count", SECOND_INVESTMENT_COUNT.ToString() } }), false, true, null);
    }

    private void SecondInvestmentExit()
    {
        // stuff could get destroyed before Update is called
        if (InvestmentsDialog.instance)
        {
            InvestmentsDialog.instance.ToggleFTUEInvestmentClick("investment_default_2", false);
            InvestmentsDialog.instance.ToggleFTUEPurchaseLock("investment_default_3", false);
        }

        // The next frame enters the candidate selection step.
        m_currStep = BasicSteps.SelectCandidate;

        // track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "second investment", 2, false);
    }
    #endregion

    #region Select Candidate
    private bool selectCandidateFinished
    {
        get
        {
            // Any saved selection count above zero finishes this step.
            return MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("alignment_select_any") > 0;
        }
    }

    private void SelectCandidateEnter()
    {
        // Turns candidate navigation and selection back on, since Initialize had turned them off,
        // so the player can do what this step asks.
        NavigationPanel.instance.ToggleCandidateNav(true);
        CandidateDialog.instance.disableCandidateSelection = false;

        // update dialog text
        m_dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        m_dialog.Populate(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_select_candidate_1"), false, true, null);
        m_dialog.Queue(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_select_candidate_2"));
        m_dialog.Queue(UncleSamState.Aggressive_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_select_candidate_3"));
    }

    private void SelectCandidateExit()
    {
        // Pauses 1.5 s of unscaled time before TapCandidate enters. During the pause Update
        // neither enters nor checks any step.
        m_waitInterval = 1.5f;
        m_currStep = BasicSteps.TapCandidate;

        // track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "select candidate", 3, false);
    }
    #endregion

    #region Tap Candidate
    private bool tapCandidateFinished
    {
        get
        {
            // The click that reaches the count the dialog asks for completes this step.
            return MonoBehaviourSingleton<UserManager>.instance.GetSavedStatAllValue("clicks") >= TAP_CANDIDATE_COUNT;
        }
    }

    private void TapCandidateEnter()
    {
        // enable candidate nav
        if (NavigationPanel.instance)
        {
            // Enabling navigation and selection again matters when Initialize skips straight to
            // this step, because SelectCandidateEnter then never ran.
            NavigationPanel.instance.ToggleCandidateNav(true);
        }

        if (CandidateDialog.instance)
        {
            // enable candidate selection
            CandidateDialog.instance.disableCandidateSelection = false;

            CandidateDialog.instance.showFTUECandidateClick = true;
        }
        
        // update dialog text
        m_dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        m_dialog.Populate(UncleSamState.Aggressive_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_tap_candidate_1"), false, true, null);
        m_dialog.Queue(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_tap_candidate_2"));
        m_dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_tap_candidate_3", new Dictionary<string, string>() { { "count", TAP_CANDIDATE_COUNT.ToString() } }));
    }

    private void TapCandidateExit()
    {
        // stuff could get destroyed before Update is called
        if (CandidateDialog.instance)
        {
            CandidateDialog.instance.showFTUECandidateClick = false;
        }

        // WrapUp has no exit check, so the step stays here until the final dialog calls
        // OnFinished.
        m_currStep = BasicSteps.WrapUp;

        // track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "tap candidate", 4, false);
    }
    #endregion

    #region Wrap Up
    private void WrapUpEnter()
    {
        // update dialog text
        m_dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        // OnFinished is handed to this dialog's Populate, and that callback is what completes the
        // tutorial.
        m_dialog.Populate(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_wrap_up_1"), false, true, OnFinished);
        m_dialog.Queue(UncleSamState.Neutral_Hatsoff, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_basic_wrap_up_2"));
    }

    protected override void OnFinished()
    {
        // The base call saves the flag, fires onComplete and reports to the FTUE manager. Only
        // after that is the final analytics event sent, with its last argument true.
        base.OnFinished();

        // track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "wrap up", 5, true);
    }
    #endregion
}
