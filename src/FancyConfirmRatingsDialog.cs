/*
 * Asks the player for a rating. Accept opens the platform's positive review URL and cancel opens
 * the feedback URL, both taken from the RatingConfig given to Populate. Populate also records an
 * origin that is sent with every analytics event: an impression on show, a click on either flow
 * and a dismissal on close.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FancyConfirmRatingsDialog : FancyConfirmDialog
{
    private string m_origin;
    /// <summary>
    /// Must be set through Populate before either flow runs; both flows read it without a null
    /// check.
    /// </summary>
    private RatingConfig m_ratingConfig;

    public void Populate(string origin, RatingConfig ratingConfig)
    {
        m_origin = origin;
        m_ratingConfig = ratingConfig;

        // forceClose is set so the fancy base activates the X close button.
        ConfirmDialog.Options options = new ConfirmDialog.Options
        {
            messageText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmMessage_Ratings"),
            acceptButtonText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmButton_RateUs"),
            acceptButtonCallback = () =>
            {
                TriggerRateUsFlow();
            },
            cancelButtonText = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("ConfirmButton_SendFeedback"),
            cancelButtonCallback = () =>
            {
                TriggerSendFeedbackFlow();
            },
            forceClose = true,
        };

        Populate(options, UncleSamState.Aggressive_Idle);

        AnalyticsHelper.TrackNavActionEvent(m_origin, GetType().ToString(), "ratings_suggest_dialog", AnalyticsHelper.NAV_ACTION_IMPRESSION);
    }

    public void TriggerRateUsFlow()
    {
        AnalyticsHelper.TrackNavActionEvent(m_origin, GetType().ToString(), "send_to_store", AnalyticsHelper.NAV_ACTION_CLICKED);

        string url = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Every occurrence of the %%bundleId%% token is replaced with the app's bundle
            // identifier.
            url = m_ratingConfig.positiveUrlAndroid.Replace("%%bundleId%%", Application.bundleIdentifier);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            url = m_ratingConfig.positiveUrlIOS.Replace("%%bundleId%%", Application.bundleIdentifier);
        }
        else if (Application.platform.ToString().Contains("WebGLPlayer"))
        {
            // WebGL is matched by the text of the platform enum's name, not by an enum value.
            url = m_ratingConfig.positiveUrlWeb.Replace("%%bundleId%%", Application.bundleIdentifier);
        }

        // Platforms other than Android, iOS and WebGL leave the URL empty and only log.
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
        else
        {
            Debug.Log("Platform does not have an external ratings page");
        }

        // Written once: later rate-us clicks find 1 and skip the save. The feedback flow never
        // sets this flag.
        int hasRatedPositive = PlayerPrefs.GetInt(LocalStorageConstants.RATINGS_HAS_RATED_POSITIVE, 0);
        if (hasRatedPositive == 0)
        {
            PlayerPrefs.SetInt(LocalStorageConstants.RATINGS_HAS_RATED_POSITIVE, 1);
            PlayerPrefs.Save();
        }

        Close();
    }

    public void TriggerSendFeedbackFlow()
    {
        AnalyticsHelper.TrackNavActionEvent(m_origin, GetType().ToString(), "send_to_support", AnalyticsHelper.NAV_ACTION_CLICKED);

        string url = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            url = m_ratingConfig.negativeUrlAndroid.Replace("%%bundleId%%", Application.bundleIdentifier);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            url = m_ratingConfig.negativeUrlIOS.Replace("%%bundleId%%", Application.bundleIdentifier);
        }
        else if (Application.platform.ToString().Contains("WebGLPlayer"))
        {
            url = m_ratingConfig.negativeUrlWeb.Replace("%%bundleId%%", Application.bundleIdentifier);
        }

        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
        else
        {
            Debug.Log("Platform does not have an external ratings page");
        }

        Close();
    }

    public override void OnCloseButtonClick()
    {
        // The dismissal event is tracked before the base close handling runs.
        AnalyticsHelper.TrackNavActionEvent(m_origin, GetType().ToString(), "close_button", AnalyticsHelper.NAV_ACTION_DISMISSED);

        base.OnCloseButtonClick();
    }
}
