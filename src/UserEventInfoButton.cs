/*
 * Drives the event button: once the game and the event manager are ready, it refreshes about once
 * a second from the eligible event schedule, showing or hiding the button, setting its icon and
 * writing the time left. A click opens the promo dialog in the default mode or the info dialog
 * inside an event, using the schedule cached by the last refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserEventInfoButton : MonoBehaviour
{
    private const float UPDATE_INTERVAL = 1f;

    [SerializeField]
    private Button eventButton;

    [SerializeField]
    private Image eventIcon;

    [SerializeField]
    private Text eventTimer;

    private UserEventScheduleConfig m_eligibleEventSchedule;

    /// <summary>
    /// Starting at the full interval makes the first ready frame refresh at once instead of one
    /// second later.
    /// </summary>
    private float m_intervalTimer = UPDATE_INTERVAL;

    private void Start()
    {
        // Hidden until a refresh finds an eligible event.
        eventButton.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (GameManager.IsReady() && MonoBehaviourSingleton<UserEventManager>.instance.IsReady())
        {
            m_intervalTimer += Time.deltaTime;
            if (m_intervalTimer > UPDATE_INTERVAL)
            {
                Refresh();
                // Resetting to zero drops any overshoot, so refreshes are at least one second
                // apart.
                m_intervalTimer = 0f;
            }
        }
    }

    private void Refresh()
    {
        m_eligibleEventSchedule = MonoBehaviourSingleton<UserEventManager>.instance.GetEligibleScheduleConfig();
        if (m_eligibleEventSchedule != null)
        {
            UserEventTemplateConfig templateConfig = MonoBehaviourSingleton<UserEventManager>.instance.GetTemplateConfig(m_eligibleEventSchedule.templateName);
            // If no template is found the icon keeps its previous sprite.
            if (templateConfig != null)
            {
                eventIcon.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetEventIcon(templateConfig.name);
            }
            // An eligible event still leaves the button hidden while the election has not started.
            eventButton.gameObject.SetActive(MonoBehaviourSingleton<CandidateManager>.instance.candidateState != CandidateState.ElectionNotStarted);
        }
        else
        {
            eventButton.gameObject.SetActive(false);
        }
        if (m_eligibleEventSchedule != null)
        {
            eventTimer.text = Alvedex.TimeUtil.FormatTime(m_eligibleEventSchedule.GetTimeLeftToEnd(), 2, true);
        }
        else
        {
            eventTimer.text = string.Empty;
        }
    }

    /// <summary>
    /// The schedule can be up to a second old; the red dot is turned off even when there is no
    /// schedule or the mode is invalid.
    /// </summary>
    public void OnClick()
    {
        if (m_eligibleEventSchedule != null)
        {
            if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.Default)
            {
                UserEventPromoDialog userEventPromoDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<UserEventPromoDialog>(true);
                userEventPromoDialog.Populate(m_eligibleEventSchedule);
            }
            else if (MonoBehaviourSingleton<GameManager>.instance.gameMode == GameMode.UserEvent)
            {
                UserEventInfoDialog userEventInfoDialog = MonoBehaviourSingleton<DialogManager>.instance.StackDialog<UserEventInfoDialog>(true);
                userEventInfoDialog.Populate(m_eligibleEventSchedule);
            }
            else
            {
                Debug.LogWarning("Unable to process UserEventInfoButton click: invalid game mode.");
            }
        }
        MonoBehaviourSingleton<UserEventManager>.instance.TurnOffRedDot();
    }
}
