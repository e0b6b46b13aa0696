/*
 * Shows a two-message tutorial right after initialization, with OnFinished as the dialog's
 * callback. On finish it runs the base completion steps, sends one analytics event, and then asks
 * the Kongregate manager to show its registration box. The box therefore opens only after this
 * tutorial has been marked done.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

public class KongregateFTUE : BaseFTUE
{
    public KongregateFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_kongregate";
        this.forceDefault = true;
        initialized = true;

        AnnouncementDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        dialog.Populate(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_kongregate_1"), false, true, OnFinished);
        dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_kongregate_2"));

        yield break;
    }

    protected override void OnFinished()
    {
        base.OnFinished();

        // track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "kongregate", 1, true);

        // show the box
        MonoBehaviourSingleton<KongregateManager>.instance.ShowRegistrationBox();
    }
}
