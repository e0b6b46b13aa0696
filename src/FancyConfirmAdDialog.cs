/*
 * Extends the fancy confirm dialog with a live bonus-time countdown and an optional single
 * continue button that replaces the accept and cancel pair.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FancyConfirmAdDialog : FancyConfirmDialog
{
    public Text timerText;
    public Button continueButton;

    /// <summary>
    /// Set by Populate; until then, Update does not query the ad manager.
    /// </summary>
    private bool m_initialized = false;

    // Implementation

    private void Update() 
    {
        if (m_initialized)
        {
            RefreshTimerText();
        }    
    }

    public void Populate(ConfirmDialog.Options options, UncleSamState state, bool showContinueButton)
    {
        Populate(options, state);

        if (acceptButton)
        {
            // Exactly one mode is shown: true hides accept and cancel and shows continue, and
            // false does the reverse.
            acceptButton.gameObject.SetActive(!showContinueButton);
        }

        if (cancelButton)
        {
            cancelButton.gameObject.SetActive(!showContinueButton);
        }

        if (continueButton)
        {
            continueButton.gameObject.SetActive(showContinueButton);
        }

        RefreshTimerText();

        m_initialized = true;
    }

    private void RefreshTimerText()
    {
        if (timerText)
        {
            int time = MonoBehaviourSingleton<AdManager>.instance.GetBonusTimeRemaining(AdType.Stackable);
            // Zero or negative remaining time clears the label instead of showing a countdown.
            if (time > 0)
            {
                string formattedTime = Alvedex.TimeUtil.FormatTime(time);

                Dictionary<string, string> args = new Dictionary<string, string>();
                args.Add("formattedTime", formattedTime);

                timerText.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("BonusTimeRemaining", args);
            }
            else
            {
                timerText.text = string.Empty;
            }
        }
    }

    // Button Handlers

    public void OnContinueButtonClick()
    {
        // Continue takes the close path inherited from ConfirmDialog, so
        // options.closeButtonCallback runs, not the accept callback.
        base.OnCloseButtonClick();
    }
}
