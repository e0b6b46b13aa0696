/*
 * Shows a two-message president tutorial as soon as it initializes, passing OnFinished as the
 * dialog's callback. Unlike the other tutorials of this kind, its OnFinished override adds nothing
 * to the base completion steps and sends no analytics event.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

public class PresidentFTUE : BaseFTUE
{
    public PresidentFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_president";
        this.forceDefault = true;
        initialized = true;

        AnnouncementDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        dialog.Populate(UncleSamState.Aggressive_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_president_1"), false, true, OnFinished);
        dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_president_2"));

        yield break;
    }

    protected override void OnFinished()
    {
        base.OnFinished();
    }
}
