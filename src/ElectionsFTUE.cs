/*
 * Shows a two-message elections tutorial one second after starting. Initialize marks itself ready
 * at once and hands the delay to a separate coroutine, so initialization does not wait for it.
 * OnFinished is the dialog's callback: it records completion through the base class and sends one
 * analytics event.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

public class ElectionsFTUE : BaseFTUE
{
    public ElectionsFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_elections";
        this.forceDefault = true;
        initialized = true;

        StartCoroutine(ShowElectionsFTUE());

        yield break;
    }

    private IEnumerator ShowElectionsFTUE()
    {
        // let policies show first
        yield return new WaitForSeconds(1f);

        AnnouncementDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        dialog.Populate(UncleSamState.Aggressive_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_elections_1"), false, true, OnFinished);
        dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_elections_2"));
    }

    protected override void OnFinished()
    {
        base.OnFinished();

        //  track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "elections", 1, true);
    }
}
