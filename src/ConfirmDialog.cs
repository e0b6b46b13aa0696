/*
 * Shows a two-button confirmation dialog whose title, message, button art, labels and callbacks
 * all come from one Options object. Populate copies those values onto whichever serialized UI
 * references are assigned, and keeps the Options for the click handlers. Accept and cancel each
 * log a breadcrumb, close the dialog, then run their callback. The close button runs the base
 * handler, then its own callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmDialog : BaseDialog
{
    // Properties

    public Options options {get; private set;}

    // Helper Classes

    public class Options
    {
        public string titleText;
        public string messageText;
        public Sprite acceptButtonBackgroundSprite;
        public Sprite acceptButtonIconSprite;
        public string acceptButtonText;
        public UnityAction acceptButtonCallback;
        public Sprite cancelButtonBackgroundSprite;
        public Sprite cancelButtonIconSprite;
        public string cancelButtonText;
        public UnityAction cancelButtonCallback;
        public UnityAction closeButtonCallback;
        public bool forceClose;
    }

    // Serialized Fields

    [SerializeField]
    protected Text messageText;
    /// <summary>
    /// Not used in this class; it is protected so subclasses can show or hide the accept and cancel
    /// buttons.
    /// </summary>
    [SerializeField]
    protected Button acceptButton;
    [SerializeField]
    protected Image acceptButtonBackground;
    [SerializeField]
    protected Image acceptButtonIcon;
    [SerializeField]
    protected Text acceptButtonText;
    [SerializeField]
    protected Button cancelButton;
    [SerializeField]
    protected Image cancelButtonBackground;
    [SerializeField]
    protected Image cancelButtonIcon;
    [SerializeField]
    protected Text cancelButtonText;

    // Implementation

    public override void OnCloseButtonClick()
    {
        // Base close handling runs before the callback, and unlike accept and cancel, this path
        // logs no breadcrumb.
        base.OnCloseButtonClick();

        if (options != null && options.closeButtonCallback != null)
        {
            options.closeButtonCallback();
        }
    }

    public void OnAcceptButtonClick()
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":OnAcceptButtonClick");
        // Close is requested before the callback, so a callback that opens another dialog runs
        // after this one has been asked to close.
        Close();

        if (options != null && options.acceptButtonCallback != null)
        {
            options.acceptButtonCallback();
        }
    }

    public void OnCancelButtonClick()
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb(GetType().Name + ":OnCancelButtonClick");
        Close();

        if (options != null && options.cancelButtonCallback != null)
        {
            options.cancelButtonCallback();
        }
    }

    public void Populate(Options options)
    {
        // Stored even when null; the click handlers then find no callbacks to run.
        this.options = options;

        if (options != null)
        {
            forceClose = options.forceClose;

            SetTitleText(options.titleText);

            if (messageText)
            {
                // An empty or null message falls back to a fixed placeholder rather than leaving
                // the label blank.
                messageText.text = !string.IsNullOrEmpty(options.messageText) ? options.messageText : "Confirm message not defined";
            }

            if (acceptButtonBackground && options.acceptButtonBackgroundSprite != null)
            {
                acceptButtonBackground.sprite = options.acceptButtonBackgroundSprite;
            }

            if (acceptButtonIcon)
            {
                // Without an icon sprite, the icon GameObject is deactivated, so no earlier icon
                // stays visible.
                if (options.acceptButtonIconSprite)
                {
                    acceptButtonIcon.sprite = options.acceptButtonIconSprite;
                    acceptButtonIcon.gameObject.SetActive(true);
                }
                else
                {
                    acceptButtonIcon.gameObject.SetActive(false);
                }
            }

            if (acceptButtonText)
            {
                // An empty label falls back to localized text for the key Accept; the cancel
                // button below uses the key Cancel.
                acceptButtonText.text = !string.IsNullOrEmpty(options.acceptButtonText) ? options.acceptButtonText : MonoBehaviourSingleton<LocalizationManager>.instance.GetText("Accept");
            }

            if (cancelButtonBackground && options.cancelButtonBackgroundSprite != null)
            {
                cancelButtonBackground.sprite = options.cancelButtonBackgroundSprite;
            }

            if (cancelButtonIcon)
            {
                if (options.cancelButtonIconSprite)
                {
                    cancelButtonIcon.sprite = options.cancelButtonIconSprite;
                    cancelButtonIcon.gameObject.SetActive(true);
                }
                else
                {
                    cancelButtonIcon.gameObject.SetActive(false);
                }
            }

            if (cancelButtonText)
            {
                cancelButtonText.text = !string.IsNullOrEmpty(options.cancelButtonText) ? options.cancelButtonText : MonoBehaviourSingleton<LocalizationManager>.instance.GetText("Cancel");
            }
        }
        else
        {
            Debug.LogWarning("Options are null.");
        }
    }
}
