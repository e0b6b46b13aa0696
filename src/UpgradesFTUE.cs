/*
 * Shows a two-message upgrades tutorial once the upgrades dialog is on screen. Initialize marks
 * itself ready and starts a coroutine that checks every frame whether the UI manager displays that
 * dialog in its grid. Once it does, the coroutine stacks the announcement with OnFinished as its
 * callback. OnFinished runs the base completion steps and then sends one analytics event.
 */
using System.Collections;
using UnityEngine;
using Alvedex;

public class UpgradesFTUE : BaseFTUE
{
    public UpgradesFTUE()
    {
    }

    public override IEnumerator Initialize()
    {
        this.ftueName = "ftue_upgrades";
        this.forceDefault = true;
        initialized = true;

        StartCoroutine(ShowUpgradesFTUE());

        yield break;
    }

    private IEnumerator ShowUpgradesFTUE()
    {
        // let upgrades dialog show first
        while (!UIManager.instance.IsDialogDisplayedInGrid(UpgradesDialog.instance))
        {
            yield return null;
        }

        AnnouncementDialog dialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<AnnouncementDialog>(true);
        dialog.Populate(UncleSamState.Neutral_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_upgrades_1"), false, true, OnFinished);
        dialog.Queue(UncleSamState.CTA_Idle, MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ftue_upgrades_2"));
    }

    protected override void OnFinished()
    {
        base.OnFinished();

        //  track
        Alvedex.AnalyticsHelper.TrackTutorialEvent(ftueName, "upgrades", 1, true);
    }
}
