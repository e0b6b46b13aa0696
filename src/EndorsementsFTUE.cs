/*
 * Shows a three-message endorsements tutorial as soon as it initializes. Initialize marks itself
 * ready, stacks one announcement dialog with the first message, queues two more, and ends.
 * OnFinished, passed as the dialog's callback, runs the base completion steps (saving the flag and
 * notifying listeners and the FTUE manager) and then sends one analytics event.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

public class EndorsementsFTUE : BaseFTUE
{
    public EndorsementsFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_endorsements";
        this.forceDefault = true;
        initialized = true;

        AnnouncementDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        dialog.Populate(UncleSamState.Aggressive_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_endorsements_1"), false, true, OnFinished);
        dialog.Queue(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_endorsements_2"));
        dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_endorsements_3"));

        yield break;
    }

    protected override void OnFinished()
    {
        base.OnFinished();

        //  track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "endorsements", 1, true);
    }
}
