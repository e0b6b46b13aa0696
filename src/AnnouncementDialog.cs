/*
 * Announcement speech bubble that pops its message container in, waits, and then lets clicks step
 * through queued state and message pairs before closing. Populate shows the first state and
 * message, can pause game time under ANNOUNCEMENT_PAUSE, and starts a 0.3 s scale tween. That
 * tween's completion chains WaitForTapToContinue, whose timer then calls ShowTapToContinue to
 * enable clicks. Queue adds further pages, and OnClick consumes one per click. Once the queues are
 * empty, a click runs the close callback and closes the dialog, and OnDestroy cancels tweens and
 * lifts the pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Alvedex;

public class AnnouncementDialog : BaseDialog
{
    // Variables
    // -------------------------------------------
    private const float DISMISS_DELAY = 1f;
    private const float DISPLAY_MESSAGE_DELAY = 0.3f;
    private Queue<UncleSamState> m_stateQueue = new Queue<UncleSamState>();
    private Queue<string> m_messageQueue = new Queue<string>();

    [SerializeField] private UncleSamPanel uncleSam;
    [SerializeField] private GameObject messageContainer;
    [SerializeField] private Text messageLabel;
    [SerializeField] private Text clickToContinueLabel;

    /// <summary>
    /// Seconds to wait after the pop-in before clicks are accepted: DISMISS_DELAY (1) when
    /// Populate's dismissDelay is true, otherwise 0.
    /// </summary>
    private float m_dismissDelay;
    private bool m_allowClick;
    private UnityAction m_onCloseCallback;
    /// <summary>
    /// Last state given to Populate, replayed by OnEnable; it is stored only when uncleSam is
    /// assigned.
    /// </summary>
    UncleSamState state;

    // Functions
    // -------------------------------------------

    public void Populate(UncleSamState state, string message, bool pauseGame=false, bool dismissDelay=false, UnityAction onCloseCallback=null)
    {
        if (uncleSam) {
            uncleSam.ShowUncleSam(state);
            this.state = state;
        }
        if (messageLabel) {
            messageLabel.text = message;
        }
        if (clickToContinueLabel) {
            clickToContinueLabel.text = string.Empty;
        }

        // pause the game to show Uncle Sam's speech bubble
        if (pauseGame)
            MonoBehaviourSingleton<TimeScaleManager>.instance.AddGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE, 0f);

        // Determine dismiss delay
        this.m_dismissDelay = dismissDelay ? DISMISS_DELAY : 0f;

        // Prepare contents
        this.m_allowClick = false;
        this.m_onCloseCallback = onCloseCallback;

        // Animate the containers
        this.UpdateContainerScale(0f);
        // The container grows from scale 0 to 1 over DISPLAY_MESSAGE_DELAY; estimated time makes
        // the tween independent of Unity's time scale.
        LeanTween.value(this.gameObject, this.UpdateContainerScale, 0f, 1f, DISPLAY_MESSAGE_DELAY)
        .setEase(LeanTweenType.easeOutExpo)
            .setOnComplete(this.WaitForTapToContinue).setUseEstimatedTime(true);
    }

    public void Queue(UncleSamState state, string message)
    {
        // Both queues are always filled together here, so each state stays paired with its message
        // when OnClick dequeues them.
        m_stateQueue.Enqueue(state);
        m_messageQueue.Enqueue(message);
    }

    private void OnDestroy()
    {
        // Cancelling first stops pending tweens from calling back into this object; the pause is
        // removed only if registered, since Populate adds it only when pauseGame is true.
        LeanTween.cancel(this.gameObject);

        // resume the game
        if(MonoBehaviourSingleton<TimeScaleManager>.instance.HasGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE))
            MonoBehaviourSingleton<TimeScaleManager>.instance.RemoveGameTimeScale(TimeScaleID.ANNOUNCEMENT_PAUSE);
    }
    
    private void WaitForTapToContinue()
    {
        // A value tween used only as a timer: nothing reads its value, and completion after
        // m_dismissDelay seconds (possibly 0) reveals the prompt.
        LeanTween.value(this.gameObject, 0f, 1f, this.m_dismissDelay)
            .setOnComplete(this.ShowTapToContinue).setUseEstimatedTime(true);
    }
    
    private void ShowTapToContinue()
    {
        if (UIManager.instance.uiType == UIType.Desktop)
        {
            this.clickToContinueLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("click_to_continue");
        }else
        {
            this.clickToContinueLabel.text = MonoBehaviourSingleton<LocalizationManager>.instance.GetText("tap_to_continue");
        }
        this.m_allowClick = true;
    }
    
    private void UpdateContainerScale(float scale)
    {
        RectTransform rectTransform = this.messageContainer.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(scale, scale, scale);
    }
    
    public void OnClick()
    {
        // Clicks before ShowTapToContinue has run are ignored, because Populate resets this flag.
        if (!this.m_allowClick) return;

        // A click with pages left shows the next pair and keeps the dialog open; only a click with
        // nothing queued closes it.
        if (m_stateQueue.Count > 0 && m_messageQueue.Count > 0) {
            if (uncleSam) {
                uncleSam.ShowUncleSam(m_stateQueue.Dequeue());
            }
            if (messageLabel) {
                messageLabel.text = m_messageQueue.Dequeue();
            }
        }
        else {
            // The callback runs before Close starts.
            if (m_onCloseCallback != null)
            {
                this.m_onCloseCallback.Invoke();
            }
            this.Close();
        }
        MonoBehaviourSingleton<AudioManager>.instance.Play("click");
    }

    void OnEnable()
    {
        if (uncleSam) {
            uncleSam.ShowUncleSam(state);
        }
    }
}
