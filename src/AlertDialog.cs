/*
 * Alert dialog that shows a title and message and runs an optional callback on close. Populate
 * stores the callback and makes the close button interactable again. OnCloseButtonClick first lets
 * the base class close the dialog, then invokes the stored callback if one was given.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Alvedex;

public class AlertDialog : BaseDialog
{
    // Variables
    // -------------------------------------------
    [SerializeField] protected Text alertMessage;
    private UnityAction m_onClose;

    // Functions
    // -------------------------------------------

    override public void OnCloseButtonClick()
    {
        base.OnCloseButtonClick();

        if (this.m_onClose != null)
        {
            this.m_onClose.Invoke();
        }
    }

    public void Populate(string title, string message, UnityAction onClose)
    {
        MonoBehaviourSingleton<LogManager>.instance.AddBreadcrumb("AlertPopulate:"+title+":"+message);

        this.SetTitleText(title);
        if (alertMessage)
        {
            this.alertMessage.text = message;
        }

        this.m_onClose = onClose;
        this.SetCloseButtonInteractable(true);
    }
}
