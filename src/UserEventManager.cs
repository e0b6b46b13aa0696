/*
 * Loads user event templates and schedules from config into name-keyed maps and restores one saved
 * user model per schedule from the PlayFab user data records. One schedule and its template can be
 * activated as a pair. While a pair is active and the game is ready, Update checks about once a
 * second whether the schedule has ended. If it has, it shows an alert whose callback switches the
 * game back to default mode. PreInitialize must fill the maps before Initialize, which may decide
 * the red dot from them. Reset and SwitchMode rerun only Initialize, so the maps and user models
 * persist across them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using Alvedex;

public class UserEventManager : MonoBehaviourSingleton<UserEventManager>
{
    /// <summary>
    /// NotInitialized lets Initialize choose On or Off a single time. Later runs keep the current
    /// value, including an Off set by TurnOffRedDot.
    /// </summary>
    private enum RedDotState
    {
        NotInitialized,
        On,
        Off
    }

    /// <summary>
    /// Seconds between expiry checks in Update. At 60 fps the timer passes 1 after about 60 frames.
    /// It is then set to 0, not reduced by 1, so any overshoot is dropped.
    /// </summary>
    private const float UPDATE_INTERVAL = 1f;

    private float m_intervalTimer;
    /// <summary>
    /// Set while the expiry alert is open so later checks don't stack a second alert. It is cleared
    /// only in that alert's callback.
    /// </summary>
    private bool m_expireDialogActive;

    private RedDotState m_redDotState;

    public bool initialized { get; private set; }

    public UserEventsConfig config { get; private set; }
    
    public Dictionary<string, UserEventTemplateConfig> templateConfigsByName { get; private set; } = new Dictionary<string, UserEventTemplateConfig>();

    public Dictionary<string, UserEventScheduleConfig> scheduleConfigsByName { get; private set; } = new Dictionary<string, UserEventScheduleConfig>();

    public UserEventTemplateConfig activatedTemplate { get; private set; }

    public UserEventScheduleConfig activatedSchedule { get; private set; }

    /// <summary>
    /// Keyed by schedule name, not template name. Entries come from saved records in PreInitialize
    /// or are created on demand in GetEventUserModel.
    /// </summary>
    public Dictionary<string, UserModel> eventUserModels { get; private set; } = new Dictionary<string, UserModel>();

    public IEnumerator PreInitialize()
    {
        config = null;
        templateConfigsByName.Clear();
        scheduleConfigsByName.Clear();
        eventUserModels.Clear();

        config = ConfigManager.instance.GetConfig<UserEventsConfig>("config", "user_events", true);

        // Init event config maps.
        if (config != null)
        {
            if (config.templates != null)
            {
                foreach (UserEventTemplateConfig currTemplate in config.templates)
                {
                    if (currTemplate == null) continue;

                    // Template names must be unique. Dictionary.Add throws on a repeated name,
                    // which ends this coroutine before the user models are restored. The same
                    // holds for schedule names below.
                    templateConfigsByName.Add(currTemplate.name, currTemplate);
                }
            }

            if (config.schedules != null)
            {
                foreach (UserEventScheduleConfig currSchedule in config.schedules)
                {
                    if (currSchedule == null) continue;

                    scheduleConfigsByName.Add(currSchedule.name, currSchedule);
                }
            }
        }

        // Init event user models.
        Dictionary<string, UserDataRecord> playFabUserData = PlayFabManager.instance.userData;
        if (config != null && playFabUserData != null)
        {
            // Only schedules whose name has a non-null saved record get a model here. The rest get
            // a default model when first requested.
            foreach (string eventName in scheduleConfigsByName.Keys)
            {
                UserDataRecord serializedData = null;
                if (playFabUserData.TryGetValue(eventName, out serializedData) && serializedData != null && serializedData.Value != null)
                {
                    UserModel eventModel = UserModel.Deserialize(serializedData.Value);
                    eventUserModels.Add(eventName, eventModel);
                }
            }
        }

        SetDirty();

        yield return null;
    }

    public IEnumerator Initialize()
    {
        if (!initialized)
        {
            // The red dot is decided only in default mode and only while still NotInitialized. For
            // example, an Initialize run in UserEvent mode leaves it NotInitialized, so ShowRedDot
            // stays false until a default-mode run decides it.
            if (GameManager.instance.gameMode == GameMode.Default && m_redDotState == RedDotState.NotInitialized)
            {
                m_redDotState = HasEligibleEvent() ? RedDotState.On : RedDotState.Off;
            }

            initialized = true;
            SetDirty();

            // Delay 1 frame.
            yield return null;
        }
        else
        {
            Debug.LogWarning(GetType().Name + " is already initialized.");
        }
    }

    public IEnumerator Reset()
    {
        initialized = false;
        // Like SwitchMode, this clears the flag and reruns Initialize without reloading config.
        // The red dot therefore keeps its state unless it was never decided.
        yield return StartCoroutine(Initialize());
    }

    public IEnumerator SwitchMode()
    {
        initialized = false;
        yield return StartCoroutine(Initialize());
    }

    public bool IsEnabled()
    {
        // With no config there are no prerequisites to fail, so the feature counts as enabled.
        // IsReady still requires initialized.
        bool enabled = true;
        if (config != null)
        {
            enabled = PrerequisiteHelper.CheckPrerequisites(config.prereqs);
        }
        return enabled;
    }

    public bool IsReady()
    {
        return IsEnabled() && initialized && FTUEManager.instance.isBasicFTUEFinished;
    }

    private void Update()
    {
        // Polling runs only while an activated schedule and template pair exists. After
        // DeactivateEvent the timer stops accumulating and keeps its last value.
        if (IsReady() && GameManager.IsReady() && HasActivatedEvent())
        {
            m_intervalTimer += Time.deltaTime;

            // Do polling logic every interval.
            if (m_intervalTimer >= UPDATE_INTERVAL)
            {
                // Check if the event has expired.
                if (!m_expireDialogActive && activatedSchedule.GetTimeLeftToEnd() <= 0)
                {
                    // Set before the alert is shown, so the next check, about a second later, is
                    // skipped while the alert is open.
                    m_expireDialogActive = true;
                    DialogHelper.DisplayFancyAlert(UncleSamState.Neutral_Idle, LocalizationManager.instance.GetText("AlertMessage_UserEventExpired"), () =>
                    {
                        m_expireDialogActive = false;

                        // The mode switch is started as a coroutine on GameManager's instance, not
                        // on this component.
                        GameManager.instance.StartCoroutine(GameManager.instance.SwitchModeToDefault());
                    });
                }

                // Reset countdown.
                m_intervalTimer = 0;
            }
        }
    }

    /************************************************/
    // Red Dot
    /************************************************/

    public bool ShowRedDot()
    {
        return m_redDotState == RedDotState.On;
    }

    public void TurnOffRedDot()
    {
        m_redDotState = RedDotState.Off;
    }

    /************************************************/
    // Schedule
    /************************************************/

    public bool HasEligibleEvent()
    {
        // This is also how Initialize decides the red dot: On if any schedule is currently
        // eligible.
        return GetEligibleScheduleConfig() != null;
    }

    public UserEventScheduleConfig GetEligibleScheduleConfig()
    {
        UserEventScheduleConfig eligibleSchedule = null;
        // The first eligible schedule in the dictionary's enumeration order wins. With several
        // eligible schedules, the choice depends on that order.
        foreach (UserEventScheduleConfig schedule in scheduleConfigsByName.Values)
        {
            if (IsEventEligible(schedule))
            {
                eligibleSchedule = schedule;
                break;
            }
        }
        return eligibleSchedule;
    }

    private bool IsEventEligible(UserEventScheduleConfig scheduleConfig)
    {
        if (scheduleConfig != null)
        {
            // Eligibility needs the schedule's template to exist and the schedule's prerequisites
            // to pass. A missing template also logs an error inside GetTemplateConfig.
            UserEventTemplateConfig templateConfig = GetTemplateConfig(scheduleConfig.templateName);
            if (templateConfig != null)
            {
                return PrerequisiteHelper.CheckPrerequisites(scheduleConfig.prereqs);
            }
        }

        return false;
    }

    /************************************************/
    // Activation
    /************************************************/

    public bool HasActivatedEvent()
    {
        return activatedTemplate != null && activatedSchedule != null;
    }

    public bool CanActivateEvent(string scheduleName)
    {
        UserEventScheduleConfig scheduleConfig = GetScheduleConfig(scheduleName);
        return CanActivateEvent(scheduleConfig);
    }

    private bool CanActivateEvent(UserEventScheduleConfig scheduleConfig)
    {
        // Activation needs the manager to be ready as well as the schedule to be eligible. A null
        // schedule from an unknown name fails in IsEventEligible.
        return IsReady() && IsEventEligible(scheduleConfig);
    }

    public void ActivateEvent(string scheduleName)
    {
        // Check whether event can be activated.
        if (!CanActivateEvent(scheduleName))
        {
            Debug.LogError("Unable to activate event " + scheduleName + ", activation check failed.");
            return;
        }

        // Find schedule config.
        activatedSchedule = GetScheduleConfig(scheduleName);
        if (activatedSchedule == null)
        {
            Debug.LogError("Unable to activate event " + scheduleName + ", schedule not found.");
            return;
        }

        // Find template config.
        activatedTemplate = GetTemplateConfig(activatedSchedule.templateName);
        if (activatedTemplate == null)
        {
            Debug.LogError("Unable to activate event " + scheduleName + ", template " + activatedSchedule.templateName + " not found.");
            // Clearing the schedule keeps HasActivatedEvent false when only one half was found.
            activatedSchedule = null;
            return;
        }
    }

    // Deactivate the user event.
    public void DeactivateEvent()
    {
        // Only the active pair is cleared. The schedule's user model stays in eventUserModels and
        // is reused if the event is activated again.
        activatedTemplate = null;
        activatedSchedule = null;
    }

    public string GetActivatedTemplateName()
    {
        string templateName = null;
        if (activatedTemplate != null)
        {
            templateName = activatedTemplate.name;
        }

        return templateName;
    }

    public string GetActivatedScheduleName()
    {
        string scheduleName = null;
        if (activatedSchedule != null)
        {
            scheduleName = activatedSchedule.name;
        }

        return scheduleName;
    }

    /************************************************/
    // User Model
    /************************************************/

    public UserModel GetActivatedEventUserModel()
    {
        return GetEventUserModel(GetActivatedScheduleName());
    }

    /// <summary>
    /// A null or empty name, as happens when no event is active, returns null. A known name with no
    /// stored model gets a default user model. That model is stored, so repeated calls return the
    /// same object.
    /// </summary>
    private UserModel GetEventUserModel(string scheduleName)
    {
        UserModel eventModel = null;
        if (!string.IsNullOrEmpty(scheduleName))
        {
            if (eventUserModels.ContainsKey(scheduleName))
            {
                eventModel = eventUserModels[scheduleName];
            }
            else
            {
                // Create a default event model for this schedule.
                eventModel = SessionManager.instance.GetDefaultUser();
                eventUserModels.Add(scheduleName, eventModel);
            }
        }

        return eventModel;
    }

    public void ResetAllEventUserModels()
    {
        // The keys are copied first because Clear empties the live key collection. The result
        // keeps the same set of schedule names, each mapped to a new default model.
        List<string> scheduleNames = new List<string>(eventUserModels.Keys);
        eventUserModels.Clear();

        foreach (string scheduleName in scheduleNames)
        {
            UserModel eventModel = SessionManager.instance.GetDefaultUser();
            eventUserModels.Add(scheduleName, eventModel);
        }
    }

    /************************************************/
    // Config
    /************************************************/

    public UserEventTemplateConfig GetTemplateConfig(string templateName)
    {
        UserEventTemplateConfig config = null;
        if (templateConfigsByName != null)
        {
            // On a miss, TryGetValue leaves config null, so the caller receives null after the
            // error is logged.
            if (!templateConfigsByName.TryGetValue(templateName, out config))
            {
                Debug.LogError("Cannot find user event template config for " + templateName + ".");
            }
        }
        else
        {
            Debug.LogError("UserEventManager template configs are null.");
        }

        return config;
    }

    private UserEventScheduleConfig GetScheduleConfig(string scheduleName)
    {
        UserEventScheduleConfig config = null;
        if (scheduleConfigsByName != null)
        {
            if (!scheduleConfigsByName.TryGetValue(scheduleName, out config))
            {
                Debug.LogError("Cannot find user event schedule config for " + scheduleName + ".");
            }
        }
        else
        {
            Debug.LogError("UserEventManager schedule configs are null.");
        }

        return config;
    }

    public UserEventScheduleConfig GetNextEventScheduledToStart()
    {
        UserEventScheduleConfig nextScheduleConfig = null;
        if (IsReady() && scheduleConfigsByName != null)
        {
            foreach (UserEventScheduleConfig config in scheduleConfigsByName.Values)
            {
                // Schedules already started (zero or negative time left) are skipped, and the
                // smallest positive value wins. For example, values 30, 10 and -5 select the
                // schedule with 10. The result is null when none is pending or the manager isn't
                // ready.
                int timeLeftToStart = config.GetTimeLeftToStart();
                if (timeLeftToStart > 0)
                {
                    if (nextScheduleConfig == null || timeLeftToStart < nextScheduleConfig.GetTimeLeftToStart())
                    {
                        nextScheduleConfig = config;
                    }
                }
            }
        }

        return nextScheduleConfig;
    }

    public UserEventScheduleConfig GetNextEventScheduledToEnd()
    {
        UserEventScheduleConfig nextScheduleConfig = null;
        if (IsReady() && scheduleConfigsByName != null)
        {
            foreach (UserEventScheduleConfig config in scheduleConfigsByName.Values)
            {
                // Uses the same rule as the start search, applied to time left to end. Schedules
                // that have ended are skipped, and the soonest positive end wins.
                int timeLeftToEnd = config.GetTimeLeftToEnd();
                if (timeLeftToEnd > 0)
                {
                    if (nextScheduleConfig == null || timeLeftToEnd < nextScheduleConfig.GetTimeLeftToEnd())
                    {
                        nextScheduleConfig = config;
                    }
                }
            }
        }
        return nextScheduleConfig;
    }
}
