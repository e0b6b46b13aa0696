/*
 * Shows a three-message retirement tutorial immediately on initialization, every message with the
 * same neutral pose. It uses one stacked announcement dialog with two queued messages. OnFinished
 * is the dialog's callback: it runs the base completion steps, which save the tutorial flag and
 * notify the FTUE manager, and then sends one analytics event.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

public class RetirementFTUE : BaseFTUE
{
    public RetirementFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_retirement";
        this.forceDefault = true;
        initialized = true;

        AnnouncementDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        dialog.Populate(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_retirement_1"), false, true, OnFinished);
        dialog.Queue(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_retirement_2"));
        dialog.Queue(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_retirement_3"));

        yield break;
    }

    protected override void OnFinished()
    {
        base.OnFinished();

        //  track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "retirement", 1, true);
    }
}
