using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class UserEventCompleteFTUE : BaseFTUE
{
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public override IEnumerator Initialize()
	{
		ftueName = "ftue_user_event_complete";
		forceDefault = false;
		initialized = true;

		string activatedEvent = UserEventManager.instance.GetActivatedTemplateName();

		if (!string.IsNullOrEmpty(activatedEvent))
		{
			// The key is built from the event template name; for example template "x" reads
			// "ftue_event_complete_x_1".
			string textOne = LocalizationManager.instance.GetText("ftue_event_complete_" + activatedEvent + "_1", null);

			AnnouncementDialog dialog = DialogManager.instance.StackDialog<AnnouncementDialog>(true);
			// OnFinished is deferred to the dialog callback, so completion waits until the player
			// dismisses the announcement.
			dialog.Populate(UncleSamState.Aggressive_Idle, textOne, false, true, new UnityAction(OnFinished));
		}
		else
		{
			// With no activated event there is nothing to show, so the FTUE finishes right away
			// instead of stalling.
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
