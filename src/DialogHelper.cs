using System.Collections.Generic;
using UnityEngine.Events;


public class DialogHelper
{
	// A wrapper method for displaying a stacked AlertDialog, with method inputs being the
	// same as Populate() on the dialog. \o/
	public static AlertDialog DisplayAlert(string title, string message, UnityAction onClose=null)
	{
		AlertDialog alert = DialogManager.instance.StackDialog<AlertDialog>(false);
		// StackDialog may return no dialog, and the null is then passed on to the caller.
		if (alert) // sanity check	
			alert.Populate(title, message, onClose);

		return alert;
	}

	public static AlertDialog DisplayAlert(string key, Dictionary<string, string> replacements=null, UnityAction onClose=null)
	{
		// One key picks out both texts; for example key "k" reads "AlertTitle_k" and
		// "AlertMessage_k".
		string title = LocalizationManager.instance.GetPrefixedText(key, "AlertTitle_", replacements);
		string message = LocalizationManager.instance.GetPrefixedText(key, "AlertMessage_", replacements);
		return DisplayAlert(title, message, onClose);
	}

	// A wrapper method displaying a stacked ConfirmDialog
	public static ConfirmDialog DisplayConfirm(ConfirmDialog.Options options)
	{
		ConfirmDialog dialog = DialogManager.instance.StackDialog<ConfirmDialog>(false);
		if (dialog) // sanity check
			dialog.Populate(options);

		return dialog;
	}

	public static FancyAlertDialog DisplayFancyAlert(UncleSamState state, string message, UnityAction onClose=null)
	{
		FancyAlertDialog fancyAlert = DialogManager.instance.StackDialog<FancyAlertDialog>(false);
		if (fancyAlert) // sanity check
			fancyAlert.Populate(state, message, onClose);
		return fancyAlert;
	}

	public static FancyConfirmDialog DisplayFancyConfirm(ConfirmDialog.Options options, UncleSamState state = UncleSamState.Neutral_Idle)
	{
		// This is the only wrapper that passes true to StackDialog; the others pass false.
		FancyConfirmDialog dialog = DialogManager.instance.StackDialog<FancyConfirmDialog>(true);
		if (dialog) // Sanity check
			dialog.Populate(options, state);
		return dialog;
	}
}
