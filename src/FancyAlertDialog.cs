/*
 * Shows a single-message alert beside an UncleSamPanel in a given state, with the message
 * container scaling in from zero. Populate sets the state, text and an optional close callback and
 * starts the tween. The close button runs the base handling and then that callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FancyAlertDialog : BaseDialog
{
    // Serialized Fields

    [SerializeField]
    private UncleSamPanel uncleSam;
    [SerializeField]
    private GameObject messageContainer;
    [SerializeField]
    private Text alertMessage;

    // Fields

    private UnityAction m_onClose;
    private UncleSamState state;

    // Implementation

    public void Populate(UncleSamState state, string message, UnityAction onClose)
    {
        if (uncleSam)
        {
            uncleSam.ShowUncleSam(state);

            // Stored only when the panel exists, so OnEnable can reapply the same state after the
            // dialog is reactivated.
            this.state = state;
        }

        if (alertMessage)
        {
            alertMessage.text = message;
        }

        m_onClose = onClose;

        SetCloseButtonInteractable(true);

        UpdateContainerScale(0);

        LeanTweenType easeType = LeanTweenType.easeOutExpo;
        // Tweens the scale from 0 to 1 over TWEEN_TIME with estimated time, so Time.timeScale does
        // not slow it; OnDestroy cancels it.
        LeanTween.value(gameObject, UpdateContainerScale, 0.0f, 1.0f, TWEEN_TIME).setEase(easeType).setUseEstimatedTime(true);
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }

    // Button Handlers

    public override void OnCloseButtonClick()
    {
        base.OnCloseButtonClick();

        if (m_onClose != null)
        {
            m_onClose();
        }
    }

    private void UpdateContainerScale(float scale)
    {
        if (messageContainer)
        {
            RectTransform containerRT = messageContainer.GetComponent<RectTransform>();
            containerRT.localScale = new Vector3(scale, scale, scale);
        }
    }

    private void OnEnable()
    {
        if (uncleSam)
        {
            uncleSam.ShowUncleSam(state);
        }
    }
}
