/*
 * Runs the intro tutorial for the active user event: a two-page announcement dialog whose texts
 * are chosen by event template and candidate alignment. It reports completion through OnFinished
 * when the dialog finishes. Without an alignment or an activated event, it completes at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class UserEventIntroFTUE : BaseFTUE
{
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public override IEnumerator Initialize()
	{
		ftueName = "ftue_user_event_intro";
		forceDefault = false;
		initialized = true;

		string alignment = CandidateManager.instance.GetAlignment();
		string activatedEvent = UserEventManager.instance.GetActivatedTemplateName();

		if (!string.IsNullOrEmpty(alignment) && !string.IsNullOrEmpty(activatedEvent))
		{
			// Keys follow ftue_event_intro_<event>_<alignment>_<page>.
			string textOne = LocalizationManager.instance.GetText("ftue_event_intro_" + activatedEvent + "_" + alignment + "_1", null);
			string textTwo = LocalizationManager.instance.GetText("ftue_event_intro_" + activatedEvent + "_" + alignment + "_2", null);

			AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);
			dialog.Populate(UncleSamState.Aggressive_Idle, textOne, false, true, new UnityAction(OnFinished));
			dialog.Queue(UncleSamState.CTA_Idle, textTwo);
		}
		else
		{
			OnFinished();
		}

		yield break;
	}

	/// <summary>
	/// Called when the dialog sequency is complete.
	/// </summary>
	protected override void OnFinished()
	{
		base.OnFinished(); // notify FTUE manager that we're complete.
	}
}
